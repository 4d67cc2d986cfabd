/*
 * Runs a timed mode in which the playfield starts as a solid floor with one loose block in each
 * row above it, and the game is won once no floating rows remain. The constructor picks the grid
 * size and a time HUD, and hooks up the grid event handlers. SetUpInitialGameState builds the
 * layout before it calls the base setup. AfterTetrominoMined sets the win flag, and Update acts on
 * that flag only once play has settled. WinGame stores and reports the time, keeps the best time
 * and grants a time achievement, then runs the base win logic.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using Artificial.Mirage;
using Artificial.Everywhere;
using Artificial;
using DoP.Sound;
using DoP.Data;
using DoP.GameplayElements;
using DoP.Render;
using DoP.Other;
using DoP.GUI;
using DoP.Helpers;
using DoP.Analytics;
using DoP.ProgressTracking;

namespace DoP.States
{
    public class NightmareGameplay : Gameplay
    {
        private bool gameWon;

        public NightmareGameplay(Game theGame) : this(theGame, null)
        {
        }

        public NightmareGameplay(Game theGame, SaveData theSaveData) : base(theGame, theSaveData)
        {
            DOATracker.SharedTracker.EnterState("NightmareGameplay");

            if (bigPlayfield)
            {
                playfield = new DoP.GameplayElements.Playfield(Game, 17, 10);
            }
            else
            {
                playfield = new DoP.GameplayElements.Playfield(Game, 15, 8);
            }

            hud = new DoP.GUI.HUD.HUDTime(this, "hud_shattered");
                                     
            playfield.Grid.RowFloated += RowFloatedOnGridEventArgs;
            playfield.CollisionEvent += PlayfieldCollisionFromEventArgs;

            // This mode is judged on time, so it uses a very large lines-per-level value and hides
            // points; DisplayLevel below always reports 9.
            linesPerLevel = 9999;
            displayPoints = false;
        }

		protected override void SetupTheme()
		{
			renderer.Theme.AmbientColor = Color.Sienna;
            renderer.Theme.FailColor = Color.Black;
            renderer.Theme.PaletteNames.Add("nightmare");
            renderer.Theme.PaletteNames.Add("pallete3");
            renderer.Theme.LowPaletteColors = new List<Color>() {new Color(130, 0, 0), new Color(180, 66, 0) };
            renderer.Theme.SkyTextureName = "game_bcg_blue_nightmare";
            renderer.Theme.HeatHaze = true;
            renderer.Theme.SkyGridTextureName = "bcg_liner_nightmare";
            renderer.Theme.SkyGridOpacity = 0.35f;
		}

        public override float Gravity
        {
            get
            {
                return 0.2f;
            }
        }

        public override int DisplayLevel
        {
            get
            {
                return 9;
            }
        }

        public override void SetUpInitialGameState()
        {
            for (int rowIndex = 1; rowIndex <= playfield.Height; rowIndex++)
            {
                // Rows numbered below 10 are emptied and rows from 10 on are filled, so the depth
                // of the solid floor depends on the playfield height; each emptied row then gets
                // exactly one block.
                int floorThreshold = 10;

                for (int columnIndex = 1; columnIndex <= playfield.Width; columnIndex++)
                {
                    if (rowIndex < floorThreshold)
                    {
                        playfield.Grid.Clear(new Point(columnIndex, rowIndex));
                    }
                    else
                    {
                        playfield.Grid.Fill(new Point(columnIndex, rowIndex));
                    }
                }

                if (rowIndex < floorThreshold)
                {
                    // floorExtent grows by one every three rows: row 2 gives 1 and row 7 gives 3.
                    // Odd rows count the random offset from the left (offset + 1) and even rows
                    // count it from the right (Width - offset), so the loose blocks alternate
                    // sides.
                    int floorExtent = rowIndex / 3 + 1;

                    int column;

                    // The retry condition tests floorExtent first, so rows 1 and 2 (extent 1)
                    // never read Cells[rowIndex - 2], which would be a negative index. From row 3
                    // on, a new column is drawn while that cell of the earlier row is already
                    // full.
                    do
                    {
                        column = Artificial.Everywhere.Random.IntLessThan(floorExtent);
                        if (rowIndex % 2 > 0)
                        {
                            column += 1;
                        }
                        else
                        {
                            column = playfield.Width - column;
                        }
                    }
                    // Make sure that not all the floating blocks are aligned
                    while (floorExtent > 1 && playfield.Grid.Cells[rowIndex - 2][column].Full);

                    playfield.Grid.Fill(new Point(column, rowIndex));
                }
            }

            VerticalOffset = bigPlayfield ? 6 : 4;

            base.SetUpInitialGameState();

            Music.PlayForModeGameState(MusicMode.Race, this);

            // The win flag is cleared on every fresh start; SetUpSavedGameState leaves it alone.
            gameWon = false;
        }

        public override void SetUpSavedGameState()
        {
            Music.PlayForModeGameState(MusicMode.Race, this);
            base.SetUpSavedGameState();
        }

        public override void AfterTetrominoMined(int linesRemoved)
        {
            // An empty Orphans collection after a mine is the win condition. Once set, the flag
            // stays true until a new game is set up.
            int floatingRowCount = playfield.Orphans.Count;

            if (floatingRowCount ==  0)
            {
                gameWon = true;
            }
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (!paused)
            {
                // The win waits until no pieces are falling and clearing is back to Normal, so it
                // never fires in the middle of a clear. While the game is paused, nothing is
                // checked.
                if (gameWon && fallingPieces.Count == 0 && clearingState == GameplayClearingState.Normal)
                {
                    WinGame();
                }
            }
        }

        public override void WinGame()
        {
            String leaderboardID = "YOUR_LEADERBOARD_ID_NIGHTMARE_TIME";

            // The time is truncated to hundredths, so 45.678 s becomes 4567, and the reported
            // value is ten times that, 45670.
            int timeInHundredths = (int)(time * 100.0);
            DOPProgressTracker.SharedTracker.SaveUserScoreForKeyReport(timeInHundredths * 10, leaderboardID, true);

            int oldBestTime = DOPProgressTracker.SharedTracker.GeneralScoreForKey("NIGHTMARE_GAMEPLAY_BEST_TIME");
            // A stored best of 0 means no best yet. Otherwise only a strictly shorter time
            // replaces it, and a new best sets bestScore, sends the notification and shows the HUD
            // popup.
            if (oldBestTime == 0 || (oldBestTime != 0 && timeInHundredths < oldBestTime))
            {
                bestScore = true;
                DOPProgressTracker.SharedTracker.SaveGeneralScoreForKey(timeInHundredths, "NIGHTMARE_GAMEPLAY_BEST_TIME");
                NotifyBestScore();
                hud.AddBestScorePopup();
            }
            // 6000 hundredths is 60 seconds, so finishing within a minute unlocks the achievement.
            if (timeInHundredths <= 6000)
            {
                TalroDor.UnlockAchievement("YOUR_ACHIEVEMENT_ID_NIGHTMARE_60S");
            }
            base.WinGame();
        }
    }
}
