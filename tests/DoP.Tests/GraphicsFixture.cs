using System;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Xunit;

namespace DoP.Tests
{
	/// <summary>
	/// One real MonoGame Game with a GraphicsDevice (under Xvfb), shared by the tests of the
	/// "Graphics" collection. It lives on the GameThread, and tests run their code there through
	/// Invoke.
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

		public Game Game { get; private set; }

		public GraphicsFixture()
		{
			GameThread.Run(() =>
			{
				Game = new TestGame();
				// One frame initialises the game and creates the GraphicsDevice.
				Game.RunOneFrame();
			});
		}

		/// <summary>
		/// Runs the action on the game thread and rethrows what it throws.
		/// </summary>
		public void Invoke(Action<Game> action)
		{
			GameThread.Run(() => action(Game));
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
			GameThread.Run(() => Game.Dispose());
		}
	}

	[CollectionDefinition("Graphics")]
	public class GraphicsCollection : ICollectionFixture<GraphicsFixture>
	{
	}
}
