using System;
using System.Net.Sockets;
using SystemConfiguration;

#if __UNIFIED__
using Foundation;
using UIKit;
#else
using MonoTouch.Foundation;
using MonoTouch.UIKit;
#endif

namespace Backtalk
{
	public static class Reachability
	{
        private static NetworkReachability adHocWiFiNetworkReachability;
        private static NetworkReachability defaultRouteReachability;
        private static NetworkReachability remoteHostReachability;

        /// <summary>
        /// Occurs when reachability changes.
        /// </summary>
        public static event EventHandler ReachabilityChanged;

        static NetworkReachability.Notification cbA;
        static NetworkReachability.Notification cbB;
        static NetworkReachability.Notification cbC;

        static void OnChange(NetworkReachabilityFlags flags)
		{
		}
		
		
		public static string HostName = null;
	}
}
