/*
 * Declares a death-screen callback that passes only its sender, and a two-value mode, Alive or
 * Dead.
 */
namespace DoP.GUI
{
    using System.Timers;

	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Graphics;
	using Microsoft.Xna.Framework.Input.Touch;
	using Microsoft.Xna.Framework.Input;	
	
	using Artificial.Mirage;
	
	using DoP.Helpers;
	using DoP.States;
	using DoP.Players;
	using DoP.Sound;
	
	public delegate void DeathGUIDelegate(object sender);
	
	public enum DeathMode
	{
		Alive,
		Dead,
	}
}
