// Stand-in for Mono.Android's Android.Runtime.JValue: one JNI argument slot (the C jvalue union).
// JNIEnv reads the slot back by the JNI signature of the method called.
using System;
using System.Runtime.InteropServices;

namespace Android.Runtime
{
    [StructLayout(LayoutKind.Explicit)]
    public struct JValue
    {
        [FieldOffset(0)] internal byte z;
        [FieldOffset(0)] internal sbyte b;
        [FieldOffset(0)] internal char c;
        [FieldOffset(0)] internal short s;
        [FieldOffset(0)] internal int i;
        [FieldOffset(0)] internal long j;
        [FieldOffset(0)] internal float f;
        [FieldOffset(0)] internal double d;
        [FieldOffset(0)] internal IntPtr l;

        public JValue(bool value) : this()
        {
            z = value ? (byte)1 : (byte)0;
        }

        public JValue(int value) : this()
        {
            i = value;
        }

        public JValue(IntPtr value) : this()
        {
            l = value;
        }

        public JValue(IJavaObject? value) : this()
        {
            l = value == null ? IntPtr.Zero : value.Handle;
        }
    }
}
