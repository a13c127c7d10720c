// Stand-in for Mono.Android's Java.Math.BigDecimal binding: only the constructor from text. The object is
// made through JNIEnv like any bound object, so what it was made from shows in the recorded calls.
using System;
using Android.Runtime;

namespace Java.Math
{
    [Register("java/math/BigDecimal", DoNotGenerateAcw = true)]
    public class BigDecimal : Java.Lang.Number
    {
        static IntPtr java_class_handle;
        static IntPtr class_ref => JNIEnv.FindClass("java/math/BigDecimal", ref java_class_handle);

        protected override IntPtr ThresholdClass => class_ref;

        protected override Type ThresholdType => typeof(BigDecimal);

        protected BigDecimal(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        static IntPtr id_ctor_Ljava_lang_String_;
        [Register(".ctor", "(Ljava/lang/String;)V", "")]
        public BigDecimal(string val) : base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            if (id_ctor_Ljava_lang_String_ == IntPtr.Zero)
                id_ctor_Ljava_lang_String_ = JNIEnv.GetMethodID(class_ref, "<init>", "(Ljava/lang/String;)V");
            var native_val = JNIEnv.NewString(val);
            try {
                var __args = new[] { new JValue(native_val) };
                SetHandle(JNIEnv.StartCreateInstance(class_ref, id_ctor_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef);
                JNIEnv.FinishCreateInstance(Handle, class_ref, id_ctor_Ljava_lang_String_, __args);
            } finally {
                JNIEnv.DeleteLocalRef(native_val);
            }
        }
    }
}
