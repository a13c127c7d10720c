/*
 * Binds the Java class Crash of the Fabric common services package and its two nested classes,
 * FatalException and LoggedException, for managed code. Each of the three keeps its own static
 * class handle, which JNIEnv.FindClass looks up by name on first use, and reports that handle and
 * its own managed type through the two threshold overrides. None adds members, and instances come
 * only from the protected constructors, which wrap a Java reference that already exists.
 */
using System;
using Android.Runtime;

namespace Bindings.FabricSdk.Services.Common {

	// Metadata.xml XPath class reference: path="/api/package[@name='io.fabric.sdk.android.services.common']/class[@name='Crash']"
	[global::Android.Runtime.Register ("io/fabric/sdk/android/services/common/Crash", DoNotGenerateAcw=true)]
	public partial class Crash : global::Java.Lang.Object {

		// Metadata.xml XPath class reference: path="/api/package[@name='io.fabric.sdk.android.services.common']/class[@name='Crash.FatalException']"
		[global::Android.Runtime.Register ("io/fabric/sdk/android/services/common/Crash$FatalException", DoNotGenerateAcw=true)]
		public partial class FatalException : global::Java.Lang.Object {

			internal static IntPtr java_class_handle;
			internal static IntPtr class_ref {
				get {
					// The nested Java class goes by its JNI binary name, with outer and inner
					// class joined by '$' rather than a dot.
					return JNIEnv.FindClass ("io/fabric/sdk/android/services/common/Crash$FatalException", ref java_class_handle);
				}
			}

			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return typeof (FatalException); }
			}

			protected FatalException (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		}

		// Metadata.xml XPath class reference: path="/api/package[@name='io.fabric.sdk.android.services.common']/class[@name='Crash.LoggedException']"
		[global::Android.Runtime.Register ("io/fabric/sdk/android/services/common/Crash$LoggedException", DoNotGenerateAcw=true)]
		public partial class LoggedException : global::Java.Lang.Object {

			internal static IntPtr java_class_handle;
			internal static IntPtr class_ref {
				get {
					// Same '$' form as FatalException's name; the handle is cached in
					// LoggedException's own field.
					return JNIEnv.FindClass ("io/fabric/sdk/android/services/common/Crash$LoggedException", ref java_class_handle);
				}
			}

			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return typeof (LoggedException); }
			}

			protected LoggedException (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		}

		/// <summary>
		/// The outer class's cache. The nested classes declare fields of the same name, which hide
		/// this one inside them, so each of the three caches its own class.
		/// </summary>
		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("io/fabric/sdk/android/services/common/Crash", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (Crash); }
		}

		protected Crash (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

	}
}
