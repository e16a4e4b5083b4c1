/*
 * The public static entry point. Initialize and the configuration setters create the shared Core
 * on first use and store it in Device, so options set before Initialize apply to it. Identify,
 * Track and Report throw InsightsIsNotInitialized until Initialize has built a WebApi, and
 * otherwise forward to Core. CollectionTypes and Traits give callers flag values and standard
 * trait keys.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Xamarin.InsightsCore;

namespace Xamarin
{
	public static class Insights
	{
		/// <summary>
		/// Logs the platform's events as they come; read when the platform services are created.
		/// </summary>
		public static bool DebugMode { get; set; }

		internal const string TAG = "XamarinInsights";

		/// <summary>
		/// A second call reuses the Core, whose Initialize ignores repeats. An empty key throws
		/// InvalidInitialization and leaves Insights uninitialized.
		/// </summary>
		public static void Initialize(string apiKey)
		{
			(Device.Core ?? (Device.Core = new Core())).Initialize(apiKey);
		}

		public static bool IsInitialized
		{
			// The Core alone is not enough, since a setter may have created it before any
			// successful Initialize.
			get { return Device.Core != null && Device.Core.WebApi != null; }
		}

		public static CollectionTypes DisableCollectionTypes
		{
			set { Device.DisabledCollectionTypes = value; }
		}

		public static bool DisableCollection
		{
			set { (Device.Core ?? (Device.Core = new Core())).DisableCollection = value; }
		}

		public static bool DisableDataTransmission
		{
			set { (Device.Core ?? (Device.Core = new Core())).DisableDataCommunication = value; }
		}

		public static bool DisableExceptionCatching
		{
			// Must be set before Initialize, the only place where it is read.
			set { (Device.Core ?? (Device.Core = new Core())).DisableExceptionCatching = value; }
		}

		public static bool ForceDataTransmission
		{
			// Applies at once if already initialized; otherwise it is applied at Initialize.
			set { (Device.Core ?? (Device.Core = new Core())).ForceDataCommunication = value; }
		}

		public static void Identify(string uid, IDictionary<string, string> table)
		{
			// The only check made here; Core then drops a null uid or an empty table without
			// throwing.
			if (!IsInitialized) throw new InsightsIsNotInitialized();
			Device.Core.Identify(uid, table);
		}

		public static void Identify(string uid, string key, string value)
		{
			if (!IsInitialized) throw new InsightsIsNotInitialized();
			Device.Core.Identify(uid, key, value);
		}

		public static void Track(string trackIdentifier, IDictionary<string, string> table = null)
		{
			if (!IsInitialized) throw new InsightsIsNotInitialized();
			Device.Core.Track(trackIdentifier, table);
		}

		public static void Track(string trackIdentifier, string key, string value)
		{
			if (!IsInitialized) throw new InsightsIsNotInitialized();
			Device.Core.Track(trackIdentifier, new Dictionary<string, string> { { key, value } });
		}

		public static void Report(Exception exception = null, ReportSeverity warningLevel = ReportSeverity.Warning)
		{
			if (!IsInitialized) throw new InsightsIsNotInitialized();
			Device.Core.Report(exception, warningLevel);
		}

		public static void Report(Exception exception, IDictionary extraData, ReportSeverity warningLevel = ReportSeverity.Warning)
		{
			if (!IsInitialized) throw new InsightsIsNotInitialized();
			Device.Core.Report(exception, extraData, warningLevel);
		}

		public static void Report(Exception exception, string key, string value, ReportSeverity warningLevel = ReportSeverity.Warning)
		{
			if (!IsInitialized) throw new InsightsIsNotInitialized();
			Device.Core.Report(exception, key, value, warningLevel);
		}

		/// <summary>
		/// Flag values that combine with |; for example, HardwareInfo | NetworkInfo is 6.
		/// </summary>
		[Flags]
		public enum CollectionTypes
		{
			None = 0,
			Jailbroken = 1,
			HardwareInfo = 2,
			NetworkInfo = 4,
			Locale = 8,
			OSInfo = 16,
		}

		/// <summary>
		/// Standard keys for the trait dictionary passed to Identify.
		/// </summary>
		public static class Traits
		{
			public const string Address = "Address";
			public const string Age = "Age";
			public const string Avatar = "Avatar";
			public const string DateOfBirth = "DateOfBirth";
			public const string CreatedAt = "CreatedAt";
			public const string Description = "Description";
			public const string Email = "Email";
			public const string FirstName = "FirstName";
			public const string Gender = "Gender";
			public const string LastName = "LastName";
			public const string Name = "Name";
			public const string Phone = "Phone";
			public const string Website = "Website";
		}
	}
}
