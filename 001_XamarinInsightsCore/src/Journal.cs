using System;
using Xamarin.InsightsCore.Json;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using Xamarin.InsightsCore;

namespace Xamarin.InsightsCore
{
	/// <summary>
	/// A FIFO queue of blobs. The hidden Enqueue and Clear replace the base members only when
	/// called through a Journal reference.
	/// </summary>
	internal sealed class Journal : Queue<ApiBlob>
	{
		public delegate void SavedEventHandler(object sender);

		public string JournalName;

		public Journal(string apikey, IEnumerable<ApiBlob> blobs)
		{
		}

		public Journal(string apikey, string journalName, int timestamp, string uniqueKey,
			IEnumerable<ApiBlob> blobs)
		{
		}

		/// <summary>
		/// Timestamp -1 is passed to SetJournalName when none is given.
		/// </summary>
		public Journal()
		{
			SetJournalName(-1, null, null);
		}

		public Journal(string apikey)
		{
			SetJournalName(-1, apikey, null);
		}

		public Journal(string apikey, string journalName, int timestamp, string uniqueKey)
		{
			JournalName = journalName;
			Timestamp = timestamp;
		}

		public int Timestamp;
		bool changeSinceLastWrite = false;
		internal int lastJournalSaveTime = 0;
		internal int lastUpdateTime;

		CancellationTokenSource writeJournalCheckCancelToken;
		Task writeJournalCheckTask;
		readonly object myLock = new object();

		public event SavedEventHandler SavedJournal;

		void OnSavedJournal()
		{
			SavedJournal?.Invoke(this);
		}

		void QueueCheckJournalShouldWrite()
		{
		}

		internal void CheckJournalShouldWrite(Task obj)
		{
		}

		internal void SetJournalName(int timestamp, string apiKey, string uniqueKey = null)
		{
		}

		internal void WriteToDisk()
		{
		}

		public string JsonRepresentation
		{
			get
			{
				return null;
			}
		}

		public int ApproximateJournalSizeInBytes
		{
			get
			{
				return 0;
			}
		}

		internal void Enqueue(ApiBlob blob)
		{
		}

		public void Clear()
		{
		}

		/// <summary>
		/// Waits at most one second for the cancelled check task, then writes only if there were
		/// changes since the last write.
		/// </summary>
		public void Close()
		{
			lock(myLock)
			{
				if (writeJournalCheckCancelToken != null)
				{
					writeJournalCheckCancelToken.Cancel();
					// If the token exists the task is assumed to exist too, because Wait is called
					// without checking it.
					writeJournalCheckTask.Wait(TimeSpan.FromSeconds(1));
				}

				if (changeSinceLastWrite) WriteToDisk();
			}
		}
	}

	internal class JournalFilenameMangler
	{
		public string ApiKey;
		public string JournalName;
		public int Timestamp;
		public string UniqueKey;
	}

	internal static class JournalManager
	{
		public static void DeleteJournal(string journalFilename)
		{
			Device.PlatformServices.DeleteFile(journalFilename);
		}
	}
}
