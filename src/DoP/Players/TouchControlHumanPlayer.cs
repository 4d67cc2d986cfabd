/*
 * Feeds real touch-panel input into the shared selection logic of TouchControlPlayer.
 */
using Microsoft.Xna.Framework;
using Artificial.Control;
using Microsoft.Xna.Framework.Input.Touch;
using DoP.States;

namespace DoP.Players
{
	/// <summary>
	/// A TouchControlPlayer that reads from the TouchPanel.
	/// </summary>
	public class TouchControlHumanPlayer : TouchControlPlayer
	{
		
		public override TouchLocation? GetTouch ()
		{
			var touches = TouchPanelHelper.GetTouchesTargetedToView(gameplay.InputView);
			// Zero or several simultaneous touches yield null, which the base class treats as no
			// touch.
			if (touches == null || touches.Count != 1) {
				return null;
			}
			
			return touches[0];
		}
		
		public TouchControlHumanPlayer(Game game) : base (game)
		{
		}

	}
}
