// Stand-in for the phone's CoreTelephony: this machine has no cellular carrier.
using System;

namespace CoreTelephony
{
	public class CTCarrier
	{
		public string CarrierName;
	}

	public class CTTelephonyNetworkInfo : IDisposable
	{
		/// <summary>No SIM on this machine, so there is no carrier.</summary>
		public CTCarrier CurrentCarrier { get { return null; } }

		public void Dispose() { }
	}
}
