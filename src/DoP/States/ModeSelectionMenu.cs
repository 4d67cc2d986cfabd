/*
 * Builds a mode-selection screen: a horizontally swiped carousel of six game modes, plus a play
 * button, title and description for the centred mode, and a purchase banner that replaces them
 * when a locked mode is centred. LoadContent fills parallel per-mode lists, wires the slide,
 * button and purchase handlers, and restores the last chosen mode, while LayoutViewsToScreen
 * positions everything from the screen size. Availability comes from stored progress scores read
 * once at load, so it changes only when a new instance of the menu is built. Sign-in state decides
 * whether the sign-in button or the leaderboard, achievement and share buttons are shown; that
 * status handler is subscribed in LoadContent and removed when the state transitions out.
 */
using System;
using System.Collections.Generic;
using Artificial;
using Artificial.Everywhere;
using Artificial.Mirage;
using LannoTo.Billing;
using LannoTo.Services;
using LannoTo.Social;
using DoP.Analytics;
using DoP.GUI;
using DoP.Helpers;
using DoP.Other;
using DoP.ProgressTracking;
using DoP.Sound;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DoP.States
{
	/// <summary>
	/// Extends Menu, relying on its background, back button and title, its third-of-screen unit and
	/// its helpers that attach views to the screen.
	/// </summary>
	public class ModeSelectionMenu : Menu
	{
		/// <summary>
		/// Sprite sheet for this menu; the mode tiles, lock, highlight and play images all come
		/// from it.
		/// </summary>
		protected SpriteLoader menuSprites;

		protected AMSlideView slideView;

		protected float challengesElapsedTimer;

		/// <summary>
		/// Description shown for an unlocked mode. Index i means the same mode in every per-mode
		/// list, and it is also the i-th slide in the carousel.
		/// </summary>
		protected List<string> mDescriptions;

		/// <summary>
		/// Unlock hints shown on the banner when a mode is locked; some end with a progress count
		/// read at load time.
		/// </summary>
		protected List<string> mDescriptionsLocked;

		protected List<string> mTitles;

		/// <summary>
		/// Game state each mode starts; the play and tap handlers index it with the slide view's
		/// current index.
		/// </summary>
		protected List<DOPGameState> mClasses;

		/// <summary>
		/// True where the mode's stored status score is above zero; the tutorial entry is always
		/// true.
		/// </summary>
		protected List<bool> mAvailable;

		/// <summary>
		/// Holds the title, description, play button and the sign-in or social buttons; it is
		/// detached while the banner is shown.
		/// </summary>
		protected AMView modeView;

		protected DOPShineButton playButton;

		/// <summary>
		/// Side length of each square mode image. It also sizes the lock icon (7 * 0.2 = 1.4) and
		/// centres the slide view (x = centre - 3.5).
		/// </summary>
		protected float slideDimensions;

		protected AMLabel modeTitle;

		protected AMLabel modeDescription;

		protected DOPShineButton leaderboardsButton;

		protected DOPShineButton achivementsButton;

		protected AMLabel bannerTitle;

		protected AMLabel bannerDescription;

		protected AMImage bannerModeImages;

		protected DOPShineButton buyFullVersion;

		protected DOPShineButton shareButton;

		protected DOPShineButton googleSigninButton;

		/// <summary>
		/// Holds the purchase banner; it is attached only while a locked mode is centred, swapped
		/// in place of modeView.
		/// </summary>
		protected AMView bannerView;

		/// <summary>
		/// Only creates the empty per-mode lists; all views are built in LoadContent.
		/// </summary>
		public ModeSelectionMenu (Game theGame) : base(theGame)
		{
			this.mDescriptions = new List<string> ();
			this.mDescriptionsLocked = new List<string> ();
			this.mTitles = new List<string> ();
			this.mClasses = new List<DOPGameState> ();
			this.mAvailable = new List<bool> ();
		}

		protected override void LoadContent ()
		{
			TalroDor.ShowInterstitial ("modeselectionmenu");
			this.slideDimensions = 7f;
			this.talroDor.SaveGameData ();
			this.challengesElapsedTimer = 0f;
			DoP.Sound.Music.PlayForModeGameState (DoP.Sound.MusicMode.Menu, null);
			// Set before any DOPShineButton below is created, since each one receives this value
			// in its constructor.
			Menu.buttonShineTime = 0.05f;
			DOATracker.SharedTracker.EnterState ("ModeSelectionMenu");
			this.menuSprites = new SpriteLoader (base.Game, this.talroDor.MenuContent, "ModeSelection");
			// Named before base.LoadContent so the base setup can use it; the resulting background
			// is then stretched to 115% of its height.
			this.backgroundImageName = "menu_bcg";
			base.LoadContent ();
			this.backgroundImage.Height *= 1.15f;
			this.AddBackButtonAndTitle ("Mode selection");
			// Each mode appends exactly one entry to every per-mode list in the same order. Adding
			// or reordering a mode therefore needs all six Add calls together, or indexes stop
			// matching.
			List<string> modeImageNames = new List<string> ();
			List<string> modeDescriptions = this.mDescriptions;
			List<string> lockedDescriptions = this.mDescriptionsLocked;
			List<string> modeTitles = this.mTitles;
			List<DOPGameState> modeClasses = this.mClasses;
			modeImageNames.Add ("menu-mode-tutorial.png");
			modeTitles.Add ("TUTORIAL");
			modeDescriptions.Add ("Learn to play.");
			modeClasses.Add (DOPGameState.TutorialGameplay);
			lockedDescriptions.Add ("Learn to play.");
			// The tutorial is always playable; every other mode needs its stored status score
			// above zero.
			this.mAvailable.Add (true);
			modeImageNames.Add ("menu-mode-classic.png");
			modeTitles.Add ("CLASSIC");
			modeDescriptions.Add ("Try to score as many points as you can.");
			modeClasses.Add (DOPGameState.ClassicGameplay);
			lockedDescriptions.Add ("Complete Tutorial to unlock Classic.");
			this.mAvailable.Add ((DOPProgressTracker.SharedTracker.GeneralScoreForKey ("CLASSIC_STATUS") > 0));
			modeImageNames.Add ("menu-mode-puzzle.png");
			modeTitles.Add ("PUZZLE");
			modeDescriptions.Add ("Solve puzzles without rushing.");
			modeClasses.Add (DOPGameState.PuzzleGameMenu);
			lockedDescriptions.Add ("Clear a line in Classic to unlock Puzzle.");
			this.mAvailable.Add ((DOPProgressTracker.SharedTracker.GeneralScoreForKey ("PUZZLE_STATUS") > 0));
			modeImageNames.Add ("menu-mode-pro.png");
			modeTitles.Add ("PRO");
			modeDescriptions.Add ("Classic gameplay for expert players.\nSkip the chillout phase and jump\nstraight to level 9.");
			modeClasses.Add (DOPGameState.ProGameplay);
			// Progress counts are baked into the hint text here, so they refresh only when the
			// menu is rebuilt.
			int bestRowScore = DOPProgressTracker.SharedTracker.UserScoreForKey ("CLASSIC_GAMEPLAY_BEST_ROW_SCORE");
			lockedDescriptions.Add (string.Format ("To unlock Pro reach level 9\nin Classic by clearing at least\n80 lines in a single game.\n\nCurrent best Classic lines score: {0}", bestRowScore));
			this.mAvailable.Add ((DOPProgressTracker.SharedTracker.GeneralScoreForKey ("PRO_STATUS") > 0));
			modeImageNames.Add ("menu-mode-nightmare.png");
			modeTitles.Add ("NIGHTMARE");
			modeDescriptions.Add ("Wake up as fast as possible\nby merging all the isolated blocks\nto the main cloud.");
			modeClasses.Add (DOPGameState.NightmareGameplay);
			int lineMergeCount = DOPProgressTracker.SharedTracker.UserScoreForKey ("LINE_MERGE_COUNT");
			lockedDescriptions.Add (string.Format ("To unlock Nightmare make thunder\n100 times by merging isolated blocks\nwith the main cloud.\n\nTotal thunders created: {0}", lineMergeCount));
			this.mAvailable.Add ((DOPProgressTracker.SharedTracker.GeneralScoreForKey ("NIGHTMARE_STATUS") > 0));
			modeImageNames.Add ("menu-mode-shattered.png");
			modeTitles.Add ("SHATTERED DREAM");
			modeDescriptions.Add ("Harder version of Classic where\nyour dreams are getting interrupted.\nSee how many points you can score\nbefore you wake up.");
			modeClasses.Add (DOPGameState.ShatteredGameplay);
			int specialPieceCount = DOPProgressTracker.SharedTracker.UserScoreForKey ("SPECIAL_PIECE_COUNT");
			lockedDescriptions.Add (string.Format ("To unlock Shattered Dream detach\n42 special pieces in Classic or Pro.\n\nTotal special pieces detached: {0}", specialPieceCount));
			this.mAvailable.Add ((DOPProgressTracker.SharedTracker.GeneralScoreForKey ("SHATTERED DREAM_STATUS") > 0));
			// Draw orders stack the icon (4) over the play image (3) over the shine (2).
			AMImage playIcon = this.menuSprites.ImageFromSprite ("menu_play.png");
			playIcon.DrawOrder = 4;
			playIcon.Width = 8f;
			playIcon.SetHeightFromAspectRatio ();
			playIcon.SetOriginByPercentageWidthHeight (0.5f, 0.5f);
			AMImage playImage = this.menuSprites.ImageFromSprite ("play.png");
			playImage.DrawOrder = 3;
			playImage.Width = 15f;
			playImage.SetHeightFromAspectRatio ();
			playImage.SetOriginByPercentageWidthHeight (0.5f, 0.5f);
			AMImage playShine = this.menuSprites.ImageFromSprite ("play_t.png");
			playShine.Opacity = 0f;
			playShine.DrawOrder = 2;
			playShine.Width = 15f;
			playShine.SetHeightFromAspectRatio ();
			playShine.SetOriginByPercentageWidthHeight (0.5f, 0.5f);
			this.modeView = new AMView (this.talroDor);
			base.AddSubviewToScreen (this.modeView);
			this.modeView.SetWidthHeightFromParent (1f, 1f);
			this.modeView.SetOriginByPercentageOfWidthHeight (0.5f, 0.75f);
			this.modeView.X = this.modeView.Width * 0.5f;
			this.modeView.Y = this.modeView.Height * 0.75f;
			this.playButton = new DOPShineButton (base.Game, playImage, playShine, Menu.buttonShineTime);
			// A 14 by 7 touch area centred on the button's origin, which the images place at their
			// centre.
			this.playButton.InputBounds = new RectangleF (-7f, -3.5f, 14f, 7f);
			SoundEffects.ChangeToPlayButtonSoundFor (this.playButton);
			this.playButton.Subviews.Add (playIcon);
			this.modeView.Subviews.Add (this.playButton);
			this.slideView = new AMSlideView (base.Game, ScrollDirection.Horizontal);
			this.slideView.DrawOrder = 3;
			// Maps the slide input to a scale between 0.4 and 1.2: an input of 0 gives 1.2, and
			// ±π/2 gives 0.8.
			this.slideView.ScaleAnimationBlock = new TransitionBlock ((float x) => {
				return 0.4f * (float)Math.Cos (x) + 0.8f;
			});
			// Sign-preserving power curve: ±1 maps to ±1, 2 to about 1.78 and 0.5 to about 0.56,
			// so larger inputs move proportionally less.
			this.slideView.XAnimationBlock = new TransitionBlock ((float x) => {
				float result;
				if (x > 0f) {
					result = (float)Math.Pow (x, 0.8333333002196431);
				} else {
					result = -(float)Math.Pow (Math.Abs (x), 0.8333333002196431);
				}
				return result;
			});
			base.AddSubviewToScreen (this.slideView);
			this.slideView.DefaultAnimationTime = 0.3f;
			this.slideView.SpeedSensitivity = 0.37f;
			this.slideView.SkipLimit = 7;
			// Provisional placement (15 - 3.5 = 11.5); LayoutViewsToScreen recentres it on the
			// screen width.
			this.slideView.X = 15f - this.slideDimensions / 2f;
			this.slideView.Y = ((!GUIHelper.IsDeviceSmall) ? (this.third + 0.5f - this.slideDimensions / 2f) : (this.third + 0.5f - this.slideDimensions / 2f));
			this.slideView.Width = this.slideDimensions;
			this.slideView.Height = this.slideDimensions;
			this.slideView.HorizontalViewAlignment = HorizontalAlign.Center;
			this.slideView.VerticalViewAlignment = VerticalAlign.Bottom;
			this.slideView.InputBounds = new RectangleF (-11f, -5f, 30f, 23f);
			this.modeTitle = new AMLabel (base.Game, this.talroDor.SpriteBatch);
			this.modeTitle.Text = modeTitles [0];
			this.modeTitle.Font = Fonts.Dominican ();
			this.modeTitle.Color = Color.White;
			this.modeTitle.FontSize = 1.8f;
			this.modeView.Subviews.Add (this.modeTitle);
			this.modeTitle.VerticalAlign = VerticalAlign.Top;
			this.modeTitle.HorizontalAlign = HorizontalAlign.Center;
			this.modeDescription = new AMLabel (base.Game, this.talroDor.SpriteBatch);
			this.modeDescription.Text = modeDescriptions [0];
			this.modeDescription.Font = Fonts.DominicanWhiteCaps ();
			this.modeDescription.Color = new Color (0, 70, 120);
			this.modeDescription.FontSize = GUIHelper.FontSizeForElement (GUIFontSize.ModeSelectionDescription);
			base.AddSubviewToScreen (this.modeDescription);
			this.modeView.Subviews.Add (this.modeDescription);
			this.modeDescription.VerticalAlign = VerticalAlign.Top;
			this.modeDescription.HorizontalAlign = HorizontalAlign.Center;
			AMImage modeImage = null;
			AMImage lockImage = this.menuSprites.ImageFromSprite ("menu_lock.png");
			lockImage.Color = Color.Black;
			lockImage.Width = slideDimensions * 0.2f;
			lockImage.SetHeightFromAspectRatio ();
			// An origin at 270% of the height puts the anchor well below the image, so the lock
			// draws above the point where it is placed.
			lockImage.SetOriginByPercentageWidthHeight (0.5f, 2.7f);
			// Restores the last chosen mode. Clamping keeps a stored index past the end inside the
			// list, so 9 becomes 5 with six modes.
			int lastSelectedMode = DOPProgressTracker.SharedTracker.GeneralScoreForKey ("lastSelectedMode");
			lastSelectedMode = Math.Min (lastSelectedMode, modeTitles.Count - 1);
			// Template for the highlight over each unlocked mode image; each image gets its own
			// instance made from it.
			AMImage shineTemplate = this.menuSprites.ImageFromSprite ("menu_blank_rec_shine.png");
			shineTemplate.Width = slideDimensions;
			shineTemplate.Height = slideDimensions;
			shineTemplate.DrawOrder = 30;
			shineTemplate.SetOriginByPercentageWidthHeight (0.5f, 1f);
			for (int modeIndex = 0; modeIndex < modeClasses.Count; modeIndex++) {
				// Copied on each iteration so every closure below keeps its own index. The for
				// variable is one variable shared by all iterations, so capturing it would leave
				// each handler with the final count.
				int i = modeIndex;
				bool available = mAvailable [i];
				if (available) {
					modeImage = this.menuSprites.ImageFromSprite (modeImageNames [i]);
					modeImage.TouchPassthrough = true;
					modeImage.Width = slideDimensions;
					modeImage.Height = slideDimensions;
					modeImage.SetOriginByPercentageWidthHeight (0.5f, 1f);
					this.slideView.AddView (modeImage);
					modeImage.SetInputBoundsFromDimensions ();
					modeImage.AllowInput = true;
					AMImage modeImgShine = AMImage.ImageWithAMImage (shineTemplate);
					shineTemplate.DrawOrder = 1;
					modeImage.Subviews.Add (modeImgShine);
					modeImgShine.SetWidthHeightFromParent (1f, 1f);
					// Only the restored mode starts highlighted; the swipe handlers below move the
					// highlight afterwards.
					modeImgShine.Opacity = ((i != lastSelectedMode) ? 0f : 1f);
					// Every highlight fades out when a swipe begins, and only the one whose index
					// is current when the swipe ends fades back in, so one image is lit at a time.
					this.slideView.SwipeStart += delegate(object sender) {
						modeImgShine.OpacityAnimation.AnimateToDurationTransitionCompletion (0f, 0.04f, TransitionCurve.EaseInOutSine, null);
					};
					this.slideView.SwipeEnd += delegate(object sender) {
						if (slideView.CurrentView == i) {
							modeImgShine.OpacityAnimation.AnimateToDurationTransitionCompletion (1f, 0.04f, TransitionCurve.EaseInOutSine, null);
						}
					};
					// A release after a drag past the swipe threshold is ignored. Tapping the
					// centred mode saves it as last selected and starts it; tapping a side mode
					// scrolls it to the centre.
					modeImage.TouchReleased += delegate(object sender) {
						if (slideView.SwipeThresholdExceeded) {
							return;
						}
						if (i == slideView.CurrentView) {
							DOPProgressTracker.SharedTracker.SaveGeneralScoreForKey(slideView.CurrentView, "lastSelectedMode");
							SoundEffects.PlaySoundForEvent(SoundEvent.PlayButton);
							TransitionToState(modeClasses[slideView.CurrentView]);
						} else {
							slideView.AnimateToView(i);
						}
					};
				} else {
					// Locked modes get a blank tile with a lock and no highlight. Tapping one only
					// scrolls to it, and the play handler refuses to start it.
					modeImage = this.menuSprites.ImageFromSprite ("menu_blank_rec.png");
					modeImage.TouchPassthrough = true;
					modeImage.Width = slideDimensions;
					modeImage.Height = slideDimensions;
					modeImage.SetOriginByPercentageWidthHeight (0.5f, 1f);
					AMImage lockIcon = AMImage.ImageWithAMImage (lockImage);
					lockIcon.DrawOrder = 5;
					modeImage.Subviews.Add (lockIcon);
					this.slideView.AddView (modeImage);
					modeImage.SetInputBoundsFromDimensions ();
					modeImage.AllowInput = true;
					modeImage.TouchReleased += delegate(object sender) {
						if (slideView.SwipeThresholdExceeded) {
							return;
						}
						if (i != slideView.CurrentView) {
							slideView.AnimateToView(i);
						}
					};
				}
			}
			// Title and description change only for unlocked modes. For locked ones, the banner
			// handler below sets the banner title and the unlock hint instead.
			this.slideView.SwipeEnd += delegate(object sender) {
				// The slide index equals the list index because one view was added per mode, in
				// order. This handler and the banner handler refer to bannerTitle and bannerView,
				// which are assigned later in this method, so no swipe may end before they exist.
				int current = slideView.CurrentView;
				bool currentAvailable = mAvailable [current];
				if (currentAvailable) {
					modeDescription.Text = modeDescriptions [current];
					bannerTitle.Text = (modeTitle.Text = modeTitles [current]);
				}
			};
			this.playButton.TouchReleased += delegate(object sender) {
				DOATracker.SharedTracker.TrackEvent ("PlayButton");
				DOPGameState gameState = modeClasses [this.slideView.CurrentView];
				bool currentAvailable = this.mAvailable [this.slideView.CurrentView];
				// The index is saved even for a locked mode, so the menu can reopen on a locked
				// tile; the game starts only when the mode is available.
				DOPProgressTracker.SharedTracker.SaveGeneralScoreForKey (this.slideView.CurrentView, "lastSelectedMode");
				if (currentAvailable) {
					this.TransitionToState (gameState);
				}
			};
			// Sign-in, leaderboard and achievement images come from a separate gameplay sprite
			// sheet in retained content.
			SpriteLoader spriteLoader = new SpriteLoader (this.talroDor, this.talroDor.RetainedContent, "GameplaySprites");
			AMImage signInImage = spriteLoader.ImageFromSpriteWidthOriginPercentage ("G+_sign_in.png", 13f, new Vector2 (0.5f, 0.5f));
			AMImage signInShine = spriteLoader.ImageFromSpriteWidthOriginPercentage ("G+_sign_in_t.png", 13f, new Vector2 (0.5f, 0.5f));
			signInShine.DrawOrder = 10;
			// Not added to modeView here; GoogleServicesStatusChanged adds it when no user is
			// signed in.
			this.googleSigninButton = new DOPShineButton (base.Game, signInImage, signInShine, Menu.buttonShineTime);
			this.googleSigninButton.ScaleOnTouch = true;
			this.googleSigninButton.TouchReleased += delegate(object sender) {
				DOATracker.SharedTracker.TrackEvent ("GPlusSignInButton");
				((GoogleGamerServices)GamerServices.Instance).SignIn ();
			};
			// Subscribed only when the service exists; TransitionOutWillComplete removes the same
			// handler.
			if (GoogleGamerServices.Instance != null) {
				GoogleGamerServices.Instance.OnUserChanged += new EventHandler (this.GoogleServicesStatusChanged);
			}
			AMImage leaderboardsImage = spriteLoader.ImageFromSpriteWidthOriginPercentage ("G+leaderboards.png", 4.8f, new Vector2 (0.5f, 0.5f));
			AMImage leaderboardsShine = spriteLoader.ImageFromSpriteWidthOriginPercentage ("G+leaderboards_t.png", 4.8f, new Vector2 (0.5f, 0.5f));
			AMImage achievementsImage = spriteLoader.ImageFromSpriteWidthOriginPercentage ("G+achievement.png", 3.8f, new Vector2 (0.5f, 0.5f));
			AMImage achievementsShine = spriteLoader.ImageFromSpriteWidthOriginPercentage ("G+achievement_t.png", 3.8f, new Vector2 (0.5f, 0.5f));
			this.leaderboardsButton = new DOPShineButton (base.Game, leaderboardsImage, leaderboardsShine, Menu.buttonShineTime);
			leaderboardsShine.BlendState = BlendState.Additive;
			this.modeView.Subviews.Add (this.leaderboardsButton);
			this.leaderboardsButton.TouchReleased += delegate(object data) {
				// Opens the leaderboard for whichever mode is centred, locked or not, and records
				// which one.
				DOPGameState gameState = modeClasses [this.slideView.CurrentView];
				DOATracker.SharedTracker.TrackEvent ("LeaderboardsButton", new string[]
				{
					"Leaderboard",
					gameState.ToString()
				});
				GamerServices.Instance.ShowLeaderboards (TypeHelper.LeaderboardIdForGameState (gameState));
			};
			achievementsShine.BlendState = BlendState.Additive;
			this.achivementsButton = new DOPShineButton (base.Game, achievementsImage, achievementsShine, Menu.buttonShineTime);
			this.modeView.Subviews.Add (this.achivementsButton);
			this.achivementsButton.TouchReleased += delegate(object data) {
				DOATracker.SharedTracker.TrackEvent ("AchievementsButton");
				GamerServices.Instance.ShowAchievements ();
			};
			this.shareButton = DOPShineButton.Button (this.talroDor, "Share this Game", Color.White, 2.5f, false);
			this.modeView.Subviews.Add (this.shareButton);
			this.shareButton.ScaleOnTouch = true;
			this.shareButton.TouchReleased += delegate(object t) {
				DOATracker.SharedTracker.TrackEvent ("ShareButton");
				SocialUtils.Share (TalroDorActivity.CurrentActivity.ApplicationContext, "Dream of Pixels is beautiful! Check it out! http://studio.example/TalroDor/", (string)null);
			};
			this.bannerView = new AMView (this.talroDor);
			base.AddSubviewToScreen (this.bannerView);
			this.bannerView.SetWidthHeightFromParent (1f, 1f);
			string bannerTitleText = "BUY FULL VERSION";
			string bannerDescriptionText = "Unlock Full version and Remove Ads";
			// The banner labels are made from the mode labels, and LayoutViewsToScreen puts them
			// at the same positions, so the banner text appears where the mode text was.
			this.bannerTitle = AMLabel.LabelWithLabel (this.modeTitle);
			this.bannerView.Subviews.Add (this.bannerTitle);
			this.bannerTitle.Text = bannerTitleText;
			this.bannerDescription = AMLabel.LabelWithLabel (this.modeDescription);
			this.bannerView.Subviews.Add (this.bannerDescription);
			this.bannerDescription.Text = bannerDescriptionText;
			this.bannerModeImages = this.menuImages.ImageByName ("full_version_modes");
			this.bannerView.Subviews.Add (this.bannerModeImages);
			this.bannerModeImages.Width = 22f;
			this.bannerModeImages.SetHeightFromAspectRatio ();
			this.buyFullVersion = DOPShineButton.Button (this.talroDor, "Upgrade now", Color.White, 2.5f, true);
			this.buyFullVersion.BackgroundHeight = 4f;
			this.buyFullVersion.BackgroundWidth = 15f;
			this.bannerView.Subviews.Add (this.buyFullVersion);
			this.buyFullVersion.AlignHorizontallyVertically (HorizontalAlign.Center, VerticalAlign.Bottom);
			this.buyFullVersion.X = this.bannerView.Width * 0.5f;
			// Initial position below the mode images; LayoutViewsToScreen recomputes it with a 2.4
			// gap instead of 4.
			this.buyFullVersion.Y = this.bannerModeImages.Y + this.bannerModeImages.Height + 4f;
			this.buyFullVersion.TouchReleased += delegate(object t) {
				DOATracker.SharedTracker.TrackEvent ("UpgradeButton");
				// On success the full version is unlocked and a fresh menu is started, so
				// availability and the banner are rebuilt. A failure is only recorded, and the
				// banner stays.
				BillingProvider.Instance.Buy ("YOUR_FULL_VERSION_PRODUCT_ID", delegate(bool a) {
					if (a) {
						this.talroDor.UnlockFullVersionIAP ();
						this.talroDor.Transition.StartTransitionToState (new ModeSelectionMenu (this.talroDor));
					} else {
						DOATracker.SharedTracker.TrackEvent ("InAppPurchaseFailed");
					}
				});
			};
			// The banner starts transparent and detached; the swipe handler below attaches it when
			// needed.
			this.bannerView.Opacity = 0f;
			base.RemoveSubviewFromScreen (this.bannerView);
			float bannerTransitionTime = 0.4f;
			float bannerHideOffset = 25f;
			// Swaps modeView and the banner. Landing on a locked mode updates the banner text. If
			// the banner is not shown yet, modeView shrinks and fades while the banner slides up
			// from 25 below and fades in over 0.4 seconds. Landing on an unlocked mode reverses
			// this only when the banner is attached, and moving between two locked modes only
			// changes the text.
			this.slideView.SwipeEnd += delegate(object sender) {
				int current = this.slideView.CurrentView;
				bool currentAvailable = this.mAvailable [current];
				if (!currentAvailable) {
					this.bannerTitle.Text = modeTitles [current];
					this.bannerDescription.Text = lockedDescriptions [current];
					if (this.bannerView.Parent == null) {
						// modeView is detached only after its fade completes, so it stays visible
						// while it animates.
						this.modeView.ScaleAnimation.AnimateToDurationDelayTransitionCompletion (0.3f, bannerTransitionTime, 0.0, TransitionCurve.EaseInOutSine, null);
						this.modeView.OpacityAnimation.AnimateToDurationTransitionCompletion (0f, bannerTransitionTime, TransitionCurve.EaseInOutSine, delegate(bool completed) {
							this.RemoveSubviewFromScreen (this.modeView);
						});
						this.bannerView.Y = bannerHideOffset;
						this.bannerView.Opacity = 0f;
						this.AddSubviewToScreen (this.bannerView);
						this.bannerView.OpacityAnimation.AnimateToDurationTransitionCompletion (1f, bannerTransitionTime, TransitionCurve.EaseInOutSine, null);
						this.bannerView.YAnimation.AnimateToDurationTransitionCompletion (0f, bannerTransitionTime, TransitionCurve.EaseInOutSine, null);
						return;
					}
				} else {
					// modeView is attached at once so it fades in while the banner slides down;
					// the banner is detached only when its fade completes.
					if (this.bannerView.Parent != null) {
						this.bannerView.YAnimation.AnimateToDurationTransitionCompletion (bannerHideOffset, bannerTransitionTime, TransitionCurve.EaseInOutSine, null);
						this.bannerView.OpacityAnimation.AnimateToDurationTransitionCompletion (0f, bannerTransitionTime, TransitionCurve.EaseInOutSine, delegate(bool completion) {
							this.RemoveSubviewFromScreen (this.bannerView);
						});
						this.AddSubviewToScreen (this.modeView);
						this.modeView.OpacityAnimation.AnimateToDurationTransitionCompletion (1f, bannerTransitionTime, TransitionCurve.EaseInOutSine, null);
						this.modeView.ScaleAnimation.AnimateToDurationTransitionCompletion (1f, bannerTransitionTime, TransitionCurve.EaseInOutSine, null);
					}
				}
			};
			// Runs once now so the right set of sign-in or social buttons is attached before the
			// first layout.
			this.GoogleServicesStatusChanged ();
			// Scrolls to the restored mode only after every handler and the banner exist.
			this.slideView.AnimateToView (lastSelectedMode);
			this.LayoutViewsToScreen ();
		}

		/// <summary>
		/// Goes back to the main menu through the transition manager.
		/// </summary>
		public override void BackButtonPressed (object sender)
		{
			GameState mainMenu = new MainMenu (this.talroDor);
			if (mainMenu != null) {
				this.talroDor.Transition.StartTransitionToState (mainMenu);
			}
		}

		/// <summary>
		/// Recomputes positions from the screen size; it runs at the end of load and again whenever
		/// the sign-in state changes the set of buttons.
		/// </summary>
		public override void LayoutViewsToScreen ()
		{
			base.LayoutViewsToScreen ();
			float centerX = this.talroDor.Screen.Width * 0.5f;
			// Returns early for any call made before LoadContent has created modeView and
			// buyFullVersion.
			if (this.modeView == null || this.buyFullVersion == null) {
				return;
			}
			this.modeView.Width = this.talroDor.Screen.Width;
			this.modeView.Height = this.talroDor.Screen.Height;
			// The origin sits at three quarters of the height and the view is placed at that same
			// point, so it rests unmoved, but scale animations shrink it toward that point.
			this.modeView.SetOriginByPercentageOfWidthHeight (0.5f, 0.75f);
			this.modeView.X = this.modeView.Width * 0.5f;
			this.modeView.Y = this.modeView.Height * 0.75f;
			this.playButton.X = centerX;
			// With third = 10 and an aspect ratio of 1.6, the play button sits at 20 + 4.8 = 24.8.
			this.playButton.Y = 2f * this.third + 3f * GUIHelper.ScreenAspectRatio;
			this.slideView.X = centerX - this.slideDimensions / 2f;
			this.slideView.Y = ((!GUIHelper.IsDeviceSmall) ? (this.third + 0.5f - this.slideDimensions / 2f) : (this.third + 0.5f - this.slideDimensions / 2f));
			this.modeTitle.X = centerX;
			// For third = 10 and an aspect ratio of 1.6, the title is at 10 + 5 - 2.4 - 0.5 =
			// 12.1, and the description sits 2 below at 14.1.
			this.modeTitle.Y = this.third + this.third / 2f - GUIHelper.ScreenAspectRatio * 1.5f - 0.5f;
			this.modeDescription.X = centerX;
			this.modeDescription.Y = this.modeTitle.Y + 2f;
			// Each social button is aligned to a bottom corner and then nudged inward and upward
			// by fixed offsets.
			if (this.leaderboardsButton != null) {
				this.leaderboardsButton.AlignHorizontallyVertically (HorizontalAlign.Left, VerticalAlign.Bottom);
				this.leaderboardsButton.X += 3f;
				this.leaderboardsButton.Y -= 3.4f;
			}
			if (this.achivementsButton != null) {
				this.achivementsButton.AlignHorizontallyVertically (HorizontalAlign.Right, VerticalAlign.Bottom);
				this.achivementsButton.X -= 3f;
				this.achivementsButton.Y -= 3.8f;
			}
			if (this.googleSigninButton != null) {
				this.googleSigninButton.AlignHorizontallyVertically (HorizontalAlign.Center, VerticalAlign.Bottom);
				this.googleSigninButton.Y -= 4.2f;
			}
			this.bannerView.Width = this.talroDor.Screen.Width;
			this.bannerView.Height = this.talroDor.Screen.Height;
			this.bannerTitle.X = this.modeTitle.X;
			this.bannerTitle.Y = this.modeTitle.Y;
			this.bannerDescription.X = this.modeDescription.X;
			this.bannerDescription.Y = this.modeDescription.Y;
			this.bannerModeImages.AlignHorizontallyVertically (HorizontalAlign.Center, VerticalAlign.Middle);
			// Screens wider than 1.7 (16:9 gives about 1.78) leave a 4-unit gap above the mode
			// images; narrower ones get 1.2.
			float imagesOffset = (GUIHelper.ScreenAspectRatio > 1.7f) ? 4f : 1.2f;
			this.bannerModeImages.Y = this.bannerDescription.Y + this.bannerDescription.Height + imagesOffset;
			this.buyFullVersion.X = centerX;
			this.buyFullVersion.Y = this.bannerModeImages.Y + this.bannerModeImages.Height + 2.4f;
			if (this.shareButton != null) {
				this.shareButton.X = this.modeView.Width * 0.5f;
				this.shareButton.AlignVertically (VerticalAlign.Bottom);
				this.shareButton.Y -= 2.2f;
			}
		}

		/// <summary>
		/// Unsubscribes here. A new EventHandler built from the same instance and method compares
		/// equal to the subscribed one, so the removal finds it.
		/// </summary>
		public override void TransitionOutWillComplete ()
		{
			base.TransitionOutWillComplete ();
			if (GoogleGamerServices.Instance != null) {
				GoogleGamerServices.Instance.OnUserChanged -= new EventHandler (this.GoogleServicesStatusChanged);
			}
		}

		/// <summary>
		/// Adapter with the EventHandler signature, used for the sign-in change event.
		/// </summary>
		private void GoogleServicesStatusChanged (object sender, EventArgs args)
		{
			this.GoogleServicesStatusChanged ();
		}

		/// <summary>
		/// Shows the sign-in button when the service is missing or no user is signed in, and the
		/// leaderboard, achievement and share buttons otherwise. The Parent checks keep a button
		/// from being added twice when the event fires repeatedly. Layout follows because button
		/// positions are set only there.
		/// </summary>
		private void GoogleServicesStatusChanged ()
		{
			bool signedIn = GoogleGamerServices.Instance != null && GoogleGamerServices.Instance.IsSignedIn ();
			// Does nothing until LoadContent has created these buttons.
			if (this.googleSigninButton != null && this.leaderboardsButton != null && this.achivementsButton != null) {
				if (signedIn) {
					this.googleSigninButton.RemoveFromParent ();
					if (this.leaderboardsButton.Parent == null) {
						this.modeView.Subviews.Add (this.leaderboardsButton);
					}
					if (this.achivementsButton.Parent == null) {
						this.modeView.Subviews.Add (this.achivementsButton);
					}
					if (this.shareButton.Parent == null) {
						this.modeView.Subviews.Add (this.shareButton);
					}
				} else {
					if (this.googleSigninButton.Parent == null) {
						this.modeView.Subviews.Add (this.googleSigninButton);
					}
					this.leaderboardsButton.RemoveFromParent ();
					this.achivementsButton.RemoveFromParent ();
					this.shareButton.RemoveFromParent ();
				}
				this.LayoutViewsToScreen ();
			}
		}
	}
}
