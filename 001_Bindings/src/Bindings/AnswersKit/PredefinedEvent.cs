using System;
using Android.Runtime;

namespace Bindings.AnswersKit {

	// Metadata.xml XPath class reference: path="/api/package[@name='com.crashlytics.android.answers']/class[@name='PredefinedEvent']"
	[global::Android.Runtime.Register ("com/crashlytics/android/answers/PredefinedEvent", DoNotGenerateAcw=true)]
	public partial class PredefinedEvent : global::Java.Lang.Object {

		/// <summary>
		/// The predefined events hide both members with their own, so each caches its own class.
		/// </summary>
		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/crashlytics/android/answers/PredefinedEvent", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (PredefinedEvent); }
		}

		protected PredefinedEvent (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

	}
}
