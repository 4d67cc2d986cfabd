/*
 * Tutorial callbacks that pass the TutorialGameplay sender along with either a boolean status for
 * input or a title string.
 */
namespace DoP.States
{
	using System.Timers;

	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Graphics;

	using DoP.GameplayElements;
	using DoP.Players;
	using DoP.GUI.HUD;
	
	public delegate void TutorialGameplayInputDelegate(TutorialGameplay sender, bool status);
	public delegate void TutorialGameplayTitleDelegate(TutorialGameplay sender, string title);
}
