// Stand-in for the Java side of com.lannoto.googleservices.GoogleServicesHelper, the Java class
// that 003's binding wraps (Android.Runtime.JNIEnv hands it the calls). There is no Google account
// or network here: signIn() signs the player in and then, as the Java class does once its client
// has connected, calls back onSignInSucceeded() on the UI thread (the host's next frame), which
// reaches the managed peer's override; getIsSignedIn() answers true from then on, until signOut().
// Nothing signs in by itself. Every other call only prints what it was handed.
namespace Android.Runtime
{
	using System;
	using System.Collections.Generic;

	public static class JavaClasses
	{
		const string GoogleServicesHelper = "com/lannoto/googleservices/GoogleServicesHelper.";
		static readonly HashSet<IntPtr> signedIn = new HashSet<IntPtr>();

		/// <summary>
		/// The stood-in Java methods, by "class.name(signature)": each gets its object and answers as
		/// the Java method does (null: nothing to answer).
		/// </summary>
		public static readonly Dictionary<string, Func<IntPtr, object>> Methods = new Dictionary<string, Func<IntPtr, object>>
		{
			{ GoogleServicesHelper + "signIn()V", o => { Android.OS.MainLooper.Post(() => { signedIn.Add(o); JNIEnv.CallBack(o, "onSignInSucceeded", "()V"); }); return null; } },
			{ GoogleServicesHelper + "signOut()V", o => { signedIn.Remove(o); return null; } },
			{ GoogleServicesHelper + "getIsSignedIn()Z", o => signedIn.Contains(o) }
		};
	}
}
