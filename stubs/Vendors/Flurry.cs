// Stand-in for the Flurry Analytics Android SDK behind Flurry.IFlurryClient, which can't be had off
// Android. It sends nothing: it prints each session call, event with its key/value pairs and error,
// and keeps those lines.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;

namespace Flurry
{
	public class FlurryClient : IFlurryClient
	{
		/// <summary>
		/// Lines written so far, oldest first; an event reads "name k1=v1, k2=v2".
		/// </summary>
		public static readonly List<string> Lines = new List<string>();

		static void Write(string line)
		{
			Lines.Add(line);
			Console.WriteLine("[Flurry] " + line);
		}

		static string Describe(string eventName, Dictionary<string, string> parameters)
		{
			if (parameters == null || parameters.Count == 0)
			{
				return eventName;
			}
			return eventName + " " + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value));
		}

		public void setLogEnabled(bool enabled)
		{
		}

		public void OnStartActivity(Activity activity, string apiKey)
		{
			Write("session start, api key " + apiKey);
		}

		public void OnStopActivity(Activity activity)
		{
			Write("session end");
		}

		public void LogEvent(string eventName, Dictionary<string, string> parameters)
		{
			Write(Describe(eventName, parameters));
		}

		public void LogTimedEvent(string eventName, Dictionary<string, string> parameters, bool timed)
		{
			Write(Describe(eventName, parameters) + (timed ? " (timed)" : ""));
		}

		public void EndTimedEvent(string eventName)
		{
			Write("end " + eventName);
		}

		public void LogError(string errorId, string message, string errorClass)
		{
			Write("error " + errorId + ": " + message + " (" + errorClass + ")");
		}
	}
}
