// Stand-in for the Amazon Mobile Ads Android SDK (Com.Amazon.Device.Ads), which can't be had off
// Android. It shows no banner: the layout stays empty and each call prints.
using System;
using Android.App;

namespace Com.Amazon.Device.Ads
{
	public class AdSize
	{
		public static readonly AdSize SizeAuto = new AdSize();
	}

	public class AdTargetingOptions
	{
	}

	public class AdError
	{
	}

	public class AdProperties
	{
	}

	/// <summary>
	/// Callbacks the SDK makes; the stand-in never calls them.
	/// </summary>
	public interface IAdListener
	{
	}

	public class AdLayout : Android.Views.View
	{
		public AdLayout(Activity activity, AdSize size) : base(activity)
		{
		}

		public void SetListener(IAdListener listener)
		{
		}

		public bool LoadAd(AdTargetingOptions options)
		{
			Console.WriteLine("[AmazonAds] LoadAd banner");
			return false;
		}

		public void Destroy()
		{
			Console.WriteLine("[AmazonAds] Destroy banner");
		}
	}
}
