/*
 * String values naming device orientation: upright and flipped portrait and landscape, face up or
 * down, or unknown.
 */
namespace Xamarin.InsightsCore.States
{
	internal static class Orientation
	{
		public const string Landscape = "landscape";
		public const string Portrait = "portrait";
		public const string LandscapeFlipped = "landscapeFlipped";
		public const string PortraitFlipped = "portraitFlipped";
		public const string FaceUp = "faceUp";
		public const string FaceDown = "faceDown";
		public const string Unknown = "unknown";
	}
}
