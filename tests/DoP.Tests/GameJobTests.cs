/*
 * Drives whole games through GameHost: it taps views, feeds touches and Back, and runs frames
 * until a condition holds or a limit passes. Views are reached through Field with the screens'
 * field names. The xUnit collection keeps these tests sequential, since they share the tracker and
 * stored files. A Play call with fresh set to false starts a second session over what the first
 * one stored, which is how saving is tested.
 */
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Reflection;
using Artificial.Mirage;
using DoP.GameplayElements;
using DoP.GUI.HUD;
using DoP.ProgressTracking;
using DoP.States;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Xunit;
using static DoP.Tests.GameHost;

namespace DoP.Tests
{
	/// <summary>
	/// Jobs 4 (mode selection), 6 (classic game), 9 (pause) and 13 (save and resume).
	/// </summary>
	[Collection("Game")]
	public class GameJobTests
	{
		/// <summary>
		/// ViewForKey's result is cast, so a key that maps to something other than an AMView throws
		/// here.
		/// </summary>
		static AMView View(AMContainer container, string key)
		{
			return (AMView)container.ViewForKey(key);
		}

		[Fact]
		public void ModeSelectionStartsUnlockedModesAndOffersTheFullVersionOnLockedOnes()
		{
			GameHost.Play(host =>
			{
				ModeSelectionMenu modes = host.OpenModes(3);
				AMSlideView carousel = Field<AMSlideView>(modes, "slideView");
				AMView modeView = Field<AMView>(modes, "modeView");
				// The first three modes are open and the last three are locked.
				Assert.Equal(new[] { true, true, true, false, false, false }, Field<List<bool>>(modes, "mAvailable"));
				// The locked Pro card: the banner with the mode's title, how to unlock it and the upgrade offer in place of play.
				host.RunUntil(() => modeView.Parent == null, 5);
				Assert.Equal(3, carousel.CurrentView);
				Assert.NotNull(Field<AMView>(modes, "bannerView").Parent);
				Assert.Equal("PRO", Field<AMLabel>(modes, "bannerTitle").Text);
				Assert.StartsWith("To unlock Pro reach level 9", Field<AMLabel>(modes, "bannerDescription").Text);
				Assert.NotNull(Field<AMView>(modes, "buyFullVersion").Parent);

				// A side card scrolls to it and brings back the mode's title and play button.
				host.Tap((AMView)carousel.Subviews[2]);
				host.RunUntil(() => carousel.CurrentView == 2 && modeView.Opacity == 1, 5);
				Assert.Equal("PUZZLE", Field<AMLabel>(modes, "modeTitle").Text);

				// Signed out, the game services' sign-in button stands where leaderboards and achievements go.
				Assert.Null(Field<AMView>(modes, "leaderboardsButton").Parent);
				// Only calls made after this count are searched, so earlier sign-in traffic can't
				// satisfy the check.
				int calls = Android.Runtime.JNIEnv.Calls.Count;
				host.Tap(Field<AMView>(modes, "googleSigninButton"));
				Assert.Contains(Android.Runtime.JNIEnv.Calls.GetRange(calls, Android.Runtime.JNIEnv.Calls.Count - calls), c => c.IndexOf("signin", StringComparison.OrdinalIgnoreCase) >= 0);

				// The first tap scrolls the side card to the centre, and the second tap, on the
				// now current card, starts the mode.
				host.Tap((AMView)carousel.Subviews[1]);
				host.RunUntil(() => carousel.CurrentView == 1, 5);
				host.Tap((AMView)carousel.Subviews[1]);
				host.RunUntilState<ClassicGameplay>();
			});
		}

		[Fact]
		public void ClassicGameClearsARowByTouchScoresRisesAndEndsOnTheDeathScreenKeepingTheBest()
		{
			GameHost.Play(host =>
			{
				ClassicGameplay game = host.StartClassic();
				Playfield field = game.Playfield;
				Grid grid = field.Grid;
				Assert.NotEmpty(game.TetrominoSelection.Paths);
				float offset = game.VerticalOffset;
				host.Frames(30);
				Assert.True(game.VerticalOffset < offset, "The field rises");

				// A cell only one offered piece covers; that piece's lowest row is emptied but for it.
				List<TetrominoPath> paths = game.TetrominoSelection.Paths;
				Point only = Point.Zero;
				TetrominoPath chosen = null;
				// Cells run from 1 to Width and Height inclusive. The search goes row by row and
				// stops at the first cell covered by exactly one offered path start.
				for (int y = 1; y <= field.Height && chosen == null; y++) {
					for (int x = 1; x <= field.Width && chosen == null; x++) {
						List<TetrominoPath> over = paths.FindAll(path => path.Start.CoversCoordinate(new Point(x, y)));
						if (over.Count == 1) {
							only = new Point(x, y);
							chosen = over[0];
						}
					}
				}
				Assert.NotNull(chosen);
				// Only the chosen row is touched. Cells the chosen piece covers stay as they are.
				for (int x = 1; x <= field.Width; x++) {
					if (!chosen.Start.CoversCoordinate(new Point(x, only.Y))) {
						grid.Clear(new Point(x, only.Y));
					}
				}
				// Touching that one cell can only pick the chosen piece.
				host.TouchPiece(game, cell => cell == only);
				host.RunUntil(() => game.Lines > 0, 10);
				Assert.Equal(1, game.TetrominosMined);
				Assert.True(game.Score > 0);
				host.Frames(10);
				Assert.Equal(game.Score.ToString(), ((AMLabel)game.Hud.Hud.ViewForKey("score")).Text);

				// A board no piece fits: the next touch is the last, the death screen follows.
				for (int y = 1; y <= field.Height; y++) {
					for (int x = 1; x <= field.Width; x++) {
						// A checkerboard: a cell is filled where x + y is even.
						if ((x + y) % 2 == 0) grid.Fill(new Point(x, y)); else grid.Clear(new Point(x, y));
					}
				}
				host.TouchPiece(game, cell => true);
				host.RunUntil(() => game.IsFinished, 10);
				Assert.True(Field<DoP.GUI.DeathGUI>(game.Hud, "deathGUI").IsVisible);
				// Then the popups (best score, upgrade), each continued, and the game-over screen.
				host.RunUntil(() => {
					AMContainer popup = game.Hud.Information;
					if (popup != null && popup.Parent != null && popup.Opacity == 1) {
						host.Tap(View(popup, "continueButton"));
					}
					return game.Hud.GameOver.Parent != null;
				}, 20);
				// The run's score must have been kept as the best classic score.
				Assert.Equal(game.Score, DOPProgressTracker.SharedTracker.UserScoreForKey("CLASSIC_LEADERBOARD_ID_BEST_SCORE"));
			});
		}

		[Fact]
		public void PauseFromTheHudOrBackResumesRestartsAndLeavesForTheModes()
		{
			GameHost.Play(host =>
			{
				ClassicGameplay game = host.StartClassic();
				HUDBasic hud = game.Hud;
				AMContainer menu = hud.PauseMenu;
				host.TouchPiece(game, cell => true);
				// The tap waits until the pause button has fully faded in.
				host.RunUntil(() => game.TetrominosMined == 1 && View(hud.Hud, "pause").Opacity == 1, 5);

				host.Tap(View(hud.Hud, "pause"));
				Assert.True(game.Paused);
				host.RunUntil(() => menu.Parent != null && menu.Opacity == 1, 5);
				host.Tap(View(menu, "resumeButton"));
				host.RunUntil(() => menu.Parent == null, 5);
				Assert.False(game.Paused);

				// Back pauses the game just as the pause button does.
				host.Back();
				host.RunUntil(() => game.Paused, 5);
				host.RunUntil(() => menu.Opacity == 1, 5);
				host.Tap(View(menu, "restartButton"));
				// Restart is seen as the mined count going back to 0 with the menu closed.
				host.RunUntil(() => game.TetrominosMined == 0 && !game.Paused && menu.Parent == null, 5);

				host.Back();
				host.RunUntil(() => menu.Opacity == 1, 5);
				host.Tap(View(menu, "menuButton"));
				host.RunUntilState<ModeSelectionMenu>();
			});
		}

		[Fact]
		public void LeavingAGameMidPlaySavesItAndTheNextStartResumesIt()
		{
			// Kept outside the first session so the second one can compare against it.
			int score = 0, mined = 0;
			List<bool> board = new List<bool>();
			GameHost.Play(host =>
			{
				ClassicGameplay game = host.StartClassic();
				host.TouchPiece(game, cell => true);
				host.RunUntil(() => game.TetrominosMined == 1, 5);
				host.TouchPiece(game, cell => true);
				host.RunUntil(() => game.TetrominosMined == 2, 5);
				score = game.Score;
				mined = game.TetrominosMined;
				// The grid is read row-major from 1, the same order used when comparing after
				// resuming.
				for (int y = 1; y <= game.Playfield.Height; y++) {
					for (int x = 1; x <= game.Playfield.Width; x++) {
						board.Add(game.Playfield.Grid.Cells[y][x].Full);
					}
				}
				// Closing the window pauses the activity, which deactivates the game: it pauses and saves.
				IsolatedStorageFile.GetUserStoreForApplication().DeleteFile("lastgameplaysave");
				host.CloseWindow();
				Assert.True(game.Paused);
			});
			GameHost.Play(host =>
			{
				// The next start goes straight back to the game, paused with its pause menu shown.
				ClassicGameplay game = host.RunUntilState<ClassicGameplay>();
				Assert.True(game.Paused);
				Assert.NotNull(game.Hud.PauseMenu.Parent);
				Assert.Equal(score, game.Score);
				Assert.Equal(mined, game.TetrominosMined);
				List<bool> resumed = new List<bool>();
				for (int y = 1; y <= game.Playfield.Height; y++) {
					for (int x = 1; x <= game.Playfield.Width; x++) {
						resumed.Add(game.Playfield.Grid.Cells[y][x].Full);
					}
				}
				Assert.Equal(board, resumed);
			}, fresh: false);
		}
	}
}
