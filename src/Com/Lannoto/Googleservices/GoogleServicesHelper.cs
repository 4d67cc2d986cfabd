/*
 * Exposes a Java helper class to C# through JNI, so managed code can read its fields, construct
 * it, and call its instance and static methods, while managed subclasses can override its virtual
 * members and have Java calls routed back to them. Each Java field, constructor and method is
 * looked up once by name and signature against class_ref, and its ID is kept in a static IntPtr
 * that stays zero until first use. Calls from C# go out through JNIEnv, and instance calls choose
 * between virtual and nonvirtual dispatch by comparing the runtime type with ThresholdType. Calls
 * from Java into an overriding subclass come in through a lazily built delegate per method, whose
 * n_ target finds the managed peer of the Java object and invokes the matching virtual member.
 * Every instance accessor passes Handle, so the wrapper must be bound to a live Java object before
 * any instance member is used.
 */
using System;
using Android.Runtime;

namespace Com.Lannoto.Googleservices {
	/// <java-name>
	/// com/lannoto/googleservices/GoogleServicesHelper
	/// </java-name>
	[global::Android.Runtime.Register ("com/lannoto/googleservices/GoogleServicesHelper", DoNotGenerateAcw=true)]
	public class GoogleServicesHelper : global::Java.Lang.Object {
		/// <summary>
		/// Field ID for the Java instance field activity; zero until the first get or set of
		/// Activity looks it up, after which both accessors reuse it.
		/// </summary>
		static IntPtr activity_jfieldId;

		/// <summary>
		/// Reads and writes the Java field directly rather than through a Java getter or setter, so
		/// no Java-side logic runs and a managed subclass cannot intercept the access.
		/// </summary>
		[Register ("activity")]
		protected global::Android.App.Activity Activity {
			get {
				// Either accessor may run first, so each repeats the same zero check before using
				// the shared field ID.
				if (activity_jfieldId == IntPtr.Zero)
					activity_jfieldId = JNIEnv.GetFieldID (class_ref, "activity", "Landroid/app/Activity;");
				// GetObjectField returns a new local reference; TransferLocalRef gives it to
				// GetObject, which takes ownership of it, so no DeleteLocalRef follows. A null
				// Java field yields null.
				IntPtr __ret = JNIEnv.GetObjectField(Handle, activity_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Android.App.Activity>(__ret, JniHandleOwnership.TransferLocalRef);
			}
			set {
				if (activity_jfieldId == IntPtr.Zero)
					activity_jfieldId = JNIEnv.GetFieldID (class_ref, "activity", "Landroid/app/Activity;");
				// ToLocalJniHandle makes a local reference to the Java object behind the managed
				// value so it can be passed to SetField.
				IntPtr native_value = JNIEnv.ToLocalJniHandle (value);
				JNIEnv.SetField (Handle, activity_jfieldId, native_value);
				// The field now holds its own reference to the object, so the temporary local
				// reference is released to keep the JNI local reference table from growing.
				JNIEnv.DeleteLocalRef (native_value);
			}
		}
		/// <summary>
		/// Cached ID of the static field firstTimeMessage; static field IDs come from
		/// GetStaticFieldID and are used with class_ref instead of an instance handle.
		/// </summary>
		static IntPtr firstTimeMessage_jfieldId;

		[Register ("firstTimeMessage")]
		protected static string FirstTimeMessage {
			get {
				if (firstTimeMessage_jfieldId == IntPtr.Zero)
					firstTimeMessage_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "firstTimeMessage", "Ljava/lang/String;");
				// Reads from the class rather than from Handle, so the value is shared by all
				// instances and can be read without one.
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, firstTimeMessage_jfieldId);
				// GetString copies the Java string into a managed string and, because of
				// TransferLocalRef, frees the local reference it was given.
				return JNIEnv.GetString (__ret, JniHandleOwnership.TransferLocalRef);
			}
			set {
				if (firstTimeMessage_jfieldId == IntPtr.Zero)
					firstTimeMessage_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "firstTimeMessage", "Ljava/lang/String;");
				// NewString builds a Java string from the managed value; it is deleted after
				// SetStaticField because the static field keeps its own reference.
				IntPtr native_value = JNIEnv.NewString (value);
				JNIEnv.SetStaticField (class_ref, firstTimeMessage_jfieldId, native_value);
				JNIEnv.DeleteLocalRef (native_value);
			}
		}
		/// <summary>
		/// ID of the isDebug field, whose Java type is the boxed java.lang.Boolean rather than a
		/// primitive, so both the field and this property can hold null.
		/// </summary>
		static IntPtr isDebug_jfieldId;

		[Register ("isDebug")]
		protected global::Java.Lang.Boolean IsDebug {
			get {
				if (isDebug_jfieldId == IntPtr.Zero)
					isDebug_jfieldId = JNIEnv.GetFieldID (class_ref, "isDebug", "Ljava/lang/Boolean;");
				// Same ownership rule as Activity: the local reference from GetObjectField is
				// transferred to the returned Boolean wrapper.
				IntPtr __ret = JNIEnv.GetObjectField(Handle, isDebug_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Java.Lang.Boolean>(__ret, JniHandleOwnership.TransferLocalRef);
			}
			set {
				if (isDebug_jfieldId == IntPtr.Zero)
					isDebug_jfieldId = JNIEnv.GetFieldID (class_ref, "isDebug", "Ljava/lang/Boolean;");
				IntPtr native_value = JNIEnv.ToLocalJniHandle (value);
				JNIEnv.SetField (Handle, isDebug_jfieldId, native_value);
				// Deleting the temporary reference after SetField leaves the field holding the
				// only reference the Java side needs.
				JNIEnv.DeleteLocalRef (native_value);
			}
		}
		/// <summary>
		/// ID for the primitive int field services, signature I.
		/// </summary>
		static IntPtr services_jfieldId;

		[Register ("services")]
		protected int Services {
			get {
				if (services_jfieldId == IntPtr.Zero)
					services_jfieldId = JNIEnv.GetFieldID (class_ref, "services", "I");
				// Primitive fields need no reference handling, so the int is returned by value
				// with nothing to release.
				return JNIEnv.GetIntField (Handle, services_jfieldId);
			}
			set {
				if (services_jfieldId == IntPtr.Zero)
					services_jfieldId = JNIEnv.GetFieldID (class_ref, "services", "I");
				// SetField with an int writes the primitive directly, so there is no local
				// reference to delete, unlike the object setters above.
				JNIEnv.SetField (Handle, services_jfieldId, value);
			}
		}

		/// <summary>
		/// Holds the class reference that FindClass fills in on first use; zero until then.
		/// </summary>
		internal static IntPtr java_class_handle;
		/// <summary>
		/// Every field, method and constructor lookup in this type resolves against this class;
		/// FindClass stores its result in java_class_handle through the ref argument, so later
		/// reads skip the lookup.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/lannoto/googleservices/GoogleServicesHelper", ref java_class_handle);
			}
		}

		/// <summary>
		/// ThresholdClass and ThresholdType mark where managed dispatch stops: when the runtime
		/// type is exactly GoogleServicesHelper a Java method is called virtually, otherwise it is
		/// called nonvirtually on this class.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			// Compared with GetType() in every instance method and property; any managed subclass
			// makes that comparison false.
			get { return typeof (GoogleServicesHelper); }
		}

		/// <summary>
		/// Wraps an existing Java object; transfer says whether the new wrapper takes over the
		/// passed reference or leaves it with the caller.
		/// </summary>
		protected GoogleServicesHelper (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
		/// <summary>
		/// Cached method ID of the Java constructor taking an Activity and an int, used only when
		/// constructing exactly this type.
		/// </summary>
		static IntPtr id_ctor_Landroid_app_Activity_I;
		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.lannoto.googleservices']/class[@name='GoogleServicesHelper']/constructor[@name='GoogleServicesHelper' and count(parameter)=2 and parameter[1][@type='android.app.Activity'] and parameter[2][@type='int']]"
		[Register (".ctor", "(Landroid/app/Activity;I)V", "")]
		protected unsafe GoogleServicesHelper (global::Android.App.Activity p0, int p1)
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A handle is already set when this managed object has been bound to an existing Java
			// instance, so no second Java object is created.
			if (Handle != IntPtr.Zero)
				return;

			// For a managed subclass the Java object must be an instance of that subclass's Java
			// counterpart, so creation goes by the managed type and signature rather than by this
			// class's cached constructor ID.
			if (GetType () != typeof (GoogleServicesHelper)) {
				// StartCreateInstance allocates the Java object and SetHandle binds it to this
				// wrapper before FinishCreateInstance runs the Java constructor, so a callback
				// made during construction can find the managed peer.
				SetHandle (
						JNIEnv.StartCreateInstance (GetType (), "(Landroid/app/Activity;I)V", new JValue (p0), new JValue (p1)),
						JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, "(Landroid/app/Activity;I)V", new JValue (p0), new JValue (p1));
				return;
			}

			// Exact-type path: the constructor ID is looked up once and both creation steps use
			// class_ref. For example, constructing a class derived from this one takes the branch
			// above, while constructing exactly this type reaches here.
			if (id_ctor_Landroid_app_Activity_I == IntPtr.Zero)
				id_ctor_Landroid_app_Activity_I = JNIEnv.GetMethodID (class_ref, "<init>", "(Landroid/app/Activity;I)V");
			SetHandle (
					JNIEnv.StartCreateInstance (class_ref, id_ctor_Landroid_app_Activity_I, new JValue (p0), new JValue (p1)),
					JniHandleOwnership.TransferLocalRef);
			JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_Landroid_app_Activity_I, new JValue (p0), new JValue (p1));
		}

#pragma warning disable 0169
		/// <summary>
		/// Each Java method gets an ID cached on its first outgoing call and, for overridable
		/// instance members, a delegate cached the first time Java needs to call into managed code;
		/// warning 0169 about unread fields is disabled around these declarations.
		/// </summary>
		static Delegate cb_isConnecting;
		static IntPtr id_isConnecting;
		static Delegate cb_getIsSignedIn;
		static IntPtr id_getIsSignedIn;
		static Delegate cb_getPlayerId;
		static IntPtr id_getPlayerId;
		static Delegate cb_getPlayerName;
		static IntPtr id_getPlayerName;
		static Delegate cb_getPopupPositions;
		static Delegate cb_setPopupPositions_I;
		static IntPtr id_getPopupPositions;
		static IntPtr id_setPopupPositions_I;
		/// <summary>
		/// Instance, ServicesFor and initialize are static, so they have an ID but no callback
		/// delegate: static methods cannot be overridden and never route back into managed code.
		/// </summary>
		static IntPtr id_Instance;
		static IntPtr id_ServicesFor_ZZZ;
		static Delegate cb_achievementsIntent;
		static IntPtr id_achievementsIntent;
		static Delegate cb_askForSignIn;
		static IntPtr id_askForSignIn;
		static IntPtr id_initialize_Landroid_app_Activity_ZZZ;
		static Delegate cb_leaderboardsIntent_Ljava_lang_String_;
		static IntPtr id_leaderboardsIntent_Ljava_lang_String_;
		static Delegate cb_onActivityResult_IILandroid_content_Intent_;
		static IntPtr id_onActivityResult_IILandroid_content_Intent_;
		static Delegate cb_onCreate;
		static IntPtr id_onCreate;
		static Delegate cb_onSignInFailed;
		static IntPtr id_onSignInFailed;
		static Delegate cb_onSignInSucceeded;
		static IntPtr id_onSignInSucceeded;
		static Delegate cb_onStart;
		static IntPtr id_onStart;
		static Delegate cb_onStop;
		static IntPtr id_onStop;
		static Delegate cb_setDebug_Z;
		static IntPtr id_setDebug_Z;
		static Delegate cb_setFirstTimeMessage_Ljava_lang_String_;
		static IntPtr id_setFirstTimeMessage_Ljava_lang_String_;
		static Delegate cb_showAchievements;
		static IntPtr id_showAchievements;
		static Delegate cb_showLeaderboards_Ljava_lang_String_;
		static IntPtr id_showLeaderboards_Ljava_lang_String_;
		static Delegate cb_showSettings;
		static IntPtr id_showSettings;
		static Delegate cb_signIn;
		static IntPtr id_signIn;
		static Delegate cb_signOut;
		static IntPtr id_signOut;
		static Delegate cb_submitScore_Ljava_lang_String_J;
		static IntPtr id_submitScore_Ljava_lang_String_J;
		static Delegate cb_unlockAchievement_Ljava_lang_String_I;
		static IntPtr id_unlockAchievement_Ljava_lang_String_I;
#pragma warning restore 0169

		/// <summary>
		/// Returns the callback named in the Register attribute on IsConnecting. It is built once
		/// with JNINativeWrapper.CreateDelegate, which wraps n_IsConnecting for the JNI boundary,
		/// and kept in a static field so the delegate stays reachable while Java holds its native
		/// entry.
		/// </summary>
		static Delegate GetIsConnectingHandler ()
		{
			if (cb_isConnecting == null)
				cb_isConnecting = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_IsConnecting);
			return cb_isConnecting;
		}

		/// <summary>
		/// Entry from Java when a managed subclass overrides IsConnecting: the native this pointer
		/// is mapped to its managed peer with DoNotTransfer, because that reference belongs to the
		/// calling Java frame, and the virtual property is read so the override runs.
		/// </summary>
		static bool n_IsConnecting (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Lannoto.Googleservices.GoogleServicesHelper __this = global::Java.Lang.Object.GetObject<global::Com.Lannoto.Googleservices.GoogleServicesHelper> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.IsConnecting;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lannoto.googleservices']/class[@name='GoogleServicesHelper']/method[@name='isConnecting' and count(parameter)=0]"
		public virtual unsafe bool IsConnecting {
			[Register ("isConnecting", "()Z", "GetIsConnectingHandler")]
			get {
				if (id_isConnecting == IntPtr.Zero)
					id_isConnecting = JNIEnv.GetMethodID (class_ref, "isConnecting", "()Z");
				// A plain GoogleServicesHelper gets a normal virtual Java call. For a subclass, an
				// override calling base.IsConnecting would otherwise re-enter the Java override
				// and come back to itself, so the call is pinned to this class's Java
				// implementation.
				if (GetType () == ThresholdType)
					return JNIEnv.CallBooleanMethod (Handle, id_isConnecting);
				else
					return JNIEnv.CallNonvirtualBooleanMethod (Handle, ThresholdClass, id_isConnecting);
			}
		}

		/// <summary>
		/// Same lazy delegate pattern as GetIsConnectingHandler, for the Java getter getIsSignedIn.
		/// </summary>
		static Delegate GetGetIsSignedInHandler ()
		{
			if (cb_getIsSignedIn == null)
				cb_getIsSignedIn = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_GetIsSignedIn);
			return cb_getIsSignedIn;
		}

		/// <summary>
		/// Called from Java with the raw JNIEnv and object pointer; returns the managed IsSignedIn
		/// value, which JNI passes back as a Java boolean.
		/// </summary>
		static bool n_GetIsSignedIn (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Lannoto.Googleservices.GoogleServicesHelper __this = global::Java.Lang.Object.GetObject<global::Com.Lannoto.Googleservices.GoogleServicesHelper> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.IsSignedIn;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lannoto.googleservices']/class[@name='GoogleServicesHelper']/method[@name='getIsSignedIn' and count(parameter)=0]"
		public virtual unsafe bool IsSignedIn {
			// The attribute sits on the getter because the Java method is getIsSignedIn while the
			// managed property drops the get prefix; its third argument names the handler method
			// above.
			[Register ("getIsSignedIn", "()Z", "GetGetIsSignedInHandler")]
			get {
				if (id_getIsSignedIn == IntPtr.Zero)
					id_getIsSignedIn = JNIEnv.GetMethodID (class_ref, "getIsSignedIn", "()Z");
				if (GetType () == ThresholdType)
					return JNIEnv.CallBooleanMethod (Handle, id_getIsSignedIn);
				else
					return JNIEnv.CallNonvirtualBooleanMethod (Handle, ThresholdClass, id_getIsSignedIn);
			}
		}

		/// <summary>
		/// Handler for getPlayerId, typed to return IntPtr because the Java result is a String
		/// object.
		/// </summary>
		static Delegate GetGetPlayerIdHandler ()
		{
			if (cb_getPlayerId == null)
				cb_getPlayerId = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetPlayerId);
			return cb_getPlayerId;
		}

		static IntPtr n_GetPlayerId (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Lannoto.Googleservices.GoogleServicesHelper __this = global::Java.Lang.Object.GetObject<global::Com.Lannoto.Googleservices.GoogleServicesHelper> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Builds a new Java string from the managed PlayerId; that local reference is returned
			// to the Java caller, which owns it from then on.
			return JNIEnv.NewString (__this.PlayerId);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lannoto.googleservices']/class[@name='GoogleServicesHelper']/method[@name='getPlayerId' and count(parameter)=0]"
		public virtual unsafe string PlayerId {
			[Register ("getPlayerId", "()Ljava/lang/String;", "GetGetPlayerIdHandler")]
			get {
				if (id_getPlayerId == IntPtr.Zero)
					id_getPlayerId = JNIEnv.GetMethodID (class_ref, "getPlayerId", "()Ljava/lang/String;");
				// The string result arrives as a local reference; GetString copies it and releases
				// that reference, and a null Java string yields null.
				if (GetType () == ThresholdType)
					return JNIEnv.GetString (JNIEnv.CallObjectMethod  (Handle, id_getPlayerId), JniHandleOwnership.TransferLocalRef);
				else
					return JNIEnv.GetString (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, id_getPlayerId), JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Handler for getPlayerName, built once and cached like the others.
		/// </summary>
		static Delegate GetGetPlayerNameHandler ()
		{
			if (cb_getPlayerName == null)
				cb_getPlayerName = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetPlayerName);
			return cb_getPlayerName;
		}

		static IntPtr n_GetPlayerName (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Lannoto.Googleservices.GoogleServicesHelper __this = global::Java.Lang.Object.GetObject<global::Com.Lannoto.Googleservices.GoogleServicesHelper> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Mirrors n_GetPlayerId: the string from the managed override is turned into a Java
			// string for the caller.
			return JNIEnv.NewString (__this.PlayerName);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lannoto.googleservices']/class[@name='GoogleServicesHelper']/method[@name='getPlayerName' and count(parameter)=0]"
		public virtual unsafe string PlayerName {
			[Register ("getPlayerName", "()Ljava/lang/String;", "GetGetPlayerNameHandler")]
			get {
				if (id_getPlayerName == IntPtr.Zero)
					id_getPlayerName = JNIEnv.GetMethodID (class_ref, "getPlayerName", "()Ljava/lang/String;");
				// Same string ownership as PlayerId: the returned reference is consumed by
				// GetString in both branches.
				if (GetType () == ThresholdType)
					return JNIEnv.GetString (JNIEnv.CallObjectMethod  (Handle, id_getPlayerName), JniHandleOwnership.TransferLocalRef);
				else
					return JNIEnv.GetString (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, id_getPlayerName), JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// PopupPositions maps to two Java methods, getPopupPositions and setPopupPositions, so
		/// each accessor has its own handler and delegate.
		/// </summary>
		static Delegate GetGetPopupPositionsHandler ()
		{
			if (cb_getPopupPositions == null)
				cb_getPopupPositions = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetPopupPositions);
			return cb_getPopupPositions;
		}

		static int n_GetPopupPositions (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Lannoto.Googleservices.GoogleServicesHelper __this = global::Java.Lang.Object.GetObject<global::Com.Lannoto.Googleservices.GoogleServicesHelper> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.PopupPositions;
		}

		/// <summary>
		/// Handler for the setter half of PopupPositions, typed as an Action because
		/// setPopupPositions returns void.
		/// </summary>
		static Delegate GetSetPopupPositions_IHandler ()
		{
			if (cb_setPopupPositions_I == null)
				cb_setPopupPositions_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int>) n_SetPopupPositions_I);
			return cb_setPopupPositions_I;
		}

		/// <summary>
		/// The int argument arrives as a primitive and is assigned through the virtual property, so
		/// a subclass setter override runs.
		/// </summary>
		static void n_SetPopupPositions_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			global::Com.Lannoto.Googleservices.GoogleServicesHelper __this = global::Java.Lang.Object.GetObject<global::Com.Lannoto.Googleservices.GoogleServicesHelper> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.PopupPositions = p0;
		}

		/// <summary>
		/// Maps one managed property onto a Java getter and setter pair; each accessor carries its
		/// own Register attribute and cached ID.
		/// </summary>
		public virtual unsafe int PopupPositions {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.lannoto.googleservices']/class[@name='GoogleServicesHelper']/method[@name='getPopupPositions' and count(parameter)=0]"
			[Register ("getPopupPositions", "()I", "GetGetPopupPositionsHandler")]
			get {
				if (id_getPopupPositions == IntPtr.Zero)
					id_getPopupPositions = JNIEnv.GetMethodID (class_ref, "getPopupPositions", "()I");
				// The int result is returned by value, so neither branch has a reference to
				// release.
				if (GetType () == ThresholdType)
					return JNIEnv.CallIntMethod (Handle, id_getPopupPositions);
				else
					return JNIEnv.CallNonvirtualIntMethod (Handle, ThresholdClass, id_getPopupPositions);
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='com.lannoto.googleservices']/class[@name='GoogleServicesHelper']/method[@name='setPopupPositions' and count(parameter)=1 and parameter[1][@type='int']]"
			[Register ("setPopupPositions", "(I)V", "GetSetPopupPositions_IHandler")]
			set {
				if (id_setPopupPositions_I == IntPtr.Zero)
					id_setPopupPositions_I = JNIEnv.GetMethodID (class_ref, "setPopupPositions", "(I)V");
				// The new value is passed as an int JValue; as in the getter, a subclass gets a
				// nonvirtual call so it does not loop back into its own override.
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_setPopupPositions_I, new JValue (value));
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_setPopupPositions_I, new JValue (value));
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lannoto.googleservices']/class[@name='GoogleServicesHelper']/method[@name='Instance' and count(parameter)=0]"
		[Register ("Instance", "()Lcom/lannoto/googleservices/GoogleServicesHelper;", "")]
		public static unsafe global::Com.Lannoto.Googleservices.GoogleServicesHelper Instance ()
		{
			// Static method: called on class_ref with no instance handle and no choice between
			// virtual and nonvirtual dispatch.
			if (id_Instance == IntPtr.Zero)
				id_Instance = JNIEnv.GetStaticMethodID (class_ref, "Instance", "()Lcom/lannoto/googleservices/GoogleServicesHelper;");
			// The returned Java object is wrapped with TransferLocalRef; GetObject reuses an
			// existing managed peer for that object when there is one, and a null result yields
			// null.
			return global::Java.Lang.Object.GetObject<global::Com.Lannoto.Googleservices.GoogleServicesHelper> (JNIEnv.CallStaticObjectMethod  (class_ref, id_Instance), JniHandleOwnership.TransferLocalRef);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lannoto.googleservices']/class[@name='GoogleServicesHelper']/method[@name='ServicesFor' and count(parameter)=3 and parameter[1][@type='boolean'] and parameter[2][@type='boolean'] and parameter[3][@type='boolean']]"
		[Register ("ServicesFor", "(ZZZ)I", "")]
		protected static unsafe int ServicesFor (bool p0, bool p1, bool p2)
		{
			// ServicesFor takes three Java booleans (Z) and returns a Java int; how the three
			// flags combine is decided entirely on the Java side.
			if (id_ServicesFor_ZZZ == IntPtr.Zero)
				id_ServicesFor_ZZZ = JNIEnv.GetStaticMethodID (class_ref, "ServicesFor", "(ZZZ)I");
			return JNIEnv.CallStaticIntMethod  (class_ref, id_ServicesFor_ZZZ, new JValue (p0), new JValue (p1), new JValue (p2));
		}

		/// <summary>
		/// Handler for achievementsIntent, returning IntPtr because the Java result is an Intent
		/// object.
		/// </summary>
		static Delegate GetAchievementsIntentHandler ()
		{
			if (cb_achievementsIntent == null)
				cb_achievementsIntent = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_AchievementsIntent);
			return cb_achievementsIntent;
		}

		static IntPtr n_AchievementsIntent (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Lannoto.Googleservices.GoogleServicesHelper __this = global::Java.Lang.Object.GetObject<global::Com.Lannoto.Googleservices.GoogleServicesHelper> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// ToLocalJniHandle makes a local reference to the Intent returned by the managed
			// override so Java receives a usable object, or a zero handle for null.
			return JNIEnv.ToLocalJniHandle (__this.AchievementsIntent ());
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lannoto.googleservices']/class[@name='GoogleServicesHelper']/method[@name='achievementsIntent' and count(parameter)=0]"
		[Register ("achievementsIntent", "()Landroid/content/Intent;", "GetAchievementsIntentHandler")]
		public virtual unsafe global::Android.Content.Intent AchievementsIntent ()
		{
			if (id_achievementsIntent == IntPtr.Zero)
				id_achievementsIntent = JNIEnv.GetMethodID (class_ref, "achievementsIntent", "()Landroid/content/Intent;");
			// The Intent comes back as a local reference owned by the returned wrapper through
			// TransferLocalRef.
			if (GetType () == ThresholdType)
				return global::Java.Lang.Object.GetObject<global::Android.Content.Intent> (JNIEnv.CallObjectMethod  (Handle, id_achievementsIntent), JniHandleOwnership.TransferLocalRef);
			else
				return global::Java.Lang.Object.GetObject<global::Android.Content.Intent> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, id_achievementsIntent), JniHandleOwnership.TransferLocalRef);
		}

		/// <summary>
		/// Handler for askForSignIn, an Action with only the JNIEnv and object pointers because the
		/// Java method takes and returns nothing.
		/// </summary>
		static Delegate GetAskForSignInHandler ()
		{
			if (cb_askForSignIn == null)
				cb_askForSignIn = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_AskForSignIn);
			return cb_askForSignIn;
		}

		static void n_AskForSignIn (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Lannoto.Googleservices.GoogleServicesHelper __this = global::Java.Lang.Object.GetObject<global::Com.Lannoto.Googleservices.GoogleServicesHelper> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Invokes the virtual AskForSignIn so a subclass override handles the Java call.
			__this.AskForSignIn ();
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lannoto.googleservices']/class[@name='GoogleServicesHelper']/method[@name='askForSignIn' and count(parameter)=0]"
		[Register ("askForSignIn", "()V", "GetAskForSignInHandler")]
		public virtual unsafe void AskForSignIn ()
		{
			if (id_askForSignIn == IntPtr.Zero)
				id_askForSignIn = JNIEnv.GetMethodID (class_ref, "askForSignIn", "()V");
			// With no arguments or result, the only decision here is virtual versus nonvirtual
			// dispatch.
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_askForSignIn);
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_askForSignIn);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lannoto.googleservices']/class[@name='GoogleServicesHelper']/method[@name='initialize' and count(parameter)=4 and parameter[1][@type='android.app.Activity'] and parameter[2][@type='boolean'] and parameter[3][@type='boolean'] and parameter[4][@type='boolean']]"
		[Register ("initialize", "(Landroid/app/Activity;ZZZ)V", "")]
		public static unsafe void Initialize (global::Android.App.Activity p0, bool p1, bool p2, bool p3)
		{
			// Static entry taking an Activity and three flags; the Activity is passed by its Java
			// handle inside a JValue, so no local reference is created or deleted.
			if (id_initialize_Landroid_app_Activity_ZZZ == IntPtr.Zero)
				id_initialize_Landroid_app_Activity_ZZZ = JNIEnv.GetStaticMethodID (class_ref, "initialize", "(Landroid/app/Activity;ZZZ)V");
			JNIEnv.CallStaticVoidMethod  (class_ref, id_initialize_Landroid_app_Activity_ZZZ, new JValue (p0), new JValue (p1), new JValue (p2), new JValue (p3));
		}

		/// <summary>
		/// Handler for leaderboardsIntent, typed with one extra IntPtr for the String argument and
		/// an IntPtr result for the Intent.
		/// </summary>
		static Delegate GetLeaderboardsIntent_Ljava_lang_String_Handler ()
		{
			if (cb_leaderboardsIntent_Ljava_lang_String_ == null)
				cb_leaderboardsIntent_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_LeaderboardsIntent_Ljava_lang_String_);
			return cb_leaderboardsIntent_Ljava_lang_String_;
		}

		static IntPtr n_LeaderboardsIntent_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Lannoto.Googleservices.GoogleServicesHelper __this = global::Java.Lang.Object.GetObject<global::Com.Lannoto.Googleservices.GoogleServicesHelper> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The incoming Java string is copied with DoNotTransfer because the argument reference
			// belongs to the Java caller and must not be freed here.
			string p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			// The managed result is converted back to a local reference that is handed to Java as
			// the return value.
			IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.LeaderboardsIntent (p0));
			return __ret;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lannoto.googleservices']/class[@name='GoogleServicesHelper']/method[@name='leaderboardsIntent' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("leaderboardsIntent", "(Ljava/lang/String;)Landroid/content/Intent;", "GetLeaderboardsIntent_Ljava_lang_String_Handler")]
		public virtual unsafe global::Android.Content.Intent LeaderboardsIntent (string p0)
		{
			if (id_leaderboardsIntent_Ljava_lang_String_ == IntPtr.Zero)
				id_leaderboardsIntent_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "leaderboardsIntent", "(Ljava/lang/String;)Landroid/content/Intent;");
			// The managed string is turned into a Java string for the call and must be released
			// afterwards, whichever branch runs.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			global::Android.Content.Intent __ret;
			if (GetType () == ThresholdType)
				__ret = global::Java.Lang.Object.GetObject<global::Android.Content.Intent> (JNIEnv.CallObjectMethod  (Handle, id_leaderboardsIntent_Ljava_lang_String_, new JValue (native_p0)), JniHandleOwnership.TransferLocalRef);
			else
				__ret = global::Java.Lang.Object.GetObject<global::Android.Content.Intent> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, id_leaderboardsIntent_Ljava_lang_String_, new JValue (native_p0)), JniHandleOwnership.TransferLocalRef);
			// Released only after the call has returned, since the Java method reads the string
			// during the call; the result is kept in __ret so this can happen before returning.
			JNIEnv.DeleteLocalRef (native_p0);
			return __ret;
		}

		/// <summary>
		/// Handler for onActivityResult, typed with two ints and an IntPtr for the Intent argument.
		/// </summary>
		static Delegate GetOnActivityResult_IILandroid_content_Intent_Handler ()
		{
			if (cb_onActivityResult_IILandroid_content_Intent_ == null)
				cb_onActivityResult_IILandroid_content_Intent_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int, int, IntPtr>) n_OnActivityResult_IILandroid_content_Intent_);
			return cb_onActivityResult_IILandroid_content_Intent_;
		}

		static void n_OnActivityResult_IILandroid_content_Intent_ (IntPtr jnienv, IntPtr native__this, int p0, int p1, IntPtr native_p2)
		{
			global::Com.Lannoto.Googleservices.GoogleServicesHelper __this = global::Java.Lang.Object.GetObject<global::Com.Lannoto.Googleservices.GoogleServicesHelper> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The Intent pointer is wrapped without taking ownership, since the reference stays
			// with the calling Java frame; the two ints need no conversion.
			global::Android.Content.Intent p2 = global::Java.Lang.Object.GetObject<global::Android.Content.Intent> (native_p2, JniHandleOwnership.DoNotTransfer);
			__this.OnActivityResult (p0, p1, p2);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lannoto.googleservices']/class[@name='GoogleServicesHelper']/method[@name='onActivityResult' and count(parameter)=3 and parameter[1][@type='int'] and parameter[2][@type='int'] and parameter[3][@type='android.content.Intent']]"
		[Register ("onActivityResult", "(IILandroid/content/Intent;)V", "GetOnActivityResult_IILandroid_content_Intent_Handler")]
		public virtual unsafe void OnActivityResult (int p0, int p1, global::Android.Content.Intent p2)
		{
			if (id_onActivityResult_IILandroid_content_Intent_ == IntPtr.Zero)
				id_onActivityResult_IILandroid_content_Intent_ = JNIEnv.GetMethodID (class_ref, "onActivityResult", "(IILandroid/content/Intent;)V");
			// The Intent is passed through a JValue built from the wrapper's handle; no new local
			// reference is made, so nothing is deleted afterwards.
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_onActivityResult_IILandroid_content_Intent_, new JValue (p0), new JValue (p1), new JValue (p2));
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_onActivityResult_IILandroid_content_Intent_, new JValue (p0), new JValue (p1), new JValue (p2));
		}

		/// <summary>
		/// Handler for onCreate, built once and cached in cb_onCreate.
		/// </summary>
		static Delegate GetOnCreateHandler ()
		{
			if (cb_onCreate == null)
				cb_onCreate = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_OnCreate);
			return cb_onCreate;
		}

		static void n_OnCreate (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Lannoto.Googleservices.GoogleServicesHelper __this = global::Java.Lang.Object.GetObject<global::Com.Lannoto.Googleservices.GoogleServicesHelper> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Routes the Java onCreate call to the virtual managed OnCreate so a subclass override
			// runs.
			__this.OnCreate ();
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lannoto.googleservices']/class[@name='GoogleServicesHelper']/method[@name='onCreate' and count(parameter)=0]"
		[Register ("onCreate", "()V", "GetOnCreateHandler")]
		public virtual unsafe void OnCreate ()
		{
			if (id_onCreate == IntPtr.Zero)
				id_onCreate = JNIEnv.GetMethodID (class_ref, "onCreate", "()V");
			// Like onStart and onStop below, this takes no arguments, so the caller alone decides
			// when it runs.
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_onCreate);
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_onCreate);
		}

		/// <summary>
		/// Handler for onSignInFailed, following the same lazy pattern as the other void methods.
		/// </summary>
		static Delegate GetOnSignInFailedHandler ()
		{
			if (cb_onSignInFailed == null)
				cb_onSignInFailed = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_OnSignInFailed);
			return cb_onSignInFailed;
		}

		static void n_OnSignInFailed (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Lannoto.Googleservices.GoogleServicesHelper __this = global::Java.Lang.Object.GetObject<global::Com.Lannoto.Googleservices.GoogleServicesHelper> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Java-side notification reaches a managed override through this call to the virtual
			// OnSignInFailed.
			__this.OnSignInFailed ();
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lannoto.googleservices']/class[@name='GoogleServicesHelper']/method[@name='onSignInFailed' and count(parameter)=0]"
		[Register ("onSignInFailed", "()V", "GetOnSignInFailedHandler")]
		public virtual unsafe void OnSignInFailed ()
		{
			if (id_onSignInFailed == IntPtr.Zero)
				id_onSignInFailed = JNIEnv.GetMethodID (class_ref, "onSignInFailed", "()V");
			// A subclass that overrides OnSignInFailed and calls base reaches the Java
			// implementation through the nonvirtual branch.
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_onSignInFailed);
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_onSignInFailed);
		}

		/// <summary>
		/// Handler for onSignInSucceeded, built once on first use.
		/// </summary>
		static Delegate GetOnSignInSucceededHandler ()
		{
			if (cb_onSignInSucceeded == null)
				cb_onSignInSucceeded = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_OnSignInSucceeded);
			return cb_onSignInSucceeded;
		}

		static void n_OnSignInSucceeded (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Lannoto.Googleservices.GoogleServicesHelper __this = global::Java.Lang.Object.GetObject<global::Com.Lannoto.Googleservices.GoogleServicesHelper> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Forwards the Java notification to the virtual managed OnSignInSucceeded.
			__this.OnSignInSucceeded ();
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lannoto.googleservices']/class[@name='GoogleServicesHelper']/method[@name='onSignInSucceeded' and count(parameter)=0]"
		[Register ("onSignInSucceeded", "()V", "GetOnSignInSucceededHandler")]
		public virtual unsafe void OnSignInSucceeded ()
		{
			if (id_onSignInSucceeded == IntPtr.Zero)
				id_onSignInSucceeded = JNIEnv.GetMethodID (class_ref, "onSignInSucceeded", "()V");
			// Same dispatch choice as the other void methods; nothing to convert or release.
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_onSignInSucceeded);
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_onSignInSucceeded);
		}

		static Delegate GetOnStartHandler ()
		{
			// The delegate is created only if cb_onStart is still null, so repeated registration
			// reuses one instance.
			if (cb_onStart == null)
				cb_onStart = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_OnStart);
			return cb_onStart;
		}

		static void n_OnStart (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Lannoto.Googleservices.GoogleServicesHelper __this = global::Java.Lang.Object.GetObject<global::Com.Lannoto.Googleservices.GoogleServicesHelper> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Routes the Java onStart call to the virtual managed OnStart.
			__this.OnStart ();
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lannoto.googleservices']/class[@name='GoogleServicesHelper']/method[@name='onStart' and count(parameter)=0]"
		[Register ("onStart", "()V", "GetOnStartHandler")]
		public virtual unsafe void OnStart ()
		{
			if (id_onStart == IntPtr.Zero)
				id_onStart = JNIEnv.GetMethodID (class_ref, "onStart", "()V");
			// Virtual call for this exact type, nonvirtual call pinned to this class for
			// subclasses.
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_onStart);
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_onStart);
		}

		static Delegate GetOnStopHandler ()
		{
			// Handler for onStop, cached like onStart.
			if (cb_onStop == null)
				cb_onStop = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_OnStop);
			return cb_onStop;
		}

		static void n_OnStop (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Lannoto.Googleservices.GoogleServicesHelper __this = global::Java.Lang.Object.GetObject<global::Com.Lannoto.Googleservices.GoogleServicesHelper> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Routes the Java onStop call to the virtual managed OnStop.
			__this.OnStop ();
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lannoto.googleservices']/class[@name='GoogleServicesHelper']/method[@name='onStop' and count(parameter)=0]"
		[Register ("onStop", "()V", "GetOnStopHandler")]
		public virtual unsafe void OnStop ()
		{
			if (id_onStop == IntPtr.Zero)
				id_onStop = JNIEnv.GetMethodID (class_ref, "onStop", "()V");
			// Same dispatch rule as OnStart; the method has no arguments or result.
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_onStop);
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_onStop);
		}

		/// <summary>
		/// Handler for setDebug, typed with a bool for the Java Z parameter.
		/// </summary>
		static Delegate GetSetDebug_ZHandler ()
		{
			if (cb_setDebug_Z == null)
				cb_setDebug_Z = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, bool>) n_SetDebug_Z);
			return cb_setDebug_Z;
		}

		static void n_SetDebug_Z (IntPtr jnienv, IntPtr native__this, bool p0)
		{
			global::Com.Lannoto.Googleservices.GoogleServicesHelper __this = global::Java.Lang.Object.GetObject<global::Com.Lannoto.Googleservices.GoogleServicesHelper> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The primitive boolean is passed to the virtual SetDebug unchanged.
			__this.SetDebug (p0);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lannoto.googleservices']/class[@name='GoogleServicesHelper']/method[@name='setDebug' and count(parameter)=1 and parameter[1][@type='boolean']]"
		[Register ("setDebug", "(Z)V", "GetSetDebug_ZHandler")]
		public virtual unsafe void SetDebug (bool p0)
		{
			if (id_setDebug_Z == IntPtr.Zero)
				id_setDebug_Z = JNIEnv.GetMethodID (class_ref, "setDebug", "(Z)V");
			// Takes a primitive boolean (Z), unlike the boxed isDebug field above, so a null value
			// cannot be passed through this method.
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_setDebug_Z, new JValue (p0));
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_setDebug_Z, new JValue (p0));
		}

		/// <summary>
		/// Handler for setFirstTimeMessage, with an IntPtr for the String argument.
		/// </summary>
		static Delegate GetSetFirstTimeMessage_Ljava_lang_String_Handler ()
		{
			if (cb_setFirstTimeMessage_Ljava_lang_String_ == null)
				cb_setFirstTimeMessage_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetFirstTimeMessage_Ljava_lang_String_);
			return cb_setFirstTimeMessage_Ljava_lang_String_;
		}

		static void n_SetFirstTimeMessage_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Lannoto.Googleservices.GoogleServicesHelper __this = global::Java.Lang.Object.GetObject<global::Com.Lannoto.Googleservices.GoogleServicesHelper> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Copies the Java string without freeing it, as the argument reference belongs to the
			// caller.
			string p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.SetFirstTimeMessage (p0);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lannoto.googleservices']/class[@name='GoogleServicesHelper']/method[@name='setFirstTimeMessage' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("setFirstTimeMessage", "(Ljava/lang/String;)V", "GetSetFirstTimeMessage_Ljava_lang_String_Handler")]
		public virtual unsafe void SetFirstTimeMessage (string p0)
		{
			if (id_setFirstTimeMessage_Ljava_lang_String_ == IntPtr.Zero)
				id_setFirstTimeMessage_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "setFirstTimeMessage", "(Ljava/lang/String;)V");
			// This is an instance method even though the firstTimeMessage field it shares a name
			// with is static; it goes through the Java method instead of writing the field
			// directly.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_setFirstTimeMessage_Ljava_lang_String_, new JValue (native_p0));
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_setFirstTimeMessage_Ljava_lang_String_, new JValue (native_p0));
			// The temporary Java string is released once the call has returned, on either branch.
			JNIEnv.DeleteLocalRef (native_p0);
		}

		static Delegate GetShowAchievementsHandler ()
		{
			// Handler for showAchievements, built once on first use.
			if (cb_showAchievements == null)
				cb_showAchievements = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_ShowAchievements);
			return cb_showAchievements;
		}

		static void n_ShowAchievements (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Lannoto.Googleservices.GoogleServicesHelper __this = global::Java.Lang.Object.GetObject<global::Com.Lannoto.Googleservices.GoogleServicesHelper> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Forwards the Java call to the virtual ShowAchievements.
			__this.ShowAchievements ();
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lannoto.googleservices']/class[@name='GoogleServicesHelper']/method[@name='showAchievements' and count(parameter)=0]"
		[Register ("showAchievements", "()V", "GetShowAchievementsHandler")]
		public virtual unsafe void ShowAchievements ()
		{
			if (id_showAchievements == IntPtr.Zero)
				id_showAchievements = JNIEnv.GetMethodID (class_ref, "showAchievements", "()V");
			// No arguments or result, so only the dispatch choice applies.
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_showAchievements);
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_showAchievements);
		}

		static Delegate GetShowLeaderboards_Ljava_lang_String_Handler ()
		{
			// Handler for showLeaderboards, taking the String argument as an IntPtr.
			if (cb_showLeaderboards_Ljava_lang_String_ == null)
				cb_showLeaderboards_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_ShowLeaderboards_Ljava_lang_String_);
			return cb_showLeaderboards_Ljava_lang_String_;
		}

		static void n_ShowLeaderboards_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Lannoto.Googleservices.GoogleServicesHelper __this = global::Java.Lang.Object.GetObject<global::Com.Lannoto.Googleservices.GoogleServicesHelper> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The argument string is copied into managed memory without taking ownership of its
			// reference.
			string p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.ShowLeaderboards (p0);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lannoto.googleservices']/class[@name='GoogleServicesHelper']/method[@name='showLeaderboards' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("showLeaderboards", "(Ljava/lang/String;)V", "GetShowLeaderboards_Ljava_lang_String_Handler")]
		public virtual unsafe void ShowLeaderboards (string p0)
		{
			if (id_showLeaderboards_Ljava_lang_String_ == IntPtr.Zero)
				id_showLeaderboards_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "showLeaderboards", "(Ljava/lang/String;)V");
			// A Java string is created for the argument and deleted after the call, as in
			// LeaderboardsIntent.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_showLeaderboards_Ljava_lang_String_, new JValue (native_p0));
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_showLeaderboards_Ljava_lang_String_, new JValue (native_p0));
			JNIEnv.DeleteLocalRef (native_p0);
		}

		static Delegate GetShowSettingsHandler ()
		{
			// Handler for showSettings, cached in cb_showSettings.
			if (cb_showSettings == null)
				cb_showSettings = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_ShowSettings);
			return cb_showSettings;
		}

		static void n_ShowSettings (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Lannoto.Googleservices.GoogleServicesHelper __this = global::Java.Lang.Object.GetObject<global::Com.Lannoto.Googleservices.GoogleServicesHelper> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Routes the Java call to the virtual ShowSettings so an override runs.
			__this.ShowSettings ();
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lannoto.googleservices']/class[@name='GoogleServicesHelper']/method[@name='showSettings' and count(parameter)=0]"
		[Register ("showSettings", "()V", "GetShowSettingsHandler")]
		public virtual unsafe void ShowSettings ()
		{
			if (id_showSettings == IntPtr.Zero)
				id_showSettings = JNIEnv.GetMethodID (class_ref, "showSettings", "()V");
			// Same dispatch rule as the other void, argument-free methods.
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_showSettings);
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_showSettings);
		}

		static Delegate GetSignInHandler ()
		{
			// Handler for signIn, built once.
			if (cb_signIn == null)
				cb_signIn = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_SignIn);
			return cb_signIn;
		}

		static void n_SignIn (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Lannoto.Googleservices.GoogleServicesHelper __this = global::Java.Lang.Object.GetObject<global::Com.Lannoto.Googleservices.GoogleServicesHelper> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Forwards the Java signIn call to the virtual managed SignIn.
			__this.SignIn ();
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lannoto.googleservices']/class[@name='GoogleServicesHelper']/method[@name='signIn' and count(parameter)=0]"
		[Register ("signIn", "()V", "GetSignInHandler")]
		public virtual unsafe void SignIn ()
		{
			if (id_signIn == IntPtr.Zero)
				id_signIn = JNIEnv.GetMethodID (class_ref, "signIn", "()V");
			// Virtual call for this exact type, nonvirtual call for subclasses so base calls do
			// not recurse.
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_signIn);
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_signIn);
		}

		static Delegate GetSignOutHandler ()
		{
			// Handler for signOut, built once.
			if (cb_signOut == null)
				cb_signOut = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_SignOut);
			return cb_signOut;
		}

		static void n_SignOut (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Lannoto.Googleservices.GoogleServicesHelper __this = global::Java.Lang.Object.GetObject<global::Com.Lannoto.Googleservices.GoogleServicesHelper> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Forwards the Java signOut call to the virtual managed SignOut.
			__this.SignOut ();
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lannoto.googleservices']/class[@name='GoogleServicesHelper']/method[@name='signOut' and count(parameter)=0]"
		[Register ("signOut", "()V", "GetSignOutHandler")]
		public virtual unsafe void SignOut ()
		{
			if (id_signOut == IntPtr.Zero)
				id_signOut = JNIEnv.GetMethodID (class_ref, "signOut", "()V");
			// Same dispatch rule as SignIn.
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_signOut);
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_signOut);
		}

		static Delegate GetSubmitScore_Ljava_lang_String_JHandler ()
		{
			// Handler typed with a long for the Java J parameter and a bool for the Z result.
			if (cb_submitScore_Ljava_lang_String_J == null)
				cb_submitScore_Ljava_lang_String_J = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, long, bool>) n_SubmitScore_Ljava_lang_String_J);
			return cb_submitScore_Ljava_lang_String_J;
		}

		static bool n_SubmitScore_Ljava_lang_String_J (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, long p1)
		{
			// Copies the string argument without taking its reference, calls the virtual
			// SubmitScore so a subclass override runs, and hands the bool result back to Java.
			global::Com.Lannoto.Googleservices.GoogleServicesHelper __this = global::Java.Lang.Object.GetObject<global::Com.Lannoto.Googleservices.GoogleServicesHelper> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			bool __ret = __this.SubmitScore (p0, p1);
			return __ret;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lannoto.googleservices']/class[@name='GoogleServicesHelper']/method[@name='submitScore' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='long']]"
		[Register ("submitScore", "(Ljava/lang/String;J)Z", "GetSubmitScore_Ljava_lang_String_JHandler")]
		public virtual unsafe bool SubmitScore (string p0, long p1)
		{
			if (id_submitScore_Ljava_lang_String_J == IntPtr.Zero)
				id_submitScore_Ljava_lang_String_J = JNIEnv.GetMethodID (class_ref, "submitScore", "(Ljava/lang/String;J)Z");
			// The string becomes a local Java reference for the call; the score is passed as a
			// 64-bit long.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			bool __ret;
			if (GetType () == ThresholdType)
				__ret = JNIEnv.CallBooleanMethod  (Handle, id_submitScore_Ljava_lang_String_J, new JValue (native_p0), new JValue (p1));
			else
				__ret = JNIEnv.CallNonvirtualBooleanMethod  (Handle, ThresholdClass, id_submitScore_Ljava_lang_String_J, new JValue (native_p0), new JValue (p1));
			// The result is held in __ret so the local string reference can be deleted before
			// returning.
			JNIEnv.DeleteLocalRef (native_p0);
			return __ret;
		}

		static Delegate GetUnlockAchievement_Ljava_lang_String_IHandler ()
		{
			// Handler typed with an int for the second Java parameter and a bool for the result.
			if (cb_unlockAchievement_Ljava_lang_String_I == null)
				cb_unlockAchievement_Ljava_lang_String_I = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, int, bool>) n_UnlockAchievement_Ljava_lang_String_I);
			return cb_unlockAchievement_Ljava_lang_String_I;
		}

		static bool n_UnlockAchievement_Ljava_lang_String_I (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, int p1)
		{
			global::Com.Lannoto.Googleservices.GoogleServicesHelper __this = global::Java.Lang.Object.GetObject<global::Com.Lannoto.Googleservices.GoogleServicesHelper> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Copies the string argument without freeing it, then passes it with the int to the
			// virtual UnlockAchievement.
			string p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			bool __ret = __this.UnlockAchievement (p0, p1);
			return __ret;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lannoto.googleservices']/class[@name='GoogleServicesHelper']/method[@name='unlockAchievement' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='int']]"
		[Register ("unlockAchievement", "(Ljava/lang/String;I)Z", "GetUnlockAchievement_Ljava_lang_String_IHandler")]
		public virtual unsafe bool UnlockAchievement (string p0, int p1)
		{
			if (id_unlockAchievement_Ljava_lang_String_I == IntPtr.Zero)
				id_unlockAchievement_Ljava_lang_String_I = JNIEnv.GetMethodID (class_ref, "unlockAchievement", "(Ljava/lang/String;I)Z");
			// The string becomes a local Java reference for the call; the int is passed by value.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			bool __ret;
			if (GetType () == ThresholdType)
				__ret = JNIEnv.CallBooleanMethod  (Handle, id_unlockAchievement_Ljava_lang_String_I, new JValue (native_p0), new JValue (p1));
			else
				__ret = JNIEnv.CallNonvirtualBooleanMethod  (Handle, ThresholdClass, id_unlockAchievement_Ljava_lang_String_I, new JValue (native_p0), new JValue (p1));
			// The temporary string is deleted after the call on either branch, and the stored
			// result is then returned.
			JNIEnv.DeleteLocalRef (native_p0);
			return __ret;
		}

	} /* class GoogleServicesHelper */
}
