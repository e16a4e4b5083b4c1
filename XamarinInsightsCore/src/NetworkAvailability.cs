using Xamarin.InsightsCore.States;
using Xamarin.InsightsCore;

namespace Xamarin.InsightsCore
{
	internal class NetworkAvailability
	{
		public FuzzyNetworkState NetworkState;
		int lastCommunicationTime;
		readonly CachedString lastCommunicationTimeCache;
		readonly IWebPoster clientPoster;
		bool isActiveOverride;
		bool forceCommunication;

		public bool ForceCommunication
		{
			set
			{
				forceCommunication = value;
			}
		}


		/// <summary>
		/// Seconds since 1970, kept on disk as Resources.StoredLastCommunicationTime.
		/// </summary>
		public int LastCommunicationTime
		{
			set
			{
				lastCommunicationTime = value;
				lastCommunicationTimeCache.Value = value.ToString();
			}
		}

		public NetworkAvailability(IWebPoster clientPoster)
		{
			this.clientPoster = clientPoster;
			lastCommunicationTimeCache = new CachedString(Resources.StoredLastCommunicationTime, true);
		}

		/// <summary>
		/// Whether to communicate: forced, set active, or while the network state is not None.
		/// </summary>
		public bool IsActive
		{
			get
			{
				return forceCommunication || isActiveOverride || NetworkState != FuzzyNetworkState.None;
			}
			set
			{
				isActiveOverride = value;
			}
		}
	}
}
