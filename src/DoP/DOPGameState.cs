/*
 * The menu screens, the loader and the gameplay modes, plus None, that the game's state can name.
 */
namespace DoP
{
	public enum DOPGameState
	{
		None,
		Loader,
		MainMenu,
		ModeSelection,
		PuzzleGameMenu,
		CreditsMenu,
		MoreGames,
	
		TutorialGameplay,
		ClassicGameplay,
		PuzzleGameplay,
		ProGameplay,
		ShatteredGameplay,
		NightmareGameplay,
	
		SettingsMenu,
	}
}
