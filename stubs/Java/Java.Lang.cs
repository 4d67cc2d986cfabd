// Stand-in for the Java.Lang binding of Xamarin.Android (Mono.Android.dll): the managed peers of
// java.lang.Object, Throwable, Exception and Boolean. No Java VM exists on this host, so a peer
// has no Java object behind it: its Handle stays IntPtr.Zero.
namespace Java.Lang
{
	using System;
	using Android.Runtime;

	public class Object : IJavaObject, IDisposable
	{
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
		}

		/// <summary>
		/// The peer of a Java handle: with no Java VM there is none.
		/// </summary>
		public static T GetObject<T>(IntPtr handle, JniHandleOwnership transfer) where T : class, IJavaObject
		{
			return null;
		}

		public static T GetObject<T>(IntPtr jnienv, IntPtr handle, JniHandleOwnership transfer) where T : class, IJavaObject
		{
			return null;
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
