/*
 * Checks the state machine and the stores behind it: the two phases of a transition, scores and
 * achievements surviving a rebuilt tracker, the order in which modes unlock, and sound settings
 * and the benchmark level across restarts. Private members are reached by reflection through the
 * Private binding flags. Reload empties the tracker's static field so the next SharedTracker read
 * returns a tracker rebuilt from what was stored. Tests that change the performance level restore
 * the earlier level in a finally block.
 */
using System.Collections.Generic;
using System.Reflection;
using Artificial.Mirage;
using DoP.Helpers;
using DoP.ProgressTracking;
using DoP.Sound;
using DoP.States;
using LannoTo.Collections;
using Xunit;

namespace DoP.Tests
{
	/// <summary>
	/// The states' swap, the progress they keep and the rules they unlock modes by.
	/// </summary>
	[Collection("Game")]
	public class StatesTests
	{
		const BindingFlags Private = BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic;

		/// <summary>
		/// What a new process would read: the tracker built anew from its stores.
		/// </summary>
		static DOPProgressTracker Reload()
		{
			typeof(DOPProgressTracker).GetField("progressTracker", Private).SetValue(null, null);
			return DOPProgressTracker.SharedTracker;
		}

		static List<AMView> ViewsOf(GameState state)
		{
			// Returns a copy, so the list taken before a transition still holds the old state's
			// views after the state changes its own list.
			return new List<AMView>((List<AMView>)typeof(GameState).GetField("screenViews", Private).GetValue(state));
		}

		[Fact]
		public void TransitionTakesTheStateOutAndLaysTheNextIn()
		{
			GameHost.Play(host =>
			{
				MainMenu menu = host.RunUntilState<MainMenu>();
				List<AMView> menuViews = ViewsOf(menu);
				Assert.NotEmpty(menuViews);
				SettingsMenu settings = (SettingsMenu)host.Game.GetState(DOPGameState.SettingsMenu);
				host.Game.Transition.StartTransitionToState(settings);
				// Until the cover is drawn, the menu stays and the settings wait.
				Assert.Same(menu, host.State);
				Assert.Same(settings, host.Game.Transition.ActiveState);
				// Between the start of the transition and the swap, the transition's ActiveState
				// is already the settings menu, yet host.State still reports the main menu and the
				// settings are not a component yet.
				Assert.DoesNotContain(settings, host.Game.Components);
				host.RunUntilState<SettingsMenu>();

				Assert.DoesNotContain(menu, host.Game.Components);
				Assert.Contains(settings, host.Game.Components);
				// After the swap, none of the menu's views remain on the screen and every settings
				// view is on it.
				Assert.DoesNotContain(menuViews, view => host.Game.Screen.Subviews.Contains(view));
				Assert.NotEmpty(ViewsOf(settings));
				Assert.All(ViewsOf(settings), view => Assert.Contains(view, host.Game.Screen.Subviews));
			});
		}

		[Fact]
		public void TrackerKeepsScoresAndAchievementsAcrossAReload()
		{
			GameHost.Play(host =>
			{
				DOPProgressTracker tracker = DOPProgressTracker.SharedTracker;
				tracker.SaveUserScoreForKeyReport(1234, "CLASSIC_LEADERBOARD_ID_BEST_SCORE", false);
				tracker.SaveGeneralScoreForKey(7, "TOTAL_GAMEPLAY_COUNT_TILL_POPUP");
				// Two reports for the same achievement keep the higher one: 60 then 30 still reads
				// 60 after the reload.
				tracker.ReportAchievement("ACHIEVEMENT_ID_LINE_MERGES_PROGRESS", 60);
				tracker.ReportAchievement("ACHIEVEMENT_ID_LINE_MERGES_PROGRESS", 30);

				tracker = Reload();
				Assert.Equal(1234, tracker.UserScoreForKey("CLASSIC_LEADERBOARD_ID_BEST_SCORE"));
				Assert.Equal(7, tracker.GeneralScoreForKey("TOTAL_GAMEPLAY_COUNT_TILL_POPUP"));
				PersistentDictionary<string, int> achievements = (PersistentDictionary<string, int>)typeof(DOPProgressTracker).GetField("achievementsStore", Private).GetValue(tracker);
				Assert.Equal(60, achievements.AsDictionary()["ACHIEVEMENT_ID_LINE_MERGES_PROGRESS"]);
			});
		}

		[Fact]
		public void ModesUnlockOnceAndClassicOnlyAfterTheTutorial()
		{
			GameThread.Run(() =>
			{
				DOPProgressTracker tracker = Reload();
				// Removing the three status keys leaves every mode locked at the start.
				foreach (string key in new[] { "TUTORIAL_STATUS", "CLASSIC_STATUS", "PUZZLE_STATUS" })
					tracker.RemoveGeneralScoreForKey(key);

				// UnlockMode returns true only the first time a mode unlocks: classic is refused
				// before the tutorial, the tutorial unlocks once, then classic and puzzle each
				// unlock once, and nightmare is still refused.
				Assert.False(ModeProgressHelper.UnlockMode(DOPGameState.ClassicGameplay));
				Assert.True(ModeProgressHelper.UnlockMode(DOPGameState.TutorialGameplay));
				Assert.False(ModeProgressHelper.UnlockMode(DOPGameState.TutorialGameplay));
				Assert.True(ModeProgressHelper.UnlockMode(DOPGameState.ClassicGameplay));
				Assert.False(ModeProgressHelper.UnlockMode(DOPGameState.ClassicGameplay));
				Assert.True(ModeProgressHelper.UnlockMode(DOPGameState.PuzzleGameplay));
				Assert.False(ModeProgressHelper.UnlockMode(DOPGameState.PuzzleGameplay));
				Assert.False(ModeProgressHelper.UnlockMode(DOPGameState.NightmareGameplay));
				// The unlock is persisted: a tracker rebuilt once more still reads 1 under
				// CLASSIC_STATUS.
				Assert.Equal(1, Reload().GeneralScoreForKey("CLASSIC_STATUS"));
			});
		}

		[Fact]
		public void SoundAndMusicSwitchedOffStayOffAfterARestart()
		{
			GameHost.Play(host =>
			{
				host.RunUntilState<MainMenu>();
				Assert.True(SoundEffects.SoundEnabled() && Music.IsMusicEnabled());
				// Both switches are turned off in this run and read back in a second run that
				// keeps stored data.
				SoundEffects.EnableSound(false);
				Music.MusicEnabled(false);
			});
			GameHost.Play(host =>
			{
				host.RunUntilState<MainMenu>();
				Assert.False(SoundEffects.SoundEnabled());
				Assert.False(Music.IsMusicEnabled());
			}, fresh: false);
		}

		[Fact]
		public void ResetRerunsTheBenchmarkWhoseLevelTheNextStartKeeps()
		{
			Performance before = PerformanceProfile.CurrentPerformance;
			int level = 0;
			try
			{
				GameHost.Play(host =>
				{
					host.RunUntilState<MainMenu>();
					// A best row score of 99 is saved first, so the reset can be seen to bring it
					// back to 0.
					DOPProgressTracker.SharedTracker.SaveUserScoreForKeyReport(99, "CLASSIC_GAMEPLAY_BEST_ROW_SCORE", false);
					host.Game.Transition.StartTransitionToState(host.Game.GetState(DOPGameState.SettingsMenu));
					SettingsMenu settings = host.RunUntilState<SettingsMenu>();
					// Yes confirms the reset dialog; the reset then passes through the benchmark
					// state and returns to the main menu.
					Android.App.AlertDialog.Answer = d => "Yes";
					host.Tap((AMView)typeof(SettingsMenu).GetField("resetProgress", Private).GetValue(settings));
					host.RunUntilState<BenchmarkMenu>();
					host.RunUntilState<MainMenu>();

					level = DOPProgressTracker.SharedTracker.GeneralScoreForKey("benchmarkscore");
					// The benchmark stores its result under benchmarkscore as a value from 1 to 3,
					// and that value cast to Performance must be the current level.
					Assert.InRange(level, 1, 3);
					Assert.Equal((Performance)level, PerformanceProfile.CurrentPerformance);
					Assert.Equal(0, DOPProgressTracker.SharedTracker.UserScoreForKey("CLASSIC_GAMEPLAY_BEST_ROW_SCORE"));
				});
				// A new process starts at another level; the kept one is put back.
				PerformanceProfile.SetPerformance((Performance)(level % 3 + 1), true);
				GameHost.Play(host =>
				{
					host.RunUntilState<MainMenu>();
					Assert.Equal((Performance)level, PerformanceProfile.CurrentPerformance);
				}, fresh: false);
			}
			finally
			{
				PerformanceProfile.SetPerformance(before, true);
			}
		}
	}
}
