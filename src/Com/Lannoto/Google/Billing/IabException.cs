/*
 * Exposes a Java exception class to managed code through JNI, so it can be constructed from C# and
 * its result read back. Each constructor first returns early if a Java object is already attached.
 * Otherwise it builds the Java peer in one of two ways: by the runtime type when a managed
 * subclass is being constructed, or through a cached constructor method ID on this class. The
 * Result getter calls the Java getResult method. n_GetResult and GetGetResultHandler let Java
 * calls to getResult reach the managed property. The class handle and all method IDs are static
 * fields filled lazily on first use and shared by every instance.
 */
using System;
using Android.Runtime;

namespace Com.Lannoto.Google.Billing {


	/// <summary>
	/// <para>Exception thrown when something went wrong with in-app billing. An IabException has an associated IabResult (an error). To get the IAB result that caused this exception to be thrown, call {@link #getResult()}. </para>
	/// </summary>
	/// <java-name>
	/// com/lannoto/google/billing/IabException
	/// </java-name>
	[global::Android.Runtime.Register ("com/lannoto/google/billing/IabException", DoNotGenerateAcw=true)]
	public class IabException : global::Java.Lang.Exception {
		/// <summary>
		/// Cached Java class handle; it starts as zero and is set by FindClass on the first read of
		/// class_ref.
		/// </summary>
		internal static new IntPtr java_class_handle;

		new internal static IntPtr class_ref {
			get {
				// The field is passed by ref, so the class lookup runs once and later reads return
				// the stored handle.
				return global::Android.Runtime.JNIEnv.FindClass ("com/lannoto/google/billing/IabException", ref java_class_handle);
			}
		}

		/// <summary>
		/// Result compares ThresholdType with GetType to choose between a virtual and a nonvirtual
		/// Java call; ThresholdClass is the class used for the nonvirtual call.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (IabException); }
		}

		/// <summary>
		/// Wraps an existing Java reference instead of creating a new object; transfer states
		/// whether this wrapper takes over that reference.
		/// </summary>
		protected IabException (IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base (javaReference, transfer)
		{}

		static IntPtr id_ctor_Lcom_lannoto_google_billing_IabResult_;
		/// <java-name>
		/// Lcom/lannoto/google/billing/IabException;:(Lcom/lannoto/google/billing/IabResult;)V
		/// </java-name>
		[global::Android.Runtime.Register (".ctor", "(Lcom/lannoto/google/billing/IabResult;)V", "")]
		public unsafe  IabException (global::Com.Lannoto.Google.Billing.IabResult p0) : base (IntPtr.Zero, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)
		{
			// A nonzero handle means a Java object is already bound to this wrapper, so creating
			// another would leave two Java objects for one managed instance.
			if (Handle != IntPtr.Zero)
				return;

			// For a managed subclass, the instance is created from GetType() so the subclass's own
			// Java peer is built; the cached ID below would construct only the base class.
			if (GetType () != typeof (IabException)) {
				SetHandle (global::Android.Runtime.JNIEnv.StartCreateInstance (GetType (), "(Lcom/lannoto/google/billing/IabResult;)V", new global::Android.Runtime.JValue (p0)), global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
				global::Android.Runtime.JNIEnv.FinishCreateInstance (Handle, "(Lcom/lannoto/google/billing/IabResult;)V", new global::Android.Runtime.JValue (p0));
				return;
			}

			// The constructor method ID is looked up on first use and reused by later
			// constructions.
			if (id_ctor_Lcom_lannoto_google_billing_IabResult_ == IntPtr.Zero)
				id_ctor_Lcom_lannoto_google_billing_IabResult_ = JNIEnv.GetMethodID (class_ref, "<init>", "(Lcom/lannoto/google/billing/IabResult;)V");
			// StartCreateInstance allocates the object and hands back a local reference that this
			// wrapper takes over (TransferLocalRef); FinishCreateInstance then runs the Java
			// constructor with the same arguments.
			SetHandle (global::Android.Runtime.JNIEnv.StartCreateInstance (class_ref, id_ctor_Lcom_lannoto_google_billing_IabResult_, new global::Android.Runtime.JValue (p0)), global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
			JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_Lcom_lannoto_google_billing_IabResult_, new JValue (p0));
		}

		static IntPtr id_ctor_ILjava_lang_String_;
		/// <java-name>
		/// Lcom/lannoto/google/billing/IabException;:(ILjava/lang/String;)V
		/// </java-name>
		[global::Android.Runtime.Register (".ctor", "(ILjava/lang/String;)V", "")]
		public unsafe  IabException (int p0, string p1) : base (IntPtr.Zero, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)
		{
			if (Handle != IntPtr.Zero)
				return;

			// The managed string becomes a Java local reference before the branch, so both paths
			// must delete it once the constructor has finished with it.
			IntPtr native_p1 = JNIEnv.NewString (p1);
			if (GetType () != typeof (IabException)) {
				SetHandle (global::Android.Runtime.JNIEnv.StartCreateInstance (GetType (), "(ILjava/lang/String;)V", new global::Android.Runtime.JValue (p0), new global::Android.Runtime.JValue (native_p1)), global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
				global::Android.Runtime.JNIEnv.FinishCreateInstance (Handle, "(ILjava/lang/String;)V", new global::Android.Runtime.JValue (p0), new global::Android.Runtime.JValue (native_p1));
				// Deleted only after FinishCreateInstance, because the Java constructor still
				// reads the string during that call.
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_p1);
				return;
			}

			if (id_ctor_ILjava_lang_String_ == IntPtr.Zero)
				id_ctor_ILjava_lang_String_ = JNIEnv.GetMethodID (class_ref, "<init>", "(ILjava/lang/String;)V");
			SetHandle (global::Android.Runtime.JNIEnv.StartCreateInstance (class_ref, id_ctor_ILjava_lang_String_, new global::Android.Runtime.JValue (p0), new global::Android.Runtime.JValue (native_p1)), global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
			JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_ILjava_lang_String_, new JValue (p0), new JValue (native_p1));
			JNIEnv.DeleteLocalRef (native_p1);
		}

		/// <summary>
		/// Cached ID for the constructor that takes a result and a cause, filled on first use.
		/// </summary>
		static IntPtr id_ctor_Lcom_lannoto_google_billing_IabResult_Ljava_lang_Exception_;
		/// <java-name>
		/// Lcom/lannoto/google/billing/IabException;:(Lcom/lannoto/google/billing/IabResult;Ljava/lang/Exception;)V
		/// </java-name>
		[global::Android.Runtime.Register (".ctor", "(Lcom/lannoto/google/billing/IabResult;Ljava/lang/Exception;)V", "")]
		public unsafe  IabException (global::Com.Lannoto.Google.Billing.IabResult p0, global::Java.Lang.Exception p1) : base (IntPtr.Zero, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)
		{
			if (Handle != IntPtr.Zero)
				return;

			if (GetType () != typeof (IabException)) {
				SetHandle (global::Android.Runtime.JNIEnv.StartCreateInstance (GetType (), "(Lcom/lannoto/google/billing/IabResult;Ljava/lang/Exception;)V", new global::Android.Runtime.JValue (p0), new global::Android.Runtime.JValue (p1)), global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
				global::Android.Runtime.JNIEnv.FinishCreateInstance (Handle, "(Lcom/lannoto/google/billing/IabResult;Ljava/lang/Exception;)V", new global::Android.Runtime.JValue (p0), new global::Android.Runtime.JValue (p1));
				return;
			}

			if (id_ctor_Lcom_lannoto_google_billing_IabResult_Ljava_lang_Exception_ == IntPtr.Zero)
				id_ctor_Lcom_lannoto_google_billing_IabResult_Ljava_lang_Exception_ = JNIEnv.GetMethodID (class_ref, "<init>", "(Lcom/lannoto/google/billing/IabResult;Ljava/lang/Exception;)V");
			SetHandle (global::Android.Runtime.JNIEnv.StartCreateInstance (class_ref, id_ctor_Lcom_lannoto_google_billing_IabResult_Ljava_lang_Exception_, new global::Android.Runtime.JValue (p0), new global::Android.Runtime.JValue (p1)), global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
			JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_Lcom_lannoto_google_billing_IabResult_Ljava_lang_Exception_, new JValue (p0), new JValue (p1));
		}

		/// <summary>
		/// Cached ID for the constructor that takes an int, a message and a cause; the message is
		/// converted and released as in the int-and-string constructor.
		/// </summary>
		static IntPtr id_ctor_ILjava_lang_String_Ljava_lang_Exception_;
		/// <java-name>
		/// Lcom/lannoto/google/billing/IabException;:(ILjava/lang/String;Ljava/lang/Exception;)V
		/// </java-name>
		[global::Android.Runtime.Register (".ctor", "(ILjava/lang/String;Ljava/lang/Exception;)V", "")]
		public unsafe  IabException (int p0, string p1, global::Java.Lang.Exception p2) : base (IntPtr.Zero, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)
		{
			if (Handle != IntPtr.Zero)
				return;

			IntPtr native_p1 = JNIEnv.NewString (p1);
			if (GetType () != typeof (IabException)) {
				SetHandle (global::Android.Runtime.JNIEnv.StartCreateInstance (GetType (), "(ILjava/lang/String;Ljava/lang/Exception;)V", new global::Android.Runtime.JValue (p0), new global::Android.Runtime.JValue (native_p1), new global::Android.Runtime.JValue (p2)), global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
				global::Android.Runtime.JNIEnv.FinishCreateInstance (Handle, "(ILjava/lang/String;Ljava/lang/Exception;)V", new global::Android.Runtime.JValue (p0), new global::Android.Runtime.JValue (native_p1), new global::Android.Runtime.JValue (p2));
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_p1);
				return;
			}

			if (id_ctor_ILjava_lang_String_Ljava_lang_Exception_ == IntPtr.Zero)
				id_ctor_ILjava_lang_String_Ljava_lang_Exception_ = JNIEnv.GetMethodID (class_ref, "<init>", "(ILjava/lang/String;Ljava/lang/Exception;)V");
			SetHandle (global::Android.Runtime.JNIEnv.StartCreateInstance (class_ref, id_ctor_ILjava_lang_String_Ljava_lang_Exception_, new global::Android.Runtime.JValue (p0), new global::Android.Runtime.JValue (native_p1), new global::Android.Runtime.JValue (p2)), global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
			JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_ILjava_lang_String_Ljava_lang_Exception_, new JValue (p0), new JValue (native_p1), new JValue (p2));
			JNIEnv.DeleteLocalRef (native_p1);
		}
		/// <summary>
		/// Holds the delegate for the native getResult callback, created once and then reused.
		/// </summary>
		static Delegate cb_getResult;
#pragma warning disable 0169
		/// <summary>
		/// The name matches the handler named in the Register attribute on the Result getter; the
		/// delegate is built on the first call only.
		/// </summary>
		static Delegate GetGetResultHandler ()
		{
			if (cb_getResult == null)
				cb_getResult = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetResult);
			return cb_getResult;
		}

		/// <summary>
		/// Runs when Java calls getResult. The caller still owns the native this reference, hence
		/// DoNotTransfer, and the result is returned as a fresh local handle for Java.
		/// </summary>
		static IntPtr n_GetResult (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Lannoto.Google.Billing.IabException __this = global::Java.Lang.Object.GetObject<global::Com.Lannoto.Google.Billing.IabException> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			return global::Android.Runtime.JNIEnv.ToLocalJniHandle (__this.Result);
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached method ID for getResult, resolved on the first read of Result.
		/// </summary>
		static IntPtr id_getResult;
		public virtual unsafe global::Com.Lannoto.Google.Billing.IabResult Result {
			/// <java-name>
			/// getResult
			/// </java-name>
			[global::Android.Runtime.Register ("getResult", "()Lcom/lannoto/google/billing/IabResult;", "GetGetResultHandler")]
			get {
				if (id_getResult == IntPtr.Zero)
					id_getResult = JNIEnv.GetMethodID (class_ref, "getResult", "()Lcom/lannoto/google/billing/IabResult;");
				// When the instance is exactly this class, a normal virtual call is made. For a
				// subclass, the getter instead calls the Java implementation on ThresholdClass
				// directly, so base.Result from a managed override does not dispatch back into
				// that override.
				if (GetType () == ThresholdType)
					return global::Java.Lang.Object.GetObject<global::Com.Lannoto.Google.Billing.IabResult> (JNIEnv.CallObjectMethod (Handle, id_getResult), JniHandleOwnership.TransferLocalRef);
				else
					return global::Java.Lang.Object.GetObject<global::Com.Lannoto.Google.Billing.IabResult> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, id_getResult), JniHandleOwnership.TransferLocalRef);
			}
		}

	}
}
