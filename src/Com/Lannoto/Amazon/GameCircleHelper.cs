/*
 * Wraps a Java class so managed Android code can read its fields and call its methods through JNI,
 * and so Java can call back into managed overrides. Each member looks up its Java field or method
 * ID on first use, caches it in a static field, then reads, writes or invokes through JNIEnv on
 * the instance Handle or on class_ref. Instance calls go through InvokeVoid or InvokeBoolean,
 * which dispatch virtually for this exact type and non-virtually for managed subclasses. For each
 * overridable method, a Get...Handler builds and caches a delegate to a static n_ method, which
 * finds the managed wrapper with FromNative and calls the virtual member.
 */
using System;
using Android.Runtime;

namespace Com.Lannoto.Amazon
{
    /// <summary>
    /// Register ties this type to the Java class name; DoNotGenerateAcw=true stops a callable
    /// wrapper being generated for this type, because the Java class it binds already exists.
    /// </summary>
    [global::Android.Runtime.Register ("com/lannoto/amazon/GameCircleHelper", DoNotGenerateAcw=true)]
    public class GameCircleHelper : global::Java.Lang.Object
    {
        /// <summary>
        /// JNI signature shared by the constructor and Initialize: an Activity followed by three
        /// booleans, returning void.
        /// </summary>
        const string ActivityFlagsSignature = "(Landroid/app/Activity;ZZZ)V";

        /// <summary>
        /// Java field IDs, each zero until its property first resolves it; the getter and setter of
        /// a property share the same cached ID.
        /// </summary>
        static IntPtr achievements_jfieldId;
        static IntPtr activity_jfieldId;
        static IntPtr leaderboards_jfieldId;
        static IntPtr logTag_jfieldId;
        static IntPtr whispersync_jfieldId;

        /// <summary>
        /// Filled by JNIEnv.FindClass through class_ref, which takes it by ref so the lookup runs
        /// once and later calls reuse the stored handle.
        /// </summary>
        internal static IntPtr java_class_handle;

        /// <summary>
        /// Method IDs (id_) and callback delegates (cb_) are cached lazily; a zero ID or a null
        /// delegate means it has not been looked up yet.
        /// </summary>
        static IntPtr id_ctor_Landroid_app_Activity_ZZZ;
        static Delegate cb_getDebug;
        static Delegate cb_setDebug_Z;
        static IntPtr id_getDebug;
        static IntPtr id_setDebug_Z;
        static IntPtr id_getInstance;
        static Delegate cb_getIsSignedIn;
        static IntPtr id_getIsSignedIn;
        static Delegate cb_SubmitAchievement_Ljava_lang_String_F;
        static IntPtr id_SubmitAchievement_Ljava_lang_String_F;
        static Delegate cb_SubmitScore_Ljava_lang_String_I;
        static IntPtr id_SubmitScore_Ljava_lang_String_I;
        static IntPtr id_initialize_Landroid_app_Activity_ZZZ;
        static Delegate cb_onDestroy;
        static IntPtr id_onDestroy;
        static Delegate cb_onPause;
        static IntPtr id_onPause;
        static Delegate cb_onResume;
        static IntPtr id_onResume;
        static Delegate cb_setPopupPosition_I;
        static IntPtr id_setPopupPosition_I;
        static Delegate cb_showAchievements;
        static IntPtr id_showAchievements;
        static Delegate cb_showLeaderboards_Ljava_lang_String_;
        static IntPtr id_showLeaderboards_Ljava_lang_String_;

        /// <summary>
        /// Reads and writes the Java boolean field directly ("Z" signature), so no Java method runs
        /// on access; Leaderboards and Whispersync below follow the same pattern.
        /// </summary>
        [Register ("achievements")]
        protected bool Achievements {
            get {
                if (achievements_jfieldId == IntPtr.Zero)
                    achievements_jfieldId = JNIEnv.GetFieldID (class_ref, "achievements", "Z");
                return JNIEnv.GetBooleanField (Handle, achievements_jfieldId);
            }
            set {
                if (achievements_jfieldId == IntPtr.Zero)
                    achievements_jfieldId = JNIEnv.GetFieldID (class_ref, "achievements", "Z");
                JNIEnv.SetField (Handle, achievements_jfieldId, value);
            }
        }

        [Register ("activity")]
        protected Android.App.Activity Activity {
            get {
                if (activity_jfieldId == IntPtr.Zero)
                    activity_jfieldId = JNIEnv.GetFieldID (class_ref, "activity", "Landroid/app/Activity;");
                // GetObjectField returns a new local reference; TransferLocalRef hands it to
                // GetObject so the wrapper releases it rather than leaving it in the local
                // reference table.
                IntPtr activityHandle = JNIEnv.GetObjectField (Handle, activity_jfieldId);
                return GetObject<Android.App.Activity> (activityHandle, JniHandleOwnership.TransferLocalRef);
            }
            set {
                if (activity_jfieldId == IntPtr.Zero)
                    activity_jfieldId = JNIEnv.GetFieldID (class_ref, "activity", "Landroid/app/Activity;");
                // The local handle is needed only for SetField; the Java field holds its own
                // reference, so the local one is deleted straight after.
                IntPtr activityHandle = JNIEnv.ToLocalJniHandle (value);
                JNIEnv.SetField (Handle, activity_jfieldId, activityHandle);
                JNIEnv.DeleteLocalRef (activityHandle);
            }
        }

        [Register ("leaderboards")]
        protected bool Leaderboards {
            get {
                if (leaderboards_jfieldId == IntPtr.Zero)
                    leaderboards_jfieldId = JNIEnv.GetFieldID (class_ref, "leaderboards", "Z");
                return JNIEnv.GetBooleanField (Handle, leaderboards_jfieldId);
            }
            set {
                if (leaderboards_jfieldId == IntPtr.Zero)
                    leaderboards_jfieldId = JNIEnv.GetFieldID (class_ref, "leaderboards", "Z");
                JNIEnv.SetField (Handle, leaderboards_jfieldId, value);
            }
        }

        /// <summary>
        /// A static Java field, so it uses GetStaticFieldID and class_ref instead of Handle and can
        /// be used without an instance.
        /// </summary>
        [Register ("logTag")]
        protected static string LogTag {
            get {
                if (logTag_jfieldId == IntPtr.Zero)
                    logTag_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "logTag", "Ljava/lang/String;");
                IntPtr tagHandle = JNIEnv.GetStaticObjectField (class_ref, logTag_jfieldId);
                return JNIEnv.GetString (tagHandle, JniHandleOwnership.TransferLocalRef);
            }
            set {
                if (logTag_jfieldId == IntPtr.Zero)
                    logTag_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "logTag", "Ljava/lang/String;");
                // NewString creates a local reference that is deleted once SetStaticField has
                // stored it.
                IntPtr tagHandle = JNIEnv.NewString (value);
                JNIEnv.SetStaticField (class_ref, logTag_jfieldId, tagHandle);
                JNIEnv.DeleteLocalRef (tagHandle);
            }
        }

        [Register ("whispersync")]
        protected bool Whispersync {
            get {
                if (whispersync_jfieldId == IntPtr.Zero)
                    whispersync_jfieldId = JNIEnv.GetFieldID (class_ref, "whispersync", "Z");
                return JNIEnv.GetBooleanField (Handle, whispersync_jfieldId);
            }
            set {
                if (whispersync_jfieldId == IntPtr.Zero)
                    whispersync_jfieldId = JNIEnv.GetFieldID (class_ref, "whispersync", "Z");
                JNIEnv.SetField (Handle, whispersync_jfieldId, value);
            }
        }

        /// <summary>
        /// Every ID lookup and static call goes through this property, so it must resolve before
        /// any member can work.
        /// </summary>
        internal static IntPtr class_ref {
            get { return JNIEnv.FindClass ("com/lannoto/amazon/GameCircleHelper", ref java_class_handle); }
        }

        /// <summary>
        /// ThresholdClass and ThresholdType mark the binding's boundary; InvokeVoid and
        /// InvokeBoolean compare the runtime type against ThresholdType to pick virtual or
        /// non-virtual dispatch.
        /// </summary>
        protected override IntPtr ThresholdClass {
            get { return class_ref; }
        }

        protected override Type ThresholdType {
            get { return typeof (GameCircleHelper); }
        }

        /// <summary>
        /// Used by the runtime to wrap an existing Java object; transfer says whether this wrapper
        /// takes ownership of the passed reference.
        /// </summary>
        protected GameCircleHelper (IntPtr javaReference, JniHandleOwnership transfer)
            : base (javaReference, transfer)
        {
        }

        /// <summary>
        /// Builds the JNI argument array in the order of ActivityFlagsSignature: index 0 is the
        /// Activity, 1 to 3 the booleans. Each call makes a new array, so the constructor builds
        /// one for the start and one for the finish step.
        /// </summary>
        static JValue[] ActivityFlagsArgs (Android.App.Activity p0, bool p1, bool p2, bool p3)
        {
            JValue[] args = new JValue [4];
            args [0] = new JValue (p0);
            args [1] = new JValue (p1);
            args [2] = new JValue (p2);
            args [3] = new JValue (p3);
            return args;
        }

        [Register (".ctor", "(Landroid/app/Activity;ZZZ)V", "")]
        protected GameCircleHelper (Android.App.Activity p0, bool p1, bool p2, bool p3)
            : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            // If Handle is already set, a Java object already backs this wrapper and none is
            // created.
            if (Handle != IntPtr.Zero)
                return;

            // For a managed subclass, the Java object must be of the subclass's own Java type, so
            // creation goes by GetType() and the signature instead of this class's constructor ID.
            if (GetType () != typeof (GameCircleHelper)) {
                SetHandle (
                    JNIEnv.StartCreateInstance (GetType (), ActivityFlagsSignature, ActivityFlagsArgs (p0, p1, p2, p3)),
                    JniHandleOwnership.TransferLocalRef);
                JNIEnv.FinishCreateInstance (Handle, ActivityFlagsSignature, ActivityFlagsArgs (p0, p1, p2, p3));
                return;
            }

            // Only for this exact type: look up <init> once and construct the Java class directly.
            if (id_ctor_Landroid_app_Activity_ZZZ == IntPtr.Zero)
                id_ctor_Landroid_app_Activity_ZZZ = JNIEnv.GetMethodID (class_ref, "<init>", ActivityFlagsSignature);
            // Splitting creation into start and finish lets SetHandle bind this wrapper before the
            // Java constructor runs, so callbacks made during construction can find it.
            SetHandle (
                JNIEnv.StartCreateInstance (class_ref, id_ctor_Landroid_app_Activity_ZZZ, ActivityFlagsArgs (p0, p1, p2, p3)),
                JniHandleOwnership.TransferLocalRef);
            JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_Landroid_app_Activity_ZZZ, ActivityFlagsArgs (p0, p1, p2, p3));
        }

        /// <summary>
        /// Maps the Java this pointer received in a callback to its managed wrapper; DoNotTransfer
        /// because that reference belongs to the JNI call.
        /// </summary>
        static GameCircleHelper FromNative (IntPtr jnienv, IntPtr native__this)
        {
            return GetObject<GameCircleHelper> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
        }

        /// <summary>
        /// On a plain GameCircleHelper, GetType() equals ThresholdType and CallVoidMethod
        /// dispatches virtually. On a managed subclass whose override calls base.OnPause(), the
        /// non-virtual call runs this class's Java method instead of the subclass's Java override,
        /// which would call back into the same managed override again.
        /// </summary>
        void InvokeVoid (IntPtr methodId)
        {
            if (GetType () == ThresholdType)
                JNIEnv.CallVoidMethod (Handle, methodId);
            else
                JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, methodId);
        }

        /// <summary>
        /// Same dispatch rule as the overload above, passing the JNI argument array.
        /// </summary>
        void InvokeVoid (IntPtr methodId, JValue[] args)
        {
            if (GetType () == ThresholdType)
                JNIEnv.CallVoidMethod (Handle, methodId, args);
            else
                JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, methodId, args);
        }

        /// <summary>
        /// Boolean-returning form of the same dispatch rule; used by Debug and IsSignedIn.
        /// </summary>
        bool InvokeBoolean (IntPtr methodId)
        {
            if (GetType () == ThresholdType)
                return JNIEnv.CallBooleanMethod (Handle, methodId);
            return JNIEnv.CallNonvirtualBooleanMethod (Handle, ThresholdClass, methodId);
        }

        /// <summary>
        /// Named in the Register attribute of the Debug getter; it wraps n_GetDebug with
        /// JNINativeWrapper.CreateDelegate and keeps one cached delegate for reuse.
        /// </summary>
        static Delegate GetGetDebugHandler ()
        {
            if (cb_getDebug == null)
                cb_getDebug = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_GetDebug);
            return cb_getDebug;
        }

        /// <summary>
        /// Entry point from Java: reads Debug through the virtual property, so a managed override
        /// supplies the value.
        /// </summary>
        static bool n_GetDebug (IntPtr jnienv, IntPtr native__this)
        {
            return FromNative (jnienv, native__this).Debug;
        }

        static Delegate GetSetDebug_ZHandler ()
        {
            if (cb_setDebug_Z == null)
                cb_setDebug_Z = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, bool>) n_SetDebug_Z);
            return cb_setDebug_Z;
        }

        static void n_SetDebug_Z (IntPtr jnienv, IntPtr native__this, bool p0)
        {
            FromNative (jnienv, native__this).Debug = p0;
        }

        /// <summary>
        /// Unlike the field properties above, Debug goes through the Java methods getDebug and
        /// setDebug, so Java logic and managed overrides both apply.
        /// </summary>
        public virtual bool Debug {
            [Register ("getDebug", "()Z", "GetGetDebugHandler")]
            get {
                if (id_getDebug == IntPtr.Zero)
                    id_getDebug = JNIEnv.GetMethodID (class_ref, "getDebug", "()Z");
                return InvokeBoolean (id_getDebug);
            }
            [Register ("setDebug", "(Z)V", "GetSetDebug_ZHandler")]
            set {
                if (id_setDebug_Z == IntPtr.Zero)
                    id_setDebug_Z = JNIEnv.GetMethodID (class_ref, "setDebug", "(Z)V");
                // The bool goes in a one-element argument array matching "(Z)V".
                InvokeVoid (id_setDebug_Z, new JValue[] { new JValue (value) });
            }
        }

        /// <summary>
        /// Static getter calling Java getInstance on class_ref; no existing object is needed.
        /// </summary>
        public static GameCircleHelper Instance {
            [Register ("getInstance", "()Lcom/lannoto/amazon/GameCircleHelper;", "GetGetInstanceHandler")]
            get {
                if (id_getInstance == IntPtr.Zero)
                    id_getInstance = JNIEnv.GetStaticMethodID (class_ref, "getInstance", "()Lcom/lannoto/amazon/GameCircleHelper;");
                // The returned local reference is transferred to GetObject, which gives back a
                // wrapper for it, or null when Java returns null.
                return GetObject<GameCircleHelper> (JNIEnv.CallStaticObjectMethod (class_ref, id_getInstance), JniHandleOwnership.TransferLocalRef);
            }
        }

        static Delegate GetGetIsSignedInHandler ()
        {
            if (cb_getIsSignedIn == null)
                cb_getIsSignedIn = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_GetIsSignedIn);
            return cb_getIsSignedIn;
        }

        /// <summary>
        /// Entry point from Java for getIsSignedIn; routes to the virtual managed property.
        /// </summary>
        static bool n_GetIsSignedIn (IntPtr jnienv, IntPtr native__this)
        {
            return FromNative (jnienv, native__this).IsSignedIn;
        }

        /// <summary>
        /// Read-only: only the Java getter is bound, and there is no setter.
        /// </summary>
        public virtual bool IsSignedIn {
            [Register ("getIsSignedIn", "()Z", "GetGetIsSignedInHandler")]
            get {
                if (id_getIsSignedIn == IntPtr.Zero)
                    id_getIsSignedIn = JNIEnv.GetMethodID (class_ref, "getIsSignedIn", "()Z");
                return InvokeBoolean (id_getIsSignedIn);
            }
        }

        static Delegate GetSubmitAchievement_Ljava_lang_String_FHandler ()
        {
            if (cb_SubmitAchievement_Ljava_lang_String_F == null)
                cb_SubmitAchievement_Ljava_lang_String_F = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, float>) n_SubmitAchievement_Ljava_lang_String_F);
            return cb_SubmitAchievement_Ljava_lang_String_F;
        }

        /// <summary>
        /// The Java string argument is read with DoNotTransfer because the calling frame owns that
        /// local reference.
        /// </summary>
        static void n_SubmitAchievement_Ljava_lang_String_F (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, float p1)
        {
            GameCircleHelper helper = FromNative (jnienv, native__this);
            string achievementId = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
            helper.SubmitAchievement (achievementId, p1);
        }

        /// <summary>
        /// Converts p0 to a Java string, calls the Java method with the float, and then frees the
        /// string.
        /// </summary>
        [Register ("SubmitAchievement", "(Ljava/lang/String;F)V", "GetSubmitAchievement_Ljava_lang_String_FHandler")]
        public virtual void SubmitAchievement (string p0, float p1)
        {
            if (id_SubmitAchievement_Ljava_lang_String_F == IntPtr.Zero)
                id_SubmitAchievement_Ljava_lang_String_F = JNIEnv.GetMethodID (class_ref, "SubmitAchievement", "(Ljava/lang/String;F)V");
            // The local reference from NewString is deleted after the call, so repeated
            // submissions do not pile up references in the local table.
            IntPtr native_p0 = JNIEnv.NewString (p0);
            InvokeVoid (id_SubmitAchievement_Ljava_lang_String_F, new JValue[] { new JValue (native_p0), new JValue (p1) });
            JNIEnv.DeleteLocalRef (native_p0);
        }

        static Delegate GetSubmitScore_Ljava_lang_String_IHandler ()
        {
            if (cb_SubmitScore_Ljava_lang_String_I == null)
                cb_SubmitScore_Ljava_lang_String_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, int>) n_SubmitScore_Ljava_lang_String_I);
            return cb_SubmitScore_Ljava_lang_String_I;
        }

        /// <summary>
        /// Entry point from Java for SubmitScore; converts the string ID and passes the int
        /// unchanged to the virtual method.
        /// </summary>
        static void n_SubmitScore_Ljava_lang_String_I (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, int p1)
        {
            GameCircleHelper helper = FromNative (jnienv, native__this);
            string leaderboardId = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
            helper.SubmitScore (leaderboardId, p1);
        }

        /// <summary>
        /// Same string-then-free pattern as SubmitAchievement, with an int second argument.
        /// </summary>
        [Register ("SubmitScore", "(Ljava/lang/String;I)V", "GetSubmitScore_Ljava_lang_String_IHandler")]
        public virtual void SubmitScore (string p0, int p1)
        {
            if (id_SubmitScore_Ljava_lang_String_I == IntPtr.Zero)
                id_SubmitScore_Ljava_lang_String_I = JNIEnv.GetMethodID (class_ref, "SubmitScore", "(Ljava/lang/String;I)V");
            IntPtr native_p0 = JNIEnv.NewString (p0);
            InvokeVoid (id_SubmitScore_Ljava_lang_String_I, new JValue[] { new JValue (native_p0), new JValue (p1) });
            JNIEnv.DeleteLocalRef (native_p0);
        }

        /// <summary>
        /// Static and not overridable, so its Register entry has no handler; it shares
        /// ActivityFlagsSignature and ActivityFlagsArgs with the constructor.
        /// </summary>
        [Register ("initialize", "(Landroid/app/Activity;ZZZ)V", "")]
        public static void Initialize (Android.App.Activity p0, bool p1, bool p2, bool p3)
        {
            if (id_initialize_Landroid_app_Activity_ZZZ == IntPtr.Zero)
                id_initialize_Landroid_app_Activity_ZZZ = JNIEnv.GetStaticMethodID (class_ref, "initialize", ActivityFlagsSignature);
            // Called on class_ref, not on an instance, so it can run before Instance is read.
            JNIEnv.CallStaticVoidMethod (class_ref, id_initialize_Landroid_app_Activity_ZZZ, ActivityFlagsArgs (p0, p1, p2, p3));
        }

        static Delegate GetOnDestroyHandler ()
        {
            if (cb_onDestroy == null)
                cb_onDestroy = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_OnDestroy);
            return cb_onDestroy;
        }

        /// <summary>
        /// Entry point from Java for onDestroy; calls the virtual managed OnDestroy.
        /// </summary>
        static void n_OnDestroy (IntPtr jnienv, IntPtr native__this)
        {
            FromNative (jnienv, native__this).OnDestroy ();
        }

        /// <summary>
        /// Forwards to the Java method of the same name. OnPause and OnResume below follow the same
        /// pattern, each with its own cached ID and callback.
        /// </summary>
        [Register ("onDestroy", "()V", "GetOnDestroyHandler")]
        public virtual void OnDestroy ()
        {
            if (id_onDestroy == IntPtr.Zero)
                id_onDestroy = JNIEnv.GetMethodID (class_ref, "onDestroy", "()V");
            InvokeVoid (id_onDestroy);
        }

        static Delegate GetOnPauseHandler ()
        {
            if (cb_onPause == null)
                cb_onPause = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_OnPause);
            return cb_onPause;
        }

        /// <summary>
        /// Entry point from Java for onPause; calls the virtual managed OnPause.
        /// </summary>
        static void n_OnPause (IntPtr jnienv, IntPtr native__this)
        {
            FromNative (jnienv, native__this).OnPause ();
        }

        [Register ("onPause", "()V", "GetOnPauseHandler")]
        public virtual void OnPause ()
        {
            if (id_onPause == IntPtr.Zero)
                id_onPause = JNIEnv.GetMethodID (class_ref, "onPause", "()V");
            InvokeVoid (id_onPause);
        }

        static Delegate GetOnResumeHandler ()
        {
            if (cb_onResume == null)
                cb_onResume = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_OnResume);
            return cb_onResume;
        }

        /// <summary>
        /// Entry point from Java for onResume; calls the virtual managed OnResume.
        /// </summary>
        static void n_OnResume (IntPtr jnienv, IntPtr native__this)
        {
            FromNative (jnienv, native__this).OnResume ();
        }

        [Register ("onResume", "()V", "GetOnResumeHandler")]
        public virtual void OnResume ()
        {
            if (id_onResume == IntPtr.Zero)
                id_onResume = JNIEnv.GetMethodID (class_ref, "onResume", "()V");
            InvokeVoid (id_onResume);
        }

        static Delegate GetSetPopupPosition_IHandler ()
        {
            if (cb_setPopupPosition_I == null)
                cb_setPopupPosition_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int>) n_SetPopupPosition_I);
            return cb_setPopupPosition_I;
        }

        /// <summary>
        /// Entry point from Java: the int arrives unchanged and goes to the virtual
        /// SetPopupPosition.
        /// </summary>
        static void n_SetPopupPosition_I (IntPtr jnienv, IntPtr native__this, int p0)
        {
            FromNative (jnienv, native__this).SetPopupPosition (p0);
        }

        /// <summary>
        /// The int is passed to Java as-is; no range check is done on the managed side.
        /// </summary>
        [Register ("setPopupPosition", "(I)V", "GetSetPopupPosition_IHandler")]
        public virtual void SetPopupPosition (int p0)
        {
            if (id_setPopupPosition_I == IntPtr.Zero)
                id_setPopupPosition_I = JNIEnv.GetMethodID (class_ref, "setPopupPosition", "(I)V");
            InvokeVoid (id_setPopupPosition_I, new JValue[] { new JValue (p0) });
        }

        static Delegate GetShowAchievementsHandler ()
        {
            if (cb_showAchievements == null)
                cb_showAchievements = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_ShowAchievements);
            return cb_showAchievements;
        }

        static void n_ShowAchievements (IntPtr jnienv, IntPtr native__this)
        {
            FromNative (jnienv, native__this).ShowAchievements ();
        }

        /// <summary>
        /// Takes no arguments and goes through the no-argument InvokeVoid overload.
        /// </summary>
        [Register ("showAchievements", "()V", "GetShowAchievementsHandler")]
        public virtual void ShowAchievements ()
        {
            if (id_showAchievements == IntPtr.Zero)
                id_showAchievements = JNIEnv.GetMethodID (class_ref, "showAchievements", "()V");
            InvokeVoid (id_showAchievements);
        }

        static Delegate GetShowLeaderboards_Ljava_lang_String_Handler ()
        {
            if (cb_showLeaderboards_Ljava_lang_String_ == null)
                cb_showLeaderboards_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_ShowLeaderboards_Ljava_lang_String_);
            return cb_showLeaderboards_Ljava_lang_String_;
        }

        /// <summary>
        /// Entry point from Java: converts the string ID without taking ownership and calls the
        /// virtual method.
        /// </summary>
        static void n_ShowLeaderboards_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
        {
            GameCircleHelper helper = FromNative (jnienv, native__this);
            string leaderboardId = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
            helper.ShowLeaderboards (leaderboardId);
        }

        /// <summary>
        /// Same NewString, call and DeleteLocalRef sequence as SubmitScore, with a single string
        /// argument.
        /// </summary>
        [Register ("showLeaderboards", "(Ljava/lang/String;)V", "GetShowLeaderboards_Ljava_lang_String_Handler")]
        public virtual void ShowLeaderboards (string p0)
        {
            if (id_showLeaderboards_Ljava_lang_String_ == IntPtr.Zero)
                id_showLeaderboards_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "showLeaderboards", "(Ljava/lang/String;)V");
            IntPtr native_p0 = JNIEnv.NewString (p0);
            InvokeVoid (id_showLeaderboards_Ljava_lang_String_, new JValue[] { new JValue (native_p0) });
            JNIEnv.DeleteLocalRef (native_p0);
        }
    }
}
