// Stand-in for the phone's UIKit: no screen. What the app shows is printed a line each; the
// user's touches are read from standard input by UIApplication.Main. Only the members that the
// project's files call, and the storyboard's part (outlets filled when a view loads).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using CoreAnimation;
using CoreGraphics;
using Foundation;

namespace UIKit
{
	public enum UIDeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }

	public enum UIInterfaceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight }

	public enum UIControlState { Normal = 0, Highlighted = 1, Disabled = 2, Selected = 4 }

	public enum UIAlertControllerStyle { ActionSheet, Alert }

	public enum UIAlertActionStyle { Default, Cancel, Destructive }

	/// <summary>A fixed device: the screen of a 4.7-inch phone.</summary>
	public class UIDevice : NSObject
	{
		public static readonly UIDevice CurrentDevice = new UIDevice();
		public string Model { get { return "iPhone"; } }
		/// <summary>
		/// Gives this machine's operating system version, not an iOS version as on the phone.
		/// </summary>
		public string SystemVersion { get { return Environment.OSVersion.Version.ToString(); } }
		public UIDeviceOrientation Orientation { get { return UIDeviceOrientation.Portrait; } }
	}

	public class UIScreen : NSObject
	{
		public static readonly UIScreen MainScreen = new UIScreen();
		public CGRect Bounds { get { return new CGRect(0, 0, 375, 667); } }
		public double Scale { get { return 2; } }
	}

	public class UIColor : NSObject
	{
		public CGColor CGColor;
		UIColor(double r, double g, double b, double a) { CGColor = new CGColor { R = r, G = g, B = b, A = a }; }
		public static UIColor Black { get { return new UIColor(0, 0, 0, 1); } }
		public static UIColor White { get { return new UIColor(1, 1, 1, 1); } }
		public static UIColor Clear { get { return new UIColor(0, 0, 0, 0); } }
	}

	public class UIFont : NSObject
	{
		public double PointSize;
		public static UIFont BoldSystemFontOfSize(double size) { return new UIFont { PointSize = size }; }
	}

	/// <summary>An image file of the app's bundle (the program's folder); null when it isn't there.</summary>
	public class UIImage : NSObject
	{
		public static UIImage FromFile(string name)
		{
			foreach (var candidate in new[] { name, name + ".png" })
			{
				var path = System.IO.Path.Combine(AppContext.BaseDirectory, candidate);
				if (File.Exists(path))
					return new UIImage();
			}
			return null;
		}
	}

	public class UIEvent : NSObject { }

	public class UIView : NSObject
	{
		readonly List<UIView> subviews = new List<UIView>();
		public UIView Superview { get; private set; }
		public CGRect Frame { get; set; }
		public virtual double Alpha { get; set; } = 1;
		public bool Hidden { get; set; }
		public CGAffineTransform Transform { get; set; } = CGAffineTransform.MakeIdentity();
		public CALayer Layer { get; } = new CALayer();
		public bool AutosizesSubviews { get; set; }
		public bool TranslatesAutoresizingMaskIntoConstraints { get; set; }

		/// <summary>The outlet name the view was loaded under; used in what is printed.</summary>
		public string AccessibilityIdentifier { get; set; }

		public UIView() { }
		public UIView(IntPtr handle) { }

		public UIView[] Subviews { get { return subviews.ToArray(); } }

		public void AddSubview(UIView view)
		{
			view.RemoveFromSuperview();
			subviews.Add(view);
			view.Superview = this;
		}

		public void RemoveFromSuperview()
		{
			if (Superview == null)
				return;
			if (AccessibilityIdentifier != null)
				Console.WriteLine("[removed " + AccessibilityIdentifier + "]");
			Superview.subviews.Remove(this);
			Superview = null;
		}

		public void BringSubviewToFront(UIView view)
		{
			if (subviews.Remove(view))
				subviews.Add(view);
		}

		public virtual void Draw(CGRect rect) { }
		public virtual void LayoutSubviews() { }
		/// <summary>
		/// SetNeedsDisplay never leads to Draw, and LayoutSubviews is never called here, while
		/// UIKit redraws and lays out views in its next update.
		/// </summary>
		public void SetNeedsDisplay() { }
		public virtual void SizeToFit() { }

		/// <summary>There is nothing to animate on this machine: the block runs at once.</summary>
		public static void Animate(double duration, Action animation) { animation(); }

		/// <summary>How the view is named in what is printed, e.g. "[button buyButton]".</summary>
		internal string Tag(string kind) { return "[" + kind + (AccessibilityIdentifier == null ? "" : " " + AccessibilityIdentifier) + "]"; }
	}

	public class UIControl : UIView
	{
		public event EventHandler TouchDown;
		public event EventHandler TouchUpInside;
		public bool Enabled { get; set; } = true;

		public UIControl() { }
		public UIControl(IntPtr handle) : base(handle) { }

		/// <summary>A finger down and up on the control, as the stand-in's `tap`.</summary>
		internal void Tap()
		{
			// Only Enabled is checked: a hidden control still takes the tap here, while UIKit's
			// hit-testing passes over hidden views.
			if (!Enabled)
			{
				Console.WriteLine(Tag("disabled"));
				return;
			}
			TouchDown?.Invoke(this, EventArgs.Empty);
			TouchUpInside?.Invoke(this, EventArgs.Empty);
		}
	}

	public class UIButton : UIControl
	{
		readonly Dictionary<UIControlState, string> titles = new Dictionary<UIControlState, string>();

		public UIButton() { }
		public UIButton(IntPtr handle) : base(handle) { }

		public void SetTitle(string title, UIControlState state)
		{
			titles.TryGetValue(state, out var old);
			titles[state] = title;
			if (state == UIControlState.Normal && old != title)
				Console.WriteLine(Tag("button") + " " + title);
		}

		/// <summary>
		/// Title colors and images are dropped here, so nothing printed shows them; UIKit's button
		/// keeps one of each per state.
		/// </summary>
		public void SetTitleColor(UIColor color, UIControlState state) { }

		public void SetImage(UIImage image, UIControlState state) { }
	}

	public class UILabel : UIView
	{
		string text;
		public UIFont Font { get; set; }

		public string Text
		{
			get { return text; }
			set
			{
				if (value != text && !string.IsNullOrEmpty(value))
					Console.WriteLine(Tag("label") + " " + value);
				text = value;
			}
		}
	}

	public class UIProgressView : UIView
	{
		public float Progress { get; set; }
	}

	/// <summary>A table of rows; `row NAME N` on the stand-in selects row N.</summary>
	public class UITableView : UIView
	{
		public event EventHandler<NSIndexPath> RowSelected;

		internal void SelectRow(int row) { RowSelected?.Invoke(this, new NSIndexPath { Row = row }); }
	}

	public class UITabBar : UIView { }

	public class UINavigationItem : NSObject
	{
		public string Title { get; set; }
	}

	public class UIViewController : NSObject
	{
		UIView view;
		public UINavigationController NavigationController { get; internal set; }
		public UIViewController PresentedViewController { get; private set; }
		public UIViewController PresentingViewController { get; private set; }
		public UINavigationItem NavigationItem { get; } = new UINavigationItem();

		/// <summary>
		/// Loading the view does what a storyboard would: each [Outlet] property still null gets a
		/// new instance of its declared type, added to the view; then ViewDidLoad.
		/// </summary>
		public UIView View
		{
			get
			{
				if (view == null)
				{
					view = new UIView { Frame = UIScreen.MainScreen.Bounds };
					for (var type = GetType(); type != typeof(UIViewController); type = type.BaseType)
					{
						foreach (var property in type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						{
							if (property.GetCustomAttribute<OutletAttribute>() == null || property.GetValue(this) != null || !property.CanWrite)
								continue;
							// Every outlet gets a new view of exactly its declared type, even one
							// a storyboard would leave unconnected or fill with a subclass, and
							// all of them share one 44-point square at the corner.
							var outlet = (UIView)Activator.CreateInstance(property.PropertyType, true);
							outlet.AccessibilityIdentifier = property.Name;
							outlet.Frame = new CGRect(0, 0, 44, 44);
							property.SetValue(this, outlet);
							view.AddSubview(outlet);
						}
					}
					ViewDidLoad();
				}
				return view;
			}
		}

		public virtual void ViewDidLoad() { }
		public virtual void ViewWillAppear(bool animated) { }
		public virtual void ViewWillDisappear(bool animated) { }
		public virtual void ViewDidDisappear(bool animated) { }
		public virtual void TouchesBegan(NSSet touches, UIEvent evt) { }
		public virtual void PrepareForSegue(UIStoryboardSegue segue, NSObject sender) { }

		/// <summary>Makes the controller show: loads its view, then ViewWillAppear.</summary>
		internal void Appear()
		{
			var loaded = View;
			ViewWillAppear(true);
		}

		internal void Disappear()
		{
			ViewWillDisappear(true);
			ViewDidDisappear(true);
		}

		public virtual void PresentViewController(UIViewController controller, bool animated, Action completion)
		{
			// Presenting is synchronous here: the controller appears and completion runs before
			// this returns, where UIKit runs completion once its transition has ended.
			PresentedViewController = controller;
			controller.PresentingViewController = this;
			UIApplication.Presented.Add(controller);
			Console.WriteLine("[present] " + controller.GetType().Name);
			controller.Appear();
			completion?.Invoke();
		}

		/// <summary>Dismisses the controller this one presented, or this one if it was presented.</summary>
		public virtual void DismissViewController(bool animated, Action completion)
		{
			var dismissed = PresentedViewController ?? this;
			var presenter = dismissed.PresentingViewController;
			if (presenter != null)
			{
				UIApplication.Presented.Remove(dismissed);
				presenter.PresentedViewController = null;
				dismissed.PresentingViewController = null;
				Console.WriteLine("[dismiss] " + dismissed.GetType().Name);
				dismissed.Disappear();
			}
			completion?.Invoke();
		}

		/// <summary>No controller here is a child of another.</summary>
		public void RemoveFromParentViewController() { }
	}

	public class UIStoryboardSegue : NSObject
	{
		public UIViewController DestinationViewController;
	}

	public class UITabBarController : UIViewController
	{
		public UITabBar TabBar { get; } = new UITabBar();
	}

	public class UIActivityViewController : UIViewController { }

	public class UINavigationController : UIViewController
	{
		readonly UIViewController root;

		public UINavigationController(UIViewController root)
		{
			root.NavigationController = this;
			this.root = root;
		}

		/// <summary>Nothing is ever pushed: the root is the only controller, and a pop finds none to remove.</summary>
		public UIViewController[] ViewControllers { get { return new[] { root }; } }
		public UIViewController TopViewController { get { return root; } }

		public override void ViewWillAppear(bool animated) { TopViewController?.Appear(); }

		public UIViewController PopViewController(bool animated) { return null; }
	}

	public class UIAlertAction : NSObject
	{
		public string Title;
		public UIAlertActionStyle Style;
		internal Action<UIAlertAction> Handler;

		public static UIAlertAction Create(string title, UIAlertActionStyle style, Action<UIAlertAction> handler)
		{
			return new UIAlertAction { Title = title, Style = style, Handler = handler };
		}
	}

	/// <summary>Printed when it is presented, with its actions numbered for `alert N`.</summary>
	public class UIAlertController : UIViewController
	{
		public string Title;
		public string Message;
		public readonly List<UIAlertAction> Actions = new List<UIAlertAction>();

		public static UIAlertController Create(string title, string message, UIAlertControllerStyle style)
		{
			// The style is dropped, so an action sheet prints and is chosen just like an alert;
			// UIKit lays the two styles out differently.
			return new UIAlertController { Title = title, Message = message };
		}

		public void AddAction(UIAlertAction action) { Actions.Add(action); }

		public override void ViewWillAppear(bool animated)
		{
			Console.WriteLine("[alert] " + Title + ": " + Message);
			for (int i = 0; i < Actions.Count; i++)
				Console.WriteLine("  alert " + i + ": " + Actions[i].Title);
		}

		internal void Choose(int index)
		{
			var action = Actions[index];
			DismissViewController(true, null);
			action.Handler?.Invoke(action);
		}
	}

	public class UIButtonEventArgs : EventArgs
	{
		public nint ButtonIndex;
	}

	/// <summary>The older alert: printed when shown, buttons numbered (cancel first) for `alert N`.</summary>
	public class UIAlertView : UIView
	{
		readonly string title, message;
		readonly List<string> buttons = new List<string>();
		public event EventHandler<UIButtonEventArgs> Clicked;
		public nint CancelButtonIndex { get; }

		/// <summary>
		/// del is ignored, so only the Clicked event hears a choice; UIKit's alert view also calls
		/// that delegate.
		/// </summary>
		public UIAlertView(string title, string message, object del, string cancelButtonTitle, params string[] otherButtons)
		{
			this.title = title;
			this.message = message;
			CancelButtonIndex = cancelButtonTitle == null ? -1 : 0;
			if (cancelButtonTitle != null)
				buttons.Add(cancelButtonTitle);
			buttons.AddRange((otherButtons ?? new string[0]).Where(b => b != null));
		}

		public void Show()
		{
			UIApplication.ShownAlert = this;
			Console.WriteLine("[alert] " + title + ": " + message);
			for (int i = 0; i < buttons.Count; i++)
				Console.WriteLine("  alert " + i + ": " + buttons[i]);
		}

		internal void Choose(int index)
		{
			UIApplication.ShownAlert = null;
			Clicked?.Invoke(this, new UIButtonEventArgs { ButtonIndex = index });
		}
	}

	public class UIWindow : UIView
	{
		UIViewController root;

		public UIWindow(CGRect frame) { Frame = frame; }

		public UIViewController RootViewController
		{
			get { return root; }
			set
			{
				root = value;
				Console.WriteLine("[screen] " + ((value as UINavigationController)?.TopViewController ?? value).GetType().Name);
				value.Appear();
			}
		}

		public void MakeKeyAndVisible() { UIApplication.SharedApplication.KeyWindow = this; }
	}

	public class UIApplicationDelegate : NSObject
	{
		public virtual UIWindow Window { get; set; }
		public virtual bool FinishedLaunching(UIApplication application, NSDictionary launchOptions) { return true; }
	}

	public class NSNotificationEventArgs : EventArgs
	{
		public NSNotification Notification;
	}

	public class UIApplication : NSObject
	{
		public static readonly UIApplication SharedApplication = new UIApplication();

		public static readonly NSString DidFinishLaunchingNotification = new NSString("UIApplicationDidFinishLaunchingNotification");
		public static readonly NSString DidBecomeActiveNotification = new NSString("UIApplicationDidBecomeActiveNotification");
		public static readonly NSString DidEnterBackgroundNotification = new NSString("UIApplicationDidEnterBackgroundNotification");
		public static readonly NSString WillEnterForegroundNotification = new NSString("UIApplicationWillEnterForegroundNotification");
		public static readonly NSString WillTerminateNotification = new NSString("UIApplicationWillTerminateNotification");

		internal static readonly List<UIViewController> Presented = new List<UIViewController>();
		internal static UIAlertView ShownAlert;

		public UIWindow KeyWindow { get; internal set; }
		public bool StatusBarHidden { get; set; }
		public UIInterfaceOrientation StatusBarOrientation { get { return UIInterfaceOrientation.Portrait; } }
		public UIApplicationDelegate Delegate { get; private set; }

		public static class Notifications
		{
			public static NSObject ObserveDidEnterBackground(EventHandler<NSNotificationEventArgs> handler)
			{
				return NSNotificationCenter.DefaultCenter.AddObserver(DidEnterBackgroundNotification,
					n => handler(null, new NSNotificationEventArgs { Notification = n }));
			}
		}

		static void Post(NSString name) { NSNotificationCenter.DefaultCenter.PostNotificationName(name, null); }

		/// <summary>
		/// Creates the delegate registered under delegateName, calls its FinishedLaunching, then reads
		/// the user's touches from standard input a line at a time until it ends; then posts the
		/// will-terminate notification and returns.
		/// </summary>
		public static void Main(string[] args, string principalClassName, string delegateName)
		{
			var type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException) { return new Type[0]; } })
				.First(t => t.GetCustomAttribute<RegisterAttribute>()?.Name == delegateName);
			Presented.Clear();
			ShownAlert = null;
			var input = Console.In;
			MainLoop.Run(() =>
			{
				SharedApplication.Delegate = (UIApplicationDelegate)Activator.CreateInstance(type);
				SharedApplication.Delegate.FinishedLaunching(SharedApplication, null);
				Post(DidFinishLaunchingNotification);
				Post(DidBecomeActiveNotification);
				new Thread(() => ReadTouches(input)) { IsBackground = true }.Start();
			});
			// On the phone UIApplication.Main never returns; here it returns once standard input
			// ends and the loop stops.
			Post(WillTerminateNotification);
		}

		static void ReadTouches(TextReader input)
		{
			bool backgrounded = false;
			try
			{
				for (var line = input.ReadLine(); line != null; line = input.ReadLine())
				{
					var words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
					if (words.Length == 0 || words[0].StartsWith("#"))
						continue;
					Console.WriteLine("> " + line.Trim());
					if (words[0] == "wait")
					{
						Thread.Sleep(TimeSpan.FromSeconds(double.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture)));
						continue;
					}
					MainLoop.Send(() =>
					{
						if (backgrounded)
						{
							backgrounded = false;
							Post(WillEnterForegroundNotification);
							Post(DidBecomeActiveNotification);
						}
						if (words[0] == "background")
						{
							backgrounded = true;
							// Only did-enter-background is posted; UIKit posts will-resign-active
							// first, and this stub has no name for that notification.
							Post(DidEnterBackgroundNotification);
						}
						else
							Touch(words);
						MainLoop.RunPending();
					});
				}
			}
			finally
			{
				MainLoop.Stop();
			}
		}

		/// <summary>The presented controller if any, else the navigation controller's top.</summary>
		static UIViewController TopController
		{
			get
			{
				if (Presented.Count > 0)
					return Presented[Presented.Count - 1];
				var root = SharedApplication.KeyWindow?.RootViewController;
				return (root as UINavigationController)?.TopViewController ?? root;
			}
		}

		static object Member(UIViewController controller, string name)
		{
			for (var type = controller.GetType(); type != null; type = type.BaseType)
			{
				var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
				var property = type.GetProperty(name, flags);
				if (property != null)
					return property.GetValue(controller);
				var field = type.GetField(name, flags);
				if (field != null)
					return field.GetValue(controller);
			}
			return null;
		}

		static void Touch(string[] words)
		{
			var top = TopController;
			try
			{
				switch (words[0])
				{
					case "tap":
						if (Member(top, words[1]) is UIControl control)
							control.Tap();
						else
							Console.WriteLine("[no control " + words[1] + " on " + top.GetType().Name + "]");
						return;
					case "row":
						if (Member(top, words[1]) is UITableView table)
							table.SelectRow(int.Parse(words[2]));
						else
							Console.WriteLine("[no table " + words[1] + " on " + top.GetType().Name + "]");
						return;
					case "alert":
						var index = int.Parse(words[1]);
						if (ShownAlert != null)
							ShownAlert.Choose(index);
						else if (top is UIAlertController alert && index >= 0 && index < alert.Actions.Count)
							alert.Choose(index);
						else
							Console.WriteLine("[no alert action " + words[1] + "]");
						return;
					default:
						Console.WriteLine("[unknown touch " + words[0] + "]");
						return;
				}
			}
			catch (FormatException)
			{
				Console.WriteLine("[not a number in: " + string.Join(" ", words) + "]");
			}
			catch (IndexOutOfRangeException)
			{
				Console.WriteLine("[missing a word in: " + string.Join(" ", words) + "]");
			}
		}
	}
}
