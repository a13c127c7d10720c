/*
 * Hosts an employee punch map and keeps it in step with its PunchMapViewModel through
 * MessagingCenter messages. A refresh message redraws the map and shows it two seconds later.
 * RefreshMap does the same for a filter and copies the chosen dates and employee into the view
 * model. A location message starts one GPS poll that writes accuracy and latitude/longitude text
 * into the view model every five seconds. The static ContinueTimer flag gates that poll:
 * OnAppearing subscribes again, and OnDisappearing unsubscribes and clears the flag, which ends
 * the loop.
 */
using ZenlaNor.Helpers;
using ZenlaNor.Interfaces;
using ZenlaNor.ViewModels;
using ZenlaNor.Views.Custom;
using SELLATIX.Base;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenlaNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PunchMapScreenPage : PunchMapScreenPageXaml, IContentPageTabView
    {
        /// <summary>
        /// Static, so one flag is shared by every instance of the page; while it is set,
        /// ShowCurrentLocation will not start a second poll.
        /// </summary>
        public static  bool ContinueTimer;
        public PunchMapScreenPage()
        {
            ContinueTimer = false;
            InitializeComponent();
            // The map stays hidden until the first refresh message has been handled.
            employeePunchMapView.IsVisible = false;
            MessagingCenter.Subscribe<PunchMapViewModel, EmployeePunchMapRefreshParameters>(this, "EmplyeePunchMap", OnMapRefreshRequested);
            employeePunchMapView.IsMapPageVisible = true;
        }

        private async void OnMapRefreshRequested(PunchMapViewModel sender, EmployeePunchMapRefreshParameters values)
        {
            await employeePunchMapView.RefreshMap(values);
            await Task.Delay(2000);
            employeePunchMapView.IsVisible = true;
        }

        public async Task RefreshMap(EmployeePunchMapRefreshParameters values)
        {
            // The page's content must be bound to a PunchMapViewModel, or this cast throws
            // InvalidCastException, as do the same casts in the other methods.
            PunchMapViewModel viewModel = (PunchMapViewModel)Content.BindingContext;
            viewModel.IsLoading = true;
            // Unlike the message handler, this passes filter: true and shows the map with no
            // delay.
            await employeePunchMapView.RefreshMap(values, filter: true);
            employeePunchMapView.IsVisible = true;            
            viewModel.SelectedStartEndDate = values.StartEndDates;
            viewModel.SelectedEmpId = values.EmployeeId;
            viewModel.IsLoading = false;            
        }

        public void FilterClosed()
        {
            var viewModel = (PunchMapViewModel)Content.BindingContext;
            viewModel.FilterClosed();
        }

        protected override void OnDisappearing()
        {
            // Both subscriptions are removed here and added again in OnAppearing, so returning
            // to the page does not stack handlers.
            MessagingCenter.Unsubscribe<PunchMapViewModel, EmployeePunchMapRefreshParameters>(this, "EmplyeePunchMap");
            // Clearing the flag ends the poll loop after its current pass.
            ContinueTimer = false;
            MessagingCenter.Unsubscribe<PunchMapViewModel, string>(this, "NotifyMsgLocation");
            employeePunchMapView.IsMapPageVisible = false;
            base.OnDisappearing();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            var viewModel = (PunchMapViewModel)Content.BindingContext;
            viewModel.ShowButtonDisplay = true;
            viewModel.LatLongDisplay = false;
            // The string argument is ignored, and the task that ShowCurrentLocation returns is not
            // awaited.
            MessagingCenter.Subscribe<PunchMapViewModel, string>(this, "NotifyMsgLocation", (sender, arg) =>
            {
                ShowCurrentLocation();
            });
            // Removing the subscription first keeps the constructor's subscription from being
            // registered a second time on first appearance.
            MessagingCenter.Unsubscribe<PunchMapViewModel, EmployeePunchMapRefreshParameters>(this, "EmplyeePunchMap");
            MessagingCenter.Subscribe<PunchMapViewModel, EmployeePunchMapRefreshParameters>(this, "EmplyeePunchMap", OnMapRefreshRequested);
            employeePunchMapView.IsMapPageVisible = true;
        }

        async Task ShowCurrentLocation()
        {
            var viewModel = (PunchMapViewModel)Content.BindingContext;
            // If a poll is already running, no new one starts and only IsLoading is cleared.
            if (!ContinueTimer)
            {
                // Set before the first await, so a second message that arrives during the checks
                // below does not start another poll.
                ContinueTimer = true;
                IGeolocator locator = CrossGeolocator.Current;
                if (Device.RuntimePlatform == Device.Android)
                {
                    // On Android the desired accuracy is 100 metres and location availability is
                    // checked. On failure the button returns and the flag is cleared, so a later
                    // message can retry.
                    locator.DesiredAccuracy = 100;
                    if (!await Helpers.Location.CheckAvailable(false))
                    {                        
                        viewModel.ShowButtonDisplay = true;
                        viewModel.LatLongDisplay = false;
                        viewModel.IsLoading = false;
                        ContinueTimer = false;
                        return;
                    }
                }

                Position position = null;
                try
                {
                    // Waits at most two seconds. Any exception is swallowed and handled like a
                    // null position.
                    position = await locator.GetPositionAsync(timeout: TimeSpan.FromSeconds(2), null, true);
                }
                catch (Exception)
                {
                }
                if (position == null)
                {
                    ContinueTimer = false;
                    viewModel.ShowButtonDisplay = true;
                    viewModel.LatLongDisplay = false;
                    viewModel.IsLoading = false;
                    return;
                }
                viewModel.ShowButtonDisplay = false;
                viewModel.LatLongDisplay = true;
                // For example, an accuracy of 1 gives "1.0 Meter" and 12.34 gives "12.3 Meters".
                // Coordinates are rounded to two decimals.
                viewModel.CurrantGPSAccuracy = $"Current GPS Accuracy: {position.Accuracy:0.0} Meter{(position.Accuracy==1 ? "" : "s")}";
                viewModel.LatLong = $"Lat/Long: {position.Latitude:0.00}, {position.Longitude:0.00}";
                // The loop polls GetLastKnownLocationAsync every five seconds until ContinueTimer
                // is set false, which happens when the page disappears.
                Task.Run(async () =>
                {
                    while (ContinueTimer)
                    {
                        // Posted to the main thread because it sets bound view-model properties
                        // and moves the map. A null last-known position leaves the text unchanged,
                        // but the map still moves.
                        Action updateLocation = async delegate
                        {
                            Position newPosition;
                            newPosition = await locator.GetLastKnownLocationAsync();
                            if (viewModel != null && newPosition != null)
                            {
                                viewModel.CurrantGPSAccuracy = $"Current GPS Accuracy: {newPosition.Accuracy:0.0} Meter{(newPosition.Accuracy==1 ? "" : "s")}";
                                viewModel.LatLong = $"Lat/Long: {newPosition.Latitude:0.00}, {newPosition.Longitude:0.00}";
                            }
                            await employeePunchMapView.MoveToCurrentLocationAsync();
                        };
                        // BeginInvokeOnMainThread does not wait for the async delegate, so the
                        // five-second delay starts at once.
                        MainThread.BeginInvokeOnMainThread(updateLocation);
                        // Checking again skips the delay once the flag has been cleared.
                        if (ContinueTimer)
                            await Task.Delay(TimeSpan.FromSeconds(5));
                    }
                });
            }
            // Reached after a successful start or when a poll is already running. The failure
            // paths clear IsLoading themselves.
            viewModel.IsLoading = false;
        }

         async void OnActionSheetCancelDeleteClicked(object sender, EventArgs e)
        {
            // Shows "Delete" as the destructive button beside "Photo Roll" and "Email". The chosen
            // option is not used.
            await DisplayActionSheet(null, null, null, "Delete", "Photo Roll", "Email");
        }

        /// <summary>
        /// These interface hooks call the base page's handlers directly and skip this class's
        /// overrides, so subscriptions and ContinueTimer are left untouched.
        /// </summary>
        public void OnContentAppearing()
        {
            base.OnAppearing();            
        }
        public void OnContentDisappearing()
        {
            base.OnDisappearing();
        }
    }
}
