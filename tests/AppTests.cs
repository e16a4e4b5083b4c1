/*
 * Drives the app end to end through its non-public static Main, feeding scripted touch commands on
 * standard input and reading the log lines it writes to standard output. The constructor resets
 * shared process state before every test: HOME points at one temp folder, the app's documents and
 * defaults file are removed, the purchase flag is cleared, the state goes back to STATE_BUTTON and
 * any clips left in the holding pen are dropped. Several Run calls in one test act as successive
 * launches over the same files. Screen and Outlet reach into the live view controller by
 * reflection for assertions.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Backtalk;
using CoreGraphics;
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
		// One home for every app test: the engine's player is made once, on a file in it.
		static readonly string Home = Path.Combine(Path.GetTempPath(), "backtalk-tests-" + Guid.NewGuid().ToString("N"));

		/// <summary>
		/// xUnit makes a new instance per test, so this reset runs before each one; Home is static,
		/// so all tests share one folder and only the app's files in it are cleared.
		/// </summary>
		public AppTests()
		{
			Directory.CreateDirectory(Home);
			// Set before any launch so that the app's documents and defaults land under Home.
			Environment.SetEnvironmentVariable("HOME", Home);
			// Only the app's own files: the analytics part may still be writing its journals.
			var documents = Path.Combine(Home, "Documents");
			// The guard covers the first test, when the folder does not exist yet.
			if (Directory.Exists(documents))
				Directory.Delete(documents, true);
			// File.Delete does not throw when the file is missing, so no guard is needed here.
			File.Delete(Path.Combine(Home, ".backtalk-defaults"));
			// A closed local port: nothing the analytics part posts leaves this machine.
			Environment.SetEnvironmentVariable("INSIGHTS_HOST", "http://127.0.0.1:9/api/");
			// Only the paid-buy test sets this flag to true, so clearing it keeps that purchase
			// out of every later test.
			SKPaymentQueue.MarkBoughtForTest(Backtalkator.REMOVE_ADS_PRODUCT, false);
			// Static state outlives a launch, so a test ending mid-recording would otherwise start
			// the next test in its state.
			Backtalkator.curState = Ex.STATE_BUTTON;
			if (Backtalkator.holdingPen.Count > 0)
			{
				// Asks the pen to give up every clip from index 0 to its count; the sleep below,
				// 600 ms against the 0.4 s delay, leaves a 200 ms margin.
				Backtalkator.holdingPen.Take(0, Backtalkator.holdingPen.Count);
				// The screens of earlier launches answer clips leaving the pen 0.4 s later.
				System.Threading.Thread.Sleep(600);
			}
		}

		/// <summary>
		/// Each touch becomes one line of input; with no touches the input is empty and Main
		/// returns after the launch, as the launch test relies on.
		/// </summary>
		static string Run(params string[] touches)
		{
			var output = new StringWriter();
			var oldOut = Console.Out;
			var oldIn = Console.In;
			Console.SetOut(output);
			Console.SetIn(new StringReader(string.Join("\n", touches)));
			try
			{
				// An exception thrown inside Main arrives wrapped in a TargetInvocationException.
				typeof(Backtalk.Application).GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { new string[0] });
			}
			finally
			{
				// Restoring in finally keeps a failing launch from leaving the console redirected
				// for later tests.
				Console.SetOut(oldOut);
				Console.SetIn(oldIn);
			}
			return output.ToString();
		}

		static BacktalkViewController Screen
		{
			// The casts throw unless the key window's root is a navigation controller whose first
			// controller is a BacktalkViewController.
			get { return (BacktalkViewController)((UINavigationController)UIApplication.SharedApplication.KeyWindow.RootViewController).ViewControllers[0]; }
		}

		static T Outlet<T>(string name)
		{
			// Reads a non-public instance property by name from the current Screen; T must match
			// its type or the cast throws.
			return (T)typeof(BacktalkViewController).GetProperty(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Screen);
		}

		/// <summary>
		/// Reads the database file on every access, so it shows what is on disk after the last
		/// launch.
		/// </summary>
		static int SavedClips { get { return Backtalkator.ReadJsonFile().Clips.Count; } }

		[Fact]
		public void LaunchLoadsTheScreenAndWritesTheDatabase()
		{
			var output = Run();

			Assert.Contains("[screen] BacktalkViewController", output);
			Assert.False(Backtalkator.ReadJsonFile().FirstTimeUsingThis);
		}

		[Fact]
		public void StartStopRecordsAClipIntoTheHoldingPen()
		{
			var output = Run("tap startStop", "wait 0.3", "tap startStop", "wait 0.8");

			Assert.Contains("[label stats] 1", output);
			Assert.Equal(1, Backtalkator.holdingPen.Count);
			Assert.True(new FileInfo(Assert.Single(Directory.GetFiles(Path.GetDirectoryName(Backtalkator.path), "clip*"))).Length > 44);
			Assert.Equal(Ex.STATE_RECORD_QUIT, Backtalkator.curState);
			// Stopping fades the stats label out and moves pickClip off the identity transform;
			// the idle clip-button test expects the picker back at identity.
			Assert.True(Outlet<UILabel>("stats").Alpha < .1);
			Assert.NotEqual(CGAffineTransform.MakeIdentity(), Outlet<UIView>("pickClip").Transform);
		}

		[Fact]
		public void SaveAlertSavesTheClipsWithAnAdAndTheyPlayAfterARestart()
		{
			var output = Run("tap startStop", "wait 0.3", "tap recordButton", "tap clipButton", "alert 1", "wait 0.5");

			Assert.Contains("[alert] Save message?: This will stop recording!", output);
			Assert.Contains("[ad] Vungle video ad", output);
			Assert.Equal(0, Backtalkator.holdingPen.Count);
			Assert.Equal(1, SavedClips);

			// A second launch on the same files, so playing row 0 shows that the saved clip
			// survived the restart.
			output = Run("row swgaTable 0", "wait 0.8");

			Assert.Contains("[speaker] finished reply.wav", output);
			Assert.Equal(Ex.STATE_BORROW, Backtalkator.curState);
		}

		[Fact]
		public void KillAllDeletesEveryClipFile()
		{
			// The first half saves one clip with alert 1; the final alert 0 chooses the other
			// button, which must leave no clip in the pen, the database or the folder.
			Run("tap startStop", "wait 0.2", "tap recordButton", "tap clipButton", "alert 1", "wait 0.5",
				"tap startStop", "wait 0.2", "tap startStop", "tap efTar", "tap startStop", "wait 0.2", "tap recordButton", "tap clipButton", "alert 0", "wait 0.5");

			Assert.Equal(0, Backtalkator.holdingPen.Count);
			Assert.Equal(0, SavedClips);
			Assert.Empty(Directory.GetFiles(Path.GetDirectoryName(Backtalkator.path), "clip*"));
			Assert.Equal(Ex.STATE_BUTTON, Backtalkator.curState);
		}

		[Fact]
		public void IdleClipButtonOpensThePickerForOneClipAndSavesTwoOrMore()
		{
			Run("tap startStop", "wait 0.2", "tap startStop", "wait 0.8", "tap clipButton");

			Assert.Equal(1, Backtalkator.holdingPen.Count);
			Assert.Equal(CGAffineTransform.MakeIdentity(), Outlet<UIView>("pickClip").Transform);

			// With one clip, the clip button opens the picker; after a second clip in the next
			// launch, the same tap saves both and empties the pen.
			Run("tap startStop", "wait 0.2", "tap startStop", "tap clipButton");

			Assert.Equal(0, Backtalkator.holdingPen.Count);
			Assert.Equal(2, SavedClips);
		}

		[Fact]
		public void ClipButtonAndBackgroundStopPlaying()
		{
			Run("tap startStop", "wait 1", "tap recordButton", "tap clipButton", "alert 1", "wait 0.5");

			var output = Run("row swgaTable 0", "tap clipButton", "row swgaTable 0", "background", "wait 1.2");

			// Split gives one more piece than there are matches, so two "stopped" lines give three
			// pieces.
			Assert.Equal(2, output.Split("[speaker] stopped").Length - 1);
			Assert.DoesNotContain("[speaker] finished", output);
		}

		[Fact]
		public void BackgroundStopsARecording()
		{
			Run("tap startStop", "wait 0.2", "background");

			Assert.Equal(1, Backtalkator.holdingPen.Count);
			Assert.Equal("", Backtalkator.cache);
		}

		[Fact]
		public void UnpaidBuyKeepsTheAds()
		{
			var output = Run("tap RemoveAdButton", "tap buyButton", "tap restoreButton");

			Assert.Contains("[button buyButton] Buy \"Backtalk Remove Ads\" for just $1.99!", output);
			Assert.Contains("[store] payment for backtalk.removeAds: failed (unpaid)", output);
			Assert.Contains("[store] restore: nothing to restore", output);
			Assert.False(Backtalkator.defs.BoolForKey(Backtalkator.REMOVE_ADS));
			Assert.DoesNotContain("[removed AdBannerView]", output);
		}

		[Fact]
		public void PaidBuyRemovesTheBannerAndRestores()
		{
			// Set before the launch; the constructor sets it back to false for the next test.
			SKPaymentQueue.MarkBoughtForTest(Backtalkator.REMOVE_ADS_PRODUCT, true);

			var output = Run("tap RemoveAdButton", "tap buyButton");

			Assert.Contains("[alert] Purchase Success!", output);
			Assert.Contains("[dismiss] NonConsumableViewController", output);
			Assert.True(Backtalkator.defs.BoolForKey(Backtalkator.REMOVE_ADS));

			// The purchase is now stored in the defaults, so this launch removes the banner, which
			// the unpaid test never sees.
			output = Run("tap RemoveAdButton", "tap restoreButton");

			Assert.Contains("[removed AdBannerView]", output);
			Assert.Contains("[store] restore: backtalk.removeAds", output);
			Assert.Contains("You had already bought the in-app purchase once", output);
		}
	}
}
