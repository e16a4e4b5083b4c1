using System;
using System.Diagnostics;

#if __UNIFIED__
using UIKit;
using Foundation;
#else
using MonoTouch.UIKit;
using MonoTouch.Foundation;
#endif

using RevMob.iOS;

namespace Backtalk
{
	public class RevMobAdvertising : IAdvertiser
	{
		private string RevMobMediaID;
		private RevMobAdsTestingMode RevMobTestingMode;
		private RevMobAds revmob;
		public RevMobFullscreen fullScreenAd;
		public RevMobBanner bannerAd;
		private UIViewController viewController;
		private static Action revmobDidDisplayAd;
		private static Action<NSError> revmobDidFailToReceiveAd;
		private static Action<RevMobFullscreen> revmobDidReceiveAd;
		private static Action<RevMobFullscreen, NSError> revmobDidFailToLoadFullscreen;
		private static Action revmobUserClickedInTheAd;
		private static Action revmobUserClosedTheAd;
		private static Action<RevMobBanner, NSError> revmobDidFailToLoadBanner;
		private static Action<RevMobBanner> revmobBannerDidReceiveAd;
	
		public static void loadAdsThroughRevMobSDK()
		{
			// Print start session.
			Debug.WriteLine("Starting RevMob ads session...");
		}
		
		public RevMobAdvertising ()
		{
			revmobDidDisplayAd = () =>
			{
                // Do nothing.
			};
			
			revmobDidFailToReceiveAd = (e) =>
			{
                Debug.WriteLine("Loading ads failed with error: " + e.LocalizedDescription);
			};
			
			revmobDidReceiveAd = (e) =>
			{
                Debug.WriteLine("Ad loaded and ready to be displayed");
			};
			
			revmobDidFailToLoadFullscreen = (r, e) =>
			{
				Debug.WriteLine("Ad loading failed with error: " + e.LocalizedDescription);
			};
			
			revmobUserClickedInTheAd = () =>
			{
                Debug.WriteLine("Taps on button loaded");
			};
			
			revmobUserClosedTheAd = () =>
			{
                Debug.WriteLine("User closed loaded ad");
			};
			
			revmobDidFailToLoadBanner = (r, e) =>
			{
                Debug.WriteLine("Banner loading failed with error: " + e.LocalizedDescription);
			};

			revmobBannerDidReceiveAd = (e) =>
			{
				bool shown = e.showAnimatedAtPosition (RevMobBannerPosition.TopCenter, RevMobBannerAnimationID.FadeBannerAnimationID);
			};
		}
		
		public RevMobAds Sdk
		{
			set{ revmob = value;}
		}
		
		public UIViewController ViewController
		{
			get{ return viewController;}
			set{ viewController = value;}
		}
		
		
		public bool ShowFullscreen()
		{
			Debug.WriteLine("Fullscreen ads is loaded and shown.");

			fullScreenAd = revmob.createFullscreen(revmobDidFailToLoadFullscreen, revmobUserClickedInTheAd, revmobUserClosedTheAd);
			fullScreenAd.showAd();
			
			return true;
		}
		
		public bool ShowBanner()
		{
			bannerAd = revmob.createBanner(revmobDidFailToLoadBanner, revmobDidDisplayAd, revmobUserClosedTheAd, revmobUserClickedInTheAd);
			bannerAd.loadWithSuccessHandler ((e) => {
					bool shown = bannerAd.showAnimatedAtPosition (RevMobBannerPosition.TopCenter, RevMobBannerAnimationID.FadeBannerAnimationID);
					});

			return true;
		}
		
		public bool HideBanner()
		{
			if (bannerAd != null)
				bannerAd.hide();
			
			return true;
		}
	}
}
