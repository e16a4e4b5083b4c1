using System;
using System.Net;
using Foundation;
using UIKit;
using Xamarin.InsightsCore.States;
using Xamarin.InsightsCore.Json;

namespace Xamarin.InsightsCore
{
	/// <summary>
	///  Wraps the computation of device information, such as memory use, dimensions, etc.
	/// </summary>
	internal static class HardwareDetector
	{
		const string hardwareProperty = "hw.machine";

		/// <summary>
		/// Gets an object that represents the current state of the device - battery level, free space, memory use, etc.
		/// </summary>
		public static DeviceState DeviceState
		{
			get
			{
				return new DeviceState
				{
					BatteryLevel = BatteryLevel,
					Charging = IsCharging,
					FreeSpace = FreeSpace,
					DeviceOrientation = Orientation,
					MemoryUse = MemoryUse,
					TotalMemory = TotalMemory,
					MobileOperator = CellularProvider,
					NetworkState = NetworkState
				};
			}
		}

		/// <summary>
		/// Gets an object that contains general non-changing information about the device - model, OS, resolution, etc.
		/// </summary>
		public static DeviceInfoData DeviceInfoData
		{
			get
			{
				return new DeviceInfoData
				{
					ApplicationID = "",
					Drives = null,
					Jailbroken = IsJailBroken,
					Manufacturer = "Apple",
					MobileOperator = CellularProvider,
					Model = Model,
					OS = "iOS",
					PhysicalSize = PhysicalSize,
					Resolution = Resolution,
					TotalMemory = TotalMemory,
					Version = Version
				};
			}
		}

		/// <summary>
		///  Gets a string representing the model of this device
		/// </summary>
		public static string Model
		{
			get
			{
				return UIDevice.CurrentDevice.Model;
			}
		}

		/// <summary>
		///  Gets an object which contains the current device resolution - e.g. 750x1334. This takes into account
		///  the UIScreen scale.
		/// </summary>
		public static DeviceResolution Resolution
		{
			get
			{
				var bounds = UIScreen.MainScreen.Bounds;
				var scale = UIScreen.MainScreen.Scale;
				var res = new DeviceResolution
				{
					Height = (float)bounds.Height,
					Width = (float)bounds.Width
				};
				// Converts points to pixels. For example, 375x667 points at scale 2 gives
				// 750x1334.
				if (scale > 1.0) {
					res.Height = (float)(res.Height*scale);
					res.Width = (float)(res.Width*scale);
				}
				return res;

			}
		}

		/// <summary>
		///  Gets a DeviceResolution object that represents the actual physical size of the device, e.g. the iPhone 5's physical size
		///  is 640x1036, the simulator is 320x518
		/// </summary>
		public static DeviceResolution PhysicalSize
		{
			get
			{
				try
				{
					var plist = NSDictionary.FromFile(@"/System/Library/Frameworks/CoreGraphics.framework/Resources/Info.plist");
					// A missing key or missing file makes the cast or dereference throw, and the
					// catch then falls back to the screen resolution.
					plist.TryGetValue(new NSString("canvas_height"), out var height);
					plist.TryGetValue(new NSString("canvas_width"), out var width);
					return new DeviceResolution
					{
						Height = (float)((NSNumber)height).DoubleValue,
						Width = (float)((NSNumber)width).DoubleValue
					};
				}
				catch (Exception ex)
				{
					return Resolution;
				}

			}
		}

		/// <summary>
		///  Gets a string that represents the current orientation of the device - portrait, portrait upside down, landscape
		///  left or landscape right
		/// </summary>
		public static string Orientation
		{
			get {
				UIDeviceOrientation devOrientation = UIDevice.CurrentDevice.Orientation;
				switch (devOrientation)
				{
					case UIDeviceOrientation.Portrait:
					case UIDeviceOrientation.PortraitUpsideDown:
					case UIDeviceOrientation.LandscapeLeft:
					case UIDeviceOrientation.LandscapeRight:
						return devOrientation.ToString();
					// When the device orientation is face up, face down or unknown, the app's
					// status bar orientation is used instead.
					default:
						UIInterfaceOrientation appOrientation = UIApplication.SharedApplication.StatusBarOrientation;
						return appOrientation.ToString();
				}
			}
		}

		public static long FreeSpace
		{
			get
			{
				// The file system of the app's home directory.
				var fileAttributes = NSFileManager.DefaultManager.GetFileSystemAttributes(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile));
				return (long)fileAttributes.FreeSize;
			}
		}

		/// <summary>
		///  Gets a token that represents the actual network state - is it available, does it provide a full connection, etc.
		/// </summary>
		public static string NetworkState
		{
			get
			{
				// The checks run in order and the first match wins, so their order decides the
				// label.
				if (Reachability.IsNetworkAvailable(IPAddress.Loopback))
				{
					return "Loopback";
				}

				if (Reachability.IsNetworkAvailable(IPAddress.None))
				{
					return "No Connection";
				}

				// When HostName is not set, a public host is used to test for full connectivity.
				if (Reachability.IsHostReachable(Reachability.HostName ?? "www.github.com"))
				{
					return "Full Connection";
				}

				if (Reachability.IsAdHocWiFiNetworkAvailable())
				{
					return "WiFi";
				}

				if (Reachability.IsNetworkAvailable(IPAddress.Any))
				{
					return "Router";
				}

				return "No Connection";
			}
		}

		/// <summary>
		///  Gets a token that represents the actual network state, using a more fuzzy definition than NetworkState
		/// </summary>
		public static FuzzyNetworkState FuzzyNetworkState
		{
			// Reports None only when the None or Loopback probes succeed. Everything else counts as
			// Unlimited.
			get
			{
				if (Reachability.IsNetworkAvailable(IPAddress.None) || Reachability.IsNetworkAvailable(IPAddress.Loopback))
				{
					return FuzzyNetworkState.None;
				}

				return FuzzyNetworkState.Unlimited;
			}
		}


		public static long MemoryUse
		{
			get
			{
				return MemoryHelper.MemoryUsage();
			}
		}

		public static long TotalMemory
		{
			get
			{
				return MemoryHelper.TotalMemory;
			}
		}

		public static string CellularProvider
		{
			get
			{
				// CurrentCarrier is null when there is no SIM, which gives an empty string.
				using (var info = new CoreTelephony.CTTelephonyNetworkInfo())
				{
					return info.CurrentCarrier?.CarrierName ?? "";
				}
			}
		}

		public static string Version
		{
			get { return UIDevice.CurrentDevice.SystemVersion; }
		}

		/// <summary>
		///  Gets whether the device is jailbroken; detection is turned off, so this is always false
		/// </summary>
		public static bool IsJailBroken
		{
			get
			{
				return false;
			}
		}

		public static float BatteryLevel
		{
			get
			{
				//never collect battery information
				return 0;
			}
		}

		public static bool IsCharging
		{
			get
			{
				//never collect battery information
				return false;
			}
		}
	}

}
