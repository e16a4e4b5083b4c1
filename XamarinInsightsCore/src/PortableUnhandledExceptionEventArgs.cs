/*
 * Event data wrapping an exception that reached the unhandled path, with a settable exception and
 * an IsTerminating flag.
 */
using System;
using Xamarin.InsightsCore.Json;

namespace Xamarin.InsightsCore
{
	class PortableUnhandledExceptionEventArgs: EventArgs
	{
		Exception exception;

		public PortableUnhandledExceptionEventArgs (Exception exception)
		{
			Exception = exception;
		}

		public PortableUnhandledExceptionEventArgs (Exception exception, bool disableInsights)
			: this (exception)
		{
		}

		public PortableUnhandledExceptionEventArgs()
		{
		}

		public Exception Exception { get { return exception; } set { exception = value; } }

		/// <summary>
		/// No constructor sets this, so it stays false unless a caller assigns it.
		/// </summary>
		public bool IsTerminating;
	}
}
