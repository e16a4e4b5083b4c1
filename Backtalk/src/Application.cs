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
			Insights.Initialize("9f3c2b7a41d84e0c8b5a6d2e1f0c7b39");
			UIApplication.Main(args, null, "AppDelegate");
		}
	}
}
