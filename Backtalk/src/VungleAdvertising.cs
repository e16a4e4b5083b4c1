using System;
using System.Diagnostics;

#if __UNIFIED__
using UIKit;
using Foundation;
using CoreTelephony;
using CoreGraphics;
using MessageUI;
#else
using MonoTouch.UIKit;
using MonoTouch.Foundation;
using MonoTouch.CoreTelephony;
using MonoTouch.CoreGraphics;
using MessageUI;
#endif

using Vungle.iOS;

namespace Backtalk
{
	public partial class VungleAdvertising : IAdvertiser
	{
		private static VungleSDK sdk;
		private UIViewController viewController;
	
		public void VungleSDKwillCloseAdWithViewInfo (NSDictionary viewInfo, bool willPresentProductSheet)
		{
			Debug.WriteLine(String.Format("willCloseAdWithViewInfo:{0}", viewInfo));
		}
		
		public void VungleSDKwillCloseProductSheet (NSObject productSheet)
		{
            Debug.WriteLine("*** Delegate method willCloseProductSheet() will close product sheet***");

		}
		
		public void VungleSDKhasCachedAdAvailable () 
		{
			Debug.WriteLine("vungle video ad avaiable");
		
		}
		public void VungleSDKwillShowAd ()
		{
			Debug.WriteLine("*** Delegate method willShowAd() notifies the app runs in background *** ");
		}
		
		public void Dispose() { }
		public IntPtr Handle { get { return new IntPtr(); } }
		
		public static VungleSDK Sdk
		{
			set{ sdk = value;}
		}
		
		public UIViewController ViewController
		{
			get{ return viewController;}
			set{ viewController = value;}
		}

		public bool ShowFullscreen()
		{
			sdk.PlayAd(viewController);
			return true;
		}

		// The video network has no banners.
		public bool ShowBanner()
		{
			return false;
		}

		public bool HideBanner()
		{
			return false;
		}
	}
	
	public class MyVungleSDKDelegate : VungleSDKDelegate
	{
		public override void VungleSDKhasCachedAdAvailable ()
		{
			Debug.WriteLine("*** ads allowed ***\nvungle video ad avaiable");
		}
		
		public override void VungleSDKwillCloseAdWithViewInfo (NSDictionary viewInfo, bool willPresentProductSheet)
		{
			Debug.WriteLine("willCloseAdWithViewInfo:{0}", viewInfo);
		}
		
		public override void VungleSDKwillCloseProductSheet (NSObject productSheet)
		{
            Debug.WriteLine("*** Delegate method willCloseProductSheet() will close product sheet***");
		}
		
		public override void VungleSDKwillShowAd ()
		{
			Debug.WriteLine("*** Delegate method willShowAd() notifies the app runs in background *** ");
		}
	}
}
