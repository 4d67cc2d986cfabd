/*
 * Runs the classic game mode on top of Gameplay. The constructor picks a playfield size from
 * bigPlayfield, hooks up the grid and collision events and chooses a HUD. SetupTheme and the
 * set-up overrides supply the look, starting grid and music for this mode. The Christmas check
 * from DateHelper is made separately in the constructor, in SetupTheme and in both music calls, so
 * each picks its seasonal variant on its own. FinishGame records the best score and leaderboard
 * values before handing over to the base class. UpdateStatisticFromCurrentGameplay adds row
 * records, mode unlocks and an achievement after the base statistics update.
 */
using Artificial.Mirage;
using Artificial;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using DoP.ProgressTracking;
using DoP.Data;
using DoP.Analytics;
using DoP.Sound;
using DoP.Other;
using DoP.GUI.HUD;
using DoP.GameplayElements;
using DoP.Helpers;
using DoP.Render;

namespace DoP.States
{
	public class ClassicGameplay : Gameplay
	{
		/// <summary>
		/// Passing null save data starts a fresh game.
		/// </summary>
		public ClassicGameplay (Game theGame) : this (theGame, null)
		{
		}

		public ClassicGameplay (Game theGame, SaveData theSaveData) : base (theGame, theSaveData)
		{
			DOATracker.SharedTracker.EnterState ("ClassicGameplay");

			// bigPlayfield comes from the base class and must already be set when the base
			// constructor returns; the big grid passes 17 and 10, the normal one 15 and 8.
			if (bigPlayfield) {
				playfield = new Playfield (Game, 17, 10);
			} else {
				playfield = new Playfield (Game, 15, 8);
			}
			playfield.Grid.RowFloated += new Grid.RowFloatedDelegate (RowFloatedOnGridEventArgs);
			playfield.CollisionEvent +=  new Playfield.PlayfieldCollisionDelegate(PlayfieldCollisionFromEventArgs);
			goldTetromino = new Tetromino ();

			if (DateHelper.IsChristmas()) {
				hud = new HUDClassic(this, "hud_aurora");
			} else {
				hud = new HUDClassic(this, "hud_block");
			}
		}
	
		protected override void SetupTheme (){
			// The seasonal theme uses a single red low-palette colour and the aurora sky textures;
			// the other branch adds six palettes, a longer low-palette list and cloud layers.
			if (DateHelper.IsChristmas()) {
				renderer.Theme.ChristmasEdge = true;
				renderer.Theme.PaletteNames.Add("christmas");
				renderer.Theme.LowPaletteColors = new System.Collections.Generic.List<Microsoft.Xna.Framework.Color>{Color.Red};
				renderer.Theme.AmbientColor = new Color (73, 85, 93);
				renderer.Theme.SkyTextureName ="game_bcg_blue_aurora";
				
				renderer.Theme.SkyGridTextureName = "bcg_liner_aurora";
				renderer.Theme.SkyGridOpacity = 0.15f;
				renderer.Theme.Meteors = true;
				renderer.Theme.FailColor = new Color(255, 100, 100);
			} else {

				renderer.Theme.PaletteNames.AddRange(new System.Collections.Generic.List<string>{"pallete0", "pallete1", "pallete2", "pallete4", "pallete5", "pallete6"});
				renderer.Theme.AmbientColor = new Color(147, 171, 187);
				renderer.Theme.LowPaletteColors = new System.Collections.Generic.List<Microsoft.Xna.Framework.Color>{new Color(41, 94, 138), // moda blu
						new Color(62, 122, 197), 
						new Color(120, 175, 224), // svijetlo plava
						new Color(0, 157, 169), // tamno zelena
						new Color(37, 167, 179), 
						new Color(0, 185, 206), // svijetlo zelena
						new Color(138, 181, 16), // tamno zuta
						new Color(177, 217, 41), 
						new Color(186, 215, 78), 
						new Color(237, 225, 50), // zuta
						new Color(250, 217, 67),
						new Color(254, 181, 24), 
						new Color(245, 167, 35),
						new Color(238, 110, 0), // narancasta
						new Color(159, 130, 180), 
						new Color(200, 47, 136),
						new Color(194, 52, 164), 
						new Color(68, 65, 136),
						new Color(22, 44, 155), // tamno ljubicasta
						new Color(120, 185, 241),
						new Color(120, 175, 224)};
				renderer.Theme.SkyTextureName ="dark_game_bcg";
				renderer.Theme.CloudLayer1TextureName = "game_cloud1";
				renderer.Theme.CloudLayer2TextureName = "game_cloud2";
				renderer.Theme.SkyGridTextureName = "bcg_liner";
				renderer.Theme.Cubicles = true;
			}
		}

		public override void Initialize()
		{   
			base.Initialize();
			talroDor.SaveGameData();
		}

		public override void SetUpInitialGameState()
		{   
			// Every cell is filled first, with 1-based coordinates running up to Width and Height,
			// and gaps are then cleared in the two lowest-numbered rows.
			for (int vertical = 1; vertical <= playfield.Height; vertical++) {
				for (int horizontal = 1; horizontal <= playfield.Width; horizontal++) {
					playfield.Grid.Fill(new Point(horizontal, vertical));
				}
			}

			// Clears columns 1 and 2 of row 2; the next loop clears columns 1 to 5 of row 1, so
			// row 1 ends up with five empty cells and row 2 with two.
			for (int columnIndex = 1; columnIndex <= 2; columnIndex++) {
				playfield.Grid.Clear(new Point(columnIndex, 2));
			}

			for (int columnIndex = 1; columnIndex <= 5; columnIndex++) {
				playfield.Grid.Clear(new Point(columnIndex, 1));
			}

			// The big playfield gets two more empty cells, columns 9 and 10 of row 1, giving seven
			// empty cells in that row.
			if (bigPlayfield) {
				for (int columnIndex = 9; columnIndex <= 10; columnIndex++) {
					playfield.Grid.Clear(new Point(columnIndex, 1));
				}
			}

			// Assigned before the base set-up is called, so the base method runs with the grid and
			// offset already in place.
			VerticalOffset = bigPlayfield ? 7 : 5;

			base.SetUpInitialGameState();
			DoP.Sound.Music.PlayForModeGameState(DateHelper.IsChristmas() ? MusicMode.Christmas : MusicMode.Classic, this);
		}

		public override void SetUpSavedGameState()
		{ 
			// Here the music starts before the base restores the saved state, the reverse of
			// SetUpInitialGameState, where it starts after the base call.
			DoP.Sound.Music.PlayForModeGameState(DateHelper.IsChristmas() ? MusicMode.Christmas : MusicMode.Classic, this);
			base.SetUpSavedGameState();
		}

		public override void FinishGame()
		{   
			DOPProgressTracker tracker = DOPProgressTracker.SharedTracker;

			string leadId = "CLASSIC_LEADERBOARD_ID";
			string modeLeadId = "CLASSIC_ROWS_LEADERBOARD_ID";

			// The best-score key is built from the leaderboard id, giving
			// CLASSIC_LEADERBOARD_ID_BEST_SCORE.
			string bestScoreKeyForMode = string.Format("{0}_BEST_SCORE", leadId); 

			int theBestScore = tracker.UserScoreForKey(bestScoreKeyForMode);
			// The comparison is strict, so a score equal to the stored best triggers no save,
			// notification or popup; with a stored 1200 and a score of 1250, 1250 is recorded.
			if (theBestScore < score) {  
				bestScore = true; 
				tracker.SaveUserScoreForKeyReport(score, bestScoreKeyForMode, false); 
				NotifyBestScore(); 

				hud.AddBestScorePopup();
			}

			ShowUpgradePopup();

			// Score and lines go to their leaderboard keys with the last argument true, whereas
			// the best score and the gold count pass false.
			tracker.SaveUserScoreForKeyReport(score, leadId, true);
			tracker.SaveUserScoreForKeyReport(lines, modeLeadId, true); 
			tracker.SaveUserScoreForKeyReport(statistics.TotalGoldMined, "GOLD_TETROMINOS_MINED_LASTGAMEPLAY", false);  
			UpdateAchievements ();

			// The base FinishGame runs last, after all of this mode's reporting is done.
			base.FinishGame();
		}
		
		public override void UpdateStatisticFromCurrentGameplay ()
		{
			// Base statistics are updated first; the records below run only when recordScores is
			// set.
			base.UpdateStatisticFromCurrentGameplay ();

			if (recordScores) { 
				int tempBestRows = DOPProgressTracker.SharedTracker.UserScoreForKey("CLASSIC_GAMEPLAY_BEST_ROW_SCORE");
				// Only a row count above the stored best overwrites it: with a stored 60 and 72
				// lines, 72 is saved.
				if (lines > tempBestRows) {
					DOPProgressTracker.SharedTracker.SaveUserScoreForKeyReport(lines, "CLASSIC_GAMEPLAY_BEST_ROW_SCORE", false);
				} 
				// A reward popup is added only when UnlockMode returns true for Pro; Puzzle
				// follows the same pattern below.
				if (DoP.Helpers.ModeProgressHelper.UnlockMode (DOPGameState.ProGameplay)) {
					hud.AddRewardPopupWithModeTextImageName("Pro", "menu-mode-pro.png");
				}
				// Reaching 80 or more rows unlocks the achievement, and the check repeats on every
				// call that records scores.
				if (lines >= 80) {
					TalroDor.UnlockAchievement ("CLASSIC_80_ROWS_ACHIEVEMENT_ID");
				}

				if (DoP.Helpers.ModeProgressHelper.UnlockMode (DOPGameState.PuzzleGameplay)) {
					hud.AddRewardPopupWithModeTextImageName("Puzzle", "menu-mode-puzzle.png");
				}
			}
		}
	}
}
