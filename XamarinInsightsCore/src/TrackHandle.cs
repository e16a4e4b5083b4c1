/*
 * Implements ITrackHandle with members that do nothing: the constructor stores none of its
 * arguments, so Data returns null, and Start, Stop and Dispose have no effect.
 */
using System.Collections;
using System.Collections.Generic;
using Xamarin.InsightsCore;

namespace Xamarin.InsightsCore
{
	internal class TrackHandle : ITrackHandle
	{
		readonly IDictionary<string, string> dataStore;
		readonly string identifier;
		readonly IStopwatch timer;

		bool finished;

		public TrackHandle(string identifier, IDictionary<string, string> dataStore = null,
			TrackHandleReadyEvent finishedEvent = null)
		{
		}

		public void Start()
		{
		}

		public void Stop()
		{		
		}

		public IDictionary<string, string> Data {
			get { return dataStore; }
		}

		public void Dispose()
		{
		}
	}
}
