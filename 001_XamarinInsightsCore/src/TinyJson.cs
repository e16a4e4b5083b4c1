namespace Xamarin.InsightsCore
{
	static class TinyJson
	{
		/// <summary>
		/// Marker written in place of values nested deeper than the recursion limit.
		/// </summary>
		internal const string MaxRecursionLevelReached = "X-Xamarin-MaxRecursionLevelReached";
	}
}
