// Stand-in for the Android host: what Android's ActivityThread and MonoGame's Android game view do
// for the game's activity, and no more. It creates DoP.TalroDorActivity, calls its lifecycle
// (create, start, resume), runs the game loop and the UI thread's messages on this thread until
// the game ends (Kill, or the window closes). As the game exits, while it still runs, the activity
// is paused (the save its pause sets going done first) and stopped, as Android does when the player
// leaves; once the game has ended, it is destroyed. The mouse stands in for touch, the Escape key for
// the device's Back button (BackButton.cs).
namespace Host
{
	using System;
	using System.Reflection;
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Input;
	using Microsoft.Xna.Framework.Input.Touch;

	/// <summary>
	/// TalroDorActivity as the host sees it: the game it created, whose loop the host drives.
	/// </summary>
	public class HostActivity : DoP.TalroDorActivity
	{
		public DoP.TalroDor Game
		{
			get { return talrodor; }
		}

		/// <summary>
		/// The device's screen: a portrait phone screen, shown here as a window of that size (a
		/// desktop full screen would be the landscape monitor).
		/// </summary>
		protected override void OnCreate(Android.OS.Bundle bundle)
		{
			base.OnCreate(bundle);
			var graphics = (Microsoft.Xna.Framework.GraphicsDeviceManager)talrodor.Services.GetService(typeof(Microsoft.Xna.Framework.IGraphicsDeviceManager));
			graphics.IsFullScreen = false;
			graphics.PreferredBackBufferWidth = talrodor.ScreenWidth;
			graphics.PreferredBackBufferHeight = talrodor.ScreenHeight;
			graphics.ApplyChanges();
			talrodor.Components.Add(new UiThread(talrodor));
			// Android tears nothing down while a paused activity's work (the game's save) runs;
			// MonoGame unloads the content right after Exiting, so that work finishes first.
			talrodor.Exiting += delegate
			{
				PerformPause();
				PausedWork.WaitUntilDone(TimeSpan.FromSeconds(5));
				PerformStop();
			};
		}
	}

	/// <summary>
	/// The UI thread's turn in each frame: the messages posted to it (Android.OS.MainLooper) run.
	/// </summary>
	class UiThread : GameComponent
	{
		public UiThread(Game game) : base(game)
		{
		}

		public override void Update(GameTime gameTime)
		{
			Android.OS.MainLooper.RunPending();
		}
	}

	/// <summary>
	/// MonoGame's desktop platform hands no mouse input to the touch panel, whatever
	/// EnableMouseTouchPoint says, so the left button is fed to it here as the one finger.
	/// </summary>
	class MouseTouch : GameComponent
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		bool down;

		public MouseTouch(Game game) : base(game)
		{
		}

		public override void Update(GameTime gameTime)
		{
			MouseState mouse = Mouse.GetState();
			bool pressed = mouse.LeftButton == ButtonState.Pressed;
			if (pressed || down)
			{
				object panel = typeof(GameWindow).GetField("TouchPanelState", Flags).GetValue(Game.Window);
				panel.GetType().GetMethod("AddEvent", Flags, null, new[] { typeof(int), typeof(TouchLocationState), typeof(Vector2), typeof(bool) }, null)
					.Invoke(panel, new object[] { 1, !pressed ? TouchLocationState.Released : down ? TouchLocationState.Moved : TouchLocationState.Pressed, new Vector2(mouse.X, mouse.Y), true });
			}
			down = pressed;
		}
	}

	public static class Program
	{
		public static void Main(string[] args)
		{
			var activity = new HostActivity();
			activity.PerformCreate(null);
			activity.PerformStart();
			activity.PerformResume();
			// The touch panel belongs to the game's window, so it is set once the game exists.
			TouchPanel.EnableMouseTouchPoint = true;
			BackButton.Attach(activity.Game);
			activity.Game.Components.Add(new MouseTouch(activity.Game));
			activity.Game.Run();
			activity.PerformDestroy();
		}
	}
}
