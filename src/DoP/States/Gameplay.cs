/*
 * Runs one round of a tetromino game: the player picks a placement from the current selection, the
 * chosen path is applied to the playfield grid through MineReturnClearSignatureBaseRef, and
 * completed lines are scored and contracted, while the playfield keeps sinking until its offset
 * reaches -2 and the game ends. Gameplay owns the playfield, renderer, player, HUD and statistics,
 * adds them to Game.Components in Initialize, and removes and nulls them in
 * TransitionOutWillComplete. Each Update reads input first, then animates the active, falling,
 * hint and fail pieces, runs the clearing states (Normal, Waiting, Active) and lowers the vertical
 * offset. State comes from SaveData or a fresh reset, is written back by CreateSaveData, and is
 * announced to listeners through the GameplayDelegate events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Artificial;
using Artificial.Control;
using Artificial.Mirage;
using Artificial.Everywhere;
using DoP.GameplayElements;
using DoP.Render;
using DoP.Data;
using DoP.States;
using DoP.Players;
using DoP.GUI.HUD;
using DoP.Helpers;
using DoP.Other;
using DoP.Sound;
using Random = Artificial.Everywhere.Random;

namespace DoP.States
{
	/// <summary>
	/// EndGame checks for the PuzzleGameplay subclass, and members such as DisplayLevel, Gravity,
	/// SetupTheme, AfterTetrominoMined and BeforeGravityIsAppliedWithGameTime are virtual so
	/// subclasses can change them.
	/// </summary>
	public class Gameplay : GameState
	{
		
		protected Analytics.DOATracker analytics;
		
		protected SaveData saveData;
		
		// Playfield
		protected Playfield playfield;
		/// <summary>
		/// Height in rows by which the playfield is raised. Each frame gravity lowers it, and a
		/// line clear raises it by the number of lines cleared. Write it through the VerticalOffset
		/// property so the world matrix and its listeners stay in step.
		/// </summary>
		protected float verticalOffset;
		/// <summary>
		/// Smoothed copy of BottomOffset that closes half the gap each second. A line clear can
		/// pull it down to the highest piece, and it sets the floor for minimumPush in the
		/// level-growth step.
		/// </summary>
		protected float pushHeight;
		protected Matrix playfieldWorld;
		protected bool bigPlayfield;
		/// <summary>
		/// Extra fall speeds added on top of Gravity. Each one grows while its target height is
		/// within three rows of the revealed height and otherwise decays to a tenth per second,
		/// capped at 1. The larger of the two is used.
		/// </summary>
		protected float revealEmptyHeightSpeed;
		protected float revealLowestPieceSpeed;
		
		// Pieces
		protected TetrominoBag tetrominoBag;
		/// <summary>
		/// Mined pieces in order. Entries before currentFallingPiece are already past row 0 and are
		/// leaving the screen. The entry at currentFallingPiece is moving toward row 0, and later
		/// entries only animate their paint until it is their turn.
		/// </summary>
		protected List<Piece> fallingPieces;
		protected int currentFallingPiece;
		/// <summary>
		/// Active makes every Update contract cleared rows. Waiting holds that back until the
		/// falling piece that cleared them passes row 0, and Normal lets the level-growth step run.
		/// </summary>
		protected GameplayClearingState clearingState;
		protected Type pieceClass;
		
		// Gold
		protected bool goldDestroyed;
		/// <summary>
		/// goldTetromino is changed in place by SetGoldTetrominoRotationTo, so it must exist before
		/// any gold setup. goldPiece is the piece the renderer draws for it.
		/// </summary>
		protected Tetromino goldTetromino;
		protected Piece goldPiece;
		
		// Fail
		protected bool animateFailTetromino;
		/// <summary>
		/// Path last shown as a fail piece. Activating the same path object twice in a row turns on
		/// animateFailTetromino.
		/// </summary>
		protected TetrominoPath lastFailTetromino;
		/// <summary>
		/// Fail path the player currently asks for, or null. An animating fail piece is removed
		/// only after this has become null.
		/// </summary>
		protected TetrominoPath currentFailTetromino;
		protected Piece failPiece;
		
		// Selection
		protected TetrominoSelection tetrominoSelection;
		/// <summary>
		/// Piece for the path the player is touching. Only ActivateTetromino replaces or clears it,
		/// and it removes the old piece from the renderer as it does so.
		/// </summary>
		protected Piece activePiece;
		/// <summary>
		/// Hint pieces are built by ShowHints and fail hint pieces by ShowFailHints. Both lists are
		/// animated every frame and emptied together with their renderer entries by ClearHints and
		/// ClearFailHints.
		/// </summary>
		protected List<Piece> hintPieces;
		protected List<Piece> failHintPieces;
		
		// Statistics
		protected double time;
		/// <summary>
		/// Time accumulates only after this is set, which happens on the first mined piece or
		/// through StartTiming.
		/// </summary>
		protected bool timingStarted;
		protected int tetrominosMined;
		
		// Score
		protected int linesForLevelLeft;
		protected int lines;
		/// <summary>
		/// Count of consecutive mined pieces that each cleared at least one line. It multiplies
		/// line points and drops to 0 on a piece that clears none.
		/// </summary>
		protected int combo;
		protected int score;
		
		// Level
		protected int level;
		/// <summary>
		/// Lines needed per level. Leftover lines carry into the next level, because
		/// linesForLevelLeft is increased by this amount and not reset to it.
		/// </summary>
		protected int linesPerLevel;
		
		// Point value for each simultaneous lines cleared
		protected int[] scoreTable = new int[5];
		
		// Generator
		protected int generatorThreshold;
		
		// Achievements
		protected int backToBack4Lines;
		/// <summary>
		/// Achievement run counters. backToBack4Lines counts consecutive clears with signature 15,
		/// and backToBackSpecial counts gold pieces mined and goes back to 0 only when a new game
		/// starts.
		/// </summary>
		protected int backToBackSpecial;
		
		// Flag to control achievements
		protected bool recordScores;
		
		// Show the score while playing
		protected bool displayPoints;
		
		// Player
		protected Player player;
		
		// Renderer
		protected GameRenderer renderer;
		
		// By GameplayDelegate
		protected event GameplayDelegate gameReset;
		
		// Statistics
		protected Statistics statistics;
		
		// Hud
		protected HUDBasic hud;
		/// <summary>
		/// Built outside this class. Initialize adds it to Game.Components, so it must be set
		/// before then.
		/// </summary>
		public HUDBasic Hud {
			get {
				return hud;
			}
		}
		
		// Screen
		protected AMView inputView;
		
		// Game state by GameplayDelegate
		protected event GameplayDelegate activeTetrominoChanged;
		protected event GameplayDelegate nextTetrominoChanged;
		protected event GameplayDelegate scoreChanged;
		protected event GameplayDelegate levelChanged;
		protected event GameplayDelegate rowsChanged;
		protected event GameplayDelegate timeChanged;
		protected event GameplayDelegate gameWin;
		protected event GameplayDelegate gameEnd;
		protected event GameplayDelegate verticalOffsetChanged;
		protected event GameplayDelegate goldTetrominoChanged;
		protected event GameplayDelegate goldTetrominoMined;
		protected event GameplayDelegate noMoreFallingPieces;
		protected bool paused;
		/// <summary>
		/// Height of the playfield's bottom row on screen, found by adding row 0's own offset to
		/// the gameplay offset. Example: verticalOffset 3.2 and a row 0 offset of -0.5 give 2.7.
		/// </summary>
		public float BottomOffset {
			get {
				return verticalOffset + playfield.Grid.Rows[0].VerticalOffset;
			}
		}
		/// <summary>
		/// Level passed to pieces when they are created and moved. It is virtual so a mode can show
		/// a value other than level.
		/// </summary>
		public virtual int DisplayLevel {
			get {
				return level;
			}
		}
		/// <summary>
		/// Base sink speed in rows per second, applied in the level-growth step. Level 1 gives 0.12
		/// and level 10 gives 0.3.
		/// </summary>
		public virtual float Gravity {
			get {
				return 0.1f + 0.02f * level;
			}
		}
		/// <summary>
		/// Set by FinishGame. It makes CreateSaveData return null, so a finished round is never
		/// saved.
		/// </summary>
		protected bool finished;
		public bool IsFinished {
			get {
				return finished;
			}
		}
		/// <summary>
		/// When true, the level-growth block is skipped, so the playfield neither sinks nor ends
		/// the game by reaching -2.
		/// </summary>
		protected bool preserveVerticalOffset;
		
		// Best Score
		protected bool bestScore;
		
		#region Snapshot
		protected int screenshotFrames;
		protected int currentFrame;
		protected bool isScreenshotStarted;
		protected bool isScreenshotCanceled;
		protected bool isScreenshoting;
		protected bool screenshotSendHasBeenIssued;
		protected bool isProcessingScreenshot;
		// GuiScreen
		
		protected Matrix screenToGui;
		
		// Texts
		protected SpriteFont dominicanBlackGlow;
		protected SpriteFont dominicanWhiteGlow;
		protected SpriteFont dominicanBlackGlowSmall;
		protected int eventCount;
		protected int maxEventCount;
		/// <summary>
		/// Labels for score text are taken from here when it has elements and are created
		/// otherwise.
		/// </summary>
		protected Pool<AMLabel> labelPool;
		#endregion
		
		#region Lifecycle
		/// <summary>
		/// Builds the player, renderer, statistics and input view. playfield and hud are not
		/// created here, yet Initialize uses both, so they must be assigned before Initialize runs.
		/// </summary>
		public Gameplay(Game theGame, SaveData theSaveData) : base(theGame)
		{
			
			analytics = Analytics.DOATracker.SharedTracker;
			
			saveData = theSaveData;
			
			// UpdateOrder 0 puts this component's Update ahead of the playfield, which is given
			// UpdateOrder 3 in Initialize.
			UpdateOrder = 0;
			
			// Playfield
			playfieldWorld = Matrix.CreateTranslation(-1.0f, 0.0f, 0.0f);
			bigPlayfield = false;
			
			// Minos
			tetrominoBag = new TetrominoBag();
			fallingPieces = new List<Piece>();
			hintPieces = new List<Piece>();
			failHintPieces = new List<Piece>();
			pieceClass = typeof(Piece);
			
			// The multiplier is the square of the lines cleared (1, 4, 9, 16). Index 0 is never
			// read, because line scoring runs only when linesRemoved > 0.
			scoreTable[1] = 1;
			scoreTable[2] = 4;
			scoreTable[3] = 9;
			scoreTable[4] = 16;
			
			linesPerLevel = 10;
			// Passed to the generator on every SelectNextTetromino call together with the grid and
			// the bag.
			generatorThreshold = 5;
			
			// Both gates start on. recordScores guards achievements and stored statistics, and
			// displayPoints guards floating score text and the combo achievements.
			recordScores = true;
			displayPoints = true;
			
			// Cache look ups of patterns
			LineClearPattern.PatternForSignature(0);
			
			// Setup Player
			player = new TouchControlHumanPlayer(Game);
			// Player and renderer hold a back reference to this state. Both are rebuilt by
			// PerformanceProfileChanged for the renderer and are nulled in
			// TransitionOutWillComplete.
			player.Gameplay = this;
			
			// Render
			renderer = new GameRenderer(Game);
			renderer.Gameplay = this;
			SetupTheme();
			
			// Statistics
			statistics = new Statistics();
			
			inputView = new AMView(theGame);
			inputView.Data = "rootGameplay";
			inputView.DrawOrder = -1; // Bellow GUI
			AddSubviewToScreen(inputView);
			// The view fills its parent and takes its input bounds from that size, so it covers
			// the whole screen below the GUI.
			inputView.SetWidthHeightFromParent(1.0f, 1.0f);
			inputView.SetInputBoundsFromDimensions();
			
			// Inverse of the screen's global transform, computed once. It turns projected screen
			// coordinates into GUI coordinates for the floating labels.
			screenToGui = Matrix.Invert(Screen.GlobalTransform);
			
			// Static handle returned by CurrentGameplay(). It is cleared in
			// TransitionOutWillComplete only if it still points to this instance.
			currentGameplay = this;
			
			labelPool = new Pool<AMLabel>(16);
			
			eventCount = 0;
			maxEventCount = 300;
		}
		
		/// <summary>
		/// With no save data, Initialize takes the new-game branch.
		/// </summary>
		public Gameplay(Game theGame) : this(theGame, null)
		{
		}
		
		// Game State by getters
		public Piece ActivePiece {
			get {
				return activePiece;
			}
		}
		public Playfield Playfield {
			get {
				return playfield;
			}
		}
		public Matrix PlayfieldWorld {
			get {
				return playfieldWorld;
			}
		}
		public TetrominoSelection TetrominoSelection {
			get {
				return tetrominoSelection;
			}
		}
		public float VerticalOffset {
			get {
				return verticalOffset;
			}
			// Every write through this setter updates the world matrix and raises
			// VerticalOffsetChanged. Writing the field directly does neither.
			set {
				verticalOffset = value;
				// M42 is the Y translation of playfieldWorld, shifted down one row. Example: an
				// offset of 3 gives M42 = 2, while M41 keeps the -1 X shift set in the
				// constructor.
				playfieldWorld.M42 = verticalOffset - 1.0f;
				RaiseVerticalOffsetChanged();
			}
		}
		public Tetromino GoldTetromino {
			get {
				return goldTetromino;
			}
		}
		public event GameplayDelegate GoldTetrominoChanged {
			add {
				goldTetrominoChanged += value;
			}
			remove {
				goldTetrominoChanged -= value;
			}
		}
		public event GameplayDelegate GoldTetrominoMined {
			add {
				goldTetrominoMined += value;
			}
			remove {
				goldTetrominoMined -= value;
			}
		}
		public event GameplayDelegate NoMoreFallingPieces {
			add {
				noMoreFallingPieces += value;
			}
			remove {
				noMoreFallingPieces -= value;
			}
		}
		public int TetrominosMined {
			get {
				return tetrominosMined;
			}
		}
		public int Lines {
			get {
				return lines;
			}
		}
		public int Score {
			get {
				return score;
			}
		}
		public int Level {
			get {
				return level;
			}
		}
		public GameRenderer Renderer {
			get {
				return renderer;
			}
		}
		public bool Paused {
			get {
				return paused;
			}
			set {
				paused = value;
			}
		}
		public GameplayClearingState ClearingState {
			get {
				return clearingState;
			}
		}
		public double Time {
			get {
				return time;
			}
		}
		public bool RecordScores {
			get {
				return recordScores;
			}
		}
		public bool DisplayPoints {
			get {
				return displayPoints;
			}
			set {
				displayPoints = value;
			}
		}
		public AMView InputView {
			get {
				return inputView;
			}
		}
		public Statistics Statistics {
			get {
				return statistics;
			}
		}
		public List<Piece> HintPieces {
			get {
				return hintPieces;
			}
		}
		public bool PreserveVerticalOffset {
			get {
				return preserveVerticalOffset;
			}
			set {
				preserveVerticalOffset = value;
			}
		}
		// Game State by GameplayDelegate
		public event GameplayDelegate GameReset {
			add {
				gameReset += value;
			}
			remove {
				gameReset -= value;
			}
		}
		public event GameplayDelegate ActiveTetrominoChanged {
			add {
				activeTetrominoChanged += value;
			}
			remove {
				activeTetrominoChanged -= value;
			}
		}
		public event GameplayDelegate NextTetrominoChanged {
			add {
				nextTetrominoChanged += value;
			}
			remove {
				nextTetrominoChanged -= value;
			}
		}
		public event GameplayDelegate ScoreChanged {
			add {
				scoreChanged += value;
			}
			remove {
				scoreChanged -= value;
			}
		}
		public event GameplayDelegate LevelChanged {
			add {
				levelChanged += value;
			}
			remove {
				levelChanged -= value;
			}
		}
		public event GameplayDelegate RowsChanged {
			add {
				rowsChanged += value;
			}
			remove {
				rowsChanged -= value;
			}
		}
		public event GameplayDelegate TimeChanged {
			add {
				timeChanged += value;
			}
			remove {
				timeChanged -= value;
			}
		}
		public event GameplayDelegate GameWin {
			add {
				gameWin += value;
			}
			remove {
				gameWin -= value;
			}
		}
		public event GameplayDelegate GameEnd {
			add {
				gameEnd += value;
			}
			remove {
				gameEnd -= value;
			}
		}
		public event GameplayDelegate VerticalOffsetChanged {
			add {
				verticalOffsetChanged += value;
			}
			remove {
				verticalOffsetChanged -= value;
			}
		}
		
		// Best Score
		public bool BestScore { get{ return bestScore; } }
		
		// Statics
		private static Gameplay currentGameplay;
		/// <summary>
		/// Returns the last Gameplay constructed, or null after it has transitioned out.
		/// </summary>
		public static Gameplay CurrentGameplay() {
			return currentGameplay;
		}
		#endregion
		#region Commands
		/// <summary>
		/// Lets a mode start the clock before the first piece is mined.
		/// </summary>
		public void StartTiming() {
			timingStarted = true;
		}
		#endregion
		#region Delegates
		/// <summary>
		/// Each Raise method checks for subscribers first, because invoking a null event would
		/// throw. All of them pass this state as the argument.
		/// </summary>
		private void RaiseGameReset() {
			if (gameReset != null) {
				gameReset(this);
			}
		}
		private void RaiseNextTetrominoChanged() {
			if (nextTetrominoChanged != null) {
				nextTetrominoChanged(this);
			}
		}
		private void RaiseActiveTetrominoChanged() {
			if (activeTetrominoChanged != null) {
				activeTetrominoChanged(this);
			}
		}
		private void RaiseScoreChanged() {
			if (scoreChanged != null) {
				scoreChanged(this);
			}
		}
		private void RaiseLevelChanged() {
			if (levelChanged != null) {
				levelChanged(this);
			}
		}
		private void RaiseRowsChanged() {
			if (rowsChanged != null) {
				rowsChanged(this);
			}
		}
		private void RaiseTimeChanged() {
			if (timeChanged != null) {
				timeChanged(this);
			}
		}
		/// <summary>
		/// Public, unlike most raisers, so code outside this class can fire the win and end events.
		/// </summary>
		public void RaiseGameWin() {
			if (gameWin != null) {
				gameWin(this);
			}
		}
		public void RaiseGameEnd() {
			if (gameEnd != null) {
				gameEnd(this);
			}
		}
		private void RaiseVerticalOffsetChanged() {
			if (verticalOffsetChanged != null) {
				verticalOffsetChanged(this);
			}
		}
		private void RaiseGoldTetrominoChanged() {
			if (goldTetrominoChanged != null) {
				goldTetrominoChanged(this);
			}
		}
		private void RaiseGoldTetrominoMined() {
			if (goldTetrominoMined != null) {
				goldTetrominoMined(this);
			}
		}
		public void RaiseNoMoreFallingPieces() {
			if (noMoreFallingPieces != null) {
				noMoreFallingPieces(this);
			}
		}
		#endregion
		#region Event Handlers
		/// <summary>
		/// Rebuilds the renderer when the performance profile changes. The old renderer leaves
		/// Game.Components and is unloaded, the new one gets the theme, skips its intro and is
		/// given the existing gold piece again.
		/// </summary>
		protected override void PerformanceProfileChanged(object sender, EventArgs args)
		{
			Game.Components.Remove(renderer);
			renderer.Unload();
			
			renderer = new GameRenderer(Game);
			renderer.Gameplay = this;
			SetupTheme();
			renderer.IntroEnabled = false;
			
			Game.Components.Add(renderer);
			
			if (goldPiece != null) {
				renderer.SetGoldPiece(goldPiece);
			}
		}
		/// <summary>
		/// Hook for subclasses to set up the renderer's theme. It runs on every renderer rebuild.
		/// </summary>
		protected virtual void SetupTheme()
		{
		}
		#endregion
		
		#region IGameComponent, IUpdateable Members
		/// <summary>
		/// Hooks events, adds components and sets up the new or saved game state. The HUD is added
		/// before the state is set up because SetUpSavedGameState calls hud.DisplayPause.
		/// </summary>
		public override void Initialize()
		{
			base.Initialize();
			
			// Each playfield collision increments TotalLinesMerged through UpdateLineMerges.
			playfield.CollisionEvent += UpdateLineMerges;
			// Lets this state clean itself up when it is removed from Game.Components (see
			// ComponentRemoved).
			Game.Components.ComponentRemoved += ComponentRemoved;
			
			// Setup Hud
			Game.Components.Add(hud);
			
			// Change Game State
			if (saveData != null)
				SetUpSavedGameState();
			else
				SetUpInitialGameState();
			
			// Player hooks
			if (!Game.Components.Contains(player)) {
				// Guarded because the player may already be a component, while playfield and
				// renderer are added without a check.
				Game.Components.Add(player);
			}
			
			// Playfield hooks
			playfield.UpdateOrder = 3;// After rendering
			Game.Components.Add(playfield);
			
			// Renderer Hooks
			Game.Components.Add(renderer);
			// The gold piece from the state setup is handed to the renderer only after the
			// renderer joins the components.
			if (goldPiece != null)
				renderer.SetGoldPiece(goldPiece);
			
			//Texts
			dominicanWhiteGlow = Fonts.DominicanWhiteGlow();
			// Fonts are loaded last. ShowTextAtPositionStyleDelay reads them, so score text is
			// shown correctly only after Initialize.
			dominicanBlackGlow = Fonts.DominicanBlackGlow();
			dominicanBlackGlowSmall = Fonts.DominicanBlackGlowSmall();
		}
		#endregion
		#region Helpers
		// Game State
		public virtual void SetUpInitialGameState()
		{
			// No more save data please
			talroDor.DeleteSaveData();
			
			// Playfield
			for (int i = 1; i <= playfield.Height; i++) {
				// Rows 1 through Height lose their offset and gap, and row 0 is left as it is.
				playfield.Grid.Rows[i].VerticalOffset = 0.0f;
				playfield.Grid.Rows[i].Gap.Value = 0.0f;
			}
			// Refreshes the grid's neighbour data after the row change, as this class does after
			// every grid change.
			playfield.Grid.UpdateCellNeighbors();
			
			// Pieces
			tetrominoBag.Empty();
			
			// Draws the first selection from the emptied bag. If the generator returns none,
			// EndGame runs in the middle of this reset.
			SelectNextTetromino();
			// Pieces from the previous round leave the renderer before the list is cleared, so
			// none stays drawn.
			foreach (Piece piece in fallingPieces) {
				renderer.RemovePiece(piece);
			}
			fallingPieces.Clear();
			currentFallingPiece = 0;
			// Resetting the index together with the list keeps currentFallingPiece within
			// fallingPieces.Count.
			clearingState = GameplayClearingState.Normal;
			
			// Clear Active
			ActivateTetromino(null);
			
			// Hints
			ClearHints();
			
			// Gold
			if (goldTetromino != null) {
				// A new random gold position is drawn only when a gold tetromino already exists,
				// because SetGoldTetrominoRotationTo changes it in place.
				SetGoldTetromino();
				playfield.Grid.MarkGoldTetromino(goldTetromino);
			}
			
			// Level
			level = 1;
			// Level counting restarts at 1 with a full linesPerLevel to go.
			linesForLevelLeft = linesPerLevel;
			
			// Time
			time = 0;
			timingStarted = false;

			// Score
			lines = 0;
			score = 0;
			combo = 0;
			tetrominosMined = 0;
			
			// Score backToBack
			backToBack4Lines = 0;
			backToBackSpecial = 0;
			
			// Reset game screen UI
			RaiseScoreChanged();
			// Raised after every counter is reset, so HUD listeners read the new values.
			RaiseRowsChanged();
			RaiseLevelChanged();
			RaiseNextTetrominoChanged();
			
			// Statistics
			statistics = new Statistics();
			
			// Game State
			paused = false;
			finished = false;
			// Setup Player
			RaiseGameReset();
			
			// Clear events count
			eventCount = 0;
			// GameReset is raised before the event count and bestScore are cleared, so its
			// listeners still see the old values of those two fields.
			bestScore = false;
		}
		/// <summary>
		/// Restores a saved round, then pauses it with the pause HUD shown. Saved fields are read
		/// in the same groups in which CreateSaveData writes them.
		/// </summary>
		public virtual void SetUpSavedGameState()
		{
			// Playfield
			if (saveData.Playfield != null) {
				for (int y = 1; y <= playfield.Height; y++) {
					for (int x = 1; x <= playfield.Width; x++) {
						// Save arrays are 0-based, while grid rows and columns start at 1, hence
						// y-1 and x-1.
						bool full = saveData.Playfield.Values[y-1][x-1];
						if (full) {
							playfield.Grid.Fill(new Point(x, y));
						} else {
							playfield.Grid.Clear(new Point(x, y));
						}
					}
					// Each row's gap is restored along with its cells.
					playfield.LoadGapToRow(saveData.RowGaps[y-1], y);
				}
			}
			if (saveData.VelocityField != null) {
				playfield.VelocityField = saveData.VelocityField;
			}
			if (saveData.PressureField != null) {
				playfield.PressureField = saveData.PressureField;
			}
			if (saveData.ColorField != null) {
				playfield.ColorField = saveData.ColorField;
			}
			renderer.RestoreFromSaveWithPaletteColorIndex(saveData.Palette, saveData.CloudColorIndex);
			// Assigned through the property so the world matrix and listeners match the saved
			// offset.
			VerticalOffset = saveData.VerticalOffset;
			
			// The intro is turned off because a resumed round should not replay it.
			renderer.IntroEnabled = false;
			
			playfield.Grid.UpdateCellNeighbors();
			
			// Pieces
			if (saveData.TetrominoBag != null) {
				tetrominoBag = saveData.TetrominoBag;
			}
			// Only the shape is saved, so the success and fail paths are generated again against
			// the restored grid.
			SetNextTetrominoToShape(saveData.NextTetromino);
			if (saveData.FallingPieces != null) {
				fallingPieces.AddRange(saveData.FallingPieces);
			}
			// Restored pieces are linked to this playfield and drawn again.
			foreach (Piece piece in fallingPieces) {
				piece.SetPlayfield(playfield);
				renderer.AddPiece(piece);
			}
			currentFallingPiece = saveData.CurrentFallingPiece;
			clearingState = saveData.ClearingState;
			
			// Clear active
			ActivateTetromino(null);
			
			// Hints
			ClearHints();
			
			// Gold
			if (saveData.GoldTetromino != null) {
				// Shape, rotation and position are copied onto the existing goldTetromino, and a
				// new gold piece is built from them.
				SetGoldTetrominoRotationTo(saveData.GoldTetromino.Shape, saveData.GoldTetromino.Rotation, saveData.GoldTetromino.Position);
				playfield.Grid.MarkGoldTetromino(goldTetromino);
			}
			
			// Level
			level = saveData.Level;
			linesForLevelLeft = saveData.LinesForLevelLeft;
			
			// Time
			time = saveData.Time;
			timingStarted = saveData.TimingStarted;
			
			// Score
			lines = saveData.Lines;
			score = saveData.Score;
			combo = saveData.Combo;
			tetrominosMined = saveData.TetrominosMined;
			
			// Score backToBack
			backToBack4Lines = saveData.BackToBack4Lines;
			backToBackSpecial = saveData.BackToBackSpecial;
			
			// Reset game screen UI
			RaiseScoreChanged();
			RaiseRowsChanged();
			RaiseLevelChanged();
			RaiseNextTetrominoChanged();
			
			// Statistics
			if (saveData.Statistics != null) {
				statistics = saveData.Statistics;
			} else {
				statistics = new Statistics();
			}
			
			// Song
			if (saveData.CurrentSong != null) {
				// The saved song resumes at its saved position. With no saved song, music is
				// turned off.
				Music.ResumeSongAtPosition(saveData.CurrentSong, saveData.CurrentSongPosition);
			} else {
				Music.MusicEnabled(false);
			}
			
			// Update
			Pause();
			
			// Setup Player
			RaiseGameReset();
			
			// Needs to set to null so that it doesn't save as new game
			saveData = null;
			
			// Display pause
			hud.DisplayPause(true);
		}
		/// <summary>
		/// Returns null once the round is finished, so a game-over state is never saved. The active
		/// piece and hints are not saved, because they come from the player's input.
		/// </summary>
		public override SaveData CreateSaveData()
		{
			if (finished) {
				return null;
			}
			
			SaveData save = base.CreateSaveData();
			
			// Playfield
			save.Playfield = new Field<bool>(playfield.Height, playfield.Width);
			// Mirrors the loading loop in SetUpSavedGameState: cells go into 0-based arrays and
			// gaps are appended in row order from row 1.
			for (int y = 1; y <= playfield.Height; y++) {
				save.RowGaps.Add(playfield.Grid.Rows[y].Gap);
				for (int x = 1; x <= playfield.Width; x++) {
					save.Playfield.Values[y-1][x-1] = playfield.Grid.Cells[y][x].Full;
				}
			}
			save.VelocityField = playfield.VelocityField;
			save.PressureField = playfield.PressureField;
			save.ColorField = playfield.ColorField;
			renderer.SaveToData(save);
			save.VerticalOffset = verticalOffset;
			
			// Pieces
			save.TetrominoBag = tetrominoBag;
			// Only the shape of the next tetromino is saved, since its paths depend on the grid
			// and are rebuilt on load.
			save.NextTetromino = tetrominoSelection.Tetromino.Shape;
			save.FallingPieces = fallingPieces;
			save.CurrentFallingPiece = currentFallingPiece;
			save.ClearingState = clearingState;
			// ActivePiece and ActivePath should be generated by the gameplay...
			
			// Gold
			save.GoldTetromino = goldTetromino;
			
			// Level
			save.Level = level;
			save.LinesForLevelLeft = linesForLevelLeft;
			
			// Time
			save.Time = time;
			save.TimingStarted = timingStarted;
			
			// Score
			save.Lines = lines;
			save.Score = score;
			save.Combo = combo;
			save.TetrominosMined = tetrominosMined;
			
			// Score backToBack
			save.BackToBack4Lines = backToBack4Lines;
			save.BackToBackSpecial = backToBackSpecial;
			
			// Statistics
			save.Statistics = statistics;
			
			// Song
			save.CurrentSong = Music.CurrentSong();
			// The song and its position are saved so that SetUpSavedGameState can resume it.
			save.CurrentSongPosition = Music.CurrentSongPosition();
			
			// Done
			return save;
		}
		#endregion
		#region State Changing Methods
		/// <summary>
		/// Repeated calls do nothing. Music is turned off only on the first call.
		/// </summary>
		public void Pause()
		{
			if (paused) {
				return;
			}
			
			paused = true;
			
			// Silence
			Music.MusicEnabled(false);
		}
		/// <summary>
		/// Asks the generator for the next selection from the grid, the bag and generatorThreshold.
		/// A null result means no selection is possible and ends the game.
		/// </summary>
		public virtual void SelectNextTetromino()
		{
			SetNextTetrominoSelectionTo(Generator.SelectNextTetrominoOnGridFromBagThreshold(playfield.Grid, tetrominoBag, generatorThreshold));
			
			if (tetrominoSelection != null) {
				// The chosen tetromino is taken out of the bag, so the bag's next draws exclude
				// it.
				tetrominoBag.RemoveTetromino(tetrominoSelection.Tetromino);
			} else {
				EndGame();
			}
		}
		/// <summary>
		/// Every change of the next selection, including a change to null, raises
		/// NextTetrominoChanged.
		/// </summary>
		public void SetNextTetrominoSelectionTo(TetrominoSelection selection)
		{
			tetrominoSelection = selection;
			RaiseNextTetrominoChanged();
		}
		/// <summary>
		/// Builds a selection for a given shape by generating its successful and failing paths on
		/// the current grid.
		/// </summary>
		public void SetNextTetrominoToShape(TetrominoShape shape)
		{
			// Create a tetromino
			Tetromino tetromino = new Tetromino();
			tetromino.Shape = shape;
			
			// Generate paths
			List<TetrominoPath> success = new List<TetrominoPath>();
			List<TetrominoPath> fails = new List<TetrominoPath>();
			
			Generator.GeneratePathsForTetrominoOnGridSuccessesFails(tetromino, playfield.Grid, success, fails);
			
			// Set as next mino
			SetNextTetrominoSelectionTo(new TetrominoSelection(tetromino, success, fails));
		}
		/// <summary>
		/// Moves the gold tetromino to a new shape, rotation and position, rebuilds its piece and
		/// raises GoldTetrominoChanged. goldTetromino must already exist.
		/// </summary>
		public void SetGoldTetrominoRotationTo(TetrominoShape shape, TetrominoRotation rotation, Point position)
		{
			// The old gold cells are unmarked only when a gold piece exists, because before the
			// first setup nothing is marked. The caller marks the new cells afterwards.
			if (goldPiece != null) {
				playfield.Grid.UnmarkGoldTetromino(goldTetromino);
			}
			
			goldTetromino.position.X = position.X;
			goldTetromino.position.Y = position.Y;
			goldTetromino.Shape = shape;
			goldTetromino.Rotation = rotation;
			
			TetrominoPath goldPath = TetrominoPath.TetrominoPathStart(goldTetromino);
			goldPiece = new Piece(goldPath, playfield, DisplayLevel);
			// Green is used only when boundaries are animated and the theme has ChristmasEdge;
			// otherwise the gold piece is white.
			if (PerformanceProfile.AnimateBoundaries && renderer.Theme.ChristmasEdge) {
				goldPiece.PaintTo(Color.ForestGreen);
			} else {
				goldPiece.PaintTo(Color.White);
			}
			renderer.SetGoldPiece(goldPiece);
			
			RaiseGoldTetrominoChanged();
		}
		/// <summary>
		/// Picks a random gold shape, rotation and column, and places the tetromino four rows above
		/// the higher of the grid's empty height and the revealed height. Example: EmptyHeight 10
		/// and revealed height 12.5 give Max(14, 16.5), and the int cast puts it at row 16.
		/// </summary>
		public void SetGoldTetromino()
		{
			SetGoldTetrominoRotationTo((TetrominoShape)Random.IntLessThan(4), (TetrominoRotation)Random.IntLessThan((int)TetrominoRotation.All), new Point(Random.IntLessThan(playfield.Width-4)+1, (int)Math.Max(playfield.Grid.EmptyHeight+4, renderer.RevealedPlayfieldHeight+4)));
		}
		/// <summary>
		/// Replaces the active piece with one for the given path, or clears it when the path is
		/// null. The same path object activated again returns early without sound or events.
		/// </summary>
		public void ActivateTetromino(TetrominoPath tetrominoPath)
		{
			if (activePiece != null) {
				if (tetrominoPath == activePiece.Path) {
					return;
				}
				renderer.RemovePiece(activePiece);
				activePiece = null;
			}
			
			if (tetrominoPath != null) {
				// The piece gets DisplayLevel only while nothing is falling, and 0 otherwise.
				activePiece = Piece.PieceFromTetrominoPathPlayfieldDisplayLevel(tetrominoPath, playfield, fallingPieces.Count == 0 ? DisplayLevel : 0);
				activePiece.UpdateRowOffset();
				
				// A path starting on the gold tetromino is painted white and flagged Gold, with
				// its own touch sound.
				if (tetrominoPath.Start.Equals(goldTetromino)) {
					activePiece.PaintTo(Color.White);
					activePiece.Gold = true;
					SoundEffects.PlaySoundForEvent(SoundEvent.GoldMinoTouch);
				} else {
					if (renderer.Theme.ChristmasEdge) {
						activePiece.PaintTo(Color.White);
					}
					// Maps the start column to a stereo pan. With width 10, column 0 gives
					// (0+1-5)/5 = -0.8 and a pan of -0.64, and column 8 gives 0.8 and a pan of
					// 0.64.
					float position = tetrominoPath.Start.Position.X + 1 - playfield.Width * 0.5f;
					position /= playfield.Width * 0.5f;
					SoundEffects.PlayMinoTouchAt(position * 0.8f);
				}
				
				renderer.AddPiece(activePiece);
			}
			RaiseActiveTetrominoChanged();
		}
		/// <summary>
		/// Shows or hides the piece for a path that cannot be placed. The field
		/// currentFailTetromino always takes the argument, even when the method returns early.
		/// </summary>
		public void ActivateFailTetromino(TetrominoPath tetrominoPath)
		{
			currentFailTetromino = tetrominoPath;
			
			if (tetrominoPath != null) {
				// The same start as the current fail piece changes nothing, so the sound does not
				// repeat while the touch stays put.
				if ((failPiece != null) && (tetrominoPath.Start.Equals(failPiece.Path.Start))) {
					return;
				}
				
				float position = tetrominoPath.Start.Position.X + 1 - playfield.Width * 0.5f;
				position /= playfield.Width * 0.5f;
				SoundEffects.PlaySoundForEventPan(SoundEvent.FailTouch, position * 0.8f);
				if (failPiece != null) {
					  // Stay...
					if ((tetrominoPath.Start is FailTetromino) && (failPiece.Tetromino is FailTetromino))
					{
						// When both the old and new starts are FailTetromino, the piece is moved
						// to the new cell instead of being rebuilt, which keeps the hints and the
						// animation state.
						failPiece.Tetromino.position.X = tetrominoPath.Start.Position.X;
						failPiece.Tetromino.position.Y = tetrominoPath.Start.Position.Y;
						// Fix it
						failPiece.UpdateWorldMatrix();
						return;
					}
					failPiece = null;
					renderer.SetFailPiece(null);
					ClearFailHints();
				}
				failPiece = Piece.PieceFromTetrominoPathPlayfieldDisplayLevel(tetrominoPath, playfield, DisplayLevel);
				failPiece.Fail = true;
				renderer.SetFailPiece(failPiece);
				
				// Animation turns on only when the same path object is activated twice in a row.
				// Any other path leaves it off.
				animateFailTetromino = false;
				if (tetrominoPath == lastFailTetromino) {
					animateFailTetromino = true;
				}
				lastFailTetromino = tetrominoPath;
			} else if ((failPiece != null) && (!animateFailTetromino)) {
				// With no path, the piece is removed at once only if it is not animating. An
				// animating piece is removed by UpdateElementsWithGameTime when its path has run
				// out.
				failPiece = null;
				renderer.SetFailPiece(null);
				ClearFailHints();
			}
		}
		#endregion
		#region Visual Feedback
		/// <summary>
		/// Shows the line count, the word LINE or LINES, the pattern description with its echo, and
		/// the points around the playfield's horizontal centre, placed from baseRef plus the
		/// pattern's height offsets.
		/// </summary>
		private void ShowTextForLineClearBaseRefPointsMultiplier(LineClearPattern pattern, int baseRef, int points, int multiplier)
		{
			if (!displayPoints) {
				return;
			}
			
			// Text is the per-line points times the multiplier, and the combo is shown as a
			// suffix. Example: level 2, two lines and combo 3 give 200 × 4 = "800 x 3", while the
			// score itself rises by 2400.
			string pointsText = string.Format("{0}", points * multiplier);
			if (combo > 1) {
				pointsText = string.Format("{0} x {1}", pointsText, combo);
			}
			
			ShowTextAtPositionStyleDelay(string.Format("{0}", pattern.LinesCleared), new Vector3(playfield.Width * 0.5f + 0.2f, baseRef + pattern.CountHeight + 0.2f, 0.0f), TextStyle.Number, 0.0f);
			ShowTextAtPositionStyleDelay(pattern.LinesCleared > 1 ? "LINES" : "LINE", new Vector3(playfield.Width * 0.5f + 0.5f, baseRef + pattern.CountHeight + 0.2f, 0.0f), TextStyle.Lines, 0.0f);
			// Cool points.
			ShowTextAtPositionStyleDelay(pattern.DescriptionUppercase, new Vector3(playfield.Width * 0.5f + 1.0f, baseRef + pattern.DescriptionHeight + 0.4f, 0.0f), TextStyle.DescriptionEcho, 0.15f);
			// Delays are staggered (0, 0.15, 0.2, then 0.8), so the count appears first, then the
			// description, then the points.
			ShowTextAtPositionStyleDelay(pattern.Description, new Vector3(playfield.Width * 0.5f + 1.0f, baseRef + pattern.DescriptionHeight + 0.5f, 0.0f), TextStyle.Description, 0.2f);
			// Combo AND cool points.
			if (combo > 1) {
				// With a combo, the combo name takes the upper slot and the points move 0.9 lower.
				// Without one, the points take the combo name's slot.
				ShowTextAtPositionStyleDelay(LineClearPattern.NameForCombo(combo), new Vector3(playfield.Width * 0.5f + 1.0f, baseRef + pattern.DescriptionHeight - 0.4f, 0.0f), TextStyle.Description, 0.8f);
				ShowTextAtPositionStyleDelay(pointsText, new Vector3(playfield.Width * 0.5f + 1.0f, baseRef + pattern.DescriptionHeight - 1.3f, 0.0f), TextStyle.Points, 0.8f);
			} else {
				// points to center, points free to go
				ShowTextAtPositionStyleDelay(pointsText, new Vector3(playfield.Width * 0.5f + 1.0f, baseRef + pattern.DescriptionHeight - 0.4f, 0.0f), TextStyle.Points, 0.8f);
			}
			
		}
		private void ShowPointsForTetrominoAlignToTopMultiplierPointsSpecial(Tetromino tetromino, bool alignToTop, int multiplier, int points, bool special)
		{
			Point position = tetromino.Position;
			Vector2 massCenter = tetromino.MassCenter;
			
			// With alignToTop, the text sits four rows above the tetromino's position; otherwise
			// it sits at the tetromino's mass centre.
			Vector3 screenPoint = new Vector3(position.X + massCenter.X, position.Y + (alignToTop ? 4 : massCenter.Y), 0.0f);
			string pointsText = string.Format("{0}", points * multiplier);
			ShowTextAtPositionStyleDelay(pointsText, screenPoint, special ? TextStyle.Gold : TextStyle.Points, 0.0f);
		}
		private void ShowPointsForGapAtMultiplierPointsSpecial(float y, int multiplier, int points, bool special)
		{
			// Places the text at the playfield's horizontal centre plus one, at the given height.
			Vector3 screenPoint = new Vector3(playfield.Width * 0.5f + 1.0f, y, 0.0f);
			string pointsText = string.Format("{0}", points * multiplier);
			ShowTextAtPositionStyleDelay(pointsText, screenPoint, special ? TextStyle.Gold : TextStyle.Points, 0.0f);
		}
		public Vector3 TransformWorldCoordinateToScreen(Vector3 worldPosition)
		{
			// Projects through the renderer's camera with playfieldWorld as the world matrix, so
			// results follow the current vertical offset.
			return GraphicsDevice.Viewport.Project(worldPosition, renderer.Camera.Projection, renderer.Camera.View, playfieldWorld);
		}
		public Vector3 TransformScreenCoordinateToGui(Vector3 screenPosition)
		{
			return Vector3.Transform(screenPosition, screenToGui);
		}
		public Vector3 TransformWorldCoordinateToGui(Vector3 worldPosition)
		{
			return TransformScreenCoordinateToGui(TransformWorldCoordinateToScreen(worldPosition));
		}
		/// <summary>
		/// Shows one floating label. It projects the world point to GUI space, styles the label,
		/// then fades it in, holds it, fades it out and removes it from Screen.Subviews, while it
		/// grows to 1.5× and drifts up.
		/// </summary>
		private void ShowTextAtPositionStyleDelay(string text, Vector3 worldPosition, TextStyle style, float delay)
		{
			Vector3 screenPosition = TransformWorldCoordinateToScreen(worldPosition);
			Vector3 guiPosition = Vector3.Transform(screenPosition, screenToGui);
			
			AMLabel pointsDisplay = null;
			// Reuses a pooled label when one is available; otherwise it creates a new one.
			if (labelPool.HasElements) {
				pointsDisplay = labelPool.ElementFromPool();
			} else {
				pointsDisplay = new AMLabel(Game, talroDor.SpriteBatch);
			}
			
			pointsDisplay.X = guiPosition.X;
			// The label starts 2 GUI units below the projected point, and the Y animation at the
			// end moves it back onto that point.
			pointsDisplay.Y = guiPosition.Y + 2.0f;
			pointsDisplay.Text = text;
			pointsDisplay.Font = dominicanBlackGlowSmall;
			pointsDisplay.HorizontalAlign = HorizontalAlign.Center;
			pointsDisplay.VerticalAlign = VerticalAlign.Middle;
			// The label starts invisible, and the opacity animation brings it in after the delay.
			pointsDisplay.Opacity = 0.0f;
			
			// Default timings are used unless the style changes them below.
			float fadeDuration = 0.5f;
			
			float opacityTo = 1.0f;
			
			float scaleTo = 1.5f;
			float scaleDuration = 0.5f;
			
			// Styles that set VerticalAlign.Custom also set an origin as a fraction of the label's
			// size, which places the baseline near the projected point.
			switch (style) {
				case TextStyle.Gold:
					pointsDisplay.FontSize = 3.6f;
					fadeDuration = 1.0f;
					pointsDisplay.Font = dominicanWhiteGlow;
					break;
				
				case TextStyle.Number:
					pointsDisplay.VerticalAlign = VerticalAlign.Custom;
					pointsDisplay.HorizontalAlign = HorizontalAlign.Right;
					pointsDisplay.FontSize = 7.0f;
					pointsDisplay.Font = dominicanBlackGlow;
					pointsDisplay.SetOriginByPercentageOfWidthHeight(0.0f, 0.734f);
					break;
				
				case TextStyle.Lines:
					pointsDisplay.VerticalAlign = VerticalAlign.Custom;
					pointsDisplay.HorizontalAlign = HorizontalAlign.Left;
					pointsDisplay.FontSize = 3.0f;
					pointsDisplay.SetOriginByPercentageOfWidthHeight(0.0f, 0.725f);
					break;
				
				case TextStyle.Points:
					pointsDisplay.VerticalAlign = VerticalAlign.Custom;
					pointsDisplay.FontSize = 3.0f;
					pointsDisplay.SetOriginByPercentageOfWidthHeight(0.0f, 0.725f);
					break;
				
				case TextStyle.Description:
					pointsDisplay.FontSize = 2.2f;
					break;
				
				case TextStyle.DescriptionEcho:
					// The echo fades in only to 20% opacity, in the white font.
					opacityTo = 0.2f;
					pointsDisplay.Font = dominicanWhiteGlow;
					pointsDisplay.FontSize = 3.0f;
					break;
			}
			
			// The fade-in always takes 0.5 s after the delay, whatever the style. Its completion
			// starts the fade-out over fadeDuration, and when that ends the label is unloaded,
			// loses its handlers and leaves the screen.
			pointsDisplay.OpacityAnimation.AnimateToDurationDelayTransitionCompletion(opacityTo,
			                                                                          0.5,
			                                                                          delay,
			                                                                          TransitionCurve.EaseOutQuad,
			                                                                          delegate (bool completed) {
			                                                                          	pointsDisplay.OpacityAnimation.AnimateToDurationTransitionCompletion(0.0f,
			                                                                          	                                                                     fadeDuration,
			                                                                          	                                                                     TransitionCurve.EaseInQuad,
			                                                                          	                                                                     delegate(bool cpl){
			                                                                          	                                                                     	pointsDisplay.Unload();
			                                                                          	                                                                     	pointsDisplay.RemoveAllEventHandlers(true);
			                                                                          	                                                                     	Screen.Subviews.Remove(pointsDisplay);
			                                                                          	                                                                     });
			                                                                          });
			pointsDisplay.ScaleAnimation.AnimateToDurationDelayTransitionCompletion(scaleTo,
			                                                                        scaleDuration,
			                                                                        delay,
			                                                                        TransitionCurve.EaseOutQuad);
			// The upward drift starts after 60% of the scale animation and lasts 0.2 s plus
			// fadeDuration.
			pointsDisplay.YAnimation.AnimateToDurationDelayTransitionCompletion((int)guiPosition.Y, 0.2f+fadeDuration, delay + scaleDuration * 0.6f, TransitionCurve.EaseInQuad);
			
			// When the label fits on screen, one that would start too close to an edge slides
			// inward to a tenth of its half-width from the left, or 1.1 half-widths from the
			// right.
			float pointsWidth = pointsDisplay.Width * 0.5f;
			if (pointsWidth * 2.0f < Screen.Width) {
				if (pointsDisplay.X < pointsWidth * 0.1f) {
					pointsDisplay.XAnimation.AnimateToDurationDelayTransitionCompletion(pointsWidth * 0.1f, 0.5f+fadeDuration, delay, TransitionCurve.EaseOutQuad);
				}
				if (pointsDisplay.X > Screen.Width - pointsWidth * 1.1f) {
					pointsDisplay.XAnimation.AnimateToDurationDelayTransitionCompletion(Screen.Width - pointsWidth * 1.1f, 0.5f+fadeDuration, delay, TransitionCurve.EaseOutQuad);
				}
			}
			// The label is drawn only once it has been added to the screen's subviews.
			Screen.Subviews.Add(pointsDisplay);
		}
		#endregion
		#region Main Loop
		/// <summary>
		/// Stores this round's statistics before the reset clears them, then resets the renderer
		/// and shows an interstitial.
		/// </summary>
		public virtual void Restart()
		{
			UpdateStatisticFromCurrentGameplay();
			SetUpInitialGameState();
			renderer.UpdatePlayfield();
			renderer.Reset();
			TalroDor.ShowInterstitial("gameplayrestart");
		}
		/// <summary>
		/// Does nothing while paused or after the renderer has been released. The order is: time,
		/// player input, piece animation, base update, achievement reporting.
		/// </summary>
		public override void Update(GameTime gameTime)
		{
			if (paused || renderer == null) {
				return;
			}
			
			// Timing
			if (timingStarted) {
				// Time advances by the frame's elapsed seconds, and TimeChanged is raised every
				// frame while timing runs.
				time += gameTime.ElapsedGameTime.TotalSeconds;
				
				RaiseTimeChanged();
			}
			
			// Update Player
			UpdateInputWithGameTime(gameTime);
			
			// Update Active tetromino
			UpdateElementsWithGameTime(gameTime);
			
			base.Update(gameTime);
			UpdateAchievements();
		}
		/// <summary>
		/// Reads released touches in the screen's top-left 200 × 50 strip, split into 50-pixel
		/// columns. Example: a release at X 120 is column 2 and adds 10 lines, and column 0 resets
		/// the vertical offset.
		/// </summary>
		private void InputCheats()
		{
			List<TouchLocation> touchQueue = TouchPanelHelper.GetState();
			
			foreach(TouchLocation touch in touchQueue) {
				if (touch.State == TouchLocationState.Released) {
					if ((touch.Position.Y < 50.0f) && (touch.Position.X < 200.0f )) {
						int index = (int)(touch.Position.X / 50.0f);
						switch (index) {
							
							case 0:
								VerticalOffset = 0.0f;
								break;
							
							case 2:
								lines += 10;
								RaiseRowsChanged();
								break;
							
						}
					}
				}
			}
		}
		/// <summary>
		/// Applies the placement the player chose this frame, if any. It turns the path into a
		/// falling piece, handles gold, writes the path into the grid, scores the cleared lines and
		/// levels, then selects the next tetromino.
		/// </summary>
		public virtual void UpdateInputWithGameTime(GameTime gameTime)
		{
			TetrominoPath tetrominoPath = player.SelectTetrominoToMine();
			if (tetrominoPath != null) {
				// Timing
				timingStarted = true;
				bool leveledUp = false;
				
				// Prepare Animation
				Piece fallingPiece;
				// If the chosen path is the active one, its piece becomes the falling piece;
				// otherwise a new piece is built for the path.
				if (tetrominoPath == activePiece.Path) {
					fallingPiece = activePiece;
					renderer.AddPiece(activePiece);
					fallingPieces.Add(activePiece);
				} else {
					fallingPiece = Piece.PieceFromTetrominoPathPlayfieldDisplayLevel(tetrominoPath, playfield, fallingPieces.Count == 0 ? DisplayLevel : 0);
					if (tetrominoPath.Start.Equals(goldTetromino)) {
						fallingPiece.PaintTo(Color.White);
						fallingPiece.Gold = true;
						SoundEffects.PlaySoundForEvent(SoundEvent.GoldMinoTouch);
					}
					renderer.AddPiece(fallingPiece);
					fallingPieces.Add(fallingPiece);
				}
				
				// With the ChristmasEdge theme, every falling piece is painted white, gold or not.
				if (renderer.Theme.ChristmasEdge) {
					fallingPiece.PaintTo(Color.White);
				}
				
				// Hints stop showing once a placement is made.
				if (hintPieces.Count > 0) {
					ClearHints();
				}
				
				// Clear active tetromino
				ActivateTetromino(null);
				
				// The path's start node is the tetromino whose cells are written into the grid and
				// tested against the gold.
				Tetromino tetromino = tetrominoPath.Start;
				
				// Spec achievements
				goldDestroyed = false;
				// Number of cells shared with the gold tetromino. Four means the whole gold shape
				// was mined, which earns the bonus; any overlap at all destroys the gold piece and
				// places a new one.
				int goldIntersection = tetromino.IntersectsTetromino(goldTetromino);
				if (goldIntersection == 4) {
					RaiseGoldTetrominoMined();
					
					statistics.GoldShapesMined[(int)tetromino.Shape]++;
					UpdateSpecialCount();
					
					// The bonus scales with level: level 2 gives 3200 points.
					int pts = level * 1600;
					ShowPointsForTetrominoAlignToTopMultiplierPointsSpecial (goldTetromino, true, 1, pts, true);
					score += pts;
					RaiseScoreChanged();
					
					// Counted only on a full gold mine, so the unlocks fire at exactly 3, 5, 7 and
					// 9.
					backToBackSpecial++;
					if (recordScores) {
						TalroDor.UnlockAchievement("ACHIEVEMENT_ID_SPECIAL_UNITY");
						
						if (backToBackSpecial == 3) {
							TalroDor.UnlockAchievement("ACHIEVEMENT_ID_SPECIAL_UNITY3");
						} else if (backToBackSpecial == 5) {
							TalroDor.UnlockAchievement("ACHIEVEMENT_ID_SPECIAL_UNITY5");
						} else if (backToBackSpecial == 7) {
							TalroDor.UnlockAchievement("ACHIEVEMENT_ID_SPECIAL_UNITY7");
						} else if (backToBackSpecial == 9) {
							TalroDor.UnlockAchievement("ACHIEVEMENT_ID_SPECIAL_UNITY9");
						}
					}
				}
				// Spec
				if (goldIntersection > 0) {
					// goldDestroyed stops RowFloatedOnGridEventArgs from shifting the new gold
					// piece during this turn's grid change.
					goldDestroyed = true;
					SetGoldTetromino();
				}
				
				// Merge Active tetromino to Playfield Grid
				int lineClearSignature;
				int lineClearSignatureBaseRef;
				// Writes the tetromino into the grid and returns the clear signature and the base
				// row, which LineClearPattern turns into a line count and into the positions of
				// the score text.
				playfield.MineReturnClearSignatureBaseRef(tetromino, out lineClearSignature, out lineClearSignatureBaseRef);
				
				// Get Pattern for Signature
				LineClearPattern pattern = LineClearPattern.PatternForSignature(lineClearSignature);
				int linesRemoved = pattern.LinesCleared;
				statistics.BlockShapesMined[(int)tetromino.Shape]++;
				// Before refreshing anything
				tetrominosMined++;
				// Hook for subclasses, called after the mined count rises but before the grid
				// refresh, achievements and scoring.
				AfterTetrominoMined(linesRemoved);
				
				// Mask Playfield for Renderer
				playfield.Grid.UpdateCellNeighbors();
				// Update Playfield on Renderer
				renderer.UpdatePlayfield();
				
				// Update Gold
				if (goldPiece != null) {
					// A gold piece that survived only follows its row's offset. A new one has its
					// cells marked on the updated grid.
					if (!goldDestroyed) {
						goldPiece.UpdateRowOffset();
					} else {
						playfield.Grid.MarkGoldTetromino(goldTetromino);
					}
				}
				
				// Achievements
				if (recordScores) {
					// Orphans of a standard shape (below Fail) unlock that shape's achievement,
					// and special orphans unlock one more.
					foreach (Orphan orphan in playfield.Orphans) {
						if (orphan.Shape < TetrominoShape.Fail) {
							switch (orphan.Shape) {
								case TetrominoShape.I:
									TalroDor.UnlockAchievement("ACHIEVEMENT_ID_I_MINO");
									break;
								
								case TetrominoShape.J:
									TalroDor.UnlockAchievement("ACHIEVEMENT_ID_J_MINO");
									break;
								
								case TetrominoShape.L:
									TalroDor.UnlockAchievement("ACHIEVEMENT_ID_L_MINO");
									break;
								
								case TetrominoShape.O:
									TalroDor.UnlockAchievement("ACHIEVEMENT_ID_O_MINO");
									break;
								
								case TetrominoShape.S:
									TalroDor.UnlockAchievement("ACHIEVEMENT_ID_S_MINO");
									break;
								
								case TetrominoShape.T:
									TalroDor.UnlockAchievement("ACHIEVEMENT_ID_T_MINO");
									break;
								case TetrominoShape.Z:
									TalroDor.UnlockAchievement("ACHIEVEMENT_ID_Z_MINO");
									break;
							}
							if (orphan.Special) {
								TalroDor.UnlockAchievement("ACHIEVEMENT_ID_QUADRUPLE_UNITY");
							}
						}
					}
				}
				
				// Score for Lines Cleared
				if (linesRemoved > 0) {
					// The combo rises before scoring, so a first clear uses combo 1.
					combo++;
					
					// Track statistics, before lines left.
					statistics.SimultaneousLinesCleared[linesRemoved]++;
					
					if (recordScores) {
						// backToBack4Lines is reset to 0 when the signature is not 15, and only
						// while recordScores is on.
						if (lineClearSignature == 15) {
							TalroDor.UnlockAchievement("ACHIEVEMENT_ID_QUADRUPLE_UNITY_CLEAR");
							backToBack4Lines++;
							if (backToBack4Lines == 3) {
								TalroDor.UnlockAchievement("ACHIEVEMENT_ID_QUADRUPLE_UNITY3");
							} else if (backToBack4Lines == 5) {
								TalroDor.UnlockAchievement("ACHIEVEMENT_ID_QUADRUPLE_UNITY5");
							} else if (backToBack4Lines == 7) {
								TalroDor.UnlockAchievement("ACHIEVEMENT_ID_QUADRUPLE_UNITY7");
							} else if (backToBack4Lines == 9) {
								TalroDor.UnlockAchievement("ACHIEVEMENT_ID_QUADRUPLE_UNITY9");
							}
						} else {
							// If it was not a four line clear, reset accumulator
							backToBack4Lines = 0;
						}
						if (lineClearSignature == 9) {
							TalroDor.UnlockAchievement("ACHIEVEMENT_ID_TRIPODI");
						}
						if (lineClearSignature == 5) {
							TalroDor.UnlockAchievement("ACHIEVEMENT_ID_DOUBLE_CLEARS");
						}
						// Combo unlocks need displayPoints as well as recordScores, and only
						// combos 2 to 7 have one.
						if (displayPoints && (combo >= 2) && (combo <= 7)) {
							switch (combo) {
								case 2:
									TalroDor.UnlockAchievement("ACHIEVEMENT_ID_COMBO_HIT");
									break;
								
								case 3:
									TalroDor.UnlockAchievement("ACHIEVEMENT_ID_COMBO_BREAKER");
									break;
								
								case 4:
									TalroDor.UnlockAchievement("ACHIEVEMENT_ID_COMBO_FIEND");
									break;
									
								case 5:
									TalroDor.UnlockAchievement("ACHIEVEMENT_ID_COMBO_BLAST_MAIN");
									break;
								
								case 6:
									TalroDor.UnlockAchievement("ACHIEVEMENT_ID_COMBO_BLITZ");
									break;

								case 7:
									TalroDor.UnlockAchievement("ACHIEVEMENT_ID_COMBO_ALERT");
									break;
	
							}
						}
						// Row 1 being full except for its gutter unlocks an achievement. A clear
						// made while the clearing state is not Normal unlocks another.
						if (playfield.Grid.Rows[1].fullExceptGutter) {
							TalroDor.UnlockAchievement("ACHIEVEMENT_ID_ROOF");
						}
						if (clearingState != GameplayClearingState.Normal) {
							TalroDor.UnlockAchievement("ACHIEVEMENT_ID_CRUNCH_MODE");
						}
					}
					
					// Sound and Combo
					SoundEffects.PlayClearLineCombo(linesRemoved, combo);
					
					// Points are level × 100 × multiplier × combo. Example: level 3, two lines and
					// combo 2 give 300 × 4 × 2 = 2400.
					int lineBasePoints = level * 100;
					int multiplier = scoreTable[linesRemoved];
					score += lineBasePoints * multiplier * combo;
					ShowTextForLineClearBaseRefPointsMultiplier(pattern, lineClearSignatureBaseRef, lineBasePoints, multiplier);
					
					// Lines appeared onscreen
					lines += linesRemoved;
					// At most one level per clear, because linesPerLevel is added once. Example: 2
					// left and 3 cleared give -1, so the level rises and 9 are left.
					linesForLevelLeft -= linesRemoved;
					// Level
					if (linesForLevelLeft <= 0) {
						level++;
						leveledUp = true;
						linesForLevelLeft += linesPerLevel;
						
						// Renderer
						renderer.LevelUp();
						
						RaiseLevelChanged();
					}
					
					// Clear lines
					if (playfield.NeedsToClear) {
						// Actions after tetromino merges
						EnterClearingState(GameplayClearingState.Waiting);
						// The contraction is deferred: clearingState becomes Waiting, and Active
						// begins only when this piece passes row 0.
						SoundEffects.PlaySoundForEvent(SoundEvent.Contract);
					}
					
					// Anything that was dropping should also contract
					fallingPiece.DidClearLines = true;
					// Every falling piece, including the one just added, moves down by the cleared
					// count, matching the offset increase below.
					foreach (Piece falling in fallingPieces) {
						falling.OffsetBy(-linesRemoved);
					}
					
					// Apply lines transformations to position
					// rather than to matrix
					VerticalOffset += linesRemoved;
					
					// Push
					int highestPieceOnPlayfield = (int)(BottomOffset - 0.6f);
					// highestPieceOnPlayfield is BottomOffset - 0.6 truncated (4.3 gives 3), and
					// pushHeight can only be lowered here.
					pushHeight = Math.Min(pushHeight, highestPieceOnPlayfield);
					
					// Notify
					RaiseScoreChanged();
					RaiseRowsChanged();
				} else {
					// Break combo
					combo = 0;
				}
				
				// Select next tetromino
				SelectNextTetromino();
				
				// Game over applies here
				if (tetrominoSelection == null) {
					// A null selection means SelectNextTetromino has already run EndGame, so no
					// save is made.
					return;
				}
				
				// Kingdom for a saving thread
				if (leveledUp) {
					// The game is saved only on a level-up.
					talroDor.SaveGameData();
				}
			}
		}
		/// <summary>
		/// Per-frame animation and physics: paint the active, waiting, hint and fail pieces, move
		/// falling pieces along their paths, contract cleared rows, then lower the playfield and
		/// smooth pushHeight.
		/// </summary>
		public void UpdateElementsWithGameTime(GameTime gameTime)
		{
			
			// Animate Active Tetromino
			if (activePiece != null) {
				activePiece.PaintWithElapsed((float)gameTime.ElapsedGameTime.TotalSeconds);
			}
			
			// Animate Falling Tetromino
			int index;
			Piece piece;
			// Pieces after currentFallingPiece are waiting their turn, so they are painted but not
			// moved.
			for (index = currentFallingPiece+1; index < fallingPieces.Count; index++) {
				piece = fallingPieces[index];
				piece.PaintWithElapsed((float)gameTime.ElapsedGameTime.TotalSeconds);
			}
			
			// Animate Hints
			foreach (Piece hintPiece in hintPieces) {
				hintPiece.HintWithElapsed((float)gameTime.ElapsedGameTime.TotalSeconds);
			}
			foreach (Piece hintPiece in failHintPieces) {
				hintPiece.FailWithElapsed((float)gameTime.ElapsedGameTime.TotalSeconds);
			}
			
			// Animate fail
			if (failPiece != null) {
				failPiece.FailWithElapsed((float)gameTime.ElapsedGameTime.TotalSeconds);
			}
			// While animating, the fail piece walks its path. Fail hints appear once it is within
			// two nodes of the end, and it is removed once the player has let go and it has stayed
			// at the end for a StepProgress past 5.
			if (animateFailTetromino) {
				if (failPiece.Step >= failPiece.Path.Nodes.Count - 2 && failHintPieces.Count == 0) {
					ShowFailHints();
				}
				failPiece.MoveAlongPathWithElapsedDisplayLevel((float)gameTime.ElapsedGameTime.TotalSeconds, DisplayLevel);
				if (currentFailTetromino == null && failPiece.Step >= failPiece.Path.Nodes.Count - 2 && failPiece.StepProgress > 5.0f) {
					animateFailTetromino = false;
					ActivateFailTetromino(null);
				}
			}
			
			// Falling
			index = 0;
			// Pieces that have already passed row 0 keep moving. Each is removed once it drops 5
			// rows below the view or moves too far back in Z, and the index shrinks with the list
			// so it keeps pointing to the same current piece.
			while (index < currentFallingPiece) {
				piece = fallingPieces[index];
				// DisplayLevel is used only when a single piece is falling and nothing is
				// clearing; otherwise 9 is passed.
				piece.MoveAlongPathWithElapsedDisplayLevel((float)gameTime.ElapsedGameTime.TotalSeconds, fallingPieces.Count == 1 && clearingState == GameplayClearingState.Normal ? DisplayLevel : 9);
				if (piece.Position.Y < -5.0f - verticalOffset || piece.Position.Z < -playfield.Width * 2) {
					fallingPieces.RemoveAt(index);
					// Trigger delegate action
					if (fallingPieces.Count <= 0) {
						// NoMoreFallingPieces is raised the moment the list becomes empty.
						RaiseNoMoreFallingPieces();
					}
					
					renderer.RemovePiece(piece);
					
					currentFallingPiece--;
				} else {
					// next
					index++;
				}
			}
			// After the loop, index equals currentFallingPiece, so this moves the current piece.
			// Once it passes row 0 or moves behind the playfield, its cleared lines start
			// contracting and the next piece takes its turn.
			if (currentFallingPiece < fallingPieces.Count && fallingPieces.Count > 0) {
				piece = fallingPieces[index];
				piece.MoveAlongPathWithElapsedDisplayLevel((float)gameTime.ElapsedGameTime.TotalSeconds, currentFallingPiece == fallingPieces.Count - 1 && clearingState == GameplayClearingState.Normal? DisplayLevel : 9);
				if (piece.Position.Y < playfield.Grid.Rows[0].VerticalOffset || piece.Position.Z < -0.1f) {
					if (piece.DidClearLines) {
						EnterClearingState(GameplayClearingState.Active);
					}
					currentFallingPiece++;
				}
			}
			
			// Clearing
			if (clearingState == GameplayClearingState.Active) {
				// Each frame of the Active state contracts the rows, refreshes the grid and
				// renderer, and keeps the gold and active pieces on their moving rows.
				bool isClearing = playfield.ContractWithElapsed((float)gameTime.ElapsedGameTime.TotalSeconds);
				playfield.Grid.UpdateCellNeighbors();
				renderer.UpdatePlayfield();
				// Gold
				if (goldPiece != null) {
					goldPiece.UpdateRowOffset();
				}
				if (activePiece != null) {
					activePiece.UpdateRowOffset();
				}
				if (!isClearing) {
					EnterClearingState(GameplayClearingState.Normal);
					
					// Update falling pieces
					for (int i = currentFallingPiece; i < fallingPieces.Count; i++) {
						// After a contraction ends, any piece still to pass row 0 that cleared
						// lines puts the state back to Waiting, so its own contraction runs when
						// it lands.
						Piece fallingPiece = fallingPieces[i];
						if (fallingPiece.DidClearLines) {
							EnterClearingState(GameplayClearingState.Waiting);
						}
					}
				}
			}
			
			#region Level Growth
			if (!preserveVerticalOffset) {
				// Lowering is held back while lines are clearing, unless the offset is above 1.
				if (clearingState == GameplayClearingState.Normal || verticalOffset > 1.0f) {
					float revealedHeight = renderer.RevealedPlayfieldHeight;
					// Distance from the revealed height up to the grid's HeightToFullRow.
					float playfieldDelta = playfield.Grid.HeightToFullRow - revealedHeight;
					// The reveal speeds up while the target is above revealedHeight - 3. Example:
					// a delta of 0 adds min(3, 2) × dt × 5, about 0.17 per frame at 60 fps, until
					// the cap of 1.
					int playfieldFullLines = 3;
					// The empty-height reveal also stops once the bottom falls to level × 0.3 + 2
					// or to pushHeight, whichever is higher. Level 5 gives 3.5.
					float minimumPush = Math.Max((float)level * 0.3f + 2.0f, pushHeight);
					if (playfieldDelta > -playfieldFullLines && BottomOffset > minimumPush) {
						revealEmptyHeightSpeed += Math.Min(playfieldDelta + playfieldFullLines, 2.0f) * (float)gameTime.ElapsedGameTime.TotalSeconds * 5.0f;
						revealEmptyHeightSpeed = Math.Min(revealEmptyHeightSpeed, 1.0f);
					} else {
						// Outside that range the speed decays to a tenth per second, whatever the
						// frame rate.
						revealEmptyHeightSpeed *= (float)Math.Pow(0.1, gameTime.ElapsedGameTime.TotalSeconds);
					}
					
					// Level Push
					float lowestPiece = tetrominoSelection != null ? tetrominoSelection.LowestPiece : 0;
					// Same rule for the lowest piece of the current selection, but it stops only
					// when the bottom reaches 1. With no selection, 0 is used.
					playfieldDelta = lowestPiece - revealedHeight;
					if (playfieldDelta > -playfieldFullLines && BottomOffset > 1.0f) {
						revealLowestPieceSpeed += Math.Min(playfieldDelta + playfieldFullLines, 2.0f) * (float)gameTime.ElapsedGameTime.TotalSeconds * 5.0f;
						revealLowestPieceSpeed = Math.Min(revealLowestPieceSpeed, 1.0f);
					} else {
						revealLowestPieceSpeed *= (float)Math.Pow(0.1, gameTime.ElapsedGameTime.TotalSeconds);
					}
					
					// Hook for subclasses to act just before the offset is lowered.
					BeforeGravityIsAppliedWithGameTime(gameTime);
					// Vertical Offset with level and others
					float totalFall = Math.Max(revealEmptyHeightSpeed, revealLowestPieceSpeed);
					// Lowered at Gravity plus the larger reveal speed. Example: level 1 with both
					// speeds at 0 sinks 0.12 rows per second.
					VerticalOffset = verticalOffset - (float)gameTime.ElapsedGameTime.TotalSeconds * (Gravity + totalFall);
					
					// FinishGame pauses the round, so after this the next Update returns early and
					// EndGame is not reached again.
					if (verticalOffset <= -2.0f) {
						EndGame();
					}
				}
			}
			#endregion
			#region Push height control
			{
				float pushSpeed = (float)Math.Pow(0.5, gameTime.ElapsedGameTime.TotalSeconds);
				// Exponential smoothing toward BottomOffset that closes half the gap each second.
				// At 60 fps each frame keeps about 98.9% of the old value.
				pushHeight = pushHeight * pushSpeed + BottomOffset * (1.0f - pushSpeed);
			}
			#endregion
		}
		#endregion
		#region Helpers for Modes
		/// <summary>
		/// Only stores the state. Its effects happen in UpdateElementsWithGameTime.
		/// </summary>
		public void EnterClearingState(GameplayClearingState state)
		{
			clearingState = state;
		}
		#endregion
		#region Hints
		/// <summary>
		/// Shows up to max non-overlapping hint pieces, drawn at random from the selection's
		/// successful paths. It does nothing when no selection exists.
		/// </summary>
		public void ShowHints(int max)
		{
			if (tetrominoSelection == null) {
				return;
			}
			// A round that finds fewer than max hints is tried again with other random draws, once
			// a path at most, since fewer acceptable paths than max may exist.
			int rounds = 0;
			// Example: with max 2 and 5 paths, a round that shows only 1 hint is retried, up to 5
			// rounds, each one starting with ClearHints.
			do {
				int step = 0;
				int count = 0;
				int paths = tetrominoSelection.Paths.Count;
				bool[] visited = new bool[99];
				for (int i = 0; i < paths; i++) {
					visited[i] = false;
				}
				ClearHints();
				
				// A path is rejected when its first step is a rotation, when it overlaps a hint
				// already shown, or when it matches the rotation of the single hint already shown.
				// Each accepted hint clears visited so rejected paths can be drawn again. step
				// counts rejections since the last accepted hint, so the loop ends once every path
				// has been rejected.
				while (step < paths && count < max) {
					
					// Select a random path
					int r = Random.IntLessThan(paths);
					if (!visited[r]) {
						visited[r] = true;
						
						TetrominoPath path = tetrominoSelection.Paths[r];
						
						// NodeAtIndex(1) is the first step after the start, so its Action shows
						// whether the path begins with a rotation.
						Tetromino node = path.NodeAtIndex(1);
						
						bool repeated = false;
						if (node.Action == TetrominoAction.RotateCounterClockwiseSpecial ||
						    node.Action == TetrominoAction.RotateClockwiseSpecial ||
						    node.Action == TetrominoAction.RotateCounterClockwise ||
						    node.Action == TetrominoAction.RotateClockwise) {
							repeated = true;
						}
						bool contained = false;
						foreach (Piece hintPiece in hintPieces) {
							if (hintPiece.Tetromino.IntersectsTetromino(path.Start) > 0) {
								contained = true;
								break;
							}
						}
						bool same = false;
						// The rotation test applies only while exactly one hint is shown, so the
						// second hint differs from the first in rotation; later hints are tested
						// only for overlap.
						if ((hintPieces.Count == 1)) {
							Piece hintPiece = hintPieces[hintPieces.Count - 1];
							if (path.Start.Rotation == hintPiece.Tetromino.Rotation) {
								same = true;
							}
						}
						if (!contained && !repeated && !same) {
							// RESET...
							step = 0;
							for (int i = 0; i < paths; i++) {
								visited[i] = false;
							}
							count++;
							
							// Accepted hints are built at DisplayLevel and handed to the
							// renderer's hint list.
							Piece hintPiece = Piece.PieceFromTetrominoPathPlayfieldDisplayLevel(path, playfield, DisplayLevel);
							
							renderer.AddHintPiece(hintPiece);
							hintPieces.Add(hintPiece);
						} else {
							step++;
						}
					}
					
				}
				
			} while (hintPieces.Count < max && ++rounds < tetrominoSelection.Paths.Count);
		}
		#region Hints
		/// <summary>
		/// Removes every hint piece from the renderer before emptying the list.
		/// </summary>
		public void ClearHints()
		{
			foreach (Piece hintPiece in hintPieces) {
				renderer.RemoveHintPiece(hintPiece);
			}
			hintPieces.Clear();
		}
		#endregion
		#endregion
		#region Estimate Fail
		/// <summary>
		/// Marks the blocked cells of the fail piece's target. For each full cell of the path's
		/// last node that the fail piece does not already cover, inside the grid's side and top
		/// margins, a one-cell fail hint appears where the playfield is full.
		/// </summary>
		public void ShowFailHints()
		{
			// The last node is where the piece would end, and failPiece.Tetromino is where it
			// stands now.
			Tetromino targetTetromino = failPiece.Path.Nodes[failPiece.Path.Nodes.Count - 1];
			Tetromino failTetromino = failPiece.Tetromino;
			
			for (int y = 0; y < 4; y++) {
				for (int x = 0; x < 4; x++) {
					if (targetTetromino.Grid.Cells[y][x].Full) {
						int absoluteY = targetTetromino.Position.Y + y;
						int absoluteX = targetTetromino.Position.X + x;
						
						// Converts the target cell to the fail piece's 4 × 4 local grid, so a cell
						// outside 0..3, or empty there, is not covered by the piece.
						int relativeY = absoluteY - failTetromino.Position.Y;
						int relativeX = absoluteX - failTetromino.Position.X;
						
						if ((relativeX < 0) || (relativeX >= 4) || (relativeY < 0) || (relativeY >= 4) || (!failTetromino.Grid.Cells[relativeY][relativeX].Full)) {
							// Columns 1 to Width-2 and rows up to Height-2 count. Rows below 0 are
							// never read, so they are not marked.
							if ((absoluteX >= 1) && (absoluteX <= playfield.Grid.Width - 2) && (absoluteY <= playfield.Grid.Height - 2)) {
								bool top = false;
								if (absoluteY >= 0) {
									top = playfield.Grid.Cells[absoluteY][absoluteX].Full;
								}
								if (top) {
									// Each blocked cell gets its own FailTetromino, painted in the
									// theme's fail colour.
									FailTetromino failTmn = new FailTetromino();
									failTmn.position.X = absoluteX;
									failTmn.position.Y = absoluteY;
									TetrominoPath failPath = TetrominoPath.TetrominoPathFail(failTmn);
									
									Piece hintPiece = Piece.PieceFromTetrominoPathPlayfieldDisplayLevel(failPath, playfield, DisplayLevel);
									hintPiece.PaintTo(renderer.Theme.FailColor);
			
									renderer.AddFailHintPiece(hintPiece);
									failHintPieces.Add(hintPiece);
								}
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Removes every fail hint from the renderer before emptying the list.
		/// </summary>
		public void ClearFailHints()
		{
			foreach (Piece hintPiece in failHintPieces) {
				renderer.RemoveFailHintPiece(hintPiece);
			}
			failHintPieces.Clear();
		}
		/// <summary>
		/// Checks each column for the GREEDY achievement. Starting from the first full cell above
		/// row 1, it walks the run of full cells, counts cells with neither Left nor Right set, and
		/// tracks streaks of such cells whose row has exactly one full cell.
		/// </summary>
		private void CheckIfUserWasGreedy()
		{
			if (recordScores) {
				for (int x = 1; x <= playfield.Width; x++) {
					int y = 1;
					// Skips the empty cells at the bottom of the column. y can reach Grid.Height,
					// which the loop below handles.
					while ((y < playfield.Grid.Height) && (!playfield.Grid.Cells[y][x].Full)) {
						y++;
					}
					int caught = 0;
					bool missing = false;
					int singleInSpot = 0;
					// A y that reaches the grid height is stepped back and ends the walk, so cells
					// beyond the grid are not read.
					do {
						if (y >= playfield.Grid.Height) {
							y--;
							break;
						}
						if ((!playfield.Grid.Cells[y][x].Left) && (!playfield.Grid.Cells[y][x].Right)) {
							caught++;
							// A lone cell in a row with a single full cell extends the streak, a
							// lone cell in a fuller row resets it, and cells with a side neighbour
							// leave it unchanged.
							if (playfield.Grid.Rows[y].FullCellsCount == 1) {
								singleInSpot++;
								if (singleInSpot >= 4) {
									missing = true;
								}
							} else {
								singleInSpot = 0;
							}
						}
						y++;
					} while ((y < playfield.Grid.Height) && (playfield.Grid.Cells[y][x].Full));
					// It unlocks when at least 6 lone cells were counted and a streak reached 4 at
					// some point.
					if (caught >= 6) {
						if (missing) {
							TalroDor.UnlockAchievement("ACHIEVEMENT_ID_GREEDY");
						}
					}
				}
			}
		}
		#endregion
		#region End Game
		/// <summary>
		/// Ends the round: pauses it, marks it finished so it cannot be saved, stores its
		/// statistics, clears all pieces, counts the gameplay and sends a GameEnd analytics event.
		/// </summary>
		public virtual void FinishGame()
		{
			
			paused = true;
			finished = true;
			
			// Save Score and Statistics
			UpdateStatisticFromCurrentGameplay();
			// Runs while the grid still holds the final state, before anything is cleared.
			CheckIfUserWasGreedy();
			
			// No one is going to play that garbage
			talroDor.DeleteSaveData();
			
			// Falling pieces leave the renderer before the list is cleared. The active and fail
			// pieces are cleared through their own methods.
			foreach (Piece fallingPiece in fallingPieces) {
				renderer.RemovePiece(fallingPiece);
			}
			fallingPieces.Clear();
			currentFallingPiece = 0;
			ActivateTetromino(null);
			ActivateFailTetromino(null);
			
			
			// PlayTime is sent in hundredths of a second: 12.345 s is reported as 1234.
			UpdateGameplayCount();
			
			// Analytics
			analytics.TrackEvent("GameEnd",
			                     "Score", score.ToString(),
			                     "Lines", lines.ToString(),
			                     "Level", level.ToString(),
			                     "PlayTime", ((int)(time * 100)).ToString(),
			                     "TetrominosMined", tetrominosMined.ToString(),
			                     "GoldTetrominosMined", statistics.TotalGoldMined.ToString());
		}
		/// <summary>
		/// Game over. The interstitial shown depends on whether this is a PuzzleGameplay, and
		/// GameEnd is raised last, after FinishGame.
		/// </summary>
		public virtual void EndGame()
		{
			FinishGame();
			if (this is PuzzleGameplay) {
				TalroDor.ShowInterstitial("puzzle_complete");
			} else {
				TalroDor.ShowInterstitial("gameplayend");
			}
			RaiseGameEnd();
		}
		/// <summary>
		/// Win path: the same FinishGame work, no interstitial, then GameWin.
		/// </summary>
		public virtual void WinGame()
		{
			FinishGame();
			RaiseGameWin();
		}
		#endregion
		#region Handle Events
		/// <summary>
		/// Shakes the camera in proportion to the collision power (power 10 gives 0.5). With
		/// recordScores on, it also unlocks HAMMER when the collision rows hold an empty cell whose
		/// neighbours are all full.
		/// </summary>
		public void PlayfieldCollisionFromEventArgs(object sender, PlayfieldCollisionEventArgs e)
		{
			// Effects
			renderer.Camera.ShakeWithPower(e.Power * 0.05f);
			
			if (recordScores) {
				// Check if piece hammers down against three holes
				for (int x = 1; x <= playfield.Width; x++) {
					// Only the collision row and the row below it are checked.
					for (int y = e.Y-1; y <= e.Y; y++) {
						if (!playfield.Grid.Cells[y][x].Full) {
							// Check 8 neighbors
							bool hasClearNeighbors = false;
							// Neighbour columns outside 1..Width are skipped. The first empty
							// neighbour ends the search for that cell.
							for (int dx = x-1; dx <= x+1; dx++) {
								if ((dx >= 1) && (dx <= playfield.Width)) {
									for (int dy = y-1; dy <= y+1; dy++) {
										// The cell itself is skipped, so only its 8 neighbours
										// count.
										if ((x != dx) || (y != dy)) {
											if (!playfield.Grid.Cells[dy][dx].Full) {
												hasClearNeighbors = true;
												break;
											}
										}
									}
									if (hasClearNeighbors) {
										break;
									}
								}
							}
							if (!hasClearNeighbors) {
								TalroDor.UnlockAchievement("ACHIEVEMENT_ID_HAMMER");
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// When a row below the gold piece floats away, the gold tetromino and its piece move down
		/// one row and the grid is marked again. Nothing moves in the turn a new gold piece was
		/// placed.
		/// </summary>
		public void RowFloatedOnGridEventArgs(Grid sender, GridRowFloatEventArgs e)
		{
			// The row comparison uses the gold piece's RowOrigin, so rows at or above it do not
			// move the gold.
			if (!goldDestroyed && goldPiece != null && goldPiece.RowOrigin > e.RowIndex) {
				goldTetromino.position.Y--;
				goldPiece.RowOrigin--;
				goldPiece.OffsetBy(-1);
				
				playfield.Grid.MarkGoldTetromino(goldTetromino);
			}
		}
		#endregion
		#region Statistics and Statistics
		/// <summary>
		/// Counts gold pieces mined this round. UpdateStatisticFromCurrentGameplay adds the count
		/// to the stored total.
		/// </summary>
		private void UpdateSpecialCount()
		{
			statistics.TotalGoldMined++;
		}
		/// <summary>
		/// Adapter for the playfield's CollisionEvent, which is subscribed in Initialize.
		/// </summary>
		private void UpdateLineMerges(object sender, PlayfieldCollisionEventArgs args) {
			UpdateLineMerges();
		}
		/// <summary>
		/// Every collision counts as a merge, whatever recordScores is. Only the achievement unlock
		/// depends on it.
		/// </summary>
		private void UpdateLineMerges() {
			statistics.TotalLinesMerged++;
			if (!recordScores) {
				return;
			}
			TalroDor.UnlockAchievement("ACHIEVEMENT_ID_NOWHERE_TO_STAND");
		}
		#endregion
		#region Statistics
		/// <summary>
		/// Adds one to the stored GAMEPLAYS_COUNT and reports the new total as achievement
		/// progress.
		/// </summary>
		public void UpdateGameplayCount() {
			if(!recordScores) {
				return;
			}
			int stored = ProgressTracking.DOPProgressTracker.SharedTracker.UserScoreForKey("GAMEPLAYS_COUNT");
			int actual = stored + 1;
			ProgressTracking.DOPProgressTracker.SharedTracker.SaveUserScoreForKeyReport(actual, "GAMEPLAYS_COUNT", true);
			ProgressTracking.DOPProgressTracker.SharedTracker.ReportAchievement("ACHIEVEMENT_ID_GAMEPLAYS_COUNT", actual);
		}
		/// <summary>
		/// Adds this round's merges and gold count to their stored totals. When UnlockMode returns
		/// true for a mode, a reward popup for it is queued on the HUD.
		/// </summary>
		public virtual void UpdateStatisticFromCurrentGameplay() {
			if (!recordScores) {
				return;
			}
			
			// Update merges int request
			int storedMerges = ProgressTracking.DOPProgressTracker.SharedTracker.UserScoreForKey("LINE_MERGE_COUNT");
			// Session counts are added to the stored values, so calling this twice for one round
			// counts the round twice.
			int actualMerges = storedMerges + statistics.TotalLinesMerged;
			ProgressTracking.DOPProgressTracker.SharedTracker.SaveUserScoreForKeyReport(actualMerges, "LINE_MERGE_COUNT", false);
			if (ModeProgressHelper.UnlockMode(DOPGameState.NightmareGameplay)) {
				hud.AddRewardPopupWithModeTextImageName("Nightmare", "menu-mode-nightmare.png");
			}
			
			// Update special int request
			int storedSpecial = ProgressTracking.DOPProgressTracker.SharedTracker.UserScoreForKey("SPECIAL_PIECE_COUNT");
			int actualSpecial = storedSpecial + statistics.TotalGoldMined;
			ProgressTracking.DOPProgressTracker.SharedTracker.SaveUserScoreForKeyReport(actualSpecial, "SPECIAL_PIECE_COUNT", true);
			if (ModeProgressHelper.UnlockMode(DOPGameState.ShatteredGameplay)) {
				hud.AddRewardPopupWithModeTextImageName("Shattered", "menu-mode-shattered.png");
			}
		}
		#endregion
		/// <summary>
		/// Runs every Update and reports progress from stored totals. Special pieces go as a
		/// percentage of 42: 21 gives 50.
		/// </summary>
		protected virtual void UpdateAchievements() {
			int storedSpecial = ProgressTracking.DOPProgressTracker.SharedTracker.UserScoreForKey("SPECIAL_PIECE_COUNT");
			ProgressTracking.DOPProgressTracker.SharedTracker.ReportAchievement("ACHIEVEMENT_ID_SPECIAL_PIECES_PROGRESS", (int)(storedSpecial / 42.0f * 100.0f));
			
			int storedMerges = ProgressTracking.DOPProgressTracker.SharedTracker.UserScoreForKey("LINE_MERGE_COUNT");
			ProgressTracking.DOPProgressTracker.SharedTracker.ReportAchievement("ACHIEVEMENT_ID_LINE_MERGES_PROGRESS", storedMerges);
		}
		#region Extra count
		public void NotifyBestScore() {
		}
		#endregion
		#region Extra Methods
		/// <summary>
		/// Empty hook called from UpdateInputWithGameTime after each placement with the lines it
		/// removed.
		/// </summary>
		public virtual void AfterTetrominoMined(int linesRemoved)
		{
		}
		/// <summary>
		/// Empty hook called each frame just before the playfield is lowered.
		/// </summary>
		public virtual void BeforeGravityIsAppliedWithGameTime(GameTime gameTime)
		{
		}
		#endregion
		#region Clean
		
		/// <summary>
		/// Cleans up only when this state itself is removed, then unsubscribes so later removals
		/// are ignored.
		/// </summary>
		protected void ComponentRemoved(object sender, GameComponentCollectionEventArgs args)
		{
			if (args.GameComponent == this) {
				TransitionOutWillComplete();
				Game.Components.ComponentRemoved -= ComponentRemoved;
			}
		}
		#endregion
		#region Popups
		/// <summary>
		/// Only while UNLOCKED_FULL_VERSION is 0. Plays are counted up to a threshold that starts
		/// at 3 when unset, and reaching it shows the upgrade popup, resets the count and raises
		/// the threshold by one, up to 10.
		/// </summary>
		public void ShowUpgradePopup() {
			if (ProgressTracking.DOPProgressTracker.SharedTracker.GeneralScoreForKey("UNLOCKED_FULL_VERSION") == 0) {
				int timesPlayed = ProgressTracking.DOPProgressTracker.SharedTracker.GeneralScoreForKey("TOTAL_GAMEPLAY_COUNT");
				int maxTimesPlayed = ProgressTracking.DOPProgressTracker.SharedTracker.GeneralScoreForKey("TOTAL_GAMEPLAY_COUNT_TILL_POPUP");
				// Example: stored 0 becomes 3, so three calls count 0 → 3, and the fourth shows
				// the popup and moves the threshold to 4.
				if (maxTimesPlayed == 0) {
					maxTimesPlayed = 3;
				}
				if (timesPlayed >= maxTimesPlayed) {
					timesPlayed = 0;
					if (maxTimesPlayed < 10) {
						maxTimesPlayed++;
					}
					hud.AddUpgradePopup();
				} else {
					timesPlayed++;
				}
				ProgressTracking.DOPProgressTracker.SharedTracker.SaveGeneralScoreForKey(timesPlayed, "TOTAL_GAMEPLAY_COUNT");
				ProgressTracking.DOPProgressTracker.SharedTracker.SaveGeneralScoreForKey(maxTimesPlayed, "TOTAL_GAMEPLAY_COUNT_TILL_POPUP");
			}
		}
		#endregion
		#region Snapshot
		/// <summary>
		/// Draws the renderer and the fully opaque HUD into an off-screen target, reads the pixels
		/// back and returns them as an ARGB bitmap. Any exception restores the back buffer, hides
		/// the progress indicator and returns null.
		/// </summary>
		public virtual object Screenshot()
		{
			
			try {
				TalroDor.ShowProgress(true);
				// The HUD's opacity is saved so the capture can show it fully and then put it
				// back.
				float previousOpacity = hud.Hud.Opacity;
				RenderTarget2D renderTarget = new RenderTarget2D(GraphicsDevice, GraphicsDevice.Viewport.Bounds.Width, GraphicsDevice.Viewport.Bounds.Height);
				
				// Drawing goes to the render target until SetRenderTarget(null) returns output to
				// the back buffer.
				base.GraphicsDevice.SetRenderTarget(renderTarget);
				GameTime gameTime = new GameTime();
				hud.Hud.Opacity = 1.0f;
				renderer.Draw(gameTime);
				hud.Hud.Update(gameTime);
				hud.Hud.Draw(gameTime);
				
				base.GraphicsDevice.SetRenderTarget(null);
				Color[] pixels = new Color[renderTarget.Width * renderTarget.Height];
				renderTarget.GetData<Color>(pixels);
				hud.Hud.Opacity = previousOpacity;
				int[] pixelsInt = new int[pixels.Length];
				int count = pixelsInt.Length;
				int index;
				Color pixel;
				for (index = 0; index < count; index++) {
					// Transform to ARGB
					pixel = pixels[index];
					// Repacks each pixel's channels into the platform's ARGB int layout for
					// Bitmap.CreateBitmap.
					pixelsInt[index] = (int)Android.Graphics.Color.Argb(pixel.A, pixel.R, pixel.G, pixel.B);
				}
				Android.Graphics.Bitmap bitmapImage = 
					Android.Graphics.Bitmap.CreateBitmap(pixelsInt, renderTarget.Width, renderTarget.Height, Android.Graphics.Bitmap.Config.Argb8888);
				renderTarget.Dispose();
				renderTarget = null;
				pixels = null;
				TalroDor.ShowProgress(false);
				return bitmapImage;
			} catch (Exception e) {
				Console.WriteLine("Error creating screenshot" + e.ToString());
				// Output goes back to the back buffer on failure too, so later frames still reach
				// the screen.
				base.GraphicsDevice.SetRenderTarget(null);
				TalroDor.ShowProgress(false);
				return null;
			}
		}
		#endregion
		#region IGuiScreen
		/// <summary>
		/// Lays out the HUD when it exists, since it is null after transition out.
		/// </summary>
		public override void LayoutViewsToScreen()
		{
			if (hud != null) {
				hud.LayoutViewsToScreen();
			}
		}
		/// <summary>
		/// Releases everything the round owns. A null hud means this already ran, so a second call
		/// returns at once.
		/// </summary>
		public override void TransitionOutWillComplete()
		{
			if (hud == null) {
				return;
			}
			
			// Death sound intensity goes to 0 so it does not carry into the next state.
			hud.Remove();
			SoundEffects.UpdateDeathSoundIntensity(0.0f);
			
			Game.Components.Remove(hud);
			
			// Player
			Game.Components.Remove(player);
			
			// Renderer
			Game.Components.Remove(renderer);
			
			// Playfield
			Game.Components.Remove(playfield);
			
			// Limpa
			renderer.Unload();
			// Fields are nulled after the renderer is unloaded. Update checks renderer for null,
			// so it stops touching the released objects.
			hud = null;
			player = null;
			renderer = null;
			playfield = null;
			dominicanWhiteGlow = null;
			dominicanBlackGlow = null;
			dominicanBlackGlowSmall = null;
			saveData = null;
			playfield = null;
			tetrominoBag = null;
			fallingPieces = null;
			goldTetromino = null;
			goldPiece = null;
			lastFailTetromino = null;
			currentFailTetromino = null;
			failPiece = null;
			tetrominoSelection = null;
			activePiece = null;
			hintPieces = null;
			failHintPieces = null;
			player = null;
			statistics = null;
			inputView = null;
			labelPool = null;
			
			// The music system and the static CurrentGameplay handle stop referring to this
			// instance, the latter only if it still points here.
			Music.RemoveGameState(this);
			if (currentGameplay == this) {
				currentGameplay = null;
			}
			
			// Base cleanup runs last, after this state's own components are gone.
			base.TransitionOutWillComplete();
		}
		#endregion
		
	}
}
