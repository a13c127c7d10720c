/*
 * Lets C# code create a Java purchase event through JNI and set its currency, item id, name,
 * price, type and success flag. Each setter returns the wrapped Java result, so calls can chain.
 * Each setter caches its JNI method ID in a static field on first use, packs its argument into a
 * stack-allocated JValue, calls the Java method on Handle and wraps the result. Managed subclasses
 * reach the bound Java method nonvirtually through ThresholdClass. Calls starting in Java enter an
 * n_ callback, which wraps the receiver and argument and calls the virtual setter, so a managed
 * override runs.
 */
using System;
using Android.Runtime;


namespace Bindings.AnswersKit {

	// Metadata.xml XPath class reference: path="/api/package[@name='com.crashlytics.android.answers']/class[@name='PurchaseEvent']"
	[global::Android.Runtime.Register ("com/crashlytics/android/answers/PurchaseEvent", DoNotGenerateAcw=true)]
	public partial class PurchaseEvent : global::Bindings.AnswersKit.PredefinedEvent {

		/// <summary>
		/// Holds the Java class reference once JNIEnv.FindClass has resolved it through the ref
		/// argument; zero means it has not been looked up yet. The new modifier hides the base
		/// class's member of the same name, so lookups here resolve PurchaseEvent's own Java class
		/// rather than the base one.
		/// </summary>
		internal static new IntPtr java_class_handle;
		internal static new IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/crashlytics/android/answers/PurchaseEvent", ref java_class_handle);
			}
		}

		/// <summary>
		/// ThresholdClass and ThresholdType give the Java class and managed type that the setters
		/// compare against when choosing between a virtual and a nonvirtual call.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (PurchaseEvent); }
		}

		/// <summary>
		/// Wraps an existing Java object instead of creating one; transfer decides whether this
		/// wrapper takes over the given reference or leaves it with the caller.
		/// </summary>
		protected PurchaseEvent (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		/// <summary>
		/// Method ID of the no-argument Java constructor, looked up only when the exact
		/// PurchaseEvent type is constructed and then kept for later instances.
		/// </summary>
		static IntPtr id_ctor;
		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.crashlytics.android.answers']/class[@name='PurchaseEvent']/constructor[@name='PurchaseEvent' and count(parameter)=0]"
		[global::Android.Runtime.Register (".ctor", "()V", "")]
		public unsafe PurchaseEvent () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// If Handle is already non-zero, a Java object already backs this wrapper, so no
			// second one is created.
			if (Handle != IntPtr.Zero)
				return;

			// A managed subclass gets an instance of the Java class matching its own type, not of
			// the bound class, so creation is keyed on GetType() with the ()V signature.
			if (GetType () != typeof (PurchaseEvent)) {
				// Creation is split in two: the start call yields a local reference that SetHandle
				// takes over (TransferLocalRef), and the finish call then completes construction
				// on that handle.
				SetHandle (
						JNIEnv.StartCreateInstance (GetType (), "()V"),
						JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, "()V");
				return;
			}

			// Only the exact bound type is built from class_ref with the cached constructor ID.
			if (id_ctor == IntPtr.Zero)
				id_ctor = JNIEnv.GetMethodID (class_ref, "<init>", "()V");
			SetHandle (
					JNIEnv.StartCreateInstance (class_ref, id_ctor),
					JniHandleOwnership.TransferLocalRef);
			JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor);
		}

		/// <summary>
		/// Delegate built once and reused for every putCurrency call that comes from Java; it stays
		/// null until its handler is first requested.
		/// </summary>
		static Delegate? cb_putCurrency_Ljava_util_Currency_;
#pragma warning disable 0169
		/// <summary>
		/// Named as the third argument of the Register attribute on PutCurrency; the runtime calls
		/// it when binding the Java native method and gets the same delegate each time.
		/// </summary>
		static Delegate GetPutCurrency_Ljava_util_Currency_Handler ()
		{
			if (cb_putCurrency_Ljava_util_Currency_ == null)
				cb_putCurrency_Ljava_util_Currency_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_PutCurrency_Ljava_util_Currency_);
			return cb_putCurrency_Ljava_util_Currency_;
		}

		/// <summary>
		/// Entry point for putCurrency calls that come from Java. The receiver and argument are
		/// wrapped with DoNotTransfer because those references belong to the JNI call, not to this
		/// method. Calling the virtual PutCurrency lets a managed override handle the call, and the
		/// result goes back as a new local reference for the Java side.
		/// </summary>
		static IntPtr n_PutCurrency_Ljava_util_Currency_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Bindings.AnswersKit.PurchaseEvent> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var p0 = global::Java.Lang.Object.GetObject<global::Java.Util.Currency> (native_p0, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.PutCurrency (p0));
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached method ID for putCurrency on class_ref; it is zero until the first call.
		/// </summary>
		static IntPtr id_putCurrency_Ljava_util_Currency_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.crashlytics.android.answers']/class[@name='PurchaseEvent']/method[@name='putCurrency' and count(parameter)=1 and parameter[1][@type='java.util.Currency']]"
		[Register ("putCurrency", "(Ljava/util/Currency;)Lcom/crashlytics/android/answers/PurchaseEvent;", "GetPutCurrency_Ljava_util_Currency_Handler")]
		public virtual unsafe global::Bindings.AnswersKit.PurchaseEvent? PutCurrency (global::Java.Util.Currency? p0)
		{
			if (id_putCurrency_Ljava_util_Currency_ == IntPtr.Zero)
				id_putCurrency_Ljava_util_Currency_ = JNIEnv.GetMethodID (class_ref, "putCurrency", "(Ljava/util/Currency;)Lcom/crashlytics/android/answers/PurchaseEvent;");
			// One JValue on the stack holds the single argument; it is released when the method
			// returns, so no heap allocation or cleanup is needed.
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			global::Bindings.AnswersKit.PurchaseEvent __result;
			// Example: for a plain PurchaseEvent, GetType() equals ThresholdType, so the cached ID
			// is used in a normal virtual call. For a managed subclass the types differ, so the
			// method ID is looked up on ThresholdClass at each call and invoked nonvirtually. This
			// reaches this class's Java method even if the subclass overrides it.
			if (GetType () == ThresholdType)
				__result = global::Java.Lang.Object.GetObject<global::Bindings.AnswersKit.PurchaseEvent> (JNIEnv.CallObjectMethod  (Handle, id_putCurrency_Ljava_util_Currency_, __args), JniHandleOwnership.TransferLocalRef)!;
			else
				__result = global::Java.Lang.Object.GetObject<global::Bindings.AnswersKit.PurchaseEvent> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "putCurrency", "(Ljava/util/Currency;)Lcom/crashlytics/android/answers/PurchaseEvent;"), __args), JniHandleOwnership.TransferLocalRef)!;
			// Ownership of the local reference returned by Java passes to the resulting wrapper
			// through TransferLocalRef.
			return __result;
		}

		static Delegate? cb_putItemId_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetPutItemId_Ljava_lang_String_Handler ()
		{
			if (cb_putItemId_Ljava_lang_String_ == null)
				cb_putItemId_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_PutItemId_Ljava_lang_String_);
			return cb_putItemId_Ljava_lang_String_;
		}

		static IntPtr n_PutItemId_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Bindings.AnswersKit.PurchaseEvent> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// GetString turns the Java string into a C# string; DoNotTransfer leaves the incoming
			// reference with the JNI call.
			var p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			// The returned wrapper's handle becomes a new local reference, which Java receives as
			// the method's return value.
			return JNIEnv.ToLocalJniHandle (__this.PutItemId (p0));
		}
#pragma warning restore 0169

		static IntPtr id_putItemId_Ljava_lang_String_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.crashlytics.android.answers']/class[@name='PurchaseEvent']/method[@name='putItemId' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("putItemId", "(Ljava/lang/String;)Lcom/crashlytics/android/answers/PurchaseEvent;", "GetPutItemId_Ljava_lang_String_Handler")]
		public virtual unsafe global::Bindings.AnswersKit.PurchaseEvent? PutItemId (string? p0)
		{
			if (id_putItemId_Ljava_lang_String_ == IntPtr.Zero)
				id_putItemId_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "putItemId", "(Ljava/lang/String;)Lcom/crashlytics/android/answers/PurchaseEvent;");
			// The argument becomes a Java string local reference owned by this method. The
			// try/finally deletes it whether the call returns or throws, so repeated calls do not
			// pile up local references.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			try {
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (native_p0);
				global::Bindings.AnswersKit.PurchaseEvent __result;
				if (GetType () == ThresholdType)
					__result = global::Java.Lang.Object.GetObject<global::Bindings.AnswersKit.PurchaseEvent> (JNIEnv.CallObjectMethod  (Handle, id_putItemId_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef)!;
				else
					__result = global::Java.Lang.Object.GetObject<global::Bindings.AnswersKit.PurchaseEvent> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "putItemId", "(Ljava/lang/String;)Lcom/crashlytics/android/answers/PurchaseEvent;"), __args), JniHandleOwnership.TransferLocalRef)!;
				return __result;
			} finally {
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

		static Delegate? cb_putItemName_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetPutItemName_Ljava_lang_String_Handler ()
		{
			if (cb_putItemName_Ljava_lang_String_ == null)
				cb_putItemName_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_PutItemName_Ljava_lang_String_);
			return cb_putItemName_Ljava_lang_String_;
		}

		static IntPtr n_PutItemName_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Bindings.AnswersKit.PurchaseEvent> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.PutItemName (p0));
		}
#pragma warning restore 0169

		static IntPtr id_putItemName_Ljava_lang_String_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.crashlytics.android.answers']/class[@name='PurchaseEvent']/method[@name='putItemName' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("putItemName", "(Ljava/lang/String;)Lcom/crashlytics/android/answers/PurchaseEvent;", "GetPutItemName_Ljava_lang_String_Handler")]
		public virtual unsafe global::Bindings.AnswersKit.PurchaseEvent? PutItemName (string? p0)
		{
			// Same flow as PutItemId: a cached ID, a temporary Java string freed in finally, and a
			// virtual or nonvirtual call chosen by runtime type.
			if (id_putItemName_Ljava_lang_String_ == IntPtr.Zero)
				id_putItemName_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "putItemName", "(Ljava/lang/String;)Lcom/crashlytics/android/answers/PurchaseEvent;");
			IntPtr native_p0 = JNIEnv.NewString (p0);
			try {
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (native_p0);
				global::Bindings.AnswersKit.PurchaseEvent __result;
				if (GetType () == ThresholdType)
					__result = global::Java.Lang.Object.GetObject<global::Bindings.AnswersKit.PurchaseEvent> (JNIEnv.CallObjectMethod  (Handle, id_putItemName_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef)!;
				else
					__result = global::Java.Lang.Object.GetObject<global::Bindings.AnswersKit.PurchaseEvent> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "putItemName", "(Ljava/lang/String;)Lcom/crashlytics/android/answers/PurchaseEvent;"), __args), JniHandleOwnership.TransferLocalRef)!;
				return __result;
			} finally {
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

		static Delegate? cb_putItemPrice_Ljava_math_BigDecimal_;
#pragma warning disable 0169
		static Delegate GetPutItemPrice_Ljava_math_BigDecimal_Handler ()
		{
			if (cb_putItemPrice_Ljava_math_BigDecimal_ == null)
				cb_putItemPrice_Ljava_math_BigDecimal_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_PutItemPrice_Ljava_math_BigDecimal_);
			return cb_putItemPrice_Ljava_math_BigDecimal_;
		}

		static IntPtr n_PutItemPrice_Ljava_math_BigDecimal_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Bindings.AnswersKit.PurchaseEvent> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var p0 = global::Java.Lang.Object.GetObject<global::Java.Math.BigDecimal> (native_p0, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.PutItemPrice (p0));
		}
#pragma warning restore 0169

		static IntPtr id_putItemPrice_Ljava_math_BigDecimal_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.crashlytics.android.answers']/class[@name='PurchaseEvent']/method[@name='putItemPrice' and count(parameter)=1 and parameter[1][@type='java.math.BigDecimal']]"
		[Register ("putItemPrice", "(Ljava/math/BigDecimal;)Lcom/crashlytics/android/answers/PurchaseEvent;", "GetPutItemPrice_Ljava_math_BigDecimal_Handler")]
		public virtual unsafe global::Bindings.AnswersKit.PurchaseEvent? PutItemPrice (global::Java.Math.BigDecimal? p0)
		{
			if (id_putItemPrice_Ljava_math_BigDecimal_ == IntPtr.Zero)
				id_putItemPrice_Ljava_math_BigDecimal_ = JNIEnv.GetMethodID (class_ref, "putItemPrice", "(Ljava/math/BigDecimal;)Lcom/crashlytics/android/answers/PurchaseEvent;");
			// Unlike the string setters, the BigDecimal is already a Java object, so its handle
			// goes into the JValue directly and nothing is created or freed here.
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			global::Bindings.AnswersKit.PurchaseEvent __result;
			if (GetType () == ThresholdType)
				__result = global::Java.Lang.Object.GetObject<global::Bindings.AnswersKit.PurchaseEvent> (JNIEnv.CallObjectMethod  (Handle, id_putItemPrice_Ljava_math_BigDecimal_, __args), JniHandleOwnership.TransferLocalRef)!;
			else
				__result = global::Java.Lang.Object.GetObject<global::Bindings.AnswersKit.PurchaseEvent> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "putItemPrice", "(Ljava/math/BigDecimal;)Lcom/crashlytics/android/answers/PurchaseEvent;"), __args), JniHandleOwnership.TransferLocalRef)!;
			return __result;
		}

		static Delegate? cb_putItemType_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetPutItemType_Ljava_lang_String_Handler ()
		{
			if (cb_putItemType_Ljava_lang_String_ == null)
				cb_putItemType_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_PutItemType_Ljava_lang_String_);
			return cb_putItemType_Ljava_lang_String_;
		}

		static IntPtr n_PutItemType_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Bindings.AnswersKit.PurchaseEvent> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.PutItemType (p0));
		}
#pragma warning restore 0169

		static IntPtr id_putItemType_Ljava_lang_String_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.crashlytics.android.answers']/class[@name='PurchaseEvent']/method[@name='putItemType' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("putItemType", "(Ljava/lang/String;)Lcom/crashlytics/android/answers/PurchaseEvent;", "GetPutItemType_Ljava_lang_String_Handler")]
		public virtual unsafe global::Bindings.AnswersKit.PurchaseEvent? PutItemType (string? p0)
		{
			if (id_putItemType_Ljava_lang_String_ == IntPtr.Zero)
				id_putItemType_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "putItemType", "(Ljava/lang/String;)Lcom/crashlytics/android/answers/PurchaseEvent;");
			// putItemType follows the string-setter pattern: the Java string made here is deleted
			// in the finally block below.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			try {
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (native_p0);
				global::Bindings.AnswersKit.PurchaseEvent __result;
				if (GetType () == ThresholdType)
					__result = global::Java.Lang.Object.GetObject<global::Bindings.AnswersKit.PurchaseEvent> (JNIEnv.CallObjectMethod  (Handle, id_putItemType_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef)!;
				else
					__result = global::Java.Lang.Object.GetObject<global::Bindings.AnswersKit.PurchaseEvent> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "putItemType", "(Ljava/lang/String;)Lcom/crashlytics/android/answers/PurchaseEvent;"), __args), JniHandleOwnership.TransferLocalRef)!;
				return __result;
			} finally {
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

		static Delegate? cb_putSuccess_Z;
#pragma warning disable 0169
		static Delegate GetPutSuccess_ZHandler ()
		{
			if (cb_putSuccess_Z == null)
				cb_putSuccess_Z = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool, IntPtr>) n_PutSuccess_Z);
			return cb_putSuccess_Z;
		}

		/// <summary>
		/// The boolean arrives as a plain value, so only the receiver needs wrapping.
		/// </summary>
		static IntPtr n_PutSuccess_Z (IntPtr jnienv, IntPtr native__this, bool p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Bindings.AnswersKit.PurchaseEvent> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.ToLocalJniHandle (__this.PutSuccess (p0));
		}
#pragma warning restore 0169

		static IntPtr id_putSuccess_Z;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.crashlytics.android.answers']/class[@name='PurchaseEvent']/method[@name='putSuccess' and count(parameter)=1 and parameter[1][@type='boolean']]"
		[Register ("putSuccess", "(Z)Lcom/crashlytics/android/answers/PurchaseEvent;", "GetPutSuccess_ZHandler")]
		public virtual unsafe global::Bindings.AnswersKit.PurchaseEvent? PutSuccess (bool p0)
		{
			if (id_putSuccess_Z == IntPtr.Zero)
				id_putSuccess_Z = JNIEnv.GetMethodID (class_ref, "putSuccess", "(Z)Lcom/crashlytics/android/answers/PurchaseEvent;");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			// Same threshold test as the other setters, but here each branch returns its result
			// directly instead of through a local.
			if (GetType () == ThresholdType)
				return global::Java.Lang.Object.GetObject<global::Bindings.AnswersKit.PurchaseEvent> (JNIEnv.CallObjectMethod  (Handle, id_putSuccess_Z, __args), JniHandleOwnership.TransferLocalRef);
			else
				return global::Java.Lang.Object.GetObject<global::Bindings.AnswersKit.PurchaseEvent> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "putSuccess", "(Z)Lcom/crashlytics/android/answers/PurchaseEvent;"), __args), JniHandleOwnership.TransferLocalRef)!;
		}

	}
}
