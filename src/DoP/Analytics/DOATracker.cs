namespace DoP.Analytics
{
	using System;
	using System.Collections.Generic;

	using Android.App;
	using Flurry;

	/// <summary>
	/// The game's analytics front. Events go to the Flurry client (the SDK's FlurryClient unless
	/// another is set through Client); with no client they are only written to the console.
	/// </summary>
	public class DOATracker
	{
		private static DOATracker sharedTracker;

		public static DOATracker SharedTracker
		{
			get
			{
				if (sharedTracker == null)
				{
					sharedTracker = new DOATracker();
					sharedTracker.Client = new FlurryClient();
				}
				return sharedTracker;
			}
		}

		public IFlurryClient Client { get; set; }

		private Activity activity;
		private string currentState;

		public void OnStart(Activity theActivity, string apiKey)
		{
			activity = theActivity;
			if (Client != null)
			{
				Client.OnStartActivity(activity, apiKey);
			}
		}

		public void OnStop()
		{
			if (Client != null)
			{
				Client.OnStopActivity(activity);
			}
		}

		/// <summary>
		/// Each state is a timed event that lasts until the next state is entered.
		/// </summary>
		public void EnterState(string state)
		{
			if (Client == null)
			{
				Console.WriteLine("[Analytics] state {0}", state);
			}
			else
			{
				if (currentState != null)
				{
					Client.EndTimedEvent(currentState);
				}
				Client.LogTimedEvent(state, new Dictionary<string, string>(), true);
			}
			currentState = state;
		}

		/// <summary>
		/// The pairs are key, value, key, value…
		/// </summary>
		public void TrackEvent(string name, params string[] keyValuePairs)
		{
			Dictionary<string, string> parameters = new Dictionary<string, string>();
			for (int i = 0; i + 1 < keyValuePairs.Length; i += 2)
			{
				parameters[keyValuePairs[i]] = keyValuePairs[i + 1];
			}
			if (Client == null)
			{
				Console.WriteLine("[Analytics] {0} {1}", name, string.Join(", ", keyValuePairs));
				return;
			}
			Client.LogEvent(name, parameters);
		}

		public void TrackError(Exception e)
		{
			if (Client == null)
			{
				Console.WriteLine("[Analytics] error {0}", e);
				return;
			}
			Client.LogError(e.GetType().Name, e.Message, e.GetType().FullName);
		}
	}
}
