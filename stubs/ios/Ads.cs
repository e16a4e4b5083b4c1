// Stand-ins for the two ad SDKs (Vungle and RevMob): no ad network is reached; an ad that would be
// shown is printed as a line.
using System;
using Foundation;
using UIKit;

namespace Vungle
{
	public class VungleSDKDelegate : NSObject
	{
		public virtual void VungleSDKhasCachedAdAvailable() { }
		public virtual void VungleSDKwillCloseAdWithViewInfo(NSDictionary viewInfo, bool willPresentProductSheet) { }
		public virtual void VungleSDKwillCloseProductSheet(NSObject productSheet) { }
		public virtual void VungleSDKwillShowAd() { }
	}

	public class VungleSDK : NSObject
	{
		static string appId;

		public static void Init(string applicationId) { appId = applicationId; }

		/// <summary>Shows a video ad, as a printed line.</summary>
		public static void PlayAd()
		{
			Console.WriteLine("[ad] Vungle video ad" + (appId == null ? " (SDK not started)" : ""));
		}

		public void PlayAd(UIViewController controller) { PlayAd(); }
	}
}

namespace Vungle.iOS
{
	public class VungleSDK : Vungle.VungleSDK { }

	public class VungleSDKDelegate : Vungle.VungleSDKDelegate { }
}

namespace RevMob.iOS
{
	public enum RevMobAdsTestingMode { Off, WithAds, WithoutAds }

	public enum RevMobBannerPosition { TopCenter, BottomCenter }

	public enum RevMobBannerAnimationID { FadeBannerAnimationID }

	public class RevMobFullscreen : NSObject
	{
		public void showAd() { Console.WriteLine("[ad] RevMob fullscreen ad"); }
	}

	public class RevMobBanner : NSObject
	{
		/// <summary>
		/// Calls success at once, with no loading, where the RevMob SDK loads the banner first.
		/// </summary>
		public void loadWithSuccessHandler(Action<RevMobBanner> success) { success(this); }

		public bool showAnimatedAtPosition(RevMobBannerPosition position, RevMobBannerAnimationID animation)
		{
			Console.WriteLine("[ad] RevMob banner at " + position);
			return true;
		}

		public void hide() { Console.WriteLine("[ad] RevMob banner hidden"); }
	}

	public class RevMobAds : NSObject
	{
		/// <summary>
		/// Here and in createBanner every handler is dropped and never called, unlike the RevMob
		/// SDK.
		/// </summary>
		public RevMobFullscreen createFullscreen(Action<RevMobFullscreen, NSError> failed, Action clicked, Action closed) { return new RevMobFullscreen(); }

		public RevMobBanner createBanner(Action<RevMobBanner, NSError> failed, Action displayed, Action closed, Action clicked) { return new RevMobBanner(); }
	}
}
