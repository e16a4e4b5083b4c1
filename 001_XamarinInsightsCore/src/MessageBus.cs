using System.Collections.Generic;

namespace Xamarin.InsightsCore
{
	internal static class MessageBus
	{
		#region support

		public delegate void Listener(MessageBusEvent eventName, object extraData);

		static Dictionary<MessageBusEvent, HashSet<Listener>> eventStorage;

		#endregion

		public static void AddListener(MessageBusEvent eventName, Listener listener)
		{
		}

		public static void FireEvent(MessageBusEvent eventName, object extraData)
		{
		}

		public static void FireEvent(MessageBusEvent eventName)
		{
			FireEvent(eventName, null);
		}
	}
}
