/*
 * Drives the tutorial's HUD: it listens to a TutorialGameplay for title text, input locking and
 * the win, and exposes methods the tutorial flow calls to fade skip buttons, a finger hint and a
 * bouncing arrow in and out, and to pulse the next-piece preview. Skip buttons raise this class's
 * public events from touch handlers attached in ButtonForNameBackgroundTexture, which recognises
 * buttons by their label text. Initialize builds a reward popup with AddGameWin. On a win,
 * ShowGameWin shows that popup and then moves to the mode selection menu. Remove nulls the view
 * fields, and several methods guard against that.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Artificial;
using Artificial.Mirage;
using DoP.Other;
using DoP.GUI;
using DoP.States;
using DoP.Players;
using DoP.Render;
using DoP.Analytics;
using DoP.GameplayElements;
using DoP.ProgressTracking;
using DoP.Sound;

namespace DoP.GUI.HUD
{
	public class HUDTutorial : HUDClassic
	{
		private TutorialGameplay gameplay;
		protected AMLabel title;
		protected int emphasizeCurrentPieceCount;
		protected DOPShineButton skipDemoButton;
		protected DOPShineButton skipTutorialButton;
		protected SpriteLoader tutorialSprites;
		protected TheFinger theFinger;
		protected AMImage theArrow;
		protected float arrowXStart;
		protected float arrowXEnd;
		static string HUDButtonPlayClassic = "Play";
		static string HUDButtonSkipDemo = "Skip demo";
		static string HUDButtonSkipTutorial = "Skip tutorial";

		/// <summary>
		/// The public events forward subscriptions to the protected events that the skip-button
		/// touch handlers raise.
		/// </summary>
		public event HUDTutorialDelegate SkipDemoButtonReleased{
			add { skipDemoButtonReleased += value; }
			remove {skipDemoButtonReleased -= value;}
		}

		public event HUDTutorialDelegate SkipTutorialButtonReleased{
			add { skipTutorialButtonReleased += value; }
			remove {skipTutorialButtonReleased -= value;}
		}
		
		protected event HUDTutorialDelegate skipDemoButtonReleased;
		protected event HUDTutorialDelegate skipTutorialButtonReleased;
		
		/// <summary>
		/// The cast throws if the gameplay passed in is not a TutorialGameplay. The tutorial sprite
		/// loader supplies the arrow image.
		/// </summary>
		public HUDTutorial (Gameplay gp, string theBackgroundTextureName) : base(gp, theBackgroundTextureName)
		{
			gameplay = (TutorialGameplay)gp;
			gameplay.TutorialTitleChanged += TutorialTitleChangedWithSenderAndTitle;
			gameplay.InputStatus += InputChangedWithSenderInput;
			gameplay.GameWin += ShowGameWin;
			tutorialSprites = new SpriteLoader(Game, talroDor.GameContent, "TutorialSprites");
		}

		public override void AddPauseMenu ()
		{
			base.AddPauseMenu();
			PauseMenu.RemoveViewForKey("tweetButton");
		}

		/// <summary>
		/// There is no game-over popup here. AddGameWin queues the reward popup before the HUD is
		/// built.
		/// </summary>
		public override void Initialize ()
		{
			AddBlocker();
			AddProgressWithTitleCancelTitle("Uploading", "To background");
			AddPauseMenu();
			AddGameWin();
			AddHUD();
			DisplayHUD(true);
		}

		/// <summary>
		/// Releases the blocker so the popups can be tapped. Once
		/// ShowNextPopupFromStackExecuteOnEmpty runs the closure, it logs the continue tap and
		/// starts a transition to a new ModeSelectionMenu.
		/// </summary>
		public void ShowGameWin (Gameplay sender)
		{
			TalroDor dop = talroDor;
			
			Music.PlayDeath();
			
			Hud.Hide();
			SetBlockerStatus(false);
			ShowNextPopupFromStackExecuteOnEmpty(delegate {
				DOATracker.SharedTracker.TrackEvent("RewardPopupContinueButton");
				ModeSelectionMenu msm = new ModeSelectionMenu(dop);
				dop.Transition.StartTransitionToState(msm);
			}
			);
		}

		void TutorialTitleChangedWithSenderAndTitle (TutorialGameplay sender, string t)
		{
			if (title == null) {
				return;
			}
			title.Text = t;
		}

		/// <summary>
		/// An input status of true turns the blocker off, and false turns it on.
		/// </summary>
		void InputChangedWithSenderInput (object sender, bool status)
		{
			SetBlockerStatus(!status);
		}

		/// <summary>
		/// The preview's height is its sprite's source height × 0.04 × hdFactor, with width
		/// following the aspect ratio, anchored left-middle at Y 2.3. While a pulse is running, the
		/// anchor moves to the top-left corner and Y rises by half the height. The image stays in
		/// place but scales from that corner, matching EmphasizeCurrentPiece.
		/// </summary>
		protected override void TetrominoChangedWithSenderTetromino (object sender)
		{
			Tetromino tetr = gameplay.TetrominoSelection.Tetromino;
			string tetroSpriteName = TetrominoSpriteNames[(int)tetr.Shape];
			Sprite tetroSprite = GameSprites.Load(tetroSpriteName);
			NextTetromino.SourceRectangle = tetroSprite.SourceRectangle;
			NextTetromino.Height = NextTetromino.SourceHeight * 0.04f * hdFactor;
			NextTetromino.Y = 2.3f;
			NextTetromino.SetWidthFromAspectRatio();
			NextTetromino.SetOriginByPercentageWidthHeight(0f, 0.5f);
			if (emphasizeCurrentPieceCount > 0) {
				NextTetromino.Y -= NextTetromino.Height * 0.5f;
				NextTetromino.SetOriginByPercentageWidthHeight(0f, 0f);
			}
		}

		/// <summary>
		/// The skip buttons start invisible, non-interactive and touch-passthrough, offset from the
		/// bottom-right corner. The finger and arrow are created here but only added to the HUD by
		/// their Display methods. Hooking AnimateArrow to the end of the arrow's X animation makes
		/// it swing back and forth.
		/// </summary>
		public override void AddHUD ()
		{
			base.AddHUD ();
			Hud.RemoveViewForKey("score");
			Hud.RemoveViewForKey("lines");
		
			AMImage bar = (AMImage)Hud.ViewForKey("bar");
			bar.Opacity = 0f;

			title = new AMLabel(Game, Fonts.Dominican(), "", Color.White, 2.5f, VerticalAlign.Middle, HorizontalAlign.Center);
			Hud.AddViewForKey(title, "title");
		
			title.AlignHorizontally(HorizontalAlign.Center);
			title.X += 1f;
			title.Y = 2.3f;

			skipDemoButton = ButtonForNameBackgroundTexture(HUDButtonSkipDemo, false);
			Hud.AddViewForKey(skipDemoButton, "skipDemoButton");
			skipDemoButton.AlignHorizontallyVertically(HorizontalAlign.Right, VerticalAlign.Bottom);
			skipDemoButton.X -= 6f;
			skipDemoButton.Y -= 3f;
			skipDemoButton.AllowInput = false;
			skipDemoButton.Opacity = 0f;
			skipDemoButton.TouchPassthrough = true;

			skipTutorialButton = ButtonForNameBackgroundTexture(HUDButtonSkipTutorial, false);
			Hud.AddViewForKey(skipTutorialButton, "skipTutorialButton");
			skipTutorialButton.AlignHorizontallyVertically(HorizontalAlign.Right, VerticalAlign.Bottom);
			skipTutorialButton.X -= 7f;
			skipTutorialButton.Y -= 3f;
			skipTutorialButton.AllowInput = false;
			skipTutorialButton.Opacity = 0f;
			skipTutorialButton.TouchPassthrough = true;

			theFinger = new TheFinger(Game);
			theArrow = tutorialSprites.ImageFromSpriteWidthOriginPercentage("arrow.png", 6f, new Vector2(0.1f, 0.5f));
			theArrow.SpriteEffect = SpriteEffects.FlipHorizontally;
			theArrow.XAnimation.AnimationEnded += AnimateArrow;
			theArrow.XAnimation.DefaultTransition = TransitionCurve.EaseInOutSine;
			Hud.RemoveViewForKey("nextTetrominoBottom");
		}

		/// <summary>
		/// Takes the last popupStack entry as the reward popup just added. If the classic status
		/// score is above zero, it adds a "Tutorial complete" title at half the root height − 16.5,
		/// for example 3.5 when the height is 40. The draw orders keep the background behind the
		/// labels and buttons, and every listed element shifts by 2. It also stores 1 as the last
		/// selected mode.
		/// </summary>
		public void AddGameWin ()
		{
			AddRewardPopupWithModeTextImageName("Classic", "menu-mode-classic.png");

			int classicStatus = DOPProgressTracker.SharedTracker.GeneralScoreForKey("CLASSIC_STATUS");
			AMContainer popup = popupStack[popupStack.Count - 1];
			AMLabel unlockedLabel = (AMLabel)popup.ViewForKey("unlockedLabel");
			AMLabel congratsLabel = (AMLabel)popup.ViewForKey("congratsLabel");
			DOPShineButton modeButton = (DOPShineButton)popup.ViewForKey("modeButton");
			DOPShineButton modeTitleButton = (DOPShineButton)popup.ViewForKey("modeTitleButton");
			DOPShineButton continueButton = (DOPShineButton)popup.ViewForKey("continueButton");
			AMImage background = (AMImage)popup.ViewForKey("background");

			if (classicStatus > 0) {
				float halfScreen = rootView.Height / 2f;
				float popupCenterY = halfScreen - 2.5f;
				AMLabel title = GetTitle("Tutorial complete");
				popup.AddViewForKey(title, "title");
				title.AlignHorizontally(HorizontalAlign.Center);
				title.Y = popupCenterY - 14f;
				unlockedLabel.Text = "you are ready to play";
			}
			
			background.DrawOrder = -1;
			congratsLabel.DrawOrder = 1;
			unlockedLabel.DrawOrder = 1;
			modeButton.DrawOrder = 1;
			continueButton.DrawOrder = 1;
			
			float d = 2f;
			unlockedLabel.Y += d;
			congratsLabel.Y += d;
			modeButton.Y += d;
			modeTitleButton.Y += d;
			continueButton.Y += d;
			background.Y += d;
			DOPProgressTracker.SharedTracker.SaveGeneralScoreForKey(1, "lastSelectedMode");
		}

		/// <summary>
		/// Calling again during a pulse only resets the counter to 4, so the end handler is never
		/// subscribed twice. The first call moves the anchor to the top-left and calls
		/// AnimateCurrentPiece directly to start the cycle.
		/// </summary>
		public void EmphasizeCurrentPiece ()
		{
			if (emphasizeCurrentPieceCount == 0) {
				emphasizeCurrentPieceCount = 4;
				NextTetromino.ScaleAnimation.DefaultDuration = 1d;
				NextTetromino.Y -= NextTetromino.Height * 0.5f;
				NextTetromino.SetOriginByPercentageWidthHeight(0f, 0f);
				NextTetromino.ScaleAnimation.AnimationEnded += AnimateCurrentPiece;
				AnimateCurrentPiece(null);
			}
			else {
				emphasizeCurrentPieceCount = 4;
			}
		}

		/// <summary>
		/// Alternates the scale between 1.5 and 1, relying on each Scale assignment to start a
		/// one-second animation whose end calls back here. Each return to 1 decrements the counter,
		/// so starting from 4 gives three pulses. At zero it restores the left-middle anchor, sets
		/// the duration back to 0 and unsubscribes.
		/// </summary>
		void AnimateCurrentPiece (AnimatableFloat sender)
		{
			if (NextTetromino.Scale == 1f) {
				emphasizeCurrentPieceCount --;
				if (emphasizeCurrentPieceCount == 0) {
					NextTetromino.Y += NextTetromino.Height * 0.5f;
					NextTetromino.SetOriginByPercentageWidthHeight(0f, 0.5f);
					NextTetromino.ScaleAnimation.DefaultDuration = 0d;
					NextTetromino.ScaleAnimation.AnimationEnded -= AnimateCurrentPiece;
				}
				else {
					NextTetromino.Scale = 1.5f;
				}
			}
			else {
				NextTetromino.Scale = 1f;
			}
		}

		/// <summary>
		/// Showing enables input at once. The fade-out path disables input only in its completion
		/// callback, so the button stays tappable while it fades. The callback uses the captured
		/// local because Remove may null the field.
		/// </summary>
		public void DisplaySkipDemoButton (bool display)
		{
			DOPShineButton skipBtn = skipDemoButton;
			if (display && !skipDemoButton.AllowInput) {
				skipDemoButton.Opacity = 0f;
				skipDemoButton.AllowInput = true;
				skipDemoButton.OpacityAnimation.AnimateToDurationTransitionCompletion(1f, HUDBasic.popupFadeInDuration, TransitionCurve.EaseInSine);
			}
			else {
				skipDemoButton.Opacity = 1f;
				skipDemoButton.OpacityAnimation.AnimateToDurationTransitionCompletion(0f, HUDBasic.popupFadeInDuration, TransitionCurve.EaseInSine, (bool completed) => {
					skipBtn.AllowInput = false;
				}
				);
			}
		}

		/// <summary>
		/// Unlike the demo button, a repeated show request does nothing. Only the hide path checks
		/// for a null button.
		/// </summary>
		public void DisplaySkipTutorialButton (bool display)
		{
			DOPShineButton skipBtn = skipTutorialButton;
			if (display && !skipTutorialButton.AllowInput) {
				skipTutorialButton.Opacity = 0f;
				skipTutorialButton.AllowInput = true;
				skipTutorialButton.OpacityAnimation.AnimateToDurationTransitionCompletion(1f, HUDBasic.popupFadeInDuration, TransitionCurve.EaseInSine);
			}
			else if (!display) {
				if (skipTutorialButton == null) {
					return;
				}
				skipTutorialButton.Opacity = 1f;
				skipTutorialButton.OpacityAnimation.AnimateToDurationTransitionCompletion(0f, HUDBasic.popupFadeInDuration, TransitionCurve.EaseInSine, (bool completed) => {
					skipBtn.AllowInput = false;}
					 );
			}
		}

		/// <summary>
		/// After Remove the finger is null and the call returns. Showing adds the finger to the HUD
		/// near the bottom-right corner and fades it in over 2 seconds after the given delay.
		/// Hiding clears its Player and removes it after a 1-second fade, whether or not that fade
		/// completed.
		/// </summary>
		public void DisplayTheFingerPlayerDelay (bool display, Player player, float delay)
		{
			TheFinger finger = theFinger;
			if (theFinger == null) {
				return;
			}
			if (display) {
				theFinger.Opacity = 0f;
				theFinger.Gameplay = gameplay;
				theFinger.Player = player;
				Hud.AddViewForKey(theFinger, "theFinger");
				theFinger.AlignHorizontallyVertically(HorizontalAlign.Right, VerticalAlign.Bottom);
				theFinger.X -= 1f;
				theFinger.Y -= 1f;
				theFinger.OpacityAnimation.AnimateToDurationDelayTransitionCompletion(1f, 2d, delay, TransitionCurve.EaseInSine);
			}
			else {
				theFinger.Opacity = 1f;
				theFinger.Player = null;
				theFinger.OpacityAnimation.AnimateToDurationTransitionCompletion(0f, 1d, TransitionCurve.EaseInSine, delegate (bool completed) {this.Hud.RemoveView(finger);}
				);
			}
		}

		/// <summary>
		/// Converts the world point to GUI coordinates. The duration is set to 0 while positioning
		/// so X jumps there, and AnimateArrow ignores any end event raised meanwhile. The swing
		/// then runs from the point to half the arrow's width to the right, for example 10 to 13
		/// for a width of 6. On hide, the arrow is removed only if the fade-out completes.
		/// </summary>
		public void DisplayTheArrowAt (bool display, Vector3 point)
		{
			AMImage arrow = theArrow;
			if (display) {
				Vector3 p3d = gameplay.TransformWorldCoordinateToGui(point);
				theArrow.Opacity = 0f;
				theArrow.XAnimation.DefaultDuration = 0d;
				theArrow.X = p3d.X;
				theArrow.Y = p3d.Y;
				arrowXStart = p3d.X;
				arrowXEnd = p3d.X + theArrow.Width * 0.5f;
				theArrow.XAnimation.DefaultDuration = 1d;
				Hud.AddViewForKey(theArrow, "theArrow");
				AnimateArrow(null);
				theArrow.OpacityAnimation.AnimateToDurationTransitionCompletion(1f, 2d, TransitionCurve.EaseInSine);
			}
			else {
				theArrow.OpacityAnimation.AnimateToDurationTransitionCompletion(0f, 1d, TransitionCurve.EaseInSine, 
				delegate (bool completed) {if (completed) {Hud.RemoveView(arrow);}}
				);
			}
		}

		/// <summary>
		/// Stops the loop once the arrow has no parent, which happens after RemoveView, or while
		/// positioning with zero duration. Otherwise it sends X to whichever end it is not at.
		/// </summary>
		void AnimateArrow (AnimatableFloat sender)
		{
			if (theArrow.Parent == null || theArrow.XAnimation.DefaultDuration == 0d) {
				return;
			}
			if (theArrow.X == arrowXStart) {
				theArrow.X = arrowXEnd;
			}
			else {
				theArrow.X = arrowXStart;
			}
		}

		/// <summary>
		/// Buttons are matched by label text against the static names, and each tap is logged
		/// before its action runs. "Play" starts a transition to a new ClassicGameplay.
		/// </summary>
		public override DOPShineButton ButtonForNameBackgroundTexture (string name, bool background)
		{
			DOPShineButton button = base.ButtonForNameBackgroundTexture(name, background);
			TalroDor dop = talroDor;
			if (name == HUDButtonSkipDemo) {
				button.TouchReleased += delegate(object Event) {
					DOATracker.SharedTracker.TrackEvent("SkipDemoButton");
					skipDemoButtonReleased(this);
				};
			}
			else if (name == HUDButtonSkipTutorial) {
				button.TouchReleased += delegate(object Event) {
					DOATracker.SharedTracker.TrackEvent("TutorialSkipButton");
					skipTutorialButtonReleased(this);
				};
			}
			else if (name == HUDButtonPlayClassic) {
				button.TouchReleased += delegate(object Event) {
					DOATracker.SharedTracker.TrackEvent("PlayClassicButton");
					DoP.States.ClassicGameplay classic = new DoP.States.ClassicGameplay(dop);
					dop.Transition.StartTransitionToState(classic);
				};
			}
			return button;
		}

		/// <summary>
		/// Reapplies the same bottom-right offsets used in AddHUD after the screen layout changes.
		/// </summary>
		public override void LayoutViewsToScreen ()
		{
			base.LayoutViewsToScreen ();
			if (skipDemoButton != null) {
				skipDemoButton.AlignHorizontallyVertically(HorizontalAlign.Right, VerticalAlign.Bottom);
				skipDemoButton.X -= 6f;
				skipDemoButton.Y -= 3f;
			}
			if (skipTutorialButton != null) {
				skipTutorialButton.AlignHorizontallyVertically(HorizontalAlign.Right, VerticalAlign.Bottom);
				skipTutorialButton.X -= 7f;
				skipTutorialButton.Y -= 3f;
			}
		}

		/// <summary>
		/// After this, DisplayTheFingerPlayerDelay and the hide path of DisplaySkipTutorialButton
		/// return early on the null fields.
		/// </summary>
		public override void Remove ()
		{
			title = null;
			skipDemoButton = null;
			skipTutorialButton = null;
			theFinger = null;
			theArrow = null;
			base.Remove ();
		}
	}
}
