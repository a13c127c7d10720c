/*
 * Wraps the Java class ContentViewEvent of the Answers package for managed code, giving the Java
 * bridge this class's handle and managed type; it adds no members of its own.
 */
using System;
using Android.Runtime;

namespace Bindings.AnswersKit {

	// Metadata.xml XPath class reference: path="/api/package[@name='com.crashlytics.android.answers']/class[@name='ContentViewEvent']"
	[global::Android.Runtime.Register ("com/crashlytics/android/answers/ContentViewEvent", DoNotGenerateAcw=true)]
	public partial class ContentViewEvent : global::Java.Lang.Object {

		/// <summary>
		/// Zero until class_ref first runs, then holds the class handle FindClass stores through
		/// the ref argument.
		/// </summary>
		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/crashlytics/android/answers/ContentViewEvent", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (ContentViewEvent); }
		}

		protected ContentViewEvent (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

	}
}
