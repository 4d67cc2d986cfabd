namespace DoP.Tutorials
{
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Graphics;
	using Microsoft.Xna.Framework.Input.Touch;
	using DoP;
	using Artificial.Mirage;
	using DoP.GUI;
	using DoP.Players;
	using DoP.States;
	using DoP.GameplayElements;
	
	/// <summary>
	/// Introduces how to clear a gold block
	/// </summary>
	public class SpecialBlockGoal : Goal
	{		
		#region Constructor
		
		/// <summary>
		/// Initializes a new instance of the <see cref="DoP.Tutorials.SpecialBlockGoal"/> class.
		/// </summary>
		public SpecialBlockGoal(Game theGame) : base(theGame)
		{
			titleText = "SPECIAL";
			instructionText = "Every once in a while a white shape appears.\nWait for the right piece to clear it for\n1600 points! Break it and get 0 points.";
			completedText = "Special!";
			repeatText = "You broke it. Try again.";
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
			
			Gameplay.NextTetrominoChanged += TetrominoChanged;
		}
		
		private void TetrominoChanged(Gameplay sender)
		{
			// Every new piece is forced to a T so the player can always get the shape that fits
			// the white T shape.
			if (Gameplay.TetrominoSelection.Tetromino.Shape != TetrominoShape.T)
			{
				Gameplay.SetNextTetrominoToShape(TetrominoShape.T);
			}
			
		}
		
		/// <summary>
		/// Update the specified gameTime.
		/// </summary>
		/// <param name="gameTime">Game time.</param>
		public override void Update (GameTime gameTime)
		{
			base.Update (gameTime);
			// Update can run before gameplay, statistics, the gold piece or the renderer exist, so
			// it waits for all of them.
			if (completed == true || Gameplay == null || Gameplay.Statistics == null || Gameplay.GoldTetromino == null || Gameplay.Renderer == null)
			{
				return;
			}
			
			// Any gold mined means the special shape was cleared, which is checked before the
			// failure test.
			if (Gameplay.Statistics.TotalGoldMined > 0)
			{
				CompleteGoal();
				return;
			}
			
			// The gold piece passing the revealed playfield height counts as broken; completed is
			// set first so RepeatGoal runs only once.
			if (Gameplay.GoldTetromino.Position.Y > Gameplay.Renderer.RevealedPlayfieldHeight)
			{
				completed = true;
				RepeatGoal();
				return;
			}
			
		}

		/// <summary>
		/// Reset the stage entirely
		/// </summary>
		public override void Reset()
		{
			base.Reset ();
			
			// The white shape is a T at rotation 0 at (4, 0), matching the T pieces
			// TetrominoChanged forces.
			Gameplay.SetGoldTetrominoRotationTo(TetrominoShape.T, TetrominoRotation._0, new Point(4, 0));
			Gameplay.Playfield.Grid.MarkGoldTetromino(Gameplay.GoldTetromino);
			Gameplay.VerticalOffset = bigPlayfield ? 4.5f : 4f;
			// The first piece is a J on purpose; only the pieces after it are forced to T.
			Gameplay.SetNextTetrominoToShape(TetrominoShape.J);
		}
		
		/// <summary>
		/// Gets rid of memory
		/// </summary>
		public override void Finish()
		{
			base.Finish();
			// The handler is removed after base.Finish, so it stays attached while the base class
			// finishes.
			Gameplay.NextTetrominoChanged -= TetrominoChanged;
		}
		
		#endregion
		
	}
}
