using System;
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.InsightsCore
{
	/// <summary>
	///  Represents a string with an identifier (cache). Writes to disk when the string is changed after a delay
	/// </summary>
	internal class CachedString
	{
		public delegate void SavedEventHandler(object sender);
		public event SavedEventHandler FlushedToDisk;
		private string hash;
		private string cache;
		readonly string id;
		volatile bool flushQueued;
		static readonly object diskLock = new object();

		public readonly bool DoNotHash;

		public CachedString(string id, bool doNotHash = false)
		{
			this.id = id;
			DoNotHash = doNotHash;
		}

		/// <summary>
		/// What is (or soon will be) on disk: the hash of the string set, or the string itself
		/// with DoNotHash; read from disk until set, empty when nothing was stored.
		/// </summary>
		public string Value
		{
			get
			{
				if (hash == null)
				{
					try
					{
						using (var reader = new StreamReader(Device.PlatformServices.GetFileReadStream(id).Result))
							hash = reader.ReadToEnd();
					}
					catch (Exception)
					{
						hash = "";
					}
				}
				return hash;
			}
			set
			{
				hash = DoNotHash ? value : Device.PlatformServices.GenerateHash(value);
				QueueFlush();
			}
		}

		/// <summary>
		/// Writes now, without waiting for the queued flush.
		/// </summary>
		public void Flush()
		{
			SaveToDisk(null);
		}

		/// <summary>
		/// Only one flush is pending at a time. An empty id means the string is never written to
		/// disk.
		/// </summary>
		void QueueFlush()
		{
			if (flushQueued)
				return;
			if (string.IsNullOrEmpty(id))
				return;

			flushQueued = true;
			// About 5.1 seconds (5 * 1000 + 100 ms), so several quick changes end in one write.
			Task.Delay(1000 * 5 + 100).ContinueWith(SaveToDisk);
		}


		/// <summary>
		/// One write at a time: the queued flush and Flush may meet on the same file.
		/// </summary>
		void SaveToDisk(Task task)
		{
			flushQueued = false;
			if (hash == null)
				return;
			lock (diskLock)
			{
				using (var writer = new StreamWriter(Device.PlatformServices.GetFileWriteStreamBlocking(id)))
					writer.Write(hash);
			}
			FlushedToDisk?.Invoke(this);
		}
	}
}
