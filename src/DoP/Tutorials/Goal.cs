namespace DoP.Tutorials
{
	using System;
	using Microsoft.Xna.Framework;
	using DoP.States;
	using DoP.GameplayElements;

	/// <summary>
	/// One stage of the tutorial. Initialize resets the stage; Reset builds the tutorial board (every
	/// cell full, the game state fresh) for the subclass to carve. The HUD has one tutorial line: it
	/// shows the instructions from the first frame, the title once they are hidden, then the
	/// completed or repeat text. A completed goal moves the tutorial on after stageFinishedDelay seconds.
	/// </summary>
	public class Goal : GameComponent
	{
		protected string titleText = "";
		protected string instructionText = "";
		protected string repeatText = "";
		protected string completedText = "";

		protected bool completed;
		protected bool canSkipTutorial = true;
		protected bool bigPlayfield;

		protected double stageFinishedDelay = 1.5;
		protected double displayTime;
		protected double oldTime;

		/// <summary>
		/// Set by CompleteGoal, RepeatGoal or SkipGoal, so each goal leaves its stage only once.
		/// </summary>
		bool leaving;
		bool nextStagePending;
		double completedTime;

		public Tutorial Tutorial { get; set; }
		public TutorialGameplay Gameplay { get; set; }

		public string TitleText {
			get { return titleText; }
		}

		public Goal(Game theGame) : base(theGame)
		{
		}

		public override void Initialize()
		{
			base.Initialize();
			// The gameplay keeps the board size to itself; a 10-wide board is the big one.
			bigPlayfield = Gameplay.Playfield.Width >= 10;
			Reset();
		}

		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);
			oldTime = displayTime;
			displayTime += gameTime.ElapsedGameTime.TotalSeconds;

			// The tutorial sets the title when the goal starts; the instructions follow on the
			// goal's first frame.
			if (oldTime == 0 && !leaving) {
				Gameplay.RaiseTutorialTitleChanged(instructionText);
			}
			if (nextStagePending && displayTime - completedTime >= stageFinishedDelay) {
				nextStagePending = false;
				Tutorial.NextStage();
			}
		}

		public virtual void Reset()
		{
			completed = false;
			leaving = false;
			nextStagePending = false;
			displayTime = 0;
			oldTime = 0;

			Playfield playfield = Gameplay.Playfield;
			for (int y = 1; y <= playfield.Height; y++) {
				for (int x = 1; x <= playfield.Width; x++) {
					playfield.Grid.Fill(new Point(x, y));
				}
			}
			playfield.Grid.Rows[0].VerticalOffset = 0;
			Gameplay.SetUpInitialGameState();
			Gameplay.GoalUpdatedPlayfield();

			Gameplay.Hud.DisplaySkipTutorialButton(canSkipTutorial);
		}

		/// <summary>
		/// Carves the gaps every new game starts with (as ClassicGameplay.SetUpInitialGameState does):
		/// the recorded demo was made on that board, whose bottom row holds just its first piece.
		/// </summary>
		protected void ClearStartingGaps()
		{
			Grid grid = Gameplay.Playfield.Grid;
			for (int x = 1; x <= 5; x++) {
				grid.Clear(new Point(x, 1));
			}
			grid.Clear(new Point(1, 2));
			grid.Clear(new Point(2, 2));
			if (bigPlayfield) {
				grid.Clear(new Point(9, 1));
				grid.Clear(new Point(10, 1));
			}
		}

		public virtual void Finish()
		{
		}

		public virtual void Destroy()
		{
		}

		/// <summary>
		/// Rows per second the board sinks during this stage; lessons hold it still.
		/// </summary>
		public virtual float Gravity()
		{
			return 0;
		}

		protected void CompleteGoal()
		{
			if (leaving) {
				return;
			}
			leaving = true;
			completed = true;
			Gameplay.RaiseTutorialTitleChanged(completedText);
			completedTime = displayTime;
			nextStagePending = true;
		}

		protected void RepeatGoal()
		{
			if (leaving) {
				return;
			}
			leaving = true;
			Gameplay.RaiseTutorialTitleChanged(repeatText);
			Tutorial.RepeatStage();
		}

		protected void SkipGoal()
		{
			if (leaving) {
				return;
			}
			leaving = true;
			completed = true;
			Tutorial.NextStage();
		}

		protected void ChangeInstructions(string text)
		{
			instructionText = text;
			Gameplay.RaiseTutorialTitleChanged(text);
		}

		protected void HideInstructions()
		{
			Gameplay.RaiseTutorialTitleChanged(titleText);
		}

		/// <summary>
		/// Sum of the statistics counts from the given index on.
		/// </summary>
		protected static int CountFrom(int[] counts, int first)
		{
			int sum = 0;
			for (int i = first; i < counts.Length; i++) {
				sum += counts[i];
			}
			return sum;
		}
	}

	/// <summary>
	/// Mine any piece of the shape shown, with up to hints of its places lit.
	/// </summary>
	public class FindTetrominoGoal : Goal
	{
		int hints;

		public FindTetrominoGoal(Game theGame, int theHints) : base(theGame)
		{
			hints = theHints;
			titleText = "FIND THE PIECE";
			instructionText = "Find the piece shown on top\nand touch it to mine it.";
			repeatText = "Try again.";
			completedText = "Well done!";
		}

		public override void Reset()
		{
			base.Reset();
			Gameplay.VerticalOffset = 2;
			Gameplay.ShowHints(hints);
			Gameplay.Hud.EmphasizeCurrentPiece();
		}

		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);
			if (!completed && Gameplay.Statistics != null && CountFrom(Gameplay.Statistics.BlockShapesMined, 0) > 0) {
				CompleteGoal();
			}
		}
	}

	/// <summary>
	/// Empty a row: only an I's worth of cells is left in the bottom row.
	/// </summary>
	public class ClearLineGoal : Goal
	{
		public ClearLineGoal(Game theGame) : base(theGame)
		{
			titleText = "CLEAR A ROW";
			instructionText = "Mine the last blocks of a row\nto clear it.";
			repeatText = "Try again.";
			completedText = "Row cleared!";
		}

		public override void Reset()
		{
			base.Reset();
			Playfield playfield = Gameplay.Playfield;
			for (int x = 1; x <= playfield.Width - 4; x++) {
				playfield.Grid.Clear(new Point(x, 1));
			}
			Gameplay.GoalUpdatedPlayfield();
			Gameplay.VerticalOffset = 2;
			Gameplay.SetNextTetrominoToShape(TetrominoShape.I);
		}

		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);
			if (!completed && Gameplay.Statistics != null && CountFrom(Gameplay.Statistics.SimultaneousLinesCleared, 1) > 0) {
				CompleteGoal();
			}
		}
	}

	/// <summary>
	/// Empty several rows with one piece: the four bottom rows keep only their last column.
	/// </summary>
	public class ClearFourLinesGoal : Goal
	{
		public ClearFourLinesGoal(Game theGame) : base(theGame)
		{
			titleText = "CLEAR ROWS";
			instructionText = "One piece can clear many rows\nat once.";
			repeatText = "Try again.";
			completedText = "Great!";
		}

		public override void Reset()
		{
			base.Reset();
			Playfield playfield = Gameplay.Playfield;
			for (int y = 1; y <= 4; y++) {
				for (int x = 1; x < playfield.Width; x++) {
					playfield.Grid.Clear(new Point(x, y));
				}
			}
			Gameplay.GoalUpdatedPlayfield();
			Gameplay.VerticalOffset = 2;
			Gameplay.SetNextTetrominoToShape(TetrominoShape.I);
		}

		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);
			if (!completed && Gameplay.Statistics != null && CountFrom(Gameplay.Statistics.SimultaneousLinesCleared, 2) > 0) {
				CompleteGoal();
			}
		}
	}

	/// <summary>
	/// Clear the row that holds a loose group apart, so the group rises and merges.
	/// </summary>
	public class MergeFloaterGoal : Goal
	{
		public MergeFloaterGoal(Game theGame) : base(theGame)
		{
			titleText = "MERGE";
			instructionText = "Clear the row above the loose blocks\nto merge them with the rest.";
			repeatText = "Try again.";
			completedText = "Merged!";
		}

		public override void Initialize()
		{
			base.Initialize();
			Gameplay.Playfield.CollisionEvent += PlayfieldCollisionFromEventArgs;
		}

		void PlayfieldCollisionFromEventArgs(object sender, PlayfieldCollisionEventArgs e)
		{
			CompleteGoal();
		}

		public override void Reset()
		{
			base.Reset();
			// Row 1 keeps two loose blocks on the left; row 2 keeps an I's worth on the right.
			Playfield playfield = Gameplay.Playfield;
			for (int x = 3; x <= playfield.Width; x++) {
				playfield.Grid.Clear(new Point(x, 1));
			}
			for (int x = 1; x <= playfield.Width - 4; x++) {
				playfield.Grid.Clear(new Point(x, 2));
			}
			Gameplay.GoalUpdatedPlayfield();
			Gameplay.VerticalOffset = 2;
			Gameplay.SetNextTetrominoToShape(TetrominoShape.I);
		}

		public override void Finish()
		{
			Gameplay.Playfield.CollisionEvent -= PlayfieldCollisionFromEventArgs;
			base.Finish();
		}
	}

	/// <summary>
	/// Keep playing as the board sinks, for thirty seconds.
	/// </summary>
	public class DontDieGoal : Goal
	{
		const double surviveTime = 30;

		public DontDieGoal(Game theGame) : base(theGame)
		{
			titleText = "DON'T DIE";
			instructionText = "The blocks keep coming down.\nKeep clearing rows to stay alive!";
			repeatText = "Try again.";
			completedText = "You are ready!";
		}

		public override void Reset()
		{
			base.Reset();
			Gameplay.Playfield.Grid.Clear(new Point(1, 1));
			Gameplay.Playfield.Grid.Clear(new Point(2, 1));
			Gameplay.GoalUpdatedPlayfield();
			Gameplay.VerticalOffset = 4;
		}

		public override float Gravity()
		{
			return 0.2f;
		}

		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);
			if (!completed && displayTime >= surviveTime) {
				CompleteGoal();
			}
		}
	}

	public class PlannedMoveEventArgs : EventArgs
	{
		/// <summary>
		/// The world position the next touch goes to.
		/// </summary>
		public Vector2 Position { get; private set; }

		/// <summary>
		/// Seconds until the move is made (negative when it is overdue).
		/// </summary>
		public float TimeToMove { get; private set; }

		public static PlannedMoveEventArgs EventArgsWithPositionTimeToMove(Vector2 position, float timeToMove)
		{
			PlannedMoveEventArgs args = new PlannedMoveEventArgs();
			args.Position = position;
			args.TimeToMove = timeToMove;
			return args;
		}
	}
}
