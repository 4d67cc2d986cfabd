/*
 * Adapts the IGamerServices interface to Com.Lannoto.Amazon.GameCircleHelper, forwarding
 * lifecycle, leaderboard, achievement and score calls to one helper instance. Initialize must run
 * first: it builds the single instance, stores the Activity in a static field and initializes the
 * helper, and Instance stays null until then. Sign-in checks also count consecutive failures and,
 * past a threshold, show an alert dialog on that stored Activity.
 */
using System;
using Android.App;
using Artificial.Everywhere;
using Microsoft.Xna.Framework;

namespace LannoTo.Services
{
    public class AmazonGamerServices : IGamerServices
    {
        #region Fields

        protected Com.Lannoto.Amazon.GameCircleHelper helperInstance;

        /// <summary>
        /// Counts consecutive IsSignedIn calls that found no signed-in helper; a successful check
        /// resets it to 0.
        /// </summary>
        protected int signInCount = 0;

        protected static string exceptionMessage = "To use Amazon Game Circle please connect your device to internet and make sure that you have registered your Amazon device.";

        #endregion Fields

        #region Constructors

        /// <summary>
        /// The constructor is protected, so instances come only from Initialize; the static
        /// activity set here is later read by ShowMessage.
        /// </summary>
        protected AmazonGamerServices(Activity activity)
        {
            AmazonGamerServices.activity = activity;
            Com.Lannoto.Amazon.GameCircleHelper.Initialize(activity, true, true, false);
            helperInstance = Com.Lannoto.Amazon.GameCircleHelper.Instance;
            helperInstance.Debug = true;
        }

        #endregion Constructors

        #region Events

        /// <summary>
        /// Triggered when signed in account is changed.
        /// </summary>
        protected event EventHandler onUserChanged;

        #endregion Events

        #region Properties

        protected static AmazonGamerServices instance;

        public static AmazonGamerServices Instance
        {
            get { return instance; }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Each call replaces the previous instance and re-initializes the helper with the new
        /// Activity.
        /// </summary>
        public static void Initialize(Activity theActivity)
        {
            instance = new AmazonGamerServices(theActivity);
        }

        /// <see cref="LannoTo.Services.IGamerServices.OnUserChanged"/>
        public event EventHandler OnUserChanged
        {
            add { onUserChanged += value; }
            remove { onUserChanged -= value; }
        }

        protected static Activity activity;

        /// <see cref="LannoTo.Services.IGamerServices.IsSignedIn"/>
        public bool IsSignedIn()
        {
            // A null helper counts as signed out. From the third consecutive failure on (count 3,
            // 4, ...), every failed check shows the alert, so callers that poll this see the
            // dialog repeatedly.
            if (helperInstance == null || !helperInstance.IsSignedIn)
            {
                signInCount++;
                if (signInCount > 2)
                {
                    ShowMessage(exceptionMessage, "OK");
                }
                return false;
            }
            signInCount = 0;
            return true;
        }

        /// <see cref="LannoTo.Services.IGamerServices.PlayerId"/>
        public string PlayerId()
        {
            // No player identifier is provided; callers always get null.
            return null;
        }

        /// <see cref="LannoTo.Services.IGamerServices.OnResume"/>
        public void OnResume()
        {
            helperInstance.OnResume();
        }

        /// <see cref="LannoTo.Services.IGamerServices.OnPause"/>
        public void OnPause()
        {
            helperInstance.OnPause();
        }

        /// <see cref="LannoTo.Services.IGamerServices.OnDestroy"/>
        public void OnDestroy()
        {
            helperInstance.OnDestroy();
        }

        /// <see cref="LannoTo.Services.IGamerServices.ShowLeaderboards"/>
        public void ShowLeaderboards(string leaderboards)
        {
            helperInstance.ShowLeaderboards(leaderboards);
        }

        public void ShowAchievements()
        {
            helperInstance.ShowAchievements();
        }

        /// <summary>
        /// Reports true without checking the helper's outcome; SubmitAchievement does the same and
        /// passes the percentage on as a float.
        /// </summary>
        public bool SubmitScore(string leaderboardId, int score)
        {
            helperInstance.SubmitScore(leaderboardId, score);
            return true;
        }

        public bool SubmitAchievement(string achievementId, int newPercentage)
        {
            helperInstance.SubmitAchievement(achievementId, (float) newPercentage);
            return true;
        }

        /// <summary>
        /// Builds the dialog on the static activity from Initialize; the neutral button only
        /// dismisses it.
        /// </summary>
        protected void ShowMessage(string message, string buttonText)
        {
            new AlertDialog.Builder(activity)
                .SetMessage(message).SetNeutralButton(buttonText, new EventHandler<Android.Content.DialogClickEventArgs>((sender, e) =>
                {
                    ((Dialog)sender).Dismiss();

                })).Show();
        }

        #endregion Methods
    }
}
