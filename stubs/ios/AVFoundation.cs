// Stand-in for the phone's AVFoundation (microphone and speaker): this machine has neither, so the
// recorder writes a silent WAV file as long as it recorded and the player "plays" a file for its
// length.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Foundation;

namespace AVFoundation
{
	public class AVStatusEventArgs : EventArgs
	{
		public bool Status;
		public AVStatusEventArgs(bool status) { Status = status; }
	}

	public class AVAsset : NSObject
	{
		public NSUrl Url;
		public static AVAsset FromUrl(NSUrl url) { return new AVAsset { Url = url }; }
	}

	/// <summary>Records silence: 8 kHz, 16-bit mono PCM, written at Stop.</summary>
	public class AVAudioRecorder : NSObject
	{
		const int SampleRate = 8000;
		readonly Stopwatch clock = new Stopwatch();
		public NSUrl Url { get; private set; }

		public static AVAudioRecorder Create(NSUrl url, NSDictionary settings, out NSError error)
		{
			error = null;
			return new AVAudioRecorder { Url = url };
		}

		public bool Record()
		{
			clock.Restart();
			return true;
		}

		public void Stop()
		{
			if (!clock.IsRunning)
				return;
			clock.Stop();
			var samples = (int)(clock.Elapsed.TotalSeconds * SampleRate);
			using (var writer = new BinaryWriter(File.Create(Url.Path)))
			{
				writer.Write("RIFF".ToCharArray());
				writer.Write(36 + samples * 2);
				writer.Write("WAVEfmt ".ToCharArray());
				writer.Write(16);
				writer.Write((short)1);
				writer.Write((short)1);
				writer.Write(SampleRate);
				writer.Write(SampleRate * 2);
				writer.Write((short)2);
				writer.Write((short)16);
				writer.Write("data".ToCharArray());
				writer.Write(samples * 2);
				writer.Write(new byte[samples * 2]);
			}
		}
	}

	/// <summary>Plays the file at its URL for that file's length, then raises FinishedPlaying.</summary>
	public class AVAudioPlayer : NSObject
	{
		Timer timer;
		public NSUrl Url { get; private set; }
		public bool Playing { get; private set; }
		public event EventHandler<AVStatusEventArgs> FinishedPlaying;
		public event EventHandler BeginInterruption;

		public static AVAudioPlayer FromUrl(NSUrl url) { return new AVAudioPlayer { Url = url }; }

		/// <summary>The length in seconds of the WAV file at the URL (byte count over byte rate).</summary>
		public double Duration
		{
			get
			{
				using (var reader = new BinaryReader(File.OpenRead(Url.Path)))
				{
					reader.BaseStream.Seek(28, SeekOrigin.Begin);
					var byteRate = reader.ReadInt32();
					reader.BaseStream.Seek(40, SeekOrigin.Begin);
					return (double)reader.ReadInt32() / byteRate;
				}
			}
		}

		public bool Play()
		{
			if (!File.Exists(Url.Path))
				return false;
			var duration = Duration;
			Stop();
			Playing = true;
			Console.WriteLine("[speaker] playing " + Path.GetFileName(Url.Path) + " (" + duration.ToString("0.0") + " s)");
			timer = new Timer(_ => MainLoop.Post(Finish), null, TimeSpan.FromSeconds(duration), Timeout.InfiniteTimeSpan);
			return true;
		}

		void Finish()
		{
			if (!Playing)
				return;
			Playing = false;
			Console.WriteLine("[speaker] finished " + Path.GetFileName(Url.Path));
			FinishedPlaying?.Invoke(this, new AVStatusEventArgs(true));
		}

		public void Stop()
		{
			timer?.Dispose();
			timer = null;
			if (Playing)
				Console.WriteLine("[speaker] stopped");
			Playing = false;
		}
	}
}
