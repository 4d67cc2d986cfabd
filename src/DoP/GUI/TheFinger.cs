using Microsoft.Xna.Framework;

using Artificial;
using Artificial.Mirage;
using DoP.Other;
using DoP.Players;
using DoP.States;
using DoP.Tutorials;

namespace DoP.GUI
{
	/// <summary>
	/// A pointing finger that shows the moves of a playback Player: it glides to each planned move
	/// so that it arrives when the move starts, and follows the player's touches. X and Y are the
	/// fingertip.
	/// </summary>
	public class TheFinger : AMView
	{
		public static string FingerSpriteName = "finger.png";

		protected Player player;

		public TheFinger(Game theGame) : base(theGame)
		{
			TalroDor talroDor = (TalroDor)theGame;
			AMImage finger = new SpriteLoader(theGame, talroDor.GameContent, "TutorialSprites").ImageFromSpriteWidthOriginPercentage(FingerSpriteName, 4f, Vector2.Zero);
			finger.AllowInput = false;
			Subviews.Add(finger);
			Width = finger.Width;
			Height = finger.Height;
			SetOriginByPercentageOfWidthHeight(0.3f, 0f);
			AllowInput = false;
		}

		/// <summary>
		/// Its camera places the player's playfield positions on the screen.
		/// </summary>
		public Gameplay Gameplay { get; set; }

		/// <summary>
		/// The player whose moves are shown; null stops following.
		/// </summary>
		public Player Player
		{
			get { return player; }
			set
			{
				if (player != null)
				{
					player.touchRegistered -= TouchRegistered;
					player.nextMoveDetermined -= NextMoveDetermined;
				}
				player = value;
				if (player != null)
				{
					player.touchRegistered += TouchRegistered;
					player.nextMoveDetermined += NextMoveDetermined;
				}
			}
		}

		/// <summary>
		/// A playfield position in the coordinates of the view holding the finger.
		/// </summary>
		protected Vector2 PositionOnParent(Vector2 playfieldPosition)
		{
			Vector3 pixel = Gameplay.Renderer.Camera.ProjectFromWorld(new Vector3(playfieldPosition, 0), Gameplay.PlayfieldWorld);
			return Vector2.Transform(new Vector2(pixel.X, pixel.Y), Matrix.Invert(parent.GlobalTransform));
		}

		protected void TouchRegistered(Player sender, Vector2 touch)
		{
			Vector2 position = PositionOnParent(touch);
			X = position.X;
			Y = position.Y;
		}

		protected void NextMoveDetermined(Player sender, PlannedMoveEventArgs eventArgs)
		{
			Vector2 position = PositionOnParent(eventArgs.Position);
			float duration = MathHelper.Max(eventArgs.TimeToMove, 0.1f);
			XAnimation.AnimateToDurationTransitionCompletion(position.X, duration, TransitionCurve.EaseInOutSine);
			YAnimation.AnimateToDurationTransitionCompletion(position.Y, duration, TransitionCurve.EaseInOutSine);
		}
	}
}
