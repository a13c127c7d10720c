/*
 * Exposes a Java analytics class to managed code as a subclass of the managed Kit type, forwarding
 * each property and method across JNI. Managed calls go through the public members. Each one
 * lazily finds and caches a JNI method ID, packs any argument into a JValue, and calls Java on the
 * object's Handle. When Java calls the same methods on a peer of a managed subclass, control comes
 * back through the n_ callbacks, which the runtime finds through the handler names in each
 * Register attribute. Each instance member compares the runtime type with ThresholdType to choose
 * virtual or nonvirtual dispatch, so a managed override calling base reaches the Java code instead
 * of re-entering itself. The class handle and method IDs are static, shared by all instances, and
 * filled on first use.
 */
using System;
using System.Text;
using Android.Runtime;

namespace Bindings.AnswersKit
{
	/// <summary>
	/// Register ties this type to the Java class by its JNI name. DoNotGenerateAcw means no Java
	/// wrapper class is produced for this type itself, because the Java class it names already
	/// exists.
	/// </summary>
	[global::Android.Runtime.Register ("com/crashlytics/android/answers/Answers", DoNotGenerateAcw=true)]
	public class Answers : global::Bindings.FabricSdk.Kit
	{
		/// <summary>
		/// Register maps the constant to the Java static field TAG. The value is held here as a C#
		/// constant, so reading it makes no JNI call.
		/// </summary>
		[Register ("TAG")]
		public const string Tag = "Answers";

		/// <summary>
		/// Global reference to the Java class. It stays zero until class_ref is first read.
		/// FindClass takes it by ref, so it fills the field on the first call and returns the
		/// stored handle after that.
		/// </summary>
		internal static IntPtr java_class_handle;
		/// <summary>
		/// Every method-ID lookup and every static call in this class goes through this property,
		/// so the Java class is resolved on first member use rather than when the managed type
		/// loads.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/crashlytics/android/answers/Answers", ref java_class_handle);
			}
		}

		/// <summary>
		/// ThresholdClass and ThresholdType mark where the Java implementation ends and managed
		/// overrides begin. Members compare GetType() with ThresholdType, and on a mismatch they
		/// call ThresholdClass's implementation nonvirtually.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		/// <summary>
		/// Returns exactly Answers rather than GetType(), so an instance of any managed subclass
		/// fails the equality test in the members below and takes the nonvirtual path.
		/// </summary>
		protected override global::System.Type ThresholdType {
			get { return typeof (Answers); }
		}

		/// <summary>
		/// Used by the runtime to wrap a Java object that already exists. The transfer argument
		/// says whether this wrapper takes over the given reference or must make its own.
		/// </summary>
		protected Answers (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		/// <summary>
		/// Cached JNI ID of the Java no-argument constructor. It is looked up only when an exact
		/// Answers is constructed from managed code.
		/// </summary>
		static IntPtr id_ctor;
		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.crashlytics.android.answers']/class[@name='Answers']/constructor[@name='Answers' and count(parameter)=0]"
		[Register (".ctor", "()V", "")]
		public unsafe Answers () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A nonzero Handle means this object is already bound to a Java object, so the
			// constructor stops here and does not create a second one.
			if (Handle != IntPtr.Zero)
				return;

			try {
				// A managed subclass has its own Java peer class, so the Java object is created
				// from GetType() with the same ()V signature. Using the Answers constructor ID
				// here would create a plain Java Answers, and Java overrides would never reach the
				// subclass.
				if (GetType () != typeof (Answers)) {
					SetHandle (
							global::Android.Runtime.JNIEnv.StartCreateInstance (GetType (), "()V"),
							JniHandleOwnership.TransferLocalRef);
					// StartCreateInstance allocates the Java object and FinishCreateInstance runs
					// its constructor. SetHandle runs between the two so that any callback made
					// during the Java constructor can already find this managed object.
					global::Android.Runtime.JNIEnv.FinishCreateInstance (Handle, "()V");
					return;
				}

				// Direct construction of Answers: the constructor ID is resolved once and cached,
				// then the same order is followed: allocate, bind the handle, run the constructor.
				if (id_ctor == IntPtr.Zero)
					id_ctor = JNIEnv.GetMethodID (class_ref, "<init>", "()V");
				SetHandle (
						global::Android.Runtime.JNIEnv.StartCreateInstance (class_ref, id_ctor),
						JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor);
			} finally {
			}
		}

		/// <summary>
		/// Delegate the runtime registers as the native implementation of getIdentifier for Java
		/// peers of managed subclasses. It is kept in a static field so it is built once and stays
		/// referenced while native code may call it.
		/// </summary>
		static Delegate cb_getIdentifier;
#pragma warning disable 0169
		/// <summary>
		/// Warning 0169 flags unused private members. These handler getters and callbacks are
		/// reached only by the names given in the Register attributes, never by direct calls.
		/// </summary>
		static Delegate GetGetIdentifierHandler ()
		{
			// CreateDelegate wraps n_GetIdentifier so that a managed exception raised inside the
			// callback is turned into a Java exception rather than crossing JNI unhandled.
			if (cb_getIdentifier == null)
				cb_getIdentifier = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetIdentifier);
			return cb_getIdentifier;
		}

		/// <summary>
		/// Entry point when Java calls getIdentifier on a subclass peer. jnienv is the calling
		/// thread's JNI environment and native__this is the Java object being called.
		/// </summary>
		static IntPtr n_GetIdentifier (IntPtr jnienv, IntPtr native__this)
		{
			// DoNotTransfer because native__this belongs to the Java caller. The lookup finds or
			// builds the managed peer without taking ownership of that reference.
			global::Bindings.AnswersKit.Answers __this = global::Java.Lang.Object.GetObject<global::Bindings.AnswersKit.Answers> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// NewString makes a fresh Java string local reference, which Java receives as the
			// method's return value.
			return JNIEnv.NewString (__this.Identifier);
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID of getIdentifier on the Java Answers class, cached after the first read on any
		/// instance.
		/// </summary>
		static IntPtr id_getIdentifier;
		/// <summary>
		/// Overrides the Kit property by calling Java getIdentifier. GetString with
		/// TransferLocalRef converts the returned Java string to a managed string and releases the
		/// local reference.
		/// </summary>
		public override unsafe string Identifier {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.crashlytics.android.answers']/class[@name='Answers']/method[@name='getIdentifier' and count(parameter)=0]"
			[Register ("getIdentifier", "()Ljava/lang/String;", "GetGetIdentifierHandler")]
			get {
				if (id_getIdentifier == IntPtr.Zero)
					id_getIdentifier = JNIEnv.GetMethodID (class_ref, "getIdentifier", "()Ljava/lang/String;");
				// An exact Answers dispatches virtually and lets Java choose the implementation.
				// For a managed subclass, a virtual call would land in the subclass's Java
				// override and come back into managed code. If that override called
				// base.Identifier, the cycle would repeat without end, so the Java Answers version
				// is called nonvirtually instead. On that path the method ID is looked up on every
				// call rather than cached.
				if (GetType () == ThresholdType)
					return JNIEnv.GetString (JNIEnv.CallObjectMethod  (Handle, id_getIdentifier), JniHandleOwnership.TransferLocalRef);
				else
					return JNIEnv.GetString (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getIdentifier", "()Ljava/lang/String;")), JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Cached ID of the static getInstance method. Static calls go through class_ref and need
		/// no threshold test, because there is no object to dispatch on.
		/// </summary>
		static IntPtr id_getInstance;
		/// <summary>
		/// Asks Java for its shared Answers object and wraps it. GetObject reuses the managed peer
		/// already registered for that Java object, or builds one through the (IntPtr,
		/// JniHandleOwnership) constructor and takes over the local reference.
		/// </summary>
		public static unsafe global::Bindings.AnswersKit.Answers Instance {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.crashlytics.android.answers']/class[@name='Answers']/method[@name='getInstance' and count(parameter)=0]"
			[Register ("getInstance", "()Lcom/crashlytics/android/answers/Answers;", "GetGetInstanceHandler")]
			get {
				if (id_getInstance == IntPtr.Zero)
					id_getInstance = JNIEnv.GetStaticMethodID (class_ref, "getInstance", "()Lcom/crashlytics/android/answers/Answers;");
				return global::Java.Lang.Object.GetObject<global::Bindings.AnswersKit.Answers> (JNIEnv.CallStaticObjectMethod  (class_ref, id_getInstance), JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Same callback scheme as cb_getIdentifier, here for getVersion. The delegate is created
		/// once and kept in this field.
		/// </summary>
		static Delegate cb_getVersion;
#pragma warning disable 0169
		static Delegate GetGetVersionHandler ()
		{
			if (cb_getVersion == null)
				cb_getVersion = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetVersion);
			return cb_getVersion;
		}

		/// <summary>
		/// Java-to-managed path for getVersion. It reads the possibly overridden managed Version
		/// and hands it back as a new Java string.
		/// </summary>
		static IntPtr n_GetVersion (IntPtr jnienv, IntPtr native__this)
		{
			global::Bindings.AnswersKit.Answers __this = global::Java.Lang.Object.GetObject<global::Bindings.AnswersKit.Answers> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewString (__this.Version);
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID of getVersion, shared by all instances and resolved on first use.
		/// </summary>
		static IntPtr id_getVersion;
		/// <summary>
		/// Reads getVersion in the same way Identifier reads getIdentifier, including the
		/// nonvirtual path for subclasses so that base.Version inside an override does not loop.
		/// </summary>
		public override unsafe string Version {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.crashlytics.android.answers']/class[@name='Answers']/method[@name='getVersion' and count(parameter)=0]"
			[Register ("getVersion", "()Ljava/lang/String;", "GetGetVersionHandler")]
			get {
				if (id_getVersion == IntPtr.Zero)
					id_getVersion = JNIEnv.GetMethodID (class_ref, "getVersion", "()Ljava/lang/String;");
				if (GetType () == ThresholdType)
					return JNIEnv.GetString (JNIEnv.CallObjectMethod  (Handle, id_getVersion), JniHandleOwnership.TransferLocalRef);
				else
					return JNIEnv.GetString (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getVersion", "()Ljava/lang/String;")), JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Callback delegate for doInBackground, registered for Java peers of subclasses that
		/// override DoInBackground.
		/// </summary>
		static Delegate cb_doInBackground;
#pragma warning disable 0169
		static Delegate GetDoInBackgroundHandler ()
		{
			if (cb_doInBackground == null)
				cb_doInBackground = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_DoInBackground);
			return cb_doInBackground;
		}

		/// <summary>
		/// Called when Java runs doInBackground on a subclass peer. ToLocalJniHandle turns the
		/// managed result into a new local JNI reference that Java receives as the return value.
		/// </summary>
		static IntPtr n_DoInBackground (IntPtr jnienv, IntPtr native__this)
		{
			global::Bindings.AnswersKit.Answers __this = global::Java.Lang.Object.GetObject<global::Bindings.AnswersKit.Answers> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.DoInBackground ());
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID of doInBackground, cached after the first call.
		/// </summary>
		static IntPtr id_doInBackground;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.crashlytics.android.answers']/class[@name='Answers']/method[@name='doInBackground' and count(parameter)=0]"
		[Register ("doInBackground", "()Ljava/lang/Object;", "GetDoInBackgroundHandler")]
		protected override unsafe global::Java.Lang.Object DoInBackground ()
		{
			// Protected override of the Kit member. Whatever Java object comes back is wrapped as
			// a Java.Lang.Object, reusing an existing managed peer where one is registered.
			if (id_doInBackground == IntPtr.Zero)
				id_doInBackground = JNIEnv.GetMethodID (class_ref, "doInBackground", "()Ljava/lang/Object;");
			// Threshold test as in Identifier: a virtual call for an exact Answers, a nonvirtual
			// call to the Java Answers version for a subclass.
			if (GetType () == ThresholdType)
				return global::Java.Lang.Object.GetObject<global::Java.Lang.Object> (JNIEnv.CallObjectMethod  (Handle, id_doInBackground), JniHandleOwnership.TransferLocalRef);
			else
				return global::Java.Lang.Object.GetObject<global::Java.Lang.Object> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "doInBackground", "()Ljava/lang/Object;")), JniHandleOwnership.TransferLocalRef);
		}

		/// <summary>
		/// Each log method below has the same parts: a cached callback delegate, a handler getter
		/// named in Register, a static n_ callback, a cached method ID, and a public virtual
		/// wrapper that calls Java.
		/// </summary>
		static Delegate cb_logAddToCart_Lcom_crashlytics_android_answers_AddToCartEvent_;
#pragma warning disable 0169
		static Delegate GetLogAddToCart_Lcom_crashlytics_android_answers_AddToCartEvent_Handler ()
		{
			if (cb_logAddToCart_Lcom_crashlytics_android_answers_AddToCartEvent_ == null)
				cb_logAddToCart_Lcom_crashlytics_android_answers_AddToCartEvent_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_LogAddToCart_Lcom_crashlytics_android_answers_AddToCartEvent_);
			return cb_logAddToCart_Lcom_crashlytics_android_answers_AddToCartEvent_;
		}

		/// <summary>
		/// The this object and the event argument are both wrapped with DoNotTransfer, because
		/// those JNI references belong to the Java caller. The event then goes to the managed
		/// LogAddToCart, which a subclass may override.
		/// </summary>
		static void n_LogAddToCart_Lcom_crashlytics_android_answers_AddToCartEvent_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Bindings.AnswersKit.Answers __this = global::Java.Lang.Object.GetObject<global::Bindings.AnswersKit.Answers> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Bindings.AnswersKit.AddToCartEvent p0 = global::Java.Lang.Object.GetObject<global::Bindings.AnswersKit.AddToCartEvent> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.LogAddToCart (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID of logAddToCart, shared by every instance and filled on first call.
		/// </summary>
		static IntPtr id_logAddToCart_Lcom_crashlytics_android_answers_AddToCartEvent_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.crashlytics.android.answers']/class[@name='Answers']/method[@name='logAddToCart' and count(parameter)=1 and parameter[1][@type='com.crashlytics.android.answers.AddToCartEvent']]"
		[Register ("logAddToCart", "(Lcom/crashlytics/android/answers/AddToCartEvent;)V", "GetLogAddToCart_Lcom_crashlytics_android_answers_AddToCartEvent_Handler")]
		public virtual unsafe void LogAddToCart (global::Bindings.AnswersKit.AddToCartEvent p0)
		{
			// The JNI signature fixes the parameter type to the Java AddToCartEvent class. If that
			// parameter type changes, the signature must change in this lookup, in the nonvirtual
			// lookup and in the Register attribute, or the lookups and the callback binding will
			// not match.
			if (id_logAddToCart_Lcom_crashlytics_android_answers_AddToCartEvent_ == IntPtr.Zero)
				id_logAddToCart_Lcom_crashlytics_android_answers_AddToCartEvent_ = JNIEnv.GetMethodID (class_ref, "logAddToCart", "(Lcom/crashlytics/android/answers/AddToCartEvent;)V");
			// One JValue slot on the stack holds the single argument. It only has to live until
			// the JNI call returns, and that happens before this method exits.
			JValue* __args = stackalloc JValue [1];
			// JValue(p0) holds p0's Java object reference, so Java receives the same event object
			// and not a copy.
			__args [0] = new JValue (p0);
			// Exact Answers instances call Java virtually. Subclass instances call the Java
			// Answers implementation nonvirtually, so a managed override calling base.LogAddToCart
			// ends in Java instead of calling itself again.
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_logAddToCart_Lcom_crashlytics_android_answers_AddToCartEvent_, __args);
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "logAddToCart", "(Lcom/crashlytics/android/answers/AddToCartEvent;)V"), __args);
		}

		/// <summary>
		/// Callback delegate for logContentView, created on first request from the runtime.
		/// </summary>
		static Delegate cb_logContentView_Lcom_crashlytics_android_answers_ContentViewEvent_;
#pragma warning disable 0169
		static Delegate GetLogContentView_Lcom_crashlytics_android_answers_ContentViewEvent_Handler ()
		{
			if (cb_logContentView_Lcom_crashlytics_android_answers_ContentViewEvent_ == null)
				cb_logContentView_Lcom_crashlytics_android_answers_ContentViewEvent_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_LogContentView_Lcom_crashlytics_android_answers_ContentViewEvent_);
			return cb_logContentView_Lcom_crashlytics_android_answers_ContentViewEvent_;
		}

		/// <summary>
		/// Runs on the thread that made the Java call. The managed LogContentView finishes before
		/// Java's logContentView call returns.
		/// </summary>
		static void n_LogContentView_Lcom_crashlytics_android_answers_ContentViewEvent_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Bindings.AnswersKit.Answers __this = global::Java.Lang.Object.GetObject<global::Bindings.AnswersKit.Answers> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Bindings.AnswersKit.ContentViewEvent p0 = global::Java.Lang.Object.GetObject<global::Bindings.AnswersKit.ContentViewEvent> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.LogContentView (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Static and shared. If two threads race on the first call, both store the same method ID,
		/// since JNI returns one ID per method of a loaded class.
		/// </summary>
		static IntPtr id_logContentView_Lcom_crashlytics_android_answers_ContentViewEvent_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.crashlytics.android.answers']/class[@name='Answers']/method[@name='logContentView' and count(parameter)=1 and parameter[1][@type='com.crashlytics.android.answers.ContentViewEvent']]"
		[Register ("logContentView", "(Lcom/crashlytics/android/answers/ContentViewEvent;)V", "GetLogContentView_Lcom_crashlytics_android_answers_ContentViewEvent_Handler")]
		public virtual unsafe void LogContentView (global::Bindings.AnswersKit.ContentViewEvent p0)
		{
			// Forwards a ContentViewEvent to Java logContentView, packing the event's reference
			// into a one-element argument array.
			if (id_logContentView_Lcom_crashlytics_android_answers_ContentViewEvent_ == IntPtr.Zero)
				id_logContentView_Lcom_crashlytics_android_answers_ContentViewEvent_ = JNIEnv.GetMethodID (class_ref, "logContentView", "(Lcom/crashlytics/android/answers/ContentViewEvent;)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			// Nonvirtual dispatch for subclasses keeps a base call from a managed override pointed
			// at the Java implementation.
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_logContentView_Lcom_crashlytics_android_answers_ContentViewEvent_, __args);
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "logContentView", "(Lcom/crashlytics/android/answers/ContentViewEvent;)V"), __args);
		}

		/// <summary>
		/// Callback delegate for logCustom, kept in a static field so native code can keep calling
		/// it.
		/// </summary>
		static Delegate cb_logCustom_Lcom_crashlytics_android_answers_CustomEvent_;
#pragma warning disable 0169
		/// <summary>
		/// The runtime calls this getter by the name given in the Register attribute below when it
		/// binds native methods for a subclass peer. Renaming the getter means renaming that string
		/// too.
		/// </summary>
		static Delegate GetLogCustom_Lcom_crashlytics_android_answers_CustomEvent_Handler ()
		{
			if (cb_logCustom_Lcom_crashlytics_android_answers_CustomEvent_ == null)
				cb_logCustom_Lcom_crashlytics_android_answers_CustomEvent_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_LogCustom_Lcom_crashlytics_android_answers_CustomEvent_);
			return cb_logCustom_Lcom_crashlytics_android_answers_CustomEvent_;
		}

		/// <summary>
		/// Java-to-managed path for logCustom. It resolves both JNI references to managed wrappers
		/// and calls the possibly overridden LogCustom.
		/// </summary>
		static void n_LogCustom_Lcom_crashlytics_android_answers_CustomEvent_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Bindings.AnswersKit.Answers __this = global::Java.Lang.Object.GetObject<global::Bindings.AnswersKit.Answers> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Bindings.AnswersKit.CustomEvent p0 = global::Java.Lang.Object.GetObject<global::Bindings.AnswersKit.CustomEvent> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.LogCustom (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID of logCustom on the Java Answers class.
		/// </summary>
		static IntPtr id_logCustom_Lcom_crashlytics_android_answers_CustomEvent_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.crashlytics.android.answers']/class[@name='Answers']/method[@name='logCustom' and count(parameter)=1 and parameter[1][@type='com.crashlytics.android.answers.CustomEvent']]"
		[Register ("logCustom", "(Lcom/crashlytics/android/answers/CustomEvent;)V", "GetLogCustom_Lcom_crashlytics_android_answers_CustomEvent_Handler")]
		public virtual unsafe void LogCustom (global::Bindings.AnswersKit.CustomEvent p0)
		{
			// Forwards a CustomEvent to Java logCustom. Any fields set on the event object
			// beforehand travel with it, because only its reference is passed.
			if (id_logCustom_Lcom_crashlytics_android_answers_CustomEvent_ == IntPtr.Zero)
				id_logCustom_Lcom_crashlytics_android_answers_CustomEvent_ = JNIEnv.GetMethodID (class_ref, "logCustom", "(Lcom/crashlytics/android/answers/CustomEvent;)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_logCustom_Lcom_crashlytics_android_answers_CustomEvent_, __args);
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "logCustom", "(Lcom/crashlytics/android/answers/CustomEvent;)V"), __args);
		}

		/// <summary>
		/// Callback delegate for logInvite, built on first request.
		/// </summary>
		static Delegate cb_logInvite_Lcom_crashlytics_android_answers_InviteEvent_;
#pragma warning disable 0169
		static Delegate GetLogInvite_Lcom_crashlytics_android_answers_InviteEvent_Handler ()
		{
			if (cb_logInvite_Lcom_crashlytics_android_answers_InviteEvent_ == null)
				cb_logInvite_Lcom_crashlytics_android_answers_InviteEvent_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_LogInvite_Lcom_crashlytics_android_answers_InviteEvent_);
			return cb_logInvite_Lcom_crashlytics_android_answers_InviteEvent_;
		}

		/// <summary>
		/// Wraps the Java InviteEvent argument as its managed type before calling LogInvite, so
		/// overrides receive a typed event.
		/// </summary>
		static void n_LogInvite_Lcom_crashlytics_android_answers_InviteEvent_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Bindings.AnswersKit.Answers __this = global::Java.Lang.Object.GetObject<global::Bindings.AnswersKit.Answers> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Bindings.AnswersKit.InviteEvent p0 = global::Java.Lang.Object.GetObject<global::Bindings.AnswersKit.InviteEvent> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.LogInvite (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID of logInvite, cached once for all instances.
		/// </summary>
		static IntPtr id_logInvite_Lcom_crashlytics_android_answers_InviteEvent_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.crashlytics.android.answers']/class[@name='Answers']/method[@name='logInvite' and count(parameter)=1 and parameter[1][@type='com.crashlytics.android.answers.InviteEvent']]"
		[Register ("logInvite", "(Lcom/crashlytics/android/answers/InviteEvent;)V", "GetLogInvite_Lcom_crashlytics_android_answers_InviteEvent_Handler")]
		public virtual unsafe void LogInvite (global::Bindings.AnswersKit.InviteEvent p0)
		{
			// Sends an InviteEvent to Java logInvite. The descriptor string must match the Java
			// parameter type exactly, or the method lookup fails.
			if (id_logInvite_Lcom_crashlytics_android_answers_InviteEvent_ == IntPtr.Zero)
				id_logInvite_Lcom_crashlytics_android_answers_InviteEvent_ = JNIEnv.GetMethodID (class_ref, "logInvite", "(Lcom/crashlytics/android/answers/InviteEvent;)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_logInvite_Lcom_crashlytics_android_answers_InviteEvent_, __args);
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "logInvite", "(Lcom/crashlytics/android/answers/InviteEvent;)V"), __args);
		}

		/// <summary>
		/// Callback delegate for logLevelEnd.
		/// </summary>
		static Delegate cb_logLevelEnd_Lcom_crashlytics_android_answers_LevelEndEvent_;
#pragma warning disable 0169
		static Delegate GetLogLevelEnd_Lcom_crashlytics_android_answers_LevelEndEvent_Handler ()
		{
			if (cb_logLevelEnd_Lcom_crashlytics_android_answers_LevelEndEvent_ == null)
				cb_logLevelEnd_Lcom_crashlytics_android_answers_LevelEndEvent_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_LogLevelEnd_Lcom_crashlytics_android_answers_LevelEndEvent_);
			return cb_logLevelEnd_Lcom_crashlytics_android_answers_LevelEndEvent_;
		}

		/// <summary>
		/// Java-to-managed path for logLevelEnd. Neither JNI reference is released here, because
		/// both are owned by the caller.
		/// </summary>
		static void n_LogLevelEnd_Lcom_crashlytics_android_answers_LevelEndEvent_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Bindings.AnswersKit.Answers __this = global::Java.Lang.Object.GetObject<global::Bindings.AnswersKit.Answers> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Bindings.AnswersKit.LevelEndEvent p0 = global::Java.Lang.Object.GetObject<global::Bindings.AnswersKit.LevelEndEvent> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.LogLevelEnd (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID of logLevelEnd, filled on the first call.
		/// </summary>
		static IntPtr id_logLevelEnd_Lcom_crashlytics_android_answers_LevelEndEvent_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.crashlytics.android.answers']/class[@name='Answers']/method[@name='logLevelEnd' and count(parameter)=1 and parameter[1][@type='com.crashlytics.android.answers.LevelEndEvent']]"
		[Register ("logLevelEnd", "(Lcom/crashlytics/android/answers/LevelEndEvent;)V", "GetLogLevelEnd_Lcom_crashlytics_android_answers_LevelEndEvent_Handler")]
		public virtual unsafe void LogLevelEnd (global::Bindings.AnswersKit.LevelEndEvent p0)
		{
			// Sends a LevelEndEvent to Java logLevelEnd, using the usual one-slot argument array
			// and threshold test.
			if (id_logLevelEnd_Lcom_crashlytics_android_answers_LevelEndEvent_ == IntPtr.Zero)
				id_logLevelEnd_Lcom_crashlytics_android_answers_LevelEndEvent_ = JNIEnv.GetMethodID (class_ref, "logLevelEnd", "(Lcom/crashlytics/android/answers/LevelEndEvent;)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_logLevelEnd_Lcom_crashlytics_android_answers_LevelEndEvent_, __args);
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "logLevelEnd", "(Lcom/crashlytics/android/answers/LevelEndEvent;)V"), __args);
		}

		/// <summary>
		/// Callback delegate for logLevelStart.
		/// </summary>
		static Delegate cb_logLevelStart_Lcom_crashlytics_android_answers_LevelStartEvent_;
#pragma warning disable 0169
		/// <summary>
		/// Named in the Register attribute of LogLevelStart. The name must stay in sync with that
		/// string.
		/// </summary>
		static Delegate GetLogLevelStart_Lcom_crashlytics_android_answers_LevelStartEvent_Handler ()
		{
			if (cb_logLevelStart_Lcom_crashlytics_android_answers_LevelStartEvent_ == null)
				cb_logLevelStart_Lcom_crashlytics_android_answers_LevelStartEvent_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_LogLevelStart_Lcom_crashlytics_android_answers_LevelStartEvent_);
			return cb_logLevelStart_Lcom_crashlytics_android_answers_LevelStartEvent_;
		}

		/// <summary>
		/// Java-to-managed path for logLevelStart. It calls the managed override with the wrapped
		/// LevelStartEvent.
		/// </summary>
		static void n_LogLevelStart_Lcom_crashlytics_android_answers_LevelStartEvent_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Bindings.AnswersKit.Answers __this = global::Java.Lang.Object.GetObject<global::Bindings.AnswersKit.Answers> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Bindings.AnswersKit.LevelStartEvent p0 = global::Java.Lang.Object.GetObject<global::Bindings.AnswersKit.LevelStartEvent> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.LogLevelStart (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID of logLevelStart, shared and cached.
		/// </summary>
		static IntPtr id_logLevelStart_Lcom_crashlytics_android_answers_LevelStartEvent_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.crashlytics.android.answers']/class[@name='Answers']/method[@name='logLevelStart' and count(parameter)=1 and parameter[1][@type='com.crashlytics.android.answers.LevelStartEvent']]"
		[Register ("logLevelStart", "(Lcom/crashlytics/android/answers/LevelStartEvent;)V", "GetLogLevelStart_Lcom_crashlytics_android_answers_LevelStartEvent_Handler")]
		public virtual unsafe void LogLevelStart (global::Bindings.AnswersKit.LevelStartEvent p0)
		{
			// Sends a LevelStartEvent to Java logLevelStart. The subclass path looks its method ID
			// up again on each call instead of using this cache.
			if (id_logLevelStart_Lcom_crashlytics_android_answers_LevelStartEvent_ == IntPtr.Zero)
				id_logLevelStart_Lcom_crashlytics_android_answers_LevelStartEvent_ = JNIEnv.GetMethodID (class_ref, "logLevelStart", "(Lcom/crashlytics/android/answers/LevelStartEvent;)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_logLevelStart_Lcom_crashlytics_android_answers_LevelStartEvent_, __args);
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "logLevelStart", "(Lcom/crashlytics/android/answers/LevelStartEvent;)V"), __args);
		}

		/// <summary>
		/// Callback delegate for logLogin.
		/// </summary>
		static Delegate cb_logLogin_Lcom_crashlytics_android_answers_LoginEvent_;
#pragma warning disable 0169
		static Delegate GetLogLogin_Lcom_crashlytics_android_answers_LoginEvent_Handler ()
		{
			if (cb_logLogin_Lcom_crashlytics_android_answers_LoginEvent_ == null)
				cb_logLogin_Lcom_crashlytics_android_answers_LoginEvent_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_LogLogin_Lcom_crashlytics_android_answers_LoginEvent_);
			return cb_logLogin_Lcom_crashlytics_android_answers_LoginEvent_;
		}

		/// <summary>
		/// Java-to-managed path for logLogin. GetObject returns the existing managed peer when the
		/// Java object already has one.
		/// </summary>
		static void n_LogLogin_Lcom_crashlytics_android_answers_LoginEvent_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Bindings.AnswersKit.Answers __this = global::Java.Lang.Object.GetObject<global::Bindings.AnswersKit.Answers> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Bindings.AnswersKit.LoginEvent p0 = global::Java.Lang.Object.GetObject<global::Bindings.AnswersKit.LoginEvent> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.LogLogin (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID of logLogin, resolved on first use.
		/// </summary>
		static IntPtr id_logLogin_Lcom_crashlytics_android_answers_LoginEvent_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.crashlytics.android.answers']/class[@name='Answers']/method[@name='logLogin' and count(parameter)=1 and parameter[1][@type='com.crashlytics.android.answers.LoginEvent']]"
		[Register ("logLogin", "(Lcom/crashlytics/android/answers/LoginEvent;)V", "GetLogLogin_Lcom_crashlytics_android_answers_LoginEvent_Handler")]
		public virtual unsafe void LogLogin (global::Bindings.AnswersKit.LoginEvent p0)
		{
			// Sends a LoginEvent to Java logLogin with the same dispatch choice as the other log
			// methods.
			if (id_logLogin_Lcom_crashlytics_android_answers_LoginEvent_ == IntPtr.Zero)
				id_logLogin_Lcom_crashlytics_android_answers_LoginEvent_ = JNIEnv.GetMethodID (class_ref, "logLogin", "(Lcom/crashlytics/android/answers/LoginEvent;)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_logLogin_Lcom_crashlytics_android_answers_LoginEvent_, __args);
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "logLogin", "(Lcom/crashlytics/android/answers/LoginEvent;)V"), __args);
		}

		/// <summary>
		/// Callback delegate for logPurchase.
		/// </summary>
		static Delegate cb_logPurchase_Lcom_crashlytics_android_answers_PurchaseEvent_;
#pragma warning disable 0169
		static Delegate GetLogPurchase_Lcom_crashlytics_android_answers_PurchaseEvent_Handler ()
		{
			if (cb_logPurchase_Lcom_crashlytics_android_answers_PurchaseEvent_ == null)
				cb_logPurchase_Lcom_crashlytics_android_answers_PurchaseEvent_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_LogPurchase_Lcom_crashlytics_android_answers_PurchaseEvent_);
			return cb_logPurchase_Lcom_crashlytics_android_answers_PurchaseEvent_;
		}

		/// <summary>
		/// Java-to-managed path for logPurchase. It forwards the wrapped PurchaseEvent to the
		/// managed method.
		/// </summary>
		static void n_LogPurchase_Lcom_crashlytics_android_answers_PurchaseEvent_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Bindings.AnswersKit.Answers __this = global::Java.Lang.Object.GetObject<global::Bindings.AnswersKit.Answers> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Bindings.AnswersKit.PurchaseEvent p0 = global::Java.Lang.Object.GetObject<global::Bindings.AnswersKit.PurchaseEvent> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.LogPurchase (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID of logPurchase, cached for all instances.
		/// </summary>
		static IntPtr id_logPurchase_Lcom_crashlytics_android_answers_PurchaseEvent_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.crashlytics.android.answers']/class[@name='Answers']/method[@name='logPurchase' and count(parameter)=1 and parameter[1][@type='com.crashlytics.android.answers.PurchaseEvent']]"
		[Register ("logPurchase", "(Lcom/crashlytics/android/answers/PurchaseEvent;)V", "GetLogPurchase_Lcom_crashlytics_android_answers_PurchaseEvent_Handler")]
		public virtual unsafe void LogPurchase (global::Bindings.AnswersKit.PurchaseEvent p0)
		{
			// Sends a PurchaseEvent to Java logPurchase. Only the reference crosses JNI, and the
			// stack argument slot is freed when this method returns.
			if (id_logPurchase_Lcom_crashlytics_android_answers_PurchaseEvent_ == IntPtr.Zero)
				id_logPurchase_Lcom_crashlytics_android_answers_PurchaseEvent_ = JNIEnv.GetMethodID (class_ref, "logPurchase", "(Lcom/crashlytics/android/answers/PurchaseEvent;)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_logPurchase_Lcom_crashlytics_android_answers_PurchaseEvent_, __args);
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "logPurchase", "(Lcom/crashlytics/android/answers/PurchaseEvent;)V"), __args);
		}

		/// <summary>
		/// Callback delegate for logRating.
		/// </summary>
		static Delegate cb_logRating_Lcom_crashlytics_android_answers_RatingEvent_;
#pragma warning disable 0169
		static Delegate GetLogRating_Lcom_crashlytics_android_answers_RatingEvent_Handler ()
		{
			if (cb_logRating_Lcom_crashlytics_android_answers_RatingEvent_ == null)
				cb_logRating_Lcom_crashlytics_android_answers_RatingEvent_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_LogRating_Lcom_crashlytics_android_answers_RatingEvent_);
			return cb_logRating_Lcom_crashlytics_android_answers_RatingEvent_;
		}

		/// <summary>
		/// Java-to-managed path for logRating. It wraps the caller's references without owning
		/// them.
		/// </summary>
		static void n_LogRating_Lcom_crashlytics_android_answers_RatingEvent_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Bindings.AnswersKit.Answers __this = global::Java.Lang.Object.GetObject<global::Bindings.AnswersKit.Answers> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Bindings.AnswersKit.RatingEvent p0 = global::Java.Lang.Object.GetObject<global::Bindings.AnswersKit.RatingEvent> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.LogRating (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID of logRating, filled on first call.
		/// </summary>
		static IntPtr id_logRating_Lcom_crashlytics_android_answers_RatingEvent_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.crashlytics.android.answers']/class[@name='Answers']/method[@name='logRating' and count(parameter)=1 and parameter[1][@type='com.crashlytics.android.answers.RatingEvent']]"
		[Register ("logRating", "(Lcom/crashlytics/android/answers/RatingEvent;)V", "GetLogRating_Lcom_crashlytics_android_answers_RatingEvent_Handler")]
		public virtual unsafe void LogRating (global::Bindings.AnswersKit.RatingEvent p0)
		{
			// Sends a RatingEvent to Java logRating using the cached method ID or, for subclasses,
			// a fresh nonvirtual lookup.
			if (id_logRating_Lcom_crashlytics_android_answers_RatingEvent_ == IntPtr.Zero)
				id_logRating_Lcom_crashlytics_android_answers_RatingEvent_ = JNIEnv.GetMethodID (class_ref, "logRating", "(Lcom/crashlytics/android/answers/RatingEvent;)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_logRating_Lcom_crashlytics_android_answers_RatingEvent_, __args);
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "logRating", "(Lcom/crashlytics/android/answers/RatingEvent;)V"), __args);
		}

		/// <summary>
		/// Callback delegate for logSearch.
		/// </summary>
		static Delegate cb_logSearch_Lcom_crashlytics_android_answers_SearchEvent_;
#pragma warning disable 0169
		static Delegate GetLogSearch_Lcom_crashlytics_android_answers_SearchEvent_Handler ()
		{
			if (cb_logSearch_Lcom_crashlytics_android_answers_SearchEvent_ == null)
				cb_logSearch_Lcom_crashlytics_android_answers_SearchEvent_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_LogSearch_Lcom_crashlytics_android_answers_SearchEvent_);
			return cb_logSearch_Lcom_crashlytics_android_answers_SearchEvent_;
		}

		/// <summary>
		/// Java-to-managed path for logSearch. It calls LogSearch on the managed peer of
		/// native__this.
		/// </summary>
		static void n_LogSearch_Lcom_crashlytics_android_answers_SearchEvent_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Bindings.AnswersKit.Answers __this = global::Java.Lang.Object.GetObject<global::Bindings.AnswersKit.Answers> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Bindings.AnswersKit.SearchEvent p0 = global::Java.Lang.Object.GetObject<global::Bindings.AnswersKit.SearchEvent> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.LogSearch (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID of logSearch, shared by all instances.
		/// </summary>
		static IntPtr id_logSearch_Lcom_crashlytics_android_answers_SearchEvent_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.crashlytics.android.answers']/class[@name='Answers']/method[@name='logSearch' and count(parameter)=1 and parameter[1][@type='com.crashlytics.android.answers.SearchEvent']]"
		[Register ("logSearch", "(Lcom/crashlytics/android/answers/SearchEvent;)V", "GetLogSearch_Lcom_crashlytics_android_answers_SearchEvent_Handler")]
		public virtual unsafe void LogSearch (global::Bindings.AnswersKit.SearchEvent p0)
		{
			// Sends a SearchEvent to Java logSearch with the one-argument JValue pattern.
			if (id_logSearch_Lcom_crashlytics_android_answers_SearchEvent_ == IntPtr.Zero)
				id_logSearch_Lcom_crashlytics_android_answers_SearchEvent_ = JNIEnv.GetMethodID (class_ref, "logSearch", "(Lcom/crashlytics/android/answers/SearchEvent;)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_logSearch_Lcom_crashlytics_android_answers_SearchEvent_, __args);
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "logSearch", "(Lcom/crashlytics/android/answers/SearchEvent;)V"), __args);
		}

		/// <summary>
		/// Callback delegate for logShare.
		/// </summary>
		static Delegate cb_logShare_Lcom_crashlytics_android_answers_ShareEvent_;
#pragma warning disable 0169
		static Delegate GetLogShare_Lcom_crashlytics_android_answers_ShareEvent_Handler ()
		{
			if (cb_logShare_Lcom_crashlytics_android_answers_ShareEvent_ == null)
				cb_logShare_Lcom_crashlytics_android_answers_ShareEvent_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_LogShare_Lcom_crashlytics_android_answers_ShareEvent_);
			return cb_logShare_Lcom_crashlytics_android_answers_ShareEvent_;
		}

		/// <summary>
		/// Java-to-managed path for logShare. It wraps the ShareEvent and calls the managed method.
		/// </summary>
		static void n_LogShare_Lcom_crashlytics_android_answers_ShareEvent_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Bindings.AnswersKit.Answers __this = global::Java.Lang.Object.GetObject<global::Bindings.AnswersKit.Answers> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Bindings.AnswersKit.ShareEvent p0 = global::Java.Lang.Object.GetObject<global::Bindings.AnswersKit.ShareEvent> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.LogShare (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID of logShare, resolved once.
		/// </summary>
		static IntPtr id_logShare_Lcom_crashlytics_android_answers_ShareEvent_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.crashlytics.android.answers']/class[@name='Answers']/method[@name='logShare' and count(parameter)=1 and parameter[1][@type='com.crashlytics.android.answers.ShareEvent']]"
		[Register ("logShare", "(Lcom/crashlytics/android/answers/ShareEvent;)V", "GetLogShare_Lcom_crashlytics_android_answers_ShareEvent_Handler")]
		public virtual unsafe void LogShare (global::Bindings.AnswersKit.ShareEvent p0)
		{
			// Sends a ShareEvent to Java logShare. Virtual for an exact Answers, nonvirtual for
			// subclasses.
			if (id_logShare_Lcom_crashlytics_android_answers_ShareEvent_ == IntPtr.Zero)
				id_logShare_Lcom_crashlytics_android_answers_ShareEvent_ = JNIEnv.GetMethodID (class_ref, "logShare", "(Lcom/crashlytics/android/answers/ShareEvent;)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_logShare_Lcom_crashlytics_android_answers_ShareEvent_, __args);
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "logShare", "(Lcom/crashlytics/android/answers/ShareEvent;)V"), __args);
		}

		/// <summary>
		/// Callback delegate for logSignUp.
		/// </summary>
		static Delegate cb_logSignUp_Lcom_crashlytics_android_answers_SignUpEvent_;
#pragma warning disable 0169
		static Delegate GetLogSignUp_Lcom_crashlytics_android_answers_SignUpEvent_Handler ()
		{
			if (cb_logSignUp_Lcom_crashlytics_android_answers_SignUpEvent_ == null)
				cb_logSignUp_Lcom_crashlytics_android_answers_SignUpEvent_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_LogSignUp_Lcom_crashlytics_android_answers_SignUpEvent_);
			return cb_logSignUp_Lcom_crashlytics_android_answers_SignUpEvent_;
		}

		/// <summary>
		/// Java-to-managed path for logSignUp. Both references are borrowed, hence DoNotTransfer.
		/// </summary>
		static void n_LogSignUp_Lcom_crashlytics_android_answers_SignUpEvent_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Bindings.AnswersKit.Answers __this = global::Java.Lang.Object.GetObject<global::Bindings.AnswersKit.Answers> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Bindings.AnswersKit.SignUpEvent p0 = global::Java.Lang.Object.GetObject<global::Bindings.AnswersKit.SignUpEvent> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.LogSignUp (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID of logSignUp, cached after first lookup.
		/// </summary>
		static IntPtr id_logSignUp_Lcom_crashlytics_android_answers_SignUpEvent_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.crashlytics.android.answers']/class[@name='Answers']/method[@name='logSignUp' and count(parameter)=1 and parameter[1][@type='com.crashlytics.android.answers.SignUpEvent']]"
		[Register ("logSignUp", "(Lcom/crashlytics/android/answers/SignUpEvent;)V", "GetLogSignUp_Lcom_crashlytics_android_answers_SignUpEvent_Handler")]
		public virtual unsafe void LogSignUp (global::Bindings.AnswersKit.SignUpEvent p0)
		{
			// Sends a SignUpEvent to Java logSignUp. The JNI descriptor and the Register attribute
			// name the same method and must agree.
			if (id_logSignUp_Lcom_crashlytics_android_answers_SignUpEvent_ == IntPtr.Zero)
				id_logSignUp_Lcom_crashlytics_android_answers_SignUpEvent_ = JNIEnv.GetMethodID (class_ref, "logSignUp", "(Lcom/crashlytics/android/answers/SignUpEvent;)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_logSignUp_Lcom_crashlytics_android_answers_SignUpEvent_, __args);
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "logSignUp", "(Lcom/crashlytics/android/answers/SignUpEvent;)V"), __args);
		}

		/// <summary>
		/// Callback delegate for logStartCheckout.
		/// </summary>
		static Delegate cb_logStartCheckout_Lcom_crashlytics_android_answers_StartCheckoutEvent_;
#pragma warning disable 0169
		static Delegate GetLogStartCheckout_Lcom_crashlytics_android_answers_StartCheckoutEvent_Handler ()
		{
			if (cb_logStartCheckout_Lcom_crashlytics_android_answers_StartCheckoutEvent_ == null)
				cb_logStartCheckout_Lcom_crashlytics_android_answers_StartCheckoutEvent_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_LogStartCheckout_Lcom_crashlytics_android_answers_StartCheckoutEvent_);
			return cb_logStartCheckout_Lcom_crashlytics_android_answers_StartCheckoutEvent_;
		}

		/// <summary>
		/// Java-to-managed path for logStartCheckout. It passes the wrapped StartCheckoutEvent to
		/// the managed override.
		/// </summary>
		static void n_LogStartCheckout_Lcom_crashlytics_android_answers_StartCheckoutEvent_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Bindings.AnswersKit.Answers __this = global::Java.Lang.Object.GetObject<global::Bindings.AnswersKit.Answers> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Bindings.AnswersKit.StartCheckoutEvent p0 = global::Java.Lang.Object.GetObject<global::Bindings.AnswersKit.StartCheckoutEvent> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.LogStartCheckout (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID of logStartCheckout, shared and lazily filled.
		/// </summary>
		static IntPtr id_logStartCheckout_Lcom_crashlytics_android_answers_StartCheckoutEvent_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.crashlytics.android.answers']/class[@name='Answers']/method[@name='logStartCheckout' and count(parameter)=1 and parameter[1][@type='com.crashlytics.android.answers.StartCheckoutEvent']]"
		[Register ("logStartCheckout", "(Lcom/crashlytics/android/answers/StartCheckoutEvent;)V", "GetLogStartCheckout_Lcom_crashlytics_android_answers_StartCheckoutEvent_Handler")]
		public virtual unsafe void LogStartCheckout (global::Bindings.AnswersKit.StartCheckoutEvent p0)
		{
			// Sends a StartCheckoutEvent to Java logStartCheckout with the same threshold-based
			// dispatch.
			if (id_logStartCheckout_Lcom_crashlytics_android_answers_StartCheckoutEvent_ == IntPtr.Zero)
				id_logStartCheckout_Lcom_crashlytics_android_answers_StartCheckoutEvent_ = JNIEnv.GetMethodID (class_ref, "logStartCheckout", "(Lcom/crashlytics/android/answers/StartCheckoutEvent;)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_logStartCheckout_Lcom_crashlytics_android_answers_StartCheckoutEvent_, __args);
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "logStartCheckout", "(Lcom/crashlytics/android/answers/StartCheckoutEvent;)V"), __args);
		}

		/// <summary>
		/// Java has two onException overloads that differ only in parameter type. Each gets its own
		/// delegate, callback and ID field, with the parameter's JNI type spelled into the field
		/// name to keep them apart.
		/// </summary>
		static Delegate cb_onException_Lio_fabric_sdk_android_services_common_Crash_FatalException_;
#pragma warning disable 0169
		static Delegate GetOnException_Lio_fabric_sdk_android_services_common_Crash_FatalException_Handler ()
		{
			if (cb_onException_Lio_fabric_sdk_android_services_common_Crash_FatalException_ == null)
				cb_onException_Lio_fabric_sdk_android_services_common_Crash_FatalException_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_OnException_Lio_fabric_sdk_android_services_common_Crash_FatalException_);
			return cb_onException_Lio_fabric_sdk_android_services_common_Crash_FatalException_;
		}

		/// <summary>
		/// Java-to-managed path for the FatalException overload. The argument is wrapped as
		/// FatalException, so C# overload resolution calls the matching OnException.
		/// </summary>
		static void n_OnException_Lio_fabric_sdk_android_services_common_Crash_FatalException_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Bindings.AnswersKit.Answers __this = global::Java.Lang.Object.GetObject<global::Bindings.AnswersKit.Answers> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Bindings.FabricSdk.Services.Common.Crash.FatalException p0 = global::Java.Lang.Object.GetObject<global::Bindings.FabricSdk.Services.Common.Crash.FatalException> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.OnException (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID of the FatalException overload of onException. It is cached apart from the
		/// LoggedException overload's ID because the signatures differ.
		/// </summary>
		static IntPtr id_onException_Lio_fabric_sdk_android_services_common_Crash_FatalException_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.crashlytics.android.answers']/class[@name='Answers']/method[@name='onException' and count(parameter)=1 and parameter[1][@type='io.fabric.sdk.android.services.common.Crash.FatalException']]"
		[Register ("onException", "(Lio/fabric/sdk/android/services/common/Crash$FatalException;)V", "GetOnException_Lio_fabric_sdk_android_services_common_Crash_FatalException_Handler")]
		public virtual unsafe void OnException (global::Bindings.FabricSdk.Services.Common.Crash.FatalException p0)
		{
			// Crash$FatalException in the signature is the JNI spelling of the nested class
			// FatalException inside Crash. Writing a dot there would not match the Java method.
			if (id_onException_Lio_fabric_sdk_android_services_common_Crash_FatalException_ == IntPtr.Zero)
				id_onException_Lio_fabric_sdk_android_services_common_Crash_FatalException_ = JNIEnv.GetMethodID (class_ref, "onException", "(Lio/fabric/sdk/android/services/common/Crash$FatalException;)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_onException_Lio_fabric_sdk_android_services_common_Crash_FatalException_, __args);
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "onException", "(Lio/fabric/sdk/android/services/common/Crash$FatalException;)V"), __args);
		}

		/// <summary>
		/// Callback delegate for the LoggedException overload of onException.
		/// </summary>
		static Delegate cb_onException_Lio_fabric_sdk_android_services_common_Crash_LoggedException_;
#pragma warning disable 0169
		static Delegate GetOnException_Lio_fabric_sdk_android_services_common_Crash_LoggedException_Handler ()
		{
			if (cb_onException_Lio_fabric_sdk_android_services_common_Crash_LoggedException_ == null)
				cb_onException_Lio_fabric_sdk_android_services_common_Crash_LoggedException_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_OnException_Lio_fabric_sdk_android_services_common_Crash_LoggedException_);
			return cb_onException_Lio_fabric_sdk_android_services_common_Crash_LoggedException_;
		}

		/// <summary>
		/// Java-to-managed path for the LoggedException overload. Typing the wrapped argument as
		/// LoggedException selects the second OnException overload.
		/// </summary>
		static void n_OnException_Lio_fabric_sdk_android_services_common_Crash_LoggedException_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Bindings.AnswersKit.Answers __this = global::Java.Lang.Object.GetObject<global::Bindings.AnswersKit.Answers> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Bindings.FabricSdk.Services.Common.Crash.LoggedException p0 = global::Java.Lang.Object.GetObject<global::Bindings.FabricSdk.Services.Common.Crash.LoggedException> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.OnException (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID of the LoggedException overload, resolved from its own signature.
		/// </summary>
		static IntPtr id_onException_Lio_fabric_sdk_android_services_common_Crash_LoggedException_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.crashlytics.android.answers']/class[@name='Answers']/method[@name='onException' and count(parameter)=1 and parameter[1][@type='io.fabric.sdk.android.services.common.Crash.LoggedException']]"
		[Register ("onException", "(Lio/fabric/sdk/android/services/common/Crash$LoggedException;)V", "GetOnException_Lio_fabric_sdk_android_services_common_Crash_LoggedException_Handler")]
		public virtual unsafe void OnException (global::Bindings.FabricSdk.Services.Common.Crash.LoggedException p0)
		{
			// Forwards a LoggedException to the matching Java overload. Which overload runs is
			// decided by the argument's static C# type at the call site, not by its runtime type.
			if (id_onException_Lio_fabric_sdk_android_services_common_Crash_LoggedException_ == IntPtr.Zero)
				id_onException_Lio_fabric_sdk_android_services_common_Crash_LoggedException_ = JNIEnv.GetMethodID (class_ref, "onException", "(Lio/fabric/sdk/android/services/common/Crash$LoggedException;)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_onException_Lio_fabric_sdk_android_services_common_Crash_LoggedException_, __args);
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "onException", "(Lio/fabric/sdk/android/services/common/Crash$LoggedException;)V"), __args);
		}
	}
}
