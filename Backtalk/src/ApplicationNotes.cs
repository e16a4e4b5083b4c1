#if __UNIFIED__
using UIKit;
using CoreGraphics;
using CoreText;
using Foundation;
using CoreFoundation;
using CoreAnimation;
#else
using MonoTouch.UIKit;
using MonoTouch.CoreGraphics;
using MonoTouch.CoreText;
using MonoTouch.Foundation;
using MonoTouch.CoreFoundation;
using MonoTouch.CoreAnimation;
#endif

using Newtonsoft.Json;
using RevMob.iOS;
using Vungle.iOS;
using Xamarin;


namespace Backtalk
{
	public interface IAdvertiser
	{
		bool ShowFullscreen();
		bool ShowBanner();
		bool HideBanner();
		UIViewController ViewController { get; set; }
	}
	
	public enum NetworkStatus {
		NotReachable,
		ReachableViaCarrierDataNetwork,
		ReachableViaWiFiNetwork
	}

}
