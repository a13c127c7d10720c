// Stand-in for Mono.Android's Android.Runtime.IJavaObject: a managed object that stands for a Java object.
namespace Android.Runtime
{
    public interface IJavaObject
    {
        System.IntPtr Handle { get; }
    }
}
