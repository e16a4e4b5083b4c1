/*
 * Enums for compression direction and for coarse network cost, from unlimited to none.
 */
namespace Xamarin.InsightsCore.States
{
	using System.IO.Compression;

	internal enum CompressionMode
	{
		Compress = 0,
		Decompress = 1,
	}

	internal enum FuzzyNetworkState
	{
		Unlimited = 0,
		Limited = 1,
		Expensive = 2,
		None = 3,
	}
}
