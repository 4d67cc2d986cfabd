// Stand-in for the Chartboost Android SDK (Com.Chartboost.Sdk), which can't be had off Android.
// It shows no ad: it prints each call and keeps the interstitial locations it was asked for.
using System;
using System.Collections.Generic;
using Android.App;

namespace Com.Chartboost.Sdk
{
	/// <summary>
	/// Callbacks the SDK makes; the stand-in never calls them.
	/// </summary>
	public interface IChartboostDelegate
	{
	}

	public class Chartboost
	{
		static Chartboost shared;

		/// <summary>
		/// Locations passed to ShowInterstitial, oldest first.
		/// </summary>
		public static readonly List<string> Interstitials = new List<string>();

		public IChartboostDelegate Delegate { get; set; }

		public static Chartboost SharedChartboost()
		{
			if (shared == null)
			{
				shared = new Chartboost();
			}
			return shared;
		}

		public void OnCreate(Activity activity, string appId, string appSignature, IChartboostDelegate chartboostDelegate)
		{
			Delegate = chartboostDelegate;
			Console.WriteLine("[Chartboost] OnCreate app id: {0}", appId);
		}

		public void OnStart(Activity activity)
		{
			Console.WriteLine("[Chartboost] OnStart");
		}

		public void StartSession()
		{
			Console.WriteLine("[Chartboost] StartSession");
		}

		public void OnStop(Activity activity)
		{
			Console.WriteLine("[Chartboost] OnStop");
		}

		public void OnDestroy(Activity activity)
		{
			Console.WriteLine("[Chartboost] OnDestroy");
		}

		public void ShowInterstitial(string location)
		{
			Interstitials.Add(location);
			Console.WriteLine("[Chartboost] ShowInterstitial: {0}", location);
		}
	}
}
