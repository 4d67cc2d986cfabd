using System;
using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace DoP.Tests
{
	/// <summary>
	/// MonoGame must be used from the thread that made the first game of the process, so every
	/// test's game work runs on this one thread.
	/// </summary>
	public static class GameThread
	{
		private static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();

		static GameThread()
		{
			Thread thread = new Thread(() =>
			{
				foreach (Action action in work.GetConsumingEnumerable())
				{
					action();
				}
			});
			thread.IsBackground = true;
			thread.Start();
		}

		/// <summary>
		/// Runs the action on the game thread and rethrows what it throws.
		/// </summary>
		public static void Run(Action action)
		{
			ExceptionDispatchInfo caught = null;
			ManualResetEventSlim done = new ManualResetEventSlim();
			work.Add(() =>
			{
				try
				{
					action();
				}
				catch (Exception e)
				{
					caught = ExceptionDispatchInfo.Capture(e);
				}
				done.Set();
			});
			done.Wait();
			if (caught != null)
			{
				caught.Throw();
			}
		}
	}
}
