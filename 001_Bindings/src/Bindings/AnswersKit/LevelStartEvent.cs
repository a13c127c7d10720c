/*
 * Gives managed code a handle on the Java LevelStartEvent class, which it looks up by its JNI name
 * on first use and reports through the two threshold overrides.
 */
using System;
using Android.Runtime;

namespace Bindings.AnswersKit {

	// Metadata.xml XPath class reference: path="/api/package[@name='com.crashlytics.android.answers']/class[@name='LevelStartEvent']"
	[global::Android.Runtime.Register ("com/crashlytics/android/answers/LevelStartEvent", DoNotGenerateAcw=true)]
	public partial class LevelStartEvent : global::Java.Lang.Object {

		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/crashlytics/android/answers/LevelStartEvent", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (LevelStartEvent); }
		}

		/// <summary>
		/// Protected, so only subclasses or the runtime create instances, each wrapping a Java
		/// reference that already exists.
		/// </summary>
		protected LevelStartEvent (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

	}
}
