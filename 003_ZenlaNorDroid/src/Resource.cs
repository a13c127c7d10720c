/*
 * Resource's static constructor refreshes Android resource IDs before the class's first use.
 */
#pragma warning disable 1591

namespace ZenlaNor.Droid {
	public partial class Resource {

		static Resource() {
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
	}
}
#pragma warning restore 1591
