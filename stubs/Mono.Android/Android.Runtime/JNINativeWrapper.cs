// Stand-in for Mono.Android's Android.Runtime.JNINativeWrapper. On a device CreateDelegate wraps a JNI
// callback so that a managed exception becomes a pending Java exception; with no JVM here nothing calls
// the callbacks from Java, so the delegate is handed back as it is.
using System;

namespace Android.Runtime
{
    public static class JNINativeWrapper
    {
        public static Delegate CreateDelegate(Delegate dlg)
        {
            if (dlg == null)
                throw new ArgumentNullException(nameof(dlg));
            return dlg;
        }
    }
}
