using System.Collections.Generic;
using System.Reflection;
using DoP.GameplayElements;
using Artificial.Mirage;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using DoP.ProgressTracking;
using DoP.GUI;
using DoP.GUI.HUD;
using DoP.Players;
using DoP.States;
using DoP.Tutorials;
using Xunit;
using static DoP.Tests.GameHost;

namespace DoP.Tests
{
	/// <summary>
	/// Jobs 5 (tutorial) and 8 (puzzle menu and puzzles), started from the mode selection.
	/// </summary>
	[Collection("Game")]
	public class TutorialPuzzleJobTests
	{
		/// <summary>
		/// Main menu > play > the mode card given > its play button.
		/// </summary>
		static void PlayMode(GameHost host, int mode)
		{
			host.Tap(Field<AMView>(host.OpenModes(mode), "playButton"));
		}

		/// <summary>
		/// Each stage's start (or restart) shows Skip tutorial again: it is still there once the
		/// button's fades (0.7 s) are over.
		/// </summary>
		static void SkipTutorialStaysShown(GameHost host, HUDTutorial hud)
		{
			System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
			host.RunUntil(() => clock.Elapsed.TotalSeconds > 1.5);
			AMView skipTutorial = Field<AMView>(hud, "skipTutorialButton");
			Assert.True(skipTutorial.AllowInput && skipTutorial.Opacity >= 1);
		}

		[Fact]
		public void TutorialSkipsTheDemoThenAStageAdvancesWhenMetRestartsOnDeathAndSkipLeadsOn()
		{
			GameHost.Play(host =>
			{
				PlayMode(host, 0);
				TutorialGameplay gameplay = host.RunUntilState<TutorialGameplay>();
				Tutorial tutorial = Field<Tutorial>(gameplay, "tutorial");
				HUDTutorial hud = gameplay.Hud;
				AMLabel title = Field<AMLabel>(hud, "title");
				Assert.Equal(0, tutorial.CurrentStep);
				Assert.StartsWith("Welcome to Dream of Pixels", title.Text);
				// The finger follows the recorded player, which mines its first piece after 3.5 s
				// and its second 1.5 s later.
				SimplePlaybackPlayer demo = Field<SimplePlaybackPlayer>(tutorial.ActiveGoal, "player");
				TheFinger finger = Field<TheFinger>(hud, "theFinger");
				Assert.Same(demo, finger.Player);
				Assert.Same(hud.Hud, finger.Parent);
				host.RunUntil(() => gameplay.TetrominosMined > 1, 15);
				// Skip demo (shown after 4.5 s) leads on to the first lesson.
				AMView skipDemo = Field<AMView>(hud, "skipDemoButton");
				host.RunUntil(() => skipDemo.AllowInput && skipDemo.Opacity >= 1, 10);
				host.Tap(skipDemo);
				host.RunUntil(() => tutorial.CurrentStep == 1 && title.Text.StartsWith("Find the piece"), 5);
				Assert.Contains(Flurry.FlurryClient.Lines, l => l.Contains("SkipDemoButton"));

				// Stage 1 lights one place of the piece shown. A death (the board sunk too far)
				// restarts the stage: the board comes back with a new hint.
				List<Piece> hints = Field<List<Piece>>(gameplay, "hintPieces");
				Piece hint = Assert.Single(hints);
				gameplay.VerticalOffset = -3;
				host.Frames(2);
				Assert.Equal(1, tutorial.CurrentStep);
				Assert.Equal(2, gameplay.VerticalOffset);
				Assert.NotSame(hint, Assert.Single(hints));
				SkipTutorialStaysShown(host, hud);

				// Touching the hinted piece mines it, which meets the goal and moves on.
				Tetromino piece = hints[0].Tetromino;
				Player player = Field<Player>(gameplay, "player");
				Vector3 middle = new Vector3(piece.Position.X + piece.MassCenter.X, piece.Position.Y + piece.MassCenter.Y, 0);
				host.Tap(player.TouchLocationOfWorldPositionState(middle, TouchLocationState.Pressed).Position);
				host.RunUntil(() => title.Text == "Well done!", 5);
				host.RunUntil(() => tutorial.CurrentStep == 2, 5);
				// Asked for more hints than the piece has places, it shows as many as it finds.
				gameplay.ShowHints(gameplay.TetrominoSelection.Paths.Count + 1);
				Assert.InRange(hints.Count, 1, gameplay.TetrominoSelection.Paths.Count);

				// Skip tutorial, still shown, leads on to the mode selection.
				SkipTutorialStaysShown(host, hud);
				host.Tap(Field<AMView>(hud, "skipTutorialButton"));
				host.RunUntilState<ModeSelectionMenu>(5);
			});
		}

		/// <summary>
		/// A finger pressed on the first cell, drawn over the others and lifted (grid cells, row 1 at the bottom).
		/// </summary>
		static void Draw(GameHost host, Gameplay gameplay, params Point[] cells)
		{
			Player player = Field<Player>(gameplay, "player");
			for (int i = 0; i < cells.Length; i++) {
				Vector2 at = player.TouchLocationOfWorldPositionState(new Vector3(cells[i].X + 0.5f, cells[i].Y + 0.5f, 0), TouchLocationState.Moved).Position;
				host.Touch(i == 0 ? TouchLocationState.Pressed : TouchLocationState.Moved, at);
				host.Frames(2);
				if (i == cells.Length - 1) {
					host.Touch(TouchLocationState.Released, at);
					host.Frames(2);
				}
			}
		}

		[Fact]
		public void PuzzleMenuOpensTheFirstPuzzleWhichSolvedUnlocksTheNext()
		{
			GameHost.Play(host =>
			{
				DOPProgressTracker.SharedTracker.SaveGeneralScoreForKey(1, "PUZZLE_STATUS");
				PlayMode(host, 2);
				PuzzleGameMenu menu = host.RunUntilState<PuzzleGameMenu>();
				Assert.Equal(0, DOPProgressTracker.SharedTracker.GeneralScoreForKey("PUZZLE_4_STATUS"));
				host.Tap(Field<System.Collections.Generic.List<DOPPuzzleIcon>>(menu, "puzzleIcons")[0].Parent);
				PuzzleGameplay puzzle = host.RunUntilState<PuzzleGameplay>();
				host.Frames(60);
				// "Tower" (1.png, pieces O then I): the O under the I goes first.
				Draw(host, puzzle, new Point(4, 2), new Point(5, 2), new Point(5, 3), new Point(4, 3));
				host.RunUntil(() => puzzle.TetrominosMined == 1, 5);
				Draw(host, puzzle, new Point(4, 4), new Point(4, 5), new Point(4, 6), new Point(4, 7));
				host.RunUntil(() => puzzle.IsFinished, 10);
				Assert.Equal(1, DOPProgressTracker.SharedTracker.UserScoreForKey("PUZZLE_1_STATUS"));
				Assert.True(DOPProgressTracker.SharedTracker.GeneralScoreForKey("PUZZLE_4_STATUS") > 0);
			});
		}
	}
}
