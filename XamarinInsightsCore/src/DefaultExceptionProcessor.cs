using System;
using System.Collections;
using System.Collections.Generic;
using Xamarin.InsightsCore;
using Xamarin.InsightsCore.Json;

namespace Xamarin.InsightsCore
{
	/// <summary>
	/// Helpers for retrieving crash information without having to send the exception up to the web server
	/// </summary>
	internal partial class DefaultExceptionProcessor : IExceptionProcessor
	{
		public DefaultExceptionProcessor()
		{
		}

		public string GetStackTrace(Exception exception)
		{
			return exception.StackTrace;
		}

		/// <summary>
		/// The exception's Data, or the pairs a SerializeableExceptionInfo carries.
		/// </summary>
		public IDictionary GatherExtraDataForException(Exception exception)
		{
			return exception is SerializeableExceptionInfo info ? info.ExtraInfo : exception?.Data;
		}

		/// <summary>
		/// No logs are kept here.
		/// </summary>
		public IEnumerable<Log> GatherLogs()
		{
			return new Log[0];
		}
	}
}
