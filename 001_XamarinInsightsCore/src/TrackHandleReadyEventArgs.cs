using System.Collections.Generic;
using System;

namespace Xamarin.InsightsCore
{
	class TrackHandleReadyEventArgs: EventArgs
	{
		/// <summary>
		/// Raised with a track identifier and its key/value table.
		/// </summary>
		public TrackHandleReadyEventArgs (string uid, IDictionary<string, string> table)
		{
		}
	}
}
