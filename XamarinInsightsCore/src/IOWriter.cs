/*
 * ASCII-encodes a string into a FakeStream and disposes it, which hands the bytes to any
 * IsDisposing listener; none is attached here.
 */
using Foundation;
using System.Security;

namespace Xamarin.InsightsCore
{
	internal static class IOWriter
	{
		public static void WriteDiskImage(string fileName, string stringToWrite)
		{
			byte[] bytes = System.Text.Encoding.ASCII.GetBytes(stringToWrite);

			var file = new FakeStream();
			file.Write(bytes, 0, bytes.Length);
			
			file.Dispose();
		}
	}
}
