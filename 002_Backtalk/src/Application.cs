#if __UNIFIED__
using UIKit;
using Foundation;
using CoreText;
using CoreGraphics;
using CoreFoundation;
using CoreAnimation;
#endif

using Newtonsoft.Json;
using Xamarin;

namespace Backtalk
{
	public class Application
	{
		// This is the main entry point of the application.
		static void Main(string[] args)
		{
		}
	}
}
