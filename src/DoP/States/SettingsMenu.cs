/*
 * Builds the settings screen: labelled sliders for effects volume, music volume and graphics
 * quality, plus reset-progress, Google settings and credits buttons. Initialize creates each view,
 * binds each control directly to its global setting, and then calls LayoutViewsToScreen to stack
 * the views down the screen's center column. Raising graphics quality above the stored benchmark
 * score asks for confirmation once per menu instance. Resetting progress is confirmed through an
 * alert before moving to a new BenchmarkMenu. TransitionOutWillComplete drops the view references,
 * and after that the layout stops early.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Artificial.Mirage;
using Artificial;
using DoP;
using DoP.Helpers;
using DoP.GUI;
using DoP.Sound;
using DoP.Analytics;
using DoP.ProgressTracking;

namespace DoP.States
{
    public class SettingsMenu : Menu
    {
        protected DOPGameState previousState;

        // views
        protected AMLabel soundLabel;
        protected AMSlider soundSlider;
        protected AMLabel musicLabel;
        protected AMSlider musicSlider;
        protected AMLabel graphicsLabel;
        protected AMSlider graphicsSlider;
        float xCenter;
        float settingsSpacing;
        float currentSettingsPos;
        protected AMLabel resetProgressLabel;
        /// <summary>
        /// Set once the graphics warning has been shown, so later quality changes in this menu
        /// instance apply without asking.
        /// </summary>
        protected bool hasAskedUserToChangePerformance;

        protected DOPShineButton removeAds;
        protected DOPShineButton resetProgress;
        protected DOPShineButton googlePlaySettings;
        protected DOPShineButton creditsButton;

        public SettingsMenu(Game theGame, DOPGameState previousState) 
			: base(theGame)
        {
            this.previousState = previousState;
            hasAskedUserToChangePerformance = false;
        }

        public override void Initialize()
        {
            DOATracker.SharedTracker.EnterState("SettingsMenu");

            LoadContentWithStarsBackground();
            AddBackButtonAndTitle("Settings");

            // LayoutViewsToScreen, called at the end of Initialize, recomputes these values with a
            // spacing of 6, so the final positions come from there.
            xCenter = talroDor.Screen.Width * 0.5f;
            settingsSpacing = 7f;
            currentSettingsPos = titlePosition * 1.7f;

            soundLabel = SettingsTitle("Sfx volume");
            AddSubviewToScreen(soundLabel);
            currentSettingsPos += settingsSpacing;
            soundSlider = Slider();
            AddSubviewToScreen(soundSlider);
            // The value is set before the handler is attached, so loading the current volume does
            // not run the handler.
            soundSlider.SliderValue = SoundEffects.Instance.GlobalVolume;
            soundSlider.SliderValueChanged += delegate(object sender, EventArgs e) {
                AMSlider slid = (AMSlider)sender;
                SoundEffects.Instance.GlobalVolume = slid.SliderValue;
            };
            ((AMView)soundSlider.Subviews [0]).TouchEnd += delegate {
                SoundEffects.PlaySoundForEventVolume(Sound.SoundEvent.Button, 1f);
            };

            musicLabel = SettingsTitle("Music volume");
            AddSubviewToScreen(musicLabel);
            currentSettingsPos += settingsSpacing;
            musicSlider = Slider();
            AddSubviewToScreen(musicSlider);
            musicSlider.SliderValue = Music.Instance.GlobalVolume; 
            musicSlider.SliderValueChanged += delegate(object sender, EventArgs e) {
                AMSlider slid = (AMSlider)sender;
                Music.Instance.GlobalVolume = slid.SliderValue;
            };

            graphicsLabel = SettingsTitle("Graphics quality");
            AddSubviewToScreen(graphicsLabel);
            currentSettingsPos += settingsSpacing;
            graphicsSlider = Slider();
            // There are two snap positions, 0 and 1, and subtracting one maps performance onto
            // them: a CurrentPerformance of 2 gives snap 1.
            graphicsSlider.SnapCount = 2;
            AddSubviewToScreen(graphicsSlider);
            graphicsSlider.SnapValue = (int)PerformanceProfile.CurrentPerformance - 1; 
            graphicsSlider.SliderValueChanged += GraphicsSliderValueChanged;

            resetProgressLabel = SettingsTitle("Game progress");
            AddSubviewToScreen(resetProgressLabel);
            currentSettingsPos += settingsSpacing;
            resetProgress = DOPShineButton.Button(talroDor, "Reset progress", Color.White, 2.5f, true);
            resetProgress.BackgroundWidth = 12f;
            resetProgress.BackgroundHeight = 3.2f;
            AddSubviewToScreen(resetProgress);
            resetProgress.TouchReleased += ResetProgressButtonPressed;

            googlePlaySettings = DOPShineButton.Button (talroDor, "Google Settings", Color.White, 2.5f, true);
			googlePlaySettings.BackgroundWidth = 12f;
			googlePlaySettings.BackgroundHeight = 3.2f;
			AddSubviewToScreen (googlePlaySettings);
			// The tap is tracked every time, but the settings screen opens only when
			// GoogleGamerServices has an instance.
			googlePlaySettings.TouchReleased += delegate {
				DOATracker.SharedTracker.TrackEvent("GooglePlaySettingsButton");
				if(LannoTo.Services.GoogleGamerServices.Instance != null)
				{
					LannoTo.Services.GoogleGamerServices.Instance.ShowSettings();
				}
			};


			creditsButton = DOPShineButton.Button (talroDor, "Credits", Color.White, 2.5f, true);
			creditsButton.BackgroundWidth = 12f;
			creditsButton.BackgroundHeight = 3.2f;
			AddSubviewToScreen (creditsButton);
			creditsButton.TouchReleased += delegate {
				DOATracker.SharedTracker.TrackEvent("CreditsButton");
				TransitionToState(DOPGameState.CreditsMenu);
			};

			LayoutViewsToScreen ();
        }

        /// <summary>
        /// Yes runs ResetProgress; No has no handler, so nothing changes.
        /// </summary>
        void ResetProgressButtonPressed(object sender)
        {
            TalroDor.ShowAlert("Are you sure that you want to reset the game, you will lose your progres and settings?", "Yes", "No", ResetProgress, null);
        }

        /// <summary>
        /// Dismisses the alert, wipes progress, switches off effects and music, then transitions to
        /// a new BenchmarkMenu given MainMenu.
        /// </summary>
        void ResetProgress(object sender, Android.Content.DialogClickEventArgs args)
        {
            var dialog = (Android.App.Dialog)sender;
            dialog.Dismiss();

            talroDor.ResetProgress();
            SoundEffects.EnableSound(false);
            Music.MusicEnabled(false);
            talroDor.Transition.StartTransitionToState(new BenchmarkMenu(talroDor, DOPGameState.MainMenu));
        }

        /// <summary>
        /// Adds one to turn the snap index back into a performance value, so snap 1 gives 2;
        /// choosing the current value does nothing.
        /// </summary>
        void GraphicsSliderValueChanged (object slider, EventArgs empty)
        {
            AMSlider slid = (AMSlider)slider;
            int realValue = slid.SnapValue + 1;
            if (realValue != (int)PerformanceProfile.CurrentPerformance) {
                int performance = DOPProgressTracker.SharedTracker.GeneralScoreForKey ("benchmarkscore");

                // Warns only the first time the choice exceeds the stored benchmark score. With
                // score 1 and snap 1 (value 2), the alert opens and the return below leaves
                // performance unchanged until the user answers Yes. After that, changes go
                // straight to SetPerformance.
                if (!hasAskedUserToChangePerformance && realValue > performance) {
                    
                    hasAskedUserToChangePerformance = true;
                    string message = "Changing the graphics quality might lead to performance issues. Are you sure that you want to change the quality?";
                    string positiveButton = "Yes";
                    string negativeButton = "No";
                    TalroDor.ShowAlert(message, positiveButton, negativeButton, delegate(object sender, Android.Content.DialogClickEventArgs args) {
                        var dialog = (Android.App.Dialog)sender;
                        dialog.Dismiss();
                        // Yes applies the realValue captured when the alert opened and reports the
                        // new profile to the tracker.
                        PerformanceProfile.SetPerformance((Performance)realValue, false);
                        DOATracker.SharedTracker.TrackEvent("GraphicsSlider", new string[]{"GraphicsProfile", PerformanceProfile.ToString()});
                    }, delegate(object sender, Android.Content.DialogClickEventArgs args) {

                        var dialog = (Android.App.Dialog)sender;
                        dialog.Dismiss();
                        // No moves the slider back to the snap index of the unchanged performance.
                        slid.SnapValue = (int)PerformanceProfile.CurrentPerformance - 1;
                    });
                    return;
                }

                PerformanceProfile.SetPerformance ((Performance)realValue, false);
            }
        }

        /// <summary>
        /// The track is tinted and set to width 20, the knob to width 2, and both keep their aspect
        /// ratio. The origin at half width and top edge lets X = xCenter center the slider.
        /// </summary>
        public AMSlider Slider() 
        {
            AMImage sliderImg = menuImages.ImageByName("menu_slider");
            sliderImg.Color = new Color(34, 117, 177);
            sliderImg.Width = 20f;
            sliderImg.SetHeightFromAspectRatio();

            AMImage dotImg = menuImages.ImageByName("menu_dot");
            dotImg.Width = 2f;
            dotImg.SetHeightFromAspectRatio();

            AMSlider slider = new AMSlider(talroDor, sliderImg, dotImg, 2.5f);
            slider.SetOriginByPercentageOfWidthHeight(0.5f, 0f);
            return slider;
        }

        public AMLabel SettingsTitle(string title)
        {
            return new AMLabel(talroDor, talroDor.SpriteBatch, DoP.Other.Fonts.Dominican(), title, Color.White, 2.5f, VerticalAlign.Middle, HorizontalAlign.Center);
        }

        public override void BackButtonPressed(object sender)
        {
            TransitionToState(DOPGameState.MainMenu);
        }

        /// <summary>
        /// Once these are cleared, LayoutViewsToScreen stops after the base layout;
        /// googlePlaySettings and creditsButton remain and are null-checked separately there.
        /// </summary>
        public override void TransitionOutWillComplete()
        {
            base.TransitionOutWillComplete();
            soundLabel = null;
            soundSlider = null;
            musicLabel = null;
            musicSlider = null;
            graphicsLabel = null;
            graphicsSlider = null;
            resetProgressLabel = null;
            resetProgress = null;
        }

        /// <summary>
        /// Left empty, so this menu does nothing when the performance profile changes and does not
        /// call the base handler.
        /// </summary>
        protected override void PerformanceProfileChanged(object sender, EventArgs args)
        {
            
        }

        /// <summary>
        /// Each row puts its label on the cursor, advances one spacing, and puts the control half a
        /// spacing above the new cursor. With spacing 6 and start S = 1.7 × titlePosition: sound
        /// label S, slider S+3, music label S+6, slider S+9, graphics label S+12, slider S+15,
        /// reset label S+18, button S+21.
        /// </summary>
        public override void LayoutViewsToScreen()
        {
            base.LayoutViewsToScreen();

            xCenter = talroDor.Screen.Width * 0.5f;
            settingsSpacing = 6f;
            currentSettingsPos = titlePosition * 1.7f;

            // Skips placement when the views have not been built or were cleared on transition
            // out.
            if(soundSlider == null || musicSlider == null || graphicsSlider == null || resetProgress == null)
            {
                return;
            }

            soundLabel.X = xCenter;
            soundLabel.Y = currentSettingsPos;
            currentSettingsPos += settingsSpacing;
            soundSlider.X = xCenter;
            soundSlider.Y = currentSettingsPos - settingsSpacing * 0.5f;

            musicLabel.X = xCenter;
            musicLabel.Y = currentSettingsPos;
            currentSettingsPos += settingsSpacing;
            musicSlider.X = xCenter;
            musicSlider.Y = currentSettingsPos - settingsSpacing * 0.5f;

            graphicsLabel.X = xCenter;
            graphicsLabel.Y = currentSettingsPos;
            currentSettingsPos += settingsSpacing;
            graphicsSlider.X = xCenter;
            graphicsSlider.Y = currentSettingsPos - settingsSpacing * 0.5f;

            resetProgressLabel.X = xCenter;
            resetProgressLabel.Y = currentSettingsPos;
            currentSettingsPos += settingsSpacing;
            resetProgress.X = xCenter;
            resetProgress.Y = currentSettingsPos - settingsSpacing * 0.5f;

            // The Google button sits on the cursor itself (S+24) and advances only half a spacing,
            // which puts credits at S+27.
            if (googlePlaySettings != null) {
				googlePlaySettings.X = xCenter;
				googlePlaySettings.Y = currentSettingsPos;
				currentSettingsPos += settingsSpacing * 0.5f;
			}

            if(creditsButton != null){
				creditsButton.X = xCenter;
				creditsButton.Y = currentSettingsPos;

			}

            if (removeAds != null) {
                removeAds.X = xCenter;
                removeAds.AlignVertically(VerticalAlign.Bottom);
                removeAds.Y -= 2f;
            }

        }
    }
}
