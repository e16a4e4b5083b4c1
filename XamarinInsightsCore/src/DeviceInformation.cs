/*
 * Supplies the iOS side of the platform services: memory figures, network reachability probes, and
 * the PlatformServices class that Core talks to. PlatformServices wires BackgroundObserver,
 * reachability changes and the app domain's unhandled exceptions into its own events. It keeps
 * files in a XamarinInsights folder under local application data, hashes with SHA-256 and gzips
 * through CompressionHandler. When Core calls Ready, it drains pending PLCrashReporter reports on
 * a thread-pool thread, raising NewCrashBlob for each one and then purging it. The reachability
 * checks reduce SystemConfiguration flags to a yes or no.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using CoreGraphics;
using Foundation;
using ObjCRuntime;
using SystemConfiguration;
using UIKit;
using Xamarin.InsightsCore.Json;
using Xamarin.InsightsCore.States;
using Log = System.Diagnostics.Debug;


namespace Xamarin.InsightsCore
{
	public class MemoryHelper
	{
		const int KERN_SUCCESS = 0;
		const int TASK_BASIC_INFO = 4;
		const int HOST_VM_INFO = 2;

		static int machTaskSelf;

		/// <summary>
		/// Sequential layout, so that a native call can fill the fields in declaration order.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
		struct task_basic_info
		{
			public int suspend_count;          /* suspend count for task */
			public int virtual_size;           /* virtual memory size (bytes) */
			public int resident_size;          /* resident memory size (bytes) */
			public long user_time;               /* total user run time, terminated threads */
			public long system_time;             /* total system run time, terminated threads */
			public int policy;                 /* default policy for new threads */
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
		struct vm_statistics
		{
			/* # of pages free */
			public int free_count;
			/* # of pages active */
			public int active_count;
			/* # of pages inactive */
			public int inactive_count;
			/* # of pages wired down */
			public int wire_count;
			/* # of zero fill pages */
			public int zero_fill_count;
			/* # of reactivations */
			public int reactivations;
			/* # of pageins */
			public int pageins;
			/* # of pageouts */
			public int pageouts;
			/* # of faults */
			public int faults;
			/* # of copy-on-writes */
			public int cow_faults;
			/* object cache lookups */
			public int lookups;
			/* object cache hits */
			public int hits;
		}

		[DllImport("/usr/lib/libSystem.dylib")]
		static extern int task_info(
			int target_task,     
			int /*task_info_t*/flavor,   
			ref task_basic_info  task_info_out,  
			ref int  task_info_outCnt);

		[DllImport("/usr/lib/libSystem.dylib")]
		static extern int mach_host_self();

		[DllImport("/usr/lib/libSystem.dylib")]
		static extern int host_page_size(
			int host_priv,    
			out int page_size);

		[DllImport("/usr/lib/libSystem.dylib")]
		static extern int host_statistics(
			int host_priv,
			int /*host_flavor_t*/ flavor,    
			ref vm_statistics host_info,
			ref int /*mach_msg_type_number_t*/ host_info_count);

		/// <summary>
		/// Bytes of memory this process uses (its working set).
		/// </summary>
		public static long MemoryUsage()
		{
			// WorkingSet64 is the resident memory in bytes. It is captured when the process object
			// is fetched and is not refreshed.
			using (var process = Process.GetCurrentProcess())
				return process.WorkingSet64;
		}

		/// <summary>
		/// Bytes of memory the runtime sees on this machine.
		/// </summary>
		public static long TotalMemory
		{
			// The memory the GC treats as available, which a configured or container limit can
			// make smaller than the device's RAM.
			get { return GC.GetGCMemoryInfo().TotalAvailableMemoryBytes; }
		}
	}

	/// <summary>
	/// The static default-route probe raises ReachabilityChanged when its flags change. The address
	/// and host checks create a short-lived probe on each call.
	/// </summary>
	internal static class Reachability
	{
		/// <summary>
		/// The host probed for a full connection by HardwareDetector.NetworkState; when it is null,
		/// a fixed public host is used.
		/// </summary>
		public static string HostName;
		static NetworkReachability adHocWiFiNetworkReachability;
		static NetworkReachability defaultRouteReachability;
		static NetworkReachability remoteHostReachability;
		/// <summary>
		/// Raised with a null sender and null arguments, so listeners must query the state
		/// themselves.
		/// </summary>
		public static event EventHandler ReachabilityChanged;

		static void OnChange(NetworkReachabilityFlags flags)
		{
			if (ReachabilityChanged != null)
				ReachabilityChanged(null, null);
		}

		static Reachability()
		{
			// IPAddress.Any stands for the default route, and only this probe is given a change
			// callback.
			defaultRouteReachability = new NetworkReachability(IPAddress.Any);
			defaultRouteReachability.SetNotification(OnChange);
			// Ad-hoc WiFi networks use the link-local range 169.254.0.0/16.
			adHocWiFiNetworkReachability = new NetworkReachability(new IPAddress(new byte[] { 169, 254, 0, 0 }));
		}

		/// <summary>
		/// Throws for a null or empty host. Otherwise it is true only when the flags can be read
		/// and they pass IsReachableWithoutRequiringConnection.
		/// </summary>
		public static bool IsHostReachable(string host)
		{
			if (String.IsNullOrEmpty(host))
				throw new ArgumentNullException("host");

			var r = new NetworkReachability(host);
			var status = r.TryGetFlags(out NetworkReachabilityFlags flags)
					&& IsReachableWithoutRequiringConnection(flags);

			r.Dispose();
			return status;
		}

		/// <summary>
		///  Checks whether the default route is available.  
		/// </summary>
		/// <returns>
		///  Only answers "is the default route available?".
		///  
		///  Should be used by applications that do not connect to a particular host.
		/// </returns>
		public static bool IsRouteAvailable()
		{
			NetworkReachabilityFlags flags;

			if (defaultRouteReachability.TryGetFlags(out flags))
				return IsReachableWithoutRequiringConnection(flags);

			return false;

		}

		/// <summary>
		/// Like IsHostReachable, for an address.
		/// </summary>
		public static bool IsNetworkAvailable(IPAddress address)
		{
			var r = new NetworkReachability(address);
			var status = r.TryGetFlags(out NetworkReachabilityFlags flags)
					&& IsReachableWithoutRequiringConnection(flags);

			r.Dispose();
			return status;
		}

		public static bool IsAdHocWiFiNetworkAvailable()
		{
			NetworkReachabilityFlags flags;

			// Needs exactly Reachable plus IsDirect: any extra flag, such as IsLocalAddress, gives
			// false.
			if (adHocWiFiNetworkReachability.TryGetFlags(out flags))
				return (flags == (NetworkReachabilityFlags.Reachable | NetworkReachabilityFlags.IsDirect));

			return false;
		}

		/// <summary>
		/// Example: Reachable with ConnectionRequired gives false, but adding IsWWAN gives true,
		/// because the cellular link is brought up on demand. ConnectionRequired alone gives false.
		/// </summary>
		static bool IsReachableWithoutRequiringConnection(NetworkReachabilityFlags flags)
		{
			// Is it reachable with the current network configuration?
			bool isReachable = (flags & NetworkReachabilityFlags.Reachable) != 0;

			// Do we need a connection to reach it?
			bool noConnectionRequired = (flags & NetworkReachabilityFlags.ConnectionRequired) == 0;

			// Since the network stack will automatically try to get the WAN up,
			// probe that
			if ((flags & NetworkReachabilityFlags.IsWWAN) != 0)
				noConnectionRequired = true;

			return isReachable && noConnectionRequired;
		}
	}

	internal partial class PlatformServices : IPlatformServices
	{
		/// <summary>
		/// The first access to Device.PlatformServices runs this constructor, which also enables
		/// PLCrashReporter and hooks the app domain's unhandled exceptions.
		/// </summary>
		public PlatformServices()
		{
			var backgroundStateObserver = new BackgroundObserver();
			// DebugMode is read once here, so turning it on later adds no logging to this
			// instance.
			if (Insights.DebugMode)
			{
				try
				{
					backgroundStateObserver.BackgroundedChanged += (source, args) =>
					{
						if (args.State)
						{
							Log.WriteLine("App going into background.", Insights.TAG);
						}
						else
						{
							Log.WriteLine("App coming into foreground.", Insights.TAG);
						}
					};

					backgroundStateObserver.Terminating += (source, args) => Log.WriteLine("App terminating.", Insights.TAG);
					NewCrashBlob += (sender, blob) => Log.WriteLine("Platform got new CrashBlob.", Insights.TAG);
					UnhandledException += (sender, args) => Log.WriteLine("New UnhandledException came in.", Insights.TAG);
				}
				catch
				{
				}
			}

			// Attached after the debug loggers, so their log lines come first for each event.
			backgroundStateObserver.BackgroundedChanged += OnBackgroundedChanged;
			backgroundStateObserver.Terminating += OnTerminating;

			// Touching ReachabilityChanged runs Reachability's static constructor, which registers
			// the default-route callback. Each change recomputes the network state from fresh
			// probes.
			Reachability.ReachabilityChanged += (sender, args) =>
			{
				var connectionStatus = HardwareDetector.FuzzyNetworkState;
				NetworkChanged?.Invoke(null, new FuzzyNetworkChangeEventArgs(connectionStatus));
			};

			backgroundObserver = backgroundStateObserver;
			AppDomain.CurrentDomain.UnhandledException += CurrentDomainOnUnhandledException;

			crashReporterHandler = new PLCrashReporterHandler();
		}

		readonly BackgroundObserver backgroundObserver;


		readonly PLCrashReporterHandler crashReporterHandler;

		DeviceResolution deviceResolution;

		void UpdateDeviceResolution(DeviceResolution res)
		{
			deviceResolution = res;
		}

		/// <summary>
		/// Raised only when a handler is attached; Core attaches one during initialization.
		/// </summary>
		public void EmitInternalException(Exception exception, bool disableInsights = false)
		{
			var handler = InternalException;

			if (handler != null)
				handler(this, new PortableUnhandledExceptionEventArgs(exception, disableInsights));
		}

		public event EventHandler<PortableUnhandledExceptionEventArgs> UnhandledException;
		public event EventHandler<PortableUnhandledExceptionEventArgs> InternalException;
		public event EventHandler<BackgroundedChangedEventArgs> BackgroundStateChange;
		public event EventHandler<EventArgs> Terminating;
		public event EventHandler<PortableCrashBlobEventArgs> NewCrashBlob;
		public event EventHandler<FuzzyNetworkChangeEventArgs> NetworkChanged;

		public delegate void UnhandledExceptionMockHandler(Exception exception);

		/// <summary>
		/// Core calls this after attaching its NewCrashBlob handler, because recovered reports are
		/// delivered only through that event.
		/// </summary>
		public void Ready()
		{
			CheckCrashReports();
		}

		public void InjectMockEventEmitter(IMockUnhandledExceptionEventEmitter eventEmitter)
		{
			eventEmitter.UnhandledException += MockOnUnhandledException;
		}

		/// <summary>
		/// The app's storage folder under this machine's home; a relative id names a file in it.
		/// </summary>
		static string StoragePath(string id)
		{
			// DoNotVerify returns the path without checking that it exists. CreateDirectory then
			// makes the folder, or does nothing if it already exists.
			var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "XamarinInsights");
			Directory.CreateDirectory(folder);
			// Path.Combine returns id unchanged when id is rooted, so an absolute path bypasses
			// the folder.
			return Path.Combine(folder, id);
		}

		public string GetDeviceId()
		{
			return Device.Id;
		}

		public bool IsBackgrounded()
		{
			return backgroundObserver.IsBackgrounded;
		}

		public IExceptionProcessor GetExceptionProcessor()
		{
			return new DefaultExceptionProcessor();
		}

		public Assembly[] GetAssemblies()
		{
			return AppDomain.CurrentDomain.GetAssemblies();
		}

		public Task<AppState> GetAppState()
		{
			return Task.Run(() => GetAppStateBlocking());
		}

		public Task<DeviceState> GetDeviceState()
		{
			return Task.Run(() => GetDeviceStateBlocking());
		}

		public Task<DeviceInfoData> GetDeviceInfoData()
		{
			// Builds a fresh DeviceInfoData on each call.
			return Task.Run(() => HardwareDetector.DeviceInfoData);
		}

		public Task<Stream> GetFileReadStream(string id)
		{
			// Opened synchronously, so a missing file throws here rather than inside the returned
			// task.
			return Task.FromResult<Stream>(File.OpenRead(StoragePath(id)));
		}

		public Task<Stream> GetFileWriteStream(string id)
		{
			return Task.FromResult(GetFileWriteStreamBlocking(id));
		}

		public Stream GetFileWriteStreamBlocking(string id)
		{
			// File.Create truncates an existing file, so each write replaces the file's whole
			// contents.
			return File.Create(StoragePath(id));
		}

		/// <summary>
		/// File names (not paths) in the storage folder.
		/// </summary>
		public string[] GetDirectoryListing()
		{
			// StoragePath of an empty string is the folder itself.
			return Directory.GetFiles(StoragePath("")).Select(Path.GetFileName).ToArray();
		}

		public void DeleteFile(string filename)
		{
			File.Delete(StoragePath(filename));
		}

		public AppState GetAppStateBlocking()
		{
			return new AppState { Backgrounded = IsBackgrounded(), MemoryUse = HardwareDetector.MemoryUse, Orientation = HardwareDetector.Orientation };
		}

		public DeviceState GetDeviceStateBlocking()
		{
			return HardwareDetector.DeviceState;
		}

		public string GetAppVersion()
		{
			// Null when the bundle has no short version string.
			return NSBundle.MainBundle.ObjectForInfoDictionary("CFBundleShortVersionString")?.ToString();
		}

		public bool IsCompressedStreamSupported()
		{
			return true;
		}

		/// <summary>
		/// Gzip; the states' CompressionMode is numbered unlike System.IO.Compression's.
		/// </summary>
		public Stream GetCompressedStream(Stream stream, CompressionMode compressionMode)
		{
			return CompressionHandler.GetGzipCompressedStream(stream, compressionMode == CompressionMode.Compress
				? System.IO.Compression.CompressionMode.Compress : System.IO.Compression.CompressionMode.Decompress);
		}

		public IWebPoster CreateWebPoster()
		{
			return new WebPoster40();
		}

		public IStopwatch GetStopwatch()
		{
			return new PlatformStopWatch();
		}

		/// <summary>
		/// SHA-256 of the UTF-8 bytes, in hex.
		/// </summary>
		public string GenerateHash(string input)
		{
			// Convert.ToHexString produces upper-case hex, 64 characters for the 32-byte digest. A
			// null input throws.
			return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(input)));
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void LogDebug(string message)
		{
			Log.WriteLine(message);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void LogWarning(string message)
		{
			Log.WriteLine(message);
		}

		void CheckForNewCrashReporterReports()
		{
			// Once termination has begun, no scan is queued.
			if (Core.ShutdownRequested)
				return;

			// Runs on the thread pool, so initialization does not wait for crash reports to be
			// read.
			ThreadPool.QueueUserWorkItem(o =>
			{
				HandlePendingCrashReporterReport();
			});
		}

		void HandlePendingCrashReporterReport()
		{
			// At most ten passes, so a report that cannot be purged does not loop forever.
			for (int maxCrashReports = 10; maxCrashReports > 0; maxCrashReports--)
			{
				if (!crashReporterHandler.HasPendingCrashReport)
				{
					return;
				}

				// Each report gets a new id, with the current time as its detect time.
				CrashReportState.Load();
				// Null when no report remains or when loading failed; in the second case the
				// handler has already purged it.
				var report = crashReporterHandler.PendingCrashReports;

				try
				{
					// Purged only after the handlers return without throwing, so a report that
					// failed to be saved is kept for a later launch.
					if (NewCrashBlob != null) NewCrashBlob(this, new PortableCrashBlobEventArgs(new CrashBlob(report, CrashReportState.LastCrashedInBackground, CrashReportState.LastCrashBlobId, CrashReportState.LastDetectTime)));
					crashReporterHandler.PurgePendingCrashReport();
				}
				catch (Exception exc)
				{
				}
			}
		}

		#region Unhandled Exception Handling

		void MockOnUnhandledException(object sender, PortableUnhandledExceptionEventArgs portableUnhandledExceptionEventArgs)
		{
			HandleException(sender, portableUnhandledExceptionEventArgs.Exception);
		}

		void HandleException(object sender, Exception exception)
		{
			if (UnhandledException != null)
			{
				UnhandledException(sender, new PortableUnhandledExceptionEventArgs(exception, false));
			}
		}

		void CurrentDomainOnUnhandledException(object sender, System.UnhandledExceptionEventArgs unhandledExceptionEventArgs)
		{
			// Thrown objects that are not Exceptions are ignored.
			var exception = unhandledExceptionEventArgs.ExceptionObject as Exception;
			if (exception != null)
			{
				try
				{
					HandleException(sender, exception);
				}
				catch
				{
					// we ARE Insights, ignore any problems
				}
			}
		}

		#endregion

		void OnBackgroundedChanged(object source, BackgroundedChangedEventArgs args)
		{
			var handler = BackgroundStateChange;

			// The source is the BackgroundObserver, passed through unchanged.
			if (handler != null)
				handler(source, args);
		}

		void OnTerminating(object source, EventArgs args)
		{
			var handler = Terminating;

			if (handler != null)
				handler(source, args);
		}

		void CheckCrashReports()
		{
			CheckForNewCrashReporterReports();
		}

		void OnFirstRun(object sender, EventArgs args)
		{
		}
	}
}
