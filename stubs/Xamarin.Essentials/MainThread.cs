// Stand-in for Xamarin.Essentials (reference build only for this target): only the members the app calls.
// The main thread is Xamarin.Forms': the action goes through Device.BeginInvokeOnMainThread.
using System;
using Xamarin.Forms;

namespace Xamarin.Essentials
{
    public static class MainThread
    {
        public static void BeginInvokeOnMainThread(Action action)
        {
            if (action == null)
                throw new ArgumentNullException(nameof(action));
            Device.BeginInvokeOnMainThread(action);
        }
    }
}
