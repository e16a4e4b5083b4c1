/*
 * Defines the payload shapes that are serialized and posted, plus two attributes that tag their
 * fields and properties. Each payload derived from Envelope stamps itself at construction with the
 * device id, the app and client versions, the linked identity and a millisecond timestamp. A
 * shared counter orders envelopes made in the same millisecond. RawException carries app state,
 * device state and an ExceptionMessage together, and the message's extra data, logs and assemblies
 * are fetched from the platform services each time they are read. The state classes are plain
 * field bags filled by HardwareDetector and PlatformServices.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace Xamarin.InsightsCore
{
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	internal class JsonIgnore : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	internal class JsonFieldType : Attribute
	{
		/// <summary>
		/// Names the collection type that controls whether this field is included in the output.
		/// </summary>
		public Insights.CollectionTypes IgnoredType;

		public JsonFieldType(Insights.CollectionTypes collectionType)
		{
			IgnoredType = collectionType;
		}
	}
}

namespace Xamarin.InsightsCore.Json
{
	internal class AppState
	{
		[JsonFieldType(Insights.CollectionTypes.OSInfo)]
		public bool Backgrounded;
		[JsonFieldType(Insights.CollectionTypes.OSInfo)]
		public long MemoryUse;
		[JsonFieldType(Insights.CollectionTypes.OSInfo)]
		public string Orientation;
	}

	internal class Envelope
	{
		/// <summary>
		/// Tagged JsonIgnore; WebApi.Submit reads it directly and passes it to the ApiBlob next to
		/// the serialized envelope.
		/// </summary>
		[JsonIgnore]
		public readonly int ApiRevision;
		public readonly string AppVersion;
		public readonly string ClientVersion;
		public readonly string DeviceId;
		public readonly long Timestamp;
		public readonly long InTimestampOrder;
		public readonly string LinkedIdentity;

		/// <summary>
		/// Static, so one counter and one last timestamp are shared by every envelope type, and
		/// they are touched only under syncRoot.
		/// </summary>
		static long globalCounter;
		static long lastRecordedTimestamp;
		static readonly object syncRoot = new object();

		/// <summary>
		/// The timestamp is in Unix epoch milliseconds. InTimestampOrder counts envelopes made in
		/// the same millisecond, for example 0, 1, 2, so their order is kept.
		/// </summary>
		Envelope(string uniqueDeviceId, int apiRevision, string linkedIdentity)
		{
			DeviceId = uniqueDeviceId;
			ApiRevision = apiRevision;
			LinkedIdentity = linkedIdentity;
			AppVersion = Device.PlatformServices.GetAppVersion();
			// The version of the assembly that holds Envelope, not of the app.
			ClientVersion = typeof(Envelope).Assembly.GetName().Version.ToString();

			// The lock keeps the shared counter and last timestamp consistent across threads.
			lock (syncRoot)
			{
				var now = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;

				// If the clock goes backwards, the counter resets instead of increasing.
				if (now == lastRecordedTimestamp)
				{
					// A repeat in the same millisecond counts up. For example, three envelopes at
					// now 1000 get 0, 1 and 2, and one at 1001 takes the else branch back to 0.
					globalCounter++;
				}
				else
				{
					globalCounter = 0;
					lastRecordedTimestamp = now;
				}

				Timestamp = now;
				InTimestampOrder = globalCounter;
			}
		}

		/// <summary>
		/// Derived payloads such as RawException come in here, so the device id is always
		/// Device.Id.
		/// </summary>
		protected Envelope(int apiRevision, string linkedIdentity)
			: this(Device.Id, apiRevision, linkedIdentity)
		{
		}
	}

	/// <summary>
	/// Used both for Resolution, in pixels after scaling, and for PhysicalSize, read from the
	/// CoreGraphics plist.
	/// </summary>
	internal class DeviceResolution
	{
		public float Height;
		public float Width;
	}

	internal class DeviceInfoData
	{
		public string ApplicationID;
		/// <summary>
		/// HardwareDetector sets this to null on this platform.
		/// </summary>
		[JsonFieldType(Insights.CollectionTypes.HardwareInfo)]
		public Drive[] Drives;
		[JsonFieldType(Insights.CollectionTypes.Jailbroken)]
		public bool Jailbroken;
		[JsonFieldType(Insights.CollectionTypes.HardwareInfo)]
		public string Manufacturer;
		[JsonFieldType(Insights.CollectionTypes.NetworkInfo)]
		public string MobileOperator;
		[JsonFieldType(Insights.CollectionTypes.HardwareInfo)]
		public string Model;
		public string OS;
		[JsonFieldType(Insights.CollectionTypes.HardwareInfo)]
		public DeviceResolution PhysicalSize;
		[JsonFieldType(Insights.CollectionTypes.HardwareInfo)]
		public DeviceResolution Resolution;
		[JsonFieldType(Insights.CollectionTypes.HardwareInfo)]
		public long TotalMemory;
		[JsonFieldType(Insights.CollectionTypes.HardwareInfo)]
		public int CpuCount;
		[JsonFieldType(Insights.CollectionTypes.Locale)]
		public string Locale;
		[JsonFieldType(Insights.CollectionTypes.HardwareInfo)]
		public string Version;
	}

	public class Drive
	{
		public string Name;
		public long Size;
	}

	internal class DeviceState
	{
		[JsonFieldType(Insights.CollectionTypes.OSInfo)]
		public float BatteryLevel;
		[JsonFieldType(Insights.CollectionTypes.OSInfo)]
		public bool Charging;
		[JsonFieldType(Insights.CollectionTypes.OSInfo)]
		public string DeviceOrientation;
		[JsonFieldType(Insights.CollectionTypes.OSInfo)]
		public long FreeSpace;
		[JsonFieldType(Insights.CollectionTypes.OSInfo)]
		public long MemoryUse;
		[JsonFieldType(Insights.CollectionTypes.NetworkInfo)]
		public string MobileOperator;
		[JsonFieldType(Insights.CollectionTypes.NetworkInfo)]
		public string NetworkState;
		[JsonFieldType(Insights.CollectionTypes.HardwareInfo)]
		public long TotalMemory;
	}

	/// <summary>
	/// Items come from the exception processor's GatherLogs and are exposed through
	/// ExceptionMessage.Logs.
	/// </summary>
	internal class Log
	{
		public readonly bool IsBinary;
		public readonly string Contents;
		public readonly long Timestamp;
		public readonly string Name;

		public Log(string name, long timestamp, string contents, bool isBinary)
		{
			Name = name;
			Timestamp = timestamp;
			Contents = contents;
			IsBinary = isBinary;
		}
	}

	internal class ExceptionMessage
	{
		public readonly Exception BaseException;
		readonly ReportSeverity warningLevel;

		public string WarningLevel
		{
			// Yields the enum name, so "Warning" or "Error".
			get { return warningLevel.ToString(); }
		}

		/// <summary>
		/// Severity defaults to Warning when none is given.
		/// </summary>
		public ExceptionMessage(Exception baseException)
			: this(baseException, ReportSeverity.Warning)
		{
		}

		public ExceptionMessage(Exception baseException, ReportSeverity warningLevel)
		{
			BaseException = baseException;
			this.warningLevel = warningLevel;
		}

		/// <summary>
		/// Computed on every read, so each serialization gathers fresh data.
		/// </summary>
		public IDictionary GatheredData
		{
			get { return Device.PlatformServices.GetExceptionProcessor().GatherExtraDataForException(BaseException); }
		}

		/// <summary>
		/// Like GatheredData, these two are asked of the platform services on every read;
		/// Assemblies lists each assembly loaded in the current app domain.
		/// </summary>
		public IEnumerable<Log> Logs
		{
			get { return Device.PlatformServices.GetExceptionProcessor().GatherLogs(); }
		}

		public IEnumerable<Assembly> Assemblies
		{
			get { return Device.PlatformServices.GetAssemblies(); }
		}
	}

	internal partial class RawException : Envelope
	{
		/// <summary>
		/// WebApi.NewRawException fills these from the blocking state getters at the moment of the
		/// report.
		/// </summary>
		public AppState AppState;
		public DeviceState DeviceState;
		public ExceptionMessage RawStackTrace;
		/// <summary>
		/// Empty for app reports, or InternalMetadata.INTERNAL_DIAGNOSTIC when Core reports its own
		/// internal errors.
		/// </summary>
		public string Source;

		public RawException(int apiRevision, string linkedIdentity)
			: base(apiRevision, linkedIdentity)
		{
		}
	}
}
