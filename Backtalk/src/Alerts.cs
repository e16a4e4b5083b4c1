using System;
using System.Threading.Tasks;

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
	public static class Alerts
	{
		public static Task<bool> ShowAlert(String title, String message)
		{
			var tcs = new TaskCompletionSource<bool>();
			UIApplication.SharedApplication.InvokeOnMainThread(() =>
			{
				var alert = new UIAlertView(title, message, null, "OK", null);
				alert.Clicked += (sender, buttonArgs) => tcs.TrySetResult(buttonArgs.ButtonIndex == alert.CancelButtonIndex);
				alert.Show();
			});
			return tcs.Task;
		}
	}
}
