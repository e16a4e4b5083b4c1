/*
 * Declares the SDK's internal exception types, a wrapper exception that carries extra key/value
 * pairs with a reported exception, and the source tag for reports about the SDK itself.
 */
using System;
using System.Collections.Generic;

namespace Xamarin.InsightsCore
{
	/// <summary>
	/// Thrown by the Insights entry points when they are called before a successful Initialize.
	/// </summary>
	internal class InsightsIsNotInitialized : Exception
	{
		public InsightsIsNotInitialized()
		{

		}
	}

	internal class JournalDidNotFlush : Exception
	{
		public JournalDidNotFlush(string message, Exception exception)
			: base($"The journal did not flush: {message}", exception)
		{
		}
	}

	internal class JournalFilenameIsNotValid : Exception
	{
		readonly string filename;

		public JournalFilenameIsNotValid(string filename)
		{
			this.filename = filename;
		}

		public override string Message
		{
			// Built from the stored file name each time it is read.
			get { return $"Couldn't parse a journal out of {filename}"; }
		}
	}

	internal class TrackAlreadyFired : Exception
	{
		public TrackAlreadyFired()
			: base("Ignoring a previously stopped track")
		{
		}
	}

	/// <summary>
	/// Stands for a reported exception (its inner exception) with extra key/value pairs.
	/// </summary>
	internal class SerializeableExceptionInfo : Exception
	{
		/// <summary>
		/// Null unless the reporter sets it; DefaultExceptionProcessor returns it as the
		/// exception's extra data.
		/// </summary>
		public Dictionary<string, string> ExtraInfo;

		/// <summary>
		/// Takes the wrapped exception's message. When the wrapped exception is null, the default
		/// exception message is used.
		/// </summary>
		public SerializeableExceptionInfo(Exception exception)
			: base(exception?.Message, exception)
		{
		}
	}

	/// <summary>
	/// Sources that mark what Insights reports about itself.
	/// </summary>
	internal static class InternalMetadata
	{
		public const string INTERNAL_DIAGNOSTIC = "InternalDiagnostic";
	}

	internal class InvalidInitialization : Exception
	{
		public InvalidInitialization(string message)
			: base(message)
		{
		}
	}
}
