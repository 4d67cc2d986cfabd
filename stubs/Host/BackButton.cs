// Stand-in for the device's Back button. MonoGame's Android build reports a Back key press as
// GamePad Back for one frame; here the Escape key does the same through a virtual game controller
// that SDL (under MonoGame DesktopGL) lists as the first game pad, so the game's own
// GamePad.GetState(PlayerIndex.One).Buttons.Back read sees it.
namespace Host
{
	using System;
	using System.Runtime.InteropServices;
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Input;

	public class BackButton : GameComponent
	{
		const string Sdl = "libSDL2-2.0.so.0";
		[DllImport(Sdl)] static extern int SDL_JoystickAttachVirtual(int type, int naxes, int nbuttons, int nhats);
		[DllImport(Sdl)] static extern int SDL_JoystickDetachVirtual(int deviceIndex);
		[DllImport(Sdl)] static extern IntPtr SDL_JoystickOpen(int deviceIndex);
		[DllImport(Sdl)] static extern void SDL_JoystickClose(IntPtr joystick);
		[DllImport(Sdl)] static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);
		[DllImport(Sdl)] static extern void SDL_JoystickUpdate();
		[DllImport(Sdl)] static extern IntPtr SDL_GameControllerOpen(int deviceIndex);
		[DllImport(Sdl)] static extern Bind SDL_GameControllerGetBindForButton(IntPtr controller, int button);

		struct Bind
		{
			public int Type, Button, HatMask;
		}

		static IntPtr joystick;
		static int index;
		static int back;
		static bool pressRequested;
		bool wasDown;

		BackButton(Game game) : base(game)
		{
		}

		/// <summary>
		/// Plugs the virtual controller in and adds the component that presses it; call after the
		/// game is constructed (SDL is up). A game disposed before (a test's) closed the pads, so
		/// the controller is plugged in anew for the next one to find as it starts.
		/// </summary>
		public static void Attach(Game game)
		{
			if (joystick != IntPtr.Zero)
			{
				SDL_JoystickClose(joystick);
				SDL_JoystickDetachVirtual(index);
				joystick = IntPtr.Zero;
			}
			if (joystick == IntPtr.Zero)
			{
				index = SDL_JoystickAttachVirtual(1, 0, 15, 0);
				if (index < 0)
					return;
				back = SDL_GameControllerGetBindForButton(SDL_GameControllerOpen(index), 4).Button;
				joystick = SDL_JoystickOpen(index);
			}
			game.Components.Add(new BackButton(game));
		}

		/// <summary>
		/// Test hook: Back reads pressed in the next frame, as after an Escape press.
		/// </summary>
		public static void Press()
		{
			pressRequested = true;
		}

		/// <summary>
		/// Back is pressed for the frame after Escape goes down (the game reads the pad before
		/// its components update).
		/// </summary>
		public override void Update(GameTime gameTime)
		{
			bool down = Keyboard.GetState().IsKeyDown(Keys.Escape);
			SDL_JoystickSetVirtualButton(joystick, back, (byte)((down && !wasDown) || pressRequested ? 1 : 0));
			SDL_JoystickUpdate();
			wasDown = down;
			pressRequested = false;
		}
	}
}
