// Stand-in for the PLCrashReporter SDK (native crash reports): a report is pending only while its
// report file exists; nothing here catches native crashes.
using System;
using System.IO;

namespace PLCrashReporter
{
	public class PLCrashReporter
	{
		public static readonly PLCrashReporter SharedReporter = new PLCrashReporter();

		/// <summary>Where a native crash report would be left; a test writes one here.</summary>
		public static string ReportPath
		{
			get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "PLCrashReporter", "live_report.plcrash"); }
		}

		public bool EnableCrashReporter()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(ReportPath));
			return true;
		}

		public bool HasPendingCrashReport() { return File.Exists(ReportPath); }

		public byte[] LoadPendingCrashReportData() { return File.ReadAllBytes(ReportPath); }

		public bool PurgePendingCrashReport()
		{
			File.Delete(ReportPath);
			return true;
		}
	}
}
