using PLCrashReporter;
using System;
using Foundation;
using UIKit;
using SystemConfiguration;
using Xamarin.InsightsCore.Json;
using System.Linq;

namespace Xamarin.InsightsCore
{
	/// <summary>
	///  Serves as a facade for instantiating and configuring the essential parts of the PLCrashReporter framework
	///  for the needs of Xamarin Insights.
	/// </summary>
	internal class PLCrashReporterHandler
	{
		private readonly PLCrashReporter.PLCrashReporter crashReporter;

	
		/// <summary>
		/// SharedReporter is a process-wide singleton, so every instance of this handler wraps the
		/// same reporter.
		/// </summary>
		public PLCrashReporterHandler()
		{
			crashReporter = PLCrashReporter.PLCrashReporter.SharedReporter;
			crashReporter.EnableCrashReporter ();
		}

		/// <summary>
		///  Determines whether there are crash reports that Crash Reporter captured but have not yet been submitted 
		///  to Insights and net yet cleaned up
		/// </summary>
		/// <value><c>true</c> if there are crash reports; otherwise, <c>false</c>.</value>
		public bool HasPendingCrashReport { get { return crashReporter.HasPendingCrashReport (); } }


		/// <summary>
		///  Retrieves the pending crash reports without deleting them from the device so that, in case an attempted IO operation 
		///  fails, we won't lose the reports and can try to re-submit them later
		/// </summary>
		public byte[] PendingCrashReports
		{
			get
			{
				try
				{
					// Returns null when no report is pending, or when loading fails and the
					// pending report is purged.
					if (HasPendingCrashReport)
						
						return crashReporter.LoadPendingCrashReportData();
					
				}
				catch (Exception ex)
				{
					//we may get an error here in case the crashlog structure has changed, i.e. app has been updated
					//we'll just purge the crashlogs in case this happened in order to avoid continuous errors

					PurgePendingCrashReport();
				}
				return null;
			}
		}

		internal void PurgePendingCrashReport()
		{
			crashReporter.PurgePendingCrashReport();
		}
	}
}
