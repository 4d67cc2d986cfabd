// Stand-in for the Java.Lang binding of Xamarin.Android (Mono.Android.dll): the managed peers of
// java.lang.Object, Throwable, Exception and Boolean. No Java VM exists on this host: a peer's
// Handle is IntPtr.Zero, but for a managed subclass's Java object (JNIEnv.StartCreateInstance),
// by which GetObject finds the peer again.
namespace Java.Lang
{
	using System;
	using Android.Runtime;

	public class Object : IJavaObject, IDisposable
	{
		static readonly System.Collections.Generic.Dictionary<IntPtr, IJavaObject> peers = new System.Collections.Generic.Dictionary<IntPtr, IJavaObject>();

		public Object()
		{
		}

		public Object(IntPtr handle, JniHandleOwnership transfer)
		{
			SetHandle(handle, transfer);
		}

		public IntPtr Handle { get; private set; }

		protected virtual IntPtr ThresholdClass
		{
			get { return IntPtr.Zero; }
		}

		protected virtual Type ThresholdType
		{
			get { return GetType(); }
		}

		protected void SetHandle(IntPtr value, JniHandleOwnership transfer)
		{
			Handle = value;
			if (value != IntPtr.Zero)
				peers[value] = this;
		}

		/// <summary>
		/// The peer of a Java handle: the managed object whose handle it is, if any.
		/// </summary>
		public static T GetObject<T>(IntPtr handle, JniHandleOwnership transfer) where T : class, IJavaObject
		{
			IJavaObject peer;
			return peers.TryGetValue(handle, out peer) ? peer as T : null;
		}

		public static T GetObject<T>(IntPtr jnienv, IntPtr handle, JniHandleOwnership transfer) where T : class, IJavaObject
		{
			return GetObject<T>(handle, transfer);
		}

		public void Dispose()
		{
			Dispose(true);
		}

		protected virtual void Dispose(bool disposing)
		{
		}
	}

	public class Throwable : System.Exception, IJavaObject
	{
		public Throwable()
		{
		}

		public Throwable(string message) : base(message)
		{
		}

		public Throwable(IntPtr handle, JniHandleOwnership transfer)
		{
			SetHandle(handle, transfer);
		}

		public IntPtr Handle { get; private set; }

		protected virtual IntPtr ThresholdClass
		{
			get { return IntPtr.Zero; }
		}

		protected virtual Type ThresholdType
		{
			get { return GetType(); }
		}

		protected void SetHandle(IntPtr value, JniHandleOwnership transfer)
		{
			Handle = value;
		}
	}

	public class Exception : Throwable
	{
		public Exception(string message) : base(message)
		{
		}

		public Exception(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
		{
		}
	}

	public sealed class Boolean : Object
	{
	}
}
