/*
 * P/Invoke binding to libSystem's sysctlbyname, which reads a kernel value by name into a buffer.
 */
using System.Runtime.InteropServices;

namespace Xamarin.InsightsCore
{
	static class SysCtl
	{
		[DllImport("/usr/lib/libSystem.dylib")]
		private static extern int sysctlbyname ([MarshalAs (UnmanagedType.LPStr)] string property, nint output, nint oldLen, nint newp, uint newlen);
	}
}
