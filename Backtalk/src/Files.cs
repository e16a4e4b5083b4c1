using System.IO;

#if __UNIFIED__
using UIKit;
using CoreGraphics;
using CoreText;
using Foundation;
using CoreFoundation;
using CoreAnimation;
using AVFoundation;
using MediaPlayer;
#else
using MonoTouch.UIKit;
using MonoTouch.CoreGraphics;
using MonoTouch.CoreText;
using MonoTouch.Foundation;
using MonoTouch.CoreFoundation;
using MonoTouch.CoreAnimation;
using MonoTouch.AVFoundation;
using MonoTouch.MediaPlayer;
#endif

using AVFoundation;

namespace Backtalk
{
	// A Utility class for Filemanagement in iOS
	public static class Files
	{
		
		// Delete single file given file name
		public static void DeleteFile(string file)
		{
            if (File.Exists(file))
                File.Delete(file);
		}
	}
}
