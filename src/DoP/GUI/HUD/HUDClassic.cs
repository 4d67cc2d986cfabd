/*
 * Builds and drives the in-game overlay for a falling-block game: a top bar with the next piece,
 * score, line count and pause button, a pause popup, a game-over popup, and a layer of leaderboard
 * and achievement icons. The constructor subscribes to the gameplay's next-piece, score, row and
 * game-end events. LoadContent then builds the views in a fixed order, fades the bar items in one
 * after another and pushes the current values once. Each popup's VisibilityHandler fades it in or
 * out and calls its Display method with false only after a fade-out ends. LayoutViewsToScreen
 * re-applies the same offsets after size or sign-in changes, and Remove unsubscribes and clears
 * the view fields.
 */
using System;
using Artificial;
using Artificial.Everywhere;
using Artificial.Mirage;
using LannoTo.Services;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using DoP.Analytics;
using DoP.GameplayElements;
using DoP.Helpers;
using DoP.Other;
using DoP.Render;
using DoP.Sound;
using DoP.States;
using System.Collections.Generic;
using Android.Content;
using LannoTo.Social;

namespace DoP.GUI.HUD
{
	/// <summary>
	/// A class for managing the visual representation of a player's score,
	/// as well as managing and designing the popups for the pause menu and
	///	game over visual representation.
	/// <remarks>A <see cref="HUDBasic"/> is created and controlled by a <see cref="Gameplay"/>.</remarks>
	/// <para>
	/// <alert class="note">Many properties and methods that are used here are native to the MonoGame framework. For more details regarding those properties, please visit http://msdn.microsoft.com/en-us/library/Microsoft.Xna.Framework.aspx</alert>
	/// </para>
	/// </summary>
	public class HUDClassic : HUDBasic
	{
		/// <summary>
		/// Preview of the next piece; TetrominoChangedWithSenderTetromino swaps its source
		/// rectangle instead of recreating it, so the view keeps its place and draw order in the
		/// bar.
		/// </summary>
		protected AMImage nextTetromino;
		protected AMImage nextTetrominoBottom;
		/// <summary>
		/// Score and line labels in the top bar; both stay null until AddHUD runs, which is why
		/// their change handlers return early on null.
		/// </summary>
		protected AMLabel score;
		protected AMLabel lines;
		/// <summary>
		/// Pause button in the top bar; LoadContent fades it in last and Remove clears it.
		/// </summary>
		protected DOPShineButton pause;
		
		/// <summary>
		/// ScreenshotStarted fills these with whether each view had a parent at that moment, and
		/// ScreenshotEnded reads them back to show or hide each view, so a popup that was open
		/// before a capture returns after it.
		/// </summary>
		protected bool pauseHidden;
		protected bool gameOverHidden;
		protected bool hudHidden;
		protected bool gameWinHidden;

		/// <summary>
		/// Image name for the top bar, supplied by the creator and read only in AddHUD.
		/// </summary>
		protected string backgroundTextureName;
		/// <summary>
		/// Game-over labels: finalScore and finalLines start at zero opacity and are revealed by
		/// the blasts in ShowGameOver, while finalText holds the phrase from TextForScore.
		/// </summary>
		protected AMLabel finalText;
		protected AMLabel finalScore;
		protected AMLabel finalLines;
		
		/// <summary>
		/// Gameplay whose events this HUD listens to; its Score, Lines, Paused flag and Restart are
		/// used by the handlers and closures below.
		/// </summary>
		private DoP.States.Gameplay gameplay;
		/// <summary>
		/// Layer holding the leaderboard and achievement icons; created in AddGameCenterHud and
		/// unloaded in Remove.
		/// </summary>
		private AMContainer gamecenterHud;
		
		
		/// <summary>
		/// Initializes a new instance of the <see cref="DoP.GUI.HUD.HUDClassic"/> class.
		/// </summary>
		/// <param name="gp">The <see cref="Gameplay"/> whose status would be displayed on this HUD.</param>
		/// <param name="theBackgroundTextureName">The name of the parent container texture.</param>
		public HUDClassic(DoP.States.Gameplay gp, string theBackgroundTextureName) : base(gp)
		{
			pauseHidden = false;
			gameOverHidden = false;
			hudHidden = false;
			
			// The gameplay is stored before the subscriptions because every handler reads it; the
			// handlers tolerate firing before LoadContent because they return early while their
			// views are still null.
			gameplay = gp;
			
			backgroundTextureName = theBackgroundTextureName;
			
			// Register the HUD as a listener of Gameplay value changes
			gameplay.NextTetrominoChanged += TetrominoChangedWithSenderTetromino;
			gameplay.ScoreChanged 	+= ScoreChangedWithSenderScore;
			gameplay.RowsChanged 	+= LinesChangedWithSenderLines;
			gameplay.GameEnd 		+= ShowGameOver;
		}
		
		#region Properties
		/// <summary>
		/// Gets the <see cref="AMImage"/> of the Next Tetromino.<see cref="DataViewer"/>
		/// <remarks>
		/// This <see cref="AMImage"/> should be updated and changed when <see cref="Gameplay"/>
		/// gets a new <see cref="Tetromino"/>. As a general design, the <see cref="Gameplay"/>
		/// informs the HUD of the variation and it's the HUD's responsibility to consume and interpret
		/// that variation and display it accordingly.<para></para>
		/// Whenever a <see cref="AMImage"/> is to be loaded, the <see cref="SpriteLoader"/>
		/// shall be used rather than loading <see cref="Sprite"/>'s directly.</remarks>
		/// </summary>
		public AMImage NextTetromino
		{
			get { return nextTetromino; }
		}
		
		/// <summary>
		/// The setter sizes the container to the root view's current size, so the value must not be
		/// null; LayoutViewsToScreen resizes it again whenever the screen layout changes.
		/// </summary>
		public AMContainer GamecenterHud
		{
			get
			{
				return gamecenterHud;
			}
			set
			{
				gamecenterHud = value;
				gamecenterHud.Width = rootView.Width;
				gamecenterHud.Height = rootView.Height;
			}
		}
		
		/// <summary>
		/// Attaches or detaches the icon layer on the root view. Returns true only when the
		/// attachment actually changed; with no layer, or when it is already in the requested
		/// state, it returns false, so repeated calls do nothing.
		/// </summary>
		public bool DisplayGameCenterHud(bool display)
		{
			if (gamecenterHud == null)
			{
				return false;
			}
			
			if (display == false && rootView.ContainsView(gamecenterHud))
			{
				rootView.Subviews.Remove(gamecenterHud);
				return true;
			}
			
			if (display == true && !rootView.ContainsView(gamecenterHud))
			{
				rootView.Subviews.Add(gamecenterHud);
				return true;
			}
			
			return false;
		}
		#endregion
		
		#region Methods
		/// <summary>Loads all the content of a newly instantiated <see cref="HUDClassic"/>.</summary>
		protected override void LoadContent()
		{
			base.LoadContent();
			
			// Game-over and pause popups are only built here and wait for their
			// VisibilityHandlers, while the bar is attached at once through DisplayHUD(true).
			AddGameOver();
			AddHUD();
			AddPauseMenu();
			DisplayHUD(true);
			
			// The icon layer is built after the popups because AddLeaderboardsAndAchievementsTo
			// calls LayoutViewsToScreen, and that pass places Hud, PauseMenu and GameOver only if
			// they already exist.
			AddGameCenterHud();
			AddChallengeAFriend();
			
			// For the visual experience of invading the senses of the player, all
			// HUD graphics need to not appear all at once
			nextTetromino.Opacity = 0;
			
			score.Opacity = 0;
			lines.Opacity = 0;
			pause.Opacity = 0;
				
			float duration = 1;
			float delta = 0.3f;
	
			nextTetromino.OpacityAnimation.AnimateToDurationDelayTransitionCompletion(1, duration, 0.7f, TransitionCurve.EaseInOutSine, null);
			
			// currentDelta counts the stagger steps so the pause button comes last. With the score
			// label present it ends at 3, giving delays of 0.7 for the next piece, 1.0 for score,
			// 1.3 for lines and 0.7 + 3 × 0.3 = 1.6 for pause; without it, pause starts at 1.0.
			int currentDelta = 1;
			if (score != null)
			{
				score.OpacityAnimation.AnimateToDurationDelayTransitionCompletion(1, duration, 0.7f + 1 * delta, TransitionCurve.EaseInOutSine, null);
				lines.OpacityAnimation.AnimateToDurationDelayTransitionCompletion(1, duration, 0.7f + 2 * delta, TransitionCurve.EaseInOutSine, null);
				currentDelta += 2;
			}
			pause.OpacityAnimation.AnimateToDurationDelayTransitionCompletion(1, duration, 0.7f + currentDelta * delta, TransitionCurve.EaseInOutSine, null);
			
			// Calling the three change handlers once with this HUD as sender makes the bar show
			// current values at once instead of waiting for the first gameplay event.
			TetrominoChangedWithSenderTetromino(this);
			
			ScoreChangedWithSenderScore(this);
			LinesChangedWithSenderLines(this);
		}

		
		/// <summary>
		/// Subscribed to GameEnd. It plays the death music and hides the bar at once, then queues
		/// the rest through ShowNextPopupFromStackExecuteOnEmpty. That deferred step asks for a
		/// rating when more than 50 lines were cleared, shows the game-over popup, and blasts in
		/// the final labels after hiding them.
		/// </summary>
		public virtual void ShowGameOver(object sender)
		{
			// Fields are copied into locals so the deferred callback uses the values as
			// they stand when the game ends.
			Gameplay gp = gameplay;
			DeathGUI death = deathGUI;
			SpriteLoader spriteLoader = HudSprites;
			Music.PlayDeath();
			Hud.Hide();
			AMLabel fScore = finalScore;
			AMLabel fLines = finalLines;
			this.ShowNextPopupFromStackExecuteOnEmpty(()=>{
			                                          	if (gp.Lines > 50)
			                                          	{
															ShowRateGame();
			                                          	}
				GameOver.Show();
				// When the death overlay is visible, the reveal waits for its white phase and
				// closing fade to finish; otherwise it starts after 0.1 seconds.
				float delay	= death.IsVisible ? DeathGUI.deadWhiteDelayEnd + DeathGUI.deadEndFadeOutTime : 0.1f;
				
				fScore.Opacity = 0;
				fLines.Opacity = 0;
				
				DOPBlast.BlastWithSpriteLoaderOnViewDurationDelayMaxScaleXOriginYOrigin(spriteLoader, fScore, blastDuration * 0.85f, delay, 1.8f, 0.5f, 0.45f);
				// The lines blast begins 0.25 seconds after the score blast ends. With delay 0.1
				// and blastDuration d, the score runs from 0.1 to 0.1 + 0.85d and the lines start
				// at 0.35 + 0.85d; only the score uses the 1.8 maximum scale.
				DOPBlast.BlastWithSpriteLoaderOnViewDurationDelayXOriginYOrigin(spriteLoader, fLines, blastDuration * 0.85f, delay + 0.25f + blastDuration * 0.85f, 0.5f, 0.4f);
			});
		}
		
		/// <summary>Unpauses <see cref="Gameplay"/> and return to the Gameplay screen.</summary>
		public virtual void ResumeGameplay()
		{
			// Only clears the pause flag; hiding the pause menu and restoring music are left to
			// the caller, as the Resume handler does.
			gameplay.Paused = false;
		}

		private void ScreenshotStarted()
		{
			// Each flag is true when the view is attached at capture start. The bar is then shown,
			// every popup hidden and the blocker raised, so the capture holds only the game and
			// its bar.
			gameOverHidden	= GameOver.Parent		!= null;
			gameWinHidden	= GameWin.Parent		!= null;
			pauseHidden		= PauseMenu.Parent		!= null;
			hudHidden		= Hud.Parent			!= null;
			Hud.Show();
			GameOver.Hide();
			GameWin.Hide();
			PauseMenu.Hide();
			SetBlockerStatus(true);
		}

		private void ProgressCancelButtonReleased()
		{
		
		}

		private void ScreenshotProcessing()
		{
			// Progress stays visible until ScreenshotEnded hides it.
			Progress.Show();
		}

		private void ScreenshotEnded()
		{
			// Relies on ScreenshotStarted having run first; otherwise the flags still hold false
			// and every view, the bar included, ends up hidden.
			if (pauseHidden)	PauseMenu.Show();	else	PauseMenu.Hide();
			if (gameOverHidden)	GameOver.Show();	else	GameOver.Hide();
			if (gameWinHidden)	GameWin.Show();		else	GameWin.Hide();
			if (hudHidden)		Hud.Show();			else	Hud.Hide();
			Progress.Hide();
			SetBlockerStatus(false);
		}
		
		protected virtual void TetrominoChangedWithSenderTetromino(object sender)
		{
			// Returns before AddHUD has built the image, or while the gameplay has no next piece
			// yet.
			if (nextTetromino == null || gameplay.TetrominoSelection == null || gameplay.TetrominoSelection.Tetromino == null)
			{
				return;
			}
			
			Tetromino newTetromino = gameplay.TetrominoSelection.Tetromino;
			// The shape's enum value indexes TetrominoSpriteNames, so the order of that array must
			// follow the order of the shapes.
			string spriteName = HUDBasic.TetrominoSpriteNames[(int)newTetromino.Shape];
		
			Sprite sprite = GameSprites.Load(spriteName);	
			nextTetromino.SourceRectangle = sprite.SourceRectangle;
			// Height is 4% of the sprite's source height times hdFactor, so a 100-pixel sprite at
			// hdFactor 1 becomes 4 units tall. The width follows the aspect ratio, and the origin
			// sits at the left edge, half way down, so pieces of any width grow rightwards from
			// the same X.
			nextTetromino.Height = nextTetromino.SourceHeight * 0.04f * hdFactor;
			nextTetromino.SetWidthFromAspectRatio();
			nextTetromino.SetOriginByPercentageWidthHeight(0, 0.5f);
		}
		
		/// <summary>Triggered whenever <see cref="Gameplay"/> values changes called <c>score</c>.</summary>
		/// <remarks>This method gets called when the value for important <see cref="Tetromino"/> dynamic information changes.</remarks>
		/// <param name="sender"></param>
		private void ScoreChangedWithSenderScore(object sender)
		{
			if (score == null)
			{
				return;
			}
			// Jumps the label to 1.1 scale and eases it back to 1 over one second, so each score
			// change visibly pops.
			score.Text = string.Format("{0}", gameplay.Score);
			score.Scale = 1.1f;
			score.ScaleAnimation.AnimateToDurationTransitionCompletion(1, 1, TransitionCurve.EaseOutSine, null);
		}
		
		/// <summary>Triggered whenever <see cref="Gameplay"/> values changes called <c>lines</c></summary>
		/// <param name="sender"></param>
		private void LinesChangedWithSenderLines(object sender)
		{
			if (lines == null)
			{
				return;
			}
			// Same pulse as the score, but from a larger 1.3 scale.
			lines.Text = string.Format("lines {0}", gameplay.Lines);
			lines.Scale = 1.3f;
			lines.ScaleAnimation.AnimateToDurationTransitionCompletion(1, 1, TransitionCurve.EaseOutSine, null);
		}
		
		public virtual void AddPauseMenu()
		{
			// === Pause menu === 
			AMContainer pauseContainer = new AMContainer(Game);
			// Centred on the screen, scaled by pauseScale and drawn at order 1000, above the bar's
			// 10. LayoutViewsToScreen later resizes it to the root view and recomputes every
			// position below from that size.
			PauseMenu = pauseContainer;
			pauseContainer.X = talroDor.Screen.Width * 0.5f;
			pauseContainer.Y = talroDor.Screen.Height * 0.5f;
			pauseContainer.SetOriginByPercentageOfWidthHeight(0.5f, 0.5f);
			pauseContainer.Scale = pauseScale;
			pauseContainer.DrawOrder = 1000;
			pauseContainer.SetInputBoundsFromDimensions();
			
			AMImage pauseBackground = ImageLoader.ImageByName("interface_bcg_starless");
			pauseContainer.AddViewForKey(pauseBackground, "pauseBackground");
			pauseBackground.SetWidthHeightFromParent();
			pauseBackground.DrawOrder = -1;

			float defaultOpacity = 0.15f;
			float fullOpacity = 0.4f;
			AMImage starImage = ImageLoader.ImageByName("Stars");
			pauseContainer.AddViewForKey(starImage, "starsImage");
			starImage.SetHeightFromParent();
			starImage.SetWidthFromAspectRatio();
			starImage.Opacity = defaultOpacity;
			starImage.BlendState = BlendState.Additive;
			starImage.OpacityAnimation.DefaultDuration = 2.5;
			starImage.OpacityAnimation.DefaultTransition = TransitionCurve.EaseInOutSine;
			// Whenever an opacity animation ends, the handler sets the other of the two values, so
			// the stars keep alternating between 0.15 and 0.4 using the 2.5-second eased defaults.
			starImage.OpacityAnimation.AnimationEnded += (AnimatableFloat data)=>
			{
				if (starImage.Opacity == defaultOpacity)
				{
					starImage.Opacity = fullOpacity;
				}
				else
				{
					starImage.Opacity = defaultOpacity;
				}
			};
			starImage.Opacity = fullOpacity;
			
			// Offsets from the container's vertical middle, 4 units apart: title at −12, resume
			// −6, restart −2, menu +2, sound +6, share +10. The keys given to AddViewForKey are
			// looked up again in LayoutViewsToScreen, so a renamed key must change in both places.
			float verticalDelta = 4;
			
			float pauseContainerHeight = pauseContainer.Height;
			float pauseContainerWidth = pauseContainer.Width;
			float pauseContainerHalfWidth = pauseContainerWidth * 0.5f;
			float pauseContainerHalfHeight = pauseContainerHeight * 0.5f;
			
			AMLabel pauseTitle = new AMLabel(Game, talroDor.SpriteBatch, Fonts.DominicanCapsGlowBlack(), "Pause", Color.White, 4, VerticalAlign.Middle, HorizontalAlign.Center);
			pauseContainer.AddViewForKey(pauseTitle, "pauseTitle");
			pauseTitle.AlignHorizontally(HorizontalAlign.Center);
			pauseTitle.Y = pauseContainerHalfHeight - 3 * verticalDelta;
			
			float backgroundWidth = 13;
			float backgroundHeight = 3.7f;
			DOPShineButton resumeButton = ButtonForNameBackgroundTexture("Resume", true);
			resumeButton.BackgroundWidth = backgroundWidth;
			resumeButton.BackgroundHeight= backgroundHeight;
			resumeButton.X = pauseContainerHalfWidth;
			resumeButton.Y = pauseContainerHalfHeight - verticalDelta - verticalDelta/2;
			pauseContainer.AddViewForKey(resumeButton, "resumeButton");
			
			DOPShineButton restartButton = ButtonForNameBackgroundTexture("Restart", true);
			restartButton.BackgroundWidth = backgroundWidth;
			restartButton.BackgroundHeight = backgroundHeight;
			restartButton.X = pauseContainerHalfWidth;
			restartButton.Y = pauseContainerHalfHeight - verticalDelta/2;
			pauseContainer.AddViewForKey(restartButton, "restartButton");
			
			DOPShineButton menuButton = ButtonForNameBackgroundTexture("Menu", true);
			menuButton.BackgroundHeight = backgroundHeight;
			menuButton.BackgroundWidth = backgroundWidth;
			pauseContainer.AddViewForKey(menuButton, "menuButton");
			menuButton.X = pauseContainerHalfWidth;
			menuButton.Y  = pauseContainerHalfHeight + verticalDelta/2;
			
			DOPShineButton soundButton = ButtonForNameBackgroundTexture("Sound", true);
			soundButton.BackgroundWidth = backgroundWidth;
			soundButton.BackgroundHeight = backgroundHeight;
			soundButton.X = pauseContainerHalfWidth;
			soundButton.Y = pauseContainerHalfHeight + 1.5f * verticalDelta;
			pauseContainer.AddViewForKey(soundButton, "soundButton");
			
			DOPShineButton shareButton = ButtonForName("Share");
			shareButton.BackgroundWidth = backgroundWidth;
			shareButton.BackgroundHeight = backgroundHeight;
			shareButton.X = pauseContainerHalfWidth;
			shareButton.Y = pauseContainerHalfHeight + 2.5f * verticalDelta;
			pauseContainer.AddViewForKey(shareButton, "shareButton");
			
			float fadeInDuration = 0.3f;
			// On show it calls DisplayPause(true), starts from zero opacity and shows the icon
			// layer; on hide it hides that layer. The fade then waits 0.3 seconds and runs for 0.3
			// in either direction. Completion shows an interstitial and saves game data after a
			// fade-in, or calls DisplayPause(false) after a fade-out.
			pauseContainer.VisibilityHandler = (bool visibility)=>
			{
				if (visibility)
				{
					DisplayPause(true);
					pauseContainer.Opacity = 0;
					
					// Display GameCenter Hud elements behind pause menu.
					if (GamecenterHud != null)
					{
						GamecenterHud.Show();
					}
				}
				else
				{
					// Hide Game Center hud!
					if (GamecenterHud != null)
					{
						GamecenterHud.Hide();
					}
				}
				
				pauseContainer.OpacityAnimation
						.AnimateToDurationDelayTransitionCompletion(visibility ? 1 : 0, fadeInDuration, fadeInDuration, TransitionCurve.EaseInOutSine, (bool completed)=>
				{
					if (visibility == false)
					{
						DisplayPause(false);
					}
					else
					{
						TalroDor.ShowInterstitial("pause_menu");
						talroDor.SaveGameData();
					}
				});
			};
		}
		
		/// <summary>Adds the HUD <see cref="AMImage"/> and the <see cref="DOPShineButton"/> which
		/// represents and triggers pausing <see cref="Gameplay"/>.</summary>
		public virtual void AddHUD()
		{
			// Bar container at draw order 10, below the popups.
			AMContainer hud = new AMContainer(Game);
			Hud = hud;
			hud.DrawOrder = 10;
			
			// Same pattern as the popups, but without a delay: attach and fade in from zero on
			// show, and call DisplayHUD(false) only after the fade-out completes.
			hud.VisibilityHandler = (bool visibility)=>
			{
				if (visibility)
				{
					DisplayHUD(true);
					hud.Opacity = 0;
				}
				
				hud.OpacityAnimation.AnimateToDurationTransitionCompletion(visibility ? 1 : 0, popupFadeInDuration, TransitionCurve.EaseInOutSine, (bool completed)=>
				{
					if (visibility == false)
					{
						DisplayHUD(false);
					}
				});
			};
			
			AMImage topBar = ImageLoader.ImageByName(backgroundTextureName);
			hud.AddViewForKey(topBar, "bar");
			topBar.Opacity = 0.7f;
			topBar.DrawOrder = -1;
			// The bar spans 110% of the container. Its Y raises it by half its height less 0.25
			// units, so a 6-unit bar sits at Y = −2.75. Its input bounds leave out the bottom 1.5
			// units.
			topBar.SetWidthFromParent(1.1f);
			topBar.SetHeightFromAspectRatio();
			topBar.Y = -(topBar.Height / 2 -  0.25f);
			topBar.InputBounds = new RectangleF(0, 0, topBar.Width, topBar.Height - 1.5f);
			
			// Falls back to sprite index 0 when no piece is selected yet; the change handler sets
			// the real sprite later.
			int currentShapeIndex = gameplay.TetrominoSelection != null && 
				gameplay.TetrominoSelection.Tetromino != null ? (int)gameplay.TetrominoSelection.Tetromino.Shape : 0;
			string spriteName = HUDBasic.TetrominoSpriteNames[currentShapeIndex];
			
			nextTetromino = GameSprites.ImageFromSprite(spriteName);
			nextTetromino.ScaleAnimation.DefaultTransition = TransitionCurve.EaseInOutQuad;
			hud.AddViewForKey(nextTetromino, "nextTetromino");
			nextTetromino.DrawOrder = 5;

			nextTetromino.X = 0.3f;
			nextTetromino.Y = 2.3f;
			// Same sizing rule as TetrominoChangedWithSenderTetromino, so the first sprite matches
			// later ones.
			nextTetromino.Height = nextTetromino.SourceHeight * 0.04f * hdFactor;
			nextTetromino.SetWidthFromAspectRatio();
			nextTetromino.SetOriginByPercentageWidthHeight(0, 0.5f);
			
			score = new AMLabel(Game, talroDor.SpriteBatch, Fonts.Dominican(), "", Color.White, 4, VerticalAlign.Middle, HorizontalAlign.Right);
			score.DrawOrder = 5;
			hud.AddViewForKey(score, "score");
			score.X = 18f;
			score.Y = 2f;
			
			lines = new AMLabel(Game, talroDor.SpriteBatch);
			hud.AddViewForKey(lines, "lines");
			lines.X = 20f;
			lines.Y = 2.3f;
			lines.FontSize = 2f;
			lines.VerticalAlign = VerticalAlign.Middle;
			lines.Font = Fonts.DominicanWhiteCaps();
			lines.DrawOrder = 5;

			pause = ButtonForName("Pause");
			pause.DrawOrder = 5;
			hud.AddViewForKey(pause, "pause");

			// On small devices the pause button moves half a unit left.
			pause.X = GUIHelper.IsDeviceSmall ? 27.5f : 28f;
			pause.Y = 2.2f;
		}
		
		/// <summary>Adds the contents of <see cref="DOPGameOver"/>.</summary>
		public virtual void AddGameOver()
		{
			
			// Local copy captured by the visibility closure below.
			Gameplay gp = gameplay;

			AMContainer gameOverContainer = new AMContainer(Game);
			GameOver = gameOverContainer;
			gameOverContainer.SetInputBoundsFromDimensions();
			gameOverContainer.X = talroDor.Screen.Width * 0.5f;
			gameOverContainer.Y = talroDor.Screen.Height * 0.5f;
			gameOverContainer.SetOriginByPercentageOfWidthHeight(0.5f, 0.5f);
			gameOverContainer.Scale = deviceScale;
			// Offsets are taken from currentY, half the root height: background at −13, title −17,
			// score −5.5, lines −3, ranking phrase −8.5. The option buttons follow at +1.5, +4.5
			// and +7.5.
			float currentY = rootView.Height * 0.5f;
			float popupHeight = 0;
			
			// The background
			AMImage background = ImageLoader.ImageByName("menu_end_bcg");
			gameOverContainer.AddViewForKey(background, "gameOverBackground");
			background.Width = 19;
			background.SetHeightFromAspectRatio();
			background.Y = currentY - 13;
			
			background.AlignHorizontally(HorizontalAlign.Center);
			background.DrawOrder = -1;
			
			// Title
			AMLabel title = GetTitle("Dream Over");
			gameOverContainer.AddViewForKey(title, "title");
			title.AlignHorizontally(HorizontalAlign.Center);
			title.Y = currentY - 17;

			// The score
			finalScore = new AMLabel(Game, talroDor.SpriteBatch, Fonts.Dominican(), "", Color.White, 5.5f, VerticalAlign.Middle, HorizontalAlign.Center);
			gameOverContainer.AddViewForKey(finalScore, "finalScore");
			finalScore.AlignHorizontally(HorizontalAlign.Center);
			finalScore.Y = currentY - 5.5f;
			// Starts invisible so nothing shows until ShowGameOver's blast reveals it.
			finalScore.OpacityAnimation.ResetValueTo(0, null);

			// The lines
			finalLines = AMLabel.LabelWithLabel(finalScore);
			finalLines.Font = Fonts.DominicanWhiteCaps();
			gameOverContainer.AddViewForKey(finalLines, "finalLines");
			finalLines.Y = finalScore.Y + 2.5f;
			finalLines.FontSize = 2.5f;
			finalLines.OpacityAnimation.ResetValueTo(0, null);
			
			// The Ranking. 
			finalText = new AMLabel(Game, talroDor.SpriteBatch, Fonts.Dominican(), "", Color.Black, 2, VerticalAlign.Middle, HorizontalAlign.Center);
			gameOverContainer.AddViewForKey(finalText, "finalText");
			finalText.AlignHorizontally(HorizontalAlign.Center);
			finalText.Y = finalScore.Y - 3;
			
			AMLabel fScore = finalScore;
			AMLabel fLines = finalLines;
			AMLabel fText = finalText;
			// The texts are filled from the gameplay at the moment of showing, so they hold the
			// finished game's values. A best score also triggers an interstitial. The fade and the
			// deferred DisplayGameOver(false) follow the same pattern as the bar.
			gameOverContainer.VisibilityHandler = (bool visibility)=>
			{
				if (visibility)
				{
					DisplayGameOver(true);
					gameOverContainer.Opacity = 0;
					fScore.Text = string.Format("{0}", gp.Score);
					fLines.Text = string.Format("lines {0}", gp.Lines);
					fText.Text = TextForScore(gp.Score);
					if (gameplay.BestScore)
					{ 
						TalroDor.ShowInterstitial("game_new_highscore");
					}

					GamecenterHud.Show();
				}
				else
				{
					GamecenterHud.Hide();
				}
				gameOverContainer.OpacityAnimation.AnimateToDurationTransitionCompletion(visibility ? 1 : 0, popupFadeInDuration, TransitionCurve.EaseInOutSine, (bool completed)=>
				{
					if (visibility == false)
					{
						DisplayGameOver(false);
					}
				});
			};
			
			// The options.
			popupHeight = 17;
			
			float currentOptionY = finalLines.Y + 4.5f;
			float verticalDelta = 3;
			
			// Restart button
			DOPShineButton restartButton = ButtonForName("Restart");
			gameOverContainer.AddViewForKey(restartButton, "restartButton");
			restartButton.AlignHorizontallyVertically(HorizontalAlign.Center, VerticalAlign.Middle);
			restartButton.Y = currentOptionY;

			currentOptionY += verticalDelta;
			popupHeight += verticalDelta;

			// Menu Button 
			DOPShineButton menuButton = ButtonForName("Menu");
			gameOverContainer.AddViewForKey(menuButton, "menuButton");
			menuButton.AlignHorizontallyVertically(HorizontalAlign.Center, VerticalAlign.Middle);
			menuButton.Y = currentOptionY;
			
			currentOptionY += verticalDelta;
			popupHeight += verticalDelta;
			
			DOPShineButton shareButton = ButtonForName("Share");
			gameOverContainer.AddViewForKey(shareButton, "shareButton");
			shareButton.AlignHorizontallyVertically(HorizontalAlign.Center, VerticalAlign.Middle);
			shareButton.Y = currentOptionY;
	
			currentOptionY += verticalDelta;
			popupHeight += verticalDelta;

			background.Height = popupHeight + 1;		
		}
		
		/// <summary>
		/// Adds the leaderboard icon bottom-left and the achievement icon bottom-right, each with
		/// an additive highlight image. The leaderboard tap chooses the board from the state that
		/// owns this gameplay. GamerServicesStatusChanged later finds both buttons by key in
		/// GamecenterHud, so the container passed in is expected to be that layer, as in
		/// AddGameCenterHud.
		/// </summary>
		public void AddLeaderboardsAndAchievementsTo(AMContainer container)
		{
			// add shine button for achievements
			float iconWidth = 4.8f;
			float iconWidthAchievements = 3.8f;
			Vector2 origin = new Vector2(0.5f, 0.5f);
						
			// get leaderbords textures
			AMImage iconLeaderboards = HudSprites.ImageFromSpriteWidthOriginPercentage("G+leaderboards.png", iconWidth, origin);
			AMImage iconLeaderboards_t = HudSprites.ImageFromSpriteWidthOriginPercentage("G+leaderboards_t.png", iconWidth, origin);
			
			AMImage iconAchievements = HudSprites.ImageFromSpriteWidthOriginPercentage("G+achievement.png", iconWidthAchievements, origin);
			AMImage iconAchievements_t = HudSprites.ImageFromSpriteWidthOriginPercentage("G+achievement_t.png", iconWidthAchievements, origin);
			
			DOPShineButton btnLeaderboards = new DOPShineButton(Game, iconLeaderboards, iconLeaderboards_t, buttonShineTime);
			iconLeaderboards_t.BlendState = BlendState.Additive;
			container.AddViewForKey(btnLeaderboards, "leaderboardsButton");
			btnLeaderboards.AlignHorizontallyVertically(HorizontalAlign.Left, VerticalAlign.Bottom);
			btnLeaderboards.TouchReleased += delegate(object sender) 
			{
				DOPGameState currentState = talroDor.StateForGameState(gameplay);
				
				DOATracker.SharedTracker.TrackEvent("LeaderboardsButton", new string[]{"Leaderboard", currentState.ToString()});
				LannoTo.Services.GamerServices.Instance.ShowLeaderboards(TypeHelper.LeaderboardIdForGameState(currentState));				
			};
			
			DOPShineButton btnAchievements = new DOPShineButton(Game, iconAchievements, iconAchievements_t, buttonShineTime);
			iconAchievements_t.BlendState = BlendState.Additive;
			container.AddViewForKey(btnAchievements, "achivementsButton");
			btnAchievements.AlignHorizontallyVertically(HorizontalAlign.Right, VerticalAlign.Bottom);
			btnAchievements.TouchReleased += delegate(object sender) 
			{
				DOATracker.SharedTracker.TrackEvent("AchievementsButton");				
				LannoTo.Services.GamerServices.Instance.ShowAchievements();
			};
			
			LayoutViewsToScreen();
			
			// The subscription keeps icon visibility in step with sign-in changes; Remove takes it
			// away again.
			if (GoogleGamerServices.Instance != null)
			{
				GoogleGamerServices.Instance.OnUserChanged += GamerServicesStatusChanged;
			}
			
			// Runs once right away so the icons start in the right state instead of waiting for
			// the first user change.
			GamerServicesStatusChanged();

		}

		public void AddGameCenterHud()
		{
			AMContainer gcContainer = new AMContainer(Game);
			// Assigned through the property so the container takes the root view's size before
			// anything is added.
			GamecenterHud = gcContainer;
			gcContainer.DrawOrder = 1001;
			// Same show, fade and deferred-detach pattern as the other popups, using
			// DisplayGameCenterHud.
			gcContainer.VisibilityHandler = (bool visibility)=>
			{
				if (visibility)
				{
					DisplayGameCenterHud(true);
					gcContainer.Opacity = 0;
				}
				
				gcContainer.OpacityAnimation.AnimateToDurationTransitionCompletion(visibility ? 1 : 0, popupFadeInDuration, TransitionCurve.EaseInOutSine, (bool completed)=>
				{
					if (visibility == false)
					{
						DisplayGameCenterHud(false);
					}
				});
			};

			AddLeaderboardsAndAchievementsTo(gcContainer);

		}

		public override DOPShineButton ButtonForNameBackgroundTexture(string name, bool background)
		{
			// Fields are copied into locals that the touch closures capture.
			Gameplay gp = gameplay;
			Fade fad = fade;
			AMView root = rootView;
			
			// "Pause" skips the base button entirely; every other name gets the base button plus
			// the handler added below.
			if (name == "Pause")
			{
				// return from private method.
				return PauseButton();	
			}
			
			DOPShineButton resultDOPShineButton = base.ButtonForNameBackgroundTexture(name, background);
			
			if (name == "Share")
			{
				resultDOPShineButton.TouchReleased += delegate
				{
					DOATracker.SharedTracker.TrackEvent("ShareButton");
					// For performance levels lower than normal, no image should be taken.
					Android.Graphics.Bitmap screenShot = (PerformanceProfile.CurrentPerformance >= Performance.Medium) ? (Android.Graphics.Bitmap)gameplay.Screenshot()  : null;
					SocialUtils.Share(TalroDorActivity.CurrentActivity.ApplicationContext, "Dream of Pixels is beautiful! Check it out! http://studio.example/TalroDor/", screenShot);
				};
			}
			else if (name == "Resume")
			{
				// The order is hide the menu, restore music from the sound setting, then unpause.
				resultDOPShineButton.TouchReleased += delegate
				{
					DOATracker.SharedTracker.TrackEvent("ResumeButton");
					
					PauseMenu.Hide();
					DoP.Sound.Music.MusicEnabled(SoundEffects.SoundEnabled());
					ResumeGameplay();
				};
			}
			else if (name == "Restart")
			{
				resultDOPShineButton.TouchReleased += 
					(sender)=>
				{
					// All restart work runs in the fade's completion callback. GameRestarted with
					// the run's statistics is tracked only when the pause menu is attached, not
					// from game over, and play time is sent as Time × 100.
					fad.StartWithCompletion((completion)=>
					{
						DOATracker.SharedTracker.TrackEvent("RestartButton");
						
						if (root.ContainsView(PauseMenu))
						{
							DOATracker.SharedTracker.TrackEvent("GameRestarted", new string[]{"Score", 			gp.Score.ToString(),
																							  "Lines",			gp.Lines.ToString(),
								"Level", gp.Level.ToString(),
								"PlayTime",			(gp.Time * 100).ToString(),
								"TetrominosMined",	gp.TetrominosMined.ToString(),
																							  "GoldTetrominosMined", gp.Statistics.TotalGoldMined.ToString()
							});
						}
						
						// Music should perform a fade from death back to regular.
						Music.MusicEnabled(SoundEffects.SoundEnabled());
						// Unpausing comes before Restart, and the popups are then hidden and the
						// bar shown. EndWithDelay waits popupFadeInDuration so those fades finish
						// behind the fade.
						gp.Paused = false;
						
						//  Hide all popups
						gp.Restart();
						
						if (PauseMenu != null) PauseMenu.Hide();
						if (GameOver != null) GameOver.Hide();
						if (GameWin != null) GameWin.Hide();
						if (Hud != null) Hud.Show();
						
						// Wait for the popups to disappear...
						fad.EndWithDelay(popupFadeInDuration);
					});
				};
			}
			else if (name == "Sound")
			{
				// Both casts expect the base to build this button from labels; the default and
				// touched labels get the same text so the wording does not change on touch.
				AMLabel menuLabel 		= (AMLabel)resultDOPShineButton.DefaultView;
				AMLabel menuLabelShine	= (AMLabel)resultDOPShineButton.TouchOnView;
				
				string modusValue 		= SoundEffects.SoundEnabled() ? "Sound: On" : "Sound: Off";
				menuLabelShine.Text = menuLabel.Text 	= modusValue;
				
				resultDOPShineButton.TouchReleased += 
					delegate
					{
						// Flips the setting, then reads it back for the label, so the text shows
						// what SoundEffects actually reports.
						bool enable = !SoundEffects.SoundEnabled();
						SoundEffects.EnableSound(enable);
						string newModus = SoundEffects.SoundEnabled() ? "Sound: On" : "Sound: Off";
						menuLabelShine.Text = menuLabel.Text 	= newModus;
						DOATracker.SharedTracker.TrackEvent("SoundButton", new string[]{"ButtonState", enable ? "On" : "Off"});
					};
			}
			else if (name == "Menu")
			{				
				// Subscribes the object overload, which forwards to the parameterless version.
				resultDOPShineButton.TouchReleased += MenuButtonReleased ;
			}
			
			return resultDOPShineButton;
		}
		
		protected DOPShineButton PauseButton()
		{
			Gameplay gp = gameplay;
			
			AMImage pause 		= GameSprites.ImageFromSpriteWidthOriginPercentage("pause.png", 2.5f, new Vector2(0.5f, 0.5f));
			AMImage pause_t 	= GameSprites.ImageFromSpriteWidthOriginPercentage("pause_t.png", 2.5f, new Vector2(0.5f, 0.5f));
			
			DOPShineButton pauseButton = new DOPShineButton(Game, pause, pause_t, buttonShineTime);
			
			float increaseMultiplier = 1.3f;
			// Touch bounds are 1.3 times the 2.5-unit image, centred on its middle origin: 3.25
			// units wide, from −1.625 to +1.625, so the small icon is easier to hit.
			pauseButton.InputBounds = new RectangleF(	-pause.Width * 0.5f * increaseMultiplier, -pause.Height * 0.5f * increaseMultiplier,
			                                         	pause.Width * increaseMultiplier, pause.Height * increaseMultiplier);
			
			pauseButton.TouchReleased += delegate(object Event)
			{
				// On tap, the death sound is reset and music turned off before the gameplay pauses
				// and the pause menu is shown.
				DOATracker.SharedTracker.TrackEvent("PauseButton");
				
				// Music should perform a fade to death.
				SoundEffects.UpdateDeathSoundIntensity(0);
				Music.MusicEnabled(false);
				gp.Paused = true;
				DisplayPause(true);
				PauseMenu.Show();
			};
			
			return pauseButton;
		}
		
		/// <summary>
		/// Deliberately empty override; nothing is refreshed here.
		/// </summary>
		public override void UpdateLeaderboardsScores()
		{
		}
		
		/// <summary>Get a phrase based on the given points.</summary>
		public virtual string TextForScore(int points)
		{
			// A best score wins over every band. The thresholds are strict, so 1000 points gives
			// the last phrase, 1001 the one above it, and exactly 50000 falls in the band above
			// 40000.
			if (gameplay.BestScore)
			{
				return "This is your best score!";
			}
			else if (points > 1000000)
			{
				return "There's a world outside!";
			}
			else if (points > 800000)
			{
				return "Beyond EXISTENCE!";
			}
			else if (points > 600000)
			{
				return "You're in Heaven!";
			}
			else if (points > 400000)
			{
				return "Reaching the Clouds!";
			}
			else if (points > 200000)
			{
				return "Your Excellence!";
			}
			else if (points > 100000)
			{
				return "Starting a new Dream!";
			}
			else if (points > 80000)
			{
				return "Awesome Dream!";
			}
			else if (points > 60000)
			{
				return "This is radical!";
			}
			else if (points > 50000)
			{
				return "Follow your DREAMS!";
			}
			else if (points > 40000)
			{
				return "Simply Amazing!";
			}
			else if (points > 30000)
			{
				return "Incredible!";
			}
			else if (points > 20000)
			{
				return "Getting great!";
			}
			else if (points > 10000)
			{
				return "You know your Dreams!";
			}
			else if (points > 8000)
			{
				return "Wow, you're good!";
			}
			else if (points > 6000)
			{
				return "This is quite good!";
			}
			else if (points > 4000)
			{
				return "Whoa, double fine!";
			}
			else if (points > 2000)
			{
				return "You're doing fine!";
			}
			else if (points > 1000)
			{
				return "That's a nice start!";
			}
			else
			{
				return "Your journey begins!";
			}
		}
		
		/// <summary>
		/// Returns null; no players are offered for a challenge here.
		/// </summary>
		protected override List<string> PlayersToChallenge()
		{
			return null;
		}
		
		#endregion
		
		public void TransitionToMenu()
		{
			// Lets other code leave for the mode selection menu exactly as a Menu tap does.
			MenuButtonReleased();
		}
		
		/// <summary>
		/// The parameterless overload logs the MenuButton event, once a tap.
		/// </summary>
		void MenuButtonReleased(object sender)
		{
			MenuButtonReleased();
		}
		
		public virtual void MenuButtonReleased()
		{
			// Statistics are stored before anything is torn down. Play time is sent as the whole
			// part of Time × 100, so 12.345 becomes 1234. Music stops, save data is deleted and
			// the death sound reset before the transition to a new ModeSelectionMenu starts.
			gameplay.UpdateStatisticFromCurrentGameplay();
			DOATracker.SharedTracker.TrackEvent("MenuButton");
			DOATracker.SharedTracker.TrackEvent("GameExit", new string[]{"PlayTime", ((int)(gameplay.Time * 100)).ToString()});
			
			Music.Stop();
			talroDor.DeleteSaveData();
			// Should reset Death immediately.
			SoundEffects.UpdateDeathSoundIntensity(0);			
			talroDor.Transition.StartTransitionToState(new ModeSelectionMenu(Game));
		}
		
		public override void LayoutViewsToScreen()
		{
			// Base layout runs first. Each block then sizes one layer to the root view and repeats
			// the offsets its builder used, so this method may run any number of times.
			base.LayoutViewsToScreen();
			// HUD
		if (Hud != null)
		{
			Hud.Width = rootView.Width;
			Hud.Height = rootView.Height;
		}
		
		// PauseMenu
		if (PauseMenu != null)
		{
			AMContainer pauseMenu = PauseMenu;
			pauseMenu.Width = rootView.Width;
			pauseMenu.Height = rootView.Height;
			pauseMenu.X = talroDor.Screen.Width * 0.5f;
			pauseMenu.Y = talroDor.Screen.Height * 0.5f;
			pauseMenu.SetOriginByPercentageOfWidthHeight(0.5f, 0.5f);
			pauseMenu.SetInputBoundsFromDimensions();
			// The unchecked casts expect AddPauseMenu to have added "pauseBackground",
			// "starsImage" and "pauseTitle"; the buttons are null-checked and take the same
			// −6/−2/+2/+6/+10 offsets as when built.
			AMImage pauseBackground = (AMImage)pauseMenu.ViewForKey("pauseBackground");
			pauseBackground.SetWidthHeightFromParent();
			
			AMImage starImage = (AMImage)pauseMenu.ViewForKey("starsImage");
			starImage.SetHeightFromParent();
			starImage.SetWidthFromAspectRatio();
			
			
		float verticalDelta = 4;
		
		float pauseContainerHeight = pauseMenu.Height;
		float pauseContainerWidth = pauseMenu.Width; 
		float pauseContainerHalfWidth = pauseContainerWidth * 0.5f;
		float pauseContainerHalfHeight = pauseContainerHeight * 0.5f;
		
		AMLabel pauseTitle = (AMLabel)pauseMenu.ViewForKey("pauseTitle");
		pauseTitle.AlignHorizontally(HorizontalAlign.Center);
		pauseTitle.Y = pauseContainerHalfHeight - 3 *verticalDelta;
		
		DOPShineButton resumeButton = (DOPShineButton)pauseMenu.ViewForKey("resumeButton");
		if (resumeButton != null)
		{
		
			resumeButton.X = pauseContainerHalfWidth;
			resumeButton.Y  = pauseContainerHalfHeight - verticalDelta - verticalDelta/2;
		}
			
		DOPShineButton restartButton = (DOPShineButton)pauseMenu.ViewForKey("restartButton");
		if (restartButton != null)
		{
			restartButton.X = pauseContainerHalfWidth;
			restartButton.Y = pauseContainerHalfHeight - verticalDelta/2;
		}
		
		DOPShineButton menuButton = (DOPShineButton)pauseMenu.ViewForKey("menuButton");
		if (menuButton != null)
		{
			menuButton.X = pauseContainerHalfWidth;
			menuButton.Y  = pauseContainerHalfHeight + 0.5f * verticalDelta;
		}
		
		DOPShineButton soundButton = (DOPShineButton)pauseMenu.ViewForKey("soundButton");
		if (soundButton != null)
		{
			soundButton.X = pauseContainerHalfWidth;
			soundButton.Y = pauseContainerHalfHeight + 1.5f * verticalDelta;
		}
		
		DOPShineButton shareButton = (DOPShineButton)pauseMenu.ViewForKey("shareButton");
		if (shareButton != null)
		{
			shareButton.X = pauseContainerHalfWidth;
			shareButton.Y = pauseContainerHalfHeight + 2.5f * verticalDelta;
		}
		}
		
		// GameOver
		if (GameOver != null)
		{
			AMContainer gameOver = GameOver;
			gameOver.Width = rootView.Width;
			gameOver.Height = rootView.Height;
			gameOver.SetInputBoundsFromDimensions();
			gameOver.X = talroDor.Screen.Width * 0.5f;
			gameOver.Y = talroDor.Screen.Height * 0.5f;
			gameOver.SetOriginByPercentageOfWidthHeight(0.5f, 0.5f);
			
		// Repeats AddGameOver's offsets from half the root height. An option moves the next one
		// down and adds 3 to the height only when its button exists, so with all three the
		// background is again 27 units tall.
		float currentY = rootView.Height * 0.5f;
		float popupHeight = 0;
		
		
		AMImage background = (AMImage)gameOver.ViewForKey("gameOverBackground");
		background.Y = currentY - 13;
		background.AlignHorizontally(HorizontalAlign.Center);
			
		AMLabel gameOverTitle = (AMLabel)gameOver.ViewForKey("title");
		if (gameOverTitle != null)
		{
			gameOverTitle.AlignHorizontally(HorizontalAlign.Center);
			gameOverTitle.Y = currentY - 17;
		}
			
		if (finalScore != null)
		{
			finalScore.AlignHorizontally(HorizontalAlign.Center);
			finalScore.Y = currentY - 5.5f;
		}
		
		if (finalLines != null)
		{
			
			finalLines.Y = finalScore.Y + 2.5f;
		}
		
		if (finalText != null)
		{
			finalText.AlignHorizontally(HorizontalAlign.Center);
			finalText.Y = finalScore.Y - 3;
		}
		
		popupHeight = 17;
		
		float currentOptionY = finalLines.Y + 4.5f;
		float verticalDelta = 3;
		
		DOPShineButton restartButton = (DOPShineButton)gameOver.ViewForKey("restartButton");
		if (restartButton != null)
		{
			restartButton.AlignHorizontallyVertically(HorizontalAlign.Center, VerticalAlign.Middle);
			restartButton.Y = currentOptionY;
	
			currentOptionY += verticalDelta;
			popupHeight += verticalDelta;
		}
		
		DOPShineButton menuButton = (DOPShineButton)gameOver.ViewForKey("menuButton");
		if (menuButton != null)
		{
			menuButton.AlignHorizontallyVertically(HorizontalAlign.Center, VerticalAlign.Middle);
			menuButton.Y = currentOptionY;
	
			currentOptionY += verticalDelta;
			popupHeight += verticalDelta;
		}
		
		DOPShineButton shareButton = (DOPShineButton)gameOver.ViewForKey("shareButton");
		if (shareButton != null)
		{
			shareButton.AlignHorizontally(HorizontalAlign.Center);
			shareButton.Y = currentOptionY;
			
			currentOptionY += verticalDelta;
			popupHeight += verticalDelta;
		}
				
		background.Height = popupHeight + 1;
		}

		// NEXT TETROMINO;
		if (nextTetrominoBottom != null)
		{
			// The offsets are applied after aligning to the bottom-left corner, so they are
			// measured from that corner.
			nextTetrominoBottom.AlignHorizontallyVertically(HorizontalAlign.Left, VerticalAlign.Bottom);			
			nextTetrominoBottom.X += 0.4f;
			nextTetrominoBottom.Y -= 1.5f;
		}

		// GAMECENTER HUD.
		if(GamecenterHud != null)
		{
			GamecenterHud.Width = rootView.Width;
			GamecenterHud.Height = rootView.Height;
			
			DOPShineButton leaderboardsButton = (DOPShineButton)GamecenterHud.ViewForKey("leaderboardsButton");
			if (leaderboardsButton != null)
			{
				// Leaderboards sit 3 units in from the bottom-left corner, and achievements 3
				// units in and 3.7 up from the bottom-right.
				leaderboardsButton.AlignHorizontallyVertically(HorizontalAlign.Left, VerticalAlign.Bottom);			
				leaderboardsButton.X += 3;
				leaderboardsButton.Y -= 3;		
			}
			
			DOPShineButton achievementsButton = (DOPShineButton)GamecenterHud.ViewForKey("achivementsButton");
			if (achievementsButton != null)
			{
				achievementsButton.AlignHorizontallyVertically(HorizontalAlign.Right, VerticalAlign.Bottom);			
				achievementsButton.X -= 3;
				achievementsButton.Y -= 3.7f;		
			}			
		}
		
		
		}
		
		public void GamerServicesStatusChanged(object sender, EventArgs args)
		{
			// Adapter with the event signature, subscribed to OnUserChanged.
			GamerServicesStatusChanged();
		}
		
		public void GamerServicesStatusChanged()
		{
			// rearrange UI for authenticated user/unauthenticated user
			if (GamecenterHud != null)
			{
				// Treated as signed out when no service instance exists. A signed-out user gets
				// both icons at zero opacity with input off, so invisible icons cannot be tapped;
				// layout then runs again.
				bool authenticated = GoogleGamerServices.Instance != null ? GoogleGamerServices.Instance.IsSignedIn() : false;
				DOPShineButton leaderboardsButton = (DOPShineButton)GamecenterHud.ViewForKey("leaderboardsButton");
				if (leaderboardsButton != null)
				{				
					if (authenticated)
					{
						leaderboardsButton.Opacity = 1;
						leaderboardsButton.AllowInput = true;
					}
					else 
					{
						leaderboardsButton.Opacity = 0;
						leaderboardsButton.AllowInput = false;
					}
				}
				
				DOPShineButton achievementsButton = (DOPShineButton)GamecenterHud.ViewForKey("achivementsButton");
				if (achievementsButton != null)
				{	
					if (authenticated)
					{
						achievementsButton.Opacity = 1;
						achievementsButton.AllowInput = true;
					}
					else 
					{
						achievementsButton.Opacity = 0;
						achievementsButton.AllowInput = false;
					}
				}	
				
				LayoutViewsToScreen();
			}	
		}
		
		// ================================================
		/// <summary>
		///  Remove this instance.
		/// </summary>
		public override void Remove()
		{
			// Unsubscribes first so a sign-in change during teardown cannot reach views that are
			// being cleared. The icon layer is detached before it is unloaded, and base.Remove
			// runs last.
			if (GoogleGamerServices.Instance != null)
			{
				GoogleGamerServices.Instance.OnUserChanged -= GamerServicesStatusChanged;
			}
			
			DisplayGameCenterHud(false);
			
			nextTetrominoBottom 	= null;
			finalText 				= null;
			finalScore 				= null;
			finalLines 				= null;
			
			if (gamecenterHud != null)
			{
				gamecenterHud.Unload();
			}
			
			gamecenterHud		= null;
			
			nextTetromino			= null;
			score = null;
			lines = null;
			pause = null;
			
			base.Remove();
		}
	}
}
