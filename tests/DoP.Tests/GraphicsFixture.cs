using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Xunit;

namespace DoP.Tests
{
	/// <summary>
	/// One real MonoGame Game with a GraphicsDevice (under Xvfb), shared by the tests of the
	/// "Graphics" collection. MonoGame must be used from the thread that built the game, so the game
	/// lives on its own thread and tests run their code there through Invoke.
	/// </summary>
	public class GraphicsFixture : IDisposable
	{
		private class TestGame : Game
		{
			public TestGame()
			{
				new GraphicsDeviceManager(this);
			}
		}

		private readonly Thread thread;
		private readonly BlockingCollection<Action> work = new BlockingCollection<Action>();

		public Game Game { get; private set; }

		public GraphicsFixture()
		{
			Exception error = null;
			ManualResetEventSlim ready = new ManualResetEventSlim();
			thread = new Thread(() =>
			{
				try
				{
					Game = new TestGame();
					// One frame initialises the game and creates the GraphicsDevice.
					Game.RunOneFrame();
				}
				catch (Exception e)
				{
					error = e;
				}
				ready.Set();
				foreach (Action action in work.GetConsumingEnumerable())
				{
					action();
				}
				if (Game != null)
				{
					Game.Dispose();
				}
			});
			thread.IsBackground = true;
			thread.Start();
			ready.Wait();
			if (error != null)
			{
				ExceptionDispatchInfo.Capture(error).Throw();
			}
		}

		/// <summary>
		/// Runs the action on the game's thread and rethrows what it throws.
		/// </summary>
		public void Invoke(Action<Game> action)
		{
			ExceptionDispatchInfo caught = null;
			ManualResetEventSlim done = new ManualResetEventSlim();
			work.Add(() =>
			{
				try
				{
					action(Game);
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

		/// <summary>
		/// Feeds a touch event to the game window's TouchPanel as the platform would; the next
		/// TouchPanel.GetState sees it. Call it inside Invoke.
		/// </summary>
		public void Touch(int id, TouchLocationState state, Vector2 position)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
			GameWindow window = (GameWindow)typeof(TouchPanel).GetField("PrimaryWindow", flags).GetValue(null) ?? Game.Window;
			object panelState = typeof(GameWindow).GetField("TouchPanelState", flags).GetValue(window);
			panelState.GetType().GetMethod("AddEvent", flags, null, new Type[] { typeof(int), typeof(TouchLocationState), typeof(Vector2) }, null)
				.Invoke(panelState, new object[] { id, state, position });
		}

		public void Dispose()
		{
			work.CompleteAdding();
			thread.Join();
		}
	}

	[CollectionDefinition("Graphics")]
	public class GraphicsCollection : ICollectionFixture<GraphicsFixture>
	{
	}
}
