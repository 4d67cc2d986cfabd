// Stand-in for Android.Content, Android.Content.PM and Android.Content.Res of Xamarin.Android
// (Mono.Android.dll): Context, Intent, the package manager and the screen configuration of a
// 480x800 hdpi phone. StartActivity prints the intent it was handed (action, data, type, extras)
// and keeps it in Context.LastStartedIntent; QueryIntentActivities lists, for SEND, the Twitter
// and Facebook apps of PackageManager.Activities.
namespace Android.Content
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Android.OS;

	public class Context : Java.Lang.Object
	{
		/// <summary>
		/// The last intent handed to StartActivity (for a test).
		/// </summary>
		public static Intent LastStartedIntent;

		public Context ApplicationContext
		{
			get { return this; }
		}

		public string PackageName
		{
			get { return "com.zalmevel.talrodor"; }
		}

		public PM.PackageManager PackageManager
		{
			get { return new PM.PackageManager(); }
		}

		public Res.Resources Resources
		{
			get { return new Res.Resources(); }
		}

		public void StartActivity(Intent intent)
		{
			LastStartedIntent = intent;
			Console.WriteLine("[StartActivity] {0}", intent);
		}
	}

	[Flags]
	public enum ActivityFlags
	{
		ClearWhenTaskReset = 0x80000,
		NewTask = 0x10000000
	}

	public class ActivityNotFoundException : Exception
	{
	}

	public class DialogClickEventArgs : EventArgs
	{
	}

	public class Intent : Java.Lang.Object, IParcelable
	{
		public const string ActionSend = "android.intent.action.SEND";
		public const string ActionSendto = "android.intent.action.SENDTO";
		public const string ActionView = "android.intent.action.VIEW";
		public const string ExtraEmail = "android.intent.extra.EMAIL";
		public const string ExtraInitialIntents = "android.intent.extra.INITIAL_INTENTS";
		public const string ExtraStream = "android.intent.extra.STREAM";
		public const string ExtraSubject = "android.intent.extra.SUBJECT";
		public const string ExtraText = "android.intent.extra.TEXT";

		public readonly Dictionary<string, object> Extras = new Dictionary<string, object>();

		public Intent(string action)
		{
			Action = action;
		}

		public Intent(string action, Android.Net.Uri uri) : this(action)
		{
			Data = uri;
		}

		public string Action { get; private set; }
		public Android.Net.Uri Data { get; private set; }
		public string Type { get; private set; }
		public string Package { get; private set; }
		public ActivityFlags Flags { get; private set; }

		public static Intent CreateChooser(Intent target, string title)
		{
			return new Intent("android.intent.action.CHOOSER").PutExtra("android.intent.extra.INTENT", target).PutExtra("android.intent.extra.TITLE", title);
		}

		public Intent SetType(string type) { Type = type; return this; }
		public Intent SetPackage(string package) { Package = package; return this; }
		public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
		public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
		public Intent PutExtra(string name, string value) { Extras[name] = value; return this; }
		public Intent PutExtra(string name, string[] value) { Extras[name] = value; return this; }
		public Intent PutExtra(string name, IParcelable value) { Extras[name] = value; return this; }
		public Intent PutExtra(string name, IParcelable[] value) { Extras[name] = value; return this; }

		public override string ToString()
		{
			var extras = Extras.Select(e => e.Key + "=" + (e.Value is System.Collections.IEnumerable && !(e.Value is string) ? "[" + string.Join(", ", ((System.Collections.IEnumerable)e.Value).Cast<object>()) + "]" : e.Value));
			return string.Format("Intent {{ act={0} dat={1} typ={2} pkg={3} flg={4} extras={{{5}}} }}", Action, Data, Type, Package, Flags, string.Join(", ", extras));
		}
	}
}

namespace Android.Content.PM
{
	using System.Collections.Generic;

	[System.Flags]
	public enum ConfigChanges
	{
		Keyboard = 0x10,
		KeyboardHidden = 0x20,
		Orientation = 0x80,
		ScreenSize = 0x400
	}

	public enum LaunchMode
	{
		SingleTop = 1
	}

	public enum ScreenOrientation
	{
		SensorLandscape = 6
	}

	public class ActivityInfo
	{
		public string Name;
		public string PackageName;
	}

	public class ResolveInfo
	{
		public ActivityInfo ActivityInfo;
	}

	public class PackageManager
	{
		/// <summary>
		/// The apps the stood-in phone has installed that take a SEND intent: a Twitter and a
		/// Facebook app.
		/// </summary>
		public static readonly List<ResolveInfo> Activities = new List<ResolveInfo>
		{
			new ResolveInfo { ActivityInfo = new ActivityInfo { PackageName = "com.twitter.android", Name = "com.twitter.android.ComposerActivity" } },
			new ResolveInfo { ActivityInfo = new ActivityInfo { PackageName = "com.facebook.katana", Name = "com.facebook.katana.ShareActivity" } }
		};

		public IList<ResolveInfo> QueryIntentActivities(Intent intent, int flags)
		{
			return intent.Action == Intent.ActionSend ? new List<ResolveInfo>(Activities) : new List<ResolveInfo>();
		}
	}
}

namespace Android.Content.Res
{
	using Microsoft.Xna.Framework;

	[System.Flags]
	public enum ScreenLayout
	{
		SizeSmall = 1,
		SizeNormal = 2,
		SizeLarge = 3,
		SizeXlarge = 4,
		SizeMask = 15
	}

	public class Resources
	{
		public Configuration Configuration
		{
			get { return new Configuration(); }
		}
	}

	public class Configuration
	{
		/// <summary>
		/// The stood-in phone's density: hdpi, 1.5 pixels per dp, as a 480x800 phone has.
		/// </summary>
		public const float Density = 1.5f;

		/// <summary>
		/// Android's size class (in dp) of the window the host made for the game: xlarge from
		/// 960x720, large from 640x480, normal from 470x320, else small.
		/// </summary>
		public ScreenLayout ScreenLayout
		{
			get
			{
				if (GameWindowView.Current == null)
					return ScreenLayout.SizeNormal;
				Rectangle b = GameWindowView.Current.Window.ClientBounds;
				float large = System.Math.Max(b.Width, b.Height) / Density, small = System.Math.Min(b.Width, b.Height) / Density;
				if (large >= 960 && small >= 720) return ScreenLayout.SizeXlarge;
				if (large >= 640 && small >= 480) return ScreenLayout.SizeLarge;
				if (large >= 470 && small >= 320) return ScreenLayout.SizeNormal;
				return ScreenLayout.SizeSmall;
			}
		}
	}
}
