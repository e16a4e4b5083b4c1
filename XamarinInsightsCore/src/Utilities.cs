using System;
using System.Collections.Generic;
using System.Threading;

namespace Xamarin.InsightsCore
{
	internal static class Utilities
	{
		static readonly HashSet<object> TimersHashSet = new HashSet<object>();

		public static void Sleep(int milliseconds)
		{
			// Blocks the calling thread. The event is never set, so the wait always runs for the
			// full time.
			using (var waitHandle = new ManualResetEvent(false))
			{
				waitHandle.WaitOne(milliseconds);
			}
		}

		/// <summary>
		/// Whether the exception is a Windows Runtime one (its type in a Windows namespace).
		/// </summary>
		public static bool IsWinRT(this Exception exception)
		{
			return exception.GetType().FullName.StartsWith("Windows.");
		}
	}
}
