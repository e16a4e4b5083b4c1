/*
 * Keeps submitted API blobs in an in-memory queue and persists them as a gzipped JSON file named
 * from a timestamp, an api key and a unique key. Each Enqueue marks the journal dirty and
 * schedules a check five seconds later, which writes the file if it is still dirty. Close cancels
 * that check and writes synchronously. JournalFilenameMangler parses such names back, and
 * JournalManager reads a file into a Journal or deletes it; WebApi uses both to post journals left
 * behind earlier.
 */
using System;
using Xamarin.InsightsCore.Json;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Threading;
using Xamarin.InsightsCore;
using Xamarin.InsightsCore.States;

namespace Xamarin.InsightsCore
{
	/// <summary>
	/// Enqueue and Clear hide the Queue members instead of overriding them, so calls made through a
	/// Queue&lt;ApiBlob&gt; reference skip the lock and the dirty flag.
	/// </summary>
	internal sealed class Journal : Queue<ApiBlob>
	{
		public delegate void SavedEventHandler(object sender);

		public string JournalName;

		public Journal(string apikey, IEnumerable<ApiBlob> blobs)
			: base(blobs)
		{
			SetJournalName(-1, apikey, null);
		}

		/// <summary>
		/// Keeps the name and time it was read with, so writing it back replaces the same file. It
		/// starts clean, so closing it unchanged does not rewrite the file.
		/// </summary>
		public Journal(string apikey, string journalName, int timestamp, string uniqueKey,
			IEnumerable<ApiBlob> blobs)
			: base(blobs)
		{
			JournalName = journalName;
			Timestamp = timestamp;
		}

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

		/// <summary>
		/// Called under the lock: one check at a time, five seconds after a change.
		/// </summary>
		void QueueCheckJournalShouldWrite()
		{
			// A pending check already covers this change; a completed or cancelled one is
			// replaced.
			if (writeJournalCheckTask != null && !writeJournalCheckTask.IsCompleted)
				return;

			writeJournalCheckCancelToken = new CancellationTokenSource();
			// ContinueWith also runs after cancellation, which is why CheckJournalShouldWrite
			// tests IsCanceled.
			writeJournalCheckTask = Task.Delay(1000 * 5, writeJournalCheckCancelToken.Token).ContinueWith(CheckJournalShouldWrite);
		}

		internal void CheckJournalShouldWrite(Task obj)
		{
			if (obj.IsCanceled)
				return;

			lock (myLock)
			{
				// Tested again under the lock, because Close or a save may already have written
				// the change.
				if (changeSinceLastWrite) WriteToDisk();
			}
		}

		/// <summary>
		/// A timestamp of -1 means now (seconds since 1970); a null unique key gets a new one.
		/// </summary>
		internal void SetJournalName(int timestamp, string apiKey, string uniqueKey = null)
		{
			// Only negative values mean now; a timestamp of 0 is kept as 0.
			Timestamp = timestamp < 0 ? (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds() : timestamp;
			// JournalFilenameMatch must parse this layout back into its three groups.
			JournalName = string.Format(Resources.JournalFilename, Timestamp, apiKey, uniqueKey ?? Guid.NewGuid().ToString("N"));
		}

		/// <summary>
		/// Writes the blobs, gzipped, to the file JournalName in the storage folder.
		/// </summary>
		internal void WriteToDisk()
		{
			// The lock keeps Enqueue from changing the queue during the write. JsonRepresentation
			// takes the same lock again, which Monitor allows on the same thread.
			lock (myLock)
			{
				// Disposed innermost first, so the gzip footer is written before the file is
				// closed. The gzip stream leaves the file open for the outer using to close.
				using (var file = Device.PlatformServices.GetFileWriteStreamBlocking(JournalName))
				using (var compressed = Device.PlatformServices.GetCompressedStream(file, CompressionMode.Compress))
				using (var writer = new StreamWriter(compressed))
					writer.Write(JsonRepresentation);

				changeSinceLastWrite = false;
			}

			OnSavedJournal();
		}

		public string JsonRepresentation
		{
			get
			{
				lock (myLock)
					return TinyJson.Serialize(ToArray());
			}
		}

		public int ApproximateJournalSizeInBytes
		{
			get
			{
				// Counts characters of the serialized blobs, not bytes: blobs of 300 and 500
				// characters give 800.
				lock (myLock)
					return this.Sum(blob => blob.DataString.Length);
			}
		}

		internal void Enqueue(ApiBlob blob)
		{
			lock (myLock)
			{
				base.Enqueue(blob);
				changeSinceLastWrite = true;
				QueueCheckJournalShouldWrite();
			}
		}

		public void Clear()
		{
			lock (myLock)
			{
				base.Clear();
				// Marked dirty so the emptied state is written too. No check is scheduled, so the
				// write waits for Close or the next Enqueue.
				changeSinceLastWrite = true;
			}
		}

		public void Close()
		{
			lock(myLock)
			{
				if (writeJournalCheckCancelToken != null)
				{
					writeJournalCheckCancelToken.Cancel();
					// A check that is already running is blocked on this lock, so the wait simply
					// times out after a second.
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

		/// <summary>
		/// Reads the fields out of a journal file name; throws JournalFilenameIsNotValid for other names.
		/// </summary>
		public JournalFilenameMangler(string filename)
		{
			var match = Regex.Match(filename, Resources.JournalFilenameMatch);
			if (!match.Success)
				throw new JournalFilenameIsNotValid(filename);

			JournalName = filename;
			ApiKey = match.Groups["apikey"].Value;
			// A matched but unparsable timestamp makes int.Parse throw; SendOldJournals catches
			// that like any other bad name.
			Timestamp = int.Parse(match.Groups["timestamp"].Value);
			UniqueKey = match.Groups["uniquekey"].Value;
		}
	}

	internal static class JournalManager
	{
		public static void DeleteJournal(string journalFilename)
		{
			Device.PlatformServices.DeleteFile(journalFilename);
		}

		/// <summary>
		/// Reads back a journal that WriteToDisk wrote.
		/// </summary>
		public static Journal ReadJournal(JournalFilenameMangler journalFile)
		{
			string json;
			using (var file = Device.PlatformServices.GetFileReadStream(journalFile.JournalName).Result)
			using (var compressed = Device.PlatformServices.GetCompressedStream(file, CompressionMode.Decompress))
			using (var reader = new StreamReader(compressed))
				json = reader.ReadToEnd();

			// Blobs are pulled out of the JSON with a regex rather than a parser. Regex.Unescape
			// turns escapes such as \" and \n back into characters.
			var blobs = Regex.Matches(json, Resources.JournalDeSerializeMatcher).Select(match => new ApiBlob(match.Groups["endpoint"].Value,
				int.Parse(match.Groups["apiRevision"].Value), Regex.Unescape(match.Groups["dataString"].Value)));
			return new Journal(journalFile.ApiKey, journalFile.JournalName, journalFile.Timestamp, journalFile.UniqueKey, blobs);
		}
	}
}
