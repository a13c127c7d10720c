/*
 * Page that asks the view model bound to its content to load locations each time it appears, and
 * closes itself as a modal when the back button is pressed.
 */
using System;
using ZenlaNor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenlaNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LocationsPage : LocationsPageXaml
    {
        public LocationsPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            // The binding context is cast to LocationsViewModel, so any other context throws
            // InvalidCastException.
            base.OnAppearing();

            ((LocationsViewModel)Content.BindingContext).GetLocationsAsync();
        }

        protected override bool OnBackButtonPressed()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Application.Current.MainPage.Navigation.PopModalAsync();
            });

            // True marks the press as handled, so default back navigation is skipped and the
            // queued modal pop does the closing.
            return true;
        }
    }
}
