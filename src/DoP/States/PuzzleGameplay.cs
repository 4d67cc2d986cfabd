/*
 * Runs a picture-puzzle mode: a PNG marks which cells of a 9-by-8 playfield start filled and what
 * colour they are, and a string names the tetrominoes the player must mine, in order. Mining a
 * piece records it in minedPieces and pulls the next one from nextPieces. Undo reverses the last
 * mining and puts the current selection back. Once nextPieces is empty, allPiecesMined is set. The
 * puzzle is won when the NoMoreFallingPieces event next fires. Completing a puzzle updates puzzle
 * progress, the leaderboard and achievements.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using DoP.GameplayElements;
using DoP.Data;
using DoP.Helpers;
using DoP.Sound;
using DoP.Analytics;
using DoP.Players;
using DoP.Render;
using DoP.GUI.HUD;
using Artificial.Everywhere;

using String = System.String;
using DoP.ProgressTracking;


namespace DoP.States
{
    public class PuzzleGameplay : Gameplay
    {
        /// <summary>
        /// Pieces still to be mined; the next piece is always taken from the end of the list.
        /// </summary>
        protected List<Tetromino> nextPieces;
        /// <summary>
        /// Pieces already mined, in mining order, so Undo and the screenshot can restore them.
        /// </summary>
        protected List<Tetromino> minedPieces;
        /// <summary>
        /// Pixel rows of the puzzle PNG, indexed [row][column].
        /// </summary>
        protected Color[][] puzzleImage;
        /// <summary>
        /// Count of pieces selected so far; the 0-based index of the current piece is this value
        /// minus one.
        /// </summary>
        protected int currentTetrominoIndex;
        protected bool allPiecesMined;
        /// <summary>
        /// Vertical offset that centres the puzzle's filled rows in the visible area; set in
        /// Initialize and reused on each reset.
        /// </summary>
        protected float bottom;

        public delegate void PieceChangedDelegate(PuzzleGameplay game, int index);
        protected event PieceChangedDelegate pieceChanged;
        public event PieceChangedDelegate PieceChanged
        {
            add { pieceChanged += value; }
            remove { pieceChanged -= value; }
        }

        #region Properties
        public List<Tetromino> PuzzlePieces { get; private set; }
        public int CurrentPuzzleIndex { get; private set; }
        public bool AllPiecesMined { get { return allPiecesMined; } }
        #endregion

        public PuzzleGameplay(Game theGame) : this(theGame, null, 0) { }
        public PuzzleGameplay(Game theGame, int theIndex) : this(theGame, null, theIndex) { }

        /// <summary>
        /// Cell flags with a one-cell border on every side: (9+2)*(8+2) = 110 entries for the
        /// 9-by-8 playfield, where 1 means filled.
        /// </summary>
        protected int[] puzzleGrid = new int[110];

        public PuzzleGameplay(Game theGame, SaveData theSaveData, int theIndex) : base(theGame, theSaveData)
        {
            if (theSaveData != null)
            {
                // A saved game supplies its own puzzle index, so theIndex is ignored.
                CurrentPuzzleIndex = theSaveData.PuzzleIndex;
            }
            else
            {
                CurrentPuzzleIndex = theIndex;
            }

            currentTetrominoIndex = 0;

            // Reports the state as the mode name plus the puzzle's id.
            DOATracker.SharedTracker.EnterState(string.Format("{0}/Puzzle{1}", "PuzzleGameplay", PuzzleHelper.IdForPuzzleIndex(CurrentPuzzleIndex)));

            ((TouchControlPlayer)player).PuzzleModeStyle = true;

            this.playfield = new Playfield(this.Game, 9, 8);
            this.playfield.Grid.RowFloated += RowFloatedOnGridEventArgs;
            this.playfield.CollisionEvent += PlayfieldCollisionFromEventArgs;

            PuzzlePieces = new List<Tetromino>();
            nextPieces = new List<Tetromino>();
            minedPieces = new List<Tetromino>();

            ContentManager Content = new ContentManager(Game.Services);
            Content.RootDirectory = "Content/Puzzles";

            var filename = PuzzleHelper.ImageFileForPuzzleIndex(CurrentPuzzleIndex);

            
            
            if (filename != null)
            {
                // Loaded only when the puzzle has an image file; SetUpInitialGameState indexes
                // puzzleImage without checking it.
                puzzleImage = AndroidHelper.ReadPNG("Content/Puzzles/" + filename + ".png");

                //build the puzzle grid
                for (int y = 0; y < puzzleImage.Length; y++)
                {
                    for (int x = 0; x < puzzleImage[0].Length; x++)
                    {
                        // Each pixel with any alpha marks a filled cell, shifted past the border;
                        // the stride is the image width plus 2. With a 9-pixel width, pixel (x=0,
                        // y=0) lands at 11*1+1 = 12.
                        puzzleGrid[(puzzleImage[0].Length + 2) * (y + 1) + (x + 1)] = puzzleImage[y][x].A > 0 ? 1 : 0;
                   
                    }

                }


                renderer.SetCloudSourceColors(puzzleImage);
            }

            // Characters other than I, J, L, S, Z, O and T are skipped, so they add no piece.
            string puzzleBlocks = PuzzleHelper.BlocksForPuzzleIndex(CurrentPuzzleIndex);
            for (int i = 0; i < puzzleBlocks.Length; ++i)
            {
                char blockChar = puzzleBlocks[i];

                switch (blockChar)
                {
                    case 'I':
                        AddPuzzlePiece(TetrominoShape.I);
                        break;
                    case 'J':
                        AddPuzzlePiece(TetrominoShape.J);
                        break;
                    case 'L':
                        AddPuzzlePiece(TetrominoShape.L);
                        break;
                    case 'S':
                        AddPuzzlePiece(TetrominoShape.S);
                        break;
                    case 'Z':
                        AddPuzzlePiece(TetrominoShape.Z);
                        break;
                    case 'O':
                        AddPuzzlePiece(TetrominoShape.O);
                        break;
                    case 'T':
                        AddPuzzlePiece(TetrominoShape.T);
                        break;
                }
            }

            // The HUD's undo button calls Undo.
            hud = new HUDPuzzle(this, "hud_block");
            ((HUDPuzzle) hud).UndoStep += Undo;

            // Win is checked only when all falling pieces have settled, so the last piece finishes
            // falling before WinGame runs.
            NoMoreFallingPieces += CheckGameWinStatus;
        }

        protected override void SetupTheme()
        {
            renderer.Theme.AmbientColor = new Color(0x93, 0xAB, 0xBB);
            renderer.Theme.PaletteNames.Add("tutorial");
            renderer.Theme.SkyTextureName = "dark_game_bcg";
            renderer.Theme.CloudLayer1TextureName = "game_cloud1";
            renderer.Theme.CloudLayer2TextureName = "game_cloud2";
            renderer.Theme.CameraOverdraw = 19f/16f;
            renderer.Theme.PuzzleModeView=true;
        }

        public override SaveData CreateSaveData()
        {
            SaveData data = base.CreateSaveData();
            data.PuzzleIndex = this.CurrentPuzzleIndex;

            return data;
        }

        /// <summary>
        /// Reports zero gravity for this mode.
        /// </summary>
        public override float Gravity
        {
            get
            {
                return 0;
            }
        }

        public override void Initialize()
        {
            base.Initialize();

            renderer.SpawnSkyTitle(string.Format("{0}", PuzzleHelper.NameForPuzzleIndex(CurrentPuzzleIndex)));

            // Set up vertical offset
            int rowDif = playfield.Grid.TopNonEmptyRow - playfield.Grid.BottomNonEmptyRow + 1;
            // Places the filled rows in the middle of the visible height. With a visible height of
            // 12 and filled rows 2 to 6: rowDif = 5, so bottom = 6 - 2.5 - 2 + 1 = 2.5. Negative
            // results are clamped to 0.
            bottom = (renderer.GuiVisiblePlayfieldHeight / 2.0f) - (rowDif / 2.0f) - playfield.Grid.BottomNonEmptyRow + 1;
            bottom = Math.Max(0, bottom);
            // While the intro plays, the offset is 7 minus the lowest filled row; it is eased
            // towards bottom in BeforeGravityIsAppliedWithGameTime.
            VerticalOffset = renderer.IntroEnabled ? 7 - playfield.Grid.BottomNonEmptyRow : bottom;
        }

        private void AddPuzzlePiece(TetrominoShape shape)
        {
            Tetromino piece = new Tetromino();
            piece.Shape = shape;
            PuzzlePieces.Insert(0, piece);
        }

        /// <summary>
        /// A saved puzzle is rebuilt from scratch rather than resumed mid-way.
        /// </summary>
        public override void SetUpSavedGameState()
        {
            SetUpInitialGameState();
        }

        public override void SetUpInitialGameState()
        {
            // Rebuilds the filled cells from the bordered flag array made in the constructor.
            playfield.Grid.FillCells(puzzleGrid);

            for (int x = 0; x < playfield.Width; ++x)
            {
                for (int y = 0; y < playfield.Height; ++y)
                {
                    // Image rows are read bottom-up: playfield row y uses image row Height - y -
                    // 1.
                    Color pixel = this.puzzleImage[playfield.Height - y - 1][x];
                    Vector3 color = new Vector3(pixel.R / 255f, pixel.G / 255f, pixel.B / 255f);
                    if (pixel.A > 0)
                    {
                        for (int dy = 0; dy < 4; ++dy)
                        {
                            for (int dx = 0; dx < 4; ++dx)
                            {
                                // Each cell covers a 4-by-4 block of colour samples offset by one.
                                // Cell x=2, y=1 paints rows 5 to 8 and columns 9 to 12.
                                playfield.ColorField.Values[y*4+dy+1][x*4+dx+1] = color;
                            }
                        }
                    }
                }
            }

            this.minedPieces.Clear();

            this.nextPieces.Clear();
            // Every reset refills the queue from the full piece list.
            this.nextPieces.AddRange(this.PuzzlePieces);

            VerticalOffset = renderer.IntroEnabled ? 7 - playfield.Grid.BottomNonEmptyRow : bottom;

            finished = false;
            allPiecesMined = false;

            timingStarted = false;
            time = 0;

            level = 1;
            Music.PlayForModeGameState(MusicMode.Classic, this);

            base.SetUpInitialGameState();
        }

        public override void Restart()
        {
            currentTetrominoIndex = 0;
            renderer.IntroEnabled = false;
            finished = false;
            base.Restart();
            // Repaints after base.Restart so the renderer shows the puzzle colours again.
            renderer.RepaintPlayfieldFromColorMap();
        }

        private void Undo(Gameplay sender)
        {
            // Undo is blocked while paused and once the last piece has been selected.
            if (paused || allPiecesMined)
            {
                return;
            }

            if (minedPieces.Count > 0)
            {
                Tetromino lastPiece = minedPieces[minedPieces.Count - 1];
                minedPieces.RemoveAt(minedPieces.Count - 1);

                // Ad to playfield
                Playfield.Grid.FillTetromino(lastPiece);
                // Reverses the mining counters that UpdateInputWithGameTime incremented.
                statistics.BlockShapesMined[(int)lastPiece.Shape]--;
                tetrominosMined--;

                AfterTetrominoMined(0);
                playfield.Grid.UpdateCellNeighbors();
                renderer.UpdatePlayfield();

                // Remove any falling
                if (fallingPieces.Count > 0)
                {
                    Piece fallingPiece = fallingPieces[fallingPieces.Count - 1];
                    renderer.RemovePiece(fallingPiece);

                    // Keeps the falling-piece cursor within the list after the last entry is
                    // removed.
                    if (currentFallingPiece > fallingPieces.Count - 1)
                    {
                        currentFallingPiece--;
                    }

                    fallingPieces.RemoveAt(fallingPieces.Count - 1);
                    if (fallingPieces.Count <= 0)
                    {
                        // May trigger CheckGameWinStatus, but allPiecesMined is still false here,
                        // so no win follows.
                        RaiseNoMoreFallingPieces();
                    }
                }

                // Generate paths
                List<TetrominoPath> successPaths = new List<TetrominoPath>();
                List<TetrominoPath> failPaths = new List<TetrominoPath>();
                Generator.GeneratePathsForTetrominoOnGridSuccessesFails(lastPiece, Playfield.Grid, successPaths, failPaths);

                // Reset selection
                nextPieces.Add(tetrominoSelection.Tetromino);
                tetrominoSelection = null;
                tetrominoSelection = new TetrominoSelection(lastPiece, successPaths, failPaths);

                // Reports the 0-based index of the restored piece, matching SelectNextTetromino.
                currentTetrominoIndex--;

                if (pieceChanged != null)
                {
                
                pieceChanged(this, currentTetrominoIndex - 1);
                }
            }
        }

        /// <summary>
        /// Raised when the newly selected piece has no successful path on the grid.
        /// </summary>
        protected event GameplayDelegate noValidMoves;
        public event GameplayDelegate NoValidMoves
        {
            add { noValidMoves += value; }
            remove { noValidMoves -= value; }
        }


        public override void SelectNextTetromino()
        {

            tetrominoSelection = null;
            // When the queue is empty, there is no selection and allPiecesMined is set; the win
            // then waits for the falling pieces to settle.
            if (nextPieces.Count > 0)
            {
                Tetromino nextTetromino = nextPieces[nextPieces.Count - 1];
                nextPieces.RemoveAt(nextPieces.Count - 1);

                List<TetrominoPath> successPaths = new List<TetrominoPath>();
                List<TetrominoPath> failPaths = new List<TetrominoPath>();
                Generator.GeneratePathsForTetrominoOnGridSuccessesFails(nextTetromino, Playfield.Grid, successPaths, failPaths);

                // With no successful path, listeners are told, but the piece is still selected
                // with only fail paths.
                if (successPaths.Count == 0)
                {
                    if (noValidMoves != null)
                    {
                        noValidMoves(this);
                    }
                }
                tetrominoSelection = new TetrominoSelection(nextTetromino, successPaths, failPaths);

                currentTetrominoIndex++;

                if (pieceChanged != null)
                {
                    // Listeners get the 0-based position of the selected piece: the first piece
                    // reports 0.
                    pieceChanged(this, currentTetrominoIndex - 1);
                }
            }
            else
            {
                allPiecesMined = true;
            }
        }

        public override void UpdateInputWithGameTime(GameTime gameTime)
        {
            TetrominoPath attemptedMove = player.SelectTetrominoToMine();
            if (attemptedMove != null)
            {
                timingStarted = true;
                Piece newFallingPiece;

                // If the chosen path belongs to the already highlighted active piece, that piece
                // is reused instead of building a new one.
                if (attemptedMove == activePiece.Path)
                {
                    renderer.AddPiece(activePiece);
                    fallingPieces.Add(activePiece);
                }
                else
                {
                    newFallingPiece = Piece.PieceFromTetrominoPathPlayfieldDisplayLevel(attemptedMove, playfield, DisplayLevel);

                    // A piece whose start matches goldTetromino is painted white and marked gold.
                    if (attemptedMove.Start.Equals(goldTetromino))
                    {
                        newFallingPiece.PaintTo(Color.White);
                        newFallingPiece.Gold = true;
                        SoundEffects.PlaySoundForEvent(SoundEvent.GoldMinoTouch);
                    }
                    if (hintPieces.Count > 0)
                    {
                        ClearHints();
                    }

                    renderer.AddPiece(newFallingPiece);
                    fallingPieces.Add(newFallingPiece);
                }

                // Clears the active piece, since it has just been turned into a falling piece.
                ActivateTetromino(null);

                Tetromino lastPiece = attemptedMove.Start;
                // Recorded so Undo and Screenshot can restore the piece later.
                minedPieces.Add(lastPiece);

                //update the mined blocks
                playfield.Remove(lastPiece);
                statistics.BlockShapesMined[(int)lastPiece.Shape]++;
                tetrominosMined++;

                AfterTetrominoMined(0);
                playfield.Grid.UpdateCellNeighbors();
                renderer.UpdatePlayfield();

                // Advances to the next piece, or marks all pieces mined when the queue is empty.
                SelectNextTetromino();
            }
        }

        public override void BeforeGravityIsAppliedWithGameTime(GameTime gameTime)
        {
            // The gap between the current offset and its resting value. While it exceeds 0.1, the
            // reveal speed grows by min(gap, 2) per second, capped at 1. A gap of 3 at 0.016 s per
            // frame adds 0.032 each frame; after that, the offset is held.
            float delta = verticalOffset - bottom;
            if (delta > 0.1)
            {
                revealEmptyHeightSpeed += (float)(Math.Min(delta, 2) * gameTime.ElapsedGameTime.TotalSeconds);
                revealEmptyHeightSpeed = Math.Min(revealEmptyHeightSpeed, 1f);
            }
            else
            {
                preserveVerticalOffset = true;
            }
        }

        public override void EndGame()
        {
            RaiseGameEnd();
            FinishGame();
        }

        public override void WinGame()
        {
            SoundEffects.PlaySoundForEvent(SoundEvent.ClearSingle);
            
            // Progress, pack unlocking and achievements are updated only when MarkAsCompleted
            // returns true.
            bool completed = PuzzleHelper.MarkAsCompleted(CurrentPuzzleIndex);
            if (completed)
            {
                PuzzleHelper.UnlockNextPuzzleFromPack(PuzzleHelper.PackForPuzzleIndex(CurrentPuzzleIndex));

                int count = PuzzleHelper.NumberOfCompletedPuzzles();
                
                DOPProgressTracker.SharedTracker.SaveUserScoreForKeyReport(count, "PLAY_GAMES_PIXEL_THINKER_ID", true);
                
                UpdateAchievements();
                // Milestone achievements unlock at exactly 1, 5, 10, 20 and 50 completed puzzles.
                switch (count)
                {
                    case 1:
                        TalroDor.UnlockAchievement("PLAY_GAMES_PIXEL_ENTHUSIAST_ID");
                        break;
                    case 5:
                        TalroDor.UnlockAchievement("PLAY_GAMES_PIXEL_FAN_ID");
                        break;
                    case 10:
                        TalroDor.UnlockAchievement("PLAY_GAMES_PIXEL_SCRIBE_ID");
                        break;
                    case 20:
                        TalroDor.UnlockAchievement("PLAY_GAMES_PIXEL_KEEPER_ID");
                        break;
                    case 50:
                        TalroDor.UnlockAchievement("PLAY_GAMES_PIXEL_MASTER_ID");
                        break;
                }
            }
            
            ShowUpgradePopup();
            RaiseGameWin();
            FinishGame();
        }

        private void CheckGameWinStatus(Gameplay sender)
        {
            if (allPiecesMined)
            {
                WinGame();
            }
        }

        /// <summary>
        /// Shows the finished picture by refilling every mined piece into the grid and removing
        /// falling, fail-hint, active and fail pieces from the renderer.
        /// </summary>
        private void ShowFullPuzzle()
        {
            for (int i = 0; i < minedPieces.Count; ++i)
            {
                Tetromino tetromino = minedPieces[i];
                Playfield.Grid.FillTetromino(tetromino);
            }
            Playfield.Grid.UpdateCellNeighbors();
            renderer.UpdatePlayfield();
            renderer.RepaintPlayfieldFromColorMap();
            for (int i = 0; i < fallingPieces.Count; ++i)
            {
                Piece piece = fallingPieces[i];
                renderer.RemovePiece(piece);
            }
            for (int i = 0; i < failHintPieces.Count; ++i)
            {
                Piece piece = failHintPieces[i];
                renderer.RemoveFailHintPiece(piece);
            }
            if (activePiece != null)
            {
                renderer.RemovePiece(activePiece);
            }
            if (failPiece != null)
            {
                renderer.SetFailPiece(null);
            }
        }

        public override void FinishGame()
        {
            // Pausing also blocks Undo, and the finished flag stops further play.
            paused = true;
            finished = true;

            foreach (Piece piece in fallingPieces)
            {
                renderer.RemovePiece(piece);
            }
            fallingPieces.Clear();
            currentFallingPiece = 0;

            UpdateGameplayCount();
            // The save is deleted on every finish, won or not.
            this.talroDor.DeleteSaveData();
            
            
            // Play time is sent in hundredths of a second as an integer: 12.345 s becomes "1234".
            DOATracker.SharedTracker.TrackEvent("GameEnd",
                    "PlayTime", ((int)(time * 100)).ToString(),
                    "PuzzleNumber", CurrentPuzzleIndex.ToString(),
                    "PuzzleName", PuzzleHelper.NameForPuzzleIndex(CurrentPuzzleIndex)
                    );
        }

        public override object Screenshot()
        {
            // Temporarily shows the full picture so the screenshot captures the whole puzzle.
            ShowFullPuzzle();

            object image = base.Screenshot();

            for (int i = 0; i < minedPieces.Count; ++i)
            {
                // Removes the mined pieces again, returning the grid to its in-game state.
                playfield.Grid.ClearTetromino(minedPieces[i]);
            }
            playfield.Grid.UpdateCellNeighbors();
            renderer.UpdatePlayfield();

            return image;
        }

        /// <summary>
        /// Drops the per-puzzle lists and image before the base transition completes.
        /// </summary>
        public override void TransitionOutWillComplete()
        {
            puzzleImage = null;
            nextPieces = null;
            minedPieces = null;

            base.TransitionOutWillComplete();
        }
    }
}
