/*
 * Named text styles: default, gold, numbers, points, lines and descriptions.
 */
namespace DoP.States 
{
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Graphics;
	
	public enum TextStyle
	{
		Default,
		Gold,	
		Number,
		Points,
		Lines,
		Description,
		DescriptionEcho,
	}
}
