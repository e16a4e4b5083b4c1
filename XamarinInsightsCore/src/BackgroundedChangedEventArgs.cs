/*
 * Event data telling handlers whether the app is now backgrounded.
 */
using System;

namespace Xamarin.InsightsCore
{
	class BackgroundedChangedEventArgs: EventArgs
	{
		public BackgroundedChangedEventArgs (bool isBackgrounded)
		{
			State = isBackgrounded;
		}

		public readonly bool State;
	}
}
