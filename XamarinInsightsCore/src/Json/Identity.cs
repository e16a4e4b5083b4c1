/*
 * Envelope carrying an identifier with string traits, plus the base revision and linked identity.
 */
using System.Collections.Generic;

namespace Xamarin.InsightsCore.Json
{
	internal class Identity: Envelope
	{
		public IDictionary<string, string> Traits;
		public string Identifier;

		public Identity(int apiRevision, string linkedIdentity)
			: base(apiRevision, linkedIdentity)
		{
		}
	}
}
