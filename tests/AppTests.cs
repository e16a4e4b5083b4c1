using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Backtalk;
using Foundation;
using StoreKit;
using UIKit;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The app part, started as a user starts it: Application.Main with touches on standard input.
	/// </summary>
	public class AppTests
	{
		public AppTests()
		{
			var home = Path.Combine(Path.GetTempPath(), "backtalk-tests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(home);
			Environment.SetEnvironmentVariable("HOME", home);
			// A closed local port: nothing the analytics part posts leaves this machine.
			Environment.SetEnvironmentVariable("INSIGHTS_HOST", "http://127.0.0.1:9/api/");
			Backtalkator.curState = Ex.STATE_BUTTON;
			while (Backtalkator.holdingPen.Count > 0)
				Backtalkator.holdingPen.Take(0, 1);
		}

		static string Run(string touches)
		{
			var output = new StringWriter();
			var oldOut = Console.Out;
			var oldIn = Console.In;
			Console.SetOut(output);
			Console.SetIn(new StringReader(touches));
			try
			{
				typeof(Backtalk.Application).GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { new string[0] });
			}
			finally
			{
				Console.SetOut(oldOut);
				Console.SetIn(oldIn);
			}
			return output.ToString();
		}

		static BacktalkViewController Screen
		{
			get { return (BacktalkViewController)((UINavigationController)UIApplication.SharedApplication.KeyWindow.RootViewController).ViewControllers[0]; }
		}

		[Fact]
		public void LaunchLoadsTheScreenAndWritesTheDatabase()
		{
			var output = Run("");

			Assert.Contains("[screen] BacktalkViewController", output);
			Assert.True(Screen.IsViewLoaded);
			Assert.False(Backtalkator.ReadJsonFile().FirstTimeUsingThis);
		}
	}
}
