/*
 * Plays the menu screens as a player would: main menu, settings, credits, more games and the Back
 * button. Slider changes are made by real drags. AlertDialog.Answer decides how each dialog is
 * answered. Settings and progress are checked in a second session started with fresh set to false,
 * to show they were stored.
 */
using System;
using System.Linq;
using System.Reflection;
using Artificial.Mirage;
using DoP.Helpers;
using DoP.ProgressTracking;
using DoP.Sound;
using DoP.States;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using Xunit;
using static DoP.Tests.GameHost;

namespace DoP.Tests
{
	/// <summary>
	/// Jobs 3, 10, 11, 12 and 20: the main menu, settings, credits and more-games screens, and the
	/// device Back button, driven as a player taps them.
	/// </summary>
	[Collection("Game")]
	public class MenuJobTests
	{
		static SettingsMenu OpenSettings(GameHost host)
		{
			host.Tap(Field<AMView>(host.ReadyMainMenu(), "settingsButton"));
			return host.RunUntilState<SettingsMenu>();
		}

		/// <summary>
		/// A finger takes the slider's handle and drags it along the track to the fraction given.
		/// </summary>
		static void Drag(GameHost host, AMSlider slider, float fraction)
		{
			// The track is taken as the slider's first subview and the handle as the track's
			// first, so this relies on that order.
			AMView track = (AMView)slider.Subviews.First();
			AMView handle = (AMView)track.Subviews.First();
			Artificial.Everywhere.RectangleF start = handle.GlobalInputBounds, bounds = track.GlobalInputBounds;
			// The drag starts at the handle's centre and ends at the given fraction of the track's
			// width, at the same height. For example, 0.02 of a 200 px track is 4 px from its left
			// edge.
			Vector2 from = new Vector2(start.X + start.Width / 2, start.Y + start.Height / 2);
			Vector2 to = new Vector2(bounds.X + bounds.Width * fraction, from.Y);
			host.Touch(TouchLocationState.Pressed, from);
			host.Frames(1);
			// Four moves at quarter steps, one frame each, so the slider sees a gradual drag.
			for (int i = 1; i <= 4; i++)
			{
				host.Touch(TouchLocationState.Moved, Vector2.Lerp(from, to, i / 4f));
				host.Frames(1);
			}
			host.Touch(TouchLocationState.Released, to);
			host.Frames(2);
			// A snapping slider reports its value when the handle has slid onto its step.
			host.RunUntil(() => !handle.XAnimation.Animating, 5);
		}

		[Fact]
		public void MainMenuButtonsLeadWhereTheirCodeSays()
		{
			GameHost.Play(host =>
			{
				MainMenu menu = host.ReadyMainMenu();
				host.Tap(Field<AMView>(menu, "moreGamesButton"));
				// The more-games button opens an intent whose data names more_games.
				Assert.Contains("more_games", Android.Content.Context.LastStartedIntent.Data.ToString());
				host.Tap(Field<AMView>(OpenSettings(host), "backButton"));
				host.Tap(Field<AMView>(host.ReadyMainMenu(), "playButton"));
				host.RunUntilState<ModeSelectionMenu>();
			});
		}

		[Fact]
		public void SettingsTakeEffectPersistAndResetReplaysTheBenchmark()
		{
			GameHost.Play(host =>
			{
				SettingsMenu settings = OpenSettings(host);
				// Drags to 0.02 land on the low end, where both volumes must read exactly 0.
				Drag(host, Field<AMSlider>(settings, "soundSlider"), 0.02f);
				Drag(host, Field<AMSlider>(settings, "musicSlider"), 0.02f);
				Assert.Equal(0, SoundEffects.Instance.GlobalVolume);
				Assert.Equal(0, MediaPlayer.Volume);
				// Above the measured level the game asks first; the second change is not asked.
				Android.App.AlertDialog.Answer = d => "Yes";
				Drag(host, Field<AMSlider>(settings, "graphicsSlider"), 0.98f);
				Assert.Equal(Performance.High, PerformanceProfile.CurrentPerformance);
				Drag(host, Field<AMSlider>(settings, "graphicsSlider"), 0.02f);
				Assert.Equal(Performance.VeryLow, PerformanceProfile.CurrentPerformance);
			});
			GameHost.Play(host =>
			{
				// Both volumes are still 0 after restarting, so they were stored.
				Assert.Equal(0, SoundEffects.Instance.GlobalVolume);
				Assert.Equal(0, Music.Instance.GlobalVolume);
				// A non-zero Pro status, so the reset can be seen clearing it.
				DOPProgressTracker.SharedTracker.SaveGeneralScoreForKey(1, "PRO_STATUS");
				// Closed on the settings, the game starts there again.
				SettingsMenu settings = host.RunUntilState<SettingsMenu>();
				Android.App.AlertDialog.Answer = d => "Yes";
				host.Tap(Field<AMView>(settings, "resetProgress"));
				// Cleared once the reset is confirmed, so later dialogs are not answered.
				Android.App.AlertDialog.Answer = null;
				host.RunUntilState<BenchmarkMenu>();
				// The reset runs the benchmark again before returning to the main menu, and it
				// restores the sound volume to 1.
				host.RunUntilState<MainMenu>();
				Assert.Equal(0, DOPProgressTracker.SharedTracker.GeneralScoreForKey("PRO_STATUS"));
				Assert.Equal(1, DOPProgressTracker.SharedTracker.GeneralScoreForKey("applicationdidrunbenchmark"));
				Assert.Equal(1, SoundEffects.Instance.GlobalVolume);
			}, fresh: false);
		}

		[Fact]
		public void CreditsScrollAndBackReturnsToSettings()
		{
			GameHost.Play(host =>
			{
				host.Tap(Field<AMView>(OpenSettings(host), "creditsButton"));
				CreditsMenu credits = host.RunUntilState<CreditsMenu>();
				AMScrollView scroll = Field<AMScrollView>(credits, "scrollView");
				// The credits view holds more than ten subviews, one per line of credits.
				Assert.True(scroll.Subviews.Count > 10, "credits.txt lines");
				float y = scroll.Y;
				host.Frames(60);
				Assert.True(scroll.Y < y, "scrolls");
				host.Tap(Field<AMView>(credits, "backButton"));
				host.RunUntilState<SettingsMenu>();
			});
		}

		[Fact]
		public void MoreGamesShowsItsImageAndBackReturnsToTheMainMenu()
		{
			GameHost.Play(host =>
			{
				host.ReadyMainMenu();
				// The more-games screen is entered by starting a transition directly.
				host.Game.Transition.StartTransitionToState(host.Game.GetState(DOPGameState.MoreGames));
				MoreGamesMenu menu = host.RunUntilState<MoreGamesMenu>();
				Assert.Contains(host.Game.Screen.Subviews.OfType<AMImage>(), image => image.Width == 25 && image.Texture.Name.Contains("more-games"));
				host.Tap(Field<AMView>(menu, "backButton"));
				host.RunUntilState<MainMenu>();
			});
		}

		[Fact]
		public void BackLeadsAsBackButtonPressedSaysAndYesQuits()
		{
			GameHost.Play(host =>
			{
				// Back on the loader asks to quit, as on the main menu.
				Android.App.AlertDialog.Answer = d => "No";
				Android.App.AlertDialog.LastShown = null;
				host.Frames(1);
				host.Back();
				Assert.IsType<Loader>(host.State);
				Assert.Contains("quit", Android.App.AlertDialog.LastShown.Message);
				host.Tap(Field<AMView>(host.ReadyMainMenu(), "playButton"));
				host.RunUntilState<ModeSelectionMenu>();
				// Back on the mode screen returns to the main menu, where settings are opened
				// next.
				host.Back();
				host.Tap(Field<AMView>(OpenSettings(host), "creditsButton"));
				host.RunUntilState<CreditsMenu>();
				// Back on the credits goes to the main menu, while their back button returns to
				// the settings.
				host.Back();
				host.RunUntilState<MainMenu>();
				host.Game.Transition.StartTransitionToState(host.Game.GetState(DOPGameState.PuzzleGameMenu));
				host.RunUntilState<PuzzleGameMenu>();
				// Back on the puzzle menu leads to the mode screen, and Back again leads to the
				// main menu.
				host.Back();
				host.RunUntilState<ModeSelectionMenu>();
				host.Back();
				host.ReadyMainMenu();
				bool exiting = false;
				// Exiting is recorded, so the first Back answered No can be shown not to quit.
				host.Game.Exiting += delegate { exiting = true; };
				Android.App.AlertDialog.Answer = d => "No";
				host.Back();
				Assert.Contains("quit", Android.App.AlertDialog.LastShown.Message);
				Assert.False(exiting);
				Android.App.AlertDialog.Answer = d => "Yes";
				host.Back();
				Assert.True(exiting);
			});
		}
	}
}
