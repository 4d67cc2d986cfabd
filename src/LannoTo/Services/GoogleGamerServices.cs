/*
 * Adapts a GoogleServicesHelper base to the IGamerServices interface as a singleton created by
 * Initialize. Score and achievement submission go straight to the base, with achievement
 * submission returning false when nobody is signed in. The achievement and leaderboard screens
 * instead start sign-in and keep the request in onSignInAction, which OnSignInSucceeded runs once
 * and then clears. Sign-in success or failure updates isSignedIn and raises OnUserChanged, and
 * exceptions from sign-in and activity results are logged and shown as a dialog rather than
 * thrown.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Com.Lannoto.Googleservices;
using Microsoft.Xna.Framework;
using LannoTo.Services;

namespace LannoTo.Services
{
	public class GoogleGamerServices : GoogleServicesHelper, IGamerServices
	{
		protected static GoogleGamerServices instance;

		public static void Initialize (Activity theActivity)
		{
			// Instance is null until this runs; it is read right after assignment to enable debug
			// mode and place popups at the bottom of the screen.
			instance = new GoogleGamerServices (theActivity, GoogleServicesHelper.ServicesFor (false, true, false));
			Instance.SetDebug (true);
			Instance.PopupPositions = (int)Android.Views.GravityFlags.Bottom;
		}

		protected GoogleGamerServices (Activity activity, int services) : base (activity, services)
		{
		}

		public static GoogleGamerServices Instance {
			get { return instance; }
		}

		#region IGamerServices implementation

		public event EventHandler OnUserChanged {
			add { onUserChanged += value; }
			remove { onUserChanged -= value; }
		}

		public void OnActivityResult (int request, Result response, Intent data)
		{
			try {
				base.OnActivityResult (request, (int)response, data);
			} catch (Exception e) {
				Console.WriteLine ("Android GamerServices crashed in OnActivity error.:{0}", e);

				ShowMessage (exceptionMessage, "OK");

			}
		}

		public bool IsSignedIn ()
		{
			// The method and the base property share a name, so base selects the property.
			return base.IsSignedIn;
		}

		public string PlayerId ()
		{
			return base.PlayerId;
		}

		public override void SignIn ()
		{
			try {
				base.SignIn ();
			} catch (Exception e) {
				Console.WriteLine ("Android GamerServices crashed on sign in error.:{0}", e);

				ShowMessage (exceptionMessage, "OK");

			}
		}

		public bool SubmitAchievement (string achievementId, int percentage)
		{
			// Returns false without starting sign-in, unlike the screens below.
			if (!IsSignedIn ()) {
				return false;
			}
			return UnlockAchievement (achievementId, percentage);
		}

		public bool SubmitScore (string leaderboardId, int score)
		{
			return base.SubmitScore (leaderboardId, score);
		}

		/// <summary>
		/// Returns false while a connection is in progress, without starting another one; if nobody
		/// is signed in, it starts SignIn and returns false, so the caller has to wait for
		/// OnSignInSucceeded.
		/// </summary>
		protected bool IsUserSignedIn ()
		{
			if (IsConnecting) {
				return false;
			}

			if (base.IsSignedIn) {
				return true;
			}

			SignIn ();
			return false;
		}

		public override void ShowAchievements ()
		{
			if (!IsUserSignedIn ()) {
				// Only one deferred action is kept: asking for achievements and then leaderboards
				// before sign-in completes opens only the leaderboards.
				onSignInAction = () => {
					ShowAchievements ();
				};
				return;
			}

			base.ShowAchievements ();
		}

		public override void ShowLeaderboards (string leaderboard)
		{
			if (!IsUserSignedIn ()) {
				onSignInAction = () => {
					ShowLeaderboards (leaderboard);
				};
				return;
			}
			base.ShowLeaderboards (leaderboard);
		}

		protected Action onSignInAction;
		protected bool isSignedIn;

		protected event EventHandler onUserChanged;

		#region Events

		public override void OnSignInSucceeded ()
		{
			base.OnSignInSucceeded ();
			// Runs after the base handling, and the action is cleared once it has run, so a
			// deferred screen opens at most once.
			if (onSignInAction != null) {
				onSignInAction ();
				onSignInAction = null;
			}
			isSignedIn = true;

			if (onUserChanged != null) {
				onUserChanged (this, EventArgs.Empty);
			}
		}

		public override void OnSignInFailed ()
		{
			base.OnSignInFailed ();
			// A failed sign-in leaves onSignInAction in place, so the deferred screen still opens
			// after a later successful sign-in.
			isSignedIn = false;

			if (onUserChanged != null) {
				onUserChanged (this, EventArgs.Empty);
			}
		}

		#endregion


		#endregion

		protected void ShowMessage (string message, string buttonText)
		{
			Activity.RunOnUiThread (() =>
				new Android.App.AlertDialog.Builder (Activity)
					.SetMessage (message)
					.SetNeutralButton (buttonText, (sender, e) => {
					(sender as AlertDialog).Dismiss ();
				})
					.Show ());
		}

		/// <summary>
		/// Shared text for both error dialogs in this class.
		/// </summary>
		protected static string exceptionMessage = "Google Game Services require internet connection and latest version of Google Play.";
	}
}
