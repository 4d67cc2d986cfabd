using System;
using System.IO.IsolatedStorage;
using System.Reflection;
using Artificial.Mirage;
using DoP.ProgressTracking;
using DoP.States;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input.Touch;
using Xunit;

namespace DoP.Tests
{
	/// <summary>
	/// The game started as the host starts it (Host.Program: TalroDorActivity's create, start and
	/// resume), driven frame by frame on the test's own thread, with touches fed to the game
	/// window's TouchPanel and the Back stand-in pressed as a player would.
	/// </summary>
	public sealed class GameHost : IDisposable
	{
		public readonly Host.HostActivity Activity;
		public readonly TalroDor Game;
		bool exited;

		public GameState State
		{
			get { return Game.Transition.CurrentState; }
		}

		/// <summary>
		/// Plays a job on the game thread, in a game started as below, ended when the job returns.
		/// </summary>
		public static void Play(Action<GameHost> job, bool fresh = true, bool benchmarked = true)
		{
			GameThread.Run(() =>
			{
				using (GameHost host = new GameHost(fresh, benchmarked))
				{
					job(host);
				}
			});
		}

		/// <summary>
		/// Starts the game. fresh: a new install (no progress, no save); benchmarked: the
		/// first-run benchmark counts as done, so the loader goes on to the main menu.
		/// </summary>
		public GameHost(bool fresh = true, bool benchmarked = true)
		{
			// A new process would build the tracker anew from its stores, and load the fonts for its
			// own game.
			typeof(DOPProgressTracker).GetField("progressTracker", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
			typeof(DoP.Other.Fonts).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
			if (fresh)
			{
				IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
				foreach (string file in store.GetFileNames("*"))
				{
					store.DeleteFile(file);
				}
			}
			if (benchmarked)
			{
				DOPProgressTracker.SharedTracker.SaveGeneralScoreForKey(1, "applicationdidrunbenchmark");
			}
			// MonoGame shuts the audio device when a game is disposed and opens it once a process;
			// a later game in this process has it opened again.
			FieldInfo audioState = typeof(SoundEffect).GetField("_systemState", BindingFlags.Static | BindingFlags.NonPublic);
			audioState.SetValue(null, Enum.ToObject(audioState.FieldType, 0));
			SoundEffect.Initialize();
			Activity = new Host.HostActivity();
			Activity.PerformCreate(null);
			Activity.PerformStart();
			Activity.PerformResume();
			Game = Activity.Game;
			Game.Exiting += delegate { exited = true; };
			Host.BackButton.Attach(Game);
		}

		public void Frames(int count)
		{
			for (int i = 0; i < count; i++)
			{
				Game.RunOneFrame();
			}
		}

		/// <summary>
		/// Runs frames until the condition holds (and the transition has ended), at most for the
		/// given seconds of real time.
		/// </summary>
		public void RunUntil(Func<bool> condition, double seconds = 30)
		{
			DateTime end = DateTime.Now.AddSeconds(seconds);
			while (!(condition() && Game.Transition.ActiveState == Game.Transition.CurrentState && !Game.Transition.OpacityAnimation.Animating))
			{
				Assert.True(DateTime.Now < end, "Timed out in state " + State);
				Game.RunOneFrame();
			}
			Frames(2);
		}

		public T RunUntilState<T>(double seconds = 30) where T : GameState
		{
			RunUntil(() => State is T, seconds);
			return (T)State;
		}

		/// <summary>
		/// Presses and releases a finger on the middle of the view.
		/// </summary>
		public void Tap(AMView view)
		{
			Artificial.Everywhere.RectangleF bounds = view.GlobalInputBounds;
			Tap(new Vector2(bounds.X + bounds.Width / 2, bounds.Y + bounds.Height / 2));
		}

		public void Tap(Vector2 position)
		{
			Touch(TouchLocationState.Pressed, position);
			Frames(1);
			Touch(TouchLocationState.Released, position);
			Frames(2);
		}

		public void Touch(TouchLocationState state, Vector2 position)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
			object panelState = typeof(GameWindow).GetField("TouchPanelState", flags).GetValue(Game.Window);
			panelState.GetType().GetMethod("AddEvent", flags, null, new Type[] { typeof(int), typeof(TouchLocationState), typeof(Vector2) }, null)
				.Invoke(panelState, new object[] { 1, state, position });
		}

		/// <summary>
		/// A field of a game object, public or not, declared on its class or a base class (the
		/// states keep their buttons in fields).
		/// </summary>
		public static T Field<T>(object owner, string name)
		{
			for (Type type = owner.GetType(); type != null; type = type.BaseType)
			{
				FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
				if (field != null)
				{
					return (T)field.GetValue(owner);
				}
			}
			throw new MissingFieldException(owner.GetType().Name, name);
		}

		/// <summary>
		/// The main menu once its intro has brought the buttons in and they take touches.
		/// </summary>
		public MainMenu ReadyMainMenu()
		{
			MainMenu menu = RunUntilState<MainMenu>();
			AMView play = Field<AMView>(menu, "playButton"), signIn = Field<AMView>(menu, "googleSigninButton");
			float y = -1;
			RunUntil(() =>
			{
				float was = y;
				y = play.GlobalInputBounds.Y;
				// Signed in, the leaderboards button stands in the sign-in button's place.
				return was == y && play.AllowInput && Field<AMView>(menu, "settingsButton").AllowInput
					&& Field<AMView>(menu, "moreGamesButton").AllowInput && (signIn.Parent != null ? signIn : Field<AMView>(menu, "googleGamesButton")).AllowInput;
			});
			return menu;
		}

		/// <summary>
		/// Main menu > play, the carousel opening on the given card.
		/// </summary>
		public ModeSelectionMenu OpenModes(int mode)
		{
			DOPProgressTracker.SharedTracker.SaveGeneralScoreForKey(mode, "lastSelectedMode");
			Tap(Field<AMView>(ReadyMainMenu(), "playButton"));
			ModeSelectionMenu modes = RunUntilState<ModeSelectionMenu>();
			Frames(30);
			return modes;
		}

		/// <summary>
		/// Classic (the loader unlocks it at every start), started from its card's play button.
		/// </summary>
		public ClassicGameplay StartClassic()
		{
			Tap(Field<AMView>(OpenModes(1), "playButton"));
			ClassicGameplay game = RunUntilState<ClassicGameplay>();
			Frames(30);
			return game;
		}

		/// <summary>
		/// Touches the first screen point over an offered piece (over a cell the filter takes), as
		/// a finger would: 8 pixels inside the cell, which still holds it while the field rises or
		/// the camera shakes.
		/// </summary>
		public void TouchPiece(Gameplay game, Predicate<Point> wanted = null)
		{
			DoP.Players.Player player = Field<DoP.Players.Player>(game, "player");
			Func<int, int, Point> cellAt = (x, y) => player.CoordinateOfTouchLocationZ(new TouchLocation(1, TouchLocationState.Pressed, new Vector2(x, y)), 0f);
			for (int y = 0; y < Game.Window.ClientBounds.Height; y += 4)
			{
				for (int x = 0; x < Game.Window.ClientBounds.Width; x += 4)
				{
					Point cell = cellAt(x, y);
					if ((wanted == null || wanted(cell)) && game.TetrominoSelection.Paths.Exists(path => path.Start.CoversCoordinate(cell))
						&& cellAt(x - 8, y) == cell && cellAt(x + 8, y) == cell && cellAt(x, y - 8) == cell && cellAt(x, y + 8) == cell)
					{
						Tap(new Vector2(x, y));
						return;
					}
				}
			}
			throw new InvalidOperationException("No piece to touch");
		}

		public void Back()
		{
			Host.BackButton.Press();
			Frames(2);
		}

		/// <summary>
		/// The player closes the window: the game exits at the end of its frame, which pauses and
		/// stops the activity (Host.HostActivity), as the host's loop does on the window's close.
		/// </summary>
		public void CloseWindow()
		{
			Game.Exit();
			Frames(1);
		}

		/// <summary>
		/// The game ends as the host ends it: its window closed (unless it has exited already), then
		/// the activity destroyed.
		/// </summary>
		public void Dispose()
		{
			if (!exited)
			{
				CloseWindow();
			}
			Activity.PerformDestroy();
			Game.Dispose();
			Android.App.AlertDialog.Answer = null;
		}
	}
}
