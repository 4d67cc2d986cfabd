// Stand-in for the Crashlytics Android SDK (Com.Crashlytics.Android), which can't be had off
// Android. It reports nothing: it writes the state, components, log lines and exceptions it is
// handed to the console and keeps those lines.
using System;
using System.Collections.Generic;
using Android.Content;

namespace Com.Crashlytics.Android
{
	public static class Crashlytics
	{
		/// <summary>
		/// Lines written so far, oldest first.
		/// </summary>
		public static readonly List<string> Lines = new List<string>();

		static void Write(string line)
		{
			Lines.Add(line);
			Console.WriteLine("[Crashlytics] " + line);
		}

		public static void Start(Context context)
		{
			Write("Start");
		}

		public static void SetString(string key, string value)
		{
			Write(key + " = " + value);
		}

		public static void Log(string message)
		{
			Write(message);
		}

		public static void LogException(Java.Lang.Throwable throwable)
		{
			Write("Exception: " + throwable.Message);
		}
	}
}
