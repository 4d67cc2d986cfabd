/*
 * Callback that hands subscribers the HUDTutorial that raises it.
 */
namespace DoP.GUI.HUD
{
	public delegate void HUDTutorialDelegate(HUDTutorial sender);
}
