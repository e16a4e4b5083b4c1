/*
 * Event data handing a new coarse network state, a FuzzyNetworkState, to handlers.
 */
using System;
using Xamarin.InsightsCore.States;

namespace Xamarin.InsightsCore
{
	class FuzzyNetworkChangeEventArgs: EventArgs
	{
		public FuzzyNetworkChangeEventArgs (FuzzyNetworkState state)
		{
			State = state;
		}

		public readonly FuzzyNetworkState State;
	}
}
