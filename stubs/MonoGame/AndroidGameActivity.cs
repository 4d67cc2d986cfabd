// Stand-in for the members only MonoGame's Android build has (MonoGame.Framework.Android):
// AndroidGameActivity, the static Game.Activity, and the game window as an Android View with an Id.
// The game itself runs on the real MonoGame.Framework.DesktopGL.
namespace Microsoft.Xna.Framework
{
	using System;
	using System.Collections.Generic;
	using System.Reflection;
	using System.Threading;
	using System.Threading.Tasks;
	using Android.App;
	using Android.Views;

	public class AndroidGameActivity : Activity
	{
		/// <summary>
		/// The work the game set going as it was paused (its save): Android tears nothing down while
		/// it runs, so the host lets it finish before the game's content is unloaded.
		/// </summary>
		public static readonly PausedWorkScheduler PausedWork = new PausedWorkScheduler();

		/// <summary>
		/// As MonoGame's Android activity does, a paused activity deactivates its game: the game's
		/// platform is no longer active, which raises Game.Deactivated once (a focus loss takes the
		/// same path on the desktop). The tasks its handlers start go through PausedWork.
		/// </summary>
		protected override void OnPause()
		{
			base.OnPause();
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
			Game game = (Game)typeof(Game).GetProperty("Instance", flags).GetValue(null);
			object platform = game == null ? null : typeof(Game).GetField("Platform", flags).GetValue(game);
			if (platform != null)
			{
				Task deactivate = new Task(() => platform.GetType().GetProperty("IsActive").SetValue(platform, false));
				deactivate.RunSynchronously(PausedWork);
				deactivate.GetAwaiter().GetResult();
			}
		}
	}

	/// <summary>
	/// Runs tasks on the thread pool, as the default scheduler does, and knows when they are done.
	/// </summary>
	public class PausedWorkScheduler : TaskScheduler
	{
		int unfinished;

		protected override void QueueTask(Task task)
		{
			Interlocked.Increment(ref unfinished);
			ThreadPool.QueueUserWorkItem(delegate
			{
				TryExecuteTask(task);
				Interlocked.Decrement(ref unfinished);
			});
		}

		protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
		{
			return !taskWasPreviouslyQueued && TryExecuteTask(task);
		}

		protected override IEnumerable<Task> GetScheduledTasks()
		{
			return null;
		}

		public void WaitUntilDone(TimeSpan most)
		{
			SpinWait.SpinUntil(() => Volatile.Read(ref unfinished) == 0, most);
		}
	}

	public static class AndroidGameMembers
	{
		static Activity activity;

		extension(Game)
		{
			public static Activity Activity
			{
				get { return activity; }
				set { activity = value; }
			}
		}

		extension(GameWindow window)
		{
			public int Id
			{
				get { return GameWindowView.Of(window).Id; }
				set { GameWindowView.Of(window).Id = value; }
			}
		}
	}

	/// <summary>
	/// The View that stands for the game window; its size is the window's.
	/// </summary>
	public class GameWindowView : View
	{
		public static GameWindowView Current;

		GameWindowView(GameWindow window)
		{
			Window = window;
		}

		public GameWindow Window { get; private set; }
		public int Id { get; set; }

		public override int Width
		{
			get { return Window.ClientBounds.Width; }
		}

		public override int Height
		{
			get { return Window.ClientBounds.Height; }
		}

		public static GameWindowView Of(GameWindow window)
		{
			if (Current == null || Current.Window != window)
				Current = new GameWindowView(window);
			return Current;
		}
	}
}
