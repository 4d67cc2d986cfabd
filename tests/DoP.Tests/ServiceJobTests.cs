/*
 * Drives the running game through menus, taps and gameplay, then reads what reached the sound and
 * music players and the recording Android, billing, ad, game-service, analytics and crash-report
 * classes, whose static lists and flags the tests clear or set beforehand. ToMainMenu fixes the
 * answer that every later alert dialog gets before it reaches the menu, because the first main
 * menu can raise a sign-in prompt. Several tests call GameHost.Play twice, the second time with
 * fresh set to false, so that settings and purchases stored by the first run are still present.
 * IabHelper.TestAnswersPaid is reset in finally blocks, so a failed assertion cannot leave later
 * taps paid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.Runtime;
using Artificial.Mirage;
using Com.Chartboost.Sdk;
using Com.Crashlytics.Android;
using Com.Google.Ads;
using Com.Lannoto.Google.Billing;
using Com.LannoTo.Playhaven;
using DoP.GUI;
using DoP.GUI.HUD;
using DoP.ProgressTracking;
using DoP.Sound;
using DoP.States;
using Flurry;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using Xunit;
using static DoP.Tests.GameHost;

namespace DoP.Tests
{
	/// <summary>
	/// Jobs 15-19 and 21 (sound and music, the full version, ads, game services, sharing,
	/// analytics and crash reports), driven as a player drives them and read off the game's own
	/// players and the host and vendor stand-ins.
	/// </summary>
	[Collection("Game")]
	public class ServiceJobTests
	{
		static MainMenu ToMainMenu(GameHost host, string signInAnswer = "No")
		{
			// The same answer goes to any dialog shown from now on, not only the sign-in prompt;
			// "No" keeps game-service calls out of the tests that do not check them.
			Android.App.AlertDialog.Answer = d => signInAnswer;
			return host.ReadyMainMenu();
		}

		static void Wait(GameHost host, double seconds)
		{
			// Waits on the wall clock rather than on a frame count, so the pause menu's animation
			// gets real time to finish however fast the frames run.
			DateTime end = DateTime.Now.AddSeconds(seconds);
			host.RunUntil(() => DateTime.Now > end);
		}

		/// <summary>
		/// Pause button, then the pause menu fully shown.
		/// </summary>
		static AMContainer Pause(GameHost host, Gameplay game)
		{
			host.Tap((AMView)game.Hud.Hud.ViewForKey("pause"));
			Wait(host, 1.5);
			return game.Hud.PauseMenu;
		}

		static int MinoTouchClip()
		{
			// Reads the private array of last-played clip indexes by reflection; a new value in
			// the MinoTouch slot shows that a touch sound was started.
			return Field<int[]>(SoundEffects.Instance, "lastUsedIndex")[(int)SoundEvent.MinoTouch];
		}

		/// <summary>
		/// Touches the first screen point over a piece the player may move; true when that played
		/// the mino-touch sound (a clip other than the last of its four).
		/// </summary>
		static bool TouchSounded(GameHost host, Gameplay game)
		{
			int before = MinoTouchClip();
			host.TouchPiece(game);
			return MinoTouchClip() != before;
		}

		[Fact]
		public void MusicFollowsTheStateAndSoundsFollowEventsUntilSwitchedOff()
		{
			// The first main menu switches the music on; from the next start the loader plays the loading song.
			GameHost.Play(host => ToMainMenu(host));
			GameHost.Play(host =>
			{
				// Waits up to 10 for the Music instance to exist; the song it is playing by then
				// must be the loading song.
				host.RunUntil(() => Music.Instance != null, 10);
				Assert.Equal("Loading", Music.CurrentSong());
				Assert.Equal(MediaState.Playing, MediaPlayer.State);
				ToMainMenu(host);
				host.RunUntil(() => Music.CurrentSong() == "Random Logic" && MediaPlayer.State == MediaState.Playing);
				host.Tap(Field<AMView>(host.OpenModes(1), "playButton"));
				ClassicGameplay game = host.RunUntilState<ClassicGameplay>();
				host.RunUntil(() => Music.CurrentSong() == (DoP.Other.DateHelper.IsChristmas() ? "Snowflake Gift" : "Driftwood") && MediaPlayer.State == MediaState.Playing);
				Assert.True(TouchSounded(host, game));
				// The danger loop sounds while the board sinks too far.
				SoundEffectInstance danger = Field<SoundEffectInstance>(SoundEffects.Instance, "deathSound");
				float offset = game.VerticalOffset;
				// A VerticalOffset of -1.5 sinks the board far enough that within two frames the
				// danger loop is playing; the old offset is put back at once so play continues as
				// before.
				game.VerticalOffset = -1.5f;
				host.Frames(2);
				Assert.Equal(SoundState.Playing, danger.State);
				game.VerticalOffset = offset;

				// Pause > "Sound: Off" > Resume: music fades out, touches stay silent and the danger loop fades out and stops.
				AMContainer pause = Pause(host, game);
				host.Tap((AMView)pause.ViewForKey("soundButton"));
				Assert.False(SoundEffects.SoundEnabled());
				// Switching sound off is also stored in the progress tracker, as 0 under
				// soundfxenabled.
				Assert.Equal(0, DOPProgressTracker.SharedTracker.GeneralScoreForKey("soundfxenabled"));
				host.Tap((AMView)pause.ViewForKey("resumeButton"));
				// Music and the danger loop each get up to 10 to fade out, because neither of them
				// stops at once.
				host.RunUntil(() => MediaPlayer.State != MediaState.Playing, 10);
				host.RunUntil(() => danger.State == SoundState.Stopped, 10);
				Assert.False(TouchSounded(host, game));
				game.EndGame();
				// Even 120 frames after the game ends, the music must still not be playing again.
				host.Frames(120);
				Assert.NotEqual(MediaState.Playing, MediaPlayer.State);
			}, fresh: false);
		}

		[Fact]
		public void TheFullVersionUnlocksOnlyWhenTheBillingAnswersPaid()
		{
			// Cleared so that the analytics assertions see only this run's events.
			Flurry.FlurryClient.Lines.Clear();
			GameHost.Play(host =>
			{
				ToMainMenu(host);
				AMView banner = Field<AMView>(host.Game, "bannerImage");
				// The first tap reaches a billing that does not answer paid: the purchase-failed
				// event is logged, neither unlock key is set and the ad helper is still present.
				host.Tap(banner);
				Assert.Contains("InAppPurchaseFailed", FlurryClient.Lines);
				Assert.Equal(0, DOPProgressTracker.SharedTracker.GeneralScoreForKey("UNLOCKED_FULL_VERSION"));
				Assert.Equal(0, DOPProgressTracker.SharedTracker.GeneralScoreForKey("PRO_STATUS"));
				Assert.NotNull(host.Game.AdmobHelper);
				try {
					// With TestAnswersPaid set, the second tap buys: the ad helper is dropped, the
					// banner leaves the screen and all six entries of mAvailable on mode page 3
					// read true.
					IabHelper.TestAnswersPaid = true;
					host.Tap(banner);
				} finally {
					IabHelper.TestAnswersPaid = false;
				}
				Assert.Contains("InAppPurchaseSuccessful", FlurryClient.Lines);
				Assert.Null(host.Game.AdmobHelper);
				Assert.DoesNotContain(banner, host.Game.Screen.Subviews.Cast<object>());
				Assert.Equal(new[] { true, true, true, true, true, true }, Field<List<bool>>(host.OpenModes(3), "mAvailable"));
			});
		}

		[Fact]
		public void AdsReachTheirStandInsUntilTheFullVersionIsBought()
		{
			// All three request lists are cleared so the counts below cover only this test.
			Chartboost.Interstitials.Clear();
			PlayhavenHelper.Placements.Clear();
			AdView.Requests.Clear();
			GameHost.Play(host =>
			{
				ClassicGameplay game = host.StartClassic();
				// Reaching classic has already sent at least one banner request.
				Assert.NotEmpty(AdView.Requests);
				game.EndGame();
				host.Frames(10);
				// One interstitial per placement reached, in this order; the second ad service
				// must have received the same placements in the same order.
				Assert.Equal(new[] { "bootup", "mainmenu", "modeselectionmenu", "gameplayend" }, Chartboost.Interstitials);
				Assert.Equal(Chartboost.Interstitials, PlayhavenHelper.Placements);
				try {
					IabHelper.TestAnswersPaid = true;
					host.Tap(Field<AMView>(host.Game, "bannerImage"));
				} finally {
					IabHelper.TestAnswersPaid = false;
				}
				// After the purchase, a restart and another game end must add no interstitial, so
				// the count stays at 4.
				game.Restart();
				host.Frames(10);
				game.EndGame();
				host.Frames(10);
				Assert.Equal(4, Chartboost.Interstitials.Count);
			});
			// The banner count is taken after the first run, so the second run, which keeps the
			// purchase, can be checked for zero new requests.
			int banners = AdView.Requests.Count;
			GameHost.Play(host =>
			{
				ToMainMenu(host);
				Assert.Equal(4, Chartboost.Interstitials.Count);
				Assert.Equal(banners, AdView.Requests.Count);
				Assert.Null(host.Game.AdmobHelper);
			}, fresh: false);
		}

		[Fact]
		public void SignInScoresAndLeaderboardsReachTheGameServices()
		{
			// Each entry logs a Java method by its name and JNI signature, followed by its
			// arguments, as the asserted strings show.
			JNIEnv.Calls.Clear();
			GameHost.Play(host =>
			{
				// The first main menu asks to sign in; Yes signs in, and the leaderboards button takes the sign-in button's place.
				MainMenu menu = ToMainMenu(host, "Yes");
				Assert.Contains("signIn()V", JNIEnv.Calls);
				AMView leaderboards = Field<AMView>(menu, "googleGamesButton");
				// The leaderboards button is added to the screen within 5, and from then on the
				// sign-in button is no longer on the screen.
				host.RunUntil(() => leaderboards.Parent != null, 5);
				Assert.Null(Field<AMView>(menu, "googleSigninButton").Parent);
				host.Tap(leaderboards);
				// The main menu's button passes null as the leaderboard id, while the mode menu's
				// button passes the classic leaderboard's id.
				Assert.Contains("showLeaderboards(Ljava/lang/String;)V null", JNIEnv.Calls);
				ModeSelectionMenu modes = host.OpenModes(1);
				host.Tap(Field<AMView>(modes, "leaderboardsButton"));
				Assert.Contains("showLeaderboards(Ljava/lang/String;)V \"CLASSIC_LEADERBOARD_ID\"", JNIEnv.Calls);
				host.Tap(Field<AMView>(modes, "achivementsButton"));
				Assert.Contains("showAchievements()V", JNIEnv.Calls);
				host.Tap(Field<AMView>(modes, "playButton"));
				ClassicGameplay game = host.RunUntilState<ClassicGameplay>();
				// Cleared so only the calls made by ending the game are checked; the game ends
				// straight away, so 0 goes to both classic leaderboards along with a
				// gameplay-count achievement report.
				JNIEnv.Calls.Clear();
				game.EndGame();
				Assert.Contains("submitScore(Ljava/lang/String;J)Z \"CLASSIC_LEADERBOARD_ID\", 0", JNIEnv.Calls);
				Assert.Contains("submitScore(Ljava/lang/String;J)Z \"CLASSIC_ROWS_LEADERBOARD_ID\", 0", JNIEnv.Calls);
				Assert.Contains(JNIEnv.Calls, c => c.StartsWith("unlockAchievement(Ljava/lang/String;I)Z \"ACHIEVEMENT_ID_GAMEPLAYS_COUNT\""));
			});
			// A fresh run answers No to the prompt, so the leaderboards button appears only after
			// the sign-in button is tapped.
			GameHost.Play(host =>
			{
				// Nothing signs in by itself: the sign-in button signs in.
				MainMenu menu = ToMainMenu(host);
				Assert.Null(Field<AMView>(menu, "googleGamesButton").Parent);
				host.Tap(Field<AMView>(menu, "googleSigninButton"));
				host.RunUntil(() => Field<AMView>(menu, "googleGamesButton").Parent != null, 5);
			});
		}

		[Fact]
		public void UrlShareAndMailReachTheHost()
		{
			GameHost.Play(host =>
			{
				MainMenu menu = ToMainMenu(host);
				// This button starts a view intent whose data must begin with the fixed prefix
				// asserted below.
				host.Tap(Field<AMView>(menu, "moreGamesButton"));
				Assert.Equal(Intent.ActionView, Context.LastStartedIntent.Action);
				Assert.StartsWith("http://news.zalmevel.net/more_games/", Context.LastStartedIntent.Data.ToString());

				PuzzleGameMenu puzzles = null;
				host.Tap(Field<AMView>(host.OpenModes(2), "playButton"));
				puzzles = host.RunUntilState<PuzzleGameMenu>();
				AMSlideView pages = Field<AMSlideView>(puzzles, "slideView");
				// Moves to the last slide page, gives it 60 frames to settle, then taps the third
				// shine button on that page.
				pages.AnimateToView(pages.Subviews.Count - 1);
				host.Frames(60);
				AMView endPage = (AMView)pages.Subviews[pages.Subviews.Count - 1];
				host.Tap(endPage.Subviews.OfType<DOPShineButton>().ElementAt(2));
				// The mail intent is not started directly: it arrives wrapped in the started
				// intent's extras under android.intent.extra.INTENT.
				Intent mail = (Intent)Context.LastStartedIntent.Extras["android.intent.extra.INTENT"];
				Assert.Equal(Intent.ActionSendto, mail.Action);
				Assert.Equal("mailto:", mail.Data.ToString());
				Assert.Equal(new[] { "studio@lannoto.com" }, mail.Extras[Intent.ExtraEmail]);
				Assert.Equal("Hey! I want to get notified when you add more puzzles!", mail.Extras[Intent.ExtraText]);
			});
			GameHost.Play(host =>
			{
				ClassicGameplay game = host.StartClassic();
				host.Tap((AMView)Pause(host, game).ViewForKey("shareButton"));
				Intent share = Context.LastStartedIntent;
				Assert.Equal(Intent.ActionSend, share.Action);
				Assert.StartsWith("Dream of Pixels is beautiful!", (string)share.Extras[Intent.ExtraText]);
				Assert.Equal("image/jpeg", share.Type);
				// The share carries text, a JPEG type and a stream extra, so a picture travels
				// with the message.
				Assert.True(share.Extras.ContainsKey(Intent.ExtraStream));
			});
		}

		[Fact]
		public void EventsReachTheAnalyticsAndACrashIsReportedWithStateAndComponents()
		{
			FlurryClient.Lines.Clear();
			Crashlytics.Lines.Clear();
			GameHost.Play(host =>
			{
				ClassicGameplay game = host.StartClassic();
				// Reaching classic alone must already have logged the timed main-menu event, the
				// play button and the end of mode selection, plus Start in the crash-report lines.
				Assert.Contains("MainMenu (timed)", FlurryClient.Lines);
				Assert.Contains("PlayButton", FlurryClient.Lines);
				Assert.Contains("end ModeSelectionMenu", FlurryClient.Lines);
				Assert.Contains("Start", Crashlytics.Lines);

				// The crash handler is reached through AndroidEnvironment's private static
				// UnhandledExceptionRaiser delegate, called with a null sender and the exception
				// wrapped in RaiseThrowableEventArgs.
				Delegate raiser = (Delegate)typeof(AndroidEnvironment).GetField("UnhandledExceptionRaiser", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
				raiser.DynamicInvoke(null, new RaiseThrowableEventArgs(new InvalidOperationException("test crash")));
				// The crash report must list the active state, the game components (Music among
				// them), the playfield and the exception, and analytics must receive an
				// ExceptionCrash event and an error line.
				Assert.Contains("active_state = " + game, Crashlytics.Lines);
				Assert.Contains(Crashlytics.Lines, line => line.StartsWith("components: = ") && line.Contains(typeof(Music).FullName));
				Assert.Contains(Crashlytics.Lines, line => line.StartsWith("playfield = "));
				Assert.Contains(Crashlytics.Lines, line => line.StartsWith("Exception: System.InvalidOperationException: test crash"));
				Assert.Contains(FlurryClient.Lines, line => line.StartsWith("ExceptionCrash"));
				Assert.Contains("error InvalidOperationException: test crash (System.InvalidOperationException)", FlurryClient.Lines);
			});
			// The destroyed activity no longer takes the crashes.
			Assert.Null(typeof(AndroidEnvironment).GetField("UnhandledExceptionRaiser", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null));
		}
	}
}
