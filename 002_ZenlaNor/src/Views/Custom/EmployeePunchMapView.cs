using ZenlaNor.Controls;
using ZenlaNor.Enums;
using ZenlaNor.Helpers;
using ZenlaNor.Interfaces.Entities;
using ZenlaNor.Models.Entities;
using ZenlaNor.Services.Entities;
using Plugin.Geolocator;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;

namespace ZenlaNor.Views.Custom
{

    public partial class EmployeePunchMapView : ContentView
    {
        private static readonly int MergeMax = 10;
        private readonly IPunchMap _punchMapService;
        private readonly IGPSBreadCrumb _gpsBreadCrumbService;
        private int _mapRefreshCounter = 0;
        private const double MINIMUM_RADIUS_KILOMETERS = 0.1;
        public bool AutoRefreshMap { get; set; }
        public bool IsMapPageVisible { get; set; }
        public long TrailSelectedEmployeeId { get; set; }
        public bool IsAutoMapRefreshRunning { get; set; }
        private readonly bool _requesterIsAdminOrManager = true;

        public EmployeePunchMapView()
        {
            InitializeComponent();
            _punchMapService = DependencyService.Get<IPunchMap>();
            _gpsBreadCrumbService = new GPSBreadCrumbService();
            var userRole = SettingHelper.AccountAuthData[0].UserRole;
            // Only a role containing employee but neither manager nor admin is treated as
            // non-privileged; any other role keeps the default of true.
            if (userRole.Contains(UserRoles.Employee.ToString().ToLower()))
            {
                if (!userRole.Contains(UserRoles.Manager.ToString().ToLower()))
                {
                    if (!userRole.Contains(UserRoles.Admin.ToString().ToLower()))
                    {
                        _requesterIsAdminOrManager = false;
                    }
                }
            }
        }

        public async Task RefreshMap(EmployeePunchMapRefreshParameters param, bool filter = false)
        {
            try
            {
                var accountId = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
                var accountKey = SettingHelper.AccountAuthData[0].fldAccountKey;
                string startDate = "", endDate = "";
                long empID = 0;
                long mngrID = 0;

                if (param.EmployeeId != null)
                {
                    empID = TryConvert.ToInt64(param.EmployeeId, 0);
                }

                if (param.StartEndDates == null)
                {
                    var date = DateTime.Today;
                    //currently only allow for looking at same day
                    startDate = date.ToStringN("MM/dd/yyyy");
                    endDate = date.ToStringN("MM/dd/yyyy");
                }
                else
                {
                    startDate = param.StartEndDates;
                    endDate = param.StartEndDates;
                }

                var userRole = SettingHelper.AccountAuthData[0].UserRole;
                //non-manager, non-admin
                if (userRole.Contains(UserRoles.Employee.ToString().ToLower()))
                {
                    if (!userRole.Contains(UserRoles.Manager.ToString().ToLower()))
                    {
                        if (!userRole.Contains(UserRoles.Admin.ToString().ToLower()))
                        {
                            // Plain employees are always limited to their own ID, whatever
                            // EmployeeId was passed.
                            empID = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldEmployeePID);
                        }
                    }
                }
                //local case manager
                if (userRole.Contains(UserRoles.Manager.ToString().ToLower()))
                {
                    //not admin Case Manager
                    if (!userRole.Contains(UserRoles.Admin.ToString().ToLower()))
                    {
                        // Managers who are not admins are limited by their manager ID; admins send
                        // 0 for both filters.
                        mngrID = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldManagerPID);
                    }
                }
                //get punch data
                var data = await _punchMapService.GetPunchMapLocationList(accountId, accountKey, mngrID, empID, startDate, endDate, 0, 0);
                //get breadcrumb data
                DateTime breadCrumbFromDateTime = TryConvert.ToDateTime(startDate, DateTime.Today);
                // The end of the range is the start of the next day, to cover the whole selected
                // day. If endDate fails to parse, the fallback is DateTime.Now, which gives now
                // plus 24 hours.
                var endTime = TryConvert.ToDateTime(endDate, DateTime.Now).AddHours(24);
                var breadCrumbToDateFromDateTimeUtc = breadCrumbFromDateTime.ToUniversalTime();
                var breadCrumbToDateToDateTimeUtc = endTime.ToUniversalTime();

                // -9999 is passed instead of 0 when no employee is selected, with the role flag,
                // so the service decides which trails are returned.
                List<GPSBreadCrumb> gpsBreadCrumbs = await _gpsBreadCrumbService.GetGPSBreadCrumbs(accountId, accountKey,
                    empID == 0 ? -9999 : empID,
                    _requesterIsAdminOrManager,
                    0,
                    breadCrumbToDateFromDateTimeUtc,
                    breadCrumbToDateToDateTimeUtc,
                    10000);

                // Pins, custom pins and circles are cleared together, because ShowPins adds every
                // CustomPin to Pins and the two lists must stay in step.
                ClearPinsAndCircles();
                var tempPunches = new List<PunchMaps>();

                //adds punch and locations pins on map
                if (data != null)
                {
                    if (param.IsFromPunchMap)
                    {
                        if (data.PunchList.Count == 0)
                        {
                            // On the punch map screen, an empty punch list unsubscribes this view
                            // from "DashboardItem" messages.
                            MessagingCenter.Unsubscribe<ViewModels.PunchMapViewModel, string>(this, "DashboardItem");
                        }
                    }

                    // Punches with no coordinates for both in and out are dropped before pins are
                    // built; punches with only one side located are kept.
                    data.PunchList.RemoveAll(x => x.InLatitude == "0.0" && x.InLongitude == "0.0" && x.OutLatitude == "0.0" && x.OutLongitude == "0.0");

                    tempPunches.Add(data);
                    ShowPins(tempPunches);
                }

                //adds breadcrumb pins on map
                if (gpsBreadCrumbs != null && gpsBreadCrumbs.Count > 0)
                {
                    ShowBreadCrumbs(gpsBreadCrumbs, false);
                }

                if (data != null || gpsBreadCrumbs != null)
                {
                    await CenterMapOnActivity(filter);
                }

                //start Map Trail to show latest breadcrumbs
                if (breadCrumbFromDateTime.Date == DateTime.Now.Date && empID > 0)
                {
                    //(empID=0 means any Admin/Manager/Supervisor viewing the map)
                    //(empID>0 means an Employee punch map filtered on empID OR an Admin/Manager/Supervisor filtered to an empID)
                    Task.Run(() =>
                    {
                        // This runs on a pool thread and does not await RefreshBreadCrumbs; errors
                        // in the loop are tracked by its own catch.
                        TrailSelectedEmployeeId = empID;
                        if (!IsAutoMapRefreshRunning)
                        {
                            AutoRefreshMap = true;
                            RefreshBreadCrumbs(accountId, accountKey);
                        }
                    }).ConfigureAwait(false);
                }
                else
                {
                    // Clearing the flag makes any running loop exit after its current delay.
                    AutoRefreshMap = false;
                }
            }
            catch (Exception e)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
            }
        }

        private void ShowBreadCrumbs(List<GPSBreadCrumb> gpsBreadCrumbs, bool autoRefresh)
        {
            try
            {
                if (gpsBreadCrumbs.Count <= 0)
                {
                    return;
                }

                // The highest ID in this batch gets the LastKnownBreadCrumb marker, so the marker
                // is only correct when each batch holds the newest points.
                var lastGpsBreadCrumbId = gpsBreadCrumbs.Max(x => x.GPSBreadCrumbID);

                // On auto refresh, the earlier last-known pin is demoted before new points are
                // added so only one pin carries that marker. Its marker pin is removed by matching
                // the exact position; the CustomPin entry stays in the list.
                if (autoRefresh && gpsBreadCrumbs.Count > 1)
                {
                    //* remove previously shown lastknown pin id *
                    var previousPin = PunchMap.CustomPins.LastOrDefault(x => x.PinId == "LastKnownBreadCrumb");
                    if (previousPin != null)
                    {
                        previousPin.PinId = "GPSBreadCrumb";
                        var pinToRemove = PunchMap.Pins.LastOrDefault(x => x.Position.Latitude == previousPin.Pin.Position.Latitude && x.Position.Longitude == previousPin.Pin.Position.Longitude);
                        if (pinToRemove != null)
                        {
                            PunchMap.Pins.Remove(pinToRemove);
                        }
                    }
                }
                else if (autoRefresh && gpsBreadCrumbs.Count <= 1)
                {
                    return;
                }

                foreach (var gpsBreadCrumb in gpsBreadCrumbs)
                {
                    var position = new Position(gpsBreadCrumb.Latitude, gpsBreadCrumb.Longitude);
                    // Bearings outside 0..360, including negative ones, are shown as "na" and
                    // never reach the lookup.
                    var direction = gpsBreadCrumb.Bearing >= 0 && gpsBreadCrumb.Bearing <= 360 ? GetCardinalDirection(gpsBreadCrumb.Bearing) : "na";
                    // Speed is multiplied by 2.237 to convert metres per second to mph; e.g. 10
                    // gives "22 mph".
                    var speed = gpsBreadCrumb.Speed > 0 ? $"{gpsBreadCrumb.Speed * 2.237:N0} mph" : "na";
                    string showLastUpdate = "";
                    // The update time is shown only when the record was updated more than five
                    // minutes after its local time.
                    if ((gpsBreadCrumb.LastUpdatedDateTime - gpsBreadCrumb.LocalDateTime).TotalMinutes > 5)
                    {
                        showLastUpdate = $"\n\n(Updated: {gpsBreadCrumb.LastUpdatedDateTime:M-d-yyyy h:mm tt})";
                    }

                    var pin = new CustomPin
                    {
                        Pin = new Pin
                        {
                            Label = "",
                            Type = PinType.SavedPin,
                            Position = position,
                            MarkerId = lastGpsBreadCrumbId == gpsBreadCrumb.GPSBreadCrumbID ? "LastKnownBreadCrumb" : "GPSBreadCrumb",
                        },
                        PunchInOut = $"Date: {gpsBreadCrumb.LocalDateTime:M-d-yyyy}\nTime: {gpsBreadCrumb.LocalDateTime:h:mm:ss tt}\nDirection: {direction}\nSpeed: {speed}\nAccuracy: {gpsBreadCrumb.Accuracy} meters{showLastUpdate}",
                        PinId = lastGpsBreadCrumbId == gpsBreadCrumb.GPSBreadCrumbID ? "LastKnownBreadCrumb" : "GPSBreadCrumb",
                        Bearing = gpsBreadCrumb.Bearing,
                        LocalDateTime = gpsBreadCrumb.LocalDateTime
                    };
                    PunchMap.CustomPins.Add(pin);
                    PunchMap.Pins.Add(pin.Pin);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }

        public async Task RefreshBreadCrumbs(long accountID, string accountKey)
        {
            try
            {
                AutoRefreshMap = true;
                IsAutoMapRefreshRunning = true;
                // The first poll waits 30 seconds, because RefreshMap has just loaded the full
                // day.
                await Task.Delay(TimeSpan.FromSeconds(30));
                // The loop stops when AutoRefreshMap is cleared or the page is hidden;
                // IsAutoMapRefreshRunning lets RefreshMap avoid starting a second loop.
                while (AutoRefreshMap && IsMapPageVisible)
                {
                    IsAutoMapRefreshRunning = true;
                    var breadCrumbFrom = DateTime.Today;
                    if (PunchMap.CustomPins != null && PunchMap.CustomPins.Count > 0)
                    {
                        // Polling resumes from the newest LocalDateTime among all pins. Location
                        // and punch pins have the default value, so only breadcrumbs move this
                        // start time forward.
                        var latestPinTime = PunchMap.CustomPins.Max(x => x.LocalDateTime);
                        if (latestPinTime > breadCrumbFrom)
                        {
                            breadCrumbFrom = latestPinTime;
                        }
                    }

                    var breadCrumbData = new List<GPSBreadCrumb>();
                    if (_gpsBreadCrumbService != null)
                    {
                        var gpsData = await _gpsBreadCrumbService.GetGPSBreadCrumbs(accountID, accountKey,
                            TrailSelectedEmployeeId == 0 ? -9999 : TrailSelectedEmployeeId,
                            _requesterIsAdminOrManager,
                            0,
                            TryConvert.ToDateTime(breadCrumbFrom, DateTime.Today).ToUniversalTime(),
                            DateTime.Now.ToUniversalTime(),
                            10000);
                        breadCrumbData = gpsData;
                    }

                    if (IsMapPageVisible && breadCrumbData.Count > 0)
                    {
                        // Pin collections belong to the map control and are changed only on the UI
                        // thread.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            if (PunchMap.CustomPins != null)
                            {
                                ShowBreadCrumbs(breadCrumbData, true);
                                PunchMap.Refreshed = true;
                            }
                        });
                    }

                    _mapRefreshCounter++;
                    //10 refreshes, about 5 minutes
                    if (_mapRefreshCounter >= 10)
                    {
                        AutoRefreshMap = false;
                        _mapRefreshCounter = 0;
                        if (IsMapPageVisible)
                        {
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                if (await Application.Current.MainPage.DisplayAlert("", "Are you still there?", "Yes", "No"))
                                {
                                    AutoRefreshMap = true;
                                }
                            });
                        }
                    }
                    await Task.Delay(TimeSpan.FromSeconds(30));
                }
                IsAutoMapRefreshRunning = false;
            }
            catch (Exception e)
            {
                IsAutoMapRefreshRunning = false;
                Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
            }
        }

        private void ClearPinsAndCircles()
        {
            PunchMap.Pins.Clear();

            //* init lists *
            if (PunchMap.CustomPins == null)
            {
                PunchMap.CustomPins = new List<CustomPin>();
            }

            if (PunchMap.CustomCircles == null)
            {
                PunchMap.CustomCircles = new List<CustomCircle>();
            }

            PunchMap.CustomPins.Clear();
            PunchMap.CustomCircles.Clear();
        }

        private void ShowPins(List<PunchMaps> values)
        {
            foreach (var item in values)
            {
                foreach (var i in item.LocationList)
                {
                    var position = new Position(TryConvert.ToDouble(i.Latitude, 0.0), TryConvert.ToDouble(i.Longitude, 0.0)); // Latitude, Longitude
                    PunchMap.CustomPins.Add(new CustomPin
                    {
                        Pin = new Pin
                        {
                            Label = i.LocationName,
                            Type = PinType.SavedPin,
                            Position = position,
                            MarkerId = "LocationHome"
                        },
                        PinId = "LocationHome"
                    });

                    var proximity = TryConvert.ToDouble(i.Proximity, 0.0);
                    // Circles are drawn only for a positive proximity; missing or unparseable
                    // values convert to 0 and are skipped.
                    if (proximity > 0)
                    {
                        PunchMap.CustomCircles.Add(new CustomCircle
                        {
                            Position = position,
                            Radius = proximity
                        });
                    }
                }

                if (item.PunchList != null && item.PunchList.Count > 0)
                {
                    var allResults = new List<TempPunchItem>();

                    foreach (var i in item.PunchList)
                    {
                        if (i.InLatitude != "0.0" || i.InLongitude != "0.0")
                        {
                            allResults.Add(new TempPunchItem
                            {
                                PunchDirection = "In",
                                Latitude = i.InLatitude,
                                Longitude = i.InLongitude,
                                PunchTime = i.EmployeePunchInTime,
                                EmployeeID = i.EmployeeID,
                                EmployeeName = i.EmployeeName,
                                CustomPin = null,
                                MergeTotal = 1
                            });
                        }

                        if (i.OutLatitude != "0.0" || i.OutLongitude != "0.0")
                        {
                            allResults.Add(new TempPunchItem
                            {
                                PunchDirection = "Out",
                                Latitude = i.OutLatitude,
                                PunchTime = i.EmployeePunchOutTime,
                                Longitude = i.OutLongitude,
                                EmployeeID = i.EmployeeID,
                                EmployeeName = i.EmployeeName,
                                CustomPin = null,
                                MergeTotal = 1
                            });
                        }
                    }

                    // Unparseable punch times convert to the default DateTime and therefore sort
                    // first, so they become cluster anchors ahead of real times.
                    allResults = allResults.OrderBy(i => TryConvert.ToDateTime(i.PunchTime, default)).ToList();
                    //create and clump punch pins
                    foreach (var outer in allResults)
                    {
                        string punchInOutText = $"{outer.EmployeeName} {outer.PunchDirection}: {outer.PunchTime}";
                        // Clustering is greedy in time order: each punch joins the first earlier
                        // pin holder within 0.2 miles, else it becomes a new pin holder. Only
                        // items that own a pin are candidates, so a merged punch never becomes an
                        // anchor itself and chains do not form.
                        var nearbyInner = allResults.FirstOrDefault(p =>
                            p.CustomPin != null
                            && ArePinsNearby(outer.Latitude,
                                            outer.Longitude,
                                            p.Latitude,
                                            p.Longitude));

                        if (nearbyInner != null)
                        {
                            // MergeTotal starts at 1 for the anchor, so the anchor plus nine
                            // merged punches are listed; from the eleventh onward only the count
                            // grows.
                            if (nearbyInner.MergeTotal < MergeMax)
                            {
                                nearbyInner.CustomPin.PunchInOut += "\n" + punchInOutText;
                            }
                            nearbyInner.MergeTotal++;
                        }
                        else
                        {
                            var pin = new CustomPin
                            {
                                Pin = new Pin
                                {
                                    Label = "punch",
                                    Type = PinType.SavedPin,
                                    Position = new Position(TryConvert.ToDouble(outer.Latitude, 0.0),
                                                        TryConvert.ToDouble(outer.Longitude, 0.0)),
                                    MarkerId = "Xamarin",
                                },

                                PinId = "Xamarin",
                                PunchInOut = punchInOutText,
                            };
                            outer.CustomPin = pin;
                            PunchMap.CustomPins.Add(pin);
                        }
                    }

                    //add merge join notification
                    foreach (var t in allResults.Where(i => i.CustomPin != null))
                    {
                        // Counts above MergeMax mean lines were dropped from the popup text; with
                        // MergeMax 10 and 14 nearby punches the text ends "Showing 10 of 14
                        // punches".
                        if (t.MergeTotal > MergeMax)
                        {
                            t.CustomPin.PunchInOut += $"\n\nShowing {MergeMax} of {t.MergeTotal} punches";
                        }
                    }
                }

                //load clumped pins onto map
                foreach (var p in PunchMap.CustomPins)
                {
                    PunchMap.Pins.Add(p.Pin);
                }
            }
        }

        private async Task CenterMapOnActivity(bool filter)
        {
            try
            {
                var allpins = PunchMap.CustomPins.ToList();
                //zoom on specific location when only 1 pin
                if (allpins.Count == 1)
                {
                    PunchMap.MoveToRegion(
                        MapSpan.FromCenterAndRadius(
                            new Position(allpins[0].Pin.Position.Latitude, allpins[0].Pin.Position.Longitude),
                            Distance.FromMeters(200))
                    );
                }
                //zoom on all pins
                else if (allpins.Count > 1)
                {
                    var minLat = allpins.Min(p => p.Pin.Position.Latitude);
                    var maxLat = allpins.Max(p => p.Pin.Position.Latitude);
                    var maxLng = allpins.Max(p => p.Pin.Position.Longitude);
                    var minLng = allpins.Min(p => p.Pin.Position.Longitude);

                    var centerLatPos = (maxLat + minLat) / 2;
                    var centerLngPos = (maxLng + minLng) / 2;

                    // Half the diagonal of the bounding box is used as the radius, with a floor of
                    // 0.1 km so pins at the same place still give a usable zoom.
                    var zoom = Math.Max(CalcDistance(minLat, minLng, maxLat, maxLng) / 2, MINIMUM_RADIUS_KILOMETERS);
                    PunchMap.MoveToRegion(
                        MapSpan.FromCenterAndRadius(new Position(centerLatPos, centerLngPos), Distance.FromKilometers(zoom))
                    );
                }
                else //zoom on current location since no pins returned
                {
                    // This is not awaited, so the availability check below runs while the position
                    // lookup is still pending.
                    _ = MoveToCurrentLocationAsync();
                }

                var locationAvailable = await Location.CheckAvailable(false, false);
                if (locationAvailable)
                {
                    PunchMap.IsShowingUser = true;
                }

                if (filter)
                {
                    PunchMap.Refreshed = true;
                }
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }

        public async Task MoveToCurrentLocationAsync()
        {
            try
            {
                Plugin.Geolocator.Abstractions.Position currentPosition;
                if (await Location.CheckAvailable(false, false))
                {
                    var locator = CrossGeolocator.Current;
                    locator.DesiredAccuracy = 20;
                    // The two-second timeout keeps the map from waiting long; a timeout or denied
                    // permission ends up in the catch, which still makes the map visible.
                    currentPosition = await locator.GetPositionAsync(TimeSpan.FromSeconds(2), null, true);
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        PunchMap.MoveToRegion(
                            MapSpan.FromCenterAndRadius(
                                new Position(currentPosition.Latitude, currentPosition.Longitude),
                                Distance.FromMiles(1)));
                        PunchMap.IsVisible = true;
                    });
                }
                else
                {
                    if (PunchMap != null)
                    {
                        PunchMap.IsVisible = true;
                        if (PunchMap.CustomPins?.Count > 0)
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                // Without a device position, the map centres on the first pin with
                                // a very large radius, showing a world-scale view.
                                PunchMap.MoveToRegion(
                                    MapSpan.FromCenterAndRadius(
                                        PunchMap.CustomPins[0].Pin.Position,
                                        Distance.FromMiles(10000)));
                            });
                        }
                    }
                }
            }
            catch
            {
                if (PunchMap != null)
                {
                    //user denied Device Location permssions
                    PunchMap.IsVisible = true;
                    if (PunchMap.CustomPins?.Count > 0)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            PunchMap.MoveToRegion(
                                MapSpan.FromCenterAndRadius(
                                    PunchMap.CustomPins[0].Pin.Position,
                                    Distance.FromMiles(10000)));
                        });
                    }
                }
            }
        }

        public static double CalcDistance(double lat1, double lng1, double lat2, double lng2)
        {
            // Haversine distance in kilometres on a sphere of radius 6367 km. Math.Min(1, ...)
            // keeps rounding error from pushing Asin outside its domain. One degree of latitude is
            // about 111 km.
            return 6367 * 2 * Math.Asin(Math.Min(1, Math.Sqrt((Math.Pow(Math.Sin((DiffRadian(lat1, lat2)) / 2.0), 2.0) + Math.Cos(DegreesToRadians(lat1)) * Math.Cos(DegreesToRadians(lat2)) * Math.Pow(Math.Sin((DiffRadian(lng1, lng2)) / 2.0), 2.0)))));
        }

        /// Convert degrees to Radians  
        public static double DegreesToRadians(double degrees)
        {
            return degrees * (Math.PI / 180.0);
        }

        /// Convert Radians to Degrees 
        public static double RadiansToDegrees(double radians)
        {
            return radians * (180.0 / Math.PI);
        }

        public static double DiffRadian(double val1, double val2)
        {
            return DegreesToRadians(val2) - DegreesToRadians(val1);
        }

        private string GetCardinalDirection(double angle)
        {
            string[] directions = { "North", "North-East", "East", "South-East", "South", "South-West", "West", "North-West" };
            // Each sector spans 45 degrees centred on its heading; % 8 folds 360 (and anything
            // rounding to 8) back to North, e.g. 350/45 = 7.78 -> 8 -> 0 -> North.
            return directions[Convert.ToInt32(Math.Round(angle / 45) % 8)];
        }

        /**
     * If provided latitude and longitude are less than 0.2 miles apart between the two positions.
     * @param lat1s         Start latitude
     * @param lon1s         Start longitude
     * @param lat2s         End latitude
     * @param lon2s       End longitude
     * @return              True if within distance radius.
     */
        public static bool ArePinsNearby(string lat1s, string lon1s, string lat2s, string lon2s)
        {
            // 1000.0 is the fallback for unparseable coordinates; the check below treats any value
            // above 999 as bad, since valid degrees never exceed 180.
            double lat1 = TryConvert.ToDouble(lat1s, 1000.0);
            double lon1 = TryConvert.ToDouble(lon1s, 1000.0);
            double lat2 = TryConvert.ToDouble(lat2s, 1000.0);
            double lon2 = TryConvert.ToDouble(lon2s, 1000.0);

            // A 0,0 pair is also rejected, so unlocated punches never merge with each other into
            // one pin at 0,0.
            if ((lat1 > 999.0 || lon1 > 999.0) || (lat2 > 999.0 || lon2 > 999.0)
                || (lat1 == 0.0 && lon1 == 0.0) || (lat2 == 0.0 && lon2 == 0.0))
            {// sanity check converted values, Ignore bad values. => false.
                return false;
            }
            else
            {
                var theta = lon1 - lon2;
                // Spherical law of cosines: degrees of arc times 60 gives nautical miles, times
                // 1.1515 gives statute miles. One degree of latitude is about 69.09 miles, so the
                // 0.2 mile limit is roughly 0.0029 degrees.
                var dist = RadiansToDegrees(Math.Acos(Math.Min(1.0, Math.Sin(DegreesToRadians(lat1)) * Math.Sin(DegreesToRadians(lat2))
                                    + Math.Cos(DegreesToRadians(lat1)) * Math.Cos(DegreesToRadians(lat2)) * Math.Cos(DegreesToRadians(theta))))) * 60 * 1.1515; //value in miles
                return (dist < 0.2); //true if distance are within radius.
            }
        }

        private class TempPunchItem
        {
            public string PunchDirection { get; set; }
            public string Latitude { get; set; }
            public string Longitude { get; set; }
            public string PunchTime { get; set; }
            public string EmployeeID { get; set; }
            public string EmployeeName { get; set; }
            public CustomPin CustomPin { get; set; }

            public int MergeTotal { get; set; }

            public TempPunchItem()
            {
            }
        }
    }

    public class EmployeePunchMapRefreshParameters
    {
        public string EmployeeId { get; set; }
        public bool IsFromPunchMap { get; set; }
        public string StartEndDates { get; set; }

        public EmployeePunchMapRefreshParameters()
        {
        }
    }
}
