// Stand-in for the phone's SystemConfiguration reachability: answers from this machine's network
// interfaces and its DNS resolver.
using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;

namespace SystemConfiguration
{
	[Flags]
	public enum NetworkReachabilityFlags
	{
		TransientConnection = 1,
		Reachable = 2,
		ConnectionRequired = 4,
		ConnectionOnTraffic = 8,
		InterventionRequired = 16,
		ConnectionOnDemand = 32,
		IsLocalAddress = 65536,
		IsDirect = 131072,
		IsWWAN = 262144,
	}

	public class NetworkReachability : IDisposable
	{
		public delegate void Notification(NetworkReachabilityFlags flags);

		readonly IPAddress address;
		readonly string host;
		Notification notification;

		public NetworkReachability(IPAddress address) { this.address = address; }

		public NetworkReachability(string host) { this.host = host; }

		/// <summary>The notification is called when this machine's network addresses change.</summary>
		public bool SetNotification(Notification callback)
		{
			notification = callback;
			// The handler runs on the thread of the system's address-change event, not on the main
			// loop, and each call adds another handler; the phone calls back on the run loop the
			// reachability is scheduled on.
			NetworkChange.NetworkAddressChanged += (sender, args) =>
			{
				TryGetFlags(out var flags);
				notification?.Invoke(flags);
			};
			return true;
		}

		public bool TryGetFlags(out NetworkReachabilityFlags flags)
		{
			flags = 0;
			try
			{
				var up = NetworkInterface.GetAllNetworkInterfaces().Where(i => i.OperationalStatus == OperationalStatus.Up || i.NetworkInterfaceType == NetworkInterfaceType.Loopback).ToList();
				if (host != null)
				{
					if (Dns.GetHostAddresses(host).Length > 0)
						flags = NetworkReachabilityFlags.Reachable;
				}
				else if (IPAddress.IsLoopback(address))
				{
					if (up.Any(i => i.NetworkInterfaceType == NetworkInterfaceType.Loopback))
						flags = NetworkReachabilityFlags.Reachable | NetworkReachabilityFlags.IsLocalAddress | NetworkReachabilityFlags.IsDirect;
				}
				else if (address.Equals(IPAddress.Any))
				{
					if (up.Any(i => i.NetworkInterfaceType != NetworkInterfaceType.Loopback && i.GetIPProperties().GatewayAddresses.Count > 0))
						flags = NetworkReachabilityFlags.Reachable;
				}
				else if (up.SelectMany(i => i.GetIPProperties().UnicastAddresses).Any(a => a.Address.Equals(address)))
				{
					flags = NetworkReachabilityFlags.Reachable | NetworkReachabilityFlags.IsLocalAddress | NetworkReachabilityFlags.IsDirect;
				}
				return true;
			}
			catch (Exception)
			{
				return host != null;
			}
		}

		public void Dispose() { }
	}
}
