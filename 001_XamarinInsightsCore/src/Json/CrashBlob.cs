namespace Xamarin.InsightsCore.Json
{
	internal class CrashBlob: Envelope
	{
		public string BlobType;
		public byte[] Blob;
	}

	internal static class CrashBlobTypes
	{
		/// <summary>
		/// Tag sent as BlobType for PLCrashReporter output.
		/// </summary>
		public const string PLCrashReporter = "plcrashreporter";
	}
}
