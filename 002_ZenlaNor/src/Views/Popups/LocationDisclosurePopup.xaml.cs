/*
 * Shows a location-disclosure popup whose view model is built from a callback and a map of
 * permission flags; tapping outside the popup runs that callback before the default background
 * handling.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZenlaNor.ViewModels.Popups;
using Rg.Plugins.Popup.Pages;

namespace ZenlaNor.Views.Popups
{	
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LocationDisclosurePopup : PopupPage
	{
		public LocationDisclosurePopup (Action setFunction, Dictionary<string, bool> locationPermissions)
		{
			InitializeComponent ();

            BindingContext = new LocationDisclosureViewModel(setFunction, 
                                                             locationPermissions);
		}

        protected override bool OnBackgroundClicked()
        {
            var vmContext = Content.BindingContext as LocationDisclosureViewModel;
            // The callback runs on each background tap, before the base handler decides whether to
            // close.
            vmContext.SetFunction?.Invoke();

            // The base result tells the popup library whether to dismiss the page.
            return base.OnBackgroundClicked();
        }
	}
}
