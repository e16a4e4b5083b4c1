// Stand-in for the phone's Foundation framework: only the members that the project's files call,
// answered from this machine (clock, files, the entry assembly). Not the real framework.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace Foundation
{
	[AttributeUsage(AttributeTargets.Class)]
	public class RegisterAttribute : Attribute
	{
		public string Name;
		public RegisterAttribute(string name) { Name = name; }
	}

	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
	public class OutletAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Method)]
	public class ActionAttribute : Attribute
	{
		public ActionAttribute(string selector) { }
	}

	public class NSObject : IDisposable
	{
		public void InvokeOnMainThread(Action action) { MainLoop.Send(action); }
		public void BeginInvokeOnMainThread(Action action) { MainLoop.Post(action); }

		/// <summary>Runs what is already queued for the main thread before going on.</summary>
		public void EndInvokeOnMainThread() { MainLoop.RunPending(); }

		/// <summary>Calls the named method of this object after delay seconds, on the main thread.</summary>
		public void Invoke(string selector, object argument, double delay)
		{
			var method = GetType().GetMethod(selector, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			// The argument is never passed on: the method, found by its C# name, is called with no
			// arguments, where performSelector:withObject:afterDelay: sends the object along.
			MainLoop.PostAfter(delay, () => method.Invoke(this, null));
		}

		public virtual void Dispose() { }
	}

	public class NSString : NSObject
	{
		readonly string value;
		public NSString(string value) { this.value = value; }
		public override string ToString() { return value; }
		public override bool Equals(object obj) { return obj is NSString s && s.value == value; }
		public override int GetHashCode() { return value == null ? 0 : value.GetHashCode(); }
		public static implicit operator string(NSString s) { return s?.value; }
	}

	public class NSNumber : NSObject
	{
		public double DoubleValue;
		public NSNumber(double value) { DoubleValue = value; }
		public override string ToString() { return DoubleValue.ToString(CultureInfo.InvariantCulture); }
	}

	public class NSError : NSObject
	{
		public string LocalizedDescription = "";
	}

	public class NSSet : NSObject { }

	public class NSExtensionItem : NSObject { }

	public class NSIndexPath : NSObject
	{
		public int Row;
	}

	public class NSUrl : NSObject
	{
		public string Path;
		public static NSUrl FromFilename(string path) { return new NSUrl { Path = path }; }
	}

	/// <summary>A property list: reads the plain XML plist format of a file on this machine.</summary>
	public class NSDictionary : NSObject
	{
		readonly Dictionary<NSObject, NSObject> values = new Dictionary<NSObject, NSObject>();

		public static NSDictionary FromFile(string path)
		{
			if (!File.Exists(path))
				return null;
			var dictionary = new NSDictionary();
			var root = System.Xml.Linq.XElement.Load(path).Element("dict");
			var nodes = root?.Elements().ToList() ?? new List<System.Xml.Linq.XElement>();
			for (int i = 0; i + 1 < nodes.Count; i += 2)
			{
				var value = nodes[i + 1];
				// A value that is not real or integer becomes an NSString of its text, so
				// booleans, dates, arrays and nested dicts lose their type here. Foundation's
				// plist reader keeps those types, and it also reads binary plists, which this XML
				// load cannot.
				dictionary.values[new NSString(nodes[i].Value)] = value.Name == "real" || value.Name == "integer"
					? new NSNumber(double.Parse(value.Value, CultureInfo.InvariantCulture))
					: (NSObject)new NSString(value.Value);
			}
			return dictionary;
		}

		public bool TryGetValue(NSObject key, out NSObject value) { return values.TryGetValue(key, out value); }
	}

	public class NSNotification : NSObject
	{
		public NSString Name;
		public NSObject Object;
	}

	/// <summary>Registers observers by name, posts to them at once, and removes them.</summary>
	public class NSNotificationCenter : NSObject
	{
		public static readonly NSNotificationCenter DefaultCenter = new NSNotificationCenter();

		class Observer : NSObject
		{
			public string Name;
			public Action<NSNotification> Handler;
		}

		readonly List<Observer> observers = new List<Observer>();

		public NSObject AddObserver(NSString name, Action<NSNotification> handler)
		{
			var observer = new Observer { Name = name, Handler = handler };
			lock (observers)
				observers.Add(observer);
			return observer;
		}

		public void PostNotificationName(string name, NSObject anObject)
		{
			List<Observer> matching;
			lock (observers)
				matching = observers.Where(o => o.Name == name).ToList();
			var notification = new NSNotification { Name = new NSString(name), Object = anObject };
			foreach (var observer in matching)
				observer.Handler(notification);
		}

		public void RemoveObserver(NSObject observer)
		{
			lock (observers)
				observers.Remove(observer as Observer);
		}

		public void RemoveObservers(IEnumerable<NSObject> toRemove)
		{
			foreach (var observer in toRemove.ToList())
				RemoveObserver(observer);
		}
	}

	/// <summary>Keeps its values as text lines "key=value" in a file in the home folder.</summary>
	public class NSUserDefaults : NSObject
	{
		public static readonly NSUserDefaults StandardUserDefaults = new NSUserDefaults();

		static string FilePath
		{
			get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".backtalk-defaults"); }
		}

		Dictionary<string, string> Load()
		{
			if (!File.Exists(FilePath))
				return new Dictionary<string, string>();
			return File.ReadAllLines(FilePath).Where(l => l.Contains('='))
				.ToDictionary(l => l.Substring(0, l.IndexOf('=')), l => l.Substring(l.IndexOf('=') + 1));
		}

		public string StringForKey(string key)
		{
			lock (this)
				return Load().TryGetValue(key, out var value) ? value : null;
		}

		public bool BoolForKey(string key)
		{
			var value = StringForKey(key);
			return value == "1" || string.Equals(value, "true", StringComparison.OrdinalIgnoreCase);
		}

		public void SetString(string value, string key)
		{
			lock (this)
			{
				var values = Load();
				values[key] = value;
				File.WriteAllLines(FilePath, values.Select(p => p.Key + "=" + p.Value));
			}
		}

		public void SetBool(bool value, string key) { SetString(value ? "true" : "false", key); }
	}

	public class NSBundle : NSObject
	{
		public static readonly NSBundle MainBundle = new NSBundle();

		/// <summary>Answers the bundle name and version from the entry assembly.</summary>
		public NSObject ObjectForInfoDictionary(string key)
		{
			// Only these two keys are answered, from the assembly's name and version; every other
			// key gives null here, where the phone's bundle reads them from its Info.plist.
			var name = (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName();
			switch (key)
			{
				case "CFBundleName":
					return new NSString(name.Name);
				case "CFBundleShortVersionString":
					return new NSString(name.Version.ToString());
				default:
					return null;
			}
		}
	}

	public class NSDate : NSObject
	{
		public DateTime Value;
		public static NSDate Now { get { return new NSDate { Value = DateTime.Now }; } }
	}

	public class NSTimeZone : NSObject
	{
		public TimeZoneInfo Zone;
		public static NSTimeZone SystemTimeZone { get { return new NSTimeZone { Zone = TimeZoneInfo.Local }; } }
	}

	public class NSDateComponents : NSObject
	{
		public int Day;
	}

	public class NSCalendar : NSObject
	{
		public static NSCalendar CurrentCalendar { get { return new NSCalendar(); } }

		public NSDateComponents ComponentsInTimeZone(NSTimeZone zone, NSDate date)
		{
			var local = TimeZoneInfo.ConvertTime(date.Value, zone.Zone);
			// Only Day is filled in here; Foundation's calendar fills in every component of the
			// date.
			return new NSDateComponents { Day = local.Day };
		}
	}

	public class NSFileSystemAttributes
	{
		public ulong FreeSize;
	}

	public class NSFileManager : NSObject
	{
		public static readonly NSFileManager DefaultManager = new NSFileManager();

		/// <summary>Free space of the disk that holds the given path; a null path throws.</summary>
		public NSFileSystemAttributes GetFileSystemAttributes(string path)
		{
			var drive = new DriveInfo(Path.GetFullPath(path));
			return new NSFileSystemAttributes { FreeSize = (ulong)drive.AvailableFreeSpace };
		}
	}
}
