/*
 * Runs an endless mode on a nearly full playfield. It starts with every row above the first
 * filled, then carves a few random gaps and adds a few stray blocks. After each mining that
 * removes lines, cells in those rows may be randomly knocked out, more often at higher levels. At
 * game end, the score, cleared rows and gold count are reported to the progress tracker, and a new
 * personal best triggers a notification and popup.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using DoP.GameplayElements;
using DoP.Data;
using DoP.Analytics;
using DoP.Sound;
using DoP.GUI.HUD;
using DoP.ProgressTracking;
using Artificial.Everywhere;

using String = System.String;
using Random = Artificial.Everywhere.Random;

namespace DoP.States
{
	public class ShatteredGameplay : Gameplay
    {
        public ShatteredGameplay(Game theGame) : this(theGame, null) { }

        public ShatteredGameplay(Game theGame, SaveData theSaveData) : base(theGame, theSaveData)
        {
            DOATracker.SharedTracker.EnterState("ShatteredGameplay");

            // The playfield size depends on bigPlayfield: 17 wide by 10 high, or 15 wide by 8
            // high.
            if (bigPlayfield)
            {
                this.playfield = new Playfield(this.Game, 17, 10);
            }
            else
            {
                this.playfield = new Playfield(this.Game, 15, 8);
            }
            this.playfield.Grid.RowFloated += RowFloatedOnGridEventArgs;
            this.playfield.CollisionEvent += PlayfieldCollisionFromEventArgs;

            goldTetromino = new Tetromino();

            hud = new HUDClassic(this, "hud_shattered");
        }

        protected override void SetupTheme()
        {
            renderer.Theme.AmbientColor = Color.DarkViolet;
            renderer.Theme.FailColor = Color.DarkRed;
            renderer.Theme.PaletteNames.Add("shattered");
            renderer.Theme.LowPaletteColors = new List<Color>() { new Color(255, 179, 62) };
            renderer.Theme.SkyTextureName = "game_bcg_blue_shattered";
            renderer.Theme.CloudLayer2TextureName = "game_bcg_blue_shattered_cloud";
            renderer.Theme.SkyGridTextureName = "bcg_liner";
            renderer.Theme.SkyGridOpacity = 0.1f;
            renderer.Theme.Glitching = true;
        }

        public override void SetUpInitialGameState()
        {
            for (int y = 1; y <= playfield.Height; ++y)
            {
                for (int x = 1; x <= playfield.Width; ++x)
                {
                    // Rows and columns are 1-based here; row 1 starts empty and every other row
                    // starts filled.
                    if (y > 1)
                    {
                        this.playfield.Grid.Fill(new Point(x, y));
                    }
                    else
                    {
                        this.playfield.Grid.Clear(new Point(x, y));
                    }
                }
            }

            int counter = 0;
            // Picks two different columns, since a column already cleared fails the row-3 check,
            // and opens rows 3 and 2 in each.
            while (counter < 2)
            {
                // The random value is shifted by one to match the grid's 1-based columns.
                int randX = Random.IntGreaterThanOrEqualLessThan(0, playfield.Width) + 1;
                if (this.playfield.Grid.Cells[3][randX].Full)
                {
                    this.playfield.Grid.Clear(new Point(randX, 3));
                    this.playfield.Grid.Clear(new Point(randX, 2));
                    counter++;
                }
            }

            counter = 0;
            // Opens row 2 in two more columns that are still full there, so they differ from the
            // first two.
            while (counter < 2)
            {
                int randX = Random.IntGreaterThanOrEqualLessThan(0, playfield.Width) + 1;
                if (this.playfield.Grid.Cells[2][randX].Full)
                {
                    this.playfield.Grid.Clear(new Point(randX, 2));
                    counter++;
                }
            }

            int counter2 = 0;
            while (counter2 < 2)
            {
                int randX = Random.IntGreaterThanOrEqualLessThan(0, playfield.Width) + 1;
                // Drops a block into row 1 in two distinct columns whose rows 1 and 2 are both
                // empty; filling row 1 excludes a column from being picked again.
                if (!this.playfield.Grid.Cells[2][randX].Full && !this.playfield.Grid.Cells[1][randX].Full)
                {
                    this.playfield.Grid.Fill(new Point(randX, 1));
                    counter2++;
                }
            }

            // The starting view offset depends on the playfield size.
            VerticalOffset = bigPlayfield ? 8 : 6;

            base.SetUpInitialGameState();
            Music.PlayForModeGameState(Sound.MusicMode.Classic, this);
        }

        public override void SetUpSavedGameState()
        {
             Music.PlayForModeGameState(Sound.MusicMode.Classic, this);
             base.SetUpSavedGameState();
        }

        public override void AfterTetrominoMined(int linesRemoved)
        {
            // The chance grows with level: level 1 gives 0.002*10 = 0.02 per cell, and level 11
            // gives 0.04.
            float xRowChance = 0.002f * (level + 9);
            for (int i = 0; i < linesRemoved; ++i)
            {
                for (int x = 1; x <= playfield.Width; ++x)
                {
                    // For each line removed, the cell in row Height - i is cleared at random; gold
                    // cells are always spared.
                    if (Random.Float() < xRowChance && !playfield.Grid.Cells[playfield.Height - i][x].Gold)
                    {
                        playfield.Grid.Clear(new Point(x, playfield.Height - i));
                    }
                }
            }
        }

        public override void FinishGame()
        {
            DOPProgressTracker tracker = DOPProgressTracker.SharedTracker;

            string bestScoreKey = "PLAY_GAMES_SHATTERED_BEST_SCORE_ID";
            string rowsClearedKey = "PLAY_GAMES_SHATTERED_ROWS_CLEARED_ID";

            string bestScoreKeyName = String.Format("%@_BEST_SCORE", bestScoreKey);

            // A score above the stored best is saved, and it sets bestScore and shows the
            // best-score popup.
            if (tracker.UserScoreForKey(bestScoreKeyName) < this.score)
            {
                bestScore = true;
                tracker.SaveUserScoreForKeyReport(score, bestScoreKeyName, false);

                NotifyBestScore();
                hud.AddBestScorePopup();
            }

            tracker.SaveUserScoreForKeyReport(score, bestScoreKey, true);
            tracker.SaveUserScoreForKeyReport(lines, rowsClearedKey, true);

            // Gold mined in this game is stored without being reported.
            tracker.SaveUserScoreForKeyReport(statistics.TotalGoldMined, "GOLD_TETROMINOS_MINED_LASTGAMEPLAY", false);

            UpdateAchievements();

            base.FinishGame();
        }
    }
}
