/*
 * Persists integer scores and achievement percentages in named stores and forwards them to
 * GamerServices when that service exists. A lazily created shared instance opens a global store
 * and a registry of user IDs. It then opens per-user score and achievement stores named after the
 * current player ID, and reopens them whenever GamerServices reports a user change. Score reads
 * return 0 for missing keys, and achievement progress is recorded only when it increases.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using LannoTo.Services;
using LannoTo.Collections;

namespace DoP.ProgressTracking
{
    public sealed class DOPProgressTracker
    {
        
        /// <summary>
        /// Store names: the global file, the fallback user ID used when no player ID is available,
        /// and the registry of user IDs seen.
        /// </summary>
        private const string globalSettingsFilename = "GlobalSettings";
        private const string defaultUserFilename = "DefaultUser";
        private const string allUserFilename = "AllUsersFilename";
        
        /// <summary>
        /// userStore and achievementsStore are replaced on each user change, while generalStore and
        /// allUsers last for the tracker's lifetime.
        /// </summary>
        private PersistentDictionary<string, int> userStore;
        private PersistentDictionary<string, int> generalStore;
        private PersistentDictionary<string, int> achievementsStore;
        private PersistentDictionary<string, int> allUsers;
        
        /// <summary>
        /// Created on first access; the private constructor leaves this property as the only way to
        /// get an instance.
        /// </summary>
        public static DOPProgressTracker SharedTracker { 
            get { 
                if (progressTracker == null) {
                    progressTracker = new DOPProgressTracker();
                }
                return progressTracker; 
            } 
        }
        
        private static DOPProgressTracker progressTracker;
        

        private DOPProgressTracker()
        {
            this.generalStore = new PersistentDictionary<string, int>(globalSettingsFilename);
            this.allUsers = new PersistentDictionary<string, int>(allUserFilename);
            // Runs before subscribing, so the per-user stores exist even without GamerServices.
            this.UserChanged();
            
            if (GamerServices.Instance != null) {
                GamerServices.Instance.OnUserChanged += UserChanged;
            }
        }
        
        private void UserChanged(Object sender, EventArgs args)
        {
            this.UserChanged();
        }
        
        private void UserChanged()
        {
            // A missing service or a null player ID falls back to DefaultUser; an ID of abc opens
            // abcUserScores and abcAchievementsProgress.
            var userId = GamerServices.Instance != null && GamerServices.Instance.PlayerId() != null ? GamerServices.Instance.PlayerId() : defaultUserFilename;
            var scoresFilename = String.Format("{0}UserScores", userId);
            var achievementsFilename = String.Format("{0}AchievementsProgress", userId);
            this.userStore = new PersistentDictionary<string, int>(scoresFilename);
            this.achievementsStore = new PersistentDictionary<string, int>(achievementsFilename);
            this.achievementsStore.Async = false;
            
            // Records each user ID once, with value 1, so AllUsers can list it.
            if (!this.allUsers.ContainsKey (userId)) {
                this.allUsers.Add(userId, 1);
            }
        }
        
        //Notification Methods
        public void AllowNotifications(bool notifications)
        {
        }
        
        //Achievement Methods
        public void UpdateAchievementsFromServer()
        {
        }
        
        //User Score Methods
        public int UserScoreForKey(string key)
        {
            // Missing keys read as 0.
            if(!this.userStore.ContainsKey(key)) return 0;
            return this.userStore[key];
        }
        
        /// <summary>
        /// The score is stored locally whatever report says; it is sent to GamerServices only when
        /// report is true and the service exists.
        /// </summary>
        public void SaveUserScoreForKeyReport(int score, string key, bool report)
        {
            this.userStore.Add(key, score);
            
            if (report && GamerServices.Instance != null) {
                GamerServices.Instance.SubmitScore(key, score);
            }
        }
        
        public void RemoveUserScoreForKey(string key)
        {
            this.userStore.Remove(key);
        }
        
        //General Score Methods
        public int GeneralScoreForKey(string key)
        {
            if(!this.generalStore.ContainsKey(key)) return 0;
            return this.generalStore[key];
        }
        
        public void SaveGeneralScoreForKey(int score, string key)
        {
            this.generalStore.Add(key, score);
        }
        
        public void RemoveGeneralScoreForKey(string key)
        {
            if(this.generalStore.ContainsKey(key)) this.generalStore.Remove(key);
        }
        
        public void ReportAchievement(string achievementId, int percentComplete)
        {
            //percentComplete is clamped between 0 and 100
            percentComplete = MathHelper.Clamp(percentComplete, 0, 100);
            // Unrecorded achievements count as 0. Stored 40 with a report of 150 clamps to 100,
            // which is submitted and stored; a report of 30 is ignored. Without GamerServices
            // nothing is stored either.
            int currentPercent = this.achievementsStore.ContainsKey(achievementId) ? this.achievementsStore[achievementId] : 0;
            if (currentPercent < percentComplete && GamerServices.Instance != null)
                        {
                GamerServices.Instance.SubmitAchievement(achievementId, percentComplete);
                this.achievementsStore.Add(achievementId, percentComplete);
            }
        }
        
        //Clear Methods
        public void ResetAllAchievements()
        {
            // Affects only the store opened for the current user.
            this.achievementsStore.Clear();
        }
        
        public void ResetGeneralScores()
        {
            this.generalStore.Clear();
        }
        
        public void ResetCurrentUserScores()
        {
            this.userStore.Clear();
        }
        
        //Access Methods
        public List<string> AllUsers()
        {
            // Lists every user ID registered in the allUsers store.
            return this.allUsers.Keys();
        }
        
        public Dictionary<string, int> GeneralScores()
        {
            return this.generalStore.AsDictionary();
        }
        
        public Dictionary<string, int> UserScoresForCurrentUser()
        {
            return this.userStore.AsDictionary();
        }
        
        public Dictionary<string, Dictionary<string, int>> UserScoresForAllUsers (){
            return null;
        }

    }
}
