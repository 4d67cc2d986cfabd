/*
 * Builds and runs the game's main menu screen: a floating cube with a glowing play button, a
 * title, and buttons for settings, more games and Google Play Game Services. LoadContent creates
 * every view and wires touch handlers, then calls LayoutViewsToScreen (which sets cubeRootY)
 * before starting either IntroAnimation or DefaultAnimation, so that order must hold. The intro
 * flies the cube in with the play button parented to it, and EndIntroAnimation moves the button
 * back to the screen and hands over to DefaultAnimation. DefaultAnimation keeps the cube, glow and
 * shine looping by reassigning targets from each AnimationEnded handler. The sign-in and
 * leaderboard buttons swap places whenever the Google user changes.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Graphics;
using DoP.ProgressTracking;
using Artificial.Mirage;
using DoP.GUI;
using Artificial;
using DoP.Other;
using DoP.Sound;
using DoP.Analytics;

namespace DoP.States
{
	public class MainMenu : Menu
	{
		/// <summary>
		/// Its height is set in LayoutViewsToScreen from its width of 20 and the image aspect
		/// ratio.
		/// </summary>
		AMImage title;
		AMImage cubeGlow;
		SpriteLoader menuSprites;
		/// <summary>
		/// Parent of the cube and its glow; it wobbles and pulses as one unit, and during the intro
		/// it also holds the play button.
		/// </summary>
		AMView cubeRoot;
		AMImage playShine;
		AMImage playShineLarge;
		AMImage play;
		AMButton playButton;
		protected DOPShineButton infoButton;
		DOPShineButton moreGamesButton;
		DOPShineButton settingsButton;
		DOPShineButton googleSigninButton;
		DOPShineButton googleGamesButton;
		/// <summary>
		/// Angle in radians of the previous wobble step; each new angle is measured from it, and it
		/// is never wrapped.
		/// </summary>
		float lastWobbleAngle;
		/// <summary>
		/// Radius of the wobble offset from the cube's rest position, in screen units.
		/// </summary>
		float wobbleAmplitude;
		/// <summary>
		/// Chooses between the fly-in intro and the plain looping animation at the end of
		/// LoadContent.
		/// </summary>
		bool introAnimation;
		/// <summary>
		/// Container for the small shine, the burst shine and the play label, all centred on its
		/// origin and wrapped by playButton.
		/// </summary>
		AMView playButtonView;
		/// <summary>
		/// Vertical rest position of the cube, half the screen height, refreshed on every layout.
		/// </summary>
		float cubeRootY;
		
		/// <summary>
		/// Opens the menu without the intro animation.
		/// </summary>
		public MainMenu(Game theGame):this(theGame,false)
		{
			
		}
		
		public MainMenu(Game theGame, bool introAnimation) : base(theGame)
		{
			this.introAnimation = introAnimation;
		}
		
		protected override void LoadContent()
		{
			// A key saved before the prompt is shown makes the sign-in question appear only once,
			// even if the player answers No or closes it.
			TalroDor.ShowInterstitial("mainmenu");
			if(DOPProgressTracker.SharedTracker.GeneralScoreForKey("HASASKEDTOENABLEGAMERSERVICES") == 0){
                DOPProgressTracker.SharedTracker.SaveGeneralScoreForKey(1, "HASASKEDTOENABLEGAMERSERVICES");
				// Only the Yes choice has a handler; it starts sign-in and dismisses the dialog,
				// while No passes null.
				TalroDor.ShowAlert("Would you like to enable" + " Google Play Game Services by signing in with your Google+ account?","Yes","No", delegate(object sender, Android.Content.DialogClickEventArgs args) {
					
					LannoTo.Services.GoogleGamerServices.Instance.SignIn();
					((Android.App.AlertDialog)sender).Dismiss();
				}, null);
			}
			
			DOATracker.SharedTracker.EnterState ("MainMenu");
			menuSprites = new SpriteLoader(Game,talroDor.MenuContent, "MainMenu");
			Menu.buttonShineTime = 0.07f;
			
			// Music is started for menu mode and then switched on or off to match the
			// sound-effects setting.
			Music.PlayForModeGameState(MusicMode.Menu, null);
			Music.MusicEnabled(SoundEffects.SoundEnabled());
			
			// Assigned before base.LoadContent is invoked.
			backgroundImageName = "menu_bcg";

			base.LoadContent();
			// First-launch block: when the flag key reads 0, both volumes are stored as 100 and
			// sound and music are stored as enabled, then both players reload their default
			// volumes and are switched on.
			if (DOPProgressTracker.SharedTracker.GeneralScoreForKey("applicationhaslunchedbefore") == 0) 
			{
				DOPProgressTracker.SharedTracker.SaveGeneralScoreForKey(1, "applicationhaslunchedbefore");
				DOPProgressTracker.SharedTracker.SaveGeneralScoreForKey(100, "musicvolume");
				DOPProgressTracker.SharedTracker.SaveGeneralScoreForKey(100, "soundfxvolume");
				DOPProgressTracker.SharedTracker.SaveGeneralScoreForKey(1, "soundfxenabled");
				DOPProgressTracker.SharedTracker.SaveGeneralScoreForKey(1, "musicenabled");
				Music.Instance.GetDefaultVolume();
				SoundEffects.Instance.GetDefaultVolume();
				SoundEffects.EnableSound(true);
				Music.MusicEnabled(true);
				
			}
			
			title = menuSprites.ImageFromSprite("menu_title.png");
			AddSubviewToScreen(title);
			title.Width = 20;
			title.DrawOrder = 1;
			
			cubeRoot = new AMView(Game);
			cubeRoot.DrawOrder = 1;
			AddSubviewToScreen(cubeRoot);
			
			wobbleAmplitude = 0.2f;
			
			var cube = menuSprites.ImageFromSprite("menu_cube.png");
			cube.DrawOrder = 1;
			cubeRoot.Subviews.Add(cube);
			cube.Width = 15;
			// Height follows the image ratio for width 15, and the centred origin makes the cube
			// scale and move about its middle.
			cube.SetHeightFromAspectRatio();
			cube.SetOriginByPercentageWidthHeight(0.5f, 0.5f);
			
			cubeGlow = menuSprites.ImageFromSprite("menu_cube_t.png");
			cubeRoot.Subviews.Add(cubeGlow);
			// One unit wider than the cube, starting invisible and drawn additively so its opacity
			// pulse brightens the cube.
			cubeGlow.Width = 16;
			cubeGlow.SetHeightFromAspectRatio();
			cubeGlow.SetOriginByPercentageWidthHeight(0.5f, 0.5f);
			cubeGlow.Opacity = 0;
			cubeGlow.BlendState = BlendState.Additive;
			
			
			playButtonView = new AMView(Game);
			
			playShine = menuSprites.ImageFromSpriteWidthOriginPercentage("menu_playshine.png", 18, new Vector2(0.5f, 0.5f));
			playButtonView.Subviews.Add(playShine);
			playShine.DrawOrder = 3;
			// Draw orders 3, 4 and 5 stack the small shine, the burst shine and the label in that
			// order, the label on top.
			playShine.Scale = 0.9f;
			
			playShineLarge = menuSprites.ImageFromSpriteWidthOriginPercentage("menu_playblast.png", 32, new Vector2(0.5f, 0.5f));
			playButtonView.Subviews.Add(playShineLarge);
			playShineLarge.DrawOrder = 4;
			playShineLarge.BlendState = BlendState.Additive;
			playShineLarge.Scale = 0.5f;
			playShineLarge.Opacity = 0;
			
			play = menuSprites.ImageFromSpriteWidthOriginPercentage("menu_play.png", 8, new Vector2(0.5f, 0.5f));
			playButtonView.Subviews.Add(play);
			play.DrawOrder = 5;
			
			playButton = new AMButton(Game, playButtonView);
			playButton.DrawOrder = 2;
			AddSubviewToScreen(playButton);
			// A 12 by 12 touch area centred on the button origin, since its images are centred on
			// that origin.
			playButton.InputBounds = new Artificial.Everywhere.RectangleF(-6f, -6f, 12, 12);
			SoundEffects.EnablePlayButtonSoundFor(playButton);
			
			
			
			var shineLargeMaxScale = 1.2f;
			var shineLargeMinScale = 0.6f;
			var playShineTime = 0.1f;
			
			
			// Locals holding the shine and label views; the touch delegates below use these.
			var largePlayShine = playShineLarge;
			var smallPlayShine = playShine;
			var playLabel = play;
			
			// Press: the label shrinks to nothing while the burst shine fades in and grows to 1.2
			// over 0.1 s; once that finishes, the small shine fades out and the burst collapses to
			// zero height, then resets to scale 0.6, opacity 0 and its natural height for the next
			// press.
			playButton.TouchStart += delegate(object data, TouchLocation arg2) {
				playLabel.ScaleAnimation.AnimateToDurationTransitionCompletion(0.0f, playShineTime, TransitionCurve.EaseInOutSine);
				largePlayShine.OpacityAnimation.AnimateToDurationTransitionCompletion(1.0f, playShineTime, TransitionCurve.EaseInOutSine);
				largePlayShine.ScaleAnimation.AnimateToDurationTransitionCompletion(shineLargeMaxScale, playShineTime, TransitionCurve.EaseInOutSine, 
					delegate(bool completion) {
					if(completion)
					{
						smallPlayShine.OpacityAnimation.AnimateToDurationTransitionCompletion(0.0f, playShineTime, TransitionCurve.EaseInOutSine);
						largePlayShine.HeightAnimation.AnimateToDurationTransitionCompletion(0.0f, playShineTime, TransitionCurve.EaseInOutSine, 
							delegate(bool completed) {
							if(completed)
							{
								largePlayShine.Scale = shineLargeMinScale;
								largePlayShine.Opacity = 0;
								largePlayShine.SetHeightFromAspectRatio();
							}
						});
						
					}
				});
			};
			
			// Finger leaves the button: the small shine returns over three times the shine time
			// (0.3 s) and the label grows back to full size.
			playButton.TouchOut += delegate(object sender) {
				smallPlayShine.OpacityAnimation.AnimateToDurationTransitionCompletion(1.0f, playShineTime * 3, TransitionCurve.EaseInOutSine);
				playLabel.ScaleAnimation.AnimateToDurationTransitionCompletion(1.0f, playShineTime, TransitionCurve.EaseInOutSine);
			};
			
			
			// Release: after the analytics event, the shine and label are hidden and the menu
			// moves to mode selection.
			playButton.TouchReleased += delegate(object sender) {
				DOATracker.SharedTracker.TrackEvent("PlayButton");
				smallPlayShine.Opacity = 0;
				playLabel.Opacity = 0;
				playLabel.OpacityAnimation.AnimateToDurationTransitionCompletion(0.0f, playShineTime * 1.5f, TransitionCurve.EaseInOutSine);
				TransitionToState(DOPGameState.ModeSelection);
			};
			
			var moreGamesLabel = new AMLabel(talroDor,talroDor.SpriteBatch,Fonts.Dominican(), "More Games",Color.White,3,VerticalAlign.Middle,HorizontalAlign.Center);
			// A copy of the label drawn with a glowing font and additive blending acts as the
			// button's highlight.
			var highlight = AMLabel.LabelWithLabel(moreGamesLabel);
			highlight.Font = Fonts.DominicanWhiteGlow();
			highlight.BlendState = BlendState.Additive;
			moreGamesButton = new DOPShineButton (base.Game, moreGamesLabel, highlight, Menu.buttonShineTime);
			AddSubviewToScreen(moreGamesButton);
			moreGamesButton.TouchReleased += delegate {
				DOATracker.SharedTracker.TrackEvent("MoreGamesButton");
                talroDor.OpenUrl("http://news.zalmevel.net/more_games/?bundle_id=com.zalmevel.talrodor&platform=android");
			};
			moreGamesButton.DrawOrder = 1;
			
			var setting = menuSprites.ImageFromSpriteWidthOriginPercentage("menu_settings.png", 4.8f, new Vector2(0.5f, 0.5f));
			var highlight2 = menuSprites.ImageFromSpriteWidthOriginPercentage("menu_settings_t.png", 4.8f, new Vector2(0.5f, 0.5f));
			highlight2.BlendState = BlendState.Additive;
			settingsButton = new DOPShineButton(base.Game, setting, highlight2,Menu.buttonShineTime);
			settingsButton.TouchReleased += delegate {
				DOATracker.SharedTracker.TrackEvent("SettingsButton");
				TransitionToState(DOPGameState.SettingsMenu);
			};
			
			
			AddSubviewToScreen(settingsButton);
			
			// The Google button images come from the gameplay sprite sheet in retained content,
			// not from the menu sheet.
			var gameplaySprites = new SpriteLoader(talroDor,talroDor.RetainedContent,"GameplaySprites");
			
			var games = gameplaySprites.ImageFromSpriteWidthOriginPercentage("G+controller.png", 4.8f, new Vector2(0.5f, 0.5f));
			var highlight3 = gameplaySprites.ImageFromSpriteWidthOriginPercentage("G+controller_t.png", 4.8f, new Vector2(0.5f, 0.5f));
			highlight3.BlendState = BlendState.Additive;
			googleGamesButton = new DOPShineButton(base.Game, games, highlight3,Menu.buttonShineTime);
			googleGamesButton.TouchReleased += delegate {
				DOATracker.SharedTracker.TrackEvent("GoogleGameServicesButton");
                ((LannoTo.Services.GoogleGamerServices)LannoTo.Services.GamerServices.Instance).ShowLeaderboards(null);
			};
			
			var signin = gameplaySprites.ImageFromSpriteWidthOriginPercentage("G+_sign_in.png", 13, new Vector2(0.5f, 0.5f));
			var highlight4 = gameplaySprites.ImageFromSpriteWidthOriginPercentage("G+_sign_in_t.png", 13, new Vector2(0.5f, 0.5f));
			
			googleSigninButton = new DOPShineButton(base.Game, signin, highlight4,Menu.buttonShineTime);
			// Drawn above the other menu views and scaled while touched.
			googleSigninButton.ScaleOnTouch = true;
			googleSigninButton.DrawOrder = 10;
			googleSigninButton.TouchReleased += delegate {
				DOATracker.SharedTracker.TrackEvent("GPlusSignInButton");
                // Sign-in is requested only when a Google service instance exists; otherwise the
                // tap does nothing beyond the analytics event.
                if (LannoTo.Services.GoogleGamerServices.Instance != null)
                    LannoTo.Services.GoogleGamerServices.Instance.SignIn();
			};
			
            if (LannoTo.Services.GoogleGamerServices.Instance != null)
            {
                // Subscribed here and removed in TransitionOutWillComplete, so the service does
                // not keep calling a menu that has left.
                LannoTo.Services.GoogleGamerServices.Instance.OnUserChanged += GoogleServicesStatusChanged;
            }
			// Called once directly so the sign-in or leaderboard button matches the current state
			// before the first layout.
			GoogleServicesStatusChanged();
			
			LayoutViewsToScreen();
			
			if(introAnimation)
				IntroAnimation();
			else
				DefaultAnimation();
		}
		
		/// <summary>
		/// Fades out the title and every button, turns off input on all but the play button, and
		/// flies the cube in from above at 0.3 scale over two seconds.
		/// </summary>
		void IntroAnimation() {
			var time = 2.0f;
			googleGamesButton.Opacity = googleSigninButton.Opacity =  settingsButton.Opacity = playButton.Opacity = moreGamesButton.Opacity = title.Opacity = 0;
			googleGamesButton.AllowInput = googleSigninButton.AllowInput = settingsButton.AllowInput = moreGamesButton.AllowInput = false;
			
			RemoveSubviewFromScreen(playButton);
			// The play button is moved into cubeRoot so it travels and scales with the cube during
			// the intro.
			cubeRoot.Subviews.Add(playButton);
			
			playButton.AlignHorizontallyVertically(Artificial.HorizontalAlign.Center, Artificial.VerticalAlign.Middle);
			
			// Starting point above the screen; with DefaultDuration and DefaultTransition then
			// set, the later assignments to cubeRootY and scale 1 serve as the targets of the
			// two-second move, and the end of the Y move fires EndIntroAnimation.
			cubeRoot.Y = -6;
			cubeRoot.YAnimation.DefaultTransition = TransitionCurve.EaseOutQuad;
			cubeRoot.YAnimation.DefaultDuration = time;
			cubeRoot.YAnimation.AnimationEnded += EndIntroAnimation;
			
			cubeRoot.Scale = 0.3f;
			cubeRoot.ScaleAnimation.DefaultTransition = TransitionCurve.EaseOutQuad;
			cubeRoot.ScaleAnimation.DefaultDuration = time;
			
			cubeRoot.Y = cubeRootY;
			cubeRoot.Scale = 1;
		}
		
		
		void EndIntroAnimation(object sender) {
			// Unhooked first because DefaultAnimation keeps Y animating; otherwise each wobble's Y
			// move would end by calling this again, re-adding the button and stacking loop
			// handlers.
			cubeRoot.YAnimation.AnimationEnded -= EndIntroAnimation;
			
			AddSubviewToScreen(playButton);
			// The button goes back to screen level at the cube's current position.
			playButton.X = cubeRoot.X;
			playButton.Y = cubeRoot.Y;
			
			DefaultAnimation();
			ShowElements();
		}
		
		/// <summary>
		/// Fades in the title, then the play, settings and more-games buttons, and both Google
		/// buttons, delays rising in 0.3 s steps (0.2, 0.3, 0.6, 0.9 and 1.2 s), enabling each
		/// button's input once its fade completes.
		/// </summary>
		void ShowElements() {
			var playBtn = playButton;
			var moreGamesBtn = moreGamesButton;
			var delay = 0.3f;
			title.OpacityAnimation.AnimateToDurationDelayTransitionCompletion(1.0f, delay, delay * 2 / 3, TransitionCurve.EaseInOutSine);
			playButton.OpacityAnimation.AnimateToDurationDelayTransitionCompletion(1.0f, delay, delay, TransitionCurve.EaseInOutSine, delegate(bool completed) {
				playBtn.AllowInput = true;
			});
			settingsButton.OpacityAnimation.AnimateToDurationDelayTransitionCompletion(1.0f, delay, delay * 2, TransitionCurve.EaseInOutSine, delegate(bool completed) {
				settingsButton.AllowInput = true;
			});
			moreGamesButton.OpacityAnimation.AnimateToDurationDelayTransitionCompletion(1.0f, delay, delay * 3, TransitionCurve.EaseInOutSine, delegate(bool completed) {
				moreGamesBtn.AllowInput = true;
			});
			googleSigninButton.OpacityAnimation.AnimateToDurationDelayTransitionCompletion(1.0f, delay, delay * 4, TransitionCurve.EaseInOutSine, delegate(bool completed) {
				googleSigninButton.AllowInput = true;
			});
			googleGamesButton.OpacityAnimation.AnimateToDurationDelayTransitionCompletion(1.0f, delay, delay * 4, TransitionCurve.EaseInOutSine, delegate(bool completed) {
				googleGamesButton.AllowInput = true;
			});
		}
		
		
		/// <summary>
		/// Starts endless loops: the cube wanders every 7 s, its scale swings between 0.96 and 1
		/// every 7 s, the glow swings between 0 and 0.8 every 2 s, and the small shine swings
		/// between scale 0.7 and 1.2 every 2 s.
		/// </summary>
		void DefaultAnimation () {
			var rootCub = cubeRoot;
			var shine = playShine;
			
			cubeRoot.XAnimation.DefaultDuration = 7;
			cubeRoot.XAnimation.DefaultTransition = TransitionCurve.EaseInOutSine;
			cubeRoot.YAnimation.DefaultDuration = cubeRoot.XAnimation.DefaultDuration;
			cubeRoot.YAnimation.DefaultTransition = cubeRoot.XAnimation.DefaultTransition;
			// Each finished X move picks the next wobble target; Y shares the 7 s duration so both
			// axes arrive together.
			cubeRoot.XAnimation.AnimationEnded += AnimateCubePosition;
			AnimateCubePosition(null);
			
			cubeRoot.ScaleAnimation.DefaultDuration = 7;
			cubeRoot.ScaleAnimation.DefaultTransition = TransitionCurve.EaseInOutSine;
			// Ping-pong handler: at or below 0.97 the next target is 1, otherwise 0.96.
			cubeRoot.ScaleAnimation.AnimationEnded += delegate(AnimatableFloat sender) {
				if(rootCub.Scale <= 0.97f)
					rootCub.Scale = 1;
				else 
					rootCub.Scale = 0.96f;
			};
			cubeRoot.Scale = 0.96f;
			
			cubeGlow.OpacityAnimation.DefaultDuration = 2;
			cubeGlow.OpacityAnimation.DefaultTransition = TransitionCurve.EaseInOutSine;
			cubeGlow.OpacityAnimation.AnimationEnded += AnimateCubeGlow;
			AnimateCubeGlow(null);
			
			playShineLarge.ScaleAnimation.DefaultDuration = 0.8f;
			playShineLarge.ScaleAnimation.DefaultTransition = TransitionCurve.EaseInOutSine;
			
			// The shines' position animations share the cube's 7 s timing so their smaller offset
			// moves with the cube's wobble.
			playShine.XAnimation.DefaultDuration = cubeRoot.XAnimation.DefaultDuration;
			playShine.XAnimation.DefaultTransition = cubeRoot.XAnimation.DefaultTransition;
			playShine.YAnimation.DefaultDuration = cubeRoot.XAnimation.DefaultDuration;
			playShine.YAnimation.DefaultTransition = cubeRoot.XAnimation.DefaultTransition;
			
			playShine.ScaleAnimation.DefaultDuration = 2;
			playShine.ScaleAnimation.DefaultTransition = TransitionCurve.EaseInOutSine;
			
			var minScale = 0.7f;
			var maxScale = 1.2f;
			// Heights are captured now, so the height swing runs between the shine's current
			// height and half of it, in step with its scale swing.
			var maxHeight = playShine.Height;
			var minHeight = playShine.Height / 2;
			
			playShine.ScaleAnimation.AnimationEnded += delegate(AnimatableFloat sender) {
				if(shine.Scale <= minScale)
				{
					shine.Scale = maxScale;
					shine.HeightAnimation.AnimateToDurationTransitionCompletion(maxHeight, shine.ScaleAnimation.DefaultDuration, shine.ScaleAnimation.DefaultTransition);
				}
				else
				{
					shine.Scale = minScale;
					shine.HeightAnimation.AnimateToDurationTransitionCompletion(minHeight, shine.ScaleAnimation.DefaultDuration, shine.ScaleAnimation.DefaultTransition);
				}
					
			};
			playShine.Scale = maxScale;
			
		}
		
		/// <summary>
		/// Event form for the service's user-changed notification; it forwards to the parameterless
		/// version.
		/// </summary>
		void GoogleServicesStatusChanged(object sender, EventArgs args) {
			GoogleServicesStatusChanged();
		}
		
		/// <summary>
		/// Shows the leaderboard button when signed in and the sign-in button otherwise, re-adding
		/// the chosen one only if it has no parent, and re-runs layout; before both buttons exist
		/// it does nothing.
		/// </summary>
		void GoogleServicesStatusChanged() {
			// A missing service instance counts as signed out.
			var isSignedIn = LannoTo.Services.GoogleGamerServices.Instance != null? LannoTo.Services.GoogleGamerServices.Instance.IsSignedIn():false;
			
			if(googleGamesButton != null && googleSigninButton != null) {
				if(isSignedIn) {
					googleSigninButton.RemoveFromParent();
					if(googleGamesButton.Parent == null)
						AddSubviewToScreen(googleGamesButton);
					googleGamesButton.Opacity = 1;
				}
				else {
					googleGamesButton.RemoveFromParent();
					if(googleSigninButton.Parent == null)
						AddSubviewToScreen(googleSigninButton);
					googleSigninButton.Opacity = 1;
				}
				LayoutViewsToScreen();
			}
		}
		
		void AnimateCubeGlow(AnimatableFloat sender) {
			// Toggles the glow target between 0 and 0.8; set as an AnimationEnded handler, it
			// keeps the pulse running.
			if(cubeGlow.Opacity == 0)
				cubeGlow.Opacity = 0.8f;
			else
				cubeGlow.Opacity = 0.0f;
		}

		
		public override void TransitionOutWillComplete()
		{
			base.TransitionOutWillComplete ();
			if (LannoTo.Services.GoogleGamerServices.Instance != null)
				LannoTo.Services.GoogleGamerServices.Instance.OnUserChanged -= GoogleServicesStatusChanged;
		}	
		
		/// <summary>
		/// Picks a random point on a circle of radius wobbleAmplitude around the cube's rest spot,
		/// turned a half turn (plus up to a further half turn) from the last angle, so the cube
		/// swings roughly to the opposite side each step. With a previous angle of 0 and a random
		/// value of 0.5, the angle is π, putting the cube 0.2 left of centre at cubeRootY and the
		/// shines 0.08 left of the button centre.
		/// </summary>
		void AnimateCubePosition(AnimatableFloat sender) {
			// Stops the loop once the cube has no parent, for example after it is removed.
			if(cubeRoot == null || cubeRoot.Parent == null)
				return;
			var angle = Artificial.Everywhere.Random.Float() * (float)Math.PI + (float)Math.PI / 2 + lastWobbleAngle;
			cubeRoot.X = cubeRoot.Parent.Width * 0.5f + (float)Math.Cos(angle) * wobbleAmplitude;
			cubeRoot.Y = cubeRootY + (float)Math.Sin(angle) * wobbleAmplitude;
			lastWobbleAngle = angle;
			
			// The shines move by 0.4 of the cube's offset.
			playShine.X = playShineLarge.X = (float)Math.Cos(angle) * wobbleAmplitude * 0.4f;
			playShine.Y = playShineLarge.Y = (float)Math.Sin(angle) * wobbleAmplitude * 0.4f;
			
		}
		
		/// <summary>
		/// Places every view in screen units relative to the screen edges; each step is guarded
		/// because this runs from the base class and from the status handler, possibly before the
		/// views exist.
		/// </summary>
		public override void LayoutViewsToScreen ()
		{
			base.LayoutViewsToScreen();
			
			cubeRootY = talroDor.Screen.Height / 2;
			
			if(title != null) {
				title.SetHeightFromAspectRatio();
				title.AlignHorizontally(HorizontalAlign.Center);
				// Centres the title vertically on titlePosition.
				title.Y = titlePosition - title.Height / 2;
			}
			
			if(cubeRoot != null) {
				cubeRoot.AlignHorizontally(HorizontalAlign.Center);
				// Zero-duration animations snap the cube to its rest height and full scale.
				cubeRoot.YAnimation.AnimateToDurationDelayTransitionCompletion(cubeRootY, 0);
				cubeRoot.ScaleAnimation.AnimateToDurationTransitionCompletion(1, 0);
			}
			
			
			if(playButton != null) {
				playButton.AlignHorizontally(HorizontalAlign.Center);
				playButton.Y = cubeRootY;
			}
			
			// This field is not assigned in this class, so it is only laid out when set elsewhere.
			if(infoButton != null) {
				infoButton.AlignHorizontallyVertically(HorizontalAlign.Left, VerticalAlign.Bottom);
				infoButton.Y -= 3.6f;
				infoButton.X += 3.6f;
			}
			
			if(moreGamesButton != null) {
				moreGamesButton.AlignHorizontallyVertically(HorizontalAlign.Center, VerticalAlign.Bottom);
				moreGamesButton.Y -= 2.8f;
			}
			
			if(settingsButton != null) {
				settingsButton.AlignHorizontallyVertically(HorizontalAlign.Right, VerticalAlign.Bottom);
				settingsButton.X -= 3.6f;
				settingsButton.Y -= 3.6f;
			}
			
			// The leaderboard button sits bottom-left and the sign-in button bottom-centre, higher
			// up, above the more-games label.
			if(googleGamesButton != null) {
				googleGamesButton.AlignHorizontallyVertically(HorizontalAlign.Left, VerticalAlign.Bottom);
				googleGamesButton.X += 3.6f;
				googleGamesButton.Y -= 3.4f;
			}
			
			if (googleSigninButton != null)
			{
				googleSigninButton.AlignHorizontallyVertically(HorizontalAlign.Center, VerticalAlign.Bottom);
				googleSigninButton.Y -= 8.5f;
			}
		}
	}
}
