/*
 * Two callbacks with the same shape, each passing only the Gameplay that raises it; the second is
 * named for gold tetromino events.
 */
namespace DoP.States
{
	using System.Timers;

	using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
	using Microsoft.Xna.Framework.Input;
	using Microsoft.Xna.Framework.Input.Touch;

	using Artificial;
	using Artificial.Mirage;
	
	using LannoTo.Services;	
	
	using DoP.Helpers;
	using DoP.Players;
	using DoP.Sound;
	using DoP.GameplayElements;
	using DoP.GUI;
	using DoP.GUI.HUD;
	using DoP.Render;

	public delegate void GameplayDelegate(Gameplay sender);
	public delegate void GoldTetrominoDelegate(Gameplay sender);
}
