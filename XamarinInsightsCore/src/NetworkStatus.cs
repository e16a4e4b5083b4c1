/*
 * Reachability levels: none, over carrier data, or over Wi-Fi.
 */
namespace Xamarin.InsightsCore
{
	internal enum NetworkStatus
	{
		NotReachable = 0,
		ReachableViaCarrierDataNetwork = 1,
		ReachableViaWiFiNetwork = 2
	}
}
