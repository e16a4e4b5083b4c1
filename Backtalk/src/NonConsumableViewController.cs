using System;
using System.Collections.Generic;
using System.Linq;
using Foundation;
using UIKit;
using System.CodeDom.Compiler;

namespace Backtalk
{
	[Register ("NonConsumableViewController")]
	internal class NonConsumableViewController : UIViewController
	{
		public static NSString buyProductNotification = new NSString ("BuyProductNotification");
        public static NSString buyProductNotificationSuccess = new NSString ("BuyProductNotificationSuccess");
        public static NSString buyProductNotificationFail = new NSString ("BuyProductNotificationFail");

		private readonly List<NSObject> observers = new List<NSObject>();
		
		public UINavigationController nav { get; set; }
		public UIViewController parent { get; set; }

		public override void ViewWillAppear(bool animated) 
		{
			restoreButton.Alpha = 1f;
			labelDescription.Alpha = 1f;
		
			labelProduct.Text = "";
			labelDescription.Text = "";
			buyButton.SetTitle("Loading...", UIControlState.Normal);
			buyButton.Enabled = false;
			restoreButton.Hidden = true;
			observers.Add(NSNotificationCenter.DefaultCenter.AddObserver(buyProductNotification, notification => 
			{
				buyButton.Enabled = true;
				restoreButton.Hidden = false;
				labelDescription.Text = notification.Object.ToString ();
				buyButton.SetTitle("Buy \"Backtalk Remove Ads\" for just $1.99!", UIControlState.Normal);
			}));
			observers.Add(NSNotificationCenter.DefaultCenter.AddObserver(buyProductNotificationSuccess, notification => 
			{
				string title = NSBundle.MainBundle.ObjectForInfoDictionary("CFBundleName").ToString();
				var message = String.Format("Thank you for buying \"{0}\" app, any future Backtalks from this device are marked!",
				                            title);

				UIAlertView alert = new UIAlertView("Purchase Success!", message, null, "Continue", null);
				alert.Show ();
				nav.DismissViewController (true, null);
				parent.NavigationController.DismissViewController(true,null);
			}));
			observers.Add(NSNotificationCenter.DefaultCenter.AddObserver(buyProductNotificationFail, notification => 
			{
			}));

			Backtalkator.FindProduct();
		}
		
		public override void TouchesBegan (NSSet touches, UIEvent evt)
		{
		}

		public override void ViewDidLoad() 
		{
			popupView.Frame = new CoreGraphics.CGRect(popupView.Frame.X, popupView.Frame.Y, View.Frame.Size.Width / 1.25, View.Frame.Size.Height / 6);
			View.Layer.BackgroundColor = UIColor.Clear.CGColor;
			restoreButton.Alpha = 0;
			restoreButton.Hidden = true;
			restoreButton.TouchUpInside += (object sender, EventArgs e) => 
			{
				var u = UIApplication.SharedApplication.KeyWindow.RootViewController as UINavigationController;
				if (u.ViewControllers.Length > 1)
				{
					UIAlertView alert = new UIAlertView ("Backtalk","You already have remvoed the ads.",null,"OK",null);
					alert.Show ();
				}
				else
				{
					Backtalkator.RestorePurchase();

					//If you have restored your purchase
					if ( NSUserDefaults.StandardUserDefaults.BoolForKey(Backtalkator.REMOVE_ADS) == true)
					{
						UIAlertView alert = new UIAlertView ("Backtalk","You had already bought the in-app purchase once, it's now permanently activated in Backtalk!\nThe premious can only be restored once per purchase!",null,"OK",null);
						alert.Show ();
					}
				}
			};
			restoreButton.TranslatesAutoresizingMaskIntoConstraints = true;
			buyButton.TouchUpInside += (object sender, EventArgs e) => ProductManager.Purchase(Backtalkator.REMOVE_ADS_PRODUCT);
		}

		private void UpdateButtons()
		{
		}

		public override void ViewWillDisappear(bool animated)
		{
			base.ViewWillDisappear(animated);
			NSNotificationCenter.DefaultCenter.RemoveObservers(observers);
			observers.Clear();
		}

		[Action ("restoreButton_TouchUpInside:")]
		[GeneratedCode ("iOS Designer", "1.0")]
		void restoreButton_TouchUpInside (UIButton sender)
		{
		}

		[Outlet]
		UIButton buyButton { get; set; }

		[Outlet]
		UILabel labelDescription { get; set; }

		[Outlet]
		UILabel labelProduct { get; set; }

		[Outlet]
		UIView popupView { get; set; }

		[Outlet]
		[GeneratedCode ("iOS Designer", "1.0")]
		UIButton restoreButton { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (buyButton != null) {
				buyButton.Dispose ();
				buyButton = null;
			}
			if (labelDescription != null) {
				labelDescription.Dispose ();
				labelDescription = null;
			}
			if (labelProduct != null) {
				labelProduct.Dispose ();
				labelProduct = null;
			}
			if (popupView != null) {
				popupView.Dispose ();
				popupView = null;
			}
			if (restoreButton != null) {
				restoreButton.Dispose ();
				restoreButton = null;
			}
		}
	}
}
