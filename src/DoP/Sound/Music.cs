/*
 * Plays background music through MediaPlayer as one shared instance whose static methods forward
 * to their i-suffixed counterparts. Callers only queue a song name in nextSong, and Update's
 * playMode state machine does the actual switching. Stopped starts the queued song, Playing moves
 * to FadeOut when a different song is queued, FadeOut and Pausing ramp the volume down and then
 * stop or pause, and Resuming ramps it back up. When MediaPlayer reports that it has stopped,
 * MusicStateChanged picks another song for the current mode, so play continues with no further
 * calls. The enabled flag and the volume are saved as integer settings through the shared progress
 * tracker, and the constructor must run before the other static methods.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

using DoP.Other;
using DoP.Helpers;
using Microsoft.Xna.Framework.Media;
using DoP.ProgressTracking;

namespace DoP.Sound
{
    public class Music : GameComponent
    {
        #region Properties
        // songs[0] low, songs[1] mid and songs[2] hi
        private List<string>[] songs;

        private string loading;
        private string intro;
        private string death;




        /// <summary>
        /// Volume units per second: 0.5 fades full volume to silence in 2 s, and 2.5 does it in 0.4
        /// s.
        /// </summary>
        private static float fadeOutSpeed = 0.5f;
        private static float quickFadeOutSpeed = 2.5f;

        /// <summary>
        /// Holds the loading song only while it plays; Update clears it once MediaPlayer has
        /// stopped.
        /// </summary>
        private Song loadingSong;

        /// <summary>
        /// Drives the state machine in Update, though the MusicEnabledi setter, Stopi,
        /// ResumeSongAtPositioni and the Menu branch of PlayNewSongi also set it directly.
        /// </summary>
        private PlayMode playMode;
        private string currentSong;
        private string nextSong;
        /// <summary>
        /// Returned in place of MediaPlayer.PlayPosition while the player is paused.
        /// </summary>
        private float playPositionBeforePause;
        private SongIntensity currentIntensity;
        private MusicMode currentMusicMode;

        private DoP.States.GameState currentGameState;
        private float globalVolume;
        private bool musicEnabled;

        private bool loadingHasFinished;

        /// <summary>
        /// Set by the constructor and cleared by Destroy; every static forwarder except
        /// RemoveGameState dereferences it without a check.
        /// </summary>
        protected static Music instance;

        #endregion
        #region Constructors, Destructors, (Un)initialization
        public static void MusicEnabled(bool value)
        {
            instance.MusicEnabledi = value;
        }
        public static bool IsMusicEnabled()
        {
            return instance.MusicEnabledi;
        }

        public Music(Game theGame)
            : base(theGame)
        {
            // One list per intensity, indexed by casting SongIntensity to int.
            songs = new List<string>[(int)SongIntensity.SongIntensities];

            instance = this;

            // A stored 0 means disabled and any other value enabled, and the volume is stored as a
            // percentage, so 80 becomes 0.8. Assigning through the setter runs its side effects,
            // including PlayNewSongi or MediaPlayer.Resume when it enables, and saves the value
            // back.
            MusicEnabledi = (DOPProgressTracker.SharedTracker.GeneralScoreForKey("musicenabled") == 0) ? false : true;
            globalVolume = (float)DOPProgressTracker.SharedTracker.GeneralScoreForKey("musicvolume") / 100f;

            loading = "Loading";
            intro = "Random Logic";
            death = "Vission Horror";

            loadingHasFinished = false;

            if (MusicEnabledi)
            {
                // The loading song starts straight away, outside the state machine, and Update
                // fades it out on its own while currentSong still equals loading.
                currentSong = loading;
                loadingSong = LoadSongi(loading);
                MediaPlayer.Play(loadingSong);
                MediaPlayer.Volume = globalVolume;
            }

            songs[(int)SongIntensity.Low] = new List<string>();
            songs[(int)SongIntensity.Low].Add("Driftwood");

            songs[(int)SongIntensity.Mid] = new List<string>();
            songs[(int)SongIntensity.Mid].Add("Glued On");

            songs[(int)SongIntensity.High] = new List<string>();
            songs[(int)SongIntensity.High].Add("Bounce");


            // Fires on every MediaPlayer state change, including the stop at the end of a fade or
            // a song.
            MediaPlayer.MediaStateChanged += new EventHandler<EventArgs>(MusicStateChanged);
            MediaPlayer.Volume = globalVolume;
        }

        public static Music Instance { get { return instance; } }
        public bool MusicEnabledi { 
            get { return musicEnabled; }
            set {
                // Disabling fades out quickly and then pauses rather than stops, so the position
                // is kept. Enabling from off gives a stopped player a fresh song for the current
                // mode, or resumes a paused one and lets the Resuming state ramp it back up.
                if (musicEnabled && !value)
                {
                    playMode = PlayMode.Pausing;
                }
                if (!musicEnabled)
                {
                    if (value)
                    {
                        if (MediaPlayer.State == MediaState.Stopped)
                        {
                            playMode = PlayMode.Stopped;
                            PlayNewSongi();
                        }
                        else
                        {
                            playMode = PlayMode.Resuming;
                            MediaPlayer.Resume();
                        }
                    }
                    
                }
                musicEnabled = value;

                // Saved on every assignment, including ones that leave the value unchanged.
                DOPProgressTracker.SharedTracker.SaveGeneralScoreForKey(musicEnabled ? 1 : 0, "musicenabled");
            }
        }

        public void GetDefaultVolume()
        {
            // Reloads the saved percentage (75 becomes 0.75) and applies it at once.
            globalVolume = (float)DOPProgressTracker.SharedTracker.GeneralScoreForKey("musicvolume") / 100f;
            MediaPlayer.Volume = globalVolume;
        }

        public float GlobalVolume
        {
            get { return globalVolume; }
            set
            {
                globalVolume = value;
                MediaPlayer.Volume = globalVolume;

                // Stored as a truncated percentage, so 0.555 is saved as 55.
                DOPProgressTracker.SharedTracker.SaveGeneralScoreForKey((int)(globalVolume * 100f), "musicvolume");
            }
        }

        public static void DuckTo(float volume)
        {
            instance.DuckToi(volume);
        }

        public void DuckToi(float volume)
        {
            // Ducking applies only while Playing, so it does not fight the fades that set the
            // volume; ducking to 0.6 with a global volume of 0.8 gives 0.48.
            if (playMode == PlayMode.Playing)
            {
                MediaPlayer.Volume = volume * globalVolume;
            }
        }

        public static void PlayForModeGameState(MusicMode mode, DoP.States.GameState gameState)
        {
            instance.PlayForModeGameStatei(mode, gameState);
        }

        public void PlayForModeGameStatei(MusicMode mode, DoP.States.GameState gameState)
        {
            currentGameState = gameState;

            // A new song is queued only when the mode changes, so repeated calls within one mode
            // keep the current track.
            if (mode != currentMusicMode)
            {
                currentMusicMode = mode;

                PlayNewSongi();
            }

            // Music on/off follows the sound-effects setting on every call, so SoundEffects must
            // already have been constructed.
            MusicEnabledi = SoundEffects.SoundEnabled();
        }

        public static void RemoveGameState(DoP.States.GameState gameState)
        {
            // A game closed mid-play is destroyed after its content (and so Music) was unloaded.
            if (instance != null)
                instance.RemoveGameStatei(gameState);
        }

        public void RemoveGameStatei(DoP.States.GameState gameState)
        {
            // Compared by reference, so removing an older state does not clear a newer one.
            if (currentGameState == gameState)
            {
                currentGameState = null;
            }
        }
        public static void Stop()
        {
            instance.Stopi();
        }
        public void Stopi()
        {
            if (MusicEnabledi)
            {
                playMode = PlayMode.FadeOut;
                //MediaPlayer.Stop() called when the song has played out
            }
            else
            {
                playMode = PlayMode.Stopped;
                MediaPlayer.Stop();
            }
            // With this cleared, PlayNewSongi returns without queueing in Classic, Christmas and
            // Pro modes, so in those modes playback ends after the fade instead of choosing a new
            // track.
            currentGameState = null;
        }

        public static void PlayIntro()
        {
            instance.PlayIntroi();
        }
        public static void PlayDeath()
        {
            instance.PlayDeathi();
        }
        public static void PlayNextSong(string songName)
        {
            instance.PlayNextSongi(songName);
        }
        public static float SongDuration(string name)
        {
            // Loads the song through a fresh content manager only to read its length.
            return (float)instance.LoadSongi(name).Duration.TotalSeconds;
        }

        public static float CurrentSongPosition()
        {
            return instance.CurrentSongPositioni();
        }
        public static float CurrentSongDurationTillEnd()
        {
            return instance.CurrentSongDurationTillEndi();
        }
        public static string CurrentSong()
        {
            return instance.CurrentSongi();
        }
        public string CurrentSongi()
        {
            return currentSong;
        }
        public float CurrentSongPositioni()
        {
            // While paused, the position saved at pause time is returned instead of the player's
            // position.
            if (MediaPlayer.State == MediaState.Paused)
            {
                return playPositionBeforePause;
            }
            else
            {
                return (float)MediaPlayer.PlayPosition.TotalSeconds;
            }
        }
        public float CurrentSongDurationTillEndi()
        {
            // A queued song has not started yet, so its full length is returned. Otherwise the
            // result is duration minus position, so a 180 s song at 45 s gives 135 s.
            if (nextSong != null)
            {
                return (float)LoadSongi(nextSong).Duration.TotalSeconds;
            }
            else
            {
                float currentPosition = (float)MediaPlayer.PlayPosition.TotalSeconds;
                float totalDuration = (float)MediaPlayer.Queue.ActiveSong.Duration.TotalSeconds;
                return totalDuration - currentPosition;
            }
        }
        public static void ResumeSongAtPosition(string song, float position)
        {
            instance.ResumeSongAtPositioni(song, position);
        }
        private void ResumeSongAtPositioni(string resumingSong, float position)
        {
            // This somewhat sketchy hack brought to you by the Mono for Android XNA team. Thank you!
            Song resumeSong = LoadSongi(resumingSong);
            // Playing from the position and pausing at once leaves the player paused on that song,
            // and the position is recorded for CurrentSongPositioni.
            MediaPlayer.Play(resumeSong, TimeSpan.FromSeconds(position));
            MediaPlayer.Pause();
            playPositionBeforePause = position;

            MediaPlayer.Volume = globalVolume;
            currentSong = resumingSong;
            nextSong = null;
            playMode = PlayMode.Stopped;
            // Writing the field skips the setter, so nothing is saved. Because the player is now
            // Paused, a later enable takes the Resume branch and continues from this position.
            musicEnabled = false; //set this to false, so the method will react correctly
                                  //when the user wants to disable music
        }
        #endregion
        #region Playback
        public void PlayIntroi()
        {
            // Leaves currentMusicMode unchanged.
            PlayNextSongi(intro);
        }
        public void PlayDeathi()
        {
            // PlayNewSongi has no branch for Death, so once the death song ends nothing new is
            // queued; any later PlayForModeGameState with another mode counts as a change and
            // queues a track.
            currentMusicMode = MusicMode.Death;
            PlayNextSongi(death);
        }
        public void PlayNewSongi()
        {
            // Picks by level: 1 or lower is Low, 2 to 10 is Mid, and above 10 is High. Level 7,
            // for example, picks from the Mid list, which holds only "Glued On". Nothing is queued
            // when the current state is not a Gameplay.
            if (currentMusicMode == MusicMode.Classic || currentMusicMode == MusicMode.Christmas)
            {
                DoP.States.Gameplay gameplay = currentGameState as DoP.States.Gameplay;
                if (gameplay == null) { return; }
                if (gameplay.Level <= 1)
                {
                    currentIntensity = SongIntensity.Low;
                }
                else if (gameplay.Level > 1 && gameplay.Level <= 10)
                {
                    currentIntensity = SongIntensity.Mid;
                }
                else
                {
                    currentIntensity = SongIntensity.High;
                }

                int randomIndex = Artificial.Everywhere.Random.IntLessThan(songs[(int)currentIntensity].Count);
                string choice = songs[(int)currentIntensity][randomIndex];
                // In Christmas mode a Low pick is replaced by this title, so the random draw above
                // is discarded.
                if (currentIntensity == SongIntensity.Low && currentMusicMode == MusicMode.Christmas)
                {
                    choice = "Snowflake Gift";
                }

                PlayNextSongi(choice);
            }
            else if (currentMusicMode == MusicMode.Pro)
            {
                DoP.States.Gameplay gameplay = currentGameState as DoP.States.Gameplay;
                if (gameplay == null) { return; }
                currentIntensity = SongIntensity.Mid;
                // Pro starts one step higher: level 1 or lower is Mid, and anything above is High.
                if (gameplay.Level > 1)
                {
                    currentIntensity = SongIntensity.High;
                }

                int randomIndex = Artificial.Everywhere.Random.IntLessThan(songs[(int)currentIntensity].Count);
                string choice = songs[(int)currentIntensity][randomIndex];
                PlayNextSongi(choice);
            }
            else if (currentMusicMode == MusicMode.Race)
            {
                int randomIndex = Artificial.Everywhere.Random.IntLessThan(songs[(int)SongIntensity.High].Count);
                string choice = songs[(int)SongIntensity.High][randomIndex];
                PlayNextSongi(choice);
            }
            else if (currentMusicMode == MusicMode.Menu)
            {
                // Setting Stopped skips the fade, so the next Update plays the intro at once and
                // replaces whatever MediaPlayer was playing.
                this.playMode = PlayMode.Stopped;
                this.PlayIntroi();
            }
        }

        public void MusicStateChanged(object sender, EventArgs args)
        {
            if (MediaPlayer.State == MediaState.Stopped)
            {
                playMode = PlayMode.Stopped;
                // When a song is already queued, Update's Stopped case starts it; a new track is
                // chosen only when nothing is queued, which is how one track follows another.
                if (nextSong == null)
                {
                    PlayNewSongi();
                }
            }
        }
        #endregion
        #region Managing songs
        public void PlayNextSongi(string songName)
        {
            // Only records the name. Nothing is heard until Update reaches the Stopped state, and
            // while Playing a name equal to the current song is dropped.
            nextSong = songName;
        }

        public Song LoadSongi(string songName)
        {
            // Each call creates a new ContentManager, so songs are not shared with Game.Content's
            // cache and every call loads afresh.
            return new ContentManager(Game.Services) { RootDirectory = Game.Content.RootDirectory }.Load<Song>(songName);
        }
        public void Destroy()
        {
            MediaPlayer.MediaStateChanged -= MusicStateChanged;
            MediaPlayer.Stop();
            currentSong = null;
            // With the instance cleared, RemoveGameState skips its work after destruction.
            instance = null;
        }
        #endregion
        #region Update

        public override void Update(GameTime gameTime)
        {
            Song newSong;
            float newVolume;
            float seconds;

            // Runs alongside the switch below, so the loading song fades at 0.5 per second
            // whatever playMode is, about 0.0083 per frame at 60 frames per second.
            if (currentSong == loading && MediaPlayer.State == MediaState.Playing) //Slowly diminish the loading song in the background
            {
                newVolume = Math.Max(0, MediaPlayer.Volume - fadeOutSpeed * (float)gameTime.ElapsedGameTime.TotalSeconds);
                MediaPlayer.Volume = newVolume;
                if (newVolume == 0){
                    MediaPlayer.Stop();
                    loadingSong = null;
                }
            }
            
            switch (playMode)
            {
                case PlayMode.Stopped:
                    // Requires music to be enabled; while it is off, the queued name waits until
                    // music is turned on again.
                    if (nextSong != null && musicEnabled)
                    {
                        newSong = LoadSongi(nextSong);
                        if(musicEnabled) {
                            MediaPlayer.Play(newSong);
                        }
                        MediaPlayer.Volume = globalVolume;
                        currentSong = nextSong;
                        nextSong = null;
                        playMode = PlayMode.Playing;
                    }
                    break;
                case PlayMode.Playing:
                    if (nextSong != null)
                    {
                        // Queueing the song that is already playing just clears the request
                        // instead of fading out and restarting.
                        if (nextSong == currentSong)
                        {
                            nextSong = null;
                        }
                        else
                        {
                            playMode = PlayMode.FadeOut;
                        }

                    }
                    break;
                case PlayMode.FadeOut:
                    newVolume = Math.Max(0, MediaPlayer.Volume - fadeOutSpeed * (float)gameTime.ElapsedGameTime.TotalSeconds);
                    MediaPlayer.Volume = newVolume;
                    if (MediaPlayer.Volume == 0)
                    {
                        playMode = PlayMode.Stopped;
                        // Stop raises MusicStateChanged, which either leaves the queued song for
                        // the Stopped case or picks a new one.
                        MediaPlayer.Stop();
                    }
                    break;
                case PlayMode.Pausing:
                    newVolume = Math.Max(0, MediaPlayer.Volume - quickFadeOutSpeed * (float)gameTime.ElapsedGameTime.TotalSeconds);
                    MediaPlayer.Volume = newVolume;
                    if (MediaPlayer.Volume == 0)
                    {
                        playMode = PlayMode.Stopped;
                        // The position is captured before pausing so that CurrentSongPositioni can
                        // report it while paused.
                        playPositionBeforePause = (float)MediaPlayer.PlayPosition.TotalSeconds;
                        MediaPlayer.Pause();
                    }
                    break;
                case PlayMode.Resuming:
                    // Ramps up at 2.5 per second and stops at globalVolume, so going from 0.3 to
                    // 0.8 takes 0.2 s.
                    newVolume = Math.Min(globalVolume, MediaPlayer.Volume + quickFadeOutSpeed * (float)gameTime.ElapsedGameTime.TotalSeconds);
                    MediaPlayer.Volume = newVolume;
                    if (MediaPlayer.Volume == globalVolume)
                    {
                        playMode = PlayMode.Playing;
                    }
                    break;
            }

            if (MediaPlayer.State == MediaState.Playing && !musicEnabled) //to stop the one-update wait after the user has pressed the music button
            {
                // A 0.2 s frame is counted as 0.05 s, so each update lowers the volume by at most
                // 0.025.
                seconds = Math.Min((float)gameTime.ElapsedGameTime.TotalSeconds, 0.050f); //so that the fading out doesn't hurt
                newVolume = Math.Max(0, MediaPlayer.Volume - fadeOutSpeed * seconds);
                MediaPlayer.Volume = newVolume;
                if (newVolume == 0)
                {
                    MediaPlayer.Stop();
                }
            }

            if (loadingSong != null && MediaPlayer.State == MediaState.Stopped)
            {
                loadingSong = null; //To let the game garbage collect it
            }
        }

        #endregion 
    }
}
