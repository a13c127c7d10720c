// Stand-in for Mono.Android's Android.Runtime.ResourceIdManager. On a device UpdateIdValues copies the app's
// resource ids into the Resource classes of the Android libraries it uses; no such library assembly exists
// here, so the one pass it makes has nothing to copy.
namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        static bool _idsUpdated;

        public static void UpdateIdValues()
        {
            if (_idsUpdated)
                return;
            _idsUpdated = true;
        }
    }
}
