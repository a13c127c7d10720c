/*
 * Creates the page with its view model, then centers the map on the device's current position with
 * a one-kilometre radius, keeping the default region if that fails.
 */
using ZenlaNor.ViewModels.GpsBcTesting;
using Plugin.Geolocator;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenlaNor.Views.GpsBcTesting
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MapPage : ContentPage
    {
        #region Constructor

        public MapPage()
        {
            BindingContext = new MapViewModel();
            InitializeComponent();
            // Queued on the main thread so the constructor returns at once and MoveToRegion runs
            // on the UI thread.
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                var locator = CrossGeolocator.Current;
                locator.DesiredAccuracy = 20;
                // Waits up to two seconds with no cancellation token and also asks for heading.
                var result = await locator.GetPositionAsync(TimeSpan.FromSeconds(2), null, true);
                Map.MoveToRegion(Xamarin.Forms.Maps.MapSpan.FromCenterAndRadius(new Xamarin.Forms.Maps.Position(result.Latitude, result.Longitude), Xamarin.Forms.Maps.Distance.FromKilometers(1))
            );
                }
                catch (Exception)
                {
                    // Position unavailable; the map keeps its default region.
                }
            });
        }

        #endregion Constructor
    }
}
