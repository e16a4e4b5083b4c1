using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using AVFoundation;
using CoreGraphics;
using Foundation;
using Newtonsoft.Json;
using StoreKit;

namespace Backtalk
{
	/// <summary>
	/// The JSON database in the Documents folder: the first-run flag and the saved clips' files.
	/// </summary>
	public class BacktalkDatabase
	{
		public bool FirstTimeUsingThis = true;
		public List<string> Clips = new List<string>();
	}

	/// <summary>
	/// The recorded clips not yet saved, oldest first. CommitEditing is raised when clips leave it.
	/// </summary>
	public class HoldingPen
	{
		readonly List<string> clips = new List<string>();
		public event EventHandler CommitEditing;

		public int Count { get { return clips.Count; } }

		public void Add(string clip) { clips.Add(clip); }

		public List<string> Take(int start, int count)
		{
			var taken = clips.GetRange(start, count);
			clips.RemoveRange(start, count);
			CommitEditing?.Invoke(this, EventArgs.Empty);
			return taken;
		}
	}

	/// <summary>
	/// The app's engine: recording into the holding pen, the saved clips, playing, the settings and the
	/// Remove Ads purchase.
	/// </summary>
	public static class Backtalkator
	{
		public const string REMOVE_ADS = "RemoveAds";
		public const string REMOVE_ADS_PRODUCT = "backtalk.removeAds";
		public const string CLIPS_VIEWED = "ClipsViewed";
		public const string SETTINGS = "Settings";

		public static int curState = Ex.STATE_BUTTON;
		public static double curDelay = .5;
		public static string cache = "";
		public static readonly CGAffineTransform LETTER_C = CGAffineTransform.MakeRotation(Math.PI);
		public static readonly NSUserDefaults defs = NSUserDefaults.StandardUserDefaults;
		public static readonly HoldingPen holdingPen = new HoldingPen();
		public static readonly AVAudioPlayer player = AVAudioPlayer.FromUrl(NSUrl.FromFilename(REPLY_FILE));
		static AVAudioRecorder recorder;

		static string Documents
		{
			get
			{
				var documents = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments, Environment.SpecialFolderOption.DoNotVerify);
				Directory.CreateDirectory(documents);
				return documents;
			}
		}

		public static string path { get { return Path.Combine(Documents, "backtalk.json"); } }
		public static string REPLY_FILE { get { return Path.Combine(Documents, "reply.wav"); } }
		public static string EMAIL_FILE { get { return Path.Combine(Documents, "backtalk.wav"); } }

		public static BacktalkDatabase ReadJsonFile()
		{
			return JsonConvert.DeserializeObject<BacktalkDatabase>(File.ReadAllText(path));
		}

		static void WriteJsonFile(BacktalkDatabase database)
		{
			File.WriteAllText(path, JsonConvert.SerializeObject(database, Formatting.Indented));
		}

		public static void EraseDataBase()
		{
			WriteJsonFile(new BacktalkDatabase());
		}

		public static void MarkFirstTimeDone()
		{
			var database = ReadJsonFile();
			database.FirstTimeUsingThis = false;
			WriteJsonFile(database);
		}

		public static string GetSetting(string key)
		{
			return defs.StringForKey(key) ?? "0";
		}

		public static void SetSetting(string key, string value)
		{
			defs.SetString(value, key);
		}

		/// <summary>
		/// The number of the clip being recorded.
		/// </summary>
		public static string CurInt()
		{
			return (holdingPen.Count + 1).ToString();
		}

		public static void StartRecording()
		{
			cache = Path.Combine(Documents, "clip" + DateTime.Now.Ticks + ".wav");
			NSError error;
			recorder = AVAudioRecorder.Create(NSUrl.FromFilename(cache), null, out error);
			recorder.Record();
		}

		/// <summary>
		/// Stops playing and recording; a clip being recorded goes into the holding pen.
		/// </summary>
		public static void StopRecording()
		{
			StopPlayer();
			if (string.IsNullOrEmpty(cache))
				return;
			recorder.Stop();
			holdingPen.Add(cache);
			cache = "";
		}

		/// <summary>
		/// Moves count clips from the holding pen into the database, starting at the index-th newest
		/// (1 is the newest) and going back.
		/// </summary>
		public static void SaveClip(int count, int index)
		{
			var end = holdingPen.Count - index + 1;
			var start = Math.Max(0, end - count);
			if (end <= start)
				return;
			var database = ReadJsonFile();
			database.Clips.AddRange(holdingPen.Take(start, end - start));
			WriteJsonFile(database);
		}

		/// <summary>
		/// Deletes every clip, recorded and saved: files and entries.
		/// </summary>
		public static void Reset()
		{
			var database = ReadJsonFile();
			foreach (var clip in holdingPen.Take(0, holdingPen.Count).Concat(database.Clips))
				Files.DeleteFile(clip);
			database.Clips.Clear();
			WriteJsonFile(database);
		}

		/// <summary>
		/// Plays saved clip row from a copy in REPLY_FILE.
		/// </summary>
		public static void SWGAMovie(int row)
		{
			var clips = ReadJsonFile().Clips;
			if (row < 0 || row >= clips.Count)
				return;
			File.Copy(clips[row], REPLY_FILE, true);
			player.Play();
			curState = Ex.STATE_PLAY;
		}

		public static void StopPlayer()
		{
			player.Stop();
		}

		public static void ExportClip()
		{
			var clips = ReadJsonFile().Clips;
			if (clips.Count > 0)
				File.Copy(clips[clips.Count - 1], EMAIL_FILE, true);
		}

		/// <summary>
		/// Asks the store for the Remove Ads product; its description is posted to the purchase screen.
		/// </summary>
		public static void FindProduct()
		{
			var request = new SKProductsRequest(REMOVE_ADS_PRODUCT);
			request.ReceivedResponse += (sender, e) =>
			{
				foreach (var product in e.Response.Products)
					NSNotificationCenter.DefaultCenter.PostNotificationName(NonConsumableViewController.buyProductNotification, new NSString(product.LocalizedDescription));
			};
			request.Start();
		}

		public static void RestorePurchase()
		{
			SKPaymentQueue.DefaultQueue.RestoreCompletedTransactions();
		}
	}
}
