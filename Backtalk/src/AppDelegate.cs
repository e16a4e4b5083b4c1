using System;

#if __UNIFIED__
using Foundation;
using UIKit;
#else
using MonoTouch.Foundation;
using MonoTouch.UIKit;
#endif

using RevMob.iOS;
using Vungle.iOS;

namespace Backtalk
{
	[Register("AppDelegate")]
	public class AppDelegate : UIApplicationDelegate
	{
		private IAdvertiser fullScreenAdvertiser = null;
		private IAdvertiser bannerAdvertiser = null;
		private string primaryAdProvider = null;
		private Boolean enableBannerAds = false;
		private Boolean enableFullScreenAds = false;
		private int recordingCount = 0;
		private Boolean userHasRemovedAds = false;
		private NetworkStatus netStatus;
		private Defaults appDefaults;
		private Boolean hintsDisabled;
		private static AppDelegate me = null;
		private UIWindow window;
		private static InAppPurchaseManager purchaseManager;

		public static UITabBarController[] TBC;

		public override bool FinishedLaunching(UIApplication app, NSDictionary options)
		{
			MySelf = this;
			TBC = new[] { new UITabBarController(), new UITabBarController(), new UITabBarController(), new UITabBarController() };
			purchaseManager = purchaseManager ?? new InAppPurchaseManager();
			window = new UIWindow(UIScreen.MainScreen.Bounds);
			window.MakeKeyAndVisible();
			window.RootViewController = new UINavigationController(new BacktalkViewController { TabBarController = new UITabBarController() });
			return true;
		}
		
		/// <summary>
		/// Who is responsible for FullScreen ads?
		/// </summary>
		/// <value>The full screen advertiser.</value>
		public IAdvertiser FullScreenAdvertiser
		{
			set{fullScreenAdvertiser = value;}
		}
		
		/// <summary>
		/// Who is responsible for Banner ads?
		/// </summary>
		/// <value>The banner advertiser.</value>
		public IAdvertiser BannerAdvertiser
		{
			set{bannerAdvertiser = value;}
		}
		
		/// <summary>
		/// What is our preferred ad provider? (Currently only RevMob and Vungle are supported.)
		/// </summary>
		/// <value>The primary ad provider.</value>
		public string PrimaryAdProvider
		{
			set{primaryAdProvider = value;}
		}
		
		/// <summary>
		/// Toggle the Banner Ad off and on.
		/// </summary>
		/// <value><c>true</c> if enable banner ads; otherwise, <c>false</c>.</value>
		public Boolean EnableBannerAds
		{
			set{enableBannerAds = value;}
		}
		
		/// <summary>
		/// Toggle the FullScreen Ad off and on.
		/// </summary>
		/// <value><c>true</c> if enable full screen ads; otherwise, <c>false</c>.</value>
		public Boolean EnableFullScreenAds
		{
			set{enableFullScreenAds = value;}
		}
		
		/// <summary>
		/// The recording count. This is used to determine when full page ads should be shown.
		/// </summary>
		/// <value>The recording count.</value>
		public int RecordingCount
		{
			set{recordingCount = value;}
		}
		
		public Boolean UserHasRemovedAds
		{
			set{userHasRemovedAds = value;}
		}
		
		public NetworkStatus networkStatus
		{
			set{netStatus = value;}
		}
		
		public Defaults defaults
		{
			set{appDefaults = value;}
		}
		
		public Boolean HintsDisabled
		{
			set{hintsDisabled = value;}	
		}
		
		public static AppDelegate MySelf
		{
			private set{me = value;}
			get{ return AppDelegate.me; }
		}

        public override UIWindow Window {
            get {
                return window;
            }
            set {
                window = value;
            }
        }
	}
}
