// Stand-in for Android.Runtime of Xamarin.Android (Mono.Android.dll): the JNI plumbing the binding
// classes (001, 002, 003) call, the Register attribute, the unhandled-exception event and the
// resource id hook. No Java VM exists on this host: a call on the Java side answers null/false/0,
// as a service that is not signed in and has sold nothing, and prints and keeps (JNIEnv.Calls) what
// it was asked.
namespace Android.Runtime
{
	using System;
	using System.Collections.Generic;

	public interface IJavaObject
	{
		IntPtr Handle { get; }
	}

	public enum JniHandleOwnership
	{
		DoNotTransfer,
		TransferLocalRef
	}

	[AttributeUsage(AttributeTargets.All)]
	public class RegisterAttribute : Attribute
	{
		public RegisterAttribute(string name)
		{
		}

		public RegisterAttribute(string name, string signature, string connector)
		{
		}

		public bool DoNotGenerateAcw { get; set; }
	}

	public struct JValue
	{
		internal readonly object Value;
		public JValue(bool value) { Value = value; }
		public JValue(int value) { Value = value; }
		public JValue(long value) { Value = value; }
		public JValue(float value) { Value = value; }
		public JValue(IntPtr value) { Value = value; }
		public JValue(IJavaObject value) { Value = value; }
	}

	public static class JNINativeWrapper
	{
		public static Delegate CreateDelegate(Delegate dlg)
		{
			return dlg;
		}
	}

	/// <summary>
	/// JNI calls with no Java VM behind them. Class, method and field ids are numbers that stand for
	/// their names, so that each call can print what was asked.
	/// </summary>
	public static class JNIEnv
	{
		static readonly List<string> names = new List<string>();

		static IntPtr Id(string name)
		{
			names.Add(name);
			return (IntPtr)names.Count;
		}

		/// <summary>
		/// The calls asked so far, oldest first, as "name(signature) arguments" with strings in quotes.
		/// </summary>
		public static readonly List<string> Calls = new List<string>();

		static string Name(object id)
		{
			int i = id is IntPtr ? (int)(IntPtr)id : 0;
			return i > 0 && i <= names.Count ? names[i - 1] : i == 0 ? "null" : "?";
		}

		static T Ask<T>(IntPtr id, T answer, params JValue[] args)
		{
			string call = Name(id) + (args.Length == 0 ? "" : " " + string.Join(", ", Array.ConvertAll(args, a => a.Value is IntPtr ? Name(a.Value) : a.Value)));
			Calls.Add(call);
			Console.WriteLine("[JNI] {0} -> {1}", call, (object)answer ?? "null");
			return answer;
		}

		public static IntPtr FindClass(string className, ref IntPtr cachedJniClassHandle)
		{
			if (cachedJniClassHandle == IntPtr.Zero)
				cachedJniClassHandle = Id(className);
			return cachedJniClassHandle;
		}

		public static IntPtr GetMethodID(IntPtr kls, string name, string signature) { return Id(name + signature); }
		public static IntPtr GetStaticMethodID(IntPtr kls, string name, string signature) { return Id(name + signature); }
		public static IntPtr GetFieldID(IntPtr kls, string name, string signature) { return Id(name + ":" + signature); }
		public static IntPtr GetStaticFieldID(IntPtr kls, string name, string signature) { return Id(name + ":" + signature); }

		public static IntPtr StartCreateInstance(IntPtr jclass, IntPtr constructorId, params JValue[] args) { return Ask(constructorId, IntPtr.Zero); }
		public static IntPtr StartCreateInstance(Type type, string signature, params JValue[] args) { return Ask(Id(type.Name + ".<init>" + signature), IntPtr.Zero); }
		public static void FinishCreateInstance(IntPtr instance, IntPtr jclass, IntPtr constructorId, params JValue[] args) { }
		public static void FinishCreateInstance(IntPtr instance, string signature, params JValue[] args) { }

		public static void CallVoidMethod(IntPtr o, IntPtr methodId, params JValue[] args) { Ask(methodId, "void", args); }
		public static void CallNonvirtualVoidMethod(IntPtr o, IntPtr c, IntPtr methodId, params JValue[] args) { Ask(methodId, "void", args); }
		public static void CallStaticVoidMethod(IntPtr c, IntPtr methodId, params JValue[] args) { Ask(methodId, "void", args); }
		public static bool CallBooleanMethod(IntPtr o, IntPtr methodId, params JValue[] args) { return Ask(methodId, false, args); }
		public static bool CallNonvirtualBooleanMethod(IntPtr o, IntPtr c, IntPtr methodId, params JValue[] args) { return Ask(methodId, false, args); }
		public static int CallIntMethod(IntPtr o, IntPtr methodId, params JValue[] args) { return Ask(methodId, 0, args); }
		public static int CallNonvirtualIntMethod(IntPtr o, IntPtr c, IntPtr methodId, params JValue[] args) { return Ask(methodId, 0, args); }
		public static int CallStaticIntMethod(IntPtr c, IntPtr methodId, params JValue[] args) { return Ask(methodId, 0, args); }
		public static IntPtr CallObjectMethod(IntPtr o, IntPtr methodId, params JValue[] args) { return Ask(methodId, IntPtr.Zero, args); }
		public static IntPtr CallNonvirtualObjectMethod(IntPtr o, IntPtr c, IntPtr methodId, params JValue[] args) { return Ask(methodId, IntPtr.Zero, args); }
		public static IntPtr CallStaticObjectMethod(IntPtr c, IntPtr methodId, params JValue[] args) { return Ask(methodId, IntPtr.Zero, args); }

		public static bool GetBooleanField(IntPtr o, IntPtr fieldId) { return Ask(fieldId, false); }
		public static int GetIntField(IntPtr o, IntPtr fieldId) { return Ask(fieldId, 0); }
		public static IntPtr GetObjectField(IntPtr o, IntPtr fieldId) { return Ask(fieldId, IntPtr.Zero); }
		public static IntPtr GetStaticObjectField(IntPtr c, IntPtr fieldId) { return Ask(fieldId, IntPtr.Zero); }
		public static void SetField(IntPtr o, IntPtr fieldId, bool value) { Ask(fieldId, value); }
		public static void SetField(IntPtr o, IntPtr fieldId, int value) { Ask(fieldId, value); }
		public static void SetField(IntPtr o, IntPtr fieldId, IntPtr value) { Ask(fieldId, value); }
		public static void SetStaticField(IntPtr c, IntPtr fieldId, IntPtr value) { Ask(fieldId, value); }

		public static IntPtr NewString(string text) { return text == null ? IntPtr.Zero : Id("\"" + text + "\""); }
		public static string GetString(IntPtr value, JniHandleOwnership transfer) { return null; }
		public static IntPtr ToLocalJniHandle(IJavaObject value) { return IntPtr.Zero; }
		public static void DeleteLocalRef(IntPtr handle) { }
	}

	public class RaiseThrowableEventArgs : EventArgs
	{
		public RaiseThrowableEventArgs(Exception e)
		{
			Exception = e;
		}

		public Exception Exception { get; private set; }
	}

	/// <summary>
	/// Android raises UnhandledExceptionRaiser for a managed exception nothing caught; here the
	/// process's unhandled-exception event stands for that.
	/// </summary>
	public static class AndroidEnvironment
	{
		public static event EventHandler<RaiseThrowableEventArgs> UnhandledExceptionRaiser;

		static AndroidEnvironment()
		{
			AppDomain.CurrentDomain.UnhandledException += (s, e) =>
			{
				var raiser = UnhandledExceptionRaiser;
				if (raiser != null && e.ExceptionObject is Exception)
					raiser(s, new RaiseThrowableEventArgs((Exception)e.ExceptionObject));
			};
		}
	}

	/// <summary>
	/// Resource ids are final when built here; nothing to update.
	/// </summary>
	public static class ResourceIdManager
	{
		public static void UpdateIdValues()
		{
		}
	}
}
