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

		public readonly bool DoNotHash;

		public CachedString(string id, bool doNotHash = false)
		{
			this.id = id;
			DoNotHash = doNotHash;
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


		void SaveToDisk(Task task)
		{
		}
	}
}
