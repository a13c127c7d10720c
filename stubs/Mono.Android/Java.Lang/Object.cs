// Stand-in for Mono.Android's Java.Lang.Object: the managed peer of a Java object, bound through the handle
// JNIEnv handed out. GetObject finds the peer already made for a handle, or makes one of the managed type
// TypeManager maps the object's Java class to (else of T) through its (IntPtr, JniHandleOwnership) constructor.
// The plain Android stand-ins (Activity, Bundle...) use the parameterless constructor and have no handle.
using System;
using System.Reflection;
using Android.Runtime;

namespace Java.Lang
{
    [Register("java/lang/Object", DoNotGenerateAcw = true)]
    public class Object : IJavaObject
    {
        static IntPtr java_class_handle;

        IntPtr _handle;

        public Object()
        {
        }

        public Object(IntPtr handle, JniHandleOwnership transfer)
        {
            if (handle != IntPtr.Zero)
                SetHandle(handle, transfer);
        }

        public IntPtr Handle => _handle;

        protected virtual IntPtr ThresholdClass => JNIEnv.FindClass("java/lang/Object", ref java_class_handle);

        protected virtual Type ThresholdType => typeof(Object);

        protected void SetHandle(IntPtr value, JniHandleOwnership transfer)
        {
            _handle = value;
            if (value != IntPtr.Zero)
                JNIEnv.RegisterPeer(value, this, transfer);
        }

        public static T? GetObject<T>(IntPtr jnienv, IntPtr handle, JniHandleOwnership transfer)
            where T : class, IJavaObject
        {
            return GetObject<T>(handle, transfer);
        }

        public static T? GetObject<T>(IntPtr handle, JniHandleOwnership transfer)
            where T : class, IJavaObject
        {
            if (handle == IntPtr.Zero)
                return null;
            var peer = JNIEnv.PeekPeer(handle);
            if (peer != null) {
                if (peer is T existing)
                    return existing;
                throw new InvalidCastException($"The peer of #{handle} is a {peer.GetType()}, not a {typeof(T)}.");
            }
            var type = typeof(T);
            var mapped = Java.Interop.TypeManager.GetJavaToManagedType(JNIEnv.GetObjectClassName(handle));
            if (mapped != null && type.IsAssignableFrom(mapped))
                type = mapped;
            if (type.IsAbstract || type.IsInterface)
                throw new NotSupportedException($"No concrete managed type to wrap #{handle} as {type}.");
            var activation = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
                    new[] { typeof(IntPtr), typeof(JniHandleOwnership) }, null)
                ?? throw new NotSupportedException($"{type} has no (IntPtr, JniHandleOwnership) constructor.");
            try {
                return (T)activation.Invoke(new object[] { handle, transfer });
            } catch (TargetInvocationException ex) when (ex.InnerException != null) {
                throw ex.InnerException;
            }
        }
    }
}
