using System.Collections.Generic;

using System.Drawing;

#if __UNIFIED__
using UIKit;
using CoreGraphics;
using CoreText;
using Foundation;
using CoreFoundation;
using CoreAnimation;
using AVFoundation;
using System.Drawing;
using MediaPlayer;
using MessageUI;
#else
using MonoTouch.UIKit;
using MonoTouch.CoreGraphics;
using MonoTouch.CoreText;
using MonoTouch.Foundation;
using MonoTouch.CoreFoundation;
using MonoTouch.CoreAnimation;
using MonoTouch.AVFoundation;
using System.Drawing;
using MonoTouch.MediaPlayer;
using MessageUI;
#endif

using AVFoundation;


namespace Backtalk
{
	public class Video
	{
		bool finished;

			
		public Video ()
		{
		}
		
		public bool Finished
		{ 
			set{ finished = value;}
		}
		
		public void WriteImagesToMovieAtPath(List<backTalkObject> backTalkObjects, Size size)
		{

        }
		
		void addAudioToFileAtPath(List<backTalkObject> backTalkObjects)
		{						
		}
		
		void addM4AAudioToFileAtPath(List<backTalkObject> backTalkObjects)
		{						
		}
		
		void addAudioToFileAtPath(string videoInPath, string audioInPath, string videoOutFilePath)
		{
            // Delete the output file first.
            Files.DeleteFile(videoOutFilePath);
            
            var videoUrl = NSUrl.FromFilename(videoInPath);
            var mov = AVAsset.FromUrl(videoUrl);

			var audioUrl = NSUrl.FromFilename(audioInPath);
            var mp3 = AVAsset.FromUrl(audioUrl);
		}
		
		public void MergeAudioFiles(List<backTalkObject> backTalkObjects)
		{	
		}
	}
}
