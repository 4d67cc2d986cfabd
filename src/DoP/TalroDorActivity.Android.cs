/*
 * Hosts the game on Android. OnCreate builds a RelativeLayout holding the game's window view and
 * publishes the activity and layout through static members. It then starts crash reporting and the
 * ad, billing and game-service helpers. OnStart and OnStop open and close sessions with analytics,
 * ads and game services, and OnDestroy tears everything down and clears the statics. Unhandled
 * exceptions go to ExceptionHandler, which attaches game state to the crash report, and
 * OnActivityResult passes results to billing and game services.
 */
namespace DoP
{
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Microsoft.Xna.Framework;
using Android.Content.PM;
using Android.Runtime;
using Com.Crashlytics.Android;
using Com.LannoTo.Playhaven;
using Com.Chartboost.Sdk;

using DoP.ProgressTracking;
using LannoTo.Billing;
using DoP.Analytics;
using LannoTo.Services;

	[Activity (Label = "@string/app_name", Theme = "@style/Theme.NoTitleFullscreen", Icon="@drawable/icon",
	           ScreenOrientation=ScreenOrientation.SensorLandscape, Immersive=true, LaunchMode=LaunchMode.SingleTop, 
	           ConfigurationChanges = ConfigChanges.Orientation|ConfigChanges.ScreenSize|ConfigChanges.KeyboardHidden|ConfigChanges.Keyboard)]
	public class TalroDorActivity : AndroidGameActivity
	{
		/// <summary>
		/// Static, set in OnCreate and cleared in OnDestroy, so it is null before creation and
		/// after destruction.
		/// </summary>
		public static Activity Instance;
		public static PlayhavenHelper PlayhavenInstance;
		public static Chartboost ChartboostInstance;
		
		protected TalroDor talrodor;
		/// <summary>
		/// Shared through the static Layout property and cleared in OnDestroy.
		/// </summary>
		protected static RelativeLayout layout;
		/// <summary>
		/// Set to true by AfterGameInitializes the first time the game raises OnAfterInitialize.
		/// </summary>
		protected bool hasGameInitialized;
		
		public static RelativeLayout Layout
		{
			get { return layout;}
		}
		
		public static Activity CurrentActivity
		{
			get { return Instance;}
		}

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);
			
			// Crashlytics is started before the handler is subscribed, so the Crashlytics calls in
			// ExceptionHandler find a started client.
			Crashlytics.Start (this);
			AndroidEnvironment.UnhandledExceptionRaiser += ExceptionHandler;
			
			layout = new RelativeLayout(this);				
			layout.SetPadding(0, 0, 0, 0);
			
			// Set before the game is constructed, so CurrentActivity already returns this activity
			// while TalroDor is being built.
			Instance = this;
			
			// MonoGame's Android Game reads this static activity, so it has to be assigned before
			// new TalroDor().
			Microsoft.Xna.Framework.Game.Activity = this;
			talrodor = new TalroDor();
			layout.AddView(talrodor.Window);
			talrodor.OnAfterInitialize += AfterGameInitializes;
			talrodor.Window.Id = 19;
			SetContentView(layout);
			// The host runs the game loop after OnResume, so the ad, billing and game services
			// below are set up before the game's first frame.
		
			ChartboostInstance = Chartboost.SharedChartboost();
			
			ChartboostInstance.OnCreate(this, "YOUR_CHARTBOOST_APP_ID", "YOUR_CHARTBOOST_APP_SIGNATURE", null);
			
			
			PlayhavenHelper.Initialize("YOUR_PLAYHAVEN_TOKEN","YOUR_PLAYHAVEN_SECRET");
			PlayhavenInstance = PlayhavenHelper.Instance;
			
			PlayhavenHelper.Instance.OnApplicationOpen(this);		
			
			GoogleIAB.Initialize (this, "YOUR_GOOGLE_PLAY_LICENSE_KEY");
			GoogleIAB.Instance.OnCreate();
			
			GoogleGamerServices.Initialize(this);
			GoogleGamerServices.Instance.OnCreate();
		}
		
		protected void ExceptionHandler(object sender, RaiseThrowableEventArgs e)
		{
			// These guards keep the handler from throwing again when a crash comes before the game
			// or its active state exists; in that case only a short log line is written.
			if (talrodor != null && talrodor.Transition != null && talrodor.Transition.ActiveState != null)
			{
				Crashlytics.SetString("active_state", talrodor.Transition.ActiveState.ToString());
				string components = "";
				foreach (var item in talrodor.Components)
				{
					// Builds a list with a trailing comma, for example "A,B,".
					components += item.ToString() + ",";
				}
				Crashlytics.SetString("components:", components);
				
				DoP.States.Gameplay gameplay = DoP.States.Gameplay.CurrentGameplay();
				if (gameplay != null)
				{
					if (gameplay.Playfield != null)
					{
						gameplay.Playfield.LogToCrashlytics();
					}
				}
			}
			else
			{
				Crashlytics.Log("Game is not initialized.");
			}
												
			
			Crashlytics.Log("Game crashed");
			// Wrapped in a Java exception because Crashlytics logs Java throwables; ToString keeps
			// the managed type, message and stack trace as text.
			Crashlytics.LogException(new Java.Lang.Exception(e.Exception.ToString() ) );
			
			DOATracker.SharedTracker.TrackEvent ("ExceptionCrash", new string[]{ "Class", e.Exception.Source, "StackTrace", e.Exception.StackTrace, "Message", e.Exception.Message });
			DOATracker.SharedTracker.TrackError (e.Exception);
		}
		
		protected void AfterGameInitializes(object sender, EventArgs args)
		{
			if (!hasGameInitialized)
			{
				hasGameInitialized = true;
			}
		}
		
		protected override void OnActivityResult (int result, Result response, Intent data)
		{
			// done is true only when billing consumed the result. Game services receive the result
			// either way, and the base class sees it only when billing did not handle it.
			bool done = false;
			done = GoogleIAB.Instance.OnActivityResult(result, response, data);
			
			GoogleGamerServices.Instance.OnActivityResult(result, response, data);			
			
			if (!done)
			{
				System.Console.WriteLine("Activity Requst:{0} Response:{1} Intent{2}", result, response, data);
				base.OnActivityResult (result, response, data);
			}
		}
		
		protected override void OnStart ()
		{
			base.OnStart ();
						
			// Each session opened here is closed in OnStop, pairing them per visible period.
			DOATracker.SharedTracker.OnStart (this, "YOUR_ANALYTICS_API_KEY");
			
			ChartboostInstance.OnStart(this);
			
			ChartboostInstance.StartSession();
			
			PlayhavenInstance.RegisterSession(this);			
			
			GoogleGamerServices.Instance.OnStart();
		}
		
		protected override void OnResume ()
		{
			base.OnResume ();
		}
		
		protected override void OnPause ()
		{
			base.OnPause ();
		}
		
		protected override void OnStop ()
		{
			base.OnStop ();
			DOATracker.SharedTracker.OnStop ();
			
			ChartboostInstance.OnStop(this);
			PlayhavenInstance.UnregisterSession(this);
			
			GoogleGamerServices.Instance.OnStop();
		}
		
		protected override void OnDestroy ()
		{
			base.OnDestroy ();
			if (ChartboostInstance != null)
			{
				ChartboostInstance.OnDestroy(this);
			}
			if (PlayhavenHelper.Instance != null)
			{
				PlayhavenHelper.Instance.UnregisterSession(this);
			}
			if (GoogleIAB.Instance != null)
			{
				GoogleIAB.Instance.OnDestroy();
			}
			
			if (talrodor != null)
			{
				talrodor.Destroy();
			}
			// Clearing the game and the statics leaves no references to the destroyed activity, so
			// afterwards CurrentActivity and Layout return null.
			talrodor = null;
			
			AndroidEnvironment.UnhandledExceptionRaiser -= ExceptionHandler;
			ChartboostInstance = null;
			Instance = null;
			PlayhavenInstance = null;
			layout = null;
		}
		
		protected override void Dispose (bool disposing)
		{
			// Removing the handler a second time after OnDestroy is harmless, because removing a
			// delegate that is not subscribed does nothing.
			AndroidEnvironment.UnhandledExceptionRaiser -= ExceptionHandler;
			base.Dispose (disposing);
		}
	}
}
