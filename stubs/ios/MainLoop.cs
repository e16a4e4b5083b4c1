// Stand-in for the phone's main run loop: one thread runs queued work in order; awaits made on it
// come back to it. Not part of the real frameworks.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Foundation
{
	public static class MainLoop
	{
		static BlockingCollection<Action> queue = new BlockingCollection<Action>();
		static int mainThreadId = -1;
		static readonly Action stop = () => { };

		public static bool IsMainThread { get { return Thread.CurrentThread.ManagedThreadId == mainThreadId; } }

		class Context : SynchronizationContext
		{
			public override void Post(SendOrPostCallback d, object state) { MainLoop.Post(() => d(state)); }
			public override void Send(SendOrPostCallback d, object state) { MainLoop.Send(() => d(state)); }
		}

		/// <summary>Queues work for the main thread; with no main loop running it runs on the pool.</summary>
		public static void Post(Action action)
		{
			if (mainThreadId < 0)
				ThreadPool.QueueUserWorkItem(_ => action());
			else
				queue.Add(action);
		}

		/// <summary>Runs work on the main thread and waits for it.</summary>
		public static void Send(Action action)
		{
			if (mainThreadId < 0 || IsMainThread)
			{
				action();
				return;
			}
			Exception error = null;
			using (var done = new ManualResetEventSlim())
			{
				queue.Add(() =>
				{
					try { action(); }
					catch (Exception e) { error = e; }
					finally { done.Set(); }
				});
				done.Wait();
			}
			if (error != null)
				throw error;
		}

		public static void PostAfter(double seconds, Action action)
		{
			System.Threading.Tasks.Task.Delay(TimeSpan.FromSeconds(Math.Max(0, seconds))).ContinueWith(_ => Post(action));
		}

		/// <summary>Runs everything already queued, when called on the main thread.</summary>
		public static void RunPending()
		{
			if (!IsMainThread)
				return;
			while (queue.TryTake(out var action))
			{
				if (action == stop)
				{
					queue.Add(stop);
					break;
				}
				action();
			}
		}

		/// <summary>Makes the calling thread the main thread and runs the queue until Stop.</summary>
		public static void Run(Action start)
		{
			var previous = SynchronizationContext.Current;
			queue = new BlockingCollection<Action>();
			mainThreadId = Thread.CurrentThread.ManagedThreadId;
			SynchronizationContext.SetSynchronizationContext(new Context());
			try
			{
				start();
				for (var action = queue.Take(); action != stop; action = queue.Take())
					action();
				RunPending();
			}
			finally
			{
				mainThreadId = -1;
				SynchronizationContext.SetSynchronizationContext(previous);
			}
		}

		public static void Stop() { queue.Add(stop); }
	}
}
