/*
 * Holds the process-wide singletons. The platform services are created lazily on first access
 * unless one is assigned first. The Core is the one that the public Insights class creates and
 * reuses.
 */
using Xamarin.InsightsCore.Json;
using Foundation;

namespace Xamarin.InsightsCore
{
	internal static class Device
	{
		private static IPlatformServices platformServices;
		private static volatile Core core;

		internal static IPlatformServices PlatformServices
		{
			get { return platformServices ?? (platformServices = new PlatformServices()); }
			set { platformServices = value; }
		}

		internal static bool PlatformServiceExists { get { return platformServices != null; } }

		internal static Core Core
		{
			get { return core; }
			set { core = value; }
		}

		static readonly object SyncRoot = new object();
		public static Insights.CollectionTypes DisabledCollectionTypes;

		public static string Id
		{
			get
			{
				// Reads a freshly built DeviceInfoData, whose ApplicationID is set to an empty
				// string.
				return HardwareDetector.DeviceInfoData.ApplicationID;
			}
		}
	}
}
