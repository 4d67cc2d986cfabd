namespace DoP.Tutorials
{
	using System.Collections.Generic;
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Graphics;
	using Microsoft.Xna.Framework.Audio;
	using DoP;
	using DoP.States;
	using Artificial.Mirage;
	using DoP.GameplayElements;
	using DoP.GUI;
	using DoP.ProgressTracking;
	using DoP.Analytics;
	
	/// <summary>
	/// Represents a Tutorial which is a GameComponent that can handle multiple goals throughout a guided step-wise tutorial.
	/// </summary>
	public class Tutorial : GameComponent
	{
		#region Variables
		
		/// <summary>
		/// The stage.
		/// </summary>
		protected int stage;
		
		/// <summary>
		/// The active goal.
		/// </summary>
		protected Goal activeGoal;
		
		/// <summary>
		/// The active goal time.
		/// </summary>
		protected double activeGoalTime;
		
		/// <summary>
		/// The last shape.
		/// </summary>
		protected TetrominoShape lastShape;
		
		#endregion
		
		#region Getters and Setters
		
		/// <summary>
		/// Gets the current step.
		/// </summary>
		/// <value>
		/// The current step.
		/// </value>
		public int CurrentStep
		{
			get 
			{
				return stage;
			}
		}

		#endregion
		
		#region Life Cycle
		
		/// <summary>
		/// Initializes a new instance of the <see cref="DoP.Tutorials.Tutorial"/> class. Does nothing
		/// </summary>
		/// <param name='theGame'>
		/// The game that the tutorial is created on
		/// </param>
		public Tutorial(Game theGame) : base(theGame)
		{
		}

		private void Dealloc()
		{
			// Removes the fade overlay from the screen and the active goal from the game's
			// components.
			gameplay.RemoveSubviewFromScreen(fade);
			Game.Components.Remove (activeGoal);
		}
		
		#endregion
		
		#region GameComponent
		
		/// <summary>
		/// Allows the game component to perform any initialization it needs to before starting
		/// to run.  This is where it can query for any required services and load content.
		/// </summary>
		public override void Initialize()
		{	
			if (fade == null)
			{
				fade = new Fade(Game);
				fade.FadeDuration = 0.5f;
				gameplay.AddSubviewToScreen(fade);
				// A draw order of 999 keeps the fade above the other views so stage changes are
				// hidden behind it.
				fade.DrawOrder = 999;
				fade.SetWidthHeightFromParent(1, 1);
			}
		}
		
		#endregion
		
		#region Gameplay
		
		/// <summary>
		/// The gameplay.
		/// </summary>
		protected TutorialGameplay gameplay;
		
		/// <summary>
		/// Gets or sets the gameplay.
		/// </summary>
		/// <value>The gameplay.</value>
		public TutorialGameplay Gameplay
		{
			get { return gameplay; }
			set { gameplay = value; }
		}
		
		#endregion		
				
		#region Goal
		 
		/// <summary>
		/// Gets or sets the active goal.
		/// </summary>
		/// <value>The active goal.</value>
		public Goal ActiveGoal
		{
			get { return activeGoal;}
			set { activeGoal = value;}
		}
		
		/// <summary>
		/// Starts in a set step of the tutorial
		/// </summary>
		/// <param name='step'>
		/// What Step
		/// </param>
		public void StartInStep(int step)
		{
			StartStage(step);
		}
		
		#endregion
		
		/// <summary>
		/// The fade.
		/// </summary>
		protected Fade fade;
		
		/// <summary>
		/// Complete this instance.
		/// </summary>
		public void Complete()
		{
			DOPProgressTracker.SharedTracker.SaveGeneralScoreForKey(1, "CLASSIC_STATUS");
			
			gameplay.WinGame();
		}
		
		/// <summary>
		/// Goes to the next stage of the tutorial
		/// </summary>
		public void NextStage()
		{
			// Stage 8 is the last goal, so finishing it ends the tutorial rather than starting a
			// stage.
			if (stage == 8)
			{
				Complete();
				return;
			}
			
			// A local copy is captured so the delegate uses this fade when the fade finishes.
			Fade strongFade = fade;
			
			// The next stage is built while the screen is fully faded, then the fade is ended to
			// reveal it.
			fade.StartWithCompletion(delegate(bool completed) {
				StartStage(stage + 1);
				strongFade.End ();
			});
		}
		
		/// <summary>
		/// Goes to the current stage
		/// </summary>
		public void RepeatStage()
		{
			fade.StartWithCompletion(delegate(bool completed) {
				this.StartStage(stage);
				fade.End();
			});
			
		}
		
		/// <summary>
		/// Starts the current stage over again due to the player dying
		/// </summary>
		public void ResetStageAfterDeath()
		{
			// After a death the goal resets in place and the fade starts from fully covered, so
			// the rebuild is hidden.
			activeGoal.Reset();
			fade.EndFromFull();
				
		}
		
		/// <summary>
		/// Starts a goal at the specified step
		/// </summary>
		/// <param name='newStage'>
		/// What step to start at.  Each step corresponds to a specific goal and series of settings
		/// </param>
		public void StartStage(int newStage)
		{
			// The stage is stored before the switch, so a number outside 0 to 8 is still recorded
			// while no goal starts.
			stage = newStage;
			
			switch (stage) 
			{
			case 0:
				StartGoal(new WatchAndLearnGoal(Game));
				DOATracker.SharedTracker.EnterState ("TutorialGameplay/TutorialStage0-WatchAndLearn");
				break;
			case 1:
				StartGoal(new FindTetrominoGoal(Game, 1));
				DOATracker.SharedTracker.EnterState ("TutorialGameplay/TutorialStage1-FindTetromino1Hint");
				break;
			case 2:
				StartGoal(new FindTetrominoGoal(Game, 2));
				DOATracker.SharedTracker.EnterState ("TutorialGameplay/TutorialStage2-FindTetromino3Hints");
				break;
			case 3:
				StartGoal(new RotateGoal(Game));
				DOATracker.SharedTracker.EnterState ("TutorialGameplay/TutorialStage3-Rotation");
				break;
			case 4:
				StartGoal(new ClearLineGoal(Game));
				DOATracker.SharedTracker.EnterState ("TutorialGameplay/TutorialStage4-ClearRow");
				break;
			case 5:
				StartGoal(new ClearFourLinesGoal(Game));
				DOATracker.SharedTracker.EnterState ("TutorialGameplay/TutorialStage5-ClearTwoRows");
				break;
			case 6:
				StartGoal(new MergeFloaterGoal(Game));
				DOATracker.SharedTracker.EnterState ("TutorialGameplay/TutorialStage6-MergeGap");
				break;
			case 7:
				StartGoal(new SpecialBlockGoal(Game));
				DOATracker.SharedTracker.EnterState ("TutorialGameplay/TutorialStage7-ClearSpecial");
				break;
			case 8:
				StartGoal(new DontDieGoal(Game));
				DOATracker.SharedTracker.EnterState ("TutorialGameplay/TutorialStage8-DontDie");
				break;
			default:
				break;
			}			
		}
		
		/// <summary>
		/// Starts a goal. Force the starting and completion of a goal with the goal methods rather than hoping it finishes because of conditions
		/// </summary>
		/// <param name='goal'>
		/// The Goal to start
		/// </param>
		public void StartGoal(Goal goal)
		{
			// The old goal is pulled out of the components before it is finished and destroyed, so
			// it is not updated once torn down.
			if (activeGoal != null)
			{
				Game.Components.Remove (activeGoal);
				activeGoal.Finish ();
				activeGoal.Destroy ();
			}
			
			activeGoal = goal;
			// Tutorial and Gameplay are set before the goal is added to the components, because
			// its Initialize uses Gameplay.
			goal.Tutorial = this;
			goal.Gameplay = gameplay;
			
			Game.Components.Add (goal);
			
			gameplay.RaiseTutorialTitleChanged(goal.TitleText);
		}
	}
}
