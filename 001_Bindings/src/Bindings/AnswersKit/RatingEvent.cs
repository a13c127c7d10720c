/*
 * Lets C# code create a Java rating event through JNI and set its content id, name, type and
 * integer rating. Each setter returns the wrapped Java result for chaining. The string setters
 * turn their argument into a temporary Java string and delete it in a finally block; PutRating
 * passes its int directly. Each setter caches a method ID in a static field and, for managed
 * subclasses, calls the bound Java method nonvirtually through ThresholdClass. Calls from Java
 * enter n_ callbacks, which wrap the receiver, convert the argument and call the virtual setter.
 */
using System;
using Android.Runtime;


namespace Bindings.AnswersKit {

	// Metadata.xml XPath class reference: path="/api/package[@name='com.crashlytics.android.answers']/class[@name='RatingEvent']"
	[global::Android.Runtime.Register ("com/crashlytics/android/answers/RatingEvent", DoNotGenerateAcw=true)]
	public partial class RatingEvent : global::Bindings.AnswersKit.PredefinedEvent {

		/// <summary>
		/// Class reference filled by FindClass on first use and reused afterwards; new hides the
		/// base member so this type resolves its own Java class.
		/// </summary>
		internal static new IntPtr java_class_handle;
		internal static new IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/crashlytics/android/answers/RatingEvent", ref java_class_handle);
			}
		}

		/// <summary>
		/// Compared against GetType() in the setters: a match means a plain RatingEvent and a
		/// virtual call, otherwise a nonvirtual call on this class.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (RatingEvent); }
		}

		/// <summary>
		/// Runtime path for wrapping a Java object that already exists; transfer says who owns the
		/// passed reference.
		/// </summary>
		protected RatingEvent (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		static IntPtr id_ctor;
		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.crashlytics.android.answers']/class[@name='RatingEvent']/constructor[@name='RatingEvent' and count(parameter)=0]"
		[global::Android.Runtime.Register (".ctor", "()V", "")]
		public unsafe RatingEvent () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Nothing is created when a handle already backs this wrapper.
			if (Handle != IntPtr.Zero)
				return;

			// For a managed subclass, the Java object is created from the subclass's own type with
			// signature ()V instead of from class_ref. Its local reference is handed to SetHandle
			// before the finish call completes construction.
			if (GetType () != typeof (RatingEvent)) {
				SetHandle (
						JNIEnv.StartCreateInstance (GetType (), "()V"),
						JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, "()V");
				return;
			}

			// Only the exact RatingEvent type uses the cached no-argument constructor ID.
			if (id_ctor == IntPtr.Zero)
				id_ctor = JNIEnv.GetMethodID (class_ref, "<init>", "()V");
			SetHandle (
					JNIEnv.StartCreateInstance (class_ref, id_ctor),
					JniHandleOwnership.TransferLocalRef);
			JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor);
		}

		/// <summary>
		/// Lazily built delegate for putContentId, reused across calls from Java.
		/// </summary>
		static Delegate? cb_putContentId_Ljava_lang_String_;
#pragma warning disable 0169
		/// <summary>
		/// The Register attribute on PutContentId names this method as its connector, so the
		/// runtime gets the callback delegate from here.
		/// </summary>
		static Delegate GetPutContentId_Ljava_lang_String_Handler ()
		{
			if (cb_putContentId_Ljava_lang_String_ == null)
				cb_putContentId_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_PutContentId_Ljava_lang_String_);
			return cb_putContentId_Ljava_lang_String_;
		}

		/// <summary>
		/// Handles putContentId called from Java. The receiver is wrapped and the Java string
		/// copied into a C# string, both with DoNotTransfer, since the references stay owned by the
		/// JNI call. The virtual call lets a managed override answer, and the result goes back as a
		/// new local reference.
		/// </summary>
		static IntPtr n_PutContentId_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Bindings.AnswersKit.RatingEvent> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.PutContentId (p0));
		}
#pragma warning restore 0169

		static IntPtr id_putContentId_Ljava_lang_String_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.crashlytics.android.answers']/class[@name='RatingEvent']/method[@name='putContentId' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("putContentId", "(Ljava/lang/String;)Lcom/crashlytics/android/answers/RatingEvent;", "GetPutContentId_Ljava_lang_String_Handler")]
		public virtual unsafe global::Bindings.AnswersKit.RatingEvent? PutContentId (string? p0)
		{
			// The ID comes from class_ref and is cached; zero means no call has looked it up yet.
			if (id_putContentId_Ljava_lang_String_ == IntPtr.Zero)
				id_putContentId_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "putContentId", "(Ljava/lang/String;)Lcom/crashlytics/android/answers/RatingEvent;");
			// Local reference to a new Java string, deleted in finally below so it is released
			// even when the Java call throws.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			try {
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (native_p0);
				global::Bindings.AnswersKit.RatingEvent __result;
				// Example: for new RatingEvent(), GetType() == typeof(RatingEvent), so the cached
				// ID is used. For a managed subclass the test fails, so the ID is looked up again
				// on ThresholdClass at every call and called nonvirtually, reaching the Java
				// method this class binds.
				if (GetType () == ThresholdType)
					__result = global::Java.Lang.Object.GetObject<global::Bindings.AnswersKit.RatingEvent> (JNIEnv.CallObjectMethod  (Handle, id_putContentId_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef)!;
				else
					__result = global::Java.Lang.Object.GetObject<global::Bindings.AnswersKit.RatingEvent> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "putContentId", "(Ljava/lang/String;)Lcom/crashlytics/android/answers/RatingEvent;"), __args), JniHandleOwnership.TransferLocalRef)!;
				// The wrapper takes ownership of the local reference Java returned.
				return __result;
			} finally {
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

		static Delegate? cb_putContentName_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetPutContentName_Ljava_lang_String_Handler ()
		{
			if (cb_putContentName_Ljava_lang_String_ == null)
				cb_putContentName_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_PutContentName_Ljava_lang_String_);
			return cb_putContentName_Ljava_lang_String_;
		}

		static IntPtr n_PutContentName_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Bindings.AnswersKit.RatingEvent> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.PutContentName (p0));
		}
#pragma warning restore 0169

		static IntPtr id_putContentName_Ljava_lang_String_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.crashlytics.android.answers']/class[@name='RatingEvent']/method[@name='putContentName' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("putContentName", "(Ljava/lang/String;)Lcom/crashlytics/android/answers/RatingEvent;", "GetPutContentName_Ljava_lang_String_Handler")]
		public virtual unsafe global::Bindings.AnswersKit.RatingEvent? PutContentName (string? p0)
		{
			if (id_putContentName_Ljava_lang_String_ == IntPtr.Zero)
				id_putContentName_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "putContentName", "(Ljava/lang/String;)Lcom/crashlytics/android/answers/RatingEvent;");
			// putContentName repeats the putContentId pattern, including freeing this temporary
			// string.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			try {
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (native_p0);
				global::Bindings.AnswersKit.RatingEvent __result;
				if (GetType () == ThresholdType)
					__result = global::Java.Lang.Object.GetObject<global::Bindings.AnswersKit.RatingEvent> (JNIEnv.CallObjectMethod  (Handle, id_putContentName_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef)!;
				else
					__result = global::Java.Lang.Object.GetObject<global::Bindings.AnswersKit.RatingEvent> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "putContentName", "(Ljava/lang/String;)Lcom/crashlytics/android/answers/RatingEvent;"), __args), JniHandleOwnership.TransferLocalRef)!;
				return __result;
			} finally {
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

		static Delegate? cb_putContentType_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetPutContentType_Ljava_lang_String_Handler ()
		{
			if (cb_putContentType_Ljava_lang_String_ == null)
				cb_putContentType_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_PutContentType_Ljava_lang_String_);
			return cb_putContentType_Ljava_lang_String_;
		}

		static IntPtr n_PutContentType_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Bindings.AnswersKit.RatingEvent> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.PutContentType (p0));
		}
#pragma warning restore 0169

		static IntPtr id_putContentType_Ljava_lang_String_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.crashlytics.android.answers']/class[@name='RatingEvent']/method[@name='putContentType' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("putContentType", "(Ljava/lang/String;)Lcom/crashlytics/android/answers/RatingEvent;", "GetPutContentType_Ljava_lang_String_Handler")]
		public virtual unsafe global::Bindings.AnswersKit.RatingEvent? PutContentType (string? p0)
		{
			if (id_putContentType_Ljava_lang_String_ == IntPtr.Zero)
				id_putContentType_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "putContentType", "(Ljava/lang/String;)Lcom/crashlytics/android/answers/RatingEvent;");
			// putContentType uses the same temporary-string handling.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			try {
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (native_p0);
				global::Bindings.AnswersKit.RatingEvent __result;
				if (GetType () == ThresholdType)
					__result = global::Java.Lang.Object.GetObject<global::Bindings.AnswersKit.RatingEvent> (JNIEnv.CallObjectMethod  (Handle, id_putContentType_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef)!;
				else
					__result = global::Java.Lang.Object.GetObject<global::Bindings.AnswersKit.RatingEvent> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "putContentType", "(Ljava/lang/String;)Lcom/crashlytics/android/answers/RatingEvent;"), __args), JniHandleOwnership.TransferLocalRef)!;
				return __result;
			} finally {
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

		/// <summary>
		/// Cached delegate for putRating; unlike the string setters, its callback signature carries
		/// the int as a plain value.
		/// </summary>
		static Delegate? cb_putRating_I;
#pragma warning disable 0169
		static Delegate GetPutRating_IHandler ()
		{
			if (cb_putRating_I == null)
				cb_putRating_I = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int, IntPtr>) n_PutRating_I);
			return cb_putRating_I;
		}

		/// <summary>
		/// The int arrives by value, so only the receiver is wrapped before the virtual PutRating
		/// runs.
		/// </summary>
		static IntPtr n_PutRating_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Bindings.AnswersKit.RatingEvent> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.ToLocalJniHandle (__this.PutRating (p0));
		}
#pragma warning restore 0169

		static IntPtr id_putRating_I;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.crashlytics.android.answers']/class[@name='RatingEvent']/method[@name='putRating' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("putRating", "(I)Lcom/crashlytics/android/answers/RatingEvent;", "GetPutRating_IHandler")]
		public virtual unsafe global::Bindings.AnswersKit.RatingEvent? PutRating (int p0)
		{
			if (id_putRating_I == IntPtr.Zero)
				id_putRating_I = JNIEnv.GetMethodID (class_ref, "putRating", "(I)Lcom/crashlytics/android/answers/RatingEvent;");
			// The int goes straight into the JValue; no Java object is created or freed.
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			// Same threshold choice as the string setters, with each branch returning its wrapped
			// result directly.
			if (GetType () == ThresholdType)
				return global::Java.Lang.Object.GetObject<global::Bindings.AnswersKit.RatingEvent> (JNIEnv.CallObjectMethod  (Handle, id_putRating_I, __args), JniHandleOwnership.TransferLocalRef);
			else
				return global::Java.Lang.Object.GetObject<global::Bindings.AnswersKit.RatingEvent> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "putRating", "(I)Lcom/crashlytics/android/answers/RatingEvent;"), __args), JniHandleOwnership.TransferLocalRef)!;
		}

	}
}
