using Microsoft.Xna.Framework;
using DoP.Data;
using DoP.GameplayElements;
using DoP.GUI.HUD;
using DoP.Players;
using DoP.Sound;
using DoP.Tutorials;

namespace DoP.States
{
	/// <summary>
	/// Gameplay run by the Tutorial component: its goals edit the board, swap the player and set
	/// the title. A death restarts the current stage; skipping leads to the mode selection.
	/// </summary>
	public class TutorialGameplay : Gameplay
	{
		public event TutorialGameplayTitleDelegate TutorialTitleChanged;
		public event TutorialGameplayInputDelegate InputStatus;

		protected Tutorial tutorial;

		public TutorialGameplay(Game theGame) : this(theGame, null)
		{
		}

		public TutorialGameplay(Game theGame, SaveData theSaveData) : base(theGame, theSaveData)
		{
			if (bigPlayfield) {
				playfield = new Playfield(Game, 17, 10);
			} else {
				playfield = new Playfield(Game, 15, 8);
			}
			// The board starts full, as each goal's Reset leaves it, so the first setup finds a piece.
			for (int y = 1; y <= playfield.Height; y++) {
				for (int x = 1; x <= playfield.Width; x++) {
					playfield.Grid.Fill(new Point(x, y));
				}
			}
			playfield.Grid.RowFloated += new Grid.RowFloatedDelegate(RowFloatedOnGridEventArgs);
			playfield.CollisionEvent += new Playfield.PlayfieldCollisionDelegate(PlayfieldCollisionFromEventArgs);
			goldTetromino = new Tetromino();

			hud = new HUDTutorial(this, "hud_block");
			Hud.SkipTutorialButtonReleased += SkipTutorial;

			tutorial = new Tutorial(Game);
			tutorial.Gameplay = this;
		}

		public new HUDTutorial Hud
		{
			get { return (HUDTutorial)hud; }
		}

		/// <summary>
		/// The active goal sets the fall speed.
		/// </summary>
		public override float Gravity
		{
			get { return (tutorial.ActiveGoal != null) ? tutorial.ActiveGoal.Gravity() : base.Gravity; }
		}

		protected override void SetupTheme()
		{
			renderer.Theme.AmbientColor = new Color(147, 171, 187);
			renderer.Theme.PaletteNames.Add("tutorial");
			renderer.Theme.SkyTextureName = "dark_game_bcg";
			renderer.Theme.CloudLayer1TextureName = "game_cloud1";
			renderer.Theme.CloudLayer2TextureName = "game_cloud2";
			renderer.Theme.SkyGridTextureName = "bcg_liner";
		}

		public override void Initialize()
		{
			base.Initialize();
			Music.PlayForModeGameState(MusicMode.Classic, this);
			Game.Components.Add(tutorial);
			tutorial.StartInStep(0);
		}

		public void RaiseTutorialTitleChanged(string title)
		{
			if (TutorialTitleChanged != null) {
				TutorialTitleChanged(this, title);
			}
		}

		/// <summary>
		/// Replaces the player component, e.g. a recorded demo player by the touch player.
		/// </summary>
		public void ChangePlayer(Player newPlayer)
		{
			if (player != null) {
				Game.Components.Remove(player);
			}
			player = newPlayer;
			player.Gameplay = this;
			Game.Components.Add(player);
		}

		/// <summary>
		/// After a goal has changed cells: refreshes the grid, its drawing and the next piece's
		/// paths.
		/// </summary>
		public void GoalUpdatedPlayfield()
		{
			playfield.Grid.UpdateCellNeighbors();
			renderer.UpdatePlayfield();
			if (tetrominoSelection != null) {
				SetNextTetrominoToShape(tetrominoSelection.Tetromino.Shape);
			}
		}

		/// <summary>
		/// A death in the tutorial restarts the stage instead of ending the game.
		/// </summary>
		public override void EndGame()
		{
			tutorial.ResetStageAfterDeath();
		}

		void SkipTutorial(HUDTutorial sender)
		{
			talroDor.Transition.StartTransitionToState(new ModeSelectionMenu(talroDor));
		}

		public override void TransitionOutWillComplete()
		{
			if (tutorial.ActiveGoal != null) {
				Game.Components.Remove(tutorial.ActiveGoal);
			}
			Game.Components.Remove(tutorial);
			base.TransitionOutWillComplete();
		}
	}
}
