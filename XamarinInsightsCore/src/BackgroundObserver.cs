/*
 * Turns UIKit application lifecycle notifications into two .NET events, one for a change in the
 * backgrounded flag and one for termination. The constructor subscribes to the default
 * notification center. Foregrounding, launch and becoming active report false, entering the
 * background reports true, and IsBackgrounded keeps the last reported value for polling.
 */
using System;
using Foundation;
using UIKit;


namespace Xamarin.InsightsCore
{
	internal class BackgroundObserver
	{
		public event EventHandler<BackgroundedChangedEventArgs> BackgroundedChanged;
		public event EventHandler<EventArgs> Terminating;
		public bool IsBackgrounded;

		public BackgroundObserver()
		{
			IsBackgrounded = false;

			NSNotificationCenter.DefaultCenter.AddObserver(UIApplication.WillEnterForegroundNotification,
				args => EmitBackgroundChange(false));
			NSNotificationCenter.DefaultCenter.AddObserver(UIApplication.WillTerminateNotification,
				args => WillTerminate());
			NSNotificationCenter.DefaultCenter.AddObserver(UIApplication.DidFinishLaunchingNotification,
				args => EmitBackgroundChange(false));
			NSNotificationCenter.DefaultCenter.AddObserver(UIApplication.DidBecomeActiveNotification,
				args => EmitBackgroundChange(false));
			NSNotificationCenter.DefaultCenter.AddObserver(UIApplication.DidEnterBackgroundNotification,
				args => EmitBackgroundChange(true));
		}

		/// <summary>
		/// Raised on every notification, even when the state has not changed, so launch followed by
		/// becoming active reports false twice.
		/// </summary>
		private void EmitBackgroundChange(bool state)
		{
			// Set before the event is raised, so handlers that poll IsBackgrounded already see the
			// new state.
			IsBackgrounded = state;

			if (BackgroundedChanged != null)
			{
				BackgroundedChanged(this, new BackgroundedChangedEventArgs(state));
			}
		}

		private void WillTerminate()
		{
			if (Terminating != null)
			{
				Terminating(this, new EventArgs());
			}
		}
	}
}
