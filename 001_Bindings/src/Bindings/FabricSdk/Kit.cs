using System;
using Android.Runtime;

namespace Bindings.FabricSdk {

	// Metadata.xml XPath class reference: path="/api/package[@name='io.fabric.sdk.android']/class[@name='Kit']"
	[global::Android.Runtime.Register ("io/fabric/sdk/android/Kit", DoNotGenerateAcw=true)]
	public abstract partial class Kit : global::Java.Lang.Object {

		// Private: Kit comes from the Fabric SDK binding, whose internals Answers does not see (it declares its own).
		static IntPtr java_class_handle;
		static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("io/fabric/sdk/android/Kit", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (Kit); }
		}

		protected Kit (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		public abstract string Identifier {
			// Metadata.xml XPath method reference: path="/api/package[@name='io.fabric.sdk.android']/class[@name='Kit']/method[@name='getIdentifier' and count(parameter)=0]"
			[Register ("getIdentifier", "()Ljava/lang/String;", "GetGetIdentifierHandler")] get;
		}

		public abstract string Version {
			// Metadata.xml XPath method reference: path="/api/package[@name='io.fabric.sdk.android']/class[@name='Kit']/method[@name='getVersion' and count(parameter)=0]"
			[Register ("getVersion", "()Ljava/lang/String;", "GetGetVersionHandler")] get;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='io.fabric.sdk.android']/class[@name='Kit']/method[@name='doInBackground' and count(parameter)=0]"
		[Register ("doInBackground", "()Ljava/lang/Object;", "GetDoInBackgroundHandler")]
		protected abstract global::Java.Lang.Object DoInBackground ();

	}
}
