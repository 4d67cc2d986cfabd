// Stand-in for Android.OS and Android.Net of Xamarin.Android (Mono.Android.dll): Bundle, the
// external storage directory (the user's home folder here), IParcelable, Uri and the main thread's
// message queue.
namespace Android.OS
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// The UI thread's message queue: what the Java side posts to it runs when the host's game loop
	/// next turns (the host runs RunPending every frame).
	/// </summary>
	public static class MainLooper
	{
		static readonly Queue<Action> messages = new Queue<Action>();

		public static void Post(Action message)
		{
			lock (messages)
				messages.Enqueue(message);
		}

		public static void RunPending()
		{
			Action[] pending;
			lock (messages)
			{
				pending = messages.ToArray();
				messages.Clear();
			}
			foreach (Action message in pending)
				message();
		}
	}

	public interface IParcelable : Android.Runtime.IJavaObject
	{
	}

	public class Bundle : Java.Lang.Object
	{
	}

	public static class Environment
	{
		public static Java.IO.File ExternalStorageDirectory
		{
			get { return new Java.IO.File(System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile)); }
		}
	}
}

namespace Android.Net
{
	public class Uri : Java.Lang.Object, Android.OS.IParcelable
	{
		readonly string uri;

		Uri(string uri)
		{
			this.uri = uri;
		}

		public static Uri Parse(string uriString)
		{
			return new Uri(uriString);
		}

		public static Uri FromFile(Java.IO.File file)
		{
			return new Uri("file://" + file.AbsolutePath);
		}

		public override string ToString()
		{
			return uri;
		}
	}
}
