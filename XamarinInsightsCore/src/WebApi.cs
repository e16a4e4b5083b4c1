using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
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

		/// <summary>
		/// Revision of the envelopes' format, sent with each blob.
		/// </summary>
		internal const int API_REVISION = 1;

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
			Journal = new Journal(apiKey);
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
			Journal = new Journal(apiKey);
		}

		public void SubmitDeviceInfo(DeviceInfo deviceInfo)
		{	
			Submit(Resources.Api.Device, deviceInfo, false);
		}

		public void SubmitException(Exception exception, ReportSeverity warningLevel, string Source = "")
		{
			Submit(Resources.Api.Crash, NewRawException(exception, warningLevel, Source), false);
		}

		public void SubmitExceptionAndSave(Exception exception, ReportSeverity warningLevel, string Source = "")
		{
			Submit(Resources.Api.Crash, NewRawException(exception, warningLevel, Source), true);
		}

		RawException NewRawException(Exception exception, ReportSeverity warningLevel, string source)
		{
			return new RawException(API_REVISION, LinkedIdentity)
			{
				AppState = Device.PlatformServices.GetAppStateBlocking(),
				DeviceState = Device.PlatformServices.GetDeviceStateBlocking(),
				RawStackTrace = new ExceptionMessage(exception, warningLevel),
				Source = source
			};
		}

		/// <summary>
		/// Saved at once: the crash reporter's copy is purged next.
		/// </summary>
		public void SubmitCrashBlob(byte[] blob, string type)
		{
			Submit(Resources.Api.CrashBlob, new CrashBlob(API_REVISION, LinkedIdentity) { Blob = blob, BlobType = type }, true);
		}

		public void SubmitIdentifyInformation(string uid, string key, string value)
		{
			SubmitIdentifyInformation(uid, new Dictionary<string, string> { { key, value } });
		}

		/// <summary>
		/// Links the identity to the envelopes made after it.
		/// </summary>
		public void SubmitIdentifyInformation(string uid, IDictionary<string, string> data)
		{
			LinkedIdentity = uid;
			Submit(Resources.Api.Identity, new Identity(API_REVISION, LinkedIdentity) { Identifier = uid, Traits = data }, false);
		}

		public void SubmitTrackInformation(string trackIdentifier, IDictionary<string, string> trackTable)
		{
			Submit(Resources.Api.Track, new Track(API_REVISION, LinkedIdentity) { TrackId = trackIdentifier, Properties = trackTable }, false);
		}

		/// <summary>
		/// Puts the envelope into the journal, which is written to disk at once when saving; past
		/// MaxJournalSize the journal is closed (left on disk for SendOldJournals) and a new one begun.
		/// </summary>
		void Submit(string endpoint, Envelope envelope, bool save)
		{
			var blob = new ApiBlob(endpoint, envelope.ApiRevision, TinyJson.Serialize(envelope));
			lock (myLock)
			{
				if (Journal.ApproximateJournalSizeInBytes > Resources.MaxJournalSize)
				{
					Journal.Close();
					Journal = new Journal(apiKey);
				}

				Journal.Enqueue(blob);
				if (save) Journal.WriteToDisk();
			}
		}

		/// <summary>
		/// One communication at a time, a second after the first request.
		/// </summary>
		public void QueueCommunication()
		{
			lock (myLock)
			{
				if (communicationQueued) return;
				communicationQueued = true;
			}

			CommunicateInBackground();
		}

		/// <summary>
		/// Posts the journals of earlier runs (and those closed when full), with this api key.
		/// </summary>
		void SendOldJournals()
		{
			foreach (var filename in Device.PlatformServices.GetDirectoryListing())
			{
				try
				{
					var journalFile = new JournalFilenameMangler(filename);
					if (journalFile.ApiKey == apiKey && journalFile.JournalName != Journal.JournalName)
						WebPostEntireJournal(JournalManager.ReadJournal(journalFile));
				}
				catch (Exception)
				{
					// not a journal, or unreadable: left where it is
				}
			}
		}

		/// <summary>
		/// Pings the host; on X-Pong posts the journal and then the old ones, and sends device info
		/// when the reply asks for it (unless the journal just posted held device info).
		/// </summary>
		internal void AttemptCommunication()
		{
			lock (blockingLock)
			{
				if (!networkAvailability.IsActive)
					return;

				var reply = clientPoster.TestPing(new Uri(new Uri(apiHost), Resources.Api.Ping) + "?api=" + apiKey);
				if (!reply.ContainsKey(Resources.PingOkayReply))
					return;

				networkAvailability.LastCommunicationTime = (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
				var journal = Journal;
				FlushJournal(journal);
				FlushOldJournalsInBackground();

				if (reply.ContainsKey(Resources.PingRequestDeviceInfoReply) && !journal.Any(blob => blob.Endpoint == Resources.Api.Device))
					MessageBus.FireEvent(MessageBusEvent.SendDeviceInfo);
			}
		}

		/// <summary>
		/// The current journal is replaced by a new one first, so what comes in meanwhile waits
		/// for the next communication.
		/// </summary>
		internal void FlushJournal(Journal journal)
		{
			lock (myLock)
			{
				if (journal == Journal)
					Journal = new Journal(apiKey);
			}

			journal.Close();
			WebPostEntireJournal(journal);
		}

		/// <summary>
		///  Web-posts an entire on-disk journal that's already completed
		/// </summary>
		void WebPostEntireJournal(Journal journal)
		{
			foreach (var blob in journal)
				clientPoster.WebPostBlob(apiHost, apiKey, blob);

			JournalManager.DeleteJournal(journal.JournalName);
		}

		/// <summary>
		/// Communicates at once and waits (a few seconds at most) until the posts, old journals
		/// included, are answered: the process is about to end.
		/// </summary>
		internal void CommunicateBeforeExit()
		{
			AttemptCommunication();
			SpinWait.SpinUntil(() => !flushingOldJournals, 5000);
			WebPoster40.WaitForPosts(5000);
		}

		void CommunicateInBackground()
		{
			Task.Delay(1000).ContinueWith(OnCommunicationDelayElapsed);
		}

		void OnCommunicationDelayElapsed(Task task)
		{
			communicationQueued = false;
			AttemptCommunication();
		}

		void FlushOldJournalsInBackground()
		{
			lock (myLock)
			{
				if (flushingOldJournals) return;
				flushingOldJournals = true;
			}

			Task.Run(() =>
			{
				// Not while a communication swaps and posts the current journal.
				lock (blockingLock) SendOldJournals();
				flushingOldJournals = false;
			});
		}
	}
}
