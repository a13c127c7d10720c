/*
 * Lets the user place a punch location on a map, either by searching an address, tapping the map,
 * or loading an existing location. The map is built in code rather than in XAML and sized from the
 * screen width. Every path that moves the location redraws one pin and one proximity circle,
 * writes the coordinates into the view model and records them in _currentPosition. The proximity
 * picker later reads that field to redraw the circle. The view model must be set as the content's
 * binding context before InitMap runs, because InitMap and every handler cast it back.
 */
using ZenlaNor.ViewModels;
using System;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenlaNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LocationEditPage : LocationEditPageXaml
    {
        /// <summary>
        /// Created in InitMap and added to the mapLocation container; the handlers below all draw
        /// on this instance.
        /// </summary>
        public Xamarin.Forms.Maps.Map map { get; set; }
        /// <summary>
        /// Position of the pin currently drawn. It stays at the default (0,0) until a position is
        /// drawn, and the proximity handler treats that as nothing to redraw.
        /// </summary>
        private Xamarin.Forms.Maps.Position _currentPosition;

        /// <summary>
        /// The binding context is assigned before InitMap because InitMap casts it to
        /// LocationEditViewModel to set IsMapVisible.
        /// </summary>
        public LocationEditPage(Models.Entities.PunchMap location)
        {
            InitializeComponent();
            Content.BindingContext = new LocationEditViewModel(location);
            InitMap(location);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        /// <summary>
        /// Returning true stops the platform from leaving the page itself; the view model's back
        /// command runs on the main thread and handles what happens next.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                await ((LocationEditViewModel)this.Content.BindingContext).BackCommandAssetCommand();
            });
            
            return true;
        }

        /// <summary>
        /// Any exception while building the map is caught and ignored, so the page still opens
        /// without a map.
        /// </summary>
        public void InitMap(Models.Entities.PunchMap location)
        {
            try
            {
                var viewModel = (LocationEditViewModel)this.Content.BindingContext;
                map = new Xamarin.Forms.Maps.Map();
                var info = Xamarin.Essentials.DeviceDisplay.MainDisplayInfo;
                double size = 0;
                // Converts the pixel width to device-independent units, e.g. 1080 px at density
                // 2.625 gives about 411.4. That value is used as the height of the frame, the
                // container and the map. Anything under 100, such as a width of 0, falls back to
                // 200.
                size = info.Width / info.Density;
                if (size < 100) size = 200;

                // Only on Android, the surrounding scroll view is set to ignore input.
                if (Xamarin.Forms.Device.RuntimePlatform == "Android")
                {
                    locationEditScrollView.InputTransparent = true;
                }

                mapFrame.HeightRequest = size;
                mapLocation.HeightRequest = size;
                map.HeightRequest = size;
                viewModel.IsMapVisible = true;

                map.VerticalOptions = LayoutOptions.FillAndExpand;
                // The click handler is attached before the map is added, so taps are handled from
                // the start.
                map.MapClicked += Map_MapClicked;
                mapLocation.Children.Add(map);
                // An existing location is drawn only when its PunchRule is "1". A null location or
                // any other rule shows a wide 1500-mile view around a fixed centre, with no pin.
                if (location != null && location.PunchRule == "1")
                {
                    DisplayExistingLocation(location);
                }
                else
                {
                    var mapSpan = Xamarin.Forms.Maps.MapSpan.FromCenterAndRadius(
                    new Xamarin.Forms.Maps.Position(39.5, -98.35), Xamarin.Forms.Maps.Distance.FromMiles(1500));
                    map.MoveToRegion(mapSpan);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// InitMap does not await this method, so the drawing may finish after InitMap has
        /// returned.
        /// </summary>
        private async void DisplayExistingLocation(Models.Entities.PunchMap location)
        {
            await Device.InvokeOnMainThreadAsync(() =>
            {
               
                var position = new Xamarin.Forms.Maps.Position(Convert.ToDouble(location.Latitude, CultureInfo.InvariantCulture), Convert.ToDouble(location.Longitude, CultureInfo.InvariantCulture));
                // If either coordinate is exactly 0, the location counts as unset and nothing is
                // drawn.
                if (position.Latitude != 0 && position.Longitude != 0)
                {
                    // The view's radius is the proximity plus 100 metres, e.g. proximity 200 gives
                    // a 300 m view around a 200 m circle, leaving a margin outside the ring.
                    var mapSpan = Xamarin.Forms.Maps.MapSpan.FromCenterAndRadius(position, Xamarin.Forms.Maps.Distance.FromMeters(Convert.ToDouble(location.Proximity) + 100));
                    map.MoveToRegion(mapSpan);
                    var circle = new Xamarin.Forms.Maps.Circle
                    {
                        Center = position,
                        Radius = Xamarin.Forms.Maps.Distance.FromMeters(Convert.ToDouble(location.Proximity)),
                        StrokeColor = Color.FromHex("#FF621A"),
                        StrokeWidth = 8f,
                        FillColor = Color.FromHex("#33FF621A")
                    };
                    var pin = new Xamarin.Forms.Maps.Pin
                    {
                        Label = (string.IsNullOrWhiteSpace(location.LocationName)) ? "" : location.LocationName,
                        Type = Xamarin.Forms.Maps.PinType.Place,
                        Position = position
                    };

                    // The collections are cleared before adding, so the map holds one pin and one
                    // circle at most.
                    _currentPosition = position;
                    map.MapElements.Clear();
                    map.Pins.Clear();
                    map.Pins.Add(pin);
                    map.MapElements.Add(circle);
                }
            });
        }

        /// <summary>
        /// Geocodes the search text and moves the pin to the first result.
        /// </summary>
        private async void SearchButton_Clicked(object sender, EventArgs e)
        {
            var viewModel = (LocationEditViewModel)this.Content.BindingContext;
            try
            {
                await Device.InvokeOnMainThreadAsync(async () =>
                {
                    // Blank search text does nothing and shows no alert.
                    if (string.IsNullOrWhiteSpace(mapEntry.Text))
                    {
                        return;
                    }

                    var geocoder = new Xamarin.Forms.Maps.Geocoder();
                    var locationPositions = await geocoder.GetPositionsForAddressAsync(mapEntry.Text);
                    var count = locationPositions.ToList().Count;

                    // With no results, FirstOrDefault returns a default Position of (0,0), which
                    // falls into the "No location found" branch below.
                    var position = locationPositions.FirstOrDefault();

                    if (position.Latitude != 0 && position.Longitude != 0)
                    {
                        // Writing the coordinates into the view model ties the saved location to
                        // the search result, not only to the drawing.
                        viewModel.Latitude.Value = position.Latitude;
                        viewModel.Longitude.Value = position.Longitude;

                        // The circle uses the proximity currently held in the view model, so it
                        // matches the picker's value.
                        var mapSpan = Xamarin.Forms.Maps.MapSpan.FromCenterAndRadius(position, Xamarin.Forms.Maps.Distance.FromMeters(viewModel.Proximity.Value + 100));
                        map.MoveToRegion(mapSpan);
                        var circle = new Xamarin.Forms.Maps.Circle
                        {
                            Center = position,
                            Radius = Xamarin.Forms.Maps.Distance.FromMeters(viewModel.Proximity.Value),
                            StrokeColor = Color.FromHex("#FF621A"),
                            StrokeWidth = 8f,
                            FillColor = Color.FromHex("#33FF621A")
                        };
                        var pin = new Xamarin.Forms.Maps.Pin
                        {
                            Label = (string.IsNullOrWhiteSpace(viewModel.LocationName.Value)) ? "" : viewModel.LocationName.Value,
                            Type = Xamarin.Forms.Maps.PinType.Place,
                            Position = position
                        };

                        _currentPosition = position;
                        map.MapElements.Clear();
                        map.Pins.Clear();
                        map.Pins.Add(pin);
                        map.MapElements.Add(circle);
                    }
                    else
                    {
                        await DisplayAlert("", "No location found. Please try again.", "Ok");
                    }
                });
            }
            catch (Exception ex)
            {
                // Geocoding or drawing failures are sent to App Center Crashes instead of being
                // shown to the user.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// A tap on the map moves the location to the tapped point, with the same drawing steps as
        /// a search.
        /// </summary>
        private async void Map_MapClicked(object sender, Xamarin.Forms.Maps.MapClickedEventArgs e)
        {
            var viewModel = (LocationEditViewModel)this.Content.BindingContext;
            try
            {
                await Device.InvokeOnMainThreadAsync(() =>
                {
                    Xamarin.Forms.Maps.Position position = e.Position;
                    // A tap that lands exactly on latitude 0 or longitude 0 is ignored.
                    if (position.Latitude != 0 && position.Longitude != 0)
                    {
                        viewModel.Latitude.Value = position.Latitude;
                        viewModel.Longitude.Value = position.Longitude;
                        var mapSpan = Xamarin.Forms.Maps.MapSpan.FromCenterAndRadius(position, Xamarin.Forms.Maps.Distance.FromMeters(viewModel.Proximity.Value + 100));
                        map.MoveToRegion(mapSpan);
                        var circle = new Xamarin.Forms.Maps.Circle
                        {
                            Center = position,
                            Radius = Xamarin.Forms.Maps.Distance.FromMeters(viewModel.Proximity.Value),
                            StrokeColor = Color.FromHex("#FF621A"),
                            StrokeWidth = 8f,
                            FillColor = Color.FromHex("#33FF621A")
                        };
                        var pin = new Xamarin.Forms.Maps.Pin
                        {
                            Label = (string.IsNullOrWhiteSpace(viewModel.LocationName.Value)) ? "" : viewModel.LocationName.Value,
                            Type = Xamarin.Forms.Maps.PinType.Place,
                            Position = position
                        };
                        _currentPosition = position;
                        map.MapElements.Clear();
                        map.Pins.Clear();
                        map.Pins.Add(pin);
                        map.MapElements.Add(circle);
                    }
                });
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Opens a help page in the browser the system prefers; a failure to launch is reported to
        /// App Center.
        /// </summary>
        private async void FindOutMore_Tapped(object sender, EventArgs e)
        {
            try
            {
                await Xamarin.Essentials.Browser.OpenAsync("https://www.punchclockvendor.example/How-Employee-Punch-GPS-Works.aspx", Xamarin.Essentials.BrowserLaunchMode.SystemPreferred);
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Stores the chosen distance, then redraws around the last drawn position so the circle
        /// shows the new radius. For example, changing from 100 to 500 sets a 600 m view and a 500
        /// m circle. Before any position exists, only the view model value changes.
        /// </summary>
        private async void ProximityChoice_SelectionChanged(object sender, Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            try
            {
                var viewModel = (LocationEditViewModel)this.Content.BindingContext;
                var selection = e.Value as ProximityChoice;
                if (viewModel != null)
                {
                    // If the selected item is not a ProximityChoice, Proximity keeps its old
                    // value, but the redraw still runs.
                    if (selection != null) viewModel.Proximity.Value = selection.Value;

                    await Device.InvokeOnMainThreadAsync(() =>
                    {
                        var position = _currentPosition;
                        if (position.Latitude != 0 && position.Longitude != 0)
                        {
                            // Writes the unchanged coordinates back into the view model, keeping
                            // it in step with the pin.
                            viewModel.Latitude.Value = position.Latitude;
                            viewModel.Longitude.Value = position.Longitude;
                            var mapSpan = Xamarin.Forms.Maps.MapSpan.FromCenterAndRadius(position, Xamarin.Forms.Maps.Distance.FromMeters(viewModel.Proximity.Value + 100));
                            map.MoveToRegion(mapSpan);
                            var circle = new Xamarin.Forms.Maps.Circle
                            {
                                Center = position,
                                Radius = Xamarin.Forms.Maps.Distance.FromMeters(viewModel.Proximity.Value),
                                StrokeColor = Color.FromHex("#FF621A"),
                                StrokeWidth = 8f,
                                FillColor = Color.FromHex("#33FF621A")
                            };
                            var pin = new Xamarin.Forms.Maps.Pin
                            {
                                Label = (string.IsNullOrWhiteSpace(viewModel.LocationName.Value)) ? "" : viewModel.LocationName.Value,
                                Type = Xamarin.Forms.Maps.PinType.Place,
                                Position = position
                            };
                            _currentPosition = position;
                            map.MapElements.Clear();
                            map.Pins.Clear();
                            map.Pins.Add(pin);
                            map.MapElements.Add(circle);
                        }
                    });
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
