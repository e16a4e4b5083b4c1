using System;
using System.Collections.Generic;
using System.Collections;
using System.Threading.Tasks;
using Xamarin.InsightsCore;
using Xamarin.InsightsCore.Json;
using System.Collections.Concurrent;

namespace Xamarin.InsightsCore
{
	internal class CrashReportState
	{
		public static bool LastCrashedInBackground;
		public static DateTime LastDetectTime;
		public static Guid LastCrashBlobId;

		public static void Load()
		{
		}
	}
}

namespace Xamarin.InsightsCore
{
	internal partial class Core
	{
		internal WebApi WebApi;

		bool disableCollection, disableDataCommunication;
		bool silentDisable;
		volatile string userIdentity;
		readonly CachedString cachedIdentity;
		readonly CachedString cachedDeviceInfo;
		bool initialized;

		/// <summary>
		/// A null or empty value is ignored. Otherwise the identity is sent under the "$default"
		/// key with an empty value.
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
		}

		public bool ForceDataCommunication
		{
			set
			{
			}
		}

		public bool DisableCollection
		{
			set
			{
			}
		}

		public bool DisableDataCommunication
		{
			set
			{
			}
		}

		public bool DisableExceptionCatching
		{
			set
			{
			}
		}

		/// <summary>
		/// Terminating internal errors are also saved, so they can still be sent after the process
		/// ends.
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

		void OnNetworkChanged(object sender, FuzzyNetworkChangeEventArgs fuzzyNetworkChangeEventArgs)
		{
			WebApi.networkAvailability.NetworkState = fuzzyNetworkChangeEventArgs.State;
		}

		void OnNewCrashBlob(object source, PortableCrashBlobEventArgs args)
		{
			
		}

		//TRAITS        IDENTIFY
		public void Identify(string uid, string key, string value)
		{
			// Returns early while data communication is disabled or silentDisable is set. Errors
			// inside, such as a null uid, are swallowed so callers never see them.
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

				WebApi.SubmitIdentifyInformation(uid, key, value);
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

				// An empty dictionary is rejected in the same way as a null one.
				if (data == null || data.Count == 0)
				{
					throw new ArgumentNullException("data");
				}

				WebApi.SubmitIdentifyInformation(uid, data);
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

			// Only Error severity uses the saving path, which is meant for crashes that may end
			// the process.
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
		/// The extraData argument is not passed on to WebApi.
		/// </summary>
		public void Report(Exception exception, IDictionary extraData, ReportSeverity warningLevel = ReportSeverity.Warning)
		{
			//bail out early if collection/transmission has been disabled
			if (disableDataCommunication || disableCollection || silentDisable)
			{
				return;
			}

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

		public void Report(Exception exception, string key, string value, ReportSeverity warningLevel = ReportSeverity.Warning)
		{
			//bail out early if collection/transmission has been disabled
			if (disableDataCommunication || disableCollection || silentDisable)
			{
				return;
			}

			// The single key/value pair goes into ExtraInfo, attached to the exception.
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

		public void ReportCrashBlob(byte[] blob, string type)
		{
			if (disableDataCommunication || disableCollection || silentDisable)
			{
				return;
			}

			// Unlike the other submit paths, no communication is queued afterwards.
			WebApi.SubmitCrashBlob(blob, type);
		}

		void OnBackgroundStateChange(bool backgroundState)
		{
		}

		void OnTerminating()
		{
		}

		void DeviceInfoCheck(bool forceUpdate = false)
		{
		}

		internal void WriteStoredDeviceInfohash(DeviceInfoData deviceInfoData)
		{
		}

		void OnUnhandledException(Exception exception)
		{
			if (exception == null)
			{
				return;
			}

			// WinRT exceptions are skipped and never reported.
			if (exception.IsWinRT())
			{
				return;
			}

			WebApi.SubmitExceptionAndSave(exception, ReportSeverity.Error);
		}

		void PlatformServicesOnUnhandledException(object sender, PortableUnhandledExceptionEventArgs portableUnhandledExceptionEventArgs)
		{
			try
			{
				WebApi.SubmitExceptionAndSave(portableUnhandledExceptionEventArgs.Exception, ReportSeverity.Error);
			}
			catch (Exception)
			{
			}
		}

		void TaskSchedulerOnUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs unobservedTaskExceptionEventArgs)
		{
			// Marking the exception observed stops the runtime's unobserved-task policy from
			// treating it as fatal.
			unobservedTaskExceptionEventArgs.SetObserved();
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
			DeviceInfoCheck(true);
		}

		void OnTrackHandleReady(object source, TrackHandleReadyEventArgs args)
		{
			Track(args.Identifier);
		}

		#endregion
	}
}
