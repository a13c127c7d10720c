/*
 * Wraps a Java event class so managed code can build it and set its fields by chained calls, and
 * so Java can call back into managed overrides of those setters. Each public setter looks up its
 * Java method ID once, packs its single argument into a JValue, calls the Java method and wraps
 * the returned Java object as an AddToCartEvent. Each setter is paired with a static delegate
 * field, a handler getter that the Register attribute names, and an n_ method that turns a call
 * from Java back into a virtual managed call. All of these share the static Java class reference
 * and the cached method IDs.
 */
using System;
using Android.Runtime;

namespace Bindings.AnswersKit {
    /// <summary>
    /// <para>A predefined Answers event that tracks when a user adds an item to her cart.
    ///  You can use this event to understand how users are interacting with your store and their shopping behavior,
    ///  for example to see which items they add to carts most frequently. This event also reports USD revenue, allowing
    ///  Crashlytics to present information about your users' overall lifetime value.</para>
    ///  <para></para><para></para><para><a href="https://crashlytics.github.io/android-docs/5.4.3/reference/com/crashlytics/android/answers/AddToCartEvent.html" target="_blank">[javadoc]</a></para>
    /// </summary>
    [global::Android.Runtime.Register ("com/crashlytics/android/answers/AddToCartEvent", DoNotGenerateAcw=true)]
    public class AddToCartEvent : global::Bindings.AnswersKit.PredefinedEvent {

        /// <summary>
        /// Starts as zero; JNIEnv.FindClass fills it through the ref argument on first use, so
        /// later reads of class_ref reuse the same class reference. The new modifier hides the base
        /// type's members of the same name so that this type resolves its own Java class.
        /// </summary>
        internal static new IntPtr java_class_handle;
        /// <summary>
        /// Every method ID in this type is looked up against this class, including the constructor
        /// and all five setters.
        /// </summary>
        internal static new IntPtr class_ref {
            get {
                return JNIEnv.FindClass ("com/crashlytics/android/answers/AddToCartEvent", ref java_class_handle);
            }
        }

        /// <summary>
        /// The setters compare GetType() with ThresholdType. If it matches, they make a normal
        /// virtual Java call. If not, the object is a managed subclass and they make a nonvirtual
        /// call against this class, so that Java does not send the call back into the subclass's
        /// managed override.
        /// </summary>
        protected override IntPtr ThresholdClass {
            get { return class_ref; }
        }

        protected override global::System.Type ThresholdType {
            get { return typeof (AddToCartEvent); }
        }

        /// <summary>
        /// Binds a wrapper to a Java object that already exists, such as a setter's return value.
        /// transfer decides whether the wrapper takes ownership of the JNI reference.
        /// </summary>
        protected AddToCartEvent (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
        {
        }

        /// <summary>
        /// Cached constructor ID, used only when the exact type is being constructed.
        /// </summary>
        static IntPtr id_ctor;
        [global::Android.Runtime.Register (".ctor", "()V", "")]
        public unsafe AddToCartEvent () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            // The base constructor is given IntPtr.Zero, so a nonzero Handle here means a Java
            // object is already attached, and creating a second one is skipped.
            if (Handle != IntPtr.Zero)
                return;

            // A managed subclass is created from its own runtime type instead of class_ref. This
            // makes the Java object an instance of the subclass's Java counterpart, whose methods
            // can reach the managed overrides.
            if (GetType () != typeof (AddToCartEvent)) {
                SetHandle (
                        JNIEnv.StartCreateInstance (GetType (), "()V"),
                        JniHandleOwnership.TransferLocalRef);
                // Creation is split so the new object is attached to this wrapper by SetHandle
                // after allocation and before the no-argument Java constructor runs.
                JNIEnv.FinishCreateInstance (Handle, "()V");
                return;
            }

            // Exact type: the <init> ID with signature ()V is fetched once and reused by later
            // constructions.
            if (id_ctor == IntPtr.Zero)
                id_ctor = JNIEnv.GetMethodID (class_ref, "<init>", "()V");
            SetHandle (
                    JNIEnv.StartCreateInstance (class_ref, id_ctor),
                    JniHandleOwnership.TransferLocalRef);
            // TransferLocalRef in SetHandle above hands the local reference from
            // StartCreateInstance to the wrapper. Finishing then runs the constructor on that
            // handle.
            JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor);
        }

        /// <summary>
        /// Holds the delegate that Java calls for putCurrency. It stays null until the handler
        /// getter first runs, then that one instance is reused.
        /// </summary>
        static Delegate cb_putCurrency_Ljava_util_Currency_;
#pragma warning disable 0169
        /// <summary>
        /// Named in PutCurrency's Register attribute, so the runtime can ask for the delegate when
        /// it wires a Java subclass's native method to n_PutCurrency_Ljava_util_Currency_.
        /// </summary>
        static Delegate GetPutCurrency_Ljava_util_Currency_Handler ()
        {
            if (cb_putCurrency_Ljava_util_Currency_ == null)
                cb_putCurrency_Ljava_util_Currency_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_PutCurrency_Ljava_util_Currency_);
            return cb_putCurrency_Ljava_util_Currency_;
        }

        /// <summary>
        /// Runs when Java calls putCurrency on an object with a managed peer. Both incoming handles
        /// belong to the Java caller, so they are wrapped with DoNotTransfer. The call then goes
        /// through the virtual PutCurrency, which runs any override.
        /// </summary>
        static IntPtr n_PutCurrency_Ljava_util_Currency_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
        {
            global::Bindings.AnswersKit.AddToCartEvent __this = global::Java.Lang.Object.GetObject<global::Bindings.AnswersKit.AddToCartEvent> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            global::Java.Util.Currency p0 = global::Java.Lang.Object.GetObject<global::Java.Util.Currency> (native_p0, JniHandleOwnership.DoNotTransfer);
            global::Bindings.AnswersKit.AddToCartEvent __ret = __this.PutCurrency (p0);
            // The result goes back to Java as a new local reference, which the Java side then
            // owns.
            return JNIEnv.ToLocalJniHandle (__ret);
        }
#pragma warning restore 0169

        /// <summary>
        /// Zero until the first PutCurrency call, then the cached ID of putCurrency on class_ref.
        /// </summary>
        static IntPtr id_putCurrency_Ljava_util_Currency_;
        [global::Android.Runtime.Register ("putCurrency", "(Ljava/util/Currency;)Lcom/crashlytics/android/answers/AddToCartEvent;", "GetPutCurrency_Ljava_util_Currency_Handler")]
        public virtual unsafe global::Bindings.AnswersKit.AddToCartEvent PutCurrency (global::Java.Util.Currency p0)
        {
            if (id_putCurrency_Ljava_util_Currency_ == IntPtr.Zero)
                id_putCurrency_Ljava_util_Currency_ = JNIEnv.GetMethodID (class_ref, "putCurrency", "(Ljava/util/Currency;)Lcom/crashlytics/android/answers/AddToCartEvent;");
            // One JValue for the one argument. Stack allocation keeps it alive only for the length
            // of this call, which is all the JNI call needs.
            JValue* __args = stackalloc JValue [1];
            __args [0] = new JValue (p0);
            global::Bindings.AnswersKit.AddToCartEvent __ret;
            // For example, a plain AddToCartEvent takes the CallObjectMethod branch with the
            // cached ID. A subclass instance takes the nonvirtual branch, which looks the ID up
            // again on ThresholdClass each time because that ID is not cached.
            if (GetType () == ThresholdType)
                __ret = global::Java.Lang.Object.GetObject<global::Bindings.AnswersKit.AddToCartEvent> (JNIEnv.CallObjectMethod  (Handle, id_putCurrency_Ljava_util_Currency_, __args), JniHandleOwnership.TransferLocalRef);
            else
                __ret = global::Java.Lang.Object.GetObject<global::Bindings.AnswersKit.AddToCartEvent> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "putCurrency", "(Ljava/util/Currency;)Lcom/crashlytics/android/answers/AddToCartEvent;"), __args), JniHandleOwnership.TransferLocalRef);
            // GetObject was given TransferLocalRef, so the returned wrapper owns the local
            // reference from the Java call. Callers can chain further put calls on it.
            return __ret;
        }

        /// <summary>
        /// Delegate cache for putItemId callbacks from Java, filled on the first request by its
        /// handler getter.
        /// </summary>
        static Delegate cb_putItemId_Ljava_lang_String_;
#pragma warning disable 0169
        static Delegate GetPutItemId_Ljava_lang_String_Handler ()
        {
            if (cb_putItemId_Ljava_lang_String_ == null)
                cb_putItemId_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_PutItemId_Ljava_lang_String_);
            return cb_putItemId_Ljava_lang_String_;
        }

        /// <summary>
        /// A Java string has no wrapper type here, so JNIEnv.GetString copies it into a managed
        /// string. The Java reference stays with the caller.
        /// </summary>
        static IntPtr n_PutItemId_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
        {
            global::Bindings.AnswersKit.AddToCartEvent __this = global::Java.Lang.Object.GetObject<global::Bindings.AnswersKit.AddToCartEvent> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            string p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
            global::Bindings.AnswersKit.AddToCartEvent __ret = __this.PutItemId (p0);
            return JNIEnv.ToLocalJniHandle (__ret);
        }
#pragma warning restore 0169

        /// <summary>
        /// Cached ID of putItemId, resolved against class_ref on the first call.
        /// </summary>
        static IntPtr id_putItemId_Ljava_lang_String_;
        [global::Android.Runtime.Register ("putItemId", "(Ljava/lang/String;)Lcom/crashlytics/android/answers/AddToCartEvent;", "GetPutItemId_Ljava_lang_String_Handler")]
        public virtual unsafe global::Bindings.AnswersKit.AddToCartEvent PutItemId (string p0)
        {
            if (id_putItemId_Ljava_lang_String_ == IntPtr.Zero)
                id_putItemId_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "putItemId", "(Ljava/lang/String;)Lcom/crashlytics/android/answers/AddToCartEvent;");
            // Unlike the Currency and BigDecimal setters, which pass their wrapper objects
            // directly, string setters must first build a Java string and hold a local reference
            // to it for the call.
            IntPtr native_p0 = JNIEnv.NewString (p0);
            try {
                JValue* __args = stackalloc JValue [1];
                __args [0] = new JValue (native_p0);
                global::Bindings.AnswersKit.AddToCartEvent __ret;
                if (GetType () == ThresholdType)
                    __ret = global::Java.Lang.Object.GetObject<global::Bindings.AnswersKit.AddToCartEvent> (JNIEnv.CallObjectMethod  (Handle, id_putItemId_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef);
                else
                    __ret = global::Java.Lang.Object.GetObject<global::Bindings.AnswersKit.AddToCartEvent> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "putItemId", "(Ljava/lang/String;)Lcom/crashlytics/android/answers/AddToCartEvent;"), __args), JniHandleOwnership.TransferLocalRef);
                return __ret;
            } finally {
                // The finally block deletes the temporary Java string's local reference whether
                // the call returns or throws, so repeated calls do not build up local references.
                JNIEnv.DeleteLocalRef (native_p0);
            }
        }

        /// <summary>
        /// Delegate cache for putItemName callbacks. It is paired with the getter below through
        /// PutItemName's Register attribute.
        /// </summary>
        static Delegate cb_putItemName_Ljava_lang_String_;
#pragma warning disable 0169
        static Delegate GetPutItemName_Ljava_lang_String_Handler ()
        {
            if (cb_putItemName_Ljava_lang_String_ == null)
                cb_putItemName_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_PutItemName_Ljava_lang_String_);
            return cb_putItemName_Ljava_lang_String_;
        }

        /// <summary>
        /// Java-to-managed entry for putItemName. It converts both handles without taking ownership
        /// and returns a local reference to whatever the managed PutItemName returns.
        /// </summary>
        static IntPtr n_PutItemName_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
        {
            global::Bindings.AnswersKit.AddToCartEvent __this = global::Java.Lang.Object.GetObject<global::Bindings.AnswersKit.AddToCartEvent> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            string p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
            global::Bindings.AnswersKit.AddToCartEvent __ret = __this.PutItemName (p0);
            return JNIEnv.ToLocalJniHandle (__ret);
        }
#pragma warning restore 0169

        /// <summary>
        /// Cached ID of putItemName. The nonvirtual branch below does not use it.
        /// </summary>
        static IntPtr id_putItemName_Ljava_lang_String_;
        [global::Android.Runtime.Register ("putItemName", "(Ljava/lang/String;)Lcom/crashlytics/android/answers/AddToCartEvent;", "GetPutItemName_Ljava_lang_String_Handler")]
        public virtual unsafe global::Bindings.AnswersKit.AddToCartEvent PutItemName (string p0)
        {
            if (id_putItemName_Ljava_lang_String_ == IntPtr.Zero)
                id_putItemName_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "putItemName", "(Ljava/lang/String;)Lcom/crashlytics/android/answers/AddToCartEvent;");
            // The temporary Java string for the name argument lives until the finally block below.
            IntPtr native_p0 = JNIEnv.NewString (p0);
            try {
                JValue* __args = stackalloc JValue [1];
                __args [0] = new JValue (native_p0);
                global::Bindings.AnswersKit.AddToCartEvent __ret;
                if (GetType () == ThresholdType)
                    __ret = global::Java.Lang.Object.GetObject<global::Bindings.AnswersKit.AddToCartEvent> (JNIEnv.CallObjectMethod  (Handle, id_putItemName_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef);
                else
                    __ret = global::Java.Lang.Object.GetObject<global::Bindings.AnswersKit.AddToCartEvent> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "putItemName", "(Ljava/lang/String;)Lcom/crashlytics/android/answers/AddToCartEvent;"), __args), JniHandleOwnership.TransferLocalRef);
                return __ret;
            } finally {
                // Releases the name string's local reference on every exit path.
                JNIEnv.DeleteLocalRef (native_p0);
            }
        }

        /// <summary>
        /// Delegate cache for putItemPrice callbacks. The BigDecimal argument is passed as a
        /// wrapped object, not converted to a managed number.
        /// </summary>
        static Delegate cb_putItemPrice_Ljava_math_BigDecimal_;
#pragma warning disable 0169
        static Delegate GetPutItemPrice_Ljava_math_BigDecimal_Handler ()
        {
            if (cb_putItemPrice_Ljava_math_BigDecimal_ == null)
                cb_putItemPrice_Ljava_math_BigDecimal_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_PutItemPrice_Ljava_math_BigDecimal_);
            return cb_putItemPrice_Ljava_math_BigDecimal_;
        }

        /// <summary>
        /// The price arrives as a Java BigDecimal handle and is wrapped as Java.Math.BigDecimal
        /// without taking ownership. It is then passed through the virtual PutItemPrice.
        /// </summary>
        static IntPtr n_PutItemPrice_Ljava_math_BigDecimal_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
        {
            global::Bindings.AnswersKit.AddToCartEvent __this = global::Java.Lang.Object.GetObject<global::Bindings.AnswersKit.AddToCartEvent> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            global::Java.Math.BigDecimal p0 = global::Java.Lang.Object.GetObject<global::Java.Math.BigDecimal> (native_p0, JniHandleOwnership.DoNotTransfer);
            global::Bindings.AnswersKit.AddToCartEvent __ret = __this.PutItemPrice (p0);
            return JNIEnv.ToLocalJniHandle (__ret);
        }
#pragma warning restore 0169

        /// <summary>
        /// Cached ID of putItemPrice on class_ref, set on the first call.
        /// </summary>
        static IntPtr id_putItemPrice_Ljava_math_BigDecimal_;
        [global::Android.Runtime.Register ("putItemPrice", "(Ljava/math/BigDecimal;)Lcom/crashlytics/android/answers/AddToCartEvent;", "GetPutItemPrice_Ljava_math_BigDecimal_Handler")]
        public virtual unsafe global::Bindings.AnswersKit.AddToCartEvent PutItemPrice (global::Java.Math.BigDecimal p0)
        {
            if (id_putItemPrice_Ljava_math_BigDecimal_ == IntPtr.Zero)
                id_putItemPrice_Ljava_math_BigDecimal_ = JNIEnv.GetMethodID (class_ref, "putItemPrice", "(Ljava/math/BigDecimal;)Lcom/crashlytics/android/answers/AddToCartEvent;");
            JValue* __args = stackalloc JValue [1];
            // A BigDecimal wrapper already has a Java handle, so it goes into the JValue directly
            // and, unlike the string setters, needs no cleanup.
            __args [0] = new JValue (p0);
            global::Bindings.AnswersKit.AddToCartEvent __ret;
            // Same split as the other setters: a virtual call for the exact type, a nonvirtual
            // call on ThresholdClass for subclasses.
            if (GetType () == ThresholdType)
                __ret = global::Java.Lang.Object.GetObject<global::Bindings.AnswersKit.AddToCartEvent> (JNIEnv.CallObjectMethod  (Handle, id_putItemPrice_Ljava_math_BigDecimal_, __args), JniHandleOwnership.TransferLocalRef);
            else
                __ret = global::Java.Lang.Object.GetObject<global::Bindings.AnswersKit.AddToCartEvent> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "putItemPrice", "(Ljava/math/BigDecimal;)Lcom/crashlytics/android/answers/AddToCartEvent;"), __args), JniHandleOwnership.TransferLocalRef);
            return __ret;
        }

        /// <summary>
        /// Delegate cache for putItemType callbacks, created on first request.
        /// </summary>
        static Delegate cb_putItemType_Ljava_lang_String_;
#pragma warning disable 0169
        static Delegate GetPutItemType_Ljava_lang_String_Handler ()
        {
            if (cb_putItemType_Ljava_lang_String_ == null)
                cb_putItemType_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_PutItemType_Ljava_lang_String_);
            return cb_putItemType_Ljava_lang_String_;
        }

        /// <summary>
        /// Java-to-managed entry for putItemType. The item type string is copied out of Java before
        /// the managed PutItemType runs.
        /// </summary>
        static IntPtr n_PutItemType_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
        {
            global::Bindings.AnswersKit.AddToCartEvent __this = global::Java.Lang.Object.GetObject<global::Bindings.AnswersKit.AddToCartEvent> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            string p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
            global::Bindings.AnswersKit.AddToCartEvent __ret = __this.PutItemType (p0);
            return JNIEnv.ToLocalJniHandle (__ret);
        }
#pragma warning restore 0169

        /// <summary>
        /// Cached ID of putItemType, looked up once against class_ref.
        /// </summary>
        static IntPtr id_putItemType_Ljava_lang_String_;
        [global::Android.Runtime.Register ("putItemType", "(Ljava/lang/String;)Lcom/crashlytics/android/answers/AddToCartEvent;", "GetPutItemType_Ljava_lang_String_Handler")]
        public virtual unsafe global::Bindings.AnswersKit.AddToCartEvent PutItemType (string p0)
        {
            if (id_putItemType_Ljava_lang_String_ == IntPtr.Zero)
                id_putItemType_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "putItemType", "(Ljava/lang/String;)Lcom/crashlytics/android/answers/AddToCartEvent;");
            // Creates the Java string for the type argument. The finally block below owns its
            // cleanup.
            IntPtr native_p0 = JNIEnv.NewString (p0);
            try {
                JValue* __args = stackalloc JValue [1];
                __args [0] = new JValue (native_p0);
                global::Bindings.AnswersKit.AddToCartEvent __ret;
                // The returned Java object is wrapped with TransferLocalRef, while the argument
                // string stays separately owned and is freed in finally.
                if (GetType () == ThresholdType)
                    __ret = global::Java.Lang.Object.GetObject<global::Bindings.AnswersKit.AddToCartEvent> (JNIEnv.CallObjectMethod  (Handle, id_putItemType_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef);
                else
                    __ret = global::Java.Lang.Object.GetObject<global::Bindings.AnswersKit.AddToCartEvent> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "putItemType", "(Ljava/lang/String;)Lcom/crashlytics/android/answers/AddToCartEvent;"), __args), JniHandleOwnership.TransferLocalRef);
                return __ret;
            } finally {
                // Frees the item type string's local reference after the call, even if the call
                // throws.
                JNIEnv.DeleteLocalRef (native_p0);
            }
        }

    }
}
