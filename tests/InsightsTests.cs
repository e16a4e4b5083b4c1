/*
 * Exercises the analytics core in-process: a fake poster records every post as "endpoint key data"
 * and answers pings, so tests can check what would be sent without a network. Each test gets its
 * own HOME and so its own storage folder, resets the static Device and Core switches, and uses a
 * random API key. Start builds a new Core, applies optional switches before Initialize and hands
 * it a WebApi on the poster. Tests assert right after Communicate triggers a send attempt, while
 * Wait polls up to 10 s for work done on other threads, and Journals lists this key's files saved
 * to disk.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Foundation;
using UIKit;
using Xamarin;
using Xamarin.InsightsCore;
using Xamarin.InsightsCore.Json;
using Xamarin.InsightsCore.States;
using Xunit;

public class InsightsTests
{
	/// <summary>
	/// The flags are volatile and Pings uses Interlocked because pings can come from the core's
	/// threads while a test flips the flags.
	/// </summary>
	class FakePoster : IWebPoster
	{
		public volatile bool Pong = true, RequestDeviceInfo;
		public int Pings;
		public readonly ConcurrentQueue<string> Posts = new ConcurrentQueue<string>();

		public void WebPostBlob(string host, string apikey, ApiBlob blob) { Posts.Enqueue(blob.Endpoint + " " + apikey + " " + blob.DataString); }
		/// <summary>
		/// Posts made through this path are not recorded.
		/// </summary>
		public void WebPostString(string endpoint, string json, WebPosterCompression compressionType) { }

		public IDictionary<string, string> TestPing(string host)
		{
			Interlocked.Increment(ref Pings);
			var reply = new Dictionary<string, string>();
			// Without the okay key the core holds its data back, which the lifecycle and
			// unhandled-exception tests use; RequestDeviceInfo also asks for device info.
			if (Pong) reply[Resources.PingOkayReply] = "ok";
			if (RequestDeviceInfo) reply[Resources.PingRequestDeviceInfoReply] = "yes";
			return reply;
		}

		/// <summary>
		/// The trailing space after the key matters: tests switch to a key with "b" or "c"
		/// appended, and "track k1 " does not match a post under "k1b".
		/// </summary>
		public string[] At(string endpoint, string key) { return Posts.Where(p => p.StartsWith(endpoint + " " + key + " ")).ToArray(); }
	}

	/// <summary>
	/// Raise calls the handlers directly; with no handler subscribed the null event throws
	/// NullReferenceException.
	/// </summary>
	class Emitter : IMockUnhandledExceptionEventEmitter
	{
		public event EventHandler<PortableUnhandledExceptionEventArgs> UnhandledException;
		public void Raise(Exception exception) { UnhandledException(this, new PortableUnhandledExceptionEventArgs(exception)); }
	}

	/// <summary>
	/// A random key keeps the posts and journals of different tests in one process apart.
	/// </summary>
	string key = "k" + Guid.NewGuid().ToString("N");
	FakePoster poster = new FakePoster();

	// Tests share the process: each gets a fresh home (so a fresh storage folder) and a new Core.
	public InsightsTests()
	{
		Environment.SetEnvironmentVariable("HOME", Directory.CreateTempSubdirectory().FullName);
		// Only the first test sets a host; clearing it stops that value from reaching later tests.
		Environment.SetEnvironmentVariable("INSIGHTS_HOST", null);
		// With no Core, Insights calls throw InsightsIsNotInitialized until Initialize runs.
		Device.Core = null;
		Device.DisabledCollectionTypes = Insights.CollectionTypes.None;
		Core.ShutdownRequested = false;
	}

	/// <summary>
	/// Switches run after the Core exists but before Initialize, so they are already in effect
	/// while it initializes.
	/// </summary>
	void Start(Action switches = null)
	{
		Device.Core = new Core();
		switches?.Invoke();
		Device.Core.Initialize(new WebApi(key, poster, "http://127.0.0.1:9/api/"));
	}

	string[] At(string endpoint) { return poster.At(endpoint, key); }

	static void Communicate() { Device.Core.WebApi.AttemptCommunication(); }

	static string Storage
	{
		// DoNotVerify returns the path even when the folder does not exist yet.
		get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "XamarinInsights"); }
	}

	/// <summary>
	/// The pattern needs dashes around the key, so a file for key "k1b" is not matched under "k1".
	/// </summary>
	string[] Journals() { return Directory.Exists(Storage) ? Directory.GetFiles(Storage, "*-" + key + "-*") : new string[0]; }

	static bool Wait(Func<bool> condition)
	{
		// Polls every 50 ms for up to 10000 ms, then checks once more so a condition met during
		// the last sleep still counts.
		for (var stopwatch = System.Diagnostics.Stopwatch.StartNew(); stopwatch.ElapsedMilliseconds < 10000; Thread.Sleep(50))
			if (condition()) return true;
		return condition();
	}

	static void Post(NSString notification) { NSNotificationCenter.DefaultCenter.PostNotificationName(notification, null); }

	[Fact]
	public void Initialize_PostsThroughWebPoster40ToTheHostInInsightsHost()
	{
		// Binding port 0 lets the system choose a free port; the listener is stopped so
		// HttpListener can take that port.
		var socket = new TcpListener(IPAddress.Loopback, 0);
		socket.Start();
		var port = ((IPEndPoint)socket.LocalEndpoint).Port;
		socket.Stop();
		var listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		var requests = new ConcurrentQueue<string>();
		// Answers every request with an okay pong body; once the listener stops, GetContext throws
		// and the catch ends the loop.
		Task.Run(() =>
		{
			try
			{
				while (true)
				{
					var context = listener.GetContext();
					requests.Enqueue(context.Request.Url.PathAndQuery + " " + new StreamReader(context.Request.InputStream).ReadToEnd());
					context.Response.OutputStream.Write(Encoding.UTF8.GetBytes("X-Pong: ok\n"));
					context.Response.Close();
				}
			}
			catch (Exception) { }
		});
		Environment.SetEnvironmentVariable("INSIGHTS_HOST", "http://127.0.0.1:" + port + "/api/");

		Assert.Throws<InsightsIsNotInitialized>(() => Insights.Track("early"));
		Insights.Initialize(key);
		var webApi = Device.Core.WebApi;
		// A second Initialize with the same key must keep the existing WebApi.
		Insights.Initialize(key);
		Assert.Same(webApi, Device.Core.WebApi);
		Insights.Track("started");

		// Waits because the real poster sends on another thread.
		Assert.True(Wait(() => requests.Any(r => r.StartsWith("/api/track?api=" + key + " ") && r.Contains("\"trackId\":\"started\""))));
		Assert.Contains(requests, r => r.StartsWith("/api/ping?api=" + key));
		listener.Stop();
	}

	[Fact]
	public void Identify_PostsIdentitiesLinksLaterEnvelopesAndSendsDeviceInfo()
	{
		Start();
		Insights.Identify("u1", Insights.Traits.Email, "a@b.c");
		Insights.Identify("u2", new Dictionary<string, string> { { "Name", "Ann" } });
		Insights.Track("after");
		Communicate();

		Assert.Contains(At("identity"), j => j.Contains("\"traits\":{\"Email\":\"a@b.c\"},\"identifier\":\"u1\""));
		Assert.Contains(At("identity"), j => j.Contains("\"traits\":{\"Name\":\"Ann\"},\"identifier\":\"u2\""));
		// The track comes after both Identify calls, so it is linked to the last identity, u2.
		Assert.Contains("\"linkedIdentity\":\"u2\"", Assert.Single(At("track")));
		Assert.Contains(At("device"), j => j.Contains("\"linkedIdentity\":\"u2\""));
	}

	[Fact]
	public void Track_PostsTheIdentifierAndProperties()
	{
		Start();
		Insights.Track("opened");
		Insights.Track("chose", "item", "b");
		Communicate();

		Assert.Contains(At("track"), j => j.Contains("{\"properties\":null,\"trackId\":\"opened\""));
		Assert.Contains(At("track"), j => j.Contains("{\"properties\":{\"item\":\"b\"},\"trackId\":\"chose\""));
	}

	/// <summary>
	/// Throwing gives the exception a stack trace, which the warning report below must show as "
	/// at ".
	/// </summary>
	static Exception Thrown(Exception exception)
	{
		try { throw exception; }
		catch (Exception caught) { return caught; }
	}

	[Fact]
	public void Report_PostsTheExceptionWithItsSeverityAndExtraPair()
	{
		Start();
		Insights.Report(Thrown(new InvalidOperationException("warned")));
		// Reports default to Warning; this one names Error explicitly.
		Insights.Report(new ArgumentException("failed", new FormatException("inner")), new Dictionary<string, string> { { "screen", "main" } }, ReportSeverity.Error);
		Insights.Report(new TimeoutException("paired"), "attempt", "3");
		Communicate();

		var crashes = At("crash");
		Assert.Contains(crashes, j => j.Contains("\"warningLevel\":\"Warning\"") && j.Contains("\"type\":\"System.InvalidOperationException\",\"message\":\"warned\",\"stackTrace\":\"   at "));
		Assert.Contains(crashes, j => j.Contains("\"warningLevel\":\"Error\"") && j.Contains("\"gatheredData\":{\"screen\":\"main\"}") && j.Contains("\"message\":\"failed\"") && j.Contains("\"innerException\":{\"type\":\"System.FormatException\",\"message\":\"inner\""));
		Assert.Contains(crashes, j => j.Contains("\"gatheredData\":{\"attempt\":\"3\"}") && j.Contains("System.TimeoutException"));
		Assert.All(crashes, j => Assert.Contains("\"appState\":{\"backgrounded\":false,\"memoryUse\":", j));
	}

	[Fact]
	public void Switches_DropReportsEverythingOrForceSending()
	{
		Start(() => Insights.DisableCollection = true);
		Insights.Report(new Exception("dropped"));
		Insights.Track("kept");
		// With no network the two tracks wait; only ForceDataTransmission sends them.
		Device.Core.WebApi.networkAvailability.NetworkState = FuzzyNetworkState.None;
		Insights.Track("waiting");
		Communicate();
		Assert.Empty(At("track"));

		Insights.ForceDataTransmission = true;
		Communicate();
		Assert.Equal(2, At("track").Length);
		Assert.Empty(At("crash"));

		// Neither the silent track nor the identity is posted, so the count stays at 2.
		Insights.DisableDataTransmission = true;
		Insights.Track("silent");
		Insights.Identify("u", "k", "v");
		Communicate();
		Assert.Equal(2, At("track").Length);
		Assert.Empty(At("identity"));

		// Disabled from the start: neither Initialize, an unhandled exception nor terminate sends
		// anything, and an earlier run's journal stays on disk.
		key += "c";
		// The journal below is written under the new key before Start, as an earlier run would
		// leave it.
		poster = new FakePoster();
		var left = new Journal(key);
		left.Enqueue(new ApiBlob("crash", 1, "{}"));
		left.WriteToDisk();
		var emitter = new Emitter();
		Device.PlatformServices.InjectMockEventEmitter(emitter);
		Start(() => Insights.DisableDataTransmission = true);
		emitter.Raise(new InvalidOperationException("unsent"));
		Post(UIApplication.WillTerminateNotification);
		// Gives background work 1.5 s, then checks that nothing pinged or posted and the old
		// journal is still there.
		Thread.Sleep(1500);
		Assert.Equal(0, poster.Pings);
		Assert.Empty(poster.Posts);
		Assert.True(File.Exists(Path.Combine(Storage, left.JournalName)));
	}

	[Fact]
	public void UnhandledException_IsSavedAtOnceThenPosted_UnlessCatchingIsDisabled()
	{
		var emitter = new Emitter();
		Device.PlatformServices.InjectMockEventEmitter(emitter);
		// This first Core has exception catching off; the key and poster are then replaced so
		// Journals and At only see the second Core.
		Start(() => Insights.DisableExceptionCatching = true);
		var unhooked = Device.Core;
		var unhookedPoster = poster;
		key += "b";
		poster = new FakePoster { Pong = false };
		Start();

		emitter.Raise(new InvalidOperationException("boom"));
		// The crash is written to a journal at once, while the silent poster keeps it from being
		// posted.
		var saved = new JournalFilenameMangler(Path.GetFileName(Assert.Single(Journals())));
		Assert.Contains("boom", JournalManager.ReadJournal(saved).Single(b => b.Endpoint == "crash").DataString);
		Assert.Empty(At("crash"));

		poster.Pong = true;
		Communicate();
		Assert.Contains(At("crash"), j => j.Contains("boom") && j.Contains("\"warningLevel\":\"Error\""));
		// After a successful post the journal is removed, and the first Core never posts the
		// exception.
		Assert.Empty(Journals());
		unhooked.WebApi.AttemptCommunication();
		Assert.DoesNotContain(unhookedPoster.Posts, p => p.Contains("boom"));
	}

	/// <summary>
	/// Not inlined, so the task reference dies with this frame and the collection below can
	/// finalize it, raising the unobserved task exception.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	static void LoseAFaultedTask()
	{
		var task = Task.Run(() => throw new InvalidOperationException("lost task"));
		SpinWait.SpinUntil(() => task.IsCompleted);
	}

	[Fact]
	public void UnobservedTaskException_IsPostedAsACrash()
	{
		Start();
		LoseAFaultedTask();
		GC.Collect();
		GC.WaitForPendingFinalizers();
		Communicate();
		Assert.Contains(At("crash"), j => j.Contains("lost task") && j.Contains("\"warningLevel\":\"Error\""));
	}

	[Fact]
	public void PendingCrashReport_IsPostedAsACrashBlobThenPurged()
	{
		// A pending report is created before Start, which must consume and delete it; the blob
		// field holds its three bytes in base64.
		var report = PLCrashReporter.PLCrashReporter.ReportPath;
		Directory.CreateDirectory(Path.GetDirectoryName(report));
		File.WriteAllBytes(report, new byte[] { 1, 2, 3 });
		Start();

		Assert.True(Wait(() => !File.Exists(report)));
		Communicate();
		var blob = Assert.Single(At("crashblob"));
		Assert.Contains("\"blobType\":\"plcrashreporter\",\"blob\":\"AQID\"", blob);
	}

	[Fact]
	public void Lifecycle_TracksAppStatesWritesTheJournalAndPostsAtTerminate()
	{
		// Without a pong, backgrounding leaves one journal; with the pong back, foreground and
		// terminate post all three states and clear the journals.
		poster.Pong = false;
		Start();
		Post(UIApplication.DidEnterBackgroundNotification);
		Assert.Single(Journals());
		poster.Pong = true;
		Post(UIApplication.WillEnterForegroundNotification);
		Post(UIApplication.WillTerminateNotification);

		var states = At("track").Where(j => j.Contains("\"trackId\":\"X-App-State\"")).ToArray();
		Assert.Contains(states, j => j.Contains("{\"Status\":\"Background\"}"));
		Assert.Contains(states, j => j.Contains("{\"Status\":\"Resumed\"}"));
		Assert.Contains(states, j => j.Contains("{\"Status\":\"Terminated\"}"));
		Assert.Empty(Journals());
	}

	[Fact]
	public void DeviceInfo_SentWhenChangedNotForUnchangedStartAgainWhenPingAsks()
	{
		Directory.CreateDirectory(Storage);
		// A stale hash makes the first start send device info; at terminate the stored hash
		// becomes the hash of the current serialized device data.
		File.WriteAllText(Path.Combine(Storage, Resources.StoredDeviceInfoHash), "stale");
		Start();
		Communicate();
		Assert.Single(At("device"));
		Assert.False(Reachability.IsAdHocWiFiNetworkAvailable());
		Post(UIApplication.WillTerminateNotification);
		Assert.Equal(Device.PlatformServices.GenerateHash(TinyJson.Serialize(HardwareDetector.DeviceInfoData)), File.ReadAllText(Path.Combine(Storage, Resources.StoredDeviceInfoHash)));

		// Same key and storage, so the unchanged hash suppresses device info until a ping requests
		// it.
		poster = new FakePoster();
		Start();
		Insights.Track("second start");
		Communicate();
		Assert.Single(At("track"));
		Assert.Empty(At("device"));

		poster.RequestDeviceInfo = true;
		Communicate();
		Assert.True(Wait(() => At("device").Length == 1));
	}

	[Fact]
	public void DisableCollectionTypes_LeavesThemOutOfThePostedDeviceInfo()
	{
		// With hardware and locale excluded, the device data keeps only four fields and no
		// apiRevision.
		Insights.DisableCollectionTypes = Insights.CollectionTypes.HardwareInfo | Insights.CollectionTypes.Locale;
		Start();
		Communicate();
		var json = Assert.Single(At("device"));
		Assert.StartsWith("device " + key + " {\"deviceInfoData\":{\"applicationID\":\"\",\"jailbroken\":false,\"mobileOperator\":\"\",\"oS\":\"iOS\"},", json);
		Assert.DoesNotContain("apiRevision", json);
	}

	[Fact]
	public void OldJournals_ArePostedAtTheNextStartThenDeleted()
	{
		// Only this key's journal is posted and deleted; another key's journal and a file that is
		// not a journal stay in storage.
		var left = new Journal(key);
		left.Enqueue(new ApiBlob("crash", 1, "{\"left\":\"behind\"}"));
		left.WriteToDisk();
		var others = new Journal("someoneelse");
		others.Enqueue(new ApiBlob("crash", 1, "{}"));
		others.WriteToDisk();
		File.WriteAllText(Path.Combine(Storage, "notes.txt"), "not a journal");
		Start();

		Assert.True(Wait(() => At("crash").Contains("crash " + key + " {\"left\":\"behind\"}") && Journals().Length == 0));
		Assert.True(File.Exists(Path.Combine(Storage, others.JournalName)));
		Assert.True(File.Exists(Path.Combine(Storage, "notes.txt")));
	}
}
