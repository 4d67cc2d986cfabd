/*
 * Checks the three locked modes through a refused and then a paid purchase, then plays each one.
 * It also checks that scores, play counts and achievements survive a restart and are handed to the
 * game services. Purchases go through IabHelper.TestAnswersPaid, which is set only inside a try
 * block and cleared in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Artificial.Mirage;
using Com.Lannoto.Google.Billing;
using DoP.GUI.HUD;
using LannoTo.Collections;
using DoP.ProgressTracking;
using DoP.States;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Xunit;
using static DoP.Tests.GameHost;

namespace DoP.Tests
{
	/// <summary>
	/// Jobs 7 (Pro, Nightmare and Shattered games, locked until their unlock) and 14 (progress
	/// and achievements kept and handed to the game services).
	/// </summary>
	[Collection("Game")]
	public class ModeJobTests
	{
		[Fact]
		public void ProNightmareShatteredStayLockedUntilTheFullVersionIsBoughtThenRunTheirOwnRules()
		{
			GameHost.Play(host =>
			{
				ModeSelectionMenu modes = host.OpenModes(3);
				// Entries 3 to 5 are Pro, Nightmare and Shattered.
				Assert.Equal(new[] { false, false, false }, Field<List<bool>>(modes, "mAvailable").GetRange(3, 3));
				Assert.NotNull(Field<AMView>(modes, "bannerView").Parent);
				// Without the flag the purchase is refused: the same menu stays up and Pro status
				// stays 0.
				host.Tap(Field<AMView>(modes, "buyFullVersion"));
				host.Frames(30);
				Assert.Same(modes, host.State);
				Assert.Equal(0, DOPProgressTracker.SharedTracker.GeneralScoreForKey("PRO_STATUS"));
				try {
					IabHelper.TestAnswersPaid = true;
					host.Tap(Field<AMView>(modes, "buyFullVersion"));
				} finally {
					IabHelper.TestAnswersPaid = false;
				}
				// A successful purchase replaces the mode screen with a new instance.
				host.RunUntil(() => host.State is ModeSelectionMenu && host.State != modes);
				// One purchase unlocks all three modes.
				foreach (string key in new[] { "PRO_STATUS", "NIGHTMARE_STATUS", "SHATTERED DREAM_STATUS" }) {
					Assert.Equal(1, DOPProgressTracker.SharedTracker.GeneralScoreForKey(key));
				}

				foreach (Type mode in new[] { typeof(ProGameplay), typeof(NightmareGameplay), typeof(ShatteredGameplay) }) {
					host.Frames(30);
					host.Tap(Field<AMView>(host.State, "playButton"));
					host.RunUntil(() => mode.IsInstanceOfType(host.State));
					Gameplay game = (Gameplay)host.State;
					host.Frames(60);
					if (game is ProGameplay) {
						Assert.Equal(9, game.Level);
						Assert.Equal("game_bcg_blue_aurora", game.Renderer.Theme.SkyTextureName);
					} else if (game is ShatteredGameplay) {
						Assert.True(game.Renderer.Theme.Glitching);
						Assert.NotNull(game.Hud.Hud.ViewForKey("score"));
					} else {
						// Nightmare: the clock replaces score and lines and runs once a piece is moved.
						Assert.IsType<HUDTime>(game.Hud);
						Assert.Null(game.Hud.Hud.ViewForKey("score"));
						AMLabel clock = (AMLabel)game.Hud.Hud.ViewForKey("time");
						host.TouchPiece(game);
						host.RunUntil(() => game.Time > 1.0, 10);
						Assert.StartsWith("0:01:", clock.Text);
					}
					// Selecting 4 after Pro and 5 after Nightmare makes the next mode screen's
					// play button start the next mode in the loop.
					DOPProgressTracker.SharedTracker.SaveGeneralScoreForKey(mode == typeof(ProGameplay) ? 4 : 5, "lastSelectedMode");
					host.Tap((AMView)game.Hud.Hud.ViewForKey("pause"));
					host.Frames(30);
					host.Tap((AMView)game.Hud.PauseMenu.ViewForKey("menuButton"));
					host.RunUntilState<ModeSelectionMenu>();
				}
			});
		}

		[Fact]
		public void ScoresAndAchievementsAreKeptAcrossStartsAndHandedToTheGameServices()
		{
			int score = 0;
			// Console output is captured only around ending the game and restored in finally. The
			// submitted score shows up there as a printed submitScore.
			StringWriter printed = new StringWriter();
			TextWriter console = Console.Out;
			GameHost.Play(host =>
			{
				host.OpenModes(1);
				host.Tap(Field<AMView>(host.State, "playButton"));
				Gameplay game = host.RunUntilState<ClassicGameplay>();
				host.TouchPiece(game);
				host.Frames(60);
				score = game.Score;
				Console.SetOut(printed);
				try {
					// As when the rising field reaches the top.
					game.EndGame();
					host.Frames(30);
				} finally {
					Console.SetOut(console);
				}
				Assert.Contains("submitScore", printed.ToString());
			});
			GameHost.Play(host =>
			{
				host.RunUntilState<MainMenu>();
				DOPProgressTracker tracker = DOPProgressTracker.SharedTracker;
				// One finished game counts as one play, and its score is kept for the classic
				// leaderboard.
				Assert.Equal(1, tracker.UserScoreForKey("GAMEPLAYS_COUNT"));
				Assert.Equal(score, tracker.UserScoreForKey("CLASSIC_LEADERBOARD_ID"));
				Assert.True(Field<PersistentDictionary<string, int>>(tracker, "achievementsStore").ContainsKey("ACHIEVEMENT_ID_GAMEPLAYS_COUNT"));
			}, fresh: false);
		}
	}
}
