using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;

using Xamarin.InsightsCore.Json;
using Xamarin.InsightsCore.States;

using Debug = System.Diagnostics.Debug;

namespace Xamarin.InsightsCore
{
	internal interface IPlatformServices
	{
		void Ready ();

		/// <summary>
		/// Injects the mock event emitter.  Meant to be used in unit testing
		/// </summary>
		/// <param name="eventEmitter">Event emitter.</param>
		void InjectMockEventEmitter (IMockUnhandledExceptionEventEmitter eventEmitter);

		string GetDeviceId ();

		bool IsBackgrounded ();

		IExceptionProcessor GetExceptionProcessor ();

		Assembly[] GetAssemblies ();

		Task<AppState> GetAppState ();

		Task<DeviceState> GetDeviceState ();

		Task<DeviceInfoData> GetDeviceInfoData ();

		Task<Stream> GetFileReadStream (string id);

		Task<Stream> GetFileWriteStream (string id);

		Stream GetFileWriteStreamBlocking (string id);

		string[] GetDirectoryListing ();

		/// <summary>
		/// Deletes a file form disk
		/// </summary>
		/// <param name="filename">Filename can be a relative or absolute path</param>
		void DeleteFile (string filename);

		AppState GetAppStateBlocking ();

		DeviceState GetDeviceStateBlocking ();

		string GetAppVersion ();

		/// <summary>
		/// Logs debug lines to console
		/// </summary>
		/// <param name="message">Message.</param>
		void LogDebug (string message);

		/// <summary>
		/// Logs warning lines to console
		/// </summary>
		/// <param name="message">Message.</param>
		void LogWarning (string message);

		bool IsCompressedStreamSupported ();

		Stream GetCompressedStream (Stream stream, CompressionMode compressionMode);

		/// <summary>
		/// Gets a platform specific IWebPoster
		/// </summary>
		/// <returns>The web poster.</returns>
		IWebPoster CreateWebPoster ();

		IStopwatch GetStopwatch ();

		/// <summary>
		/// Generates a platform specific hashed string for the given input string
		/// </summary>
		/// <returns>A platform specific hash</returns>
		/// <param name="input">String to hash</param>
		string GenerateHash (string input);

		void EmitInternalException (Exception exception, bool disableInsights = false);

		event EventHandler<PortableUnhandledExceptionEventArgs> UnhandledException;
		event EventHandler<PortableUnhandledExceptionEventArgs> InternalException;
		event EventHandler<BackgroundedChangedEventArgs> BackgroundStateChange;
		event EventHandler<EventArgs> Terminating;
		event EventHandler<PortableCrashBlobEventArgs> NewCrashBlob;
		event EventHandler<FuzzyNetworkChangeEventArgs> NetworkChanged;
	}

	/// <summary>
	/// Raises unhandled exceptions in place of the app domain, for unit testing
	/// </summary>
	internal interface IMockUnhandledExceptionEventEmitter
	{
		event EventHandler<PortableUnhandledExceptionEventArgs> UnhandledException;
	}

	/// <summary>
	/// Only has an effect when JSON debugging is compiled in.
	/// </summary>
	internal enum JsonDebug
	{
		/// <summary>
		/// When JSON debugging is compiled in, write all json packets to disk
		/// </summary>
		Enabled,
		/// <summary>
		/// When JSON debugging is compiled in, don't write json packets to disk
		/// </summary>
		Disabled
	}

	internal interface IStopwatch
	{
		/// <summary>
		/// Starts the stopwatch
		/// </summary>
		void Start ();

		/// <summary>
		/// Stops the stopwatch
		/// </summary>
		void Stop ();

		/// <summary>
		/// Restart the stopwatch
		/// </summary>
		void Restart ();

		/// <summary>
		/// Gets the number of milliseconds since Start() was called and the last Stop() operation
		/// </summary>
		long ElapsedMilliseconds { get; }
	}

	/// <summary>
	/// Interface to the platform-specific means of interacting with the Web (web clients, specifically)
	/// </summary>
	internal interface IWebPoster
	{
		/// <summary>
		/// asynchronously uploads a blob to the specified host, with the API key
		/// </summary>
		/// <param name="host">Host.</param>
		/// <param name="apikey">The API key</param>
		/// <param name="blob">An <see cref="ApiBlob"/> for submission</param>
		void WebPostBlob (string host, string apikey, ApiBlob blob);

		/// <summary>
		/// asynchronously uploads a string to the specified endpoint
		/// </summary>
		/// <param name="endpoint">Endpoint.</param>
		/// <param name="json">A string to upload</param>
		void WebPostString (string endpoint, string json, WebPosterCompression compressionType = WebPosterCompression.GZip);

		/// <summary>
		/// Pings the specified host to return a collection of name/value pairs
		/// </summary>
		/// <param name="host">Host.</param>
		IDictionary<string, string> TestPing (string host);
	}

}

namespace Xamarin
{
	public interface ITrackHandle : IDisposable
	{
		void Start();
		void Stop();
		IDictionary<string, string> Data { get; }
	}

	/// <summary>
	///  Represents the severity of an exception being reported to Insights
	/// </summary>
	public enum ReportSeverity
	{
		/// <summary>
		///  Represents a warning -- an exception that was caught or has not otherwise crashed the application
		/// </summary>
		Warning,
		/// <summary>
		///  Represents an error -- an exception that crashed the application
		/// </summary>
		Error
	}
}

namespace Xamarin.InsightsCore
{
	/// <summary>
	/// Represents an instance where the core app has determined a message should be passed to the remote system
	/// </summary>
	internal enum MessageBusEvent
	{
		/// <summary>
		/// Occurs when the <see cref="Core"/> has indicated the device information should be resent
		/// to the remote system.  Occurs after a user has identified.
		/// </summary>
		SendDeviceInfo,
	}
	internal interface IExceptionProcessor
	{
		/// <summary>
		/// Retrieves the complete stack trace for the given exception.  Platform specific
		/// </summary>
		/// <param name="exception">Exception</param>
		string GetStackTrace(Exception exception);

		/// <summary>
		/// Gathers platform specific extra data about the exception and the system at the time of the crash.
		/// Can be overridden for platform-specific implementations
		/// </summary>
		/// <param name="exception">Exception</param>
		IDictionary GatherExtraDataForException(Exception exception);

		/// <summary>
		/// Gathers the logs to be sent along with an exception
		/// </summary>
		IEnumerable<Log> GatherLogs();
	}
}
