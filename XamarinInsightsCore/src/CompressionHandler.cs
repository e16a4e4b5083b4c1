/*
 * Wraps a stream in gzip for compressing or decompressing. Disposing the gzip stream leaves the
 * underlying stream open.
 */
using System.IO;
using System.IO.Compression;
using Xamarin.InsightsCore;

namespace Xamarin.InsightsCore
{
	static class CompressionHandler
	{
		static bool checkPerformed;
		static bool cachedCheckResult;

		internal static Stream GetGzipCompressedStream(Stream stream, CompressionMode mode)
		{
			return new GZipStream(stream, mode, true);
		}
	}
}
