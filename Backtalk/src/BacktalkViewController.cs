/*
 * Runs the main record-and-play screen, with Backtalkator.curState holding the current state that
 * every handler reads. SetState stores a new state, then starts or stops recording, shows the
 * cloud overlay and moves buttons to match. ViewDidLoad resets the stored data on first run, picks
 * a tab bar controller from the day of the month, and wires the touch, playback and background
 * events that call SetState. Save, HandleActionSheetButton and PopVC turn finished clips into
 * saved ones, or delete them, before returning to STATE_BUTTON.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

using Foundation;
using UIKit;
using AVFoundation;
using Vungle;
using Xamarin;

namespace Backtalk
{
	[Register ("BacktalkViewController")]
	public partial class BacktalkViewController : UIViewController
	{
		private void MoveButtonsApart()
		{
		}

		private void MoveButtonsTogether()
		{
		}

		/// <summary>
		/// This property can only be set. It places a 5-point-tall progress bar at y = value across
		/// the banner's width, and makes every label and button directly in View fully transparent.
		/// </summary>
		public int ControlPadding
		{
			set
			{
				progressBar.Frame = new CoreGraphics.CGRect(0, value, bannerView.Frame.Width, 5);
				View.Subviews.Where(v => v is UILabel || v is UIButton).ToList().ForEach(u => u.Alpha = 0);
			}
		}

		/// <summary>
		/// Divides the stored sensitivity by the value set, so a stored 3 with a width of 375 gives
		/// an SSensitivity of 0.008.
		/// </summary>
		private float screenFactor { set { SSensitivity = Settings.GetSSensitivity() / value; } }

		/// <summary>
		/// The value set here is ignored; any assignment recomputes SSensitivity from the main
		/// screen's width.
		/// </summary>
		public int bannerHeight
		{
			set
			{
				screenFactor = (float)UIScreen.MainScreen.Bounds.Width;
			}
		}

		public float ControlSize { get; set; } = 44;

		public float SSensitivity { get; set; }

		public UITabBarController TabBarController { get; set; }

		static UITabBarController[] TBC { get { return AppDelegate.TBC; } }

		/// <summary>
		/// The state is stored before the switch, so handlers that read curState already see the
		/// new value. STATE_BUTTON, STATE_PLAY and any other value are only stored.
		/// </summary>
		private void SetState(int state)
		{			
			Backtalkator.curState = state;
			switch (state)
			{
				// The player is stopped before recording starts, and startStop slides into
				// settingsButton's frame; STATE_RECORD_QUIT slides it back to recordButton's
				// frame.
				case Ex.STATE_RECORD:				
					Backtalkator.StopPlayer();
					ShowCloud();
					UIView.Animate(.3, () => startStop.Frame = settingsButton.Frame);
					BeginInvokeOnMainThread(RecordingStats);
					StartRecording();
					break;
				case Ex.STATE_PLAY_QUIT:
					ShowCloud();
					BeginInvokeOnMainThread(IdleStats);
					StopRecording();
					break;
				case Ex.STATE_RECORD_QUIT:
					ShowCloud();
					BeginInvokeOnMainThread(IdleStats);
					StopRecording();
					UIView.Animate(.3, () => startStop.Frame = recordButton.Frame);
					break;
				case Ex.STATE_BORROW:
					UIView.Animate(.3, () => progressBar.Alpha = 0);
					break;
				case Ex.STATE_HIDING:
					NavigationController.PopViewController(true);
					break;
			}
		}

		/// <summary>
		/// ExportClip runs on a thread-pool thread, and because of ConfigureAwait(false) nothing
		/// after the await would resume on the main thread.
		/// </summary>
		private async void Email()
		{
			await Task.Run(Backtalkator.ExportClip).ConfigureAwait(false);
		}
		
		private void HideCloud() { UIView.Animate(.5, () => clouds.Alpha = 0); }
		
		private void ShowCloud() { UIView.Animate(.5, () => clouds.Alpha = 1); }

		private static void DeleteFile(string file) 
		{
			if (File.Exists(file))
				File.Delete(file);
		}

		/// <summary>
		/// Raises the CLIPS_VIEWED setting to at least 5, then removes both share files. A setting
		/// that is not an integer string makes int.Parse throw before any file is deleted.
		/// </summary>
		public void ShareCompletion()
		{
			if (int.Parse(Backtalkator.GetSetting(Backtalkator.CLIPS_VIEWED)) < 5)
				Backtalkator.SetSetting(Backtalkator.CLIPS_VIEWED, "5");
			DeleteFile(Backtalkator.EMAIL_FILE);
			DeleteFile(Backtalkator.REPLY_FILE);
		}

		private void ShareStats(Foundation.NSString s, bool b, Foundation.NSExtensionItem[] ext, Foundation.NSError err) { ShareCompletion(); }

		private void StartRecording() { Backtalkator.StartRecording(); }

		/// <summary>
		/// Save treats a stats alpha below 0.1 as idle, so this 0.05 and the 0.5 set by
		/// RecordingStats decide which branch Save takes.
		/// </summary>
		private void IdleStats() { stats.Alpha = .05f; }

		/// <summary>
		/// A count above zero (the KILL ALL action) deletes every recording first.
		/// </summary>
		private void PopVC(NSObject sender, int count)
		{
			if (count > 0)
				DeleteAllBacktalks();
			// After any deletion, the state returns to STATE_BUTTON, the stats are dimmed and the
			// tab bar is shown again.
			SetState(Ex.STATE_BUTTON);
			IdleStats();
			TabBarController.TabBar.Alpha = 1;
		}

		private void PerchAndPop() { PopVC(null, 0); }

		private void RemoveAdImagePopUp()
		{
			NavigationController.PresentViewController(new NonConsumableViewController { nav = NavigationController, parent = this }, true, null);
		}

		private void RecordingStats() { BeginInvokeOnMainThread(() => { stats.Text = Backtalkator.CurInt(); stats.Alpha = .5f; }); }

		private void Save()
		{		
			// When idle, one clip or none toggles the bottom menu, and two or more are saved at
			// once. While recording with no cache, the user chooses in an alert, or the screen
			// pops if there are no clips.
			if (stats.Alpha < .1)
				if (Backtalkator.holdingPen.Count < 2)
					ShowBottomMenu();
				else HandleActionSheetButton(Backtalkator.holdingPen.Count, 1);
			else if (string.IsNullOrEmpty(Backtalkator.cache))
			{
				if (Backtalkator.holdingPen.Count > 0)
				{
					// The count is captured here, so both alert actions use the number of clips
					// present when the alert was shown.
					var c = Backtalkator.holdingPen.Count;
					BeginInvokeOnMainThread(() => TabBarController.TabBar.Alpha = 0);
					UIAlertController alert = UIAlertController.Create("Save message?", "This will stop recording!", UIAlertControllerStyle.Alert);
					alert.AddAction(UIAlertAction.Create("Delete recordings - KILL ALL!", UIAlertActionStyle.Destructive, x => PopVC(x, c)));
					alert.AddAction(UIAlertAction.Create("Save only those!", UIAlertActionStyle.Default, x => HandleActionSheetButton(c, 1)));
					PresentViewController(alert, true, null);
				} 
				else PopVC(clipOverBanner, 0);
			}
			else EndInvokeOnMainThread();
		}

		private void ShowBottomMenu()
		{
			// Toggles pickClip between its resting place and a position moved down by its own
			// height.
			BeginInvokeOnMainThread(() => UIView.Animate(.2, () => pickClip.Transform = pickClip.Transform == CoreGraphics.CGAffineTransform.MakeTranslation(0, pickClip.Frame.Height) ? CoreGraphics.CGAffineTransform.MakeIdentity() : CoreGraphics.CGAffineTransform.MakeTranslation(0, pickClip.Frame.Height)));
		}

		/// <summary>
		/// Each call plays an ad, saves the clip at (clipCount, index), hides the menu, then
		/// decrements both values and recurses until either drops below 1. Starting from (3, 1), it
		/// saves (3, 1); the values become 2 and 0, so it pops after a single save.
		/// </summary>
		private void HandleActionSheetButton(int clipCount, int index)
		{
			VungleSDK.PlayAd();
			EndInvokeOnMainThread();
			Backtalkator.SaveClip(clipCount, index);
			BeginInvokeOnMainThread(() => pickClip.Transform = CoreGraphics.CGAffineTransform.MakeTranslation(0, pickClip.Frame.Height));
			// The non-short-circuit | makes both decrements run every time.
			if (--clipCount < 1 | --index < 1) PopVC(clipOverBanner, 0);
			else HandleActionSheetButton(clipCount, index);
		}

		private void DeleteAllBacktalks()
		{
			VungleSDK.PlayAd();
			Backtalkator.Reset();
		}

		public void CheckForPurchase()
		{
			// Removes the ad banner only when the REMOVE_ADS flag is true in the stored defaults.
			if (UserDefaultsExtension.GetBoolForKey(Backtalkator.defs, Backtalkator.REMOVE_ADS))
				AdBannerView.RemoveFromSuperview();
		}

		/// <summary>
		/// Both clip buttons start hidden and fade in one second later; the awaited delay does not
		/// hold up the view's appearance.
		/// </summary>
		public override async void ViewWillAppear(bool animated)
		{
			clipButton.Transform = Backtalkator.LETTER_C;
			clipOverBanner.Transform = Backtalkator.LETTER_C;
			base.ViewWillAppear(animated);
			clipButton.Alpha = 0;
			clipOverBanner.Alpha = 0;
			SetState(Ex.STATE_BUTTON);
			CheckForPurchase();
			await Task.Delay(1000);
			UIView.Animate(.5, () => clipButton.Alpha = 1);
			UIView.Animate(.5, () => clipOverBanner.Alpha = 1);
		}

		private void CreateButtons()
		{
			UIImage i = UIImage.FromFile("Icon-120");
			UIImage i2 = UIImage.FromFile("Icon-120");

			//Create Buttons
			RemoveAdButton = new UIButton();
			RemoveAdButton.SetTitle("Remove Ads",UIControlState.Normal);
			RemoveAdButton.SetTitleColor(UIColor.Black, UIControlState.Normal);
			// This second Normal-state colour replaces the black set on the line before, so the
			// title shows white.
			RemoveAdButton.SetTitleColor(UIColor.White, UIControlState.Normal);
			RemoveAdButton.SetImage(i,UIControlState.Normal);
			RemoveAdButton.SetImage(i2, UIControlState.Highlighted);
			RemoveAdButton.TouchUpInside += (object sender, EventArgs buttonArgs) => {
				RemoveAdImagePopUp();
			};
			View.AddSubview(RemoveAdButton);
		}

		public override void PrepareForSegue(UIStoryboardSegue segue, NSObject sender)
		{
			// Every segue from this screen titles its destination with SETTINGS.
			segue.DestinationViewController.NavigationItem.Title = Backtalkator.SETTINGS;
		}

		private void HandleMailFinished(object sender, MessageUI.MFComposeResultEventArgs e)
		{
			// The share cleanup runs only after the mail composer has finished dismissing.
			e.Controller.DismissViewController(true, ShareCompletion);
		}

		private void StopRecording()
		{
			Backtalkator.StopRecording();
			// Progress bar animations are removed on the main thread, and ShowBottomMenu is
			// invoked with curDelay.
			BeginInvokeOnMainThread(progressBar.Layer.RemoveAllAnimations);
			Invoke("ShowBottomMenu", 0, Backtalkator.curDelay);
		}

		public override void ViewDidLoad()
		{
			#region Setup table on first time run
			// The data is erased when the JSON file is missing or still marks first use; marking
			// it done keeps later launches from erasing again.
			if (File.Exists(Backtalkator.path))
			{
				var dBfile = Backtalkator.ReadJsonFile();

				if (dBfile.FirstTimeUsingThis)
				{
					Backtalkator.EraseDataBase();
					Backtalkator.MarkFirstTimeDone();
				}

			}
			else
			{
				Backtalkator.EraseDataBase();
				Backtalkator.MarkFirstTimeDone();
			}
			#endregion

			UIApplication.SharedApplication.StatusBarHidden = true;
			startStop.SetImage(UIImage.FromFile("btPopChannel_r0_c0.png"), UIControlState.Normal);
			InvokeOnMainThread(async () => 
			{
				// Day of month 1–31 modulo 4 always gives 0–3, so the 14th selects TBC[2]. Its tab
				// bar is hidden, then faded in after one second.
				var days = NSCalendar.CurrentCalendar.ComponentsInTimeZone(NSTimeZone.SystemTimeZone, NSDate.Now).Day % 4;
				switch (days)
				{
					case 0:
						TabBarController.RemoveFromParentViewController();
						TabBarController = AppDelegate.TBC[0];
						TabBarController.TabBar.Alpha = 0;
						break;
					case 1:
						TabBarController.RemoveFromParentViewController();
						TabBarController = AppDelegate.TBC[1];
						TabBarController.TabBar.Alpha = 0;
						break;
					case 2:
						TabBarController.RemoveFromParentViewController();
						TabBarController = AppDelegate.TBC[2];
						TabBarController.TabBar.Alpha = 0;
						break;
					case 3:
						TabBarController.RemoveFromParentViewController();
						TabBarController = AppDelegate.TBC[3];
						TabBarController.TabBar.Alpha = 0;
						break;
				} 
				await Task.Delay(1000);
				UIView.Animate(.5, () => TabBarController.TabBar.Alpha = 1);
			});
			VungleSDK.Init("YOUR_VUNGLE_APP_ID");

			#region Events
			// From the idle or playing states, a touch resets the progress bar and starts a new
			// recording; while recording, it moves to STATE_RECORD_QUIT.
			startStop.TouchDown += (object sender, EventArgs e) => 
			{   
				switch (Backtalkator.curState) 
				{
					case Ex.STATE_BUTTON:
					case Ex.STATE_PLAY:
					case Ex.STATE_PLAY_QUIT:
					case Ex.STATE_BORROW:
						progressBar.Progress = 0;					
						PositionBottomButtons();
						UIView.Animate(.3, () => clipButton.Alpha = 1);
						UIView.Animate(.3, () => clipOverBanner.Alpha = 1);
						SetState(Ex.STATE_RECORD);
						break;
					case Ex.STATE_RECORD:
					case Ex.STATE_RECORD_QUIT:
						SetState(Ex.STATE_RECORD_QUIT);
						break;
				}
			};
			
			Backtalkator.holdingPen.CommitEditing += async (object sender, EventArgs e) => 
			{
				// The 400 ms wait outlasts the 0.3-second fade, so the tab bar is gone before
				// PopVC shows it again.
				if (TBC[0].TabBar.Alpha > 0)
				{
					UIView.Animate(.3, () => TBC[0].TabBar.Alpha = 0);
					await Task.Delay(400);
					PopVC(clipOverBanner, 0);
				}
			};

			clipButton.TouchDown += (object sender, EventArgs e) => 
			{
				if (Backtalkator.curState == Ex.STATE_PLAY)
				{
					SetState(Ex.STATE_PLAY_QUIT);
					return;
				}
				// In STATE_BORROW with the button visible, playback stops instead of saving; every
				// other state falls through to Save.
				if (Backtalkator.curState == Ex.STATE_BORROW && clipButton.Alpha > 0)
				{
					Backtalkator.StopPlayer();
					BeginInvokeOnMainThread(HideCloud);
				} 
				else Save();
			};
			efTar.TouchUpInside += (object sender, EventArgs e) => PerchAndPop();
			hgTar.TouchUpInside += (object sender, EventArgs e) => PerchAndPop();
			swgaTable.RowSelected += (object tableView, Foundation.NSIndexPath indexPath) => Backtalkator.SWGAMovie(indexPath.Row);

			menuButton.TouchUpInside += (object sender, EventArgs e) => ShowBottomMenu();
			recordButton.TouchUpInside += (object sender, EventArgs e) => 
			{
				switch (Backtalkator.curState)
				{
					case Ex.STATE_PLAY:
					Backtalkator.StopPlayer();
					BeginInvokeOnMainThread(HideCloud);
					break;
					case Ex.STATE_RECORD:
					case Ex.STATE_RECORD_QUIT:
					StopRecording();
					break;
				}
			};
			// Recording or playback is stopped when the app goes into the background.
			UIApplication.Notifications.ObserveDidEnterBackground((sender, e) => 
			{
				switch (Backtalkator.curState)
				{
					case Ex.STATE_RECORD:
					case Ex.STATE_RECORD_QUIT:
					StopRecording();
					break;
					case Ex.STATE_PLAY:
					Backtalkator.StopPlayer();
					BeginInvokeOnMainThread(HideCloud);
					break;
				}
			});

			Backtalkator.player.FinishedPlaying += (object sender, AVStatusEventArgs e) =>
			{
				HideCloud();
				// STATE_BORROW fades out the progress bar once playback ends.
				SetState(Ex.STATE_BORROW);
			};
			Backtalkator.player.BeginInterruption += (a, b) => 
			{
				Backtalkator.StopPlayer();
				HideCloud();
			};
			#endregion

			clipButton.Transform = Backtalkator.LETTER_C;
			CreateButtons();
			base.ViewDidLoad();
		}

		private void PositionBottomButtons()
		{
			// With the default ControlSize of 44, both buttons sit 88 points below RecordButton
			// and are about 29.3 points square. The second is shifted about 14.7 points right,
			// less than their width.
			ShareMemeButton.Frame = new CoreGraphics.CGRect(RecordButton.Frame.X, RecordButton.Frame.Y + 2 * ControlSize, ControlSize / 1.5f, ControlSize / 1.5f);
			ShareLinkButton.Frame = new CoreGraphics.CGRect(RecordButton.Frame.X + ControlSize / 3.0f, RecordButton.Frame.Y + 2 * ControlSize, ControlSize / 1.5f, ControlSize / 1.5f);		
		}

		[Outlet]
		private UIButton RemoveAdButton { get; set; }
		
		void ReleaseDesignerOutlets()
		{
		}
	}
}
