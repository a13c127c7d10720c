/*
 * End-to-end tests of the administrator's settings screens, driving the running app through
 * AppDriver and checking every change against the server through ServerFixture. Most tests create
 * a fresh TestCompany, log in, and open the settings hub from the More tab's gear. Pages are
 * searched by walking the logical element tree, and the helpers read and change UI state inside
 * AppDriver.OnMain. Toasts and dialogs are checked against a count taken just before the action,
 * so messages left over from earlier steps cannot satisfy a wait. Several tests replace the global
 * Dialogs answers, and Dispose restores them after each test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Syncfusion.XForms.TabView;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using ZenlaNor.Models.Entities;
using ZenlaNor.ViewModels;
using ZenlaNor.Views;

namespace ZenlaNor.Tests
{
    /// <summary>The administrator's settings, driven through the app against the server.</summary>
    [Collection("app")]
    public class AdminJobTests : IDisposable
    {
        /// <summary>
        /// The shared server is used in three ways: for direct API posts, for reading its log
        /// lines, and for reflection on its process in OwnServer.
        /// </summary>
        private readonly ServerFixture _server;

        /// <summary>
        /// xUnit supplies the fixture, so every test in this class posts to the same server. Each
        /// test therefore creates its own company and uses unique e-mail addresses.
        /// </summary>
        public AdminJobTests(ServerFixture server)
        {
            _server = server;
        }

        /// <summary>
        /// xUnit disposes each test's instance after the test runs. Tests that set AlertAnswer or
        /// ActionSheetAnswer would otherwise leave those answers in place for the next test.
        /// </summary>
        public void Dispose()
        {
            // Accepts any alert that has an accept button. An alert without one gets false.
            Dialogs.AlertAnswer = args => args.Accept != null;
            // Action sheets are answered with their Cancel choice, so an unexpected sheet opens
            // nothing.
            Dialogs.ActionSheetAnswer = args => args.Cancel;
        }

        // ---- helpers -------------------------------------------------------------------------

        private static List<T> All<T>(Element root) => AppDriver.OnMain(() => Tree(root).OfType<T>().ToList());

        /// <summary>
        /// Walks the logical tree depth-first, yielding the root before its children. The walk is
        /// lazy, so callers materialise it inside AppDriver.OnMain.
        /// </summary>
        private static IEnumerable<Element> Tree(Element root)
        {
            yield return root;
            // ToList copies the children before the walk recurses into them. A change to the tree
            // during the walk then cannot break this enumerator.
            foreach (var child in ((IElementController)root).LogicalChildren.ToList())
                foreach (var e in Tree(child))
                    yield return e;
        }

        /// <summary>
        /// The cast fails if the page's BindingContext is not a T. Callers use this to find the
        /// view model that backs a page.
        /// </summary>
        private static T Vm<T>(Page page) => AppDriver.OnMain(() => (T)page.BindingContext);

        /// <summary>
        /// This count is the snapshot that WaitToast takes as its starting point.
        /// </summary>
        private static int Toasts => Android.Widget.Toast.Shown.Count;

        /// <summary>
        /// Only toasts shown after the first `since` entries count. For example, if 3 toasts were
        /// shown before a save, Skip(3) ignores an older "Saved successfully." toast.
        /// </summary>
        private static void WaitToast(string text, int since) =>
            AppDriver.WaitUntil(() => Android.Widget.Toast.Shown.Skip(since).Contains(text), 20, $"the toast \"{text}\"");

        private static int DialogCount => Dialogs.Shown.Count;

        /// <summary>
        /// Returns the text of the first dialog shown after index `since` that contains the
        /// fragment, so a caller can check more of that dialog's text.
        /// </summary>
        private static string WaitDialog(string contains, int since)
        {
            string found = null;
            // The assignment inside the lambda keeps the match, so no second search is needed
            // after the wait succeeds.
            AppDriver.WaitUntil(() => (found = Dialogs.Shown.Skip(since).FirstOrDefault(d => d.Contains(contains))) != null, 20, $"a dialog with \"{contains}\"");
            return found;
        }

        /// <summary>The gear on the More tab: opens the settings hub.</summary>
        private static ManageSettingsPage OpenSettings(DashboardPage dash)
        {
            // Single throws if the dashboard holds no tab view or more than one.
            var tabs = All<SfTabView>(dash).Single();
            AppDriver.OnMain(() => tabs.NotifyTabItemTapped(tabs.Items.First(i => i.Title == "More")));
            // The gear is found by its image file name. Single requires exactly one such button on
            // the dashboard.
            var gear = All<ImageButton>(dash).Single(b => (b.Source as FileImageSource)?.File == "settings_ff621a.png");
            // The gear only becomes visible after the More tab is selected, so the wait comes
            // before its command runs.
            AppDriver.WaitUntil(() => gear.IsVisible, 20, "the settings gear");
            gear.Command.Run();
            return AppDriver.WaitFor<ManageSettingsPage>();
        }

        /// <summary>
        /// Adds the company's AccountID and AccountKey to the body and posts it to "api/" plus the
        /// key. The call fails the test unless the reply's Success is true, and the message
        /// includes the whole reply.
        /// </summary>
        private JObject Post(TestCompany company, string key, object fields)
        {
            var body = JObject.FromObject(fields);
            body["AccountID"] = company.AccountId;
            body["AccountKey"] = company.AccountKey;
            var reply = _server.Post("api/" + key, body);
            Assert.True((bool)reply["Success"], key + ": " + reply);
            return reply;
        }

        /// <summary>
        /// ManagerID 0 and showDeleted are passed through as given. Callers rely on the default
        /// true.
        /// </summary>
        private JArray ServerEmployees(TestCompany company, bool showDeleted = true) =>
            (JArray)Post(company, "GetAllEmployees", new { ManagerID = 0, ShowDeleted = showDeleted })["Data"]["EmployeeList"];

        /// <summary>
        /// An ID of -1 asks the server for a new employee. The fixed password Emp12345 is the one
        /// the login tests later use for these employees.
        /// </summary>
        private void AddEmployee(TestCompany company, string number, string first, string last, string email = "")
        {
            Post(company, "SaveEmployee", new { fldEmployeeID = -1, fldEmployeenumber = number, fldEmployeeFirstName = first, fldEmployeeLastName = last, fldEmailAddress = email, fldPassword = "Emp12345" });
        }

        private static EmployeesListPage OpenEmployees(ManageSettingsPage hub)
        {
            Vm<ManageSettingsViewModel>(hub).EmployeesCommand.Run();
            var page = AppDriver.WaitFor<EmployeesListPage>();
            return page;
        }

        /// <summary>
        /// A list that is not loaded yet reads as empty rather than null, so waits can poll before
        /// the page has loaded.
        /// </summary>
        private static List<string> Names(EmployeesListViewModel vm) => AppDriver.OnMain(() => vm.EmployeesList?.Select(e => e.EmployeeName).ToList() ?? new List<string>());

        /// <summary>Types into the page's entries in their order on the page (null leaves one as it is).</summary>
        private static void Fill(Page page, params string[] texts)
        {
            var entries = All<Entry>(page);
            AppDriver.OnMain(() =>
            {
                for (int i = 0; i < texts.Length; i++)
                    if (texts[i] != null)
                        entries[i].Text = texts[i];
            });
        }

        private static void TapButton(Page page, string text)
        {
            // Picks the first button in tree order whose text matches exactly. First throws if the
            // page has no such button.
            var button = AppDriver.OnMain(() => Tree(page).OfType<Button>().First(b => b.Text == text));
            // Buttons that are disabled while the page loads or saves are not tapped until they
            // are enabled again.
            AppDriver.WaitUntil(() => button.IsEnabled, 20, text + " enabled");
            // SendClicked raises the button's click as a tap would, so the page's own handlers and
            // commands run.
            AppDriver.OnMain(() => ((IButtonController)button).SendClicked());
        }

        /// <summary>
        /// Goes from login to the employee list. It waits until the store has loaded and shows
        /// `expected` active employees.
        /// </summary>
        private static EmployeesListPage OpenEmployeeList(TestCompany company, int expected)
        {
            var list = OpenEmployees(OpenSettings(company.LogIn()));
            var vm = Vm<EmployeesListViewModel>(list);
            // The failure message lists the logged-in account against the company, and the counts,
            // to show which side was stale.
            AppDriver.WaitUntil(() => vm.StoreEmployees != null && vm.ActiveEmployeeCount == expected, 20,
                $"the employee list ({ZenlaNor.Helpers.SettingHelper.AccountAuthData[0].fldAccountPID} vs {company.AccountId}, {vm.ActiveEmployeeCount}, {vm.StoreEmployees?.Count}, {ZenlaNor.Helpers.SettingHelper.RefreshListItem})");
            return list;
        }

        /// <summary>
        /// AddCommand offers a choice in an action sheet, and "Add One" picks the single-employee
        /// page. The answer stays set until it is reassigned or Dispose runs.
        /// </summary>
        private static EmployeeSettingsPage AddOne(EmployeesListPage list)
        {
            Dialogs.ActionSheetAnswer = args => "Add One";
            Vm<EmployeesListViewModel>(list).AddCommand.Run();
            return AppDriver.WaitFor<EmployeeSettingsPage>();
        }

        /// <summary>
        /// Selecting the row in the page's only ListView is how the list opens an employee. The
        /// wait first makes sure the row exists.
        /// </summary>
        private static void Tap(EmployeesListPage list, string name)
        {
            var vm = Vm<EmployeesListViewModel>(list);
            AppDriver.WaitUntil(() => Names(vm).Contains(name), 20, name + " in the list");
            var view = All<ListView>(list).Single();
            AppDriver.OnMain(() => view.SelectedItem = vm.EmployeesList.First(e => e.EmployeeName == name));
        }

        // ---- settings hub -------------------------------------------------------------------

        [Fact]
        public void TheGearOpensTheSettingsHubWithTheOwnersItemsAndEachOpensItsPage()
        {
            // A new company logs in as its owner, which is the role these visibility checks
            // expect.
            var company = TestCompany.Create(_server);
            var hub = OpenSettings(company.LogIn());
            var vm = Vm<ManageSettingsViewModel>(hub);
            // The owner sees every hub item except the manager's change-password item.
            Assert.True(vm.IsAccountSettingVisible && vm.IsEmployeeVisible && vm.IsManagerVisible && vm.IsAdministratorVisible && vm.IsLocationVisible && vm.IsCloseAccountVisible);
            Assert.False(vm.IsChangePasswordManagerVisible);

            var opened = new List<Type>();
            // Each command is paired with the page type it should open. The loop opens each page
            // in turn and returns to the hub.
            foreach (var (command, type) in new (Command, Type)[]
            {
                (vm.AccountsCommand, typeof(AccountSettingsPage)), (vm.EmployeesCommand, typeof(EmployeesListPage)), (vm.ManagersCommand, typeof(ManagersListPage)),
                (vm.AdministratorCommand, typeof(AdministratorListPage)), (vm.LocationCommand, typeof(LocationsPage)), (vm.DepartmentsCommand, typeof(DepartmentsListPage)),
                (vm.JobsCommand, typeof(JobsListPage)), (vm.JobAndProjectCostingCommand, typeof(JobAndCostingPage)),
            })
            {
                command.Run();
                // Compares the exact type, so a subclass or a different page fails the wait.
                AppDriver.WaitUntil(() => AppDriver.Shown.GetType() == type, 20, type.Name);
                // Pops the top modal page without animation. The next wait then confirms the hub
                // is showing again before the next command runs.
                AppDriver.OnMain(() => Application.Current.MainPage.Navigation.PopModalAsync(false));
                AppDriver.WaitFor<ManageSettingsPage>();
                opened.Add(type);
            }
            // Checks that all eight pairs ran their loop.
            Assert.Equal(8, opened.Count);
        }

        // ---- employee list ------------------------------------------------------------------

        [Fact]
        public void TheEmployeeListShowsTheServersEmployeesFiltersAndShowsInactiveOnes()
        {
            var company = TestCompany.Create(_server);
            AddEmployee(company, "101", "Ann", "Archer");
            AddEmployee(company, "102", "Bob", "Baker");
            // Bob is made inactive on the server before the app opens, so he should be missing
            // from the default list.
            var bob = ServerEmployees(company).First(e => (string)e["FirstName"] == "Bob");
            Post(company, "SetEmployeeInActive", new { EmployeeID = (string)bob["EmployeeID"] });

            var list = OpenEmployees(OpenSettings(company.LogIn()));
            var vm = Vm<EmployeesListViewModel>(list);
            AppDriver.WaitUntil(() => Names(vm).Contains("Ann Archer"), 20, "Ann in the list");
            // The default list shows active employees only.
            Assert.DoesNotContain(Names(vm), n => n.Contains("Bob"));

            // Each search filters on a worker task: wait for each result before typing the next.
            AddEmployee(company, "103", "Cal", "Cole");
            // The first Entry on the list page is used as the search box.
            var search = All<Entry>(list).First();
            AppDriver.OnMain(() => search.Text = "zzz");
            AppDriver.WaitUntil(() => Names(vm).Count == 0, 20, "an empty filtered list");
            // The filter matches "arch" inside "Ann Archer" despite the capital A. "Bob Baker" and
            // "Cal Cole" do not contain it, so exactly one name remains.
            AppDriver.OnMain(() => search.Text = "arch");
            AppDriver.WaitUntil(() => Names(vm).SequenceEqual(new[] { "Ann Archer" }), 20, "only Ann");
            // Clearing the search must bring back Cal, who was added on the server after the page
            // opened. This shows that an empty search reads the list again rather than restoring
            // the earlier copy.
            AppDriver.OnMain(() => search.Text = "");
            AppDriver.WaitUntil(() => Names(vm).Contains("Cal Cole") && Names(vm).Contains("Ann Archer"), 20, "the list read again");

            // The first Switch is the show-inactive toggle. Turning it on brings Bob back.
            var inactive = All<Switch>(list).First();
            AppDriver.OnMain(() => inactive.IsToggled = true);
            AppDriver.WaitUntil(() => Names(vm).Any(n => n.Contains("Bob")), 20, "Bob among the inactive");
        }

        // ---- add one employee ---------------------------------------------------------------

        [Fact]
        public void AddOneSavesTheEmployeeWithNumberNamesEmailPasswordAndDepartment()
        {
            var company = TestCompany.Create(_server);
            // The department is created first so that the page's picker has it to offer.
            Post(company, "SaveDepartment", new { DepartmentID = 0, DepartmentName = "Kitchen" });
            var list = OpenEmployeeList(company, 0);
            var page = AddOne(list);
            var vm = Vm<EmployeeSettingsViewModel>(page);
            // The picker can only be set after the departments have loaded into the view model.
            AppDriver.WaitUntil(() => vm.Departments?.Count > 0, 20, "the departments");
            // A GUID in N format keeps the address unique on the shared server across tests and
            // runs.
            var email = $"cara-{Guid.NewGuid():N}@corp.example";
            // On this page the entry order is first name, last name, number, e-mail and password.
            Fill(page, "Cara", "Cook", "201", email, "Cara1234");
            var picker = All<Picker>(page).First();
            // The picker is given the department object itself, taken from the view model's own
            // list.
            AppDriver.OnMain(() => picker.SelectedItem = vm.Departments.Single(d => d.DepartmentName == "Kitchen"));
            int toasts = Toasts;
            TapButton(page, "Save");

            WaitToast("Saved successfully.", toasts);
            AppDriver.WaitFor<EmployeesListPage>();
            AppDriver.WaitUntil(() => Names(Vm<EmployeesListViewModel>(list)).Contains("Cara Cook"), 20, "Cara in the list");
            // Single also checks that exactly one employee exists for the new company.
            var saved = ServerEmployees(company).Single();
            Assert.Equal("201", (string)saved["EmployeeNumber"]);
            Assert.Equal(email, (string)saved["EmailAddress"]);
            // The saved default department must be the ID of the only department, the one listed
            // first.
            Assert.Equal((string)Post(company, "GetAllDepartments", new { })["Data"]["DepartmentList"][0]["DepartmentID"], (string)saved["DefaultDepartmentID"]);
            Assert.Equal("Cara1234", (string)saved["Password"]);
        }

        [Fact]
        public void AnEmptyNameAndATakenNumberAreRefusedAndTheFreePlanStopsAtTwoEmployees()
        {
            var company = TestCompany.Create(_server);
            AddEmployee(company, "101", "Ann", "Archer");
            // Ann, with number 101, already exists, so "Dale" below reuses a taken number.
            var list = OpenEmployeeList(company, 1);
            var page = AddOne(list);
            Fill(page, "", "Dale", "101", $"dale-{Guid.NewGuid():N}@corp.example", "Dale1234");
            int dialogs = DialogCount;
            TapButton(page, "Save");
            // The empty first name is reported first, while the number is still the taken 101.
            WaitDialog("First name is required", dialogs);

            // Only the first entry changes. The number stays 101, so the next save is refused for
            // the number.
            Fill(page, "Dan");
            dialogs = DialogCount;
            TapButton(page, "Save");
            WaitDialog("This employee number is already in use.", dialogs);
            // Neither refused save reached the server.
            Assert.Single(ServerEmployees(company));

            // Moves the number to the free 102, and the save goes through.
            Fill(page, null, null, "102");
            TapButton(page, "Save");
            AppDriver.WaitFor<EmployeesListPage>();
            AppDriver.WaitUntil(() => Vm<EmployeesListViewModel>(list).ActiveEmployeeCount == 2, 20, "two employees");

            // The server answers "free plan, no billing method": a third one is refused by the app.
            Dialogs.AlertAnswer = args => false;
            // The alert answer just set to false stays in force while the free-plan dialog is
            // shown.
            dialogs = DialogCount;
            Dialogs.ActionSheetAnswer = args => "Add One";
            Vm<EmployeesListViewModel>(list).AddCommand.Run();
            // The dialog is found by its opening text, then its body is checked for the
            // two-employee limit.
            Assert.Contains("The free version allows adding up to 2 employees", WaitDialog("Thank you for using the free version", dialogs));
            // This WaitUntil overload takes no timeout or message. The Add button must be enabled
            // again after the refusal.
            AppDriver.WaitUntil(() => Vm<EmployeesListViewModel>(list).IsAddButtonEnabled);
            // The refusal leaves the user on the list page, with no add page opened.
            Assert.IsType<EmployeesListPage>(AppDriver.Shown);
        }

        // ---- add employees in bulk ------------------------------------------------------------

        [Fact]
        public void AddMultipleSavesSeveralInARowAndListsThem()
        {
            var company = TestCompany.Create(_server);
            AddEmployee(company, "101", "Ann", "Archer");
            var list = OpenEmployeeList(company, 1);
            Dialogs.ActionSheetAnswer = args => "Add Multiple";
            Vm<EmployeesListViewModel>(list).AddCommand.Run();
            // "Add Multiple" opens the bulk page instead of the single-employee page.
            var page = AppDriver.WaitFor<NewAccountAddEmployeesPage>();

            int toasts = Toasts;
            // The bulk page orders its entries as first name, last name, e-mail, password and
            // number.
            Fill(page, "Eve", "Evans", $"eve-{Guid.NewGuid():N}@corp.example", "Eve12345", "301");
            TapButton(page, "Save & Next");
            WaitToast("Saved successfully.", toasts);

            // A short password is refused with the rule's message; a taken number is refused
            // silently (as the code says), so nothing is saved until the number is changed.
            Fill(page, "Fay", "Fox", $"fay-{Guid.NewGuid():N}@corp.example", "Fa", "301");
            // The snapshot is taken before the tap, so only the password rule's dialog can match.
            int dialogs = DialogCount;
            TapButton(page, "Save & Next");
            WaitDialog("Password must be at least 4 characters.", dialogs);
            // Only the password changes. The number is still Eve's 301.
            Fill(page, null, null, null, "Fay12345");
            TapButton(page, "Save & Next");
            // Both taps use the taken 301, and neither adds anyone. The count below is still Ann
            // plus Eve.
            TapButton(page, "Save & Next");
            Assert.Equal(2, ServerEmployees(company).Count);

            toasts = Toasts;
            // Changing only the number to 302 lets the kept first name, last name, e-mail and
            // password save.
            Fill(page, null, null, null, null, "302");
            TapButton(page, "Save & Next");
            WaitToast("Saved successfully.", toasts);
            Vm<NewAccountAddEmployeesViewModel>(page).ViewAddedListCommand.Run();
            var popup = AppDriver.WaitFor<ZenlaNor.Views.Popups.EmployeeListPopup>();
            // Gathers the popup's label texts that are or contain "Eve" or "Fay", keeping the
            // first two distinct ones. The assertion then needs Eve listed before Fay.
            Assert.Equal(new[] { "Eve", "Fay" }, AppDriver.OnMain(() => Tree(popup).OfType<Label>().Select(l => l.Text).Where(t => t == "Eve" || t == "Fay" || (t ?? "").Contains("Eve") || (t ?? "").Contains("Fay")).Distinct().Take(2).ToArray()));
            // Closes the popup without animation so the bulk page's Done button can be reached.
            AppDriver.OnMain(() => Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(false));

            TapButton(page, "Done");
            AppDriver.WaitFor<EmployeesListPage>();
            AppDriver.WaitUntil(() => Names(Vm<EmployeesListViewModel>(list)).Count == 3, 20, "three employees listed");
            // Both sides are sorted, so the order of the server's list does not matter.
            Assert.Equal(new[] { "301", "302", "101" }.OrderBy(x => x), ServerEmployees(company).Select(e => (string)e["EmployeeNumber"]).OrderBy(x => x));
        }

        // ---- invite by QR code ---------------------------------------------------------------

        [Fact]
        public void AddUsingQRCodeShowsTheServersCodeAndDoneDeletesIt()
        {
            var company = TestCompany.Create(_server);
            // The QR option is tested on a company with no employees.
            var list = OpenEmployeeList(company, 0);
            var vm = Vm<EmployeesListViewModel>(list);
            Dialogs.ActionSheetAnswer = args => "Add Using QR Code";
            vm.AddCommand.Run();
            // The view must show the barcode and hold a non-empty value before that value is
            // checked.
            AppDriver.WaitUntil(() => vm.IsBarcodeVisible && !string.IsNullOrEmpty(vm.BarcodeValue), 20, "the QR code");
            // First throws unless a barcode image on the list page shows the same value as the
            // view model.
            var image = All<ZXing.Net.Mobile.Forms.ZXingBarcodeImageView>(list).First(q => q.BarcodeValue == vm.BarcodeValue);
            var code = vm.BarcodeValue;
            // The code is looked up with only its GUID, and it must resolve to this company's
            // account.
            var info = _server.Post("api/GetAccountInfoFromQRCode", new { qRCodeGuid = code });
            Assert.Equal(company.AccountId, (long)info["Data"]["AccountId"]);

            vm.DoneCommand.Run();
            AppDriver.WaitUntil(() => !vm.IsScanUsingQRVisible, 20, "the QR view closed");
            // After Done, the same lookup must stop succeeding, which shows the code was deleted
            // on the server.
            AppDriver.WaitUntil(() => !(bool)_server.Post("api/GetAccountInfoFromQRCode", new { qRCodeGuid = code })["Success"], 20, "the code deleted");
        }

        // ---- edit an employee -----------------------------------------------------------------

        private static EmployeeSettingsPage OpenEmployee(EmployeesListPage list, string name, string first)
        {
            // Waits until the page shows this employee's first name and has stopped loading. Edits
            // made before that could be overwritten by the record as it arrives.
            Tap(list, name);
            var page = AppDriver.WaitFor<EmployeeSettingsPage>();
            var vm = Vm<EmployeeSettingsViewModel>(page);
            AppDriver.WaitUntil(() => vm.FirstName.Value == first && !vm.IsLoading, 20, first + "'s record");
            return page;
        }

        [Fact]
        public void EditingSavesProfileRulesPtoAndPayRatesAndDeactivateReactivateChangeTheList()
        {
            var company = TestCompany.Create(_server);
            AddEmployee(company, "401", "Gil", "Grant", $"gil-{Guid.NewGuid():N}@corp.example");
            var list = OpenEmployeeList(company, 1);
            var page = OpenEmployee(list, "Gil Grant", "Gil");

            // Index 1 is the last name, index 5 the mobile number, and indexes 6 to 11 the numeric
            // fields. The server check below matches those six values to overtime-after, break
            // duration, vacation, sick, regular pay and overtime pay.
            Fill(page, null, "Green", null, null, null, "5551234567", "40", "30", "80", "24", "18.50", "27.75");
            var pickers = All<Picker>(page);
            // Pickers 1 to 3 are set to "On", and picker 0 is left as it was.
            AppDriver.OnMain(() => { pickers[1].SelectedItem = "On"; pickers[2].SelectedItem = "On"; pickers[3].SelectedItem = "On"; });
            int toasts = Toasts;
            TapButton(page, "Save");
            WaitToast("Saved successfully.", toasts);

            var saved = ServerEmployees(company).Single();
            // The expected values line up by position with the server field names in the second
            // array.
            Assert.Equal(new[] { "Green", "5551234567", "On", "On", "40", "On", "30", "80", "24", "18.50", "27.75" },
                new[] { "LastName", "MobilePhoneNumber", "MobilePunchRule", "GPSTracking", "EmployeeOvertime1After", "EmployeeAutoDeductBreak", "EmployeeBreakDuration", "VacationValue", "SickValue", "RegularPayRate", "Overtime1PayRate" }.Select(f => (string)saved[f]));

            // Read back: the page shows what the server holds.
            AppDriver.WaitFor<EmployeesListPage>();
            // The list now shows the saved last name, so the row is opened as "Gil Green".
            page = OpenEmployee(list, "Gil Green", "Gil");
            pickers = All<Picker>(page);
            var entries = All<Entry>(page);
            Assert.Equal(new object[] { "On", "On", "On" }, AppDriver.OnMain(() => pickers.Skip(1).Select(p => p.SelectedItem).ToArray()));
            // Skips the first six entries to read the six numeric fields. "18.50" must come back
            // with its trailing zero.
            Assert.Equal(new[] { "40", "30", "80", "24", "18.50", "27.75" }, AppDriver.OnMain(() => entries.Skip(6).Take(6).Select(e => e.Text).ToArray()));

            toasts = Toasts;
            TapButton(page, "Deactivate");
            WaitToast("Employee is now inactive.", toasts);
            AppDriver.WaitFor<EmployeesListPage>();
            var vm = Vm<EmployeesListViewModel>(list);
            // A deactivated employee leaves both the active count and the default list.
            AppDriver.WaitUntil(() => vm.ActiveEmployeeCount == 0 && Names(vm).Count == 0, 20, "Gil gone from the active list");

            // The inactive toggle must be on, or Gil could not be found in the list to reopen.
            AppDriver.OnMain(() => All<Switch>(list).First().IsToggled = true);
            page = OpenEmployee(list, "Gil Green", "Gil");
            toasts = Toasts;
            TapButton(page, "Reactivate");
            WaitToast("Employee is now active.", toasts);
            AppDriver.WaitFor<EmployeesListPage>();
            // Turning the toggle off again shows that Gil is back among the active employees.
            AppDriver.OnMain(() => All<Switch>(list).First().IsToggled = false);
            AppDriver.WaitUntil(() => vm.ActiveEmployeeCount == 1 && Names(vm).Contains("Gil Green"), 20, "Gil active again");
            Assert.True((bool)ServerEmployees(company).Single()["IsActive"]);
        }

        // ---- departments, jobs ---------------------------------------------------------------

        private static object Prop(object target, string name) => AppDriver.OnMain(() => target.GetType().GetProperty(name).GetValue(target));

        /// <summary>
        /// A settings list with its own add/edit page: a save with an empty name is refused, then the
        /// item is added, renamed and deleted, each read in the list the page shows.
        /// </summary>
        private void AddRenameDelete<TList, TSetting>(TestCompany company, Func<ManageSettingsViewModel, Command> open, string listProperty, string nameProperty,
            Func<List<string>> onServer) where TList : Page where TSetting : Page
        {
            // The list's view model and items are read by reflection, so the same steps work for
            // departments and jobs. listProperty names the view model's collection, and
            // nameProperty names each item's name.
            var hub = OpenSettings(company.LogIn());
            open(Vm<ManageSettingsViewModel>(hub)).Run();
            var list = AppDriver.WaitFor<TList>();
            var vm = AppDriver.OnMain(() => list.BindingContext);
            // A null collection reads as empty, so polling can begin before the list has loaded.
            List<string> Shown() => AppDriver.OnMain(() => ((System.Collections.IEnumerable)Prop(vm, listProperty) ?? new object[0]).Cast<object>().Select(i => (string)Prop(i, nameProperty)).ToList());
            // Waits for the named row, then selects it in the page's only ListView to open its
            // edit page.
            void Open(string name)
            {
                AppDriver.WaitUntil(() => Shown().Contains(name), 20, name + " in the list");
                var item = AppDriver.OnMain(() => ((System.Collections.IEnumerable)Prop(vm, listProperty)).Cast<object>().First(i => (string)Prop(i, nameProperty) == name));
                AppDriver.OnMain(() => All<ListView>(list).Single().SelectedItem = item);
            }

            ((Command)Prop(vm, "AddCommand")).Run();
            // A save with no fields filled in must be refused before anything is typed.
            var page = AppDriver.WaitFor<TSetting>();
            int dialogs = DialogCount;
            TapButton(page, "Save");
            WaitDialog("Looks like you missed one or more required fields.", dialogs);

            int toasts = Toasts;
            // Fills the name and, in the second entry, "P1".
            Fill(page, "Prep", "P1");
            TapButton(page, "Save");
            WaitToast("Saved successfully.", toasts);
            AppDriver.WaitFor<TList>();
            // The list must hold exactly "Prep", with no leftovers from other items.
            AppDriver.WaitUntil(() => Shown().SequenceEqual(new[] { "Prep" }), 20, "Prep listed");
            Assert.Equal(new[] { "Prep" }, onServer());

            Open("Prep");
            page = AppDriver.WaitFor<TSetting>();
            // The name entry is only edited after it shows the loaded record.
            AppDriver.WaitUntil(() => All<Entry>(page)[0].Text == "Prep", 20, "the name loaded");
            dialogs = DialogCount;
            Fill(page, "Prep Kitchen");
            TapButton(page, "Save");
            // The rename shows a dialog containing "Warning". The list then shows the new name, so
            // the dialog's answer lets the save go on.
            WaitDialog("Warning", dialogs);
            AppDriver.WaitFor<TList>();
            AppDriver.WaitUntil(() => Shown().SequenceEqual(new[] { "Prep Kitchen" }), 20, "the new name listed");
            Assert.Equal(new[] { "Prep Kitchen" }, onServer());

            Open("Prep Kitchen");
            page = AppDriver.WaitFor<TSetting>();
            AppDriver.WaitUntil(() => All<Entry>(page)[0].Text == "Prep Kitchen", 20, "the name loaded");
            toasts = Toasts;
            TapButton(page, "Delete");
            WaitToast("Deleted successfully.", toasts);
            AppDriver.WaitFor<TList>();
            // Deleting the only item must leave the list empty, and the server empty too.
            AppDriver.WaitUntil(() => Shown().Count == 0, 20, "an empty list");
            Assert.Empty(onServer());
        }

        [Fact]
        public void DepartmentsAreAddedRenamedAndDeleted()
        {
            var company = TestCompany.Create(_server);
            // Departments are read from DepartmentList by DepartmentName, both in the app and from
            // GetAllDepartments.
            AddRenameDelete<DepartmentsListPage, DepartmentSettingPage>(company, vm => vm.DepartmentsCommand, "DepartmentList", "DepartmentName",
                () => Post(company, "GetAllDepartments", new { })["Data"]["DepartmentList"].Select(d => (string)d["DepartmentName"]).ToList());
        }

        [Fact]
        public void JobsAreAddedRenamedAndDeleted()
        {
            var company = TestCompany.Create(_server);
            // Jobs use the same steps with JobList and JobName, read back from GetJobList.
            AddRenameDelete<JobsListPage, JobSetting>(company, vm => vm.JobsCommand, "JobList", "JobName",
                () => Post(company, "GetJobList", new { })["Data"]["JobList"].Select(d => (string)d["JobName"]).ToList());
        }

        // ---- administrators, managers ---------------------------------------------------------

        /// <summary>True when the server on the port is this run's own (another helper's run may hold it), so its log can be read.</summary>
        private bool OwnServer => !((System.Diagnostics.Process)typeof(ServerFixture).GetField("_process", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(_server)).HasExited;

        /// <summary>
        /// A login counts as working when the reply's Data array holds at least one entry.
        /// </summary>
        private bool LogsIn(string email, string password) =>
            ((JArray)_server.Post("api/AccountLogin", new { EmailAddress = email, Password = password })["Data"]).Count > 0;

        /// <summary>
        /// An administrator or manager: a save with no first name is refused; one is added with an
        /// e-mail and a text invite, edited with a new password (which then logs in) and deleted.
        /// </summary>
        private Page AddEditDeletePerson<TList, TSetting>(TestCompany company, Func<ManageSettingsViewModel, Command> open, string listProperty, string nameProperty,
            Func<List<JToken>> onServer, Action<Page, string> step = null) where TList : Page where TSetting : Page
        {
            // A person page is added, edited and deleted through the app. step, if given, runs at
            // four points. With the page and "add" or "edit", it runs just before those saves.
            // With null and "added" or "edited", it runs after the server state has been checked.
            var hub = OpenSettings(company.LogIn());
            open(Vm<ManageSettingsViewModel>(hub)).Run();
            var list = AppDriver.WaitFor<TList>();
            var vm = AppDriver.OnMain(() => list.BindingContext);
            List<string> Shown() => AppDriver.OnMain(() => ((System.Collections.IEnumerable)Prop(vm, listProperty) ?? new object[0]).Cast<object>().Select(i => (string)Prop(i, nameProperty)).ToList());
            // Opens the first row whose name contains `part`. It waits until the page's first
            // entry shows the expected first name.
            TSetting Open(string part, string first)
            {
                AppDriver.WaitUntil(() => Shown().Any(n => n.Contains(part)), 20, part + " in the list");
                var item = AppDriver.OnMain(() => ((System.Collections.IEnumerable)Prop(vm, listProperty)).Cast<object>().First(i => ((string)Prop(i, nameProperty)).Contains(part)));
                AppDriver.OnMain(() => All<ListView>(list).Single().SelectedItem = item);
                var page = AppDriver.WaitFor<TSetting>();
                AppDriver.WaitUntil(() => All<Entry>(page)[0].Text == first, 20, first + "'s record");
                return page;
            }

            ((Command)Prop(vm, "AddCommand")).Run();
            var setting = AppDriver.WaitFor<TSetting>();
            int dialogs = DialogCount;
            TapButton(setting, "Save");
            WaitDialog("First name is required", dialogs);

            var email = $"hal-{Guid.NewGuid():N}@corp.example";
            // Records the server's log length before the save. The mail and SMS waits then read
            // only the lines that this save produced.
            int since = _server.LineCount;
            // On person pages the entry order is first name, last name, e-mail, password and
            // phone.
            Fill(setting, "Hal", "Hart", email, "Hal12345", "5551230000");
            step?.Invoke(setting, "add");
            int toasts = Toasts;
            TapButton(setting, "Save");
            WaitToast("Saved successfully.", toasts);
            AppDriver.WaitFor<TList>();
            AppDriver.WaitUntil(() => Shown().Any(n => n.Contains("Hart")), 20, "Hal listed");
            Assert.Contains(onServer(), p => (string)p["EmailAddress"] == email);
            // The password typed at creation must work for a login at once.
            Assert.True(LogsIn(email, "Hal12345"));
            step?.Invoke(null, "added");
            // The log can only be read when the server process started by this fixture is still
            // running, as OwnServer checks through reflection.
            if (OwnServer)
            {
                _server.WaitForLine(l => l.StartsWith("[mail]") && l.Contains(email), since);
                _server.WaitForLine(l => l.StartsWith("[sms]") && l.Contains("5551230000"), since);
            }

            setting = Open("Hart", "Hal");
            // Tapping "Change Password" comes before the fourth entry is filled with the new
            // password.
            TapButton(setting, "Change Password");
            Fill(setting, null, "Hill", null, "NewPass99");
            step?.Invoke(setting, "edit");
            toasts = Toasts;
            TapButton(setting, "Save");
            WaitToast("Saved successfully.", toasts);
            AppDriver.WaitFor<TList>();
            AppDriver.WaitUntil(() => Shown().Any(n => n.Contains("Hill")), 20, "the new name listed");
            Assert.True(LogsIn(email, "NewPass99"));
            // The old password must stop working once the new one is saved.
            Assert.False(LogsIn(email, "Hal12345"));
            step?.Invoke(null, "edited");

            setting = Open("Hill", "Hal");
            toasts = Toasts;
            TapButton(setting, "Delete");
            WaitToast("Deleted successfully.", toasts);
            AppDriver.WaitFor<TList>();
            AppDriver.WaitUntil(() => !Shown().Any(n => n.Contains("Hill")), 20, "Hal gone");
            // After the delete, no person with this e-mail remains on the server.
            Assert.DoesNotContain(onServer(), p => (string)p["EmailAddress"] == email);
            return list;
        }

        [Fact]
        public void AdministratorsAreAddedWithInvitesEditedGivenANewPasswordAndDeletedButNotThePrimary()
        {
            var company = TestCompany.Create(_server);
            var list = AddEditDeletePerson<AdministratorListPage, AdministratorSettingPage>(company, vm => vm.AdministratorCommand, "AdministratorList", "AdministratorName",
                () => Post(company, "GetAllAdministrator", new { })["Data"]["AdministratorList"].ToList());

            // The primary administrator (the owner) is refused by the server, and the app says so.
            var vm = AppDriver.OnMain(() => list.BindingContext);
            // Exactly one administrator in the list must be the primary one.
            var owner = AppDriver.OnMain(() => ((System.Collections.IEnumerable)Prop(vm, "AdministratorList")).Cast<ZenlaNor.Models.Entities.Administrator>().Single(a => a.IsPrimaryAdmin));
            AppDriver.OnMain(() => All<ListView>(list).Single().SelectedItem = owner);
            var page = AppDriver.WaitFor<AdministratorSettingPage>();
            int dialogs = DialogCount;
            TapButton(page, "Delete");
            // The server refuses to delete the primary administrator. The app shows the refusal,
            // and the primary is still listed afterwards.
            WaitDialog("Unable to delete this item.", dialogs);
            Assert.Contains(Post(company, "GetAllAdministrator", new { })["Data"]["AdministratorList"], a => (bool)a["IsPrimaryAdmin"]);
        }

        [Fact]
        public void ManagersAreAddedWithTheirPermissionsEditedAndDeleted()
        {
            var company = TestCompany.Create(_server);
            List<JToken> managers() => Post(company, "GetAllManagers", new { })["Data"]["ManagerList"].ToList();
            // With a page, the hook sets the two permission pickers. When adding it picks
            // "Assigned" and "Read Only", and when editing "All" and "Full". With no page, it
            // checks that the server's only manager holds the pair for that stage.
            AddEditDeletePerson<ManagersListPage, ManagerSettingPage>(company, vm => vm.ManagersCommand, "ManagerList", "ManagerName", managers, (page, stage) =>
            {
                if (page != null)
                {
                    var pickers = All<Picker>(page);
                    AppDriver.OnMain(() =>
                    {
                        pickers[0].SelectedItem = stage == "add" ? "Assigned" : "All";
                        pickers[1].SelectedItem = stage == "add" ? "Read Only" : "Full";
                    });
                    return;
                }
                var saved = managers().Single();
                // For example, at the "added" stage the manager must hold ("Assigned", "Read
                // Only").
                Assert.Equal(stage == "added" ? ("Assigned", "Read Only") : ("All", "Full"), ((string)saved["EmployeePermission"], (string)saved["TimeCardPermission"]));
            });
        }

        // ---- account settings ------------------------------------------------------------------

        private static AccountSettingsPage OpenAccountSettings(ManageSettingsPage hub, string company)
        {
            // Waits for the company name and the list of UTC offsets. The drop-downs and the
            // entries are only used after both have loaded.
            Vm<ManageSettingsViewModel>(hub).AccountsCommand.Run();
            var page = AppDriver.WaitFor<AccountSettingsPage>();
            var vm = Vm<AccountSettingsViewModel>(page);
            AppDriver.WaitUntil(() => vm.CompanyName == company && vm.UTCOffsets != null, 20, "the account settings");
            return page;
        }

        /// <summary>Opens a drop-down of the account settings page and picks the row shown as <paramref name="shown"/>.</summary>
        private static void Pick(Command open, Func<string, bool> shown)
        {
            // The command opens a DropDownMenu. The first row whose shown text passes `shown` is
            // selected, and the page returns to the account settings.
            open.Run();
            var menu = AppDriver.WaitFor<DropDownMenu>();
            var list = All<ListView>(menu).Single();
            var items = AppDriver.OnMain(() => ((IEnumerable<ZenlaNor.Models.Entities.ListItem>)list.ItemsSource).ToList());
            // If no row matches, the error lists every row's text, which makes a changed label
            // easy to spot.
            var item = items.FirstOrDefault(i => shown(i.DisplayValue)) ?? throw new InvalidOperationException("No such row among " + string.Join(", ", items.Select(i => i.DisplayValue)));
            AppDriver.OnMain(() => list.SelectedItem = item);
            AppDriver.WaitFor<AccountSettingsPage>();
        }

        [Fact]
        public void AccountSettingsAreSavedAndReadBackAndTheOwnersNewEmailAndPasswordLogIn()
        {
            var company = TestCompany.Create(_server);
            var hub = OpenSettings(company.LogIn());
            var page = OpenAccountSettings(hub, "Test Co");
            var vm = Vm<AccountSettingsViewModel>(page);
            // Picks the first offset that differs from the current one, so saving it is a real
            // change.
            string zone = AppDriver.OnMain(() => vm.UTCOffsets.Select(o => o.DisplayValue).First(z => z != vm.LocalUTCOffset));

            Pick(vm.TimeZoneCommand, z => z == zone);
            Pick(vm.PayPeriodTypeCommand, t => t == "Semi-Monthly");
            Pick(vm.PayPeriodFirstStartDayCommand, d => d == "1st of the Month");
            Pick(vm.PayPeriodSecondStartDayCommand, d => d == "16th of the Month");
            Pick(vm.StartDayOfWeekCommand, d => d == "Monday");
            Pick(vm.PunchRoundingCommand, r => r == "15 Minutes");
            var entries = All<Entry>(page);
            var email = $"new-owner-{Guid.NewGuid():N}@corp.example";
            // The company name entry is found by its current text, "Test Co".
            AppDriver.OnMain(() => entries.First(e => e.Text == "Test Co").Text = "Renamed Co");

            // One harmless mistake first: an empty e-mail is refused.
            var emailEntry = AppDriver.OnMain(() => entries.First(e => e.Text == company.Email));
            AppDriver.OnMain(() => emailEntry.Text = "");
            int dialogs = DialogCount;
            TapButton(page, "Save");
            WaitDialog("Looks like you missed one or more required fields.", dialogs);

            AppDriver.OnMain(() => emailEntry.Text = email);
            TapButton(page, "Change Password");
            // The password entry is the one right after the e-mail entry in tree order.
            var passwordEntry = AppDriver.OnMain(() => entries[entries.IndexOf(emailEntry) + 1]);
            AppDriver.OnMain(() => passwordEntry.Text = "Owner999");
            dialogs = DialogCount;
            TapButton(page, "Save");
            // A successful save here shows a "Settings saved" dialog, not a toast, and then
            // returns to the hub.
            WaitDialog("Settings saved", dialogs);
            AppDriver.WaitFor<ManageSettingsPage>();

            Assert.True(LogsIn(email, "Owner999"));
            // The owner's first e-mail and password no longer log in.
            Assert.False(LogsIn(company.Email, company.Password));
            var saved = Post(company, "GetSettings", new { CurrentUserEmailAddress = email, CurrentUserRole = 1, CurrentUserSupportId = company.AccountId })["Data"];
            // The server stores short forms of the chosen rows. For example, "16th of the Month"
            // is saved as "16th", and "15 Minutes" as "15".
            Assert.Equal(("Semi-Monthly", "1st", "16th", "Monday", "15", "Renamed Co"), ((string)saved["PayPeriodType"], (string)saved["PayPeriodFirstStartDay"], (string)saved["PayPeriodSecondStartDay"], (string)saved["PayPeriodStartDayOfWorkWeek"], (string)saved["PunchRounding"], (string)saved["CompanyName"]));

            // Read back through the app.
            page = OpenAccountSettings(hub, "Renamed Co");
            vm = Vm<AccountSettingsViewModel>(page);
            // After reopening, the view model holds the same short forms, the chosen zone and the
            // new e-mail.
            Assert.Equal((zone, "Semi-Monthly", "1st", "16th", "15", email),
                AppDriver.OnMain(() => (vm.LocalUTCOffset, vm.PayPeriodType, vm.PayPeriodFirstStartDay, vm.PayPeriodSecondStartDay, vm.PunchRounding, vm.Email.Value)));
        }

        // ---- job & project costing -----------------------------------------------------------------

        private static JobAndCostingPage OpenCosting(ManageSettingsPage hub)
        {
            // Waits until the customer, project and task lists have all loaded.
            Vm<ManageSettingsViewModel>(hub).JobAndProjectCostingCommand.Run();
            var page = AppDriver.WaitFor<JobAndCostingPage>();
            var vm = Vm<ZenlaNor.ViewModels.ManageSetting.JobAndCostingViewModel>(page);
            AppDriver.WaitUntil(() => vm.CustomerProjectItems != null && vm.ProjectProjectItems != null && vm.TaskProjectItems != null, 20, "the project items");
            return page;
        }

        /// <summary>Types a name into the row shown for the item.</summary>
        private static void TypeRow(Page page, ZenlaNor.Models.ProjectItem item, string name) =>
            AppDriver.OnMain(() => Tree(page).OfType<Entry>().First(e => e.BindingContext == item).Text = name);

        /// <summary>
        /// Finds the top-level row, one with no parent item, that has this exact name. It returns
        /// null while the row is missing.
        /// </summary>
        private static ZenlaNor.Models.ProjectItem Row(System.Collections.ObjectModel.ObservableCollection<ZenlaNor.Models.ProjectItem> items, string name) =>
            AppDriver.OnMain(() => items.FirstOrDefault(i => i.fldName == name && !i.fldParentProjectItemID.HasValue));

        /// <summary>Taps the list's "add" placeholder row, which becomes an editable row.</summary>
        private static ZenlaNor.Models.ProjectItem NewRow(Command add, Func<System.Collections.ObjectModel.ObservableCollection<ZenlaNor.Models.ProjectItem>> items)
        {
            // The add row is the last top-level placeholder. AddCommand turns that same object
            // into an editable row, so it is returned for TypeRow to find by BindingContext.
            ZenlaNor.Models.ProjectItem row = null;
            AppDriver.WaitUntil(() => (row = items()?.LastOrDefault(i => i.IsNewItemPlaceholder && !i.fldParentProjectItemID.HasValue)) != null, 20, "the add row");
            add.Run(row);
            AppDriver.WaitUntil(() => !row.IsNewItemPlaceholder, 20, "a new row");
            return row;
        }

        [Fact]
        public void CustomersProjectsAndTasksAndTheirLabelsAreSavedRenamedDeactivatedAndReadBack()
        {
            var company = TestCompany.Create(_server);
            var hub = OpenSettings(company.LogIn());
            var page = OpenCosting(hub);
            var vm = Vm<ZenlaNor.ViewModels.ManageSetting.JobAndCostingViewModel>(page);

            // Adds one customer, one project and one task, then names each through its row's
            // entry.
            TypeRow(page, NewRow(vm.AddCustomerCommand, () => vm.CustomerProjectItems), "Acme");
            TypeRow(page, NewRow(vm.AddProjectCommand, () => vm.ProjectProjectItems), "Bridge");
            TypeRow(page, NewRow(vm.AddTaskCommand, () => vm.TaskProjectItems), "Paint");

            vm.ShowSettingsCommand.Run();
            AppDriver.WaitUntil(() => vm.IsSettingsVisible, 20, "the label settings");
            // The label entry that reads "Customer" is renamed "Client".
            AppDriver.OnMain(() => Tree(page).OfType<Entry>().First(e => e.Text == "Customer").Text = "Client");
            int toasts = Toasts;
            vm.SaveSettingsCommand.Run();
            WaitToast("Saved successfully.", toasts);
            AppDriver.WaitUntil(() => !vm.IsSettingsVisible, 20, "the label settings closed");
            // Saving the labels reaches the server before the rows are saved with SaveCommand.
            Assert.Equal("Client", (string)Post(company, "GetProjectItems", new { Id = company.AccountId, Key = company.AccountKey })["Data"]["CustomerReName"]);

            toasts = Toasts;
            vm.SaveCommand.Run();
            WaitToast("Saved successfully.", toasts);
            AppDriver.WaitFor<ManageSettingsPage>();
            JToken Items() => Post(company, "GetProjectItems", new { Id = company.AccountId, Key = company.AccountKey })["Data"]["ProjectItems"];
            // Only active items are compared, sorted by name.
            Assert.Equal(new[] { "Acme", "Bridge", "Paint" }, Items().Where(i => (bool)i["fldActive"]).Select(i => (string)i["fldName"]).OrderBy(n => n));

            // Rename one, deactivate another (the row's deactivate button), save, read back.
            page = OpenCosting(hub);
            vm = Vm<ZenlaNor.ViewModels.ManageSetting.JobAndCostingViewModel>(page);
            // The reopened page must load the rows saved by the first pass before they can be
            // edited.
            AppDriver.WaitUntil(() => Row(vm.CustomerProjectItems, "Acme") != null && Row(vm.ProjectProjectItems, "Bridge") != null, 20, "the saved rows");
            Assert.Equal("Client", AppDriver.OnMain(() => vm.CustomerTitle));
            TypeRow(page, Row(vm.CustomerProjectItems, "Acme"), "Acme Ltd");
            // The row itself is passed to the deactivate command, as its row button would pass it.
            vm.DeactivateCommand.Run(Row(vm.ProjectProjectItems, "Bridge"));
            AppDriver.WaitUntil(() => !Row(vm.ProjectProjectItems, "Bridge").fldActive, 20, "Bridge deactivated");
            toasts = Toasts;
            vm.SaveCommand.Run();
            WaitToast("Saved successfully.", toasts);
            AppDriver.WaitFor<ManageSettingsPage>();
            Assert.Equal(new[] { "Acme Ltd", "Paint" }, Items().Where(i => (bool)i["fldActive"]).Select(i => (string)i["fldName"]).OrderBy(n => n));
            // A deactivated item stays on the server, marked inactive rather than removed.
            Assert.Contains(Items(), i => (string)i["fldName"] == "Bridge" && !(bool)i["fldActive"]);
        }

        // ---- locations ---------------------------------------------------------------------------

        [Fact]
        public void ALocationIsSavedWithNamePositionRadiusAndPunchRuleAndThenArchived()
        {
            var company = TestCompany.Create(_server);
            var hub = OpenSettings(company.LogIn());
            Vm<ManageSettingsViewModel>(hub).LocationCommand.Run();
            var list = AppDriver.WaitFor<LocationsPage>();
            var vm = Vm<LocationsViewModel>(list);
            List<string> Shown() => AppDriver.OnMain(() => vm.LocationList.Select(l => l.LocationName).ToList());

            vm.AddLocationCommand.Run();
            var page = AppDriver.WaitFor<LocationEditPage>();
            // The edit view model is bound to the page's content, not to the page.
            var edit = AppDriver.OnMain(() => (LocationEditViewModel)page.Content.BindingContext);
            int dialogs = DialogCount;
            TapButton(page, "Save");
            WaitDialog("Please enter a Location Name.", dialogs);

            Fill(page, "Depot");
            // Coordinates typed into the map search are geocoded by the Search button.
            page.Type("mapEntry", "41.881832,-87.623177");
            TapButton(page, "Search");
            // A non-zero latitude shows that the search has filled in the position.
            AppDriver.WaitUntil(() => edit.Latitude.Value != 0, 20, "the geocoded position");
            AppDriver.OnMain(() =>
            {
                // Turns on the page's only switch and chooses combo box entry 1.
                All<Switch>(page).Single().IsToggled = true;
                All<Syncfusion.XForms.ComboBox.SfComboBox>(page).Single().SelectedIndex = 1;
            });
            int toasts = Toasts;
            TapButton(page, "Save");
            WaitToast("Saved successfully.", toasts);
            AppDriver.WaitFor<LocationsPage>();
            AppDriver.WaitUntil(() => Shown().Contains("Depot"), 20, "Depot listed");
            var saved = Post(company, "GetPunchLocation", new { })["Data"]["LocationList"].Single();
            // Coordinates are rounded to six places before they are compared. The test never types
            // the radius of 250, so that is the value the page sends by itself. Combo entry 1 is
            // saved as punch rule "1".
            Assert.Equal(("Depot", 41.881832, -87.623177, 250.0, "1"),
                ((string)saved["LocationName"], Math.Round((double)saved["Latitude"], 6), Math.Round((double)saved["Longitude"], 6), (double)saved["Proximity"], (string)saved["PunchRule"]));

            AppDriver.OnMain(() => All<ListView>(list).Single().SelectedItem = vm.LocationList.Single(l => l.LocationName == "Depot"));
            page = AppDriver.WaitFor<LocationEditPage>();
            edit = AppDriver.OnMain(() => (LocationEditViewModel)page.Content.BindingContext);
            AppDriver.WaitUntil(() => edit.LocationName.Value == "Depot", 20, "Depot's record");
            // The saved punch rule shows up again as entry 1 when the page reopens.
            Assert.Equal(1, AppDriver.OnMain(() => All<Syncfusion.XForms.ComboBox.SfComboBox>(page).Single().SelectedIndex));
            toasts = Toasts;
            TapButton(page, "Delete");
            // Delete on a location reports "Archived successfully.", and the location then
            // disappears from the server's list.
            WaitToast("Archived successfully.", toasts);
            AppDriver.WaitFor<LocationsPage>();
            AppDriver.WaitUntil(() => !Shown().Contains("Depot"), 20, "Depot gone");
            Assert.Empty(Post(company, "GetPunchLocation", new { })["Data"]["LocationList"]);
        }

        // ---- change password, by role -------------------------------------------------------------

        private static DashboardPage LogInAs(string email, string password)
        {
            // Launches the app once, sets the logged-in flag, then launches again with its data
            // kept. The test then expects the login page and signs in there.
            AppDriver.Launch();
            ZenlaNor.Helpers.SettingHelper.UserHasLoggedIn = bool.TrueString;
            AppDriver.Launch(keepData: true);
            var login = AppDriver.WaitFor<SignupLoginPage>();
            login.Type("loginEmail", email);
            login.Type("loginPassword", password);
            login.Tap("loginButton");
            return AppDriver.WaitFor<DashboardPage>();
        }

        /// <summary>The More tab's "Change Password" button as the user sees it.</summary>
        private static Button ChangePasswordButton(DashboardPage dash)
        {
            // Opens the More tab and waits until a "Change Password" button exists in the tree.
            // Whether it is visible is left to the caller.
            var tabs = All<SfTabView>(dash).Single();
            AppDriver.OnMain(() => tabs.NotifyTabItemTapped(tabs.Items.First(i => i.Title == "More")));
            Button button = null;
            AppDriver.WaitUntil(() => (button = Tree(dash).OfType<Button>().FirstOrDefault(b => b.Text == "Change Password")) != null, 20, "the More tab");
            return button;
        }

        /// <summary>
        /// TPage is the settings page that the role's More tab opens. The password entry is the one
        /// right after the entry that shows the user's e-mail.
        /// </summary>
        private void ChangeOwnPassword<TPage>(string email, string password, string newPassword) where TPage : Page
        {
            var button = ChangePasswordButton(LogInAs(email, password));
            AppDriver.WaitUntil(() => button.IsVisible, 20, "Change Password shown");
            AppDriver.OnMain(() => ((IButtonController)button).SendClicked());
            var page = AppDriver.WaitFor<TPage>();
            // Waits for the user's own e-mail to load, so the edit applies to the signed-in user's
            // record.
            AppDriver.WaitUntil(() => All<Entry>(page).Any(e => e.Text == email), 20, "the user's own record");
            TapButton(page, "Change Password");
            var entries = All<Entry>(page);
            AppDriver.OnMain(() => entries[entries.FindIndex(e => e.Text == email) + 1].Text = newPassword);
            int toasts = Toasts;
            TapButton(page, "Save");
            WaitToast("Saved successfully.", toasts);
            Assert.True(LogsIn(email, newPassword));
            // Both logins go straight to the server, so the change is shown to work at the next
            // login.
            Assert.False(LogsIn(email, password));
        }

        [Fact]
        public void EachRoleChangesItsOwnPasswordFromMoreAndItWorksAtTheNextLogin()
        {
            var company = TestCompany.Create(_server);
            // For the owner, the More tab's button opens the account settings page rather than a
            // personal record.
            var button = ChangePasswordButton(company.LogIn());
            AppDriver.OnMain(() => ((IButtonController)button).SendClicked());
            var account = Vm<AccountSettingsViewModel>(AppDriver.WaitFor<AccountSettingsPage>());
            AppDriver.WaitUntil(() => account.CompanyName == "Test Co" && !account.IsLoading, 20, "the owner's account settings");

            var admin = $"adm-{Guid.NewGuid():N}@corp.example";
            // The administrator is created through the API, with ID 0 marking a new one.
            Post(company, "SaveAdministratorById", new { AdministratorID = 0, FirstName = "Ada", LastName = "Admin", EmailAddress = admin, Password = "Ada12345" });
            ChangeOwnPassword<AdministratorSettingPage>(admin, "Ada12345", "Ada99999");

            var manager = $"mgr-{Guid.NewGuid():N}@corp.example";
            Post(company, "SaveManager", new { ManagerID = 0, FirstName = "Max", LastName = "Manager", Email = manager, Password = "Max12345", EmployeePermission = "All", TimeCardPermission = "Full" });
            ChangeOwnPassword<ManagerSettingPage>(manager, "Max12345", "Max99999");

            var employee = $"emp-{Guid.NewGuid():N}@corp.example";
            // The employee gets AddEmployee's fixed password, Emp12345.
            AddEmployee(company, "501", "Eli", "Employee", employee);
            ChangeOwnPassword<EmployeeSettingsPage>(employee, "Emp12345", "Eli99999");
        }

        [Fact]
        public void AnEmployeeWhoseAccountForbidsItIsNotOfferedAPasswordChange()
        {
            var company = TestCompany.Create(_server);
            var employee = $"emp-{Guid.NewGuid():N}@corp.example";
            AddEmployee(company, "601", "Flo", "Fixed", employee);
            // A test-only server endpoint turns the account's EmployeeAllowChangingPassword
            // feature off before the employee logs in.
            _server.Post("test/account-features", new { AccountID = company.AccountId, AccountKey = company.AccountKey, Features = new Dictionary<string, string> { ["EmployeeAllowChangingPassword"] = "Off" } });
            var dash = LogInAs(employee, "Emp12345");
            var dashVm = Vm<DashboardViewModel>(dash);
            // Waits until the dashboard has received the "Off" setting, so the button check cannot
            // run before it arrives.
            AppDriver.WaitUntil(() => dashVm.AppSettings.EmployeeAllowChangingPassword == "Off", 20, "the account's settings");
            var button = ChangePasswordButton(dash);
            // The failure message names the current page and the main page's types, to show where
            // the app ended up.
            AppDriver.WaitUntil(() => !button.IsVisible, 20, $"Change Password hidden ({AppDriver.OnMain(() => App.GetCurrentPage(Application.Current.MainPage).GetType().Name + "/" + Application.Current.MainPage.GetType().Name)})");
        }
    }
}
