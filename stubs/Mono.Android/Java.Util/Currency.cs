// Stand-in for Mono.Android's Java.Util.Currency binding: only GetInstance(currencyCode), made through
// JNIEnv like any bound call, so the code asked for shows in the recorded calls.
using System;
using Android.Runtime;

namespace Java.Util
{
    [Register("java/util/Currency", DoNotGenerateAcw = true)]
    public sealed class Currency : Java.Lang.Object
    {
        static IntPtr java_class_handle;
        static IntPtr class_ref => JNIEnv.FindClass("java/util/Currency", ref java_class_handle);

        protected override IntPtr ThresholdClass => class_ref;

        protected override Type ThresholdType => typeof(Currency);

        internal Currency(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        static IntPtr id_getInstance_Ljava_lang_String_;
        [Register("getInstance", "(Ljava/lang/String;)Ljava/util/Currency;", "")]
        public static unsafe Currency? GetInstance(string currencyCode)
        {
            if (id_getInstance_Ljava_lang_String_ == IntPtr.Zero)
                id_getInstance_Ljava_lang_String_ = JNIEnv.GetStaticMethodID(class_ref, "getInstance", "(Ljava/lang/String;)Ljava/util/Currency;");
            var native_currencyCode = JNIEnv.NewString(currencyCode);
            try {
                JValue* __args = stackalloc JValue[1];
                __args[0] = new JValue(native_currencyCode);
                return GetObject<Currency>(JNIEnv.CallStaticObjectMethod(class_ref, id_getInstance_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef);
            } finally {
                JNIEnv.DeleteLocalRef(native_currencyCode);
            }
        }
    }
}
