/*
 * Routes events to the listeners registered for them. It keeps a set of listeners for each event
 * in one dictionary, and a single lock guards that dictionary for both registering and firing.
 */
using System.Collections.Generic;
using System.Linq;

namespace Xamarin.InsightsCore
{
	internal static class MessageBus
	{
		#region support

		public delegate void Listener(MessageBusEvent eventName, object extraData);

		static Dictionary<MessageBusEvent, HashSet<Listener>> eventStorage;
		static readonly object syncRoot = new object();

		#endregion

		public static void AddListener(MessageBusEvent eventName, Listener listener)
		{
			lock (syncRoot)
			{
				// The dictionary is made on the first registration, so until then FireEvent
				// returns at once.
				eventStorage = eventStorage ?? new Dictionary<MessageBusEvent, HashSet<Listener>>();
				if (!eventStorage.ContainsKey(eventName))
					eventStorage[eventName] = new HashSet<Listener>();
				// This is a set, so registering an equal delegate twice for one event still calls
				// it once per firing.
				eventStorage[eventName].Add(listener);
			}
		}

		/// <summary>
		/// Calls the listeners outside the lock, so a listener may add listeners.
		/// </summary>
		public static void FireEvent(MessageBusEvent eventName, object extraData)
		{
			Listener[] listeners;
			lock (syncRoot)
			{
				if (eventStorage == null || !eventStorage.ContainsKey(eventName))
					return;
				// The copy fixes who is called: a listener added during this firing waits for the
				// next one.
				listeners = eventStorage[eventName].ToArray();
			}

			foreach (var listener in listeners)
				listener(eventName, extraData);
		}

		public static void FireEvent(MessageBusEvent eventName)
		{
			FireEvent(eventName, null);
		}
	}
}
