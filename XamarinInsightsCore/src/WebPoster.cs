/*
 * Callback delegate that receives a post's returned string, and the choice of plain or GZip
 * compression for posts.
 */
using System.IO.Compression;
using Xamarin.InsightsCore.Json;
using Xamarin.InsightsCore.States;

namespace Xamarin.InsightsCore
{
	internal delegate void WebPostBlobWithCallbackCallback(string returnValue);

	internal enum WebPosterCompression
	{
		None = 0,
		GZip = 1,
	}
}
