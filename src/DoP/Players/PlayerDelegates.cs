/*
 * Player callbacks: one reports a touch as a Vector2, the other the next planned move's event
 * arguments.
 */
namespace DoP.Players
{
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Input;
	using Microsoft.Xna.Framework.Input.Touch;

	using DoP.GameplayElements;
	
 	public delegate void TouchRegisteredDelegate(Player sender, Vector2 touch);
	public delegate void NextMoveDeterminedDelegate(Player sender, DoP.Tutorials.PlannedMoveEventArgs eventArgs);
}
