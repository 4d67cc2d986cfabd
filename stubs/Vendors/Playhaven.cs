// Stand-in for Com.LannoTo.Playhaven.PlayhavenHelper, the wrapper around the Playhaven Android SDK,
// which can't be had off Android. It shows no content: it prints each call and keeps the placements
// it was asked to publish.
using System;
using System.Collections.Generic;
using Android.App;

namespace Com.LannoTo.Playhaven
{
	public class PlayhavenHelper
	{
		static PlayhavenHelper instance;

		/// <summary>
		/// Placements passed to PublishContent, oldest first.
		/// </summary>
		public static readonly List<string> Placements = new List<string>();

		public static PlayhavenHelper Instance
		{
			get { return instance; }
		}

		public static void Initialize(string token, string secret)
		{
			instance = new PlayhavenHelper();
			Console.WriteLine("[Playhaven] Initialize token: {0}", token);
		}

		public void OnApplicationOpen(Activity activity)
		{
			Console.WriteLine("[Playhaven] OnApplicationOpen");
		}

		public void RegisterSession(Activity activity)
		{
			Console.WriteLine("[Playhaven] RegisterSession");
		}

		public void UnregisterSession(Activity activity)
		{
			Console.WriteLine("[Playhaven] UnregisterSession");
		}

		public void PublishContent(Activity activity, string placement)
		{
			Placements.Add(placement);
			Console.WriteLine("[Playhaven] PublishContent: {0}", placement);
		}
	}
}
