/*
 * End-to-end tests that drive the running app against the test server to check GPS breadcrumb
 * tracking. A punch in starts tracking once the location disclosure is accepted, the device is
 * moved by setting CrossGeolocator.DevicePosition, and the breadcrumbs are checked both in the
 * device's repository and through the server's API. Each test builds its own company with
 * CompanyWithTrackedOwner, logs in, and taps buttons and tabs found by walking the logical element
 * tree. The constructor and Dispose bracket every test: it starts at the office with tracking
 * stopped and the local tables empty, and ends with tracking stopped and the earlier device
 * position back. Waits on UI state go through AppDriver, while waits on stored data poll on the
 * test thread with Eventually.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Syncfusion.XForms.TabView;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using ZenlaNor.Helpers;
using ZenlaNor.Interfaces;
using ZenlaNor.Models.Entities;
using ZenlaNor.ViewModels;
using ZenlaNor.ViewModels.GpsBcTesting;
using ZenlaNor.Views;
using ZenlaNor.Views.GpsBcTesting;
using ZenlaNor.Views.Popups;

namespace ZenlaNor.Tests
{
    /// <summary>
    /// The xUnit collection runs these tests one after another rather than in parallel, and they
    /// share the ServerFixture the constructor receives.
    /// </summary>
    [Collection("app")]
    public class GpsJobTests : IDisposable
    {
        /// <summary>
        /// Starting position for every test. Its 10-metre accuracy is well inside the minAccuracy
        /// of 100 the tests use, while a 500-metre reading is rejected under that setting.
        /// </summary>
        private static readonly Position Office = new Position(40.7128, -74.006) { Accuracy = 10 };
        private readonly ServerFixture _server;
        /// <summary>
        /// Read when the test class is constructed, before the constructor moves the device, so
        /// Dispose can restore whatever position the device held before this test.
        /// </summary>
        private readonly Position _devicePosition = CrossGeolocator.DevicePosition;

        public GpsJobTests(ServerFixture server)
        {
            _server = server;
            CrossGeolocator.DevicePosition = Office;
            // the device's store outlives a test (it is the device's): start each test from empty tables
            Tracking.StopTracking();
            // Wait() blocks until each truncate finishes, so no test sees rows from an earlier
            // one. The tables are the points kept but not yet uploaded, their local copies after
            // upload, and the local log entries.
            Repository.TruncateTableAsync<GPSBreadCrumb>().Wait();
            Repository.TruncateTableAsync<GpsBcLocalCopy>().Wait();
            Repository.TruncateTableAsync<LocalLogEntry>().Wait();
        }

        public void Dispose()
        {
            // Stops any tracking a test left running, including tests that fail before their punch
            // out, so the restored position is not recorded.
            Tracking.StopTracking();
            CrossGeolocator.DevicePosition = _devicePosition;
        }

        // ---- helpers (this file only) ----

        private static ILocationTrackingService Tracking => AppPlatform.Service<ILocationTrackingService>();

        /// <summary>
        /// Resolved from the app's service locator on every access rather than cached.
        /// </summary>
        private static IGPSBreadCrumbRepository Repository => AppPlatform.Service<IGPSBreadCrumbRepository>();

        /// <summary>A company whose owner is also an employee with GPS tracking on; the account's tracking settings as given.</summary>
        private (TestCompany company, long employeeId) CompanyWithTrackedOwner(string uploadFrequency = "1", string minDistance = "50", string minAccuracy = "100", string gpsTracking = "On")
        {
            // Every call creates a fresh company, so tests never see each other's employees or
            // breadcrumbs.
            var company = TestCompany.Create(_server);
            // The tracking settings are sent to the test endpoint as strings. The third test pairs
            // an uploadFrequency of 3600 with "once an hour", which shows the unit is seconds.
            _server.Post("test/account-features", Auth(company, new { Features = new { GpsTrackingUploadFrequency = uploadFrequency, GpsTrackingMinDistance = minDistance, GpsTrackingMinAccuracy = minAccuracy } }));
            // The employee gets the company's own email and password, so logging in as the company
            // acts as this employee with tracking set as given.
            _server.Post("api/SaveEmployee", Auth(company, new
            {
                fldEmployeeFirstName = "Olive", fldEmployeeLastName = "Owner", fldEmailAddress = company.Email, fldPassword = company.Password, fldGPSTracking = gpsTracking,
            }));
            // SaveEmployee's reply is not read for the new id. Instead the employee is found by a
            // case-insensitive email match in the full list, and First throws if nothing matches.
            var list = (JArray)_server.Post("api/GetAllEmployees", Auth(company, new { }))["Data"]["EmployeeList"];
            return (company, (long)list.First(e => string.Equals((string)e["EmailAddress"], company.Email, StringComparison.OrdinalIgnoreCase))["EmployeeID"]);
        }

        /// <summary>
        /// Round-trips any anonymous object through JSON into a dictionary so the account
        /// credentials can be added to the body. A body that already carries AccountID or
        /// AccountKey has them overwritten.
        /// </summary>
        private static Dictionary<string, object> Auth(TestCompany company, object body)
        {
            var d = JObject.FromObject(body).ToObject<Dictionary<string, object>>();
            d["AccountID"] = company.AccountId;
            d["AccountKey"] = company.AccountKey;
            return d;
        }

        /// <summary>The breadcrumbs the server holds for the employee, oldest first.</summary>
        private JArray ServerCrumbs(TestCompany company, long employeeId)
            => (JArray)_server.Post("api/GetGPSBreadCrumbs", Auth(company, new { EmployeeID = employeeId, RequesterIsAdminOrManager = true, PunchLogFID = 0, BreadCrumbCount = 0 }))["Data"];

        /// <summary>
        /// The view model hangs off the page's content, so it is read inside AppDriver.OnMain.
        /// </summary>
        private static DashboardViewModel Vm(DashboardPage page) => AppDriver.OnMain(() => (DashboardViewModel)page.Content.BindingContext);

        /// <summary>
        /// Returns null when no tab has that title, so the caller fails later rather than here.
        /// </summary>
        private static SfTabItem Tab(DashboardPage page, string title) => AppDriver.OnMain(() => Vm(page).DashboardItems.FirstOrDefault(t => t.Title == title));

        private static T OpenTab<T>(DashboardPage page, string title) where T : class
        {
            var tab = Tab(page, title);
            // Taps through the first SfTabView in the page's logical tree, as a user's tap would,
            // instead of setting the selected index.
            AppDriver.OnMain(() => Walk(page).OfType<SfTabView>().First().NotifyTabItemTapped(tab));
            // The tab's binding context is read only after the view model reports the tab as
            // current.
            AppDriver.WaitUntil(() => Vm(page).CurrentPageTitle == title, what: $"the {title} tab");
            // The "as" cast yields null when the binding context is not a T.
            return AppDriver.OnMain(() => tab.Content.BindingContext as T);
        }

        /// <summary>
        /// Pre-order, depth-first walk over logical children that yields the element itself first.
        /// It is lazy, so callers enumerate it inside AppDriver.OnMain.
        /// </summary>
        private static IEnumerable<Element> Walk(Element e)
        {
            yield return e;
            foreach (var child in ((IElementController)e).LogicalChildren)
                foreach (var d in Walk(child))
                    yield return d;
        }

        /// <summary>
        /// First throws if no button under root has exactly this text. SendClicked raises the
        /// button's Clicked event and runs its command, as a tap does.
        /// </summary>
        private static void TapButton(Element root, string text)
            => AppDriver.OnMain(() => ((IButtonController)Walk(root).OfType<Button>().First(b => b.Text == text)).SendClicked());

        /// <summary>Opens the Punch tab, taps Punch In and waits for the punch to be made.</summary>
        private static EmployeePunchScreenModel PunchIn(DashboardPage dashboard)
        {
            // the dashboard shows the settings first, then keeps them in SettingHelper, which the punch reads
            AppDriver.WaitUntil(() => Vm(dashboard).AppSettings != null && SettingHelper.GpsTracking == Vm(dashboard).AppSettings.GpsTracking, what: "the account's settings");
            // Waiting for OUT before tapping ensures the tap starts a new punch instead of acting
            // on a stale status.
            var punch = OpenTab<EmployeePunchScreenModel>(dashboard, "Punch");
            AppDriver.WaitUntil(() => punch.PunchStatus == "OUT", what: "the punch status");
            TapButton(Tab(dashboard, "Punch").Content, "Punch In");
            // PunchStatus turning IN is the sign the punch was made. Any disclosure popup it opens
            // is left to the caller.
            AppDriver.WaitUntil(() => punch.PunchStatus == "IN", what: "punched in");
            return punch;
        }

        /// <summary>
        /// Callers pass the model returned by PunchIn, whose status is watched until it reads OUT.
        /// </summary>
        private static void PunchOut(DashboardPage dashboard, EmployeePunchScreenModel punch)
        {
            TapButton(Tab(dashboard, "Punch").Content, "Punch Out");
            AppDriver.WaitUntil(() => punch.PunchStatus == "OUT", what: "punched out");
        }

        /// <summary>A position the given metres north of the office.</summary>
        private static Position North(double metres, double accuracy = 10) => new Position(Office.Latitude + metres / 111_195.0, Office.Longitude) { Accuracy = accuracy };

        /// <summary>
        /// Waits for time to pass when there is no condition to watch. The timeout is (int)seconds
        /// + 5, so a 2.5-second pause allows 2 + 5 = 7 seconds.
        /// </summary>
        private static void Pause(double seconds)
        {
            var until = DateTime.UtcNow.AddSeconds(seconds);
            AppDriver.WaitUntil(() => DateTime.UtcNow > until, (int)seconds + 5);
        }

        /// <summary>Waits, on the test's thread, for what the device's store or the server holds (the app's main thread stays free).</summary>
        private static void Eventually(Func<bool> condition, int seconds = 20, string what = "the condition")
        {
            var until = DateTime.UtcNow.AddSeconds(seconds);
            // The condition is checked before any sleep, so one that already holds returns at
            // once. Otherwise it is polled every 100 ms until the deadline.
            while (!condition())
            {
                // A timeout names the awaited state, taken from the what argument.
                if (DateTime.UtcNow > until)
                    throw new TimeoutException($"Waited {seconds}s for {what}.");
                System.Threading.Thread.Sleep(100);
            }
        }

        // ---- jobs ----

        [Fact]
        public void BreadcrumbsAreTrackedWhilePunchedInAndUploaded()
        {
            // The defaults are an upload frequency of 1, a minimum distance of 50 and a minimum
            // accuracy of 100, with tracking On.
            var (company, employeeId) = CompanyWithTrackedOwner();
            var dashboard = company.LogIn();
            var punch = PunchIn(dashboard);

            // In this test, accepting the disclosure is what starts tracking. The punch itself was
            // already made by PunchIn.
            var disclosure = AppDriver.WaitFor<LocationDisclosurePopup>();
            TapButton(disclosure, "Turn On");
            AppDriver.WaitUntil(() => !(AppDriver.Shown is LocationDisclosurePopup), what: "the disclosure closed");
            Assert.True(Tracking.IsLocationTrackingServiceRunning());

            // The reading at the office must reach the server. The 45-second limits leave room for
            // the upload cycle.
            Eventually(() => ServerCrumbs(company, employeeId).Count == 1, 45, "the first breadcrumb on the server");
            // A 1000 m move north, well past the 50 m minimum distance, must produce a second
            // breadcrumb.
            CrossGeolocator.DevicePosition = North(1000);
            Eventually(() => ServerCrumbs(company, employeeId).Count == 2, 45, "the second breadcrumb on the server");
            var crumbs = ServerCrumbs(company, employeeId);
            // Every uploaded breadcrumb must carry the log id of the current punch, as reported by
            // the server for the punched-in employee.
            var punchLogId = (long)_server.Post("api/GetPunchStatus", Auth(company, new { EmployeeID = employeeId }))["Data"]["PunchLogID"];
            Assert.All(crumbs, c => Assert.Equal(punchLogId, (long)c["PunchLogFID"]));
            // Latitudes are compared to 5 decimal places. The two points are the office and the
            // 1000 m north position, in that order.
            Assert.Equal(Office.Latitude, (double)crumbs[0]["Latitude"], 5);
            Assert.Equal(North(1000).Latitude, (double)crumbs[1]["Latitude"], 5);
            // The server's DistanceSinceLast for the second point must be within 10 m of the 1000
            // m move.
            Assert.InRange((double)crumbs[1]["DistanceSinceLast"], 990, 1010);

            // After the punch out tracking has stopped, so a further move and a pause must leave
            // the server with two breadcrumbs.
            PunchOut(dashboard, punch);
            Assert.False(Tracking.IsLocationTrackingServiceRunning());
            CrossGeolocator.DevicePosition = North(3000);
            Pause(2.5);
            Assert.Equal(2, ServerCrumbs(company, employeeId).Count);
        }

        [Fact]
        public void DecliningTheDisclosureLeavesTrackingOffAndLogoutStopsIt()
        {
            // Same defaults as the first test, but here the disclosure is declined.
            var (company, employeeId) = CompanyWithTrackedOwner();
            var dashboard = company.LogIn();
            var punch = PunchIn(dashboard);
            // Dialogs are counted before the decline, so Skip and Single can pick out the one
            // alert it causes.
            var dialogs = Dialogs.Shown.Count;
            TapButton(AppDriver.WaitFor<LocationDisclosurePopup>(), "No Thanks");
            AppDriver.WaitUntil(() => !(AppDriver.Shown is LocationDisclosurePopup), what: "the disclosure closed");
            // Single fails if declining produced no alert, or more than one.
            Assert.Contains("unable to start GPS Tracking", Dialogs.Shown.Skip(dialogs).Single());
            Assert.False(Tracking.IsLocationTrackingServiceRunning());
            // The punch stays IN: declining affects tracking only.
            Assert.Equal("IN", AppDriver.OnMain(() => punch.PunchStatus));

            // punched out and in again, the employee turns tracking on; logging out stops it
            PunchOut(dashboard, punch);
            TapButton(Tab(dashboard, "Punch").Content, "Punch In");
            TapButton(AppDriver.WaitFor<LocationDisclosurePopup>(), "Turn On");
            // Waits until a first reading is stored on the device, so the logout has a breadcrumb
            // to deal with.
            Eventually(() => Repository.GetGpsBcLocalCopyAsync().Result.Count == 1, what: "the first breadcrumb kept");
            // Run executes the More tab's logout command directly.
            OpenTab<ZenlaNor.ViewModels.More.MoreViewModel>(dashboard, "More").LogoutCommand.Run();
            AppDriver.WaitFor<SignupLoginPage>();
            Assert.False(Tracking.IsLocationTrackingServiceRunning());
            // After logout the breadcrumb appears on the server, and tracking is already off.
            Eventually(() => ServerCrumbs(company, employeeId).Count == 1, what: "the breadcrumb uploaded at logout");
        }

        [Fact]
        public void OnlyAccurateFarEnoughPositionsAreKeptAndTheyWaitForTheUploadTime()
        {
            // uploads once an hour: the breadcrumbs wait on the device until the punch out
            var (company, employeeId) = CompanyWithTrackedOwner(uploadFrequency: "3600", minDistance: "200", minAccuracy: "100");
            // The minimum distance here is 200, so a 20 m move is below it.
            var dashboard = company.LogIn();
            var punch = PunchIn(dashboard);
            TapButton(AppDriver.WaitFor<LocationDisclosurePopup>(), "Turn On");
            // GetGPSBreadCrumbsAsync returns points kept but not yet uploaded. With an hour
            // between uploads, the office reading stays there.
            Eventually(() => Repository.GetGPSBreadCrumbsAsync().Result.Count == 1, what: "the first breadcrumb kept");

            CrossGeolocator.DevicePosition = North(20);                  // too close to the last one
            Pause(2.5);
            CrossGeolocator.DevicePosition = North(1000, accuracy: 500); // too inaccurate
            Pause(2.5);
            CrossGeolocator.DevicePosition = North(1000);
            // The accurate reading at the same 1000 m spot is kept, making two.
            Eventually(() => Repository.GetGPSBreadCrumbsAsync().Result.Count == 2, what: "the second breadcrumb kept");
            // The extra pause checks that no further point is kept while the position stays put,
            // before the exact list is compared.
            Pause(2.5);
            var kept = Repository.GetGPSBreadCrumbsAsync().Result;
            // Rounded to 5 decimals and compared in order: the office point first, then the 1000 m
            // one.
            Assert.Equal(new[] { Office.Latitude, North(1000).Latitude }.Select(x => Math.Round(x, 5)), kept.Select(c => Math.Round(c.Latitude, 5)));
            // Nothing has been uploaded before the punch out.
            Assert.Empty(ServerCrumbs(company, employeeId));

            PunchOut(dashboard, punch);
            // The punch out uploads the pending points. The pending table then empties, both
            // points move to the local copy, and a log entry reports the count.
            Eventually(() => ServerCrumbs(company, employeeId).Count == 2, what: "the breadcrumbs uploaded at the punch out");
            Assert.Empty(Repository.GetGPSBreadCrumbsAsync().Result);
            Assert.Equal(2, Repository.GetGpsBcLocalCopyAsync().Result.Count);
            Assert.Contains(Repository.GetLocalLogEntriesAsync().Result, e => e.Message.StartsWith("2 breadcrumbs uploaded"));
        }

        [Fact]
        public void WithoutGpsTrackingOrLocationAPunchInStartsNoTracking()
        {
            // With the employee's GPS tracking Off, a punch in must not show the disclosure.
            var (company, _) = CompanyWithTrackedOwner(gpsTracking: "Off");
            var dashboard = company.LogIn();
            var punch = PunchIn(dashboard);
            PunchOut(dashboard, punch);
            Assert.False(AppDriver.Shown is LocationDisclosurePopup);

            // tracking on, but location services off: the punch is made and the user is told
            var (company2, _) = CompanyWithTrackedOwner();
            // A second company with tracking On is logged in.
            dashboard = company2.LogIn();
            // With no device position, the next punch in must still be made while tracking does
            // not start.
            CrossGeolocator.DevicePosition = null;
            var dialogs = Dialogs.Shown.Count;
            PunchIn(dashboard);
            // PunchIn returns once the status reads IN, but the alert may come later, so it is
            // awaited separately.
            AppDriver.WaitUntil(() => Dialogs.Shown.Count > dialogs, what: "the alert");
            Assert.Contains("Punched In, but unable to start GPS Tracking", Dialogs.Shown.Last());
            Assert.False(AppDriver.Shown is LocationDisclosurePopup);
            Assert.False(Tracking.IsLocationTrackingServiceRunning());
        }

        // ---- the GPS tools ----

        private static Button GpsToolsButton(DashboardPage page) => Walk(Tab(page, "More").Content).OfType<Button>().Single(b => b.Text == "GPS Tools");

        /// <summary>
        /// Single throws unless the tools page holds exactly one child page of that type.
        /// </summary>
        private static T TabOf<T>(HomePage tools) where T : Page => AppDriver.OnMain(() => tools.Children.OfType<T>().Single());

        [Fact]
        public void GpsToolsShowTheTrackedPunchDeleteItConfigureAndClose()
        {
            var (company, _) = CompanyWithTrackedOwner(gpsTracking: "Off");
            var dashboard = company.LogIn();
            // Tracking Off must be in SettingHelper before the More tab is checked for the tools
            // button.
            AppDriver.WaitUntil(() => Vm(dashboard).AppSettings != null && SettingHelper.GpsTracking == "Off", what: "the account's settings");
            OpenTab<ZenlaNor.ViewModels.More.MoreViewModel>(dashboard, "More");
            // The GPS Tools button is hidden for an account whose employee tracking is Off.
            Assert.False(AppDriver.OnMain(() => GpsToolsButton(dashboard).IsVisible));

            // a tracked punch leaves its point and its upload's log line on the device
            var (tracked, employeeId) = CompanyWithTrackedOwner();
            // Logging in as the tracked company replaces the first session.
            dashboard = tracked.LogIn();
            var punch = PunchIn(dashboard);
            TapButton(AppDriver.WaitFor<LocationDisclosurePopup>(), "Turn On");
            // One uploaded breadcrumb leaves a local copy and an upload log line for the tools to
            // show.
            Eventually(() => ServerCrumbs(tracked, employeeId).Count == 1, what: "the breadcrumb uploaded");
            PunchOut(dashboard, punch);
            OpenTab<ZenlaNor.ViewModels.More.MoreViewModel>(dashboard, "More");
            // The button's visibility is awaited rather than asserted at once.
            AppDriver.WaitUntil(() => GpsToolsButton(dashboard).IsVisible, what: "the GPS Tools button");
            TapButton(Tab(dashboard, "More").Content, "GPS Tools");

            var tools = AppDriver.WaitFor<HomePage>();
            var points = AppDriver.OnMain(() => (LocationDataListViewModel)TabOf<LocationDataListPage>(tools).BindingContext);
            var log = AppDriver.OnMain(() => (LogDataViewModel)TabOf<LogDataPage>(tools).BindingContext);
            // The ?. operators let the wait poll before either list is loaded: a null Count
            // compares false and the wait goes on.
            AppDriver.WaitUntil(() => points.GPSBreadCrumbList?.Count == 1 && log.LocalLogEntryList?.Count > 0, what: "the point and the log");
            Assert.Equal(Office.Latitude, AppDriver.OnMain(() => points.GPSBreadCrumbList[0].Latitude), 5);
            // The log line reports the count of one breadcrumb uploaded.
            Assert.Contains(AppDriver.OnMain(() => log.LocalLogEntryList), e => e.Message.StartsWith("1 breadcrumbs uploaded"));

            var settings = TabOf<SettingsPage>(tools);
            // The two buttons clear the stored local copies and the log. Both tables are then
            // polled until empty.
            TapButton(settings, "Delete All Locations");
            TapButton(settings, "Delete Local Log");
            Eventually(() => Repository.GetGpsBcLocalCopyAsync().Result.Count == 0 && Repository.GetLocalLogEntriesAsync().Result.Count == 0, what: "the points and the log deleted");

            TapButton(settings, "Configure");
            var configure = AppDriver.WaitFor<ConfigureGpsPage>();
            var vm = AppDriver.OnMain(() => (ConfigureGPSViewModel)configure.BindingContext);
            // 280 is what the Configure page shows before any change. Restore Default Settings
            // later brings back 280 and, for upload frequency, 30.
            AppDriver.WaitUntil(() => vm.MinDistance == 280, what: "the stored settings");
            // Type fills the named fields before Save reads them.
            configure.Type("minDistance", "75");
            configure.Type("uploadFrequency", "45");
            TapButton(configure, "Save");
            // The property pattern needs a non-null settings row holding both saved values.
            Eventually(() => Repository.GetGPSBreadCrumbSettingsAsync().Result is { MinDistance: 75, UploadFrequency: 45 }, what: "the settings saved");
            TapButton(configure, "Restore Default Settings");
            Eventually(() => Repository.GetGPSBreadCrumbSettingsAsync().Result is { MinDistance: 280, UploadFrequency: 30 }, what: "the default settings");
            // The page must show the restored values, not only store them.
            AppDriver.WaitUntil(() => vm.MinDistance == 280 && vm.UploadFrequency == 30, what: "the defaults shown");

            // Back from Configure leads to the tools page, and back from there to the dashboard.
            vm.BackCommand.Run();
            AppDriver.WaitFor<HomePage>();
            AppDriver.OnMain(() => (HomePageViewModel)tools.BindingContext).BackCommand.Run();
            AppDriver.WaitFor<DashboardPage>();
        }

        // ---- the punch map ----

        private static ZenlaNor.Controls.CustomMap MapOf(Page page) => AppDriver.OnMain(() => Walk(page).OfType<ZenlaNor.Controls.CustomMap>().Single());

        /// <summary>
        /// Sorted, so comparisons do not depend on pin order. A null CustomPins gives an empty
        /// list, so waits can poll before the map has pins.
        /// </summary>
        private static List<string> PinIds(ZenlaNor.Controls.CustomMap map) => AppDriver.OnMain(() => map.CustomPins?.Select(p => p.PinId).OrderBy(x => x).ToList() ?? new List<string>());

        /// <summary>An owner who punched in at the office and left two breadcrumbs today, a second employee, and the office location.</summary>
        private (TestCompany company, long ownerId) CompanyWithADayOnTheMap()
        {
            // The owner is tracked, as in the other tests. A second employee and a location are
            // then added through the API.
            var (company, ownerId) = CompanyWithTrackedOwner();
            // The second employee has no login, only a number. It exists to be picked in the map
            // filter, where it has no punches.
            _server.Post("api/SaveEmployee", Auth(company, new { fldEmployeeFirstName = "Wes", fldEmployeeLastName = "Worker", fldEmployeenumber = "77" }));
            // Proximity 150 is later checked as the radius in metres of the office's circle on the
            // map.
            _server.Post("api/SaveLocation", Auth(company, new { Location = new { LocationName = "Main Office", Latitude = "40.7128", Longitude = "-74.006", Proximity = "150", PunchRule = "1" } }));
            // The punch is made through the API at the office coordinates, not through the app.
            _server.Post("api/PunchIn", Auth(company, new { EmployeeID = ownerId, Latitude = 40.7128, Longitude = -74.006, GpsAccuracy = 10 }));
            var now = DateTime.UtcNow;
            // Two breadcrumbs 500 m and 1500 m north. i - 2 dates them two and one minutes before
            // now, so the 1500 m point is the latest.
            var crumbs = new[] { North(500), North(1500) }.Select((p, i) => new { LocalDateTime = now.AddMinutes(i - 2), LastUpdatedDateTime = now, p.Latitude, p.Longitude, Accuracy = 10, Bearing = 0, Speed = 5 });
            // The breadcrumbs go to the server as a JSON string inside the request body.
            _server.Post("api/SaveGPSBreadCrumbs", Auth(company, new { EmployeeID = ownerId, GPSBreadCrumbsJSON = Newtonsoft.Json.JsonConvert.SerializeObject(crumbs) }));
            return (company, ownerId);
        }

        /// <summary>
        /// The tile lists are built after the tab opens, so the code waits for a list holding the
        /// tile before tapping.
        /// </summary>
        private static void TapMoreTile(DashboardPage page, string title)
        {
            OpenTab<ZenlaNor.ViewModels.More.MoreViewModel>(page, "More");
            AppDriver.WaitUntil(() => Walk(Tab(page, "More").Content).OfType<Syncfusion.ListView.XForms.SfListView>()
                .Any(l => ((IEnumerable<object>)l.ItemsSource).OfType<ZenlaNor.ViewModels.More.MoreMenuItem>().Any(i => i.PageTitle == title)), what: $"the {title} tile");
            AppDriver.OnMain(() =>
            {
                // Looked up again inside the main-thread action, because the element tree is only
                // walked there.
                var list = Walk(Tab(page, "More").Content).OfType<Syncfusion.ListView.XForms.SfListView>()
                    .First(l => ((IEnumerable<object>)l.ItemsSource).OfType<ZenlaNor.ViewModels.More.MoreMenuItem>().Any(i => i.PageTitle == title));
                list.NotifyItemTapped(((IEnumerable<object>)list.ItemsSource).OfType<ZenlaNor.ViewModels.More.MoreMenuItem>().First(i => i.PageTitle == title));
            });
        }

        [Fact]
        public void PunchMapShowsTheDayAndItsFilterNarrowsIt()
        {
            var (company, _) = CompanyWithADayOnTheMap();
            var dashboard = company.LogIn();
            TapMoreTile(dashboard, "Punch Map");
            var mapPage = AppDriver.WaitFor<PunchMapScreenPage>();
            var vm = AppDriver.OnMain(() => (PunchMapViewModel)((BindableObject)mapPage).BindingContext);
            var map = MapOf(mapPage);
            // Four pins are expected: one breadcrumb, the last known breadcrumb, the location and
            // the punch.
            AppDriver.WaitUntil(() => PinIds(map).Count == 4, what: "the day's pins");
            // The ids are sorted by PinIds, so the expected list is in sorted order too.
            Assert.Equal(new[] { "GPSBreadCrumb", "LastKnownBreadCrumb", "LocationHome", "Xamarin" }, PinIds(map));
            AppDriver.OnMain(() =>
            {
                // The last known pin must be the latest breadcrumb, the one 1500 m north. The
                // punch pin's text starts with the owner's name and the in time.
                Assert.Equal("Main Office", map.CustomPins.Single(p => p.PinId == "LocationHome").Pin.Label);
                Assert.StartsWith("Olive Owner In: ", map.CustomPins.Single(p => p.PinId == "Xamarin").PunchInOut);
                Assert.Equal(North(1500).Latitude, map.CustomPins.Single(p => p.PinId == "LastKnownBreadCrumb").Pin.Position.Latitude, 5);
                // The map's own Pins match the four custom pins.
                Assert.Equal(4, map.Pins.Count);
            });

            // the filter counts the day's punches; Wes, picked from the list, has none
            vm.FilterCommand.Run();
            var filterPage = AppDriver.WaitFor<PunchMapFilterPage>();
            var filter = AppDriver.OnMain(() => (PunchMapFilterViewModel)((BindableObject)filterPage).BindingContext);
            // With all employees selected, the day has one punch and the text uses the singular
            // form.
            AppDriver.WaitUntil(() => filter.PunchCount == 1 && filter.PunchesFoundText == "Punch Found" && filter.EmployeeName == "All", what: "one punch found for all");
            filter.EmployeeCommand.Run();
            var menu = AppDriver.WaitFor<DropDownMenu>();
            AppDriver.OnMain(() =>
            {
                var list = menu.FindByName<ListView>("menuItemsListView");
                // Setting SelectedItem picks the employee as a tap would. Single throws if the
                // name is missing from the list or appears twice.
                list.SelectedItem = ((IEnumerable<ListItem>)list.ItemsSource).Single(i => i.DisplayValue == "Wes Worker");
            });
            AppDriver.WaitFor<PunchMapFilterPage>();
            // The picked employee has no punches, and zero uses the plural text.
            AppDriver.WaitUntil(() => filter.EmployeeName == "Wes Worker" && filter.PunchCount == 0 && filter.PunchesFoundText == "Punches Found", what: "no punch for Wes");
            filterPage.Tap("applyButton");
            AppDriver.WaitFor<PunchMapScreenPage>();
            // After applying the filter, only the location pin and its circle remain.
            AppDriver.WaitUntil(() => PinIds(map).SequenceEqual(new[] { "LocationHome" }) && map.MapElements.OfType<Xamarin.Forms.Maps.Circle>().Count() == 1, what: "only the office on the map");
            // The circle's radius is the location's proximity of 150, checked to within 1 metre.
            Assert.Equal(150, AppDriver.OnMain(() => map.MapElements.OfType<Xamarin.Forms.Maps.Circle>().Single().Radius.Meters), 1);

            // "Show My Location" shows where the device is; with location services off it says so
            vm.ShowMyLocationCommand.Run();
            // The text shows the position rounded to two decimals and the accuracy to one: 40.7128
            // becomes 40.71, -74.006 becomes -74.01, and 10 becomes 10.0.
            AppDriver.WaitUntil(() => vm.LatLong == "Lat/Long: 40.71, -74.01" && vm.CurrantGPSAccuracy == "Current GPS Accuracy: 10.0 Meters", what: "my location");
            // With no device position, the same command must show an alert instead of a location.
            CrossGeolocator.DevicePosition = null;
            var dialogs = Dialogs.Shown.Count;
            vm.ShowMyLocationCommand.Run();
            AppDriver.WaitUntil(() => Dialogs.Shown.Count > dialogs, what: "the alert");
            Assert.Contains("Please enable location services", Dialogs.Shown.Last());
            vm.BackCommand.Run();
            AppDriver.WaitFor<DashboardPage>();
        }
    }
}
