/*
 * End-to-end tests drive the real app against a test server: each test builds a fresh company
 * through server API posts, logs in, works the UI through AppDriver on the main thread, then
 * checks the outcome through the server's read endpoints. Every request body passes through Auth
 * so it carries the company's account credentials. The constructor pins the device position so
 * recorded coordinates can be asserted. Waits poll with AppDriver.WaitUntil, and dialog, toast and
 * server-log checks first count what already exists so that only entries produced by the action
 * can match.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Syncfusion.XForms.TabView;
using Xamarin.Forms;
using Xunit;
using ZenlaNor.ViewModels;
using ZenlaNor.Views;

namespace ZenlaNor.Tests
{
    [Collection("app")]
    public class PunchJobTests
    {
        private readonly ServerFixture _server;

        /// <summary>
        /// xUnit creates a new instance for each test, so the fixed position is set again before
        /// every test.
        /// </summary>
        public PunchJobTests(ServerFixture server)
        {
            _server = server;
            // Later assertions compare 40.7128 and -74.006 against the stored punch to three
            // decimal places.
            CrossGeolocator.DevicePosition = new Position(40.7128, -74.006) { Accuracy = 12 };
        }

        // ---- helpers (this file only) ----

        /// <summary>A company whose owner is also an employee ("admin,employee"), with a department and a job.</summary>
        private (TestCompany company, long employeeId) CompanyWithPunchingOwner()
        {
            var company = TestCompany.Create(_server);
            // Two departments give the costing test something to switch between (Field to Office
            // and back); the Repair job gives job selection an entry.
            _server.Post("api/SaveDepartment", Auth(company, new { DepartmentName = "Field" }));
            _server.Post("api/SaveDepartment", Auth(company, new { DepartmentName = "Office" }));
            _server.Post("api/SaveJob", Auth(company, new { jobName = "Repair" }));
            // The department ID is looked up by name because the save calls' replies are not read;
            // First throws if Field is missing.
            var field = (long)_server.Post("api/GetAllDepartments", Auth(company, new { }))["Data"]["DepartmentList"].First(d => (string)d["DepartmentName"] == "Field")["DepartmentID"];
            // Transfer and job selection are switched on for every test using this company; the
            // costing test taps the department and job buttons on the punch screen.
            _server.Post("api/SaveEmployee", Auth(company, new
            {
                fldEmployeeFirstName = "Olive", fldEmployeeLastName = "Owner", fldEmailAddress = company.Email, fldPassword = company.Password,
                fldDefaultDepartmentID = field, fldEmployeeDepartmentTransfering = "On", fldAllowJobSelection = "On",
            }));
            // The new employee's ID is read back from the employee list by the owner's email.
            return (company, EmployeeIdOf(company, company.Email));
        }

        private long EmployeeIdOf(TestCompany company, string email)
        {
            // Returns the first case-insensitive email match; First throws when no employee has
            // that address.
            var list = (JArray)_server.Post("api/GetAllEmployees", Auth(company, new { }))["Data"]["EmployeeList"];
            return (long)list.First(e => string.Equals((string)e["EmailAddress"], email, StringComparison.OrdinalIgnoreCase))["EmployeeID"];
        }

        private static Dictionary<string, object> Auth(TestCompany company, object body)
        {
            // The anonymous body is turned into a dictionary so the credential keys can be added;
            // a body key named AccountID or AccountKey would be overwritten.
            var d = JObject.FromObject(body).ToObject<Dictionary<string, object>>();
            d["AccountID"] = company.AccountId;
            d["AccountKey"] = company.AccountKey;
            return d;
        }

        /// <summary>
        /// Returns the reply's Data node; tests read Punchstatus and PunchLogID from it.
        /// </summary>
        private JObject PunchStatus(TestCompany company, long employeeId)
            => (JObject)_server.Post("api/GetPunchStatus", Auth(company, new { EmployeeID = employeeId }))["Data"];

        private JObject PunchCard(TestCompany company, long punchLogId)
            => (JObject)_server.Post("api/GetPunchCard", Auth(company, new { PunchLogID = punchLogId }))["Data"];

        /// <summary>The punch as the punch map reads it (positions, note, times).</summary>
        private JObject PunchOnMap(TestCompany company, long punchLogId)
            => (JObject)_server.Post("api/GetPunchMapLocationList", Auth(company, new { PunchLogID = punchLogId }))["Data"]["PunchList"].Single();

        /// <summary>
        /// The view model sits on the page's Content, not on the page itself, and is read on the
        /// main thread.
        /// </summary>
        private static DashboardViewModel Vm(DashboardPage page) => AppDriver.OnMain(() => (DashboardViewModel)page.Content.BindingContext);

        /// <summary>
        /// Tabs are matched by title; a tab the role does not get yields null.
        /// </summary>
        private static SfTabItem Tab(DashboardPage page, string title) => AppDriver.OnMain(() => Vm(page).DashboardItems.FirstOrDefault(t => t.Title == title));

        /// <summary>Taps a tab of the dashboard's tab view and returns the tab's view model.</summary>
        private static T OpenTab<T>(DashboardPage page, string title) where T : class
        {
            var tab = Tab(page, title);
            // The tap goes through the first SfTabView found in the page's logical tree, as a
            // user's tap would.
            AppDriver.OnMain(() => Walk(page).OfType<SfTabView>().First().NotifyTabItemTapped(tab));
            // Waiting for CurrentPageTitle to change ensures the tab is selected before its
            // binding context is read.
            AppDriver.WaitUntil(() => Vm(page).CurrentPageTitle == title, what: $"the {title} tab");
            // The as-cast yields null when the tab's binding context is not a T.
            return AppDriver.OnMain(() => tab.Content.BindingContext as T);
        }

        private static Page WaitUntilShown(Func<Page, bool> match)
        {
            Page page = null;
            // The assignment inside the predicate keeps the last page polled, so the returned page
            // is the one that satisfied the match.
            AppDriver.WaitUntil(() => match(page = AppDriver.Shown), what: "the page");
            return page;
        }

        /// <summary>
        /// Walk is lazy, so the list is materialized inside OnMain; enumerating later would touch
        /// elements off the main thread.
        /// </summary>
        private static IEnumerable<T> Descendants<T>(Element root) where T : Element
            => AppDriver.OnMain(() => Walk(root).OfType<T>().ToList());

        /// <summary>
        /// Depth-first, root first, over logical children; recursion goes as deep as the element
        /// tree.
        /// </summary>
        private static IEnumerable<Element> Walk(Element e)
        {
            yield return e;
            foreach (var child in ((IElementController)e).LogicalChildren)
                foreach (var d in Walk(child))
                    yield return d;
        }

        private static void TapButton(Element root, string text)
        {
            // Buttons are matched by their exact current text, which for the costing buttons
            // includes the selection, such as "Job: none"; First throws if none matches.
            var button = Descendants<Button>(root).First(b => b.Text == text);
            // SendClicked raises the button's click handling as a real tap does.
            AppDriver.OnMain(() => ((IButtonController)button).SendClicked());
        }

        /// <summary>Taps a tile of the More tab.</summary>
        private static void TapMoreTile(DashboardPage page, string title)
        {
            OpenTab<ZenlaNor.ViewModels.More.MoreViewModel>(page, "More");
            // The tiles may arrive after the tab opens, so this waits until some list view in the
            // More tab holds an item with the title.
            AppDriver.WaitUntil(() => Descendants<Syncfusion.ListView.XForms.SfListView>(Tab(page, "More").Content)
                .Any(l => ((IEnumerable<object>)l.ItemsSource).OfType<ZenlaNor.ViewModels.More.MoreMenuItem>().Any(i => i.PageTitle == title)), what: $"the {title} tile");
            AppDriver.OnMain(() =>
            {
                // The lists are scanned again on the main thread and only the first matching item
                // is tapped.
                foreach (var list in Walk(Tab(page, "More").Content).OfType<Syncfusion.ListView.XForms.SfListView>())
                {
                    var item = ((IEnumerable<object>)list.ItemsSource).OfType<ZenlaNor.ViewModels.More.MoreMenuItem>().FirstOrDefault(i => i.PageTitle == title);
                    if (item != null)
                    {
                        list.NotifyItemTapped(item);
                        return;
                    }
                }
            });
        }

        private long AddEmployee(TestCompany company, string first, string number)
        {
            // No email is given; the employee number is the lookup key, so each number must be
            // unique within the company for First to find this employee.
            _server.Post("api/SaveEmployee", Auth(company, new { fldEmployeeFirstName = first, fldEmployeeLastName = "Worker", fldEmployeenumber = number }));
            // The whole list is fetched again because the save reply is not read.
            var list = (JArray)_server.Post("api/GetAllEmployees", Auth(company, new { }))["Data"]["EmployeeList"];
            return (long)list.First(e => (string)e["EmployeeNumber"] == number)["EmployeeID"];
        }

        /// <summary>
        /// The platform keeps a running list of shown dialogs; tests capture its count before
        /// acting.
        /// </summary>
        private static int DialogCount => Xamarin.Forms.Platform.Android.Dialogs.Shown.Count;

        /// <summary>Waits for a dialog shown after <paramref name="since"/> dialogs that contains the text.</summary>
        private static void WaitForDialog(int since, string contains)
            => AppDriver.WaitUntil(() => Xamarin.Forms.Platform.Android.Dialogs.Shown.Skip(since).Any(d => d.Contains(contains)), what: $"a dialog with \"{contains}\"");

        /// <summary>
        /// The Dashboard tab's own view model, separate from the page-level DashboardViewModel.
        /// </summary>
        private static ZenlaNor.ViewModels.Dashboard.DashViewModel DashTab(DashboardPage page)
            => AppDriver.OnMain(() => (ZenlaNor.ViewModels.Dashboard.DashViewModel)Tab(page, "Dashboard").Content.BindingContext);

        /// <summary>A small real PNG (2x2 pixels) in the test's temp folder.</summary>
        private static string PhotoFile()
        {
            // A new GUID in the name gives each call its own file, so repeated runs never
            // overwrite a photo a test still compares against.
            var path = Path.Combine(Path.GetTempPath(), "zenlanor-tests", $"photo-{Guid.NewGuid():N}.png");
            // Creates the shared temp folder if it does not exist yet; nothing is done if it
            // already does.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // Tests later download the stored copy and compare it byte-for-byte with this file.
            File.WriteAllBytes(path, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAIAAAACCAIAAAD91JpzAAAAFklEQVR4nGP8z8DAwMDAxMDAwMDAAAANHQEDasKb6QAAAABJRU5ErkJggg=="));
            return path;
        }

        /// <summary>Picks an entry in the drop-down page the app opened, as tapping its row does.</summary>
        private static void PickFromDropDown(string name)
        {
            // Either drop-down page may open, depending on which button was tapped.
            var shown = WaitUntilShown(p => p is DropDownMenu || p is DropDownMultipleEntity);
            AppDriver.OnMain(() =>
            {
                // Setting SelectedItem is what tapping a row does; Single throws if the name is
                // missing or listed twice.
                if (shown.BindingContext is DropDownMenuViewModel menu)
                    menu.SelectedItem = menu.ItemsList.Single(i => i.DisplayValue == name);
                else if (shown.BindingContext is DropDownMultipleEntityViewModel entity)
                    entity.SelectedItem = entity.ItemsList.Single(i => i.Name == name);
            });
            // Waiting for the drop-down to close keeps the next button tap from racing the
            // navigation back to the punch screen.
            AppDriver.WaitUntil(() => !(AppDriver.Shown is DropDownMenu || AppDriver.Shown is DropDownMultipleEntity), what: "the drop-down to close");
        }

        // ---- jobs ----

        [Fact]
        public void DashboardShowsTheTabsTheRoleAllows()
        {
            var (company, _) = CompanyWithPunchingOwner();
            var dashboard = company.LogIn();
            // Titles are read on the main thread from the tab items the role produced.
            var titles = AppDriver.OnMain(() => Vm(dashboard).DashboardItems.Select(t => t.Title).ToList());
            // Both the set of tabs and their order are asserted.
            Assert.Equal(new[] { "Dashboard", "Punch", "Timecards", "Who's In", "More" }, titles);
            // After login the Dashboard tab is selected.
            Assert.Equal("Dashboard", AppDriver.OnMain(() => Vm(dashboard).CurrentPageTitle));
        }

        [Fact]
        public void PunchInThenOut()
        {
            var (company, employeeId) = CompanyWithPunchingOwner();
            var dashboard = company.LogIn();
            var punch = OpenTab<EmployeePunchScreenModel>(dashboard, "Punch");
            // The status is loaded from the server after the tab opens, so the button text is only
            // checked once it reads OUT.
            AppDriver.WaitUntil(() => punch.PunchStatus == "OUT", what: "the punch status");
            Assert.Equal("Punch In", AppDriver.OnMain(() => punch.PunchButtonText));

            TapButton(Tab(dashboard, "Punch").Content, "Punch In");
            AppDriver.WaitUntil(() => punch.PunchStatus == "IN", what: "punched in");
            // The punch-in time is filled in after the status changes, so it needs its own wait.
            AppDriver.WaitUntil(() => !string.IsNullOrEmpty(punch.BeginTime), what: "the punch-in time");
            Assert.Equal("You are punched in", AppDriver.OnMain(() => punch.PunchStatusText));
            // The server's record, not just the screen, must show the punch.
            var status = PunchStatus(company, employeeId);
            Assert.Equal("IN", (string)status["Punchstatus"]);
            var card = PunchCard(company, (long)status["PunchLogID"]);
            // The owner's default department is Field, and the punch card records it without any
            // selection on screen.
            Assert.Equal("Field", (string)card["SelectedDepartment"]);
            // The recorded latitude comes from the position fixed in the constructor.
            Assert.Equal(40.7128, (double)PunchOnMap(company, (long)status["PunchLogID"])["InLatitude"], 3);

            TapButton(Tab(dashboard, "Punch").Content, "Punch Out");
            AppDriver.WaitUntil(() => punch.PunchStatus == "OUT", what: "punched out");
            Assert.Equal("OUT", (string)PunchStatus(company, employeeId)["Punchstatus"]);
            // Punching out fills the punch-out time on the same log the punch-in created.
            Assert.False(string.IsNullOrEmpty((string)PunchCard(company, (long)status["PunchLogID"])["EmployeePunchOutTime"]));
        }

        [Fact]
        public void CheckInRecordsACheckInWithThePosition()
        {
            var (company, employeeId) = CompanyWithPunchingOwner();
            var dashboard = company.LogIn();
            // Check In is reached from a More tile, not from a tab.
            TapMoreTile(dashboard, "Check In");
            var screen = AppDriver.WaitFor<EmployeePunchScreen>();
            var vm = AppDriver.OnMain(() => (EmployeePunchScreenModel)((BindableObject)screen).BindingContext);
            AppDriver.WaitUntil(() => vm.PunchStatus == "OUT", what: "the status");
            Assert.Equal("Check In", AppDriver.OnMain(() => vm.PageTitle));
            // The toast count before the tap lets the wait see only the toast this check-in
            // produces.
            var toasts = Android.Widget.Toast.Shown.Count;
            TapButton(screen, "Check In");
            AppDriver.WaitUntil(() => Android.Widget.Toast.Shown.Count > toasts, what: "the toast");
            Assert.Equal("Checked in.", Android.Widget.Toast.Shown.Last());
            // Queried by employee rather than by log ID, so Single below also proves exactly one
            // record exists.
            var reply = _server.Post("api/GetPunchMapLocationList", Auth(company, new { EmployeeID = employeeId }));
            var map = (JArray)reply["Data"]["PunchList"];
            Assert.Equal(-74.006, (double)map.Single()["InLongitude"], 3);
            // A check-in is stored as a punch record of type CheckIn, yet the punch status stays
            // OUT.
            Assert.Equal("CheckIn", (string)PunchCard(company, (long)map.Single()["PunchLogID"])["PunchRecordType"]);
            Assert.Equal("OUT", (string)PunchStatus(company, employeeId)["Punchstatus"]);
        }

        [Fact]
        public void WhosInListsThePunchedInAndAManagerPunchesAnEmployeeIn()
        {
            var (company, ownerId) = CompanyWithPunchingOwner();
            var workerId = AddEmployee(company, "Wes", "77");
            // The owner is punched in on the server before login, so the list loads with one IN
            // and one OUT.
            _server.Post("api/PunchIn", Auth(company, new { EmployeeID = ownerId }));
            var dashboard = company.LogIn();
            var whosIn = OpenTab<WhosInViewModel>(dashboard, "Who's In");
            // The null-conditional handles the list not being loaded yet; the count of 2 is the
            // owner plus Wes.
            AppDriver.WaitUntil(() => whosIn.ListData?.Count == 2, what: "the who's in list");
            Assert.Equal("IN", AppDriver.OnMain(() => whosIn.ListData.Single(i => i.EmployeeID == ownerId.ToString()).PunchStatus));
            var wes = AppDriver.OnMain(() => whosIn.ListData.Single(i => i.EmployeeID == workerId.ToString()));
            Assert.Equal("OUT", wes.PunchStatus);

            // the manager taps Wes, types the time and punches him in
            AppDriver.OnMain(() =>
            {
                var list = Walk(Tab(dashboard, "Who's In").Content).OfType<ListView>().Single();
                // The row index is Wes's position in the bound list; the second argument passes no
                // cell.
                list.NotifyRowTapped(whosIn.ListData.IndexOf(wes), null);
            });
            var single = AppDriver.WaitFor<SinglePunchPage>();
            var vm = AppDriver.OnMain(() => (SinglePunchViewModel)((BindableObject)single).BindingContext);
            // The punch button is enabled only after the page has loaded Wes's data.
            AppDriver.WaitUntil(() => vm.PunchButtonEnabled, what: "the punch button");
            // 07:30 today is set on the view model, the same value the final assertion parses back
            // from the server.
            AppDriver.OnMain(() => vm.Time = DateTime.Today.AddHours(7).AddMinutes(30));
            TapButton(single, vm.PunchButtonText);
            // The single-punch page closes itself after the punch, returning to the list.
            AppDriver.WaitUntil(() => !(AppDriver.Shown is SinglePunchPage), what: "back to the list");
            // The list must reload to show Wes IN; the null checks cover the moment it is being
            // replaced.
            AppDriver.WaitUntil(() => whosIn.ListData?.SingleOrDefault(i => i.EmployeeID == workerId.ToString())?.PunchStatus == "IN", what: "Wes in");
            var status = PunchStatus(company, workerId);
            Assert.Equal("IN", (string)status["Punchstatus"]);
            Assert.Equal(DateTime.Today.AddHours(7).AddMinutes(30), DateTime.Parse((string)status["EmployeePunchInTime"]));
        }

        [Fact]
        public void KioskModePunchesByNumberAndExitsWithTheAdminPassword()
        {
            var (company, _) = CompanyWithPunchingOwner();
            var workerId = AddEmployee(company, "Kim", "42");
            var dashboard = company.LogIn();
            TapMoreTile(dashboard, "Group Punch Mode");
            var kiosk = AppDriver.WaitFor<GroupPunchPage>();
            var vm = AppDriver.OnMain(() => (GroupPunchViewModel)((BindableObject)kiosk).BindingContext);
            // Entering kiosk mode sets the persisted GroupPunchOn flag.
            Assert.True(ZenlaNor.Helpers.SettingHelper.StateData.GroupPunchOn);

            // a wrong number shows the app's message
            AppDriver.OnMain(() => vm.EmployeeNumber = "999");
            // Dialogs already shown are skipped so only the message from this lookup can match.
            var dialogs = DialogCount;
            vm.NextCommand.Run();
            WaitForDialog(dialogs, "The employee number was not found.");

            // Kim's number opens her punch screen; one punch closes it
            AppDriver.WaitUntil(() => vm.IsNextButtonEnabled, what: "the Next button");
            AppDriver.OnMain(() => vm.EmployeeNumber = "42");
            vm.NextCommand.Run();
            var punchPage = AppDriver.WaitFor<PunchScreenPage>();
            var punchVm = AppDriver.OnMain(() => (PunchScreenViewModel)((BindableObject)punchPage).BindingContext);
            // Both the status and the name must be loaded before the punch, or the tap could act
            // on an empty screen.
            AppDriver.WaitUntil(() => punchVm.PunchStatus == "OUT" && punchVm.EmployeeName == "Kim Worker", what: "Kim's status");
            TapButton(punchPage, "Punch In");
            // One punch returns the kiosk to its number-entry page.
            AppDriver.WaitFor<GroupPunchPage>();
            Assert.Equal("IN", (string)PunchStatus(company, workerId)["Punchstatus"]);

            // a restart resumes kiosk mode
            AppDriver.Launch(keepData: true);
            // The app opens straight onto the kiosk page, and the new page brings a new view
            // model.
            kiosk = AppDriver.WaitFor<GroupPunchPage>();
            vm = AppDriver.OnMain(() => (GroupPunchViewModel)((BindableObject)kiosk).BindingContext);

            // exit: a wrong password is refused, the right one leaves kiosk mode
            vm.BackCommand.Run();
            AppDriver.WaitUntil(() => vm.IsPasswordView, what: "the password view");
            AppDriver.OnMain(() => vm.Password = "wrong-one");
            dialogs = DialogCount;
            vm.OKPasswordCommand.Run();
            WaitForDialog(dialogs, "not a valid admin password");
            // A wrong password leaves the kiosk page showing.
            Assert.IsType<GroupPunchPage>(AppDriver.Shown);
            // The owner's login password is accepted as the admin password.
            AppDriver.OnMain(() => vm.Password = company.Password);
            vm.OKPasswordCommand.Run();
            AppDriver.WaitFor<DashboardPage>();
            // Leaving kiosk mode clears the persisted flag.
            Assert.False(ZenlaNor.Helpers.SettingHelper.StateData.GroupPunchOn);
        }

        [Fact]
        public void DashboardWidgetsShowTheServersNumbers()
        {
            var (company, ownerId) = CompanyWithPunchingOwner();
            AddEmployee(company, "Wes", "77");
            // The date is formatted month/day/year to build the punch times below.
            var today = DateTime.Today.ToString("MM/dd/yyyy");
            // A finished card from 01:00 AM to 04:30 AM is 3.5 hours, which the widget shows as
            // "3.50".
            _server.Post("api/SavePunchCard", Auth(company, new { EmployeeID = ownerId, EmployeePunchInTime = today + " 01:00 AM", EmployeePunchOutTime = today + " 04:30 AM" }));
            // An open punch for the owner makes the Who's In count 1.
            _server.Post("api/PunchIn", Auth(company, new { EmployeeID = ownerId }));
            var dashboard = company.LogIn();
            var dash = DashTab(dashboard);
            AppDriver.WaitUntil(() => dash.HoursWorkedTotals != null, what: "the hours widget");
            Assert.Equal("3.50", AppDriver.OnMain(() => dash.HoursWorkedTotals.TotalHours));
            Assert.Equal(1, AppDriver.OnMain(() => dash.WhosInCount));
            // Each label's text is read on the main thread; one label must read exactly "Who's In:
            // 1".
            Assert.Contains(Descendants<Label>(Tab(dashboard, "Dashboard").Content), l => AppDriver.OnMain(() => l.Text) == "Who's In: 1");
        }

        [Fact]
        public void CustomerBannerLinkAndHide()
        {
            var (company, _) = CompanyWithPunchingOwner();
            // The test endpoint gives the company a hideable banner with one link.
            _server.Post("test/banner", Auth(company, new { Message = "Try the new reports", Url = "http://127.0.0.1:5080/reports", Hideable = true }));
            var dashboard = company.LogIn();
            var dash = DashTab(dashboard);
            AppDriver.WaitUntil(() => dash.IsCustomerBannerVisible, what: "the banner");
            var banner = Descendants<ZenlaNor.Controls.AdvancedBannerView>(Tab(dashboard, "Dashboard").Content).Single();
            // The link is the one span with a gesture recognizer inside the banner's single label.
            var link = AppDriver.OnMain(() => banner.FindByName<StackLayout>("bannerContainer").Children.OfType<Label>().Single().FormattedText.Spans.Single(sp => sp.GestureRecognizers.Count > 0));
            // Server log lines before the tap are skipped so the waits below only match new lines.
            var lines = _server.LineCount;
            AppDriver.OnMain(() => ((TapGestureRecognizer)link.GestureRecognizers[0]).SendTapped(null));
            // The tap must be reported to the server with the account, the Url interaction and the
            // link's path.
            _server.WaitForLine(l => l.Contains($"[banner] account={company.AccountId}") && l.Contains("interaction=Url") && l.Contains("/reports"), lines);
            // The launcher records each URL it was asked to open; the link's exact URL must be
            // among them.
            Assert.Contains(Xamarin.Essentials.Launcher.Opened, u => u.ToString() == "http://127.0.0.1:5080/reports");

            // swiping the banner away and tapping Hide
            AppDriver.OnMain(() => banner.HideCustomerBannerClickedCommand.Execute(null));
            Assert.False(AppDriver.OnMain(() => dash.IsCustomerBannerVisible));
            // The dismissal is reported too; searching from the same earlier line count still
            // finds it.
            _server.WaitForLine(l => l.Contains($"[banner] account={company.AccountId}") && l.Contains("interaction=Dismiss"), lines);

            // hidden, it stays hidden when the dashboard reloads (leaving the app and coming back) and at the next login
            var reloaded = false;
            // The handler flags any change of BannerElements, which is how a reload is detected.
            AppDriver.OnMain(() => dash.PropertyChanged += (s, e) => reloaded |= e.PropertyName == nameof(dash.BannerElements));
            AndroidHost.Host.SendToBackgroundAndBack();
            // Checking visibility before the reload would pass trivially, so the test waits for it
            // first.
            AppDriver.WaitUntil(() => reloaded, what: "the dashboard reloaded");
            Assert.False(AppDriver.OnMain(() => dash.IsCustomerBannerVisible));
            // A fresh login brings a new Dashboard tab view model.
            dash = DashTab(company.LogIn());
            // The dashboard's data is awaited first so the hidden banner is checked after the
            // server's reply arrived.
            AppDriver.WaitUntil(() => dash.HoursWorkedTotals != null, what: "the dashboard's data");
            Assert.False(AppDriver.OnMain(() => dash.IsCustomerBannerVisible));
        }

        [Fact]
        public void NpsScoreIsSavedAndTheSurveyNoLongerShows()
        {
            var (company, ownerId) = CompanyWithPunchingOwner();
            // Switching the NPS feature on makes the survey question appear on the dashboard.
            _server.Post("test/account-features", Auth(company, new { Features = new { IsNPSSurveyEnabled = "On" } }));
            var dashboard = company.LogIn();
            var dash = DashTab(dashboard);
            AppDriver.WaitUntil(() => dash.IsNPSSurveyVisible, what: "the NPS question");
            var content = Tab(dashboard, "Dashboard").Content;
            // The survey has exactly one picker; Single throws otherwise.
            AppDriver.OnMain(() => Walk(content).OfType<Picker>().Single().SelectedIndex = 9);
            // The reason entry is found by the start of its placeholder text.
            AppDriver.OnMain(() => Walk(content).OfType<Entry>().Single(e => e.Placeholder.StartsWith("What is the main reason")).Text = "Easy punching");
            TapButton(content, "Submit");
            // The survey goes away once the submission succeeds.
            AppDriver.WaitUntil(() => !dash.IsNPSSurveyVisible, what: "the survey to go away");
            var settings = _server.Post("api/GetAppSettings", Auth(company, new { EmployeeId = ownerId }))["Data"];
            // The server now records the survey as taken for this user.
            Assert.Equal("True", (string)settings["DidUserAlreadyTakeNPSSurvey"]);
        }

        [Fact]
        public void ProfilePictureIsStoredAndShown()
        {
            var (company, _) = CompanyWithPunchingOwner();
            var dashboard = company.LogIn();
            // Without a picture the avatar shows initials.
            Assert.Equal(Syncfusion.XForms.AvatarView.ContentType.Initials, AppDriver.OnMain(() => Vm(dashboard).AvatarContentType));
            // The media stub returns these files when the app asks the user to pick a file.
            Plugin.Media.CrossMedia.PickFiles = new[] { PhotoFile() };
            Vm(dashboard).EditProfilePicCommand.Run();
            AppDriver.WaitUntil(() => !string.IsNullOrEmpty(Vm(dashboard).ProfilePicUrl), what: "the new picture");
            // With a picture the avatar switches to custom content.
            Assert.Equal(Syncfusion.XForms.AvatarView.ContentType.Custom, AppDriver.OnMain(() => Vm(dashboard).AvatarContentType));
            var url = AppDriver.OnMain(() => Vm(dashboard).ProfilePicUrl);
            // The picture is uploaded to the test server's storage, not kept on the device.
            Assert.StartsWith("http://127.0.0.1:5080/storage/", url);
            using (var http = new System.Net.Http.HttpClient())
                Assert.Equal(File.ReadAllBytes(Plugin.Media.CrossMedia.PickFiles[0]), http.GetByteArrayAsync(url).Result);
            // The server's settings return the same URL the view model shows.
            Assert.Equal(url, (string)_server.Post("api/GetAppSettings", Auth(company, new { EmployeeId = EmployeeIdOf(company, company.Email) }))["Data"]["ProfilePicUrl"]);
        }

        [Fact]
        public void TheNotePagesTextGoesWithThePunch()
        {
            var (company, employeeId) = CompanyWithPunchingOwner();
            var dashboard = company.LogIn();
            var punch = OpenTab<EmployeePunchScreenModel>(dashboard, "Punch");
            AppDriver.WaitUntil(() => punch.PunchStatus == "OUT", what: "the punch status");
            TapButton(Tab(dashboard, "Punch").Content, "Add Note");
            var notePage = AppDriver.WaitFor<PunchinNotePage>();
            // The note is typed into the page's editor found by that name.
            notePage.Type("NotesEditor", "Started at the north gate");
            TapButton(notePage, "Done");
            // The note must be back on the punch screen, not only saved on the closed page.
            AppDriver.WaitUntil(() => !(AppDriver.Shown is PunchinNotePage) && punch.PunchNote == "Started at the north gate", what: "the note on the punch screen");
            TapButton(Tab(dashboard, "Punch").Content, "Punch In");
            AppDriver.WaitUntil(() => punch.PunchStatus == "IN", what: "punched in");
            var logId = (long)PunchStatus(company, employeeId)["PunchLogID"];
            // The note goes with the punch-in and is stored on the punch card.
            Assert.Equal("Started at the north gate", (string)PunchCard(company, logId)["PunchNotes"]);
            // After punching in the screen's note is cleared for the next punch.
            Assert.Equal("", AppDriver.OnMain(() => punch.PunchNote));
        }

        [Fact]
        public void TheAccountSurveyIsShownAtPunchOutAndItsAnswersSaved()
        {
            var (company, employeeId) = CompanyWithPunchingOwner();
            // The account gets one required free-text question to answer at punch out.
            _server.Post("test/survey", Auth(company, new { Title = "Safety check", Questions = new[] { new { QuestionText = "Any incident today?", QuestionTypeId = 0, Required = true, PotentialAnswers = "", FlaggedAnswers = "" } } }));
            // Punched in on the server before login, so the screen offers Punch Out.
            _server.Post("api/PunchIn", Auth(company, new { EmployeeID = employeeId }));
            var dashboard = company.LogIn();
            var punch = OpenTab<EmployeePunchScreenModel>(dashboard, "Punch");
            // The screen loads the status and the pending surveys side by side; both must be in before the punch.
            var pending = typeof(PunchScreenViewModelBase).GetField("_pendingSurveys", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            // The private pending-survey list is read by reflection; one survey must be loaded
            // before the tap, or the punch out might skip it.
            AppDriver.WaitUntil(() => punch.PunchStatus == "IN" && ((System.Collections.ICollection)pending.GetValue(punch)).Count == 1, what: "the punch status and the survey");
            TapButton(Tab(dashboard, "Punch").Content, "Punch Out");
            // Punch Out opens the survey instead of punching out straight away.
            var surveyPage = AppDriver.WaitFor<ZenlaNor.Views.Survey.SurveyPage>();

            // submitting without the required answer is refused
            var dialogs = DialogCount;
            // Dialogs shown earlier are excluded by the count taken above.
            TapButton(surveyPage, "Submit");
            WaitForDialog(dialogs, "Please answer the required questions.");
            // A refused submission keeps the survey page open.
            Assert.IsType<ZenlaNor.Views.Survey.SurveyPage>(AppDriver.Shown);

            AppDriver.OnMain(() =>
            {
                var list = Walk(surveyPage).OfType<ListView>().Single();
                // The first templated cell holds the only question.
                var cell = (ViewCell)((ITemplatedItemsView<Cell>)list).TemplatedItems[0];
                // The answer goes into the cell's single editor.
                Walk(cell.View).OfType<Editor>().Single().Text = "No, all fine";
            });
            TapButton(surveyPage, "Submit");
            AppDriver.WaitUntil(() => !(AppDriver.Shown is ZenlaNor.Views.Survey.SurveyPage), what: "the survey to close");
            // Once answered, the survey no longer comes back for this employee.
            var left = (JArray)_server.Post("api/GetSurveysForAccount", Auth(company, new { EmployeeID = employeeId }))["Data"];
            Assert.Empty(left);
        }

        [Fact]
        public void PunchInWhenAlreadyInElsewhereShowsTheServersMessage()
        {
            var (company, employeeId) = CompanyWithPunchingOwner();
            var dashboard = company.LogIn();
            var punch = OpenTab<EmployeePunchScreenModel>(dashboard, "Punch");
            AppDriver.WaitUntil(() => punch.PunchStatus == "OUT", what: "the punch status");
            // The server punch happens after the screen loaded OUT, so the screen is stale when
            // the button is tapped.
            _server.Post("api/PunchIn", Auth(company, new { EmployeeID = employeeId })); // from another device
            var dialogs = DialogCount;
            TapButton(Tab(dashboard, "Punch").Content, "Punch In");
            // The server's refusal message is shown as a dialog.
            WaitForDialog(dialogs, "You are already punched in.");
            // The screen then takes the status from the server.
            AppDriver.WaitUntil(() => punch.PunchStatus == "IN", what: "the status as the server has it");
            // The refused tap adds no second punch record.
            Assert.Single((JArray)_server.Post("api/GetPunchMapLocationList", Auth(company, new { EmployeeID = employeeId }))["Data"]["PunchList"]);
        }

        [Fact]
        public void SwitchedOffFeaturesHideTilesAndASuspendedAccountLosesTimecardsAndWhosIn()
        {
            var (company, _) = CompanyWithPunchingOwner();
            // Check In and group punching are switched off for the account.
            _server.Post("test/account-features", Auth(company, new { Features = new { EmployeeAllowCheckIn = "Off", GroupPunchingEnabled = "Off" } }));
            _server.Post("test/account-plan", Auth(company, new { AccountStatusResult = "AccountSuspended" }));
            var dashboard = company.LogIn();
            // Waiting for the settings ensures the tiles below are built from the new values.
            AppDriver.WaitUntil(() => Vm(dashboard).AppSettings?.EmployeeAllowCheckIn == "Off", what: "the app settings");
            var more = OpenTab<ZenlaNor.ViewModels.More.MoreViewModel>(dashboard, "More");
            // The Punch tile is awaited so the tile list is known to be loaded before it is
            // checked.
            AppDriver.WaitUntil(() => more.MenuItemsLeft.Concat(more.MenuItemsRight).Any(i => i.PageTitle == "Punch"), what: "the tiles");
            var tiles = AppDriver.OnMain(() => more.MenuItemsLeft.Concat(more.MenuItemsRight).Select(i => i.PageTitle).ToList());
            Assert.DoesNotContain("Check In", tiles);
            Assert.DoesNotContain("Group Punch Mode", tiles);
            Assert.Contains("Punch", tiles);

            var dialogs = DialogCount;
            var whosIn = Tab(dashboard, "Who's In");
            // The Who's In tab is tapped directly; a suspended account must not open it.
            AppDriver.OnMain(() => Walk(dashboard).OfType<SfTabView>().First().NotifyTabItemTapped(whosIn));
            // An empty search text matches any new dialog, so this only waits for one to appear.
            WaitForDialog(dialogs, "");
            // The selection stays on More, the tab shown before the tap.
            Assert.Equal("More", AppDriver.OnMain(() => Vm(dashboard).CurrentPageTitle));
        }

        [Fact]
        public void CostingAtPunchJobSwitchAndAmountsAtPunchOut()
        {
            var (company, employeeId) = CompanyWithPunchingOwner();
            // A second job gives the switch something to switch to.
            _server.Post("api/SaveJob", Auth(company, new { jobName = "Install" }));
            // A customer with one project holding one task, so each level has a single entry to
            // pick.
            _server.Post("api/SaveProjectItems", Auth(company, new
            {
                ItemsJson = new[] { new { fldType = "Customer", fldName = "Acme", fldActive = true, ProjectSubItems = new[] { new { fldType = "Project", fldName = "Depot", fldActive = true,
                    ProjectSubItems = new[] { new { fldType = "Task", fldName = "Wiring", fldActive = true } } } } } },
            }));
            // Tips and units of work are switched on so their fields show at punch out.
            _server.Post("test/account-features", Auth(company, new { Features = new { AllowEnteringTips = "On", AllowEnteringUnitsOfWork = "On" } }));
            var dashboard = company.LogIn();
            var punch = OpenTab<EmployeePunchScreenModel>(dashboard, "Punch");
            // Both costing and job selection must be visible before their buttons are tapped.
            AppDriver.WaitUntil(() => punch.IsCostingVisible && punch.IsJobSelectionVisible, what: "the costing choices");
            var content = Tab(dashboard, "Punch").Content;

            // Each button's text shows its current choice, here the default department.
            TapButton(content, "Department: Field");
            PickFromDropDown("Office");
            TapButton(content, "Job: none");
            PickFromDropDown("Repair");
            TapButton(content, "Customer: none");
            PickFromDropDown("Acme");
            TapButton(content, "Project: none");
            PickFromDropDown("Depot");
            TapButton(content, "Task: none");
            PickFromDropDown("Wiring");
            TapButton(content, "Punch In");
            AppDriver.WaitUntil(() => punch.PunchStatus == "IN", what: "punched in");
            var first = (long)PunchStatus(company, employeeId)["PunchLogID"];
            var card = PunchCard(company, first);
            // The five selections are compared with the punch card's fields in the same order.
            Assert.Equal(new[] { "Office", "Repair", "Acme", "Depot", "Wiring" }, new[] { "SelectedDepartment", "SelectedJob", "SelectedCustomer", "SelectedProject", "SelectedTask" }.Select(k => (string)card[k]));

            // a job switch while in closes this punch and opens the next
            AppDriver.WaitUntil(() => punch.IsJobSwitchVisible, what: "the switch button");
            // The job button now shows the job chosen before punching in.
            TapButton(content, "Job: Repair");
            PickFromDropDown("Install");
            TapButton(content, "Department: Office");
            PickFromDropDown("Field");
            TapButton(content, "Switch Job");
            // The switch ends when the server reports a new current log.
            AppDriver.WaitUntil(() => (long)PunchStatus(company, employeeId)["PunchLogID"] != first, what: "the switch");
            // The first punch was closed by the switch.
            Assert.False(string.IsNullOrEmpty((string)PunchCard(company, first)["EmployeePunchOutTime"]));
            var second = (long)PunchStatus(company, employeeId)["PunchLogID"];
            // The new punch has the newly picked job and department.
            Assert.Equal(("Install", "Field"), ((string)PunchCard(company, second)["SelectedJob"], (string)PunchCard(company, second)["SelectedDepartment"]));

            // tips and units at punch out
            AppDriver.WaitUntil(() => punch.IsTipVisible && punch.IsUnitsOfWorkVisible, what: "the amount fields");
            // The fields are found by placeholder; Single throws if either is missing or repeated.
            AppDriver.OnMain(() => Walk(content).OfType<Entry>().Single(e => e.Placeholder == "Tips").Text = "12.50");
            AppDriver.OnMain(() => Walk(content).OfType<Entry>().Single(e => e.Placeholder == "Units of work").Text = "3");
            TapButton(content, "Punch Out");
            AppDriver.WaitUntil(() => punch.PunchStatus == "OUT", what: "punched out");
            card = PunchCard(company, second);
            // The text "12.50" is stored as the amount 12.5.
            Assert.Equal(12.5m, (decimal)card["TipAmount"]);
            Assert.Equal(3m, (decimal)card["UnitsOfWorkAmount"]);
        }

        [Fact]
        public void UpToFourPhotosAreStoredWithThePunchAndTheFifthIsRefused()
        {
            var (company, employeeId) = CompanyWithPunchingOwner();
            // The camera stub returns this file for every capture.
            Plugin.Media.CrossMedia.PhotoFile = PhotoFile();
            var dashboard = company.LogIn();
            var punch = OpenTab<EmployeePunchScreenModel>(dashboard, "Punch");
            AppDriver.WaitUntil(() => punch.PunchStatus == "OUT" && punch.IsPhotoAttachmentVisible, what: "the photo button");
            var content = Tab(dashboard, "Punch").Content;
            // Each round waits for attachment count i + 1 and for the popup to close before
            // tapping Add Photo again.
            for (var i = 0; i < 4; i++)
            {
                TapButton(content, "Add Photo");
                var popup = AppDriver.WaitFor<ZenlaNor.Views.Popups.AddAttachmentsPopup>();
                AppDriver.OnMain(() => (ZenlaNor.ViewModels.Popups.AddAttachmentPopupViewModel)popup.BindingContext).CapturePhotoCommand.Run();
                AppDriver.WaitUntil(() => punch.Attachments.Count == i + 1, what: $"photo {i + 1}");
                AppDriver.WaitUntil(() => !(AppDriver.Shown is ZenlaNor.Views.Popups.AddAttachmentsPopup), what: "the popup to close");
            }
            TapButton(content, "Add Photo");
            var fifth = AppDriver.WaitFor<ZenlaNor.Views.Popups.AddAttachmentsPopup>();
            var dialogs = DialogCount;
            // Dialogs shown during the first four rounds are excluded by the count taken just
            // above.
            AppDriver.OnMain(() => (ZenlaNor.ViewModels.Popups.AddAttachmentPopupViewModel)fifth.BindingContext).CapturePhotoCommand.Run();
            WaitForDialog(dialogs, "Max 4 attachments allowed limit reached.");
            // The refused photo is not added.
            Assert.Equal(4, AppDriver.OnMain(() => punch.Attachments.Count));
            // The fifth popup is closed without animation so the screen can be tapped again.
            AppDriver.OnMain(() => Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync(false));

            // tapping a thumbnail opens the photo viewer
            AppDriver.OnMain(() =>
            {
                // The thumbnail is the first image bound to an attachment.
                var thumb = Walk(content).OfType<Image>().First(im => im.BindingContext is ZenlaNor.Models.Entities.Attachment);
                ((TapGestureRecognizer)thumb.GestureRecognizers[0]).SendTapped(thumb);
            });
            AppDriver.WaitFor<ZenlaNor.Views.Popups.PhotoViewerPopup>();
            // The viewer is closed before punching in.
            AppDriver.OnMain(() => Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync(false));

            TapButton(content, "Punch In");
            // The attachments list empties once the photos are saved with the punch.
            AppDriver.WaitUntil(() => punch.PunchStatus == "IN" && punch.Attachments.Count == 0, what: "punched in with the photos saved");
            var logId = (long)PunchStatus(company, employeeId)["PunchLogID"];
            // Attachments are fetched for the new punch log.
            var stored = (JArray)_server.Post("api/GetAttachments", Auth(company, new { CategoryType = 2, RecordFID = logId }))["Data"];
            // All four photos are stored.
            Assert.Equal(4, stored.Count);
            using (var http = new System.Net.Http.HttpClient())
                Assert.Equal(File.ReadAllBytes(Plugin.Media.CrossMedia.PhotoFile), http.GetByteArrayAsync((string)stored[0]["PreSignedUrl"]).Result);
        }
    }
}
