using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Xamarin.InsightsCore.Json;
using System.Runtime.ExceptionServices;
using Xamarin.InsightsCore;


namespace Xamarin.InsightsCore
{
	/// <summary>
	///  Used for controlling interactions with the Web API
	/// </summary>
	internal class WebApi
	{
		/// <summary>
		/// Used as the default host when no host is passed in.
		/// </summary>
		const string API_HOST = "https://collector.example/api";

		readonly string apiHost, apiKey;
		readonly IWebPoster clientPoster;
		public Journal Journal;
		bool communicationQueued, flushingOldJournals;
		bool isProcessing;
		readonly object myLock = new object();
		public readonly NetworkAvailability networkAvailability;
		public string LinkedIdentity;
		readonly object blockingLock = new object();

		/// <summary>
		///  Creates a new instance of the WebAPI class
		/// </summary>
		/// <param name="apiKey">API key used to authenticate to the API host</param>
		/// <param name="apiHost">Host the data is sent to</param>
		/// <returns>An instance of the WebApi class ready for use</returns>
		public WebApi(string apiKey, string apiHost = API_HOST)
		{
			this.apiKey = apiKey;
			this.apiHost = apiHost;
			clientPoster = Device.PlatformServices.CreateWebPoster();

			networkAvailability = new NetworkAvailability(clientPoster);			
		}

		/// <summary>
		/// Lets tests inject a poster without touching the platform services.
		/// </summary>
		public WebApi(string apiKey, IWebPoster clientPoster, string apiHost = API_HOST)
		{
			this.apiKey = apiKey;
			this.apiHost = apiHost;
			this.clientPoster = clientPoster;

			networkAvailability = new NetworkAvailability(clientPoster);
		}

		public void SubmitDeviceInfo(DeviceInfo deviceInfo)
		{	
		}

		public void SubmitException(Exception exception, ReportSeverity warningLevel, string Source = "")
		{
		}

		public void SubmitExceptionAndSave(Exception exception, ReportSeverity warningLevel, string Source = "")
		{
		}

		public void SubmitCrashBlob(byte[] blob, string type)
		{
		}

		public void SubmitIdentifyInformation(string uid, string key, string value)
		{
		}

		public void SubmitIdentifyInformation(string uid, IDictionary<string, string> data)
		{
		}

		public void SubmitTrackInformation(string trackIdentifier, IDictionary<string, string> trackTable)
		{
		}


		public void QueueCommunication()
		{
		}

		void SendOldJournals()
		{
		}

		internal void AttemptCommunication()
		{
		}

		internal void FlushJournal(Journal journal)
		{
		}

		/// <summary>
		///  Web-posts an entire on-disk journal that's already completed
		/// </summary>
		void WebPostEntireJournal(Journal journal)
		{
		}

		void CommunicateInBackground()
		{
		}

		void OnCommunicationDelayElapsed(Task task)
		{
		}

		void FlushOldJournalsInBackground()
		{
		}
	}
}
