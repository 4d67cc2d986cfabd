/*
 * Builds and runs the overlay layers of a gameplay session: the HUD, pause, game-over, win,
 * information, progress and challenge containers, plus a death overlay, a screen fade and a touch
 * blocker, all attached to the game's root screen view. The constructor picks scale factors from
 * the screen aspect ratio and ties the death overlay's white-screen events to the blocker.
 * LoadContent then adds the blocker and a progress container. Popups are built on a shared
 * placeholder (background plus Continue button) and queued in a list. They are shown one at a time
 * in the Information slot, and each Continue press advances the queue until a stored completion
 * action runs. Remove detaches and unloads everything and clears the references.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Android.App;
using Android.Widget;
using Bitmap = Android.Graphics.Bitmap;

using LannoTo.Billing;
using LannoTo.Social;

using DoP.Helpers;
using DoP.States;
using DoP.ProgressTracking;
using DoP.Analytics;
using DoP.Other;

using Artificial;
using Artificial.Everywhere;
using Artificial.Mirage;

namespace DoP.GUI.HUD
{
	/// <summary>
	/// Subclasses extend the popup and button factories through the virtual members, and each
	/// container slot is filled through its property setter.
	/// </summary>
	public class HUDBasic : DrawableGameComponent
	{
		#region Constructors

		/// <summary>
		/// The session whose score feeds the best-score popup and whose state names the mode in the
		/// share texts and supplies the screenshot.
		/// </summary>
		private Gameplay gameplay;
		/// <summary>
		/// Shine duration handed to every DOPShineButton created here.
		/// </summary>
		protected float buttonShineTime = .1f;

		protected Fade fade;
		protected DeathGUI deathGUI;
		protected AMView rootView;
		protected TalroDor talroDor;

		/// <summary>
		/// Full-screen view that swallows touches while its passthrough is off; see
		/// SetBlockerStatus.
		/// </summary>
		protected AMView blocker;

		/// <summary>
		/// Used as a first-in, first-out queue: PushPopup appends at the end and
		/// ShowNextPopupFromStackExecuteOnEmpty takes index 0.
		/// </summary>
		protected List<AMContainer> popupStack = new List<AMContainer>();
		
		protected float hdFactor = 1f;
		/// <summary>
		/// Both scales are set once in the constructor from the aspect ratio and are left for
		/// subclasses to use.
		/// </summary>
		protected float deviceScale;
		protected float pauseScale;
		private static bool initialized = false;

		/// <summary>
		/// Persists between calls, so a later call passing null reuses the last non-null handler
		/// given.
		/// </summary>
		protected Action stackEmptyHandler;

		private static List<String> tetrominoSpriteNames;
		public static List<String> TetrominoSpriteNames {
			get { return HUDBasic.tetrominoSpriteNames; }
		}

		/// <summary>
		/// Fills the seven tetromino sprite names once for the type, before any instance exists.
		/// </summary>
		static HUDBasic()
		{
			if (HUDBasic.initialized) return;
			HUDBasic.initialized = true;

			HUDBasic.tetrominoSpriteNames = new List<string>() {
				"t3_t.png",
				"t2_t.png",
				"t6_t.png",
				"t7_t.png",
				"t5_t.png",
				"t1_t.png",
				"t4_t.png"
			};
		}

		public HUDBasic (Gameplay gp) : base(gp.Game)
		{
			var ar = GUIHelper.ScreenAspectRatio;
			
			// The thresholds sort screens into three bands. A 16:9 screen (about 1.778) is at or
			// above 1.774, so both scales are 1.2. A 3:2 screen (1.5) gets 1.1 for the device and
			// 1.2 for pause. A 4:3 screen (about 1.333) gets 1.0 for both.
			if (ar >= 1.774f) {
				deviceScale = pauseScale = 1.2f;

			} else if ((ar < 1.774f) && (ar >= 1.4f)) {
				deviceScale = 1.1f;
				pauseScale = 1.2f;

			} else {
				deviceScale = pauseScale = 1.0f;

			}
			gameplay = gp;
			talroDor = (TalroDor)gp.Game;
			rootView = talroDor.Screen;
			deathGUI = new DeathGUI(gameplay);
			rootView.Subviews.Add(deathGUI);
			fade = new Fade(base.Game);
			fade.DrawOrder = 10000;
			// popupFadeInDuration is static, so its 0.7 seconds is already set when this instance
			// constructor runs.
			fade.FadeDuration = popupFadeInDuration;
			rootView.Subviews.Add(fade);
			// The fade is sized to its parent and then grown by 0.03 on every edge, so it reaches
			// slightly past the root view. LayoutViewsToScreen repeats these exact steps, and the
			// two must stay in step.
			fade.SetWidthHeightFromParent(1.0f, 1.0f);
			fade.X -= 0.03f;
			fade.Y -= 0.03f;
			fade.Width += 0.06f;
			fade.Height += 0.06f;

			// GameSprites come from the per-game content manager, while HudSprites come from the
			// retained content manager.
			GameSprites = new SpriteLoader(base.Game, talroDor.GameContent, "GameSprites");
			HudSprites = new SpriteLoader(base.Game, talroDor.RetainedContent, "GameplaySprites");
			ImageLoader = new ImageLoader(base.Game);
			
			// The blocker swallows touches while the death white screen is showing and releases
			// them when it disappears.
			deathGUI.WhiteScreenAppeared += delegate(Object sender) {
				SetBlockerStatus(true);
			};
			deathGUI.WhiteScreenDisappeared += delegate(Object Event) {
				SetBlockerStatus(false);
			};

		}
		#endregion

		#region Properties

		public SpriteLoader GameSprites { get; private set; }

		public ImageLoader ImageLoader { get; private set; }

		public SpriteLoader HudSprites { get; private set; }

		/// <summary>
		/// Every container setter stretches the new container to the root view's size. Because it
		/// dereferences the value, a setter can't clear a slot; Remove clears the backing fields
		/// directly.
		/// </summary>
		public AMContainer Hud {
			get {
				return hud;
			}
			set {
				hud = value;
				hud.Width = rootView.Width;
				hud.Height = rootView.Height;
			}
		}

		public AMContainer PauseMenu {
			get {
				return pauseMenu;
			}
			set {
				pauseMenu = value;
				pauseMenu.Width = rootView.Width;
				pauseMenu.Height = rootView.Height;
			}
		}

		public AMContainer GameWin {
			get {
				return gameWin;
			}
			set {
				gameWin = value;
				gameWin.Width = rootView.Width;
				gameWin.Height = rootView.Height;
			}
		}

		public AMContainer GameOver {
			get {
				return gameOver;
			}
			set {
				gameOver = value;
				gameOver.Width = rootView.Width;
				gameOver.Height = rootView.Height;
			}
		}

		public AMContainer Information {
			get {
				return information;
			}
			set {
				information = value;
				information.Width = rootView.Width;
				information.Height = rootView.Height;
			}
		}

		public AMContainer Progress {
			get {
				return progress;
			}
			set {
				progress = value;
				progress.Width = rootView.Width;
				progress.Height = rootView.Height;
			}
		}

		public AMContainer ChallengeAFriend {
			get {
				return challengeAFriend;
			}
			set {
				challengeAFriend = value;
				challengeAFriend.Width = rootView.Width;
				challengeAFriend.Height = rootView.Height;
			}
		}

		/// <summary>
		/// Created by AddProgressWithTitleCancelTitle, so it stays null until LoadContent has run.
		/// </summary>
		public AMLabel ProgressTitle { get; private set; }
		#endregion

		/// <summary>
		/// Only queues the popup; nothing is shown until ShowNextPopupFromStackExecuteOnEmpty is
		/// called.
		/// </summary>
		public void PushPopup(AMContainer popup) {
			popupStack.Add(popup);
		}

		
		/// <summary>
		/// The queue is drained one popup per call. With two popups queued, the first call shows
		/// popup one and the second shows popup two. A third call finds the queue empty and runs
		/// the stored handler.
		/// </summary>
		public void ShowNextPopupFromStackExecuteOnEmpty(Action completionHandler) {
			if (completionHandler != null) {
				stackEmptyHandler = completionHandler;
			} 
			// The handler isn't cleared after running, so each later call on an empty queue runs
			// it again.
			if ((popupStack.Count == 0) && (stackEmptyHandler != null)) {
				stackEmptyHandler();
				return;
			}
			if (popupStack.Count > 0) {
				// The current information container is detached before it is replaced. The new
				// popup's Show, through the placeholder's visibility handler, attaches it to the
				// root view again.
				DisplayInformation(false);
				Information = popupStack[0];
				popupStack.RemoveAt(0);
				Information.Show();
			}
		}
		private AMContainer hud;
		private AMContainer pauseMenu;
		private AMContainer gameOver;
		private AMContainer gameWin;
		private AMContainer information;
		private AMContainer progress;
		private AMContainer challengeAFriend;
				
		#region AMContainer Extras
		
		/// <summary>
		/// Length of the fade-in and blast effects used by the reward popup.
		/// </summary>
		protected static float blastDuration = 1.2f;
		protected static float popupFadeInDuration = .7f;

		protected override void LoadContent ()
		{
			// The blocker is added before the progress container, so it already exists when other
			// code toggles it.
			AddBlocker();
			// A non-null cancel title selects the larger progress layout that has a cancel button.
			AddProgressWithTitleCancelTitle("Uploading", "To background");
		}

		public void ProgressCancelButtonReleased(Object sender)
		{
		}
		/// <summary>
		/// Returns true only when the call actually adds or removes the container. It returns false
		/// when the slot is null or the container is already in the requested state. The other
		/// Display methods follow the same pattern for their own slot.
		/// </summary>
		public bool DisplayHUD(bool display)
		{
			if (hud == null) {
				return false;
			}
			if ((!display) && rootView.ContainsView(hud)) {
				rootView.Subviews.Remove(hud);
				return true;
			}
			if ((display) && (!rootView.ContainsView(hud))) {
				rootView.Subviews.Add(hud);
				return true;
			}
			return false;
		}
		
		public bool DisplayPause(bool display)
		{
			if (pauseMenu == null) {
				return false;
			}
			if ((!display) && rootView.ContainsView(pauseMenu)) {
				rootView.Subviews.Remove(pauseMenu);
				return true;
			}
			if ((display) && (!rootView.ContainsView(pauseMenu))) {
				rootView.Subviews.Add(pauseMenu);
				return true;
			}
			return false;
		}
		
		public bool DisplayGameOver(bool display)
		{
			if (gameOver == null) {
				return false;
			}
			if ((!display) && rootView.ContainsView(gameOver)) {
				rootView.Subviews.Remove(gameOver);
				return true;
			}
			if ((display) && (!rootView.ContainsView(gameOver))) {
				rootView.Subviews.Add(gameOver);
				return true;
			}
			return false;
		}
		
		public bool DisplayWinGame(bool display)
		{
			if (gameWin == null) {
				return false;
			}
			if ((!display) && rootView.ContainsView(gameWin)) {
				rootView.Subviews.Remove(gameWin);
				return true;
			}
			if ((display) && (!rootView.ContainsView(gameWin))) {
				rootView.Subviews.Add(gameWin);
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// The popup queue uses this slot: ShowNextPopupFromStackExecuteOnEmpty hides the previous
		/// popup through it before installing the next.
		/// </summary>
		public bool DisplayInformation(bool display)
		{
			if (information == null) {
				return false;
			}
			if ((!display) && rootView.ContainsView(information)) {
				rootView.Subviews.Remove(information);
				return true;
			}
			if ((display) && (!rootView.ContainsView(information))) {
				rootView.Subviews.Add(information);
				return true;
			}
			return false;
		}
		
		public bool DisplayProgress(bool display)
		{
			if (progress == null) {
				return false;
			}
			if ((!display) && rootView.ContainsView(progress)) {
				rootView.Subviews.Remove(progress);
				return true;
			}
			if ((display) && (!rootView.ContainsView(progress))) {
				rootView.Subviews.Add(progress);
				return true;
			}
			return false;
		}

		public bool DisplayChallengeAFriend(bool display)
		{
			if (challengeAFriend == null) {
				return false;
			}
			if ((!display) && rootView.ContainsView(challengeAFriend)) {
				rootView.Subviews.Remove(challengeAFriend);
				return true;
			}
			if ((display) && (!rootView.ContainsView(challengeAFriend))) {
				rootView.Subviews.Add(challengeAFriend);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Passing true turns passthrough off, so the blocker captures touches. The call returns
		/// false before AddBlocker has run.
		/// </summary>
		public bool SetBlockerStatus(bool status)
		{
			if (blocker == null) {
				return false;
			}
		  blocker.TouchPassthrough = !status;
		  return true;
		}
		#endregion
		
		/// <summary>
		/// The blocker is added to the root view before it is sized from its parent. Its input
		/// bounds are then taken from that size, and it starts with passthrough on.
		/// </summary>
		public void AddBlocker()
		{
			blocker = new AMView(base.Game);
			blocker.Data = "blocker";
			rootView.Subviews.Add(blocker);
			blocker.DrawOrder = 10000;
			blocker.SetWidthHeightFromParent(1.0f, 1.0f);
			blocker.SetInputBoundsFromDimensions();
			SetBlockerStatus(false);
		}
		
		#region Some basic popups
		/// <summary>
		/// Base of every queued popup, with numbers shown for a root height of 48. The center is
		/// 48/2 - 2.5 = 21.5, so the 21x29 background starts at Y 9.5 and the Continue button sits
		/// at 33.7. The keys "background" and "continueButton" are read back by BestScorePopup and
		/// UpgradePopup.
		/// </summary>
		public AMContainer PlaceholderForPopup()
		{
			AMContainer placeholder = new AMContainer(base.Game);
			placeholder.Width = rootView.Width;
			placeholder.Height = rootView.Height;
			var popupCenterY = (rootView.Height / 2.0f) - 2.5f;
			AMImage backgroundImage = ImageLoader.ImageByName("menu_end_bcg");
			placeholder.AddViewForKey(backgroundImage, "background");
			backgroundImage.DrawOrder = -2;
			backgroundImage.Width = 21f;
			backgroundImage.Height = 29f;
			backgroundImage.Y = popupCenterY - 12f;
			backgroundImage.AlignHorizontally(HorizontalAlign.Center);

			DOPShineButton continueBtn = ButtonForName("Continue");
			placeholder.AddViewForKey(continueBtn, "continueButton");
			continueBtn.AlignHorizontally(HorizontalAlign.Center);
			continueBtn.Y = popupCenterY + 12.2f;

			AMView theRootView = rootView;
			// Showing attaches the popup to the root view at opacity 0 and fades it in over
			// popupFadeInDuration. Hiding fades it to 0 and detaches it in the completion
			// callback, whatever the completed flag says.
			placeholder.VisibilityHandler = delegate(bool visibility)
			{
				if (visibility)
				{
					theRootView.Subviews.Add(placeholder);
					placeholder.Opacity = 0.0f;
				}
				placeholder.OpacityAnimation.AnimateToDurationTransitionCompletion(visibility ? 1 : 0, popupFadeInDuration, TransitionCurve.EaseInOutSine, delegate(bool completed)
				{
					if (!visibility)
					{
						theRootView.Subviews.Remove(placeholder);
					}
				});
			};
			return placeholder;
		}

		public void AddRewardPopupWithModeTextImageName(String modeText, String imageName)
		{
			DeathGUI death = deathGUI;
			SpriteLoader spriteLoader = this.HudSprites;
			// The mode image and its shine overlay come from a separate "ModeSelection" atlas in
			// the menu content.
			var atlas = new SpriteLoader(base.Game, talroDor.MenuContent, "ModeSelection");
			AMContainer rewardToShow = PlaceholderForPopup();
			float popupCenterY = (rootView.Height / 2.0f) - 2.5f;

			AMLabel congratulationsLabel = LabelWithTitle("Congratulations");
			congratulationsLabel.FontSize = 3.5f;
			rewardToShow.AddViewForKey(congratulationsLabel, "congratsLabel");
			congratulationsLabel.AlignHorizontally(HorizontalAlign.Center);
			congratulationsLabel.Y = popupCenterY - 7f;

			AMLabel unlockedLabel = LabelWithTitle("you unlocked");
			unlockedLabel.Color = Color.Black;
			unlockedLabel.FontSize = 2.5f;
			rewardToShow.AddViewForKey(unlockedLabel, "unlockedLabel");
			unlockedLabel.AlignHorizontally(HorizontalAlign.Center);
			unlockedLabel.Y = popupCenterY - 4.5f;

			AMImage modeImage = atlas.ImageFromSprite(imageName);
			modeImage.Height = 10.0f;
			modeImage.SetWidthFromAspectRatio();
			modeImage.SetOriginByPercentageWidthHeight(0.5f, 0.5f);
			AMImage blankShine = atlas.ImageFromSprite("menu_blank_rec_shine.png");
			blankShine.Height = 10.0f;
			blankShine.SetWidthFromAspectRatio();
			blankShine.SetOriginByPercentageWidthHeight(0.5f, 0.5f);

			DOPShineButton modeButton = new DOPShineButton(base.Game, modeImage, blankShine, buttonShineTime);
			rewardToShow.AddViewForKey(modeButton, "modeButton");
			modeButton.AlignHorizontally(HorizontalAlign.Center);
			modeButton.Y = popupCenterY + 2.5f;
			// The mode button starts fully transparent and is faded in by the WillShow handler
			// below.
			modeButton.Opacity = 0.0f;

			var dop = talroDor;
			// Maps the mode text to a game state and a saved id: Classic 1, Puzzle 2, Pro 3,
			// Shattered 4, Nightmare 5. Any other text leaves the id at 0 and the state null. The
			// same block is attached to both the image button and the title button.
			TouchDelegate goToModeBlock = delegate(Object sender)
			{
				GameState modeGS = null;
				int modeId = 0;
				if (modeText == "Classic")
				{
					DOATracker.SharedTracker.TrackEvent("PlayModeClassic");
					modeGS = new ClassicGameplay(dop);
					modeId = 1;
				}
				else if (modeText == "Pro")
				{
					DOATracker.SharedTracker.TrackEvent("PlayModePro");
					modeGS = new ProGameplay(base.Game);
					modeId = 3;
				}
				else if (modeText == "Puzzle")
				{
					DOATracker.SharedTracker.TrackEvent("PlayModePuzzle");
					modeGS = new PuzzleGameplay(base.Game);
					modeId = 2;
				}
				else if (modeText == "Shattered")
				{
					DOATracker.SharedTracker.TrackEvent("PlayModeShattered");
					modeGS = new ShatteredGameplay(base.Game);
					modeId = 4;
				}
				else if (modeText == "Nightmare")
				{
					DOATracker.SharedTracker.TrackEvent("PlayModeNightmare");
					modeGS = new NightmareGameplay(base.Game);
					modeId = 5;
				}
				// The chosen id is saved under "lastSelectedMode" before the transition starts.
				DOPProgressTracker.SharedTracker.SaveGeneralScoreForKey(modeId, "lastSelectedMode");
				dop.Transition.StartTransitionToState(modeGS);
			};
			modeButton.TouchReleased += goToModeBlock;

			DOPShineButton modeTitleButton = ButtonForNameBackgroundTexture(modeText, false);
			// The title button's text is raised to size 3 on each of its label subviews.
			foreach (AMLabel label in modeTitleButton.Subviews) {
				label.FontSize = 3f;
			}
			modeTitleButton.TouchReleased += goToModeBlock;

			rewardToShow.AddViewForKey(modeTitleButton, "modeTitleButton");
			modeTitleButton.AlignHorizontally(HorizontalAlign.Center);
			modeTitleButton.Y = popupCenterY + 8f;
			rewardToShow.WillShow += delegate(Object data)
			{
				modeTitleButton.Opacity = 0.0f;
				// Delays the animations until the popup itself has faded in. With the death
				// overlay hidden, the delay is 0.25 + 0.7 = 0.95 s, so the mode button fades in
				// over 1.2 s from 0.95 s and the title blast starts at 1.25 s. With it visible,
				// the death overlay's white delay and fade-out time replace the 0.25.
				float delay = death.IsVisible ? (DeathGUI.deadWhiteDelayEnd + DeathGUI.deadEndFadeOutTime) : .25f;
				delay += popupFadeInDuration;
				modeButton.OpacityAnimation.AnimateToDurationDelayTransitionCompletion(1f, blastDuration, delay, TransitionCurve.EaseInOutSine, null);
				DOPBlast.BlastWithSpriteLoaderOnViewDurationDelayXOriginYOrigin(spriteLoader, modeTitleButton, blastDuration, delay + 0.3f, 0.5f, 0.5f);
			};
			// Only queued; it appears when the queue reaches it.
			this.PushPopup(rewardToShow);

		}

		virtual public void AddBestScorePopup() {
			// The current gameplay score, as text, becomes the shown best score.
			popupStack.Add(BestScorePopup(gameplay.Score.ToString()));
		}

		public AMContainer BestScorePopup(string score)
		{
			AMContainer bestScorePopup = PlaceholderForPopup();
			// This popup uses a center 2.5 higher than the placeholder's and shifts the inherited
			// background and Continue button by 2. With a root height of 48 the center is 19. The
			// title is at 7, the score at 16, the bested line at 18.5, the share line at 23 and
			// the icons at 27.3. The background moves from 9.5 to 11.5 and Continue from 33.7 to
			// 35.7.
			var popupCenterY = (rootView.Height / 2.0f) - 5f;
			// move up background by 2f because of social buttons
			var socialSlots = 2f;
			var bckg = (AMView) bestScorePopup.ViewForKey("background");
			var contButton = (AMView) bestScorePopup.ViewForKey("continueButton");
			bckg.Y += socialSlots;
			contButton.Y += socialSlots;
			AMLabel bestScoreLabel = GetTitle("Best score");
			bestScorePopup.AddViewForKey(bestScoreLabel, "title");
			bestScoreLabel.AlignHorizontally(HorizontalAlign.Center);
			bestScoreLabel.Y = popupCenterY - 12.0f;

			AMLabel bestScoreScore = LabelWithTitle(score);
			bestScoreScore.FontSize = 5f;
			bestScorePopup.AddViewForKey(bestScoreScore, "scoreLabel");
			bestScoreScore.AlignHorizontally(HorizontalAlign.Center);
			bestScoreScore.Y = popupCenterY - 3.0f;

			AMLabel bestedLabel = LabelWithTitle("You've bested yourself!");
			bestedLabel.Color = Color.Black;
			bestedLabel.FontSize = 2.2f;
			bestScorePopup.AddViewForKey(bestedLabel, "bestedLabel");
			bestedLabel.AlignHorizontally(HorizontalAlign.Center);
			bestedLabel.Y = popupCenterY - 0.5f;

			AMLabel shareLabel = LabelWithTitle("Share your score on:");
			shareLabel.FontSize = 2.3f;
			bestScorePopup.AddViewForKey(shareLabel, "shareLabel");
			shareLabel.AlignHorizontally(HorizontalAlign.Center);
			shareLabel.Y = popupCenterY + 4.0f;
			
			// social sharing texts 
			var bestScoreTextFacebook = String.Format("Woohoo! I just scored {0} in {1}! Dream of Pixels is beautiful! {2}?score={0}&mode={1}" , score, TypeHelper.NameForGameplay(talroDor.StateForGameState(gameplay)), "http://share.example/TalroDor/");
			var bestScoreTextTwitter = String.Format("Woohoo! I just scored {0} in {1}! Dream of Pixels is beautiful! {2}" , score, TypeHelper.NameForGameplay(talroDor.StateForGameState(gameplay)), "http://share.example/TalroDor/");
			
			// for social buttons
			float iconSize = 6f;
			// The Facebook icon sits 5.5 left of center and the Twitter icon 5.5 right of it; the
			// Google+ icon stays centered between them.
			float buttonOffsetX = 5.5f;
			float buttonsY = 8.3f;

			// FACEBOOK

			var facebookBtn = talroDor.SocialButton("facebook", iconSize, shareFB => {
				// send Analytics
				DOATracker.SharedTracker.TrackEvent("FacebookButton", new String[] { "Action", "PostScore" });
				// share
				var shared = SocialUtils.ShareOnFacebook(TalroDorActivity.CurrentActivity,  bestScoreTextFacebook , null);
				// A false result from the share call means no matching app handled it, so the user
				// gets an alert instead.
				if (!shared)
					TalroDor.ShowAlert("Sorry, no facebook apps found. Please install a facebook app to use this feature.");	

			});
			bestScorePopup.AddViewForKey(facebookBtn, "facebookButton");
			facebookBtn.AlignHorizontally(HorizontalAlign.Center);
			facebookBtn.Y = popupCenterY + buttonsY;
			facebookBtn.X -= buttonOffsetX;

			// TWITTER
			
			var twitterBtn = talroDor.SocialButton("twitter", iconSize, shareTw => {
				// send Analytics
				DOATracker.SharedTracker.TrackEvent("TwitterButton", new String[] { "Action", "PostScore" });
				// A gameplay screenshot is attached only when the performance profile is at or
				// above hq; otherwise the bitmap is null.
				Bitmap bitmap = (PerformanceProfile.CurrentPerformance >= PerformanceProfile.hq) ? (Bitmap) this.gameplay.Screenshot() : null ;
				// share
				var shared = SocialUtils.ShareOnTwitter(TalroDorActivity.CurrentActivity,  bestScoreTextTwitter , bitmap);
				if (!shared)
					TalroDor.ShowAlert("Sorry, no twitter apps found. Please install a twitter app to use this feature.");

			});
			bestScorePopup.AddViewForKey(twitterBtn, "twitterButton");
			twitterBtn.AlignHorizontally(HorizontalAlign.Center);
			twitterBtn.Y = popupCenterY + buttonsY;
			twitterBtn.X += buttonOffsetX;


			// GOOGLE+

			var gplusBtn = talroDor.SocialButton("G+", iconSize, shareGp => {
				// send Analytics
				DOATracker.SharedTracker.TrackEvent("G+Button", new String[] { "Action", "PostScore" });
				Bitmap bitmap = (PerformanceProfile.CurrentPerformance >= PerformanceProfile.hq) ? (Bitmap) this.gameplay.Screenshot() : null ;
				// share
				var shared = SocialUtils.ShareOnGPlus(TalroDorActivity.CurrentActivity,  bestScoreTextTwitter , bitmap);
				if (!shared)
					TalroDor.ShowAlert("Sorry, Google+ app was not found. Please install a Google+ app to use this feature.");

			});
			bestScorePopup.AddViewForKey(gplusBtn, "GPlusButton");
			gplusBtn.AlignHorizontally(HorizontalAlign.Center);
			gplusBtn.Y = popupCenterY + buttonsY;
            return bestScorePopup;
		}

		virtual public void AddUpgradePopup()
		{
			// Builds the upgrade popup now and only queues it.
			popupStack.Add(UpgradePopup());
		}


		/// <summary>
		/// Positions use a center of height/2 - 5; with a height of 48 that is 19. The labels sit
		/// at 14, 16.4 and 17.8, the mode image at 20 and the upgrade button at 30. The inherited
		/// Continue button is relabeled "No thanks" and still advances the queue when pressed.
		/// </summary>
		public AMContainer UpgradePopup()
		{
			AMContainer upgradePopup = PlaceholderForPopup();
			float popupCenterY = (rootView.Height / 2.0f) - 5f;
			AMView bckg = (AMView) upgradePopup.ViewForKey("background");
			DOPShineButton cntBtn = (DOPShineButton) upgradePopup.ViewForKey("continueButton");

			AMLabel bigLabel = LabelWithTitle("UNLOCK");
			bigLabel.Font = Fonts.DominicanWhiteCaps();
			bigLabel.FontSize = 4f;
			bigLabel.Color = Color.White;
			upgradePopup.AddViewForKey(bigLabel, "bigLabel");
			bigLabel.AlignHorizontally(HorizontalAlign.Center);
			bigLabel.Y = popupCenterY - 5f;

			AMLabel mediumLabel = LabelWithTitle("FULL VERSION");
			mediumLabel.Font = Fonts.DominicanWhiteCaps();
			mediumLabel.FontSize = 2.5f;
			mediumLabel.Color = Color.White;
			upgradePopup.AddViewForKey(mediumLabel, "mediumLabel");
			mediumLabel.AlignHorizontally(HorizontalAlign.Center);
			mediumLabel.Y = popupCenterY - 2.6f;

			AMLabel smallLabel = LabelWithTitle("and  remove  ads");
			smallLabel.Font = Fonts.DominicanWhiteCaps();
			smallLabel.Color = Color.White;
			smallLabel.FontSize = 2.5f;
			upgradePopup.AddViewForKey(smallLabel, "smallLabel");
			smallLabel.AlignHorizontally(HorizontalAlign.Center);
			smallLabel.Y = popupCenterY - 1.2f;

			AMImage fullVersionImage = ImageLoader.ImageByName("full_version_modes");
			upgradePopup.AddViewForKey(fullVersionImage, "modeImages");
			fullVersionImage.Width = 16.5f;
			fullVersionImage.SetHeightFromAspectRatio();
			fullVersionImage.AlignHorizontally(HorizontalAlign.Center);
			// Draw order 2 puts the image above the placeholder background, which uses -2.
			fullVersionImage.DrawOrder = 2;
			fullVersionImage.Y = popupCenterY + 1f;

			DOPShineButton upgradeButton = ButtonForName("Upgrade now");
			upgradePopup.AddViewForKey(upgradeButton,"upgradeButton");
			upgradeButton.AlignHorizontally(HorizontalAlign.Center);
			upgradeButton.Y = popupCenterY + 11f;

			cntBtn.Text = "No thanks";

			return upgradePopup;

		}
		
		#endregion
		
		/// <summary>
		/// The container goes into the Progress slot, where the setter sizes it to the root view.
		/// It isn't attached until its visibility handler shows it.
		/// </summary>
		public void AddProgressWithTitleCancelTitle(String title, String cancelTitle)
		{
			SpriteLoader atlas = new SpriteLoader(base.Game, talroDor.MenuContent, "GameplaySprites");
			AMContainer processingContainer = new AMContainer(base.Game);
			Progress = processingContainer;
			AMView processingView = new AMView(base.Game);
			processingContainer.AddViewForKey(processingView, "processing");
			processingView.AlignHorizontallyVertically(HorizontalAlign.Center, VerticalAlign.Middle);
			AMImage bcgImage = ImageLoader.ImageByName("menu_end_bcg");
			bcgImage.Width = 14f;
			bcgImage.Height = 11f;
			bcgImage.Opacity = 0.6f;
			bcgImage.SetOriginByPercentageWidthHeight(0.5f, 0.5f);
			processingView.Subviews.Add(bcgImage);
			ProgressTitle = new AMLabel(base.Game, talroDor.SpriteBatch,
									Fonts.DominicanWhiteCaps(), title, Color.White, 2f);
			ProgressTitle.HorizontalAlign = HorizontalAlign.Center;
			processingView.Subviews.Add(ProgressTitle);
			ProgressTitle.Y = ProgressTitle.Y + 1.5f;
			AMImage progressImage = atlas.ImageFromSprite("loader.png");
			processingView.Subviews.Add(progressImage);
			progressImage.Width = 4f;
			progressImage.SetHeightFromAspectRatio();
			progressImage.SetOriginByPercentageWidthHeight(0.5f, 0.5f);
			// Each time the rotation animation ends, another half turn is added, which keeps the
			// loader turning at one linear second per half turn. The addition after this handler
			// starts the cycle.
			progressImage.RotationAnimation.DefaultDuration = 1.0;
			progressImage.RotationAnimation.DefaultTransition = TransitionCurve.Linear;
			progressImage.RotationAnimation.AnimationEnded += delegate(AnimatableFloat completion) {
				progressImage.Rotation += MathHelper.Pi;
			};
			progressImage.Rotation += MathHelper.Pi;
			progressImage.Y = progressImage.Y - 1.5f;
			processingContainer.VisibilityHandler = delegate(bool visibility)
			{
				if (visibility)
				{
					// Attaching goes through DisplayProgress, which skips the add if the container
					// is already in the root view.
					DisplayProgress(true);
					processingContainer.Opacity = 0f;
				}
				processingContainer.OpacityAnimation.AnimateToDurationTransitionCompletion(visibility ? 1 : 0, popupFadeInDuration, TransitionCurve.EaseInOutSine, delegate(bool completed)
				{
					if (!visibility)
					{
						DisplayProgress(false);
					}
				});
			};

			// The cancel layout enlarges the background to 18x16. It puts the title at 0, the
			// spinner at -3 and the cancel button at +5. Draw order 10001 keeps it above the
			// blocker and fade, which are both at 10000.
			if (cancelTitle != null) {
				progressImage.Y = -3;
				ProgressTitle.FontSize = 2.5f;
				ProgressTitle.Y = 0;
				bcgImage.Width = 18;
				bcgImage.Height = 16;

      processingContainer.DrawOrder = 10001;
      DOPShineButton cancelButton = ButtonForName(cancelTitle);
      cancelButton.BackgroundWidth = 14;
      processingView.Subviews.Add(cancelButton);
      cancelButton.Y += 5f;
      cancelButton.TouchReleased += ProgressCancelButtonReleased;
			}
			
		}
		
		#region Challenge a Friend
		
		public void AddChallengeAFriend()
		{
		}
		
		private void ScoresUpdated(List<object> scores)
		{	
		}
		
		virtual protected List<String> PlayersToChallenge()
		{
			return null;
		}
		
		virtual public void UpdateLeaderboardsScores()
		{
		}
		
		private void ChallengeAFriendButtonPressed()
		{
		}
		#endregion
		#region Labels and Buttons
		/// <summary>
		/// Titles use the glowing caps font at size 3.5 aligned to the top. Plain labels below use
		/// size 3 aligned to the middle.
		/// </summary>
		public AMLabel GetTitle(string title)
		{
			return new AMLabel(base.Game, talroDor.SpriteBatch, Fonts.DominicanCapsGlowBlack(),
				title, Color.White, 3.5f, VerticalAlign.Top, HorizontalAlign.Center);
		}
		
		public AMLabel LabelWithTitle(String title)
		{
			return new AMLabel(base.Game, talroDor.SpriteBatch, Fonts.Dominican(),
				title, Color.White, 3f, VerticalAlign.Middle, HorizontalAlign.Center);
		}
		
		public DOPShineButton ButtonForName(string name)
		{
			// Always builds the button with the background textures.
			return ButtonForNameBackgroundTexture(name, true);
		}
		
		/// <summary>
		/// The name selects the button's behavior as well as its text. The second label is a copy
		/// in the glow font, giving the button its shine state. Input bounds are a 10x3 area around
		/// the origin.
		/// </summary>
		virtual public DOPShineButton ButtonForNameBackgroundTexture(string name, bool background)
		{
			var basicHud = this;
			AMLabel label = new AMLabel(base.Game, talroDor.SpriteBatch, Fonts.Dominican(),
									name, Color.White, 3f, VerticalAlign.Middle, HorizontalAlign.Center);
			AMLabel label2 = AMLabel.LabelWithLabel(label);
			label2.Font = Fonts.DominicanWhiteGlow();
			DOPShineButton btn = null;
			if (background)
			{
				Texture2D backgroundTex = talroDor.MenuContent.Load<Texture2D>("more-games-btn");
				Texture2D backgroundTexS = talroDor.MenuContent.Load<Texture2D>("more-games-btn_t");
				btn = new DOPShineButton(base.Game, label, label2, backgroundTexS, backgroundTex, buttonShineTime);
				btn.ScaleOnTouch = true;
			}
			else
			{
				btn = new DOPShineButton(base.Game, label, label2, buttonShineTime);
			}
			btn.InputBounds = new RectangleF(-5f, -1.5f, 10f, 3f);
			// Continue hides the current popup and advances the queue with null, so the stored
			// empty-queue handler is reused.
			if (name == "Continue")
			{
				btn.TouchReleased += delegate(Object Event)
				{
					DoP.Analytics.DOATracker.SharedTracker.TrackEvent("ContinueButton");
					basicHud.Information.Hide();
					basicHud.ShowNextPopupFromStackExecuteOnEmpty(null);
				};
			}
			else if (name == "Upgrade now")
			{
				// The upgrade button gets a wider and taller background than the default.
				btn.BackgroundHeight = 3.5f;
				btn.BackgroundWidth = 14f;
				btn.TouchReleased += delegate(Object Event)
				{
					DoP.Analytics.DOATracker.SharedTracker.TrackEvent("UpgradeButton");
					// When the purchase completes, the full version is unlocked and the queue
					// advances. When it fails, the event is only tracked and the popup stays open.
					BillingProvider.Instance.Buy("com.zalmevel.talrodor.iap01", delegate(bool unlocked) {
						if (unlocked) {
							talroDor.UnlockFullVersionIAP();
							basicHud.Information.Hide();
							ShowNextPopupFromStackExecuteOnEmpty(null);
						} else { 
							DoP.Analytics.DOATracker.SharedTracker.TrackEvent("InAppPurchaseFailed");
						}
					});
				};
			}
			else if (name == "Send")
			{
				throw new ArgumentException("This button is not implemented");
			}
			else if (name == "Challenge")
			{
				throw new ArgumentException("This button is not implemented");
			}
			return btn;
		}
		#endregion
		#region Misc
		
		/// <summary>
		/// The flag is saved before the alert appears, so the prompt is shown at most once whatever
		/// the user answers.
		/// </summary>
		public void ShowRateGame()
		{
			bool userWasAsked = (DOPProgressTracker.SharedTracker.GeneralScoreForKey("UserWasAskedToRate") > 0) ;

			if (!userWasAsked) {
				DOPProgressTracker.SharedTracker.SaveGeneralScoreForKey(1, "UserWasAskedToRate");
				TalroDor.ShowAlert("Looks like you are having fun. Would you like to rate this game?", "Yes", "No", delegate(object sender, Android.Content.DialogClickEventArgs args) {
					// Yes opens the store page for this package. Any exception while starting it
					// is caught and logged, so the game continues.
					Android.Net.Uri uri = Android.Net.Uri.Parse("market://details?id=" + TalroDorActivity.CurrentActivity.ApplicationContext.PackageName);
					Android.Content.Intent intent = new Android.Content.Intent(Android.Content.Intent.ActionView, uri);
					try {
						// Android requires the new-task flag when an activity is started from the
						// application context rather than from an activity.
						intent.SetFlags(Android.Content.ActivityFlags.NewTask);
						TalroDorActivity.CurrentActivity.ApplicationContext.StartActivity(intent);
					} catch (Exception) {
						Console.WriteLine("Rating unavailable");
					}
				}, null);
			}            
		}

		#endregion
		/// <summary>
		/// Re-applies the blocker and fade sizing after a screen change, matching the steps in the
		/// constructor and AddBlocker.
		/// </summary>
		virtual public void LayoutViewsToScreen()
		{
			if (blocker != null)
			{
				blocker.SetWidthHeightFromParent(1.0f, 1.0f);
				blocker.SetInputBoundsFromDimensions();
			}
			if (fade != null)
			{
				fade.SetWidthHeightFromParent(1.0f, 1.0f);
				fade.X -= 0.03f;
				fade.Y -= 0.03f;
				fade.Width += 0.06f;
				fade.Height += 0.06f;
			}
		}
		/// <summary>
		/// Every container is detached before any is unloaded. Once the fields are cleared, the
		/// Display methods and SetBlockerStatus return false.
		/// </summary>
		virtual public void Remove()
		{
			DisplayHUD(false);
			DisplayPause(false);
			DisplayGameOver(false);
			DisplayWinGame(false);
			DisplayInformation(false);
			DisplayProgress(false);
			DisplayChallengeAFriend(false);
			rootView.Subviews.Remove(deathGUI);
			rootView.Subviews.Remove(fade);
			rootView.Subviews.Remove(blocker);
			if (hud != null)
			{
				hud.Unload();
			}
			if (pauseMenu != null)
			{
				pauseMenu.Unload();
			}
			if (gameWin != null)
			{
				gameWin.Unload();
			}
			if (gameOver != null)
			{
				gameOver.Unload();
			}
			if (information != null)
			{
				information.Unload();
			}
			if (progress != null)
			{
				progress.Unload();
			}
			if (challengeAFriend != null)
			{
				challengeAFriend.Unload();
			}
			// Clearing the fields directly bypasses the property setters, which would dereference
			// null.
			hud = pauseMenu = gameWin = gameOver = information = progress = challengeAFriend = null;
			stackEmptyHandler = null;
			deathGUI = null;
			fade = null;
			blocker = null;
			ProgressTitle = null;
		}
	}
}
