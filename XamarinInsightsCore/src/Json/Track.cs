/*
 * Envelope carrying a track identifier and string properties, plus the base revision and linked
 * identity.
 */
using System.Collections.Generic;

namespace Xamarin.InsightsCore.Json
{
	internal class Track: Envelope
	{
		public IDictionary<string, string> Properties;
		public string TrackId;

		public Track(int apiRevision, string linkedIdentity)
			: base(apiRevision, linkedIdentity)
		{
		}
	}
}
