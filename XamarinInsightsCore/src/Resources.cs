/*
 * Constant names shared across the library: journal file name patterns and size cap, stored cache
 * file names, note and reply markers, API endpoint names and app-state track strings.
 */
using Xamarin.InsightsCore.Json;

namespace Xamarin.InsightsCore
{
	static class Resources
	{
		/// <summary>
		/// Placeholders {0}, {1} and {2} line up with the timestamp, apikey and uniquekey groups of
		/// JournalFilenameMatch, so a name built here parses back when the timestamp is digits and
		/// both keys are alphanumeric.
		/// </summary>
		public const string JournalFilename = "XamarinInsightsJournalv2-{0}-{1}-{2}.json.gz";
		public const string JournalFilenameMatch = @"XamarinInsightsJournalv2-(?<timestamp>\d+)-(?<apikey>[A-Za-z0-9]+)-(?<uniquekey>[A-Za-z0-9]+).json.gz";
		
		/// <summary>
		/// 1024 * 256 = 262,144.
		/// </summary>
		public const int MaxJournalSize = 1024 * 256;
		
		public const string StoredDeviceInfoHash = "xamInsightsDeviceInfo.hash";
		public const string StoredIdentityHash = "xamInsightsIdentity.hash";
		public const string StoredLastCommunicationTime = "xamInsightsLastCommunicationTime.cache";

		public const string UnhandledExceptionNote = "X-Unhandled-Exception";
		public const string HandledExceptionNote = "X-Handled-Exception";
		
		/// <summary>
		/// Matches one flat JSON object whose apiRevision, dataString, endpoint and getType keys
		/// may come in any order; dataString admits backslash escapes such as those
		/// TinyJson.WriteString emits.
		/// </summary>
		public const string JournalDeSerializeMatcher = @"\s*{(?:(?:\s*""apiRevision"":\s?(?<apiRevision>\d+),?)|(?:\s*""dataString"":\s?""(?<dataString>(?:[^""\\]|\\.)*)"",?)|(?:\s*""endpoint"":\s?""(?<endpoint>.*?)"",?)|(?:\s*""getType"":\s?""(?<getType>.*?)"",?))+\s*}";
		
		public const string PingOkayReply = "X-Pong";
		public const string PingRequestDeviceInfoReply = "X-Request-DeviceInfo";
		
		internal static class Api
		{
			public const string Collected = "collected";
			public const string Crash = "crash";
			public const string CrashBlob = "crashblob";
			public const string Device = "device";
			public const string Identity = "identity";
			public const string Ping = "ping";
			public const string Session = "session";
			public const string Track = "track";
		}

		internal static class TrackStrings
		{
			public const string AppState = "X-App-State";
			public const string AppStatus = "Status";
			public const string AppTerminated = "Terminated";
			public const string AppStarted = "Started";
			public const string AppResumed = "Resumed";
			public const string AppBackgrounded = "Background";
			public const string AppCrashed = "Crashed";
		}
	}
}
