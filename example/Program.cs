// Example of the analytics part's public calls. Start the collector, then run with
// INSIGHTS_HOST=http://127.0.0.1:5080/api/ dotnet run --project example
using System;
using Foundation;
using UIKit;
using Xamarin;

static class Program
{
	static void Main()
	{
		Insights.Initialize("example0key");
		Insights.Identify("user42", Insights.Traits.Email, "user42@example.org");
		Insights.Track("ExampleStarted", "source", "example");
		Insights.Report(new InvalidOperationException("a warning"), ReportSeverity.Warning);
		try
		{
			throw new ArgumentException("an error");
		}
		catch (Exception error)
		{
			Insights.Report(error, ReportSeverity.Error);
		}
		Insights.Report(new TimeoutException("with a pair"), "attempt", "3");

		// Posting runs in the background a second after the calls. An app ends with the
		// will-terminate notification: Insights then posts what is left and waits for the answers.
		NSNotificationCenter.DefaultCenter.PostNotificationName(UIApplication.WillTerminateNotification, null);
		Console.WriteLine("posted");
	}
}
