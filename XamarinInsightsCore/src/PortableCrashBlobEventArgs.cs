/*
 * Event data carrying a crash report's raw bytes and its type string; the CrashBlob constructor
 * passes on just those two values, and the byte array is shared by reference rather than copied.
 */
using System;
using Xamarin.InsightsCore.Json;

namespace Xamarin.InsightsCore
{
	class PortableCrashBlobEventArgs: EventArgs
	{
		byte[] blob;
		string blobType;

		public PortableCrashBlobEventArgs (byte[] blob, string type)
		{
			Blob = blob;
			BlobType = type;
		}

		public PortableCrashBlobEventArgs (CrashBlob crashBlob)
			: this (crashBlob.Blob, crashBlob.BlobType)
		{
		}

		public byte[] Blob { get { return blob; } set { blob = value; } }
		public string BlobType { get { return blobType; } set { blobType = value; } }
	}
}
