namespace DoP.Tutorials
{
	using System.Collections.Generic;
	using System.Linq;
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Graphics;
	using Microsoft.Xna.Framework.Input.Touch;
	using DoP;
	using Artificial.Mirage;
	using DoP.Players;
	using DoP.States;
	using DoP.GUI;
	using DoP.GameplayElements;

	/// <summary>
	/// Introduces how to rotate a piece and simply repeats until the player rotates the piece in the grid
	/// </summary>
	public class RotateGoal : Goal
	{
		#region Variables
		
		/// <summary>
		/// The player to instruct how to rotate a piece
		/// </summary>
		protected TouchControlPlaybackPlayer player;

		/// <summary>
		/// The time.
		/// </summary>
		protected double time;
		
		/// <summary>
		/// A value indicating whether this <see cref="DoP.Tutorials.RotateGoal"/> checks for the goal.
		/// </summary>
		protected bool checkForGoal;

		/// <summary>
		/// The first rotation.
		/// </summary>
		protected TetrominoRotation firstRotation; 

		/// <summary>
		/// A value indicating whether this <see cref="DoP.Tutorials.RotateGoal"/> completed on mine.
		/// </summary>
		protected bool completedOnMine;

		#endregion

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="DoP.Tutorials.RotateGoal"/> class.
		/// </summary>
		/// <param name="theGame">The game.</param>
		public RotateGoal(Game theGame) : base(theGame)
		{
			titleText = "ROTATION";
			instructionText = "Watch closely how to\nrotate the piece yourself.";
			repeatText = "Try dragging to rotate.";
			completedText = "Excellent!";
		}
		
		#endregion
		
		#region GameComponent
		
		/// <summary>
		/// Allows the game component to perform any initialization it needs to before starting
		/// to run.  This is where it can query for any required services and load content.
		/// </summary>
		public override void Initialize ()
		{
			base.Initialize ();
			
			Gameplay.ActiveTetrominoChanged += GameplayChangedActiveTetromino;
			Gameplay.NextTetrominoChanged += CheckCompletion;
		}

		private void GameplayChangedActiveTetromino(Gameplay sender)
		{
			// The active piece is read before the checkForGoal test so the null case below can
			// reset the baseline rotation whenever no piece is held.
			Tetromino tetromino = sender.ActivePiece != null ? sender.ActivePiece.Tetromino : null;
			if (!checkForGoal == true)
			{
				return;
			}
			if (tetromino == null)
			{
				// TetrominoRotation.All marks "no baseline yet"; the next active piece supplies
				// the rotation to compare against.
				firstRotation = TetrominoRotation.All;
				return;
			}
			if (firstRotation == TetrominoRotation.All)
			{
				firstRotation = tetromino.Rotation;
				return;
			}
			// Any change from the first seen rotation counts, so rotating and rotating back before
			// release still completes the goal.
			if (firstRotation != tetromino.Rotation)
			{
				completedOnMine = true;
			}			
		}
		
		/// <summary>
		/// Runs each time the next piece changes, so every placed piece either completes the goal
		/// or restarts the stage.
		/// </summary>
		private void CheckCompletion(Gameplay sender)
		{
			if (completedOnMine == true)
			{
				CompleteGoal();
				return;
			}
			RepeatGoal();
		}
		
		/// <summary>
		/// Update the specified gameTime.
		/// </summary>
		/// <param name="gameTime">Game time.</param>
		public override void Update (GameTime gameTime)
		{
			base.Update (gameTime);
			if (completed == true)
			{
				return;
			}			
			// Once the scripted drag has played out, control passes to a human player and rotation
			// tracking starts from a fresh baseline.
			if (player != null && player.Completed == true)
			{
				// The finger hint is hidden before the player swap so it no longer follows the
				// finished playback player.
				Gameplay.Hud.DisplayTheFingerPlayerDelay(false, null, 0);
				
				TouchControlHumanPlayer humanPlayer = new TouchControlHumanPlayer(Game);
				Gameplay.ChangePlayer(humanPlayer);
				
				player.Finish();
				player = null;
				
				ChangeInstructions("Try it yourself.\nDrag through the grid before releasing.");
				checkForGoal = true;
				firstRotation = TetrominoRotation.All;
			}

		}

		/// <summary>
		/// Reset the stage entirely
		/// </summary>
		public override void Reset()
		{
			if (player != null)
			{
				player = null;
			}
			completed = false;
			checkForGoal = false;
			
			base.Reset();
			
			// These two cells are emptied so the demonstrated T piece has space at this spot in
			// the grid.
			Gameplay.Playfield.Grid.Clear(new Point(6,1));
			Gameplay.Playfield.Grid.Clear(new Point(7,1));
			Gameplay.GoalUpdatedPlayfield();
			
			Gameplay.VerticalOffset = 2;
			
			List<TouchControlMove> moves = new List<TouchControlMove>();
			TouchControlMove move = new TouchControlMove();
			move.Shape = TetrominoShape.T;
			// The drag runs from 3 to 6 and moves 2 units straight down, from y 1.5 to y 3.5.
			move.DragStartTime = 3;
			move.DragEndTime = 6;
			move.DragStartLocation = new Vector2(5.5f, 1.5f);
			move.DragEndLocation = new Vector2(5.5f, 3.5f);
			// The demo keeps holding the piece, so the goal is left open until the player releases
			// one.
			move.DontRelease = true;
			
			moves.Add (move);
			
			player = new TouchControlPlaybackPlayer(Game, moves);
			Gameplay.Hud.DisplayTheFingerPlayerDelay(true, player, 0);
			Gameplay.ChangePlayer(player);
		}

		/// <summary>
		/// Gets rid of memory
		/// </summary>
		public override void Finish()
		{
			Gameplay.Hud.DisplayTheFingerPlayerDelay(false, null, 0);
			
			TouchControlHumanPlayer humanPlayer = new TouchControlHumanPlayer(Game);
			Gameplay.ChangePlayer(humanPlayer);
			
			if (player != null)
			{
				player.Finish();
				player = null;
			}
		
			
			// Handlers are detached here so a finished goal stops reacting to gameplay events.
			Gameplay.ActiveTetrominoChanged -= GameplayChangedActiveTetromino;
			Gameplay.NextTetrominoChanged -= CheckCompletion;
			
			base.Finish();
		}
		
		#endregion
		
		private void Dealloc()
		{
			player.Finish ();
		}
	}
}
