/*
 * Sets up a scored mode that opens on a fully filled grid with a few gaps cut into rows 1 and 2,
 * and that starts at level 9 with a classic HUD and a gold tetromino. The constructor sizes the
 * playfield and hooks up the grid events. SetUpInitialGameState builds the layout and then runs
 * the base setup. FinishGame records the best score, score, lines and gold mined, updates
 * achievements, and then hands over to the base finish.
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
    public class ProGameplay : Gameplay
    {
        public ProGameplay(Game theGame) : this(theGame, null)
        {
        }

        public ProGameplay(Game theGame, SaveData theSaveData) : base(theGame, theSaveData)
        {
            DOATracker.SharedTracker.EnterState("ProGameplay");

            if (bigPlayfield)
            {
                playfield = new DoP.GameplayElements.Playfield(Game, 17, 10);
            }
            else
            {
                playfield = new DoP.GameplayElements.Playfield(Game, 15, 8);
            }
            
            playfield.Grid.RowFloated += RowFloatedOnGridEventArgs;
            playfield.CollisionEvent += PlayfieldCollisionFromEventArgs;

            // Unlike the nightmare mode, this mode creates a gold tetromino, and
            // statistics.TotalGoldMined is reported when the game finishes.
            goldTetromino = new DoP.GameplayElements.Tetromino();

            hud = new DoP.GUI.HUD.HUDClassic(this, "hud_aurora");            
        }

        protected override void SetupTheme()
        {
            renderer.Theme.AmbientColor = Color.MidnightBlue;
            renderer.Theme.PaletteNames.Add("aurora");
            renderer.Theme.LowPaletteColors = new List<Color>() { new Color(75, 91, 244) };
            renderer.Theme.SkyTextureName = "game_bcg_blue_aurora";
            renderer.Theme.SkyGridTextureName = "bcg_liner_aurora";
            renderer.Theme.SkyGridOpacity = 0.15f;
            renderer.Theme.Meteors = true;
        }

        public override void SetUpInitialGameState()
        {
            // Every cell is filled first and then the gaps are cleared: columns 1-2 of row 2 and
            // columns 1-5 of row 1, plus columns 9-10 of row 1 on the big playfield.
            for (int rowIndex = 1; rowIndex <= playfield.Height; rowIndex++)
            {
                for (int columnIndex = 1; columnIndex <= playfield.Width; columnIndex++)
                {
                    playfield.Grid.Fill(new Point(columnIndex, rowIndex));
                }
            }

            for (int columnIndex = 1; columnIndex <= 2; columnIndex++)
            {
                playfield.Grid.Clear(new Point(columnIndex, 2));
            }
            for (int columnIndex = 1; columnIndex <= 5; columnIndex++)
            {
                playfield.Grid.Clear(new Point(columnIndex, 1));
            }
            if (bigPlayfield)
            {
                for (int columnIndex = 9; columnIndex <= 10; columnIndex++)
                {
                    playfield.Grid.Clear(new Point(columnIndex, 1));
                }
            }

            VerticalOffset = bigPlayfield ? 7 : 5;
            
            base.SetUpInitialGameState();

            Music.PlayForModeGameState(MusicMode.Pro, this);
            // level is assigned after the base setup, so play starts from 9 and the base call
            // cannot replace that value.
            level = 9;
        }

        public override void SetUpSavedGameState()
        {
            Music.PlayForModeGameState(MusicMode.Pro, this);
            base.SetUpSavedGameState();
        }

        public override void FinishGame()
        {
            DOPProgressTracker progressTracker = DOPProgressTracker.SharedTracker;

            String bestScoreKey = "YOUR_LEADERBOARD_ID_PRO_SCORE";
            String mostLinesKey = "YOUR_LEADERBOARD_ID_PRO_LINES";

            // The personal best is stored under the key with _BEST_SCORE appended, which keeps it
            // apart from the key the score is reported under after every game.
            String bestScoreKeyString = String.Format("{0}_BEST_SCORE", bestScoreKey);
            // Only a strictly higher score counts as a new best; a tie leaves the stored value,
            // the flag and the popup unchanged.
            if (progressTracker.UserScoreForKey(bestScoreKeyString) < score) {
                bestScore = true;
                progressTracker.SaveUserScoreForKeyReport(score, bestScoreKeyString, false);
                NotifyBestScore();
                hud.AddBestScorePopup();
            }
            // The score and the line count are saved on every finish, whether or not a new best
            // was set.
            progressTracker.SaveUserScoreForKeyReport(score, bestScoreKey, true);

            progressTracker.SaveUserScoreForKeyReport(lines, mostLinesKey, true);

            progressTracker.SaveUserScoreForKeyReport(statistics.TotalGoldMined, "GOLD_TETROMINOS_MINED_LASTGAMEPLAY", false);

            // Achievements are updated after all the values are saved and before the base finish
            // runs.
            UpdateAchievements();
            base.FinishGame();
        }

    }
}
