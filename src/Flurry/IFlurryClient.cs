/*
 * Analytics client contract: toggle logging, bracket an activity's start and stop (the start
 * taking an API key), and log plain events, timed events and errors with string parameters.
 */
namespace Flurry
{
	using System.Collections.Generic;
	
	using Android.App;
	using Java;
	using Java.Lang;

	/// <summary>
	/// Flurry client. An interface for wrapper creation onto other projects.
	/// </summary>
	public interface IFlurryClient
	{
		void setLogEnabled( bool enabled );
		void OnStartActivity( Activity activity, string apiKey );
		void OnStopActivity( Activity activity );
		void LogEvent( string eventName, Dictionary<string, string> parameters );
		void LogTimedEvent( string eventName, Dictionary<string, string> parameters, bool timed );
		void EndTimedEvent( string eventName );
		void LogError( string errorId, string message, string errorClass );
	}
}
