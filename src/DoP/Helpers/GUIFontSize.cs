/*
 * Text roles on the credits, mode-selection, more-games and tutorial screens, each a distinct
 * font-size key.
 */
namespace DoP.Helpers
{
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Graphics;

	using Artificial;
	using Artificial.Mirage;

	using DoP.Helpers;
			
	public enum GUIFontSize
	{
		CreditsModeElement,
		CreditsModeTitle,
		CreditsModeFooter,
		ModeSelectionDescription,
		MoreGamesButtonTitle,
		GameplayTutorialInstructions,
	}
}
