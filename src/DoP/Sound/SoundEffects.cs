/*
 * Plays short sound effects by event through one shared instance. Initialize loads each event's
 * variants and default volume into arrays indexed by SoundEvent, and the static play methods pick
 * a variant and scale its volume by the saved effects volume. A looping danger sound is handled
 * separately: callers set a target intensity, and Update eases its volume toward that target and
 * ducks the music to match. The enabled flag and the volume are saved through the shared progress
 * tracker under keys separate from the music settings. Initialize must run before any sound plays
 * or Update runs.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Artificial.Mirage;

using DoP.ProgressTracking;
using DoP.Other;

namespace DoP.Sound
{
    /// <summary>
    /// Per-event sound lists indexed by casting SoundEvent to int; the arrays are sized by
    /// SoundEvent.Count.
    /// </summary>
    public class SoundEffects : GameComponent
    {
        #region Properties
        private bool soundEnabled;

        private List<SoundEffect>[] soundEffects;
        /// <summary>
        /// Starts at 0 for every event, so the first play of an event with several variants never
        /// picks index 0.
        /// </summary>
        private int[] lastUsedIndex = new int[(int)SoundEvent.Count];
        private float[] soundEventVolume = new float[(int)SoundEvent.Count];

        private SoundEffectInstance deathSound;
        private float deathSoundTarget;
        /// <summary>
        /// Per second; Update applies this limit only when the volume decreases.
        /// </summary>
        private static float deathSoundSpeed = 0.2f;

        // This volume is separate from music volume, so that we can hear sounds when music is off.
        private float globalVolume;
        
        protected static SoundEffects instance;
        #endregion
        #region Constructors & Destructors
        public static bool SoundEnabled()
        {
            return instance.SoundEnabledi;
        }

        public static void EnableSound(bool value)
        {
            instance.SoundEnabledi = value;
        }

        public SoundEffects(Game theGame)
            : base(theGame)
        {
            soundEffects = new List<SoundEffect>[(int)SoundEvent.Count];
            
            instance = this;
            
            // Same stored format as the music settings: 0 is off and anything else on, and the
            // volume is a percentage.
            soundEnabled = (DOPProgressTracker.SharedTracker.GeneralScoreForKey("soundfxenabled") == 0) ? false : true;
            globalVolume = (float)DOPProgressTracker.SharedTracker.GeneralScoreForKey("soundfxvolume") / 100f;
        }



        public static SoundEffects Instance { get { return instance; } }
#endregion
#region Public API

        protected bool SoundEnabledi
        {
            get
            {
                return soundEnabled;
            }
            set
            {
                soundEnabled = value;
                // Music also reads this flag through SoundEnabled, so a change here reaches the
                // music on its next PlayForModeGameState call.
                DOPProgressTracker.SharedTracker.SaveGeneralScoreForKey(value ? 1 : 0, "soundfxenabled");
            }
        }

        public void GetDefaultVolume()
        {
            // Reloads the saved percentage, so 40 becomes 0.4.
            globalVolume = (float)DOPProgressTracker.SharedTracker.GeneralScoreForKey("soundfxvolume") / 100f;
        }

        public float GlobalVolume
        {
            get { return globalVolume; }
            set
            {
                globalVolume = value;
                // Saved truncated, so 0.999 becomes 99.
                DOPProgressTracker.SharedTracker.SaveGeneralScoreForKey((int)(globalVolume * 100f), "soundfxvolume");
            }
        }




        #endregion
#region Initialization methods

        public override void Initialize()
        {
            // An event whose list is left empty, like GoldMinoFail, is skipped silently by the
            // play method.
            soundEventVolume[(int)SoundEvent.PlayButton] = 0.15f;

            soundEffects[(int)SoundEvent.PlayButton] = new List<SoundEffect>();
            soundEffects[(int)SoundEvent.PlayButton].Add(Game.Content.Load<SoundEffect>("Button 5"));

            soundEventVolume[(int)SoundEvent.Button] = 0.8f;

            soundEffects[(int)SoundEvent.Button] = new List<SoundEffect>();
            soundEffects[(int)SoundEvent.Button].Add(Game.Content.Load<SoundEffect>("Button 2"));
#region touchEvents
            soundEventVolume[(int)SoundEvent.FailTouch] = 0.6f;

            soundEffects[(int)SoundEvent.FailTouch] = new List<SoundEffect>();
            soundEffects[(int)SoundEvent.FailTouch].Add(Game.Content.Load<SoundEffect>("Touch fail"));

            soundEventVolume[(int)SoundEvent.MinoTouch] = 0.2f;

            soundEffects[(int)SoundEvent.MinoTouch] = new List<SoundEffect>();
            for(int i=0; i<4; ++i)
            {
                // Loads the variants "Touch 1" to "Touch 4", which the play method chooses among
                // at random.
                soundEffects[(int)SoundEvent.MinoTouch].Add(Game.Content.Load<SoundEffect>(String.Format("Touch {0}", i+1)));
            }

            soundEventVolume[(int)SoundEvent.GoldMinoTouch] = 0.3f;

            soundEffects[(int)SoundEvent.GoldMinoTouch] = new List<SoundEffect>();
            soundEffects[(int)SoundEvent.GoldMinoTouch].Add(Game.Content.Load<SoundEffect>("Special"));
#endregion
#region lastcheckevents
            soundEventVolume[(int)SoundEvent.GoldMinoFail] = 1f;
            soundEffects[(int)SoundEvent.GoldMinoFail] = new List<SoundEffect>();

            soundEventVolume[(int)SoundEvent.ClearSingle] = 0.4f;

            soundEffects[(int)SoundEvent.ClearSingle] = new List<SoundEffect>();

            for (int i = 0; i < 4; ++i)
            {
                // PlayClearLineComboi indexes these four clips directly by lines cleared, so their
                // order matters.
                soundEffects[(int)SoundEvent.ClearSingle].Add(Game.Content.Load<SoundEffect>(string.Format("Line {0}", i + 1)));
            }

            soundEventVolume[(int)SoundEvent.Collision] = 0.8f;

            soundEffects[(int)SoundEvent.Collision] = new List<SoundEffect>();
            soundEffects[(int)SoundEvent.Collision].Add(Game.Content.Load<SoundEffect>("Thunder"));

            soundEventVolume[(int)SoundEvent.Contract] = 1f;

            soundEffects[(int)SoundEvent.Contract] = new List<SoundEffect>();
            soundEffects[(int)SoundEvent.Contract].Add(Game.Content.Load<SoundEffect>("Wind"));
#endregion
            // Starts silent and looped; Update begins playback when its volume first rises above
            // zero.
            deathSound = Game.Content.Load<SoundEffect>("Waterfall").CreateInstance();
            deathSound.Volume = 0;
            deathSound.IsLooped = true;
        }

        public static void EnableButtonSoundFor( AMView view )
        {
            view.TouchReleased += instance.NormalButtonSound;
        }

        public static void DisableButtonSoundFor ( AMView view )
        {
            view.TouchReleased -= instance.NormalButtonSound;
        }

        public static void EnablePlayButtonSoundFor ( AMView view )
        {
            view.TouchReleased += instance.PlayButtonSound;
        }

        /// <summary>
        /// Removing a handler that is not attached does nothing, so this also works on a view that
        /// had no button sound.
        /// </summary>
        public static void ChangeToPlayButtonSoundFor ( AMView view )
        {
            view.TouchReleased -= instance.NormalButtonSound;
            view.TouchReleased += instance.PlayButtonSound;
        }

        public void NormalButtonSound( object sender )
        {
            PlaySoundForEvent(SoundEvent.Button);
        }

        public void PlayButtonSound ( object sender )
        {
            PlaySoundForEvent(SoundEvent.PlayButton);
        }

        public static void PlaySoundForEvent(SoundEvent theEvent)
        {
            // A volume of -1 means the event's default volume is used.
            instance.PlaySoundForEventPanPitchVolume(theEvent, 0, 0, -1);
        }
        
        public static void PlaySoundForEventPan(SoundEvent theEvent, float pan)
        {
            instance.PlaySoundForEventPanPitchVolume(theEvent, pan, 0, -1);
        }

        public static void PlaySoundForEventVolume(SoundEvent theEvent, float volume)
        {
            instance.PlaySoundForEventPanPitchVolume(theEvent, 0, 0, volume);
        }
        private void PlaySoundForEventPanPitchVolume(SoundEvent theEvent, float pan, float pitch, float volume)
        {
            if (!soundEnabled) { return; }

            if (soundEffects[(int)theEvent].Count == 0)
            {
                return;
            }
            int index;
            int count = soundEffects[(int)theEvent].Count;
            // With several variants, the draw repeats until the index differs from the last one;
            // with four touch sounds and a last index of 2, the pick is 0, 1 or 3. A single
            // variant simply repeats.
            do { index = Artificial.Everywhere.Random.IntLessThan(count); }
            while (count > 1 && index == lastUsedIndex[(int)theEvent]);
            
            lastUsedIndex[(int)theEvent] = index;
            SoundEffect effect = soundEffects[(int)theEvent][index];

            if (volume < 0)
            {
                volume = soundEventVolume[(int)theEvent];
            }
            // The requested or default volume is multiplied by the global volume and clamped to
            // 0..1, so Button gives 0.8 × 0.5 = 0.4; pan is clamped to -1..1.
            effect.Play(MathHelper.Clamp(volume * globalVolume, 0, 1), pitch, MathHelper.Clamp(pan, -1.0f, 1.0f));
        }

        public static void PlayClearLineCombo(int count, int combo)
        {
            instance.PlayClearLineComboi(count, combo);
        }

        public void PlayClearLineComboi(int count, int combo)
        {
            if (!soundEnabled) { return; }
            // count selects the clip directly, so it must be 1 to 4, and no variant shuffle
            // happens here.
            SoundEffect effect = soundEffects[(int)SoundEvent.ClearSingle][count - 1];
            float baseVolume = soundEventVolume[(int)SoundEvent.ClearSingle];
            // The base rises from 0.4 by 0.2 per extra line and reaches 1.0 at four lines, while
            // the next line divides by 1, 1.5, 2 and 2.5. The two cancel, so every count from 1 to
            // 4 plays at 0.4 times the global volume.
            baseVolume += (1 - baseVolume) / 3 * (count - 1);
            float volume = 1.0f / ((count - 1) * 0.5f + 1) * baseVolume * globalVolume;
            // Pitch rises by 1/6 per combo step past the first, up to the highest pitch, 1.
            effect.Play(volume, Math.Min((combo - 1) / 6.0f, 1f), 0);
        }

        public static void PlayMinoTouchAt(float pan)
        {
            instance.PlaySoundForEventPanPitchVolume(SoundEvent.MinoTouch, pan, 0, -1);
        }

        public static void UpdateDeathSoundIntensity(float intensity)
        {
            instance.UpdateDeathSoundIntensityi(intensity);
        }

        public void UpdateDeathSoundIntensityi(float intensity)
        {
            // Intensity is capped at 1, scaled by the global volume and floored at 0, so 1.5 with
            // a volume of 0.6 gives 0.6.
            deathSoundTarget = Math.Max(0.0f, Math.Min(1.0f, intensity) * globalVolume);
        }

        public override void Update(GameTime gameTime)
        {
            // With sound off the danger loop fades out and stops, and the music comes back up.
            if (!soundEnabled) { deathSoundTarget = 0; }
            
            float volume = deathSound.Volume;
            float dif = deathSoundTarget - volume;
            float maxDif = deathSoundSpeed * (float)gameTime.ElapsedGameTime.TotalSeconds;
            // Only decreases are rate-limited: a higher target is reached in one update, while
            // falling from 0.6 to 0 at 0.2 per second takes 3 s.
            if (dif < -maxDif)
            {
                dif = -maxDif;
            }
            float newVolume = volume + dif;

            // Playback starts on the rise from zero and stops on reaching exactly zero, so the
            // loop stays stopped while the target is 0.
            if (volume == 0 && newVolume > 0)
            {
                deathSound.Play();
            }
            if (volume > 0 && newVolume == 0)
            {
                deathSound.Stop();
            }
            deathSound.Volume = newVolume;

            if (newVolume > 0)
            {
                // The music is lowered in step with the loop, so a loop volume of 0.3 ducks the
                // music to 0.7 of its global volume; ducking only takes effect while the music is
                // Playing.
                Music.DuckTo(1 - newVolume);
            }
        }
#endregion
    }
}
