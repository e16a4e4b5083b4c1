/*
 * Holds the SDK's central state and turns public calls and platform events into envelopes that
 * WebApi queues in its journal. The configuration setters may run before Initialize. Initialize
 * builds the WebApi once, subscribes to the platform's exception, lifecycle, crash-blob and
 * network events, checks the device info hash and queues a communication. Identify, Track and
 * Report return early while transmission is disabled (for reports, also while collection is
 * disabled); otherwise they submit and queue a send. Termination and unhandled exceptions save to
 * disk before trying to communicate synchronously. CrashReportState stamps each recovered crash
 * report.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.InsightsCore;
using Xamarin.InsightsCore.Json;
using System.Collections.Concurrent;

namespace Xamarin.InsightsCore
{
	internal class CrashReportState
	{
		/// <summary>
		/// Read when a recovered crash report is wrapped into a CrashBlob; Load leaves it
		/// unchanged.
		/// </summary>
		public static bool LastCrashedInBackground;
		public static DateTime LastDetectTime;
		public static Guid LastCrashBlobId;

		/// <summary>
		/// The state of the report about to be handled: detected now, under a new id.
		/// </summary>
		public static void Load()
		{
			LastDetectTime = DateTime.UtcNow;
			LastCrashBlobId = Guid.NewGuid();
		}
	}
}

namespace Xamarin.InsightsCore
{
	internal partial class Core
	{
		/// <summary>
		/// Null until initialization. The Report methods and the event handlers use it without a
		/// check, so they rely on the Insights entry points testing IsInitialized first.
		/// </summary>
		internal WebApi WebApi;

		bool disableCollection, disableDataCommunication;
		bool disableExceptionCatching, forceDataCommunication;
		/// <summary>
		/// Static so that PlatformServices can stop scanning for crash reports once OnTerminating
		/// has set it.
		/// </summary>
		internal static volatile bool ShutdownRequested;
		bool silentDisable;
		volatile string userIdentity;
		readonly CachedString cachedIdentity;
		/// <summary>
		/// Holds the hash of the last device info JSON submitted, so DeviceInfoCheck resends only
		/// when the info changes.
		/// </summary>
		readonly CachedString cachedDeviceInfo;
		bool initialized;

		/// <summary>
		/// A non-empty value identifies that user with a single "$default" trait whose value is
		/// empty; null or empty is ignored.
		/// </summary>
		public string UserIdentity
		{
			set
			{
				if (!string.IsNullOrEmpty(value))
					Identify(value, "$default", "");
			}
		}

		public Core()
		{
			cachedIdentity = new CachedString(Resources.StoredIdentityHash);
			cachedDeviceInfo = new CachedString(Resources.StoredDeviceInfoHash);
		}

		public bool ForceDataCommunication
		{
			set
			{
				// Also kept in a field, because the WebApi that applies it may not exist yet;
				// Initialize copies it across.
				forceDataCommunication = value;
				if (WebApi != null)
					WebApi.networkAvailability.ForceCommunication = value;
			}
		}

		/// <summary>
		/// Checked only by the Report methods and by crash blobs; Identify, Track and the device
		/// info check still run.
		/// </summary>
		public bool DisableCollection
		{
			set
			{
				disableCollection = value;
			}
		}

		/// <summary>
		/// Checked by every public submission path and before each communication this class starts;
		/// the unhandled-exception handlers still save their reports.
		/// </summary>
		public bool DisableDataCommunication
		{
			set
			{
				disableDataCommunication = value;
			}
		}

		/// <summary>
		/// Read only during initialization, so it must be set before then to keep the app domain
		/// and task scheduler hooks off.
		/// </summary>
		public bool DisableExceptionCatching
		{
			set
			{
				disableExceptionCatching = value;
			}
		}

		/// <summary>
		/// Reports the SDK's own failures under the internal diagnostic source. Terminating ones
		/// are written to disk at once; others wait in the journal.
		/// </summary>
		void HandleInternalException(object source, PortableUnhandledExceptionEventArgs arguments)
		{
			if (arguments.IsTerminating)
				WebApi.SubmitExceptionAndSave(arguments.Exception, ReportSeverity.Error, InternalMetadata.INTERNAL_DIAGNOSTIC);
			else
				WebApi.SubmitException(arguments.Exception, ReportSeverity.Error, InternalMetadata.INTERNAL_DIAGNOSTIC);
		}

		public void Initialize(string apiKey)
		{
			InitializeWithAllOptions(apiKey, null);
		}

		public void Initialize(WebApi mockWebApi)
		{
			InitializeWithAllOptions(null, mockWebApi);
		}

		/// <summary>
		/// Runs once: a second call does nothing. The environment variable INSIGHTS_HOST, when
		/// set, names the host the WebApi posts to.
		/// </summary>
		void InitializeWithAllOptions(string apiKey, WebApi mockWebApi)
		{
			if (initialized)
				return;
			if (string.IsNullOrEmpty(apiKey) && mockWebApi == null)
				throw new InvalidInitialization("Initialize needs an api key");
			// Marked only after the check, so a call that threw can be retried with a key.
			initialized = true;

			var host = Environment.GetEnvironmentVariable("INSIGHTS_HOST");
			// A supplied WebApi takes precedence over both the key and INSIGHTS_HOST.
			WebApi = mockWebApi ?? (string.IsNullOrEmpty(host) ? new WebApi(apiKey) : new WebApi(apiKey, host));
			WebApi.networkAvailability.ForceCommunication = forceDataCommunication;

			var platformServices = Device.PlatformServices;
			if (!disableExceptionCatching)
			{
				platformServices.UnhandledException += PlatformServicesOnUnhandledException;
				TaskScheduler.UnobservedTaskException += TaskSchedulerOnUnobservedTaskException;
			}
			platformServices.InternalException += HandleInternalException;
			platformServices.BackgroundStateChange += OnPlatformBackgroundStateChange;
			platformServices.Terminating += OnPlatformTerminating;
			platformServices.NewCrashBlob += OnNewCrashBlob;
			platformServices.NetworkChanged += OnNetworkChanged;
			// Identify fires this message so the device info is resent under the new identity.
			MessageBus.AddListener(MessageBusEvent.SendDeviceInfo, OnSendDeviceInfo);

			// Ready starts the crash report scan, which raises NewCrashBlob, so that handler is
			// attached above first.
			platformServices.Ready();
			// Runs synchronously: it blocks on the device info task before returning.
			DeviceInfoCheck();
			// Posts what earlier runs left behind.
			if (!disableDataCommunication)
				WebApi.QueueCommunication();
		}

		void OnNetworkChanged(object sender, FuzzyNetworkChangeEventArgs fuzzyNetworkChangeEventArgs)
		{
			WebApi.networkAvailability.NetworkState = fuzzyNetworkChangeEventArgs.State;
		}

		void OnNewCrashBlob(object source, PortableCrashBlobEventArgs args)
		{
			ReportCrashBlob(args.Blob, args.BlobType);
		}

		//TRAITS        IDENTIFY
		public void Identify(string uid, string key, string value)
		{
			if (disableDataCommunication || silentDisable)
			{
				return;
			}

			// Failures, including a null uid, are caught and dropped, so identification does not
			// throw into the caller.
			try
			{
				if (uid == null)
				{
					throw new ArgumentNullException("uid");
				}

				WebApi.SubmitIdentifyInformation(uid, key, value);
				// The device info is then resubmitted, carrying the identity that the submission
				// above just linked.
				MessageBus.FireEvent(MessageBusEvent.SendDeviceInfo);
				WebApi.QueueCommunication();
			}
			catch (Exception exception)
			{
			}
		}

		//Identify uid with dictionary of values
		public void Identify(string uid, IDictionary<string, string> data)
		{
			if (disableDataCommunication || silentDisable)
			{
				return;
			}

			try
			{
				if (uid == null)
				{
					throw new ArgumentNullException("uid");
				}

				// An empty dictionary is rejected like a null one; the catch below drops the
				// exception, so nothing is sent.
				if (data == null || data.Count == 0)
				{
					throw new ArgumentNullException("data");
				}

				WebApi.SubmitIdentifyInformation(uid, data);
				MessageBus.FireEvent(MessageBusEvent.SendDeviceInfo);
				WebApi.QueueCommunication();
			}
			catch (Exception exception)
			{
			}
		}

		//TRACK
		public void Track(string uid, IDictionary<string, string> table = null)
		{
			//bail out early if collection/transmission has been disabled
			if (disableDataCommunication || silentDisable)
			{
				return;
			}

			try
			{
				if (uid == null)
				{
					throw new ArgumentNullException("uid");
				}

				WebApi.SubmitTrackInformation(uid, table);
				WebApi.QueueCommunication();
			}
			catch (Exception exception)
			{
			}
		}

		//REPORTS / LOGS      LOG     REPORT
		public void Report(Exception exception = null, ReportSeverity warningLevel = ReportSeverity.Warning)
		{
			//bail out early if collection/transmission has been disabled
			if (disableDataCommunication || disableCollection || silentDisable)
			{
				return;
			}

			// Errors are written to disk right away. Warnings wait in the journal until its
			// delayed write or the next send.
			if (warningLevel == ReportSeverity.Error)
			{
				WebApi.SubmitExceptionAndSave(exception, warningLevel);
			}
			else
			{
				WebApi.SubmitException(exception, warningLevel);
			}

			WebApi.QueueCommunication();
		}

		/// <summary>
		/// The extraData pairs go into ExtraInfo as text, attached to the exception.
		/// </summary>
		public void Report(Exception exception, IDictionary extraData, ReportSeverity warningLevel = ReportSeverity.Warning)
		{
			//bail out early if collection/transmission has been disabled
			if (disableDataCommunication || disableCollection || silentDisable)
			{
				return;
			}

			// Keys and values are turned into text with ToString, and null values stay null. Two
			// keys with the same text, such as 1 and "1", make ToDictionary throw.
			var ei = new SerializeableExceptionInfo(exception)
			{
				ExtraInfo = extraData?.Keys.Cast<object>().ToDictionary(key => key.ToString(), key => extraData[key]?.ToString())
			};

			if (warningLevel == ReportSeverity.Error)
			{
				WebApi.SubmitExceptionAndSave(ei, warningLevel);
			}
			else
			{
				WebApi.SubmitException(ei, warningLevel);
			}

			WebApi.QueueCommunication();
		}

		public void Report(Exception exception, string key, string value, ReportSeverity warningLevel = ReportSeverity.Warning)
		{
			//bail out early if collection/transmission has been disabled
			if (disableDataCommunication || disableCollection || silentDisable)
			{
				return;
			}

			// A null key makes the dictionary initializer throw.
			var ei = new SerializeableExceptionInfo(exception)
			{
				ExtraInfo = new Dictionary<string,string>() {  {key, value} }
			};

			if (warningLevel == ReportSeverity.Error)
			{
				WebApi.SubmitExceptionAndSave(ei, warningLevel);
			}
			else
			{
				WebApi.SubmitException(ei, warningLevel);
			}

			WebApi.QueueCommunication();
		}

		/// <summary>
		/// Reached from a thread-pool thread through NewCrashBlob. SubmitCrashBlob writes the blob
		/// to disk at once, and no communication is queued here.
		/// </summary>
		public void ReportCrashBlob(byte[] blob, string type)
		{
			if (disableDataCommunication || disableCollection || silentDisable)
			{
				return;
			}

			WebApi.SubmitCrashBlob(blob, type);
		}

		void OnBackgroundStateChange(bool backgroundState)
		{
			TrackAppState(backgroundState ? Resources.TrackStrings.AppBackgrounded : Resources.TrackStrings.AppResumed);
		}

		/// <summary>
		/// Also writes the device info hash and, unless transmission is disabled, communicates now:
		/// the process is about to end.
		/// </summary>
		void OnTerminating()
		{
			// Set first, so no further crash report scan is queued while the process ends.
			ShutdownRequested = true;
			TrackAppState(Resources.TrackStrings.AppTerminated);
			// Written now rather than by CachedString's delayed write, which may not run before
			// exit.
			cachedDeviceInfo.Flush();
			if (!disableDataCommunication)
				WebApi.CommunicateBeforeExit();
		}

		void TrackAppState(string status)
		{
			Track(Resources.TrackStrings.AppState, new Dictionary<string, string> { { Resources.TrackStrings.AppStatus, status } });
			// The journal is written straight away, because backgrounding or termination may end
			// the process before its delayed write.
			WebApi.Journal.WriteToDisk();
		}

		/// <summary>
		/// Sends the device info when forced or when its hash differs from the stored one.
		/// </summary>
		void DeviceInfoCheck(bool forceUpdate = false)
		{
			if (disableDataCommunication || silentDisable)
			{
				return;
			}

			var deviceInfoData = Device.PlatformServices.GetDeviceInfoData().Result;
			// A missing or unreadable stored hash reads as empty and never matches, so a first run
			// always sends the info.
			if (!forceUpdate && cachedDeviceInfo.Value == Device.PlatformServices.GenerateHash(TinyJson.Serialize(deviceInfoData)))
			{
				return;
			}

			WebApi.SubmitDeviceInfo(new DeviceInfo(WebApi.API_REVISION, WebApi.LinkedIdentity) { DeviceInfoData = deviceInfoData });
			// The JSON is stored; CachedString hashes it itself and writes it after a delay.
			WriteStoredDeviceInfohash(deviceInfoData);
			WebApi.QueueCommunication();
		}

		internal void WriteStoredDeviceInfohash(DeviceInfoData deviceInfoData)
		{
			cachedDeviceInfo.Value = TinyJson.Serialize(deviceInfoData);
		}

		/// <summary>
		/// Ignores null and Windows Runtime exceptions; others are saved to disk as errors.
		/// </summary>
		void OnUnhandledException(Exception exception)
		{
			if (exception == null)
			{
				return;
			}

			if (exception.IsWinRT())
			{
				return;
			}

			WebApi.SubmitExceptionAndSave(exception, ReportSeverity.Error);
		}

		void PlatformServicesOnUnhandledException(object sender, PortableUnhandledExceptionEventArgs portableUnhandledExceptionEventArgs)
		{
			// Any failure is swallowed so that this handler cannot throw.
			try
			{
				WebApi.SubmitExceptionAndSave(portableUnhandledExceptionEventArgs.Exception, ReportSeverity.Error);
				// Saved first: the process dies after this handler.
				if (!disableDataCommunication)
					WebApi.CommunicateBeforeExit();
			}
			catch (Exception)
			{
			}
		}

		void TaskSchedulerOnUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs unobservedTaskExceptionEventArgs)
		{
			unobservedTaskExceptionEventArgs.SetObserved();
			// The task's AggregateException is reported as a whole and saved at once.
			WebApi.SubmitExceptionAndSave(unobservedTaskExceptionEventArgs.Exception, ReportSeverity.Error);
		}

		#region system event handling below

		void OnDelayedTaskCompleted(Task task)
		{
		}

		void OnPlatformBackgroundStateChange(object sender, BackgroundedChangedEventArgs change)
		{
			OnBackgroundStateChange(change.State);
		}

		void OnPlatformTerminating(object source, EventArgs args)
		{
			OnTerminating();
		}

		void OnSendDeviceInfo(MessageBusEvent name, object data)
		{
			// Forces a resend, skipping the hash comparison.
			DeviceInfoCheck(true);
		}

		void OnTrackHandleReady(object source, TrackHandleReadyEventArgs args)
		{
			Track(args.Identifier);
		}

		#endregion
	}
}
