/*
 * Replaces the score and lines readout with a running timer and reworks the game-over popup to
 * show a final time instead of points. The constructor subscribes to the gameplay's time, win and
 * reset events, and their handlers write into labels that exist only after AddHUD and AddGameOver
 * have run and until Remove nulls them. Initialize builds the popups and HUD, then fades in the
 * next-piece image, the timer and the pause button in turn. ShowGameOver and ShowGameWin share one
 * popup and differ only in which of its labels they make visible. LayoutViewsToScreen repeats the
 * popup layout from AddGameOver.
 */
using System;
using Microsoft.Xna.Framework;
using Artificial;
using Artificial.Mirage;
using DoP;
using DoP.GUI;
using DoP.States;
using DoP.Sound;
using DoP.Other;

namespace DoP.GUI.HUD
{
	public class HUDTime : HUDClassic
	{
		protected Gameplay gameplay;
		protected AMLabel time;
		protected AMLabel finalTime;
		protected AMLabel gameOverText;
		
		/// <summary>
		/// Subscribes at construction, so handlers can fire before Initialize has created the
		/// labels.
		/// </summary>
		public HUDTime (Gameplay gp, string theBackgroundTextureName) : base(gp, theBackgroundTextureName)
		{
			gameplay = gp;
			gameplay.TimeChanged += TimeChanged;
			gameplay.GameWin += ShowGameWin;
			gameplay.GameReset += GameplayReset;
		}

		void TimeChanged (Gameplay sender)
		{
			// The time event can arrive after Remove has nulled the label.
			if (time == null) {
				return;
			}
			time.Text = TimeToString((float)gameplay.Time);
		}

		/// <summary>
		/// Splits seconds into minutes, whole seconds and truncated hundredths, with minutes
		/// unpadded. For example, 125.456 gives minutes 2 and seconds 5.456, so centiseconds is
		/// (int)45.6 = 45 and the text is "2:05:45".
		/// </summary>
		string TimeToString (float timeInSeconds)
		{
			int minutes = (int)Math.Floor(timeInSeconds / 60f);
			float seconds = timeInSeconds - minutes * 60;
			int centiseconds = (int)((seconds - (int)seconds) * 100);
			return string.Format("{0}:{1:00}:{2:00}", minutes, (int)seconds, centiseconds);
		}

		/// <summary>
		/// Reuses the shared popup for a loss by showing only gameOverText and hiding both
		/// final-time labels, then lets the base class continue.
		/// </summary>
		public override void ShowGameOver (object sender)
		{
			AMLabel finalText = (AMLabel)GameOver.ViewForKey("finalText");
			AMLabel title = (AMLabel)GameOver.ViewForKey("title");
			title.Text = "Stuck in limbo";
			gameOverText.Opacity = 1f;
			finalTime.Opacity = 0f;
			finalText.Opacity = 0f;
			Music.PlayDeath();
			base.ShowGameOver (sender);
		}

		/// <summary>
		/// The locals capture the label instances now, so the deferred closure still reaches them
		/// even if Remove later nulls the fields.
		/// </summary>
		public void ShowGameWin (Gameplay sender)
		{
			AMLabel ftime = finalTime;
			SpriteLoader spriteLoader = HudSprites;
			AMLabel overText = gameOverText;
			AMLabel finalText = (AMLabel)GameOver.ViewForKey("finalText");
			Music.PlayDeath();
			// Freezes the current timer text into the popup label before the HUD is hidden.
			finalTime.Text = time.Text;
			gameOverText.Opacity = 0f;
			Hud.Hide();

			// The closure sets the win title and finalText, shows the popup, and hides finalTime
			// so the blast can reveal it. The blast starts after three popup fade-in durations and
			// lasts 0.85 of the standard blast duration.
			ShowNextPopupFromStackExecuteOnEmpty(() => {
				AMLabel title = (AMLabel)GameOver.ViewForKey("title");
				title.Text = "Nightmare over";
				finalText.Opacity = 1f;
				overText.Opacity = 0f;
				GameOver.Show();
				ftime.Opacity = 0f;
				DOPBlast.BlastWithSpriteLoaderOnViewDurationDelayXOriginYOrigin(spriteLoader, ftime, HUDBasic.blastDuration * 0.85f, 3f * HUDBasic.popupFadeInDuration, 0.5f, 0.45f);
			}
			);
		}

		/// <summary>
		/// After a reset the timer reads "0:00:00" through TimeToString.
		/// </summary>
		void GameplayReset (Gameplay sender)
		{
			if (time == null) {
				return;
			}
			time.Text = TimeToString(0f);
		}

		/// <summary>
		/// AddHUD must run before the opacity changes below, because it creates the time label. The
		/// three elements fade in over 1 second each, with delays of 0.7, 1.0 and 1.3 seconds.
		/// </summary>
		public override void Initialize ()
		{
			AddBlocker();
			AddProgressWithTitleCancelTitle("Uploading", "To background");
			AddGameOver();
			AddHUD();
			AddPauseMenu();
			AddGameCenterHud();
			Hud.Show();
			AddChallengeAFriend();

			AMImage nextTetro = (AMImage)Hud.ViewForKey("nextTetromino");
			DOPShineButton pauseBtn = (DOPShineButton)Hud.ViewForKey("pause");
			time.Opacity = 0f;
			pauseBtn.Opacity = 0f;
			nextTetro.Opacity = 0f;
			float duration = 1f;
			float delta = 0.3f;
			nextTetro.OpacityAnimation.AnimateToDurationDelayTransitionCompletion(1f, duration, 0.7f, TransitionCurve.EaseInOutSine);
			int currentDelta = 2;
			time.OpacityAnimation.AnimateToDurationDelayTransitionCompletion(1f, duration, 0.7f + 1 * delta, TransitionCurve.EaseInOutSine);
			pauseBtn.OpacityAnimation.AnimateToDurationDelayTransitionCompletion(1f, duration, 0.7f + currentDelta * delta, TransitionCurve.EaseInOutSine);
		}

		/// <summary>
		/// The timer is right-aligned and placed at X 20, Y 2.
		/// </summary>
		public override void AddHUD ()
		{
			base.AddHUD ();
			Hud.RemoveViewForKey("score");
			Hud.RemoveViewForKey("lines");
			time = new AMLabel(Game, Fonts.Dominican(), "00:00:00", Color.White, 4f, VerticalAlign.Middle, HorizontalAlign.Right);
			time.DrawOrder = 5;
			Hud.AddViewForKey(time, "time");
			time.X = 20f;
			time.Y = 2f;
		}

		/// <summary>
		/// Stacks whichever buttons exist, starting one unit above mid-screen and 3 units apart,
		/// and skipped buttons leave no gap. The background height starts from 15, grows by 3 per
		/// button, and gets 1 more. With a root height of 40 and all four buttons, the buttons sit
		/// at 19, 22, 25 and 28, and the background is 28 high.
		/// </summary>
		public override void AddGameOver ()
		{
			base.AddGameOver ();
			GameOver.RemoveViewForKey("finalLines");
			GameOver.RemoveViewForKey("finalScore");

			AMLabel title = (AMLabel)GameOver.ViewForKey("title");
			title.Text = "Nightmare over";
			float popupHeight = 15f;
			float menuButtonsDistance = 3f;
			float halfWayBetweenTitleAndMenu = rootView.Height / 2f;
			float y = halfWayBetweenTitleAndMenu - 1f;

			finalTime = new AMLabel(Game, Fonts.Dominican(), "", Color.White, 5f, VerticalAlign.Middle, HorizontalAlign.Center);
			GameOver.AddViewForKey(finalTime, "finalTime");
			finalTime.AlignHorizontally(HorizontalAlign.Center);
			// finalTime and gameOverText occupy nearly the same spot. The show methods keep only
			// one of them visible at a time.
			finalTime.Y = halfWayBetweenTitleAndMenu - 6f;

			gameOverText = new AMLabel(Game, Fonts.Dominican(), "You remain trapped\n  in your Dream!", Color.Black, 2.5f, VerticalAlign.Middle, HorizontalAlign.Center);
			GameOver.AddViewForKey(gameOverText, "nightmareFailedText");
			gameOverText.Y = halfWayBetweenTitleAndMenu - 6.5f;
			gameOverText.AlignHorizontally(HorizontalAlign.Center);

			AMImage back = (AMImage)GameOver.ViewForKey("gameOverBackground");
			DOPShineButton restartBtn = (DOPShineButton)GameOver.ViewForKey("restartButton");
			DOPShineButton menuBtn = (DOPShineButton)GameOver.ViewForKey("menuButton");
			DOPShineButton challengeBtn = (DOPShineButton)GameOver.ViewForKey("challengeButton");
			DOPShineButton shareBtn = (DOPShineButton)GameOver.ViewForKey("shareButton");

			if (restartBtn != null) {
				restartBtn.Y = y;
				y += menuButtonsDistance;
				popupHeight += menuButtonsDistance;
			}
			if (menuBtn != null) {
				menuBtn.Y = y;
				y += menuButtonsDistance;
				popupHeight += menuButtonsDistance;
			}
			if (challengeBtn != null) {
				challengeBtn.Y = y;
				y += menuButtonsDistance;
				popupHeight += menuButtonsDistance;
			}
			if (shareBtn != null) {
				shareBtn.Y = y;
				y += menuButtonsDistance;
				popupHeight += menuButtonsDistance;
			}
			back.Height = popupHeight + 1f;
		}

		/// <summary>
		/// The best-score popup receives the elapsed time string in place of a points value.
		/// </summary>
		public override void AddBestScorePopup ()
		{
			popupStack.Add(BestScorePopup(TimeToString((float)gameplay.Time)));
		}

		/// <summary>
		/// Same layout as AddGameOver, with null checks because this can run before those labels
		/// exist.
		/// </summary>
		public override void LayoutViewsToScreen ()
		{
			base.LayoutViewsToScreen ();
			float halfWayBetweenTitleAndMenu = rootView.Height / 2f;
			if (GameOver != null) {
				float menuButtonsDistance = 3f;

				float popupHeight = 15f;
				float y = halfWayBetweenTitleAndMenu - 1f;
				if (finalTime != null) {
					finalTime.AlignHorizontally(HorizontalAlign.Center);
					finalTime.Y = halfWayBetweenTitleAndMenu - 6f;
				}

				if (gameOverText != null) {
					gameOverText.Y = halfWayBetweenTitleAndMenu - 6.5f;
					gameOverText.AlignHorizontally(HorizontalAlign.Center);
				}
				AMImage back = (AMImage)GameOver.ViewForKey("gameOverBackground");
				DOPShineButton restartBtn = (DOPShineButton)GameOver.ViewForKey("restartButton");
				DOPShineButton menuBtn = (DOPShineButton)GameOver.ViewForKey("menuButton");
				DOPShineButton challengeBtn = (DOPShineButton)GameOver.ViewForKey("challengeButton");
				DOPShineButton shareBtn = (DOPShineButton)GameOver.ViewForKey("shareButton");

				if (restartBtn != null) {
					restartBtn.Y = y;
					y += menuButtonsDistance;
					popupHeight += menuButtonsDistance;
				}
				if (menuBtn != null) {
					menuBtn.Y = y;
					y += menuButtonsDistance;
					popupHeight += menuButtonsDistance;
				}
				if (challengeBtn != null) {
					challengeBtn.Y = y;
					y += menuButtonsDistance;
					popupHeight += menuButtonsDistance;
				}
				if (shareBtn != null) {
					shareBtn.Y = y;
					y += menuButtonsDistance;
					popupHeight += menuButtonsDistance;
				}
				back.Height = popupHeight + 1f;
			}
		}

		/// <summary>
		/// The points argument is ignored, and the text depends only on the gameplay's best-score
		/// flag.
		/// </summary>
		public override string TextForScore (int points)
		{
			if (gameplay.BestScore) {
				return "This is your best score!";
			}
			return "You won!";
		}

		/// <summary>
		/// Nulls the labels first, so any time or reset event arriving afterwards returns at the
		/// null guards.
		/// </summary>
		public override void Remove ()
		{
			gameOverText = null;
			time = null;
			finalTime = null;
			base.Remove ();
		}
	}
}
