using System;

namespace Xamarin.InsightsCore
{
	class PortableCrashBlobEventArgs: EventArgs
	{
		byte[] blob;
		string blobType;

		/// <summary>
		/// Blob holds the raw crash dump; type names its format, e.g.
		/// CrashBlobTypes.PLCrashReporter.
		/// </summary>
		public PortableCrashBlobEventArgs (byte[] blob, string type)
		{
			Blob = blob;
			BlobType = type;
		}

		public byte[] Blob { set { blob = value; } }
		public string BlobType { set { blobType = value; } }
	}
}
