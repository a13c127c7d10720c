// Stand-in for the Rg.Plugins.Popup package (not served here): only the members the app calls.
// A PopupPage is a ContentPage shown above the navigation stacks; PopupNavigation keeps the stack.
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        /// <summary>
        /// Called when the user taps outside the popup's content. Returning true closes the popup.
        /// </summary>
        protected virtual bool OnBackgroundClicked()
        {
            return true;
        }

        /// <summary>
        /// The platform's entry for a tap on the background (the host calls it, as the Android renderer does).
        /// </summary>
        public void SendBackgroundClick()
        {
            if (OnBackgroundClicked())
                ((PopupNavigationImplementation)PopupNavigation.Instance).Remove(this);
        }
    }
}
