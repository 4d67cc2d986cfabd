// Stand-in for the Google AdMob Android SDK (Com.Google.Ads), which can't be had off Android.
// It shows no banner: the view stays empty and each LoadAd prints and keeps the ad unit asked for.
using System;
using System.Collections.Generic;
using Android.App;

namespace Com.Google.Ads
{
	public class AdSize
	{
		public static readonly AdSize SmartBanner = new AdSize();
	}

	public class AdRequest
	{
		public const string TestEmulator = "TEST_EMULATOR";

		public AdRequest AddTestDevice(string deviceId)
		{
			Console.WriteLine("[AdMob] AddTestDevice: {0}", deviceId);
			return this;
		}
	}

	public class AdView : Android.Views.View
	{
		/// <summary>
		/// Ad unit ids of the LoadAd calls so far, oldest first.
		/// </summary>
		public static readonly List<string> Requests = new List<string>();

		string adUnitId;

		// The stand-in never raises these: no ad ever shows.
#pragma warning disable 0067
		public event EventHandler AdActivated;
		public event EventHandler AdDeactivated;
#pragma warning restore 0067

		public AdView(Activity activity, AdSize size, string adUnitId) : base(activity)
		{
			this.adUnitId = adUnitId;
		}

		public void LoadAd(AdRequest request)
		{
			Requests.Add(adUnitId);
			Console.WriteLine("[AdMob] LoadAd banner: {0}", adUnitId);
		}

		public void Destroy()
		{
			Console.WriteLine("[AdMob] Destroy banner: {0}", adUnitId);
		}
	}
}
