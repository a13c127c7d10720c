/*
 * Code-behind for a settings screen bound to a SettingsViewModel. Two buttons ask for confirmation
 * and then empty a local table through one breadcrumb repository, which the constructor creates
 * and both handlers share. A third button opens the GPS configuration page modally.
 */
using ZenlaNor.Interfaces;
using ZenlaNor.Models.Entities;
using ZenlaNor.Repositories;
using ZenlaNor.ViewModels.GpsBcTesting;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenlaNor.Views.GpsBcTesting
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : ContentPage
    {
        private IGPSBreadCrumbRepository _gpsBreadCrumbRepository;
        public SettingsPage()
        {
            InitializeComponent();

            BindingContext = new SettingsViewModel();
            _gpsBreadCrumbRepository = new GPSBreadCrumbRepository();
        }

        async void DeleteButton_Clicked(System.Object sender, System.EventArgs e)
        {
            // DisplayAlert resolves to true only when Yes is tapped, so choosing No leaves the
            // stored coordinates untouched.
            if (await DisplayAlert("Confirm","Delete all gps coordinate data?", "Yes","No"))
            {
                _gpsBreadCrumbRepository.TruncateTableAsync<GpsBcLocalCopy>();
            }
        }

        async void DeleteLogButton_Clicked(System.Object sender, System.EventArgs e)
        {
            if (await DisplayAlert("Confirm", "Delete local Log?", "Yes", "No"))
            {
                // Same confirm-then-truncate step, but it clears the local log entries rather than
                // the coordinate copies.
                _gpsBreadCrumbRepository.TruncateTableAsync<LocalLogEntry>();
            }
        }

        async void ConfigureButton_Clicked(System.Object sender, System.EventArgs e)
        {
            await App.PushModalPageAsync(new ConfigureGpsPage(), null,true);        }
    }
}
