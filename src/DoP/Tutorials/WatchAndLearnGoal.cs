namespace DoP.Tutorials
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Graphics;
	using Microsoft.Xna.Framework.Input.Touch;
	using DoP.GUI;
	using DoP;
	using Artificial.Mirage;
	using DoP.Players;
	using DoP.States;
	using DoP.GameplayElements;
	
	/// <summary>
	/// Plays back a specially created movement order to teach the player
	/// </summary>
	public class WatchAndLearnGoal : Goal
	{
		#region Variables
		
		/// <summary>
		/// The PlaybackPlayer the user watches to learn the game
		/// </summary>
		protected SimplePlaybackPlayer player;			
		
		#endregion
		
		#region Constructor
		
		/// <summary>
		/// Initializes a new instance of the <see cref="DoP.Tutorials.WatchAndLearnGoal"/> class with default instruction and title messages. 
		/// Leaves the rest of the properties for default goals.
		/// </summary>
		public WatchAndLearnGoal(Game theGame) : base(theGame)
		{
			titleText = "WATCH & LEARN";
			instructionText = "Welcome to Dream of Pixels,\na falling blocks puzzle game -\nin reverse!";
			completedText = "The tutorial begins!";
			
			// The demo waits 2.5 seconds after finishing before moving on, and it cannot be
			// skipped as a tutorial.
			stageFinishedDelay = 2.5;
			canSkipTutorial = false;
		}

		#endregion
		
		#region GameComponent
		
		/// <summary>
		/// Allows the game component to perform any initialization it needs to before starting
		/// to run.  This is where it can query for any required services and load content.
		/// </summary>
		public override void Initialize ()
		{
			base.Initialize();
			
			Gameplay.DisplayPoints =true;
			Gameplay.Playfield.CollisionEvent += PlayfieldCollisionFromEventArgs;
			
			Gameplay.Hud.SkipDemoButtonReleased += SkipGoal;
		}
		
		/// <summary>
		/// Routes to Hud to correctly report that the DemoButton should show up
		/// </summary>
		private void DisplaySkipButton()
		{
			if (Gameplay != null && Gameplay.Hud != null)
			{
				Gameplay.Hud.DisplaySkipDemoButton(true);
			}
		}

		private void SkipGoal(DoP.GUI.HUD.HUDTutorial sender)
		{
			Gameplay.Hud.DisplaySkipDemoButton(false);
			Gameplay.Hud.DisplayTheFingerPlayerDelay(false, null, 0);
			base.SkipGoal ();
		}
		
		/// <summary>
		/// Plays back the prerecorded tutorial and then ends the goal
		/// </summary>
		/// <param name='sender'>
		/// The Playfield that generated the collisionEvent
		/// </param>
		/// <param name='e'>
		/// The EventArgs returned from the collision
		/// </param>
		private void PlayfieldCollisionFromEventArgs(Object sender, PlayfieldCollisionEventArgs e)
		{
			// Collisions can keep coming after completion; this guard makes the goal complete only
			// once.
			if (completed)
			{
				return;
			}
			
			// Any collision on the playfield ends the demo.
			CompleteGoal();
			this.Finish();
		}
		
		/// <summary>
		/// Update the specified gameTime.
		/// </summary>
		/// <param name='gameTime'>
		/// Game time.
		/// </param>
		public override void Update (GameTime gameTime)
		{
			base.Update(gameTime);
			if (completed == true)
			{
				return;
			}			
			
			// Comparing the old and new times makes each of these fire once as the display time
			// passes 4.5 and 8.5 seconds.
			if (oldTime < 4.5 && displayTime >= 4.5)
			{
				DisplaySkipButton();
			}
			if (oldTime < 8.5 && displayTime >= 8.5)
			{
				HideInstructions();
			}
		}

		/// <summary>
		/// Reset the stage entirely
		/// </summary>
		public override void Reset()
		{
			if (player != null) 
			{
				// A reset after a death replaces the player; the old one must stop answering piece changes.
				player.Finish();
				player = null;
			}
			completed = false;
			
			
			base.Reset();
			ClearStartingGaps();
			
			// The cleared cells differ by playfield size so the recorded moves fit the grid.
			Gameplay.Playfield.Grid.Clear(new Point(5,1));
			if (bigPlayfield)
			{
				Gameplay.Playfield.Grid.Clear (new Point(9, 2));
				Gameplay.Playfield.Grid.Clear (new Point(10, 2));
			}
			else
			{
				Gameplay.Playfield.Grid.Clear (new Point(8, 1));
			}
			Gameplay.GoalUpdatedPlayfield();
			
			if (bigPlayfield)
			{
				Gameplay.SetGoldTetrominoRotationTo(TetrominoShape.Z, TetrominoRotation._90, new Point(4, 3));
			}
			else
			{
				Gameplay.SetGoldTetrominoRotationTo(TetrominoShape.Z, TetrominoRotation._90, new Point(4, 3));
			}
			
			Gameplay.Playfield.Grid.MarkGoldTetromino(Gameplay.GoldTetromino);
			Gameplay.VerticalOffset = bigPlayfield ? 2.5f : 2f;
			Gameplay.SetNextTetrominoToShape(TetrominoShape.T);
			
			// The recorded pieces play back in order; each one gives a shape, a rotation and an x,
			// y spot on the grid.
			List<Tetromino> record = new List<Tetromino>();
			if (bigPlayfield)
			{
				record.Add (Tetromino.TetrominoWithShapeRotationAtXY(TetrominoShape.T, TetrominoRotation._90,6,-1));
				record.Add (Tetromino.TetrominoWithShapeRotationAtXY(TetrominoShape.L, TetrominoRotation._0, 8, 1));
				record.Add (Tetromino.TetrominoWithShapeRotationAtXY(TetrominoShape.T, TetrominoRotation._180, 5, 0));
				record.Add (Tetromino.TetrominoWithShapeRotationAtXY(TetrominoShape.L, TetrominoRotation._180, 7, 0));
				record.Add (Tetromino.TetrominoWithShapeRotationAtXY(TetrominoShape.J, TetrominoRotation._270, 3, 0));
				record.Add (Tetromino.TetrominoWithShapeRotationAtXY(TetrominoShape.T, TetrominoRotation._180, 1, 1));
				record.Add (Tetromino.TetrominoWithShapeRotationAtXY(TetrominoShape.T, TetrominoRotation._180, 1, 1));
				record.Add (Tetromino.TetrominoWithShapeRotationAtXY(TetrominoShape.T, TetrominoRotation._90, 3,  1));
				record.Add (Tetromino.TetrominoWithShapeRotationAtXY(TetrominoShape.L, TetrominoRotation._0, 0, 1));
				record.Add (Tetromino.TetrominoWithShapeRotationAtXY(TetrominoShape.Z, TetrominoRotation._0, 2, 1));
				record.Add (Tetromino.TetrominoWithShapeRotationAtXY(TetrominoShape.Z, TetrominoRotation._90, 4, 1));
				record.Add (Tetromino.TetrominoWithShapeRotationAtXY(TetrominoShape.J, TetrominoRotation._0, 7, 2));
				record.Add (Tetromino.TetrominoWithShapeRotationAtXY(TetrominoShape.O, TetrominoRotation._0, 0, 3));
				record.Add (Tetromino.TetrominoWithShapeRotationAtXY(TetrominoShape.Z, TetrominoRotation._90, 5, 2));
				record.Add (Tetromino.TetrominoWithShapeRotationAtXY(TetrominoShape.L, TetrominoRotation._180, 8, 3));
				record.Add (Tetromino.TetrominoWithShapeRotationAtXY(TetrominoShape.S, TetrominoRotation._90,  3, 3));
				record.Add (Tetromino.TetrominoWithShapeRotationAtXY(TetrominoShape.T, TetrominoRotation._0, 6, 4));
				record.Add (Tetromino.TetrominoWithShapeRotationAtXY(TetrominoShape.I, TetrominoRotation._0, 8, 2));
			}
			else
			{
				record.Add (Tetromino.TetrominoWithShapeRotationAtXY(TetrominoShape.S, TetrominoRotation._90,6,-1));
				record.Add (Tetromino.TetrominoWithShapeRotationAtXY(TetrominoShape.T, TetrominoRotation._180, 5, 0));
				record.Add (Tetromino.TetrominoWithShapeRotationAtXY(TetrominoShape.J, TetrominoRotation._270, 3, 0));
				record.Add (Tetromino.TetrominoWithShapeRotationAtXY(TetrominoShape.T, TetrominoRotation._180, 1, 1));
				record.Add (Tetromino.TetrominoWithShapeRotationAtXY(TetrominoShape.T, TetrominoRotation._180, 1, 1));
				record.Add (Tetromino.TetrominoWithShapeRotationAtXY(TetrominoShape.T, TetrominoRotation._90, 3, 1));
				record.Add (Tetromino.TetrominoWithShapeRotationAtXY(TetrominoShape.L, TetrominoRotation._0, 0, 1));
				record.Add (Tetromino.TetrominoWithShapeRotationAtXY(TetrominoShape.S, TetrominoRotation._0, 7, 1));
				record.Add (Tetromino.TetrominoWithShapeRotationAtXY(TetrominoShape.Z, TetrominoRotation._0, 2, 1));
				record.Add (Tetromino.TetrominoWithShapeRotationAtXY(TetrominoShape.Z, TetrominoRotation._90, 4, 0));
				record.Add (Tetromino.TetrominoWithShapeRotationAtXY(TetrominoShape.L, TetrominoRotation._0, 0, 2));
				record.Add (Tetromino.TetrominoWithShapeRotationAtXY(TetrominoShape.Z, TetrominoRotation._90, 5, 1));
				record.Add (Tetromino.TetrominoWithShapeRotationAtXY(TetrominoShape.J, TetrominoRotation._270, 5, 3));
				record.Add (Tetromino.TetrominoWithShapeRotationAtXY(TetrominoShape.O, TetrominoRotation._0, 2, 3));
				record.Add (Tetromino.TetrominoWithShapeRotationAtXY(TetrominoShape.L, TetrominoRotation._180, 1, 3));
				record.Add (Tetromino.TetrominoWithShapeRotationAtXY(TetrominoShape.I, TetrominoRotation._0, 6, 2));
			}
			
			player = new SimplePlaybackPlayer(Game, record);
			// Playback starts after 3.5 seconds, then one piece every 1.5 seconds; 16 pieces take
			// about 3.5 + 15 × 1.5 = 26 seconds.
			player.StartDelay = 3.5;
			player.MoveDelay = 1.5;
			
			// The finger hint follows the playback player, with a delay of 2.
			Gameplay.Hud.DisplayTheFingerPlayerDelay(true, player, 2);
			Gameplay.ChangePlayer(player);
		}			

		/// <summary>
		/// Gravity of 1 fall every 0.1 seconds.
		/// </summary>
		/// <returns>
		/// Amount of seconds between falls
		/// </returns>
		public override float Gravity()
		{
			// A gravity of 0.1 makes the demo fall one row every 0.1 seconds.
			return 0.1f;
		} 
		
		/// <summary>
		/// Gets rid of memory
		/// </summary>
		public override void Finish()
		{
			// Points display, skip button and finger hint are turned off and a human player is
			// swapped in before the playback player is finished.
			Gameplay.DisplayPoints = false;
			Gameplay.Hud.DisplaySkipDemoButton(false);
			Gameplay.Hud.DisplayTheFingerPlayerDelay(false, null, 0);
			
			TouchControlHumanPlayer humanPlayer = new TouchControlHumanPlayer(Game);
			Gameplay.ChangePlayer(humanPlayer);
			
			if (player != null)
			{
				player.Finish();
				player = null;
			}
		
			
			Gameplay.Playfield.CollisionEvent -= PlayfieldCollisionFromEventArgs;
			Gameplay.Hud.SkipDemoButtonReleased -= SkipGoal;
			
			base.Finish();
		}
		
		/// <summary>
		/// Clean up the object before disposal
		/// </summary>
		public override void Destroy()
		{			
			if (player != null)
			{
				// The playback player is finished here too, because Destroy can run when Finish
				// was never called.
				player.Finish();
			}
			
			base.Destroy();
		}
		
		#endregion
	}
}
