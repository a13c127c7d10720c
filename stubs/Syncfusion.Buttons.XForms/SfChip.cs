// Stand-in for the Syncfusion.Buttons.XForms package (not served here): only the members the app calls.
// The app names only the chip's selection event arguments (SfChip.SelectionChangingEventArgs,
// SfChip.SelectionChangedEventArgs); no chip is created or wired anywhere.
using System;
using Xamarin.Forms;

namespace Syncfusion.Buttons.XForms
{
    public class SfChip : ContentView
    {
        public class SelectionChangingEventArgs : EventArgs
        {
            public object AddedItem { get; set; }
            public object RemovedItem { get; set; }
            public bool Cancel { get; set; }
        }

        public class SelectionChangedEventArgs : EventArgs
        {
            public object AddedItem { get; set; }
            public object RemovedItem { get; set; }
        }
    }
}
