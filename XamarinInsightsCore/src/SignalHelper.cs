using Foundation;
using ObjCRuntime;
using System;
using System.Runtime.InteropServices;
using Xamarin.InsightsCore;

namespace Xamarin.InsightsCore
{
	internal static class SignalHelper
	{

		public enum Signal : int
		{
			SIGABRT = 6,
			SIGFPE = 8,
			SIGBUS = 10,
			SIGSEGV = 11,
		}

		/// <summary>
		///  Runs the given code while keeping the current SIGFPE, SIGBUS and SIGSEGV handlers,
		///  which are put back once the code has run.
		/// </summary>
		public static void HookSignalHandling(Action signalHandlingCode)
		{
			// 512 bytes per buffer is the room reserved for a native sigaction struct.
			var sigfpe = Marshal.AllocHGlobal(512);
			var sigbus = Marshal.AllocHGlobal(512);
			var sigsegv = Marshal.AllocHGlobal(512);

			// A null new action only reads back the current handler, leaving it installed, before
			// the code runs.
			sigaction(Signal.SIGFPE, IntPtr.Zero, sigfpe);
			sigaction(Signal.SIGBUS, IntPtr.Zero, sigbus);
			sigaction(Signal.SIGSEGV, IntPtr.Zero, sigsegv);

			try
			{
				if (signalHandlingCode != null)
					signalHandlingCode();
			}
			finally
			{
				// Runs in finally, so the saved handlers are put back even if the code throws.
				sigaction(Signal.SIGFPE, sigfpe, IntPtr.Zero);
				sigaction(Signal.SIGBUS, sigbus, IntPtr.Zero);
				sigaction(Signal.SIGSEGV, sigsegv, IntPtr.Zero);

				Marshal.FreeHGlobal(sigfpe);
				Marshal.FreeHGlobal(sigbus);
				Marshal.FreeHGlobal(sigsegv);
			}
		}

		[DllImport("libc")]
		public static extern int sigaction(Signal sig, IntPtr action, IntPtr oldAction);
	}
}
