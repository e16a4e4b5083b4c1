using System;

namespace Xamarin.InsightsCore.Json
{
	internal class CrashBlob: Envelope
	{
		public string BlobType;
		public byte[] Blob;

		public CrashBlob(int apiRevision, string linkedIdentity)
			: base(apiRevision, linkedIdentity)
		{
		}

		/// <summary>
		/// A pending crash reporter report. Only its bytes and type travel on (PortableCrashBlobEventArgs).
		/// </summary>
		public CrashBlob(byte[] blob, bool crashedInBackground, Guid crashBlobId, DateTime detectTime)
			: base(WebApi.API_REVISION, null)
		{
			Blob = blob;
			BlobType = CrashBlobTypes.PLCrashReporter;
		}
	}

	internal static class CrashBlobTypes
	{
		/// <summary>
		/// Tag sent as BlobType for PLCrashReporter output.
		/// </summary>
		public const string PLCrashReporter = "plcrashreporter";
	}
}
