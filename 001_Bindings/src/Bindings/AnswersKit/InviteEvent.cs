/*
 * Exposes the Java InviteEvent class to managed code as a thin wrapper: it finds its Java class by
 * name on first use and adds no members.
 */
using System;
using Android.Runtime;

namespace Bindings.AnswersKit {

	// Metadata.xml XPath class reference: path="/api/package[@name='com.crashlytics.android.answers']/class[@name='InviteEvent']"
	[global::Android.Runtime.Register ("com/crashlytics/android/answers/InviteEvent", DoNotGenerateAcw=true)]
	public partial class InviteEvent : global::Java.Lang.Object {

		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/crashlytics/android/answers/InviteEvent", ref java_class_handle);
			}
		}

		/// <summary>
		/// Returns this class's own handle, so Java.Lang.Object sees InviteEvent and not a base
		/// class.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (InviteEvent); }
		}

		protected InviteEvent (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

	}
}
