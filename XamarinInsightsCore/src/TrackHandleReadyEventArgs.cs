/*
 * Event data carrying a track identifier, plus the delegate type for handlers that receive it.
 */
using System.Collections.Generic;
using System;

namespace Xamarin.InsightsCore
{
	class TrackHandleReadyEventArgs: EventArgs
	{
		public TrackHandleReadyEventArgs (string uid, IDictionary<string, string> table)
		{
			Identifier = uid;
		}

		public readonly string Identifier;
	}

	delegate void TrackHandleReadyEvent(object source, TrackHandleReadyEventArgs args);
}
