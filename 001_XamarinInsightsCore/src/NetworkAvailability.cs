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
			}
		}


		public int LastCommunicationTime
		{
			set
			{
			}
		}

		public NetworkAvailability(IWebPoster clientPoster)
		{
		}

		public bool IsActive
		{
			set
			{
			}
		}
	}
}
