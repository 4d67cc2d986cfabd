// Stand-in for Android.Runtime of Xamarin.Android (Mono.Android.dll): the JNI plumbing the binding
// classes (001, 002, 003) call, the Register attribute, the unhandled-exception event and the
// resource id hook. No Java VM exists on this host: a call on the Java side answers null/false/0,
// as a service that has sold nothing, and prints and keeps (JNIEnv.Calls) what it was asked; the
// Java classes stood in by JavaClasses.cs answer as their Java code does.
namespace Android.Runtime
{
	using System;
	using System.Collections.Generic;
	using System.Reflection;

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
			Name = name;
		}

		public RegisterAttribute(string name, string signature, string connector) : this(name)
		{
			Signature = signature;
			Connector = connector;
		}

		public string Name { get; private set; }
		public string Signature { get; private set; }
		public string Connector { get; private set; }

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
		static readonly Dictionary<IntPtr, string> methods = new Dictionary<IntPtr, string>();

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

		static T Ask<T>(IntPtr o, IntPtr id, T answer, params JValue[] args)
		{
			string method;
			Func<IntPtr, object> java;
			if (methods.TryGetValue(id, out method) && JavaClasses.Methods.TryGetValue(method, out java))
				answer = (T)(java(o) ?? answer);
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

		public static IntPtr GetMethodID(IntPtr kls, string name, string signature)
		{
			IntPtr id = Id(name + signature);
			methods[id] = Name(kls) + "." + name + signature;
			return id;
		}

		public static IntPtr GetStaticMethodID(IntPtr kls, string name, string signature) { return Id(name + signature); }
		public static IntPtr GetFieldID(IntPtr kls, string name, string signature) { return Id(name + ":" + signature); }
		public static IntPtr GetStaticFieldID(IntPtr kls, string name, string signature) { return Id(name + ":" + signature); }

		public static IntPtr StartCreateInstance(IntPtr jclass, IntPtr constructorId, params JValue[] args) { return Ask(IntPtr.Zero, constructorId, IntPtr.Zero); }

		/// <summary>
		/// The Java object of a managed subclass: a handle its peer is found by (Java.Lang.Object.GetObject).
		/// </summary>
		public static IntPtr StartCreateInstance(Type type, string signature, params JValue[] args) { return Ask(IntPtr.Zero, Id(type.Name + ".<init>" + signature), Id(type.Name)); }
		public static void FinishCreateInstance(IntPtr instance, IntPtr jclass, IntPtr constructorId, params JValue[] args) { }
		public static void FinishCreateInstance(IntPtr instance, string signature, params JValue[] args) { }

		public static void CallVoidMethod(IntPtr o, IntPtr methodId, params JValue[] args) { Ask(o, methodId, "void", args); }
		public static void CallNonvirtualVoidMethod(IntPtr o, IntPtr c, IntPtr methodId, params JValue[] args) { Ask(o, methodId, "void", args); }
		public static void CallStaticVoidMethod(IntPtr c, IntPtr methodId, params JValue[] args) { Ask(IntPtr.Zero, methodId, "void", args); }
		public static bool CallBooleanMethod(IntPtr o, IntPtr methodId, params JValue[] args) { return Ask(o, methodId, false, args); }
		public static bool CallNonvirtualBooleanMethod(IntPtr o, IntPtr c, IntPtr methodId, params JValue[] args) { return Ask(o, methodId, false, args); }
		public static int CallIntMethod(IntPtr o, IntPtr methodId, params JValue[] args) { return Ask(o, methodId, 0, args); }
		public static int CallNonvirtualIntMethod(IntPtr o, IntPtr c, IntPtr methodId, params JValue[] args) { return Ask(o, methodId, 0, args); }
		public static int CallStaticIntMethod(IntPtr c, IntPtr methodId, params JValue[] args) { return Ask(IntPtr.Zero, methodId, 0, args); }
		public static IntPtr CallObjectMethod(IntPtr o, IntPtr methodId, params JValue[] args) { return Ask(o, methodId, IntPtr.Zero, args); }
		public static IntPtr CallNonvirtualObjectMethod(IntPtr o, IntPtr c, IntPtr methodId, params JValue[] args) { return Ask(o, methodId, IntPtr.Zero, args); }
		public static IntPtr CallStaticObjectMethod(IntPtr c, IntPtr methodId, params JValue[] args) { return Ask(IntPtr.Zero, methodId, IntPtr.Zero, args); }

		public static bool GetBooleanField(IntPtr o, IntPtr fieldId) { return Ask(o, fieldId, false); }
		public static int GetIntField(IntPtr o, IntPtr fieldId) { return Ask(o, fieldId, 0); }
		public static IntPtr GetObjectField(IntPtr o, IntPtr fieldId) { return Ask(o, fieldId, IntPtr.Zero); }
		public static IntPtr GetStaticObjectField(IntPtr c, IntPtr fieldId) { return Ask(IntPtr.Zero, fieldId, IntPtr.Zero); }
		public static void SetField(IntPtr o, IntPtr fieldId, bool value) { Ask(o, fieldId, value); }
		public static void SetField(IntPtr o, IntPtr fieldId, int value) { Ask(o, fieldId, value); }
		public static void SetField(IntPtr o, IntPtr fieldId, IntPtr value) { Ask(o, fieldId, value); }
		public static void SetStaticField(IntPtr c, IntPtr fieldId, IntPtr value) { Ask(IntPtr.Zero, fieldId, value); }

		public static IntPtr NewString(string text) { return text == null ? IntPtr.Zero : Id("\"" + text + "\""); }
		public static string GetString(IntPtr value, JniHandleOwnership transfer) { return null; }
		public static IntPtr ToLocalJniHandle(IJavaObject value) { return IntPtr.Zero; }
		public static void DeleteLocalRef(IntPtr handle) { }

		/// <summary>
		/// Java calling a method of its object that the managed peer's class registered ([Register]
		/// with a connector), as the Java class of a managed subclass hands such calls to its peer.
		/// </summary>
		public static void CallBack(IntPtr o, string name, string signature)
		{
			object peer = Java.Lang.Object.GetObject<Java.Lang.Object>(o, JniHandleOwnership.DoNotTransfer);
			const BindingFlags all = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type type = peer.GetType(); type != null; type = type.BaseType)
			{
				foreach (MethodInfo method in type.GetMethods(all))
				{
					RegisterAttribute register = method.GetCustomAttribute<RegisterAttribute>(false);
					if (register != null && register.Name == name && register.Signature == signature)
					{
						((Delegate)type.GetMethod(register.Connector, all).Invoke(null, null)).DynamicInvoke(IntPtr.Zero, o);
						return;
					}
				}
			}
		}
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
