/*
 * Drives the app's time card, PTO and schedule screens end to end against a test server. Each test
 * seeds a new company with direct API posts (employees, punches, PTO requests, shifts, feature
 * switches), logs in with LogInAs, and walks the pages. It walks them by finding controls in the
 * logical tree and setting their values, or by running view-model commands, on the main thread.
 * Results are checked both on screen and by reading the server back. Dialogs and toasts are
 * matched only after a count taken before the action, so a message from an earlier step never
 * satisfies a wait.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Services;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.TabView;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using Xunit;
using ZenlaNor.Helpers;
using ZenlaNor.Models.Entities;
using ZenlaNor.ViewModels;
using ZenlaNor.ViewModels.More;
using ZenlaNor.Views;
using ZenlaNor.Views.Popups;

namespace ZenlaNor.Tests
{
    /// <summary>
    /// Time cards, PTO and schedules, through the app as MainActivity starts it,
    /// against the server replacement.
    /// </summary>
    [Collection("app")]
    public class TimeJobTests
    {
        /// <summary>
        /// AddEmployee gives every employee this password and LogInAs types it, so any seeded
        /// employee can log in; it equals TestCompany's default password.
        /// </summary>
        private const string Password = "Secret12";
        /// <summary>
        /// Dates are formatted and parsed with the invariant culture, so M/d/yyyy and AM/PM strings
        /// come out the same whatever the device culture is.
        /// </summary>
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        private readonly ServerFixture _server;

        /// <summary>
        /// xUnit passes in the shared ServerFixture, so every test here posts to the same server.
        /// </summary>
        public TimeJobTests(ServerFixture server)
        {
            _server = server;
            // Every alert that has an accept button is answered with accept, so delete
            // confirmations and similar prompts go ahead without a tap; alerts with no accept
            // button get false.
            AppDriver.OnMain(() => Dialogs.AlertAnswer = args => args.Accept != null);
        }

        #region helpers

        /// <summary>
        /// Every call carries the company's AccountID and AccountKey. Merge then adds the body's
        /// own fields, and a body field with the same name replaces the account value.
        /// </summary>
        private JObject Post(TestCompany c, string path, object body)
        {
            var json = JObject.FromObject(new { AccountID = c.AccountId, AccountKey = c.AccountKey });
            json.Merge(JObject.FromObject(body));
            return _server.Post(path, json);
        }

        /// <summary>An employee with a login of their own, added as the Employees page does.</summary>
        private long AddEmployee(TestCompany c, string first, string last, string email = "")
        {
            // The result is checked before the list is read; a failed save stops the test with the
            // server's error message.
            var saved = Post(c, "api/SaveEmployee", new { fldEmployeeID = "-1", fldEmployeeFirstName = first, fldEmployeeLastName = last, fldEmailAddress = email, fldPassword = Password });
            Assert.True((bool)saved["Success"], (string)saved["ErrorMessage"]);
            // The new id is looked up by first name, so first names must be unique within a
            // company; Single throws on a duplicate.
            var list = Post(c, "api/GetAllEmployees", new { ManagerID = 0 })["Data"]["EmployeeList"];
            return (long)list.Single(e => (string)e["FirstName"] == first)["EmployeeID"];
        }

        private static string NewEmail(string name) => $"{name}-{Guid.NewGuid():N}@corp.example";

        /// <summary>A finished punch record, as the punch screen leaves one.</summary>
        private void Punch(TestCompany c, long employeeId, DateTime @in, DateTime @out)
        {
            // Both times go as invariant M/d/yyyy h:mm tt text, so a punch from day+8h to day+12h
            // is four hours long.
            var saved = Post(c, "api/SavePunchCard", new { EmployeeID = employeeId, EmployeePunchInTime = @in.ToString("M/d/yyyy h:mm tt", Inv), EmployeePunchOutTime = @out.ToString("M/d/yyyy h:mm tt", Inv) });
            Assert.True((bool)saved["Success"], (string)saved["ErrorMessage"]);
        }

        /// <summary>The first day of the account's current pay period, as the server computes it.</summary>
        private DateTime PeriodStart(TestCompany c)
        {
            // With empty From and Thru dates, the server reports the current period as text of the
            // form start thru end; only the part before " thru " is parsed.
            var period = (string)Post(c, "api/GetTimeSummaryList", new { FromDate = "", ThruDate = "" })["Data"]["CurrentWorkPeriod"];
            return DateTime.Parse(period.Split(" thru ")[0], Inv);
        }

        /// <summary>What the server holds for one employee's current pay period: the total row, or null.</summary>
        private JToken Totals(TestCompany c, long employeeId)
            => Post(c, "api/GetTimeSummaryList", new { FromDate = "", ThruDate = "", EmployeeID = employeeId })["Data"]["TimeCardSubTotalList"].FirstOrDefault();

        /// <summary>
        /// The test-only endpoint switches account features. PtoAllotted becomes an empty object
        /// when none is given, so the field is always sent.
        /// </summary>
        private void Features(TestCompany c, object features, object ptoAllotted = null)
            => Assert.True((bool)Post(c, "/test/account-features", new { Features = features, PtoAllotted = ptoAllotted ?? new { } })["Success"]);

        /// <summary>
        /// Seeds a request already in the given status and returns the server's new id. Dates go as
        /// M/d/yyyy, and each day counts hoursPerDay hours (8 by default), so a two-day request is
        /// 16 hours.
        /// </summary>
        private long RequestPto(TestCompany c, long employeeId, string type, DateTime from, DateTime thru, string status, double hoursPerDay = 8)
            => (long)Post(c, "api/SavePTORequest", new { EmployeeID = employeeId, PTOType = type, Status = status, FromDate = from.ToString("M/d/yyyy", Inv), ThruDate = thru.ToString("M/d/yyyy", Inv), HoursPerDay = hoursPerDay })["Data"]["PTORequestID"];

        /// <summary>The first day of the current schedule week, as the server computes it.</summary>
        private DateTime ScheduleWeekStart(TestCompany c)
            => DateTime.Parse(((string)Post(c, "api/GetAllSchedule", new { StartDateTime = "1/1/1900", EndDateTime = "1/1/1900" })["Data"]["CurrentSchedulePeriod"]).Split(" thru ")[0], Inv);

        /// <summary>
        /// Empty type, status and date filters return all of the employee's requests; the tests
        /// read this to see what the server holds after a screen acts.
        /// </summary>
        private JArray PtoRequests(TestCompany c, long employeeId)
            => (JArray)Post(c, "api/GetPTORequestList", new { EmployeeID = employeeId, PTOType = "", PTOStatus = "", PTOStartDate = "", PTOEndDate = "" })["Data"]["PTOList"];

        /// <summary>
        /// Uses the same launch sequence as TestCompany.LogIn, but works for any email with the
        /// shared password. It also waits for the right user's dashboard, then for the settings and
        /// the hours to load.
        /// </summary>
        private static DashboardPage LogInAs(string email)
        {
            AppDriver.Launch();
            SettingHelper.UserHasLoggedIn = bool.TrueString;
            AppDriver.Launch(keepData: true);
            var login = AppDriver.WaitFor<SignupLoginPage>();
            login.Type("loginEmail", email);
            login.Type("loginPassword", Password);
            login.Tap("loginButton");
            // The dashboard of this user (not one an earlier run left behind).
            AppDriver.WaitUntil(() => (AppDriver.Shown as DashboardPage)?.Content.BindingContext is DashboardViewModel vm && vm.DisplayUserName == email, what: "the dashboard of " + email);
            // Read only after the wait has passed, so the cast holds.
            var dashboard = (DashboardPage)AppDriver.Shown;
            // The account's settings have arrived and the Dashboard tab shows its hours (a person looks at the screen before tapping).
            AppDriver.WaitUntil(() => ((DashboardViewModel)dashboard.Content.BindingContext).AppSettings.PunchSiteSchedule != null && SettingHelper.PunchSiteSchedule != null
                && (Tabs(dashboard).Items[0].Content.BindingContext as ViewModels.Dashboard.DashViewModel)?.HoursWorkedTotals != null, what: "the app settings");
            return dashboard;
        }

        /// <summary>
        /// Walks the logical tree depth first, each parent before its children. ToList copies every
        /// child list before descending into it.
        /// </summary>
        private static IEnumerable<Element> Tree(Element root)
        {
            yield return root;
            foreach (var child in ((IElementController)root).LogicalChildren.ToList())
                foreach (var e in Tree(child))
                    yield return e;
        }

        /// <summary>
        /// Returns the first T that passes match (any T when match is null), searched on the main
        /// thread. First throws when nothing matches, so callers wait for the page before searching
        /// it.
        /// </summary>
        private static T One<T>(Element root, Func<T, bool> match = null) where T : Element
            => AppDriver.OnMain(() => Tree(root).OfType<T>().First(x => match == null || match(x)));

        /// <summary>The path of the binding on a control's property (the way a person tells the fields apart by their labels).</summary>
        private static string BoundPath(BindableObject control, BindableProperty property)
        {
            // Reads the binding through BindableObject's non-public GetContext and the context's
            // Binding field by reflection. A null context, or a value that is not a Binding, gives
            // a null path.
            var context = typeof(BindableObject).GetMethod("GetContext", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { property });
            var binding = context?.GetType().GetField("Binding", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(context) as Binding;
            return binding?.Path;
        }

        /// <summary>Types into the Entry (or Editor) whose text is bound to <paramref name="path"/>.</summary>
        private static void TypeInto(Element page, string path, string text)
        {
            // Accepts either a plain InputView or the app's ExtendedEntry, matched by the path of
            // its Text binding, such as "RegularHours" or "HoursPerDay.Value"; each && pair binds
            // tighter than the ||.
            var field = One<View>(page, v => v is InputView && BoundPath(v, InputView.TextProperty) == path
                || v is Plugin.Controls.ExtendedEntry.Base.ExtendedEntryBase && BoundPath(v, Plugin.Controls.ExtendedEntry.Base.ExtendedEntryBase.TextProperty) == path);
            // The app's ExtendedEntry wraps the Entry the user types into.
            AppDriver.OnMain(() => ((field as Plugin.Controls.ExtendedEntry.Base.ExtendedEntryBase)?.PublicEntry ?? (InputView)field).Text = text);
        }

        private static void TapButton(Element page, string text)
        {
            // The first Button whose text matches exactly is clicked, and its visibility is not
            // checked.
            var button = One<Button>(page, b => b.Text == text);
            AppDriver.OnMain(() => ((IButtonController)button).SendClicked());
        }

        /// <summary>
        /// Casts the page's binding context on the main thread; it throws if the page is bound to a
        /// different type.
        /// </summary>
        private static T Vm<T>(BindableObject page) => AppDriver.OnMain(() => (T)page.BindingContext);

        private static T WaitForVm<T>(Func<T, bool> ready, string what) where T : class
        {
            T vm = null;
            AppDriver.WaitUntil(() => (vm = AppDriver.Shown.BindingContext as T) != null && ready(vm), what: what);
            return vm;
        }

        /// <summary>
        /// Reads DashboardPage's non-public dashTabView field by reflection. Every tab helper here
        /// depends on that field name.
        /// </summary>
        private static SfTabView Tabs(DashboardPage dashboard) => (SfTabView)typeof(DashboardPage).GetField("dashTabView", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dashboard);

        /// <summary>Taps the dashboard tab with this title and returns the tab's content.</summary>
        private static View OpenTab(DashboardPage dashboard, string title)
        {
            var tabView = Tabs(dashboard);
            return AppDriver.OnMain(() =>
            {
                // Single requires exactly one tab with this title. The tab is tapped through
                // NotifyTabItemTapped, and its content is returned for the caller to search.
                var item = tabView.Items.Single(x => x.Title == title);
                tabView.NotifyTabItemTapped(item);
                return item.Content;
            });
        }

        /// <summary>Taps a tile of the More tab.</summary>
        private static void TapMoreTile(DashboardPage dashboard, string title)
        {
            var more = OpenTab(dashboard, "More");
            // The wait holds until some list on the More tab offers a tile with this title, since
            // the tiles load after the tab opens.
            AppDriver.WaitUntil(() => Tree(more).OfType<SfListView>().Any(l => (l.ItemsSource as IEnumerable<MoreMenuItem>)?.Any(i => i.PageTitle == title) == true), what: $"the {title} tile");
            AppDriver.OnMain(() =>
            {
                // The list is looked up again on the main thread before its tile is tapped by
                // notifying the list of that item.
                var list = Tree(more).OfType<SfListView>().First(l => (l.ItemsSource as IEnumerable<MoreMenuItem>)?.Any(i => i.PageTitle == title) == true);
                list.NotifyItemTapped(((IEnumerable<MoreMenuItem>)list.ItemsSource).First(i => i.PageTitle == title));
            });
        }

        private static List<string> MoreTiles(DashboardPage dashboard)
        {
            var more = OpenTab(dashboard, "More");
            // Waits until any list has tiles, then collects the titles from every list; a list
            // whose source holds no MoreMenuItem items adds nothing.
            AppDriver.WaitUntil(() => Tree(more).OfType<SfListView>().Any(l => (l.ItemsSource as IEnumerable<MoreMenuItem>)?.Any() == true), what: "the More tiles");
            return AppDriver.OnMain(() => Tree(more).OfType<SfListView>().SelectMany(l => (l.ItemsSource as IEnumerable<MoreMenuItem>) ?? new MoreMenuItem[0]).Select(i => i.PageTitle).ToList());
        }

        /// <summary>Picks the row showing <paramref name="text"/> in the drop-down page the app shows.</summary>
        private static void PickFromDropDown(string text)
        {
            var page = AppDriver.WaitFor<DropDownMenu>();
            var list = One<ListView>(page);
            // Rows load after the drop-down page appears, so the row with this exact display text
            // is waited for before it is selected.
            AppDriver.WaitUntil(() => list.ItemsSource?.Cast<ListItem>().Any(i => i.DisplayValue == text) == true, what: $"\"{text}\" in the drop-down");
            AppDriver.OnMain(() => list.SelectedItem = list.ItemsSource.Cast<ListItem>().First(i => i.DisplayValue == text));
            // Selecting the row is what closes the drop-down, so waiting for it to leave confirms
            // that the choice was taken.
            AppDriver.WaitUntil(() => !(AppDriver.Shown is DropDownMenu), what: "the drop-down to close");
        }

        /// <summary>Taps the first punch of a time card; the list ignores taps within two seconds of its last selection change.</summary>
        private static void TapPunch(TimeCardEditPage card, TimeCardEditViewModel vm)
        {
            var since = DateTime.UtcNow;
            // 2.2 seconds, counted from this call, leaves a margin over the list's two-second
            // interval.
            AppDriver.WaitUntil(() => DateTime.UtcNow > since.AddSeconds(2.2), what: "the list's tap interval");
            AppDriver.OnMain(() => One<ListView>(card).SelectedItem = vm.PunchLogList[0]);
        }

        private static string WaitDialog(string contains, int since)
        {
            string found = null;
            // Only dialogs recorded after index since are searched. The first one containing the
            // fragment is returned whole, so callers can assert on its full text.
            AppDriver.WaitUntil(() => (found = Dialogs.Shown.Skip(since).FirstOrDefault(d => d.Contains(contains))) != null, what: $"the dialog \"{contains}\"");
            return found;
        }

        /// <summary>
        /// Unlike dialogs, toasts must match the exact text, again counting only those after index
        /// since.
        /// </summary>
        private static void WaitToast(string text, int since)
            => AppDriver.WaitUntil(() => Android.Widget.Toast.Shown.Skip(since).Contains(text), what: $"the toast \"{text}\"");

        #endregion

        [Fact]
        public void TimecardsTabListsTotalsPerEmployeeWithRecordDetailAndPeriods()
        {
            var c = TestCompany.Create(_server);
            long ann = AddEmployee(c, "Ann", "Able");
            var day = PeriodStart(c);
            // Ann works 8:00 to 12:00 on the period's first day (4 hours) and 9:00 to 17:30 on the
            // next (8.5 hours): 12.5 regular hours and no overtime.
            Punch(c, ann, day.AddHours(8), day.AddHours(12));
            Punch(c, ann, day.AddDays(1).AddHours(9), day.AddDays(1).AddHours(17.5));

            var dashboard = LogInAs(c.Email);
            var tab = OpenTab(dashboard, "Timecards");
            var summary = (TimeCardSummaryViewModel)AppDriver.OnMain(() => tab.BindingContext);
            // The summary list fills asynchronously after the tab opens, so the row count is
            // waited for rather than read at once.
            AppDriver.WaitUntil(() => summary.SummaryList.Count == 1, what: "the summary row");
            var row = AppDriver.OnMain(() => summary.SummaryList[0]);
            Assert.Equal(("Ann Able", 12.5f, 12.5f, 0f), (row.LongName, row.RegularSum, row.TotalSum, row.OverTimeSum));

            // The row opens the employee's daily record.
            AppDriver.OnMain(() => One<ListView>(tab).SelectedItem = row);
            // Selecting the summary row is what opens the employee's record page.
            var record = Vm<TimeCardRecordViewModel>(AppDriver.WaitFor<TimeCardRecordPage>());
            AppDriver.WaitUntil(() => record.TotalHours == "12.50", what: "the record totals");
            Assert.Equal("Ann Able", record.EmployeeName);
            // Footer rows are skipped, which leaves one row per punched day: 4.00 and 8.50.
            Assert.Equal(new[] { "4.00", "8.50" }, AppDriver.OnMain(() => record.TimeCardItemList.Where(i => !i.IsFooter).Select(i => i.TotalHours).ToArray()));
            record.BackCommand.Run();
            // Waiting for the dashboard keeps the next tap from landing on the record page.
            AppDriver.WaitFor<DashboardPage>();

            // The daily detail of the whole period.
            TapButton(tab, "Daily detail");
            var detail = Vm<TimeCardDetailViewModel>(AppDriver.WaitFor<TimeCardDetailPage>());
            AppDriver.WaitUntil(() => detail.GroupListDataList?.Count == 1, what: "the daily detail");
            Assert.Equal("Ann Able", AppDriver.OnMain(() => detail.GroupListDataList[0].LongName));
            // The group's last row carries the subtotal text, with the same 12.5 hours as the
            // summary.
            Assert.Equal("Reg: 12.50 OT: 0.00 Other: 0.00 Total: 12.50", AppDriver.OnMain(() => detail.GroupListDataList[0].Last().SubTotal));
            detail.BackCommand.Run();
            AppDriver.WaitFor<DashboardPage>();

            // The picker shows the current period; the previous one has no time; picking the current one again brings the row back.
            var picker = One<Picker>(tab);
            Assert.Equal(0, AppDriver.OnMain(() => picker.SelectedIndex));
            // Index 0 is the current period and index 1 the one before. The FromDate check below
            // shows the previous period starts seven days earlier, so periods here are a week
            // long.
            AppDriver.OnMain(() => picker.SelectedIndex = 1);
            AppDriver.WaitUntil(() => summary.NoData && summary.SummaryList.Count == 0, what: "the empty previous period");
            Assert.Equal(DateTime.Parse(summary.FromDate, Inv), day.AddDays(-7));
            AppDriver.OnMain(() => picker.SelectedIndex = 0);
            AppDriver.WaitUntil(() => summary.SummaryList.Count == 1, what: "the current period again");
        }

        [Fact]
        public void TimeCardEntrySavedWithHoursAmountsAndNoteThenDeleted()
        {
            var c = TestCompany.Create(_server);
            long ann = AddEmployee(c, "Ann", "Able");
            // Two days after the period start, so the entry falls inside the current period.
            var day = PeriodStart(c).AddDays(2);

            var dashboard = LogInAs(c.Email);
            var tab = OpenTab(dashboard, "Timecards");
            var summary = (TimeCardSummaryViewModel)AppDriver.OnMain(() => tab.BindingContext);
            // The header "+" is usable once the summary has loaded.
            var plus = One<ImageButton>(dashboard, b => (b.Source as FileImageSource)?.File == "plus_080808.png" && b.IsVisible);
            AppDriver.WaitUntil(() => plus.IsEnabled, what: "the header +");
            AppDriver.OnMain(() => ((IButtonController)plus).SendClicked());
            var edit = AppDriver.WaitFor<TimeCardEditPage>();
            var vm = Vm<TimeCardEditViewModel>(edit);
            AppDriver.WaitUntil(() => vm.Employee != null, what: "the employee list");

            // Saving before an employee is chosen is refused.
            int dialogs = Dialogs.Shown.Count;
            // Saving with no employee must show the required-fields dialog naming the employee.
            // The null total then shows that nothing reached the server.
            vm.SaveCommand.Run();
            Assert.Contains("Please select Employee.", WaitDialog("missed one or more required fields", dialogs));
            Assert.Null(Totals(c, ann));

            vm.EmployeeCommand.Run();
            PickFromDropDown("Ann Able");
            // The chosen employee's name shows as the text of the employee button.
            Assert.NotNull(One<Button>(edit, b => b.Text == "Ann Able"));
            AppDriver.OnMain(() => One<DatePicker>(edit).Date = day);
            // Each value goes into the field bound to this view-model path; 6 regular plus 1.5
            // first-tier overtime later total 7.5.
            TypeInto(edit, "RegularHours", "6");
            TypeInto(edit, "OverTimeFirst", "1.5");
            TypeInto(edit, "TipAmount", "12.5");
            TypeInto(edit, "BonusAmount", "20");
            TypeInto(edit, "CommissionAmount", "5");
            vm.TimeCardNoteCommand.Run();
            var note = AppDriver.WaitFor<PTONotePage>();
            note.Type("note", "Covered the late shift");
            Vm<PtoNoteViewModel>(note).SaveCommand.Run();
            // The note page returns to the edit page and passes its text on to Note.
            AppDriver.WaitUntil(() => AppDriver.Shown == edit && vm.Note == "Covered the late shift", what: "the note on the card");

            int toasts = Android.Widget.Toast.Shown.Count;
            vm.SaveCommand.Run();
            // The success toast comes first; the edit page then closes back to the dashboard.
            WaitToast("Saved successfully.", toasts);
            AppDriver.WaitFor<DashboardPage>();
            // The list reloads by itself when it shows again, and the header "+" is usable once it has.
            AppDriver.WaitUntil(() => summary.SummaryList.Count == 1 && summary.SummaryList[0].TotalSum == 7.5f && !summary.IsLoading, what: "the new totals on the summary");
            AppDriver.WaitUntil(() => plus.IsEnabled, what: "the header + again");
            Assert.Equal((6f, 1.5f), AppDriver.OnMain(() => (summary.SummaryList[0].RegularSum, summary.SummaryList[0].OverTimeSum)));
            // The entry id comes from the server's per-employee summary list, and Single also
            // asserts there is exactly one entry.
            var entryId = (long)Post(c, "api/GetTimeSummaryList", new { FromDate = "", ThruDate = "", EmployeeID = ann })["Data"]["TimeCardSummaryList"].Single()["TimeCardEntryID"];
            var saved = Post(c, "api/GetTimeCardEntry", new { TimeCardEntryID = entryId })["Data"];
            // The server returns the amounts as strings, so 12.5, 20 and 5 are compared as text,
            // together with the note and the date set on the picker.
            Assert.Equal(("12.5", "20", "5", "Covered the late shift", day.ToString("M/d/yyyy", Inv)), ((string)saved["TipAmount"], (string)saved["BonusAmount"], (string)saved["CommissionAmount"], (string)saved["Note"], (string)saved["TimeCardEntryDate"]));

            // Reopened from the employee's record, the entry is deleted.
            AppDriver.OnMain(() => One<ListView>(tab).SelectedItem = summary.SummaryList[0]);
            var record = Vm<TimeCardRecordViewModel>(AppDriver.WaitFor<TimeCardRecordPage>());
            AppDriver.WaitUntil(() => record.TimeCardItemList?.Count == 2, what: "the record");
            AppDriver.OnMain(() => record.TimeCardSelectedItem = record.TimeCardItemList[0]);
            var reopened = Vm<TimeCardEditViewModel>(AppDriver.WaitFor<TimeCardEditPage>());
            // The loaded tip amount shows the card has loaded. Delete is run only once the card is
            // not read-only.
            AppDriver.WaitUntil(() => reopened.TipAmount == "12.5" && !reopened.IsReadOnlyAccess, what: "the saved entry");
            toasts = Android.Widget.Toast.Shown.Count;
            dialogs = Dialogs.Shown.Count;
            reopened.DeleteCommand.Run();
            // The AlertAnswer set in the constructor accepts this confirmation, so the delete goes
            // through.
            WaitDialog("Are you sure you want to delete this record?", dialogs);
            WaitToast("Deleted successfully.", toasts);
            AppDriver.WaitUntil(() => AppDriver.Shown is TimeCardRecordPage && record.TimeCardItemList?.Count == 0, what: "the record without the entry");
            // With its only entry deleted, the employee has no total row for the period.
            Assert.Null(Totals(c, ann));
        }

        [Fact]
        public void AddHoursThenEditThePunchAcrossMidnightAndDeleteIt()
        {
            var c = TestCompany.Create(_server);
            var email = NewEmail("bea");
            long bea = AddEmployee(c, "Bea", "Baker", email);
            // Bea logs in herself, so Add Hours and the Timecards tile act on her own time.
            var dashboard = LogInAs(email);

            TapMoreTile(dashboard, "Add Hours");
            var add = AppDriver.WaitFor<EditPunchHoursPage>();
            var addVm = Vm<EditPunchHoursViewModel>(add);
            Assert.Equal("Add Hours", addVm.PageTitle);
            AppDriver.WaitUntil(() => addVm.EmployeeName == "Bea Baker", what: "Bea's name on Add Hours");
            // The page's StartDate is the day the hours go on; the later punch times are built
            // from it.
            var today = addVm.StartDate;
            var times = AppDriver.OnMain(() => Tree(add).OfType<TimePicker>().ToList());
            // The first picker is the start and the second the end: 9:00 to 13:00 gives "4 hrs 0
            // min".
            AppDriver.OnMain(() => times[0].Time = new TimeSpan(9, 0, 0));
            AppDriver.OnMain(() => times[1].Time = new TimeSpan(13, 0, 0));
            Assert.Equal("4 hrs 0 min", addVm.Duration);
            int toasts = Android.Widget.Toast.Shown.Count;
            addVm.SaveCommand.Run();
            WaitToast("Saved successfully.", toasts);
            AppDriver.WaitFor<DashboardPage>();
            // Totals reads the server directly, so the saved hours are checked apart from what the
            // screen shows.
            Assert.Equal("4.00", (string)Totals(c, bea)["TotalHours"]);

            // The punch record, opened from the employee's own time card, is moved to 8 pm - 1:30 am.
            TapMoreTile(dashboard, "Timecards");
            var summary = Vm<TimeCardSummaryViewModel>(AppDriver.WaitFor<TimeCardSummaryPage>());
            AppDriver.WaitUntil(() => summary.SummaryList.Count == 1, what: "Bea's summary");
            AppDriver.OnMain(() => summary.SelectedSummaryItem = summary.SummaryList[0]);
            var record = Vm<TimeCardRecordViewModel>(AppDriver.WaitFor<TimeCardRecordPage>());
            AppDriver.WaitUntil(() => record.TimeCardItemList?.Count == 2, what: "the record");
            // The punch carries the phone's position, as one made on the punch screen does; the edit keeps it.
            var entry = new { TimeCardEntryID = long.Parse(AppDriver.OnMain(() => record.TimeCardItemList[0].TimeCardEntryID)) };
            var punchId = (long)Post(c, "api/GetTimeCardEntry", entry)["Data"]["PunchLogList"][0]["PunchLogID"];
            // The punch is saved again by its PunchLogID with the same 9:00 to 13:00 times plus
            // coordinates, so the app's later edit can be checked for keeping them.
            Post(c, "api/SavePunchCard", new { PunchLogID = punchId, EmployeeID = bea, EmployeePunchInTime = today.AddHours(9).ToString("M/d/yyyy h:mm tt", Inv), EmployeePunchOutTime = today.AddHours(13).ToString("M/d/yyyy h:mm tt", Inv), InLatitude = 40.7128, InLongitude = -74.006 });
            AppDriver.OnMain(() => record.TimeCardSelectedItem = record.TimeCardItemList[0]);
            var card = AppDriver.WaitFor<TimeCardEditPage>();
            var cardVm = Vm<TimeCardEditViewModel>(card);
            AppDriver.WaitUntil(() => cardVm.PunchLogList.Count == 1, what: "the punch on the card");
            // Add Punch opens the editor, and is usable again once the card shows again.
            TapButton(card, "Add Punch");
            var added = Vm<EditPunchHoursViewModel>(AppDriver.WaitFor<EditPunchHoursPage>());
            Assert.Equal("Add Punch", added.PageTitle);
            added.BackCommand.Run();
            AppDriver.WaitUntil(() => AppDriver.Shown == card && cardVm.IsAddPunchEnabled, what: "the card again");
            // TapPunch first waits out the list's tap interval before selecting the punch.
            TapPunch(card, cardVm);
            var punch = AppDriver.WaitFor<EditPunchHoursPage>();
            var punchVm = Vm<EditPunchHoursViewModel>(punch);
            Assert.Equal("Edit Punch", punchVm.PageTitle);
            AppDriver.OnMain(() =>
            {
                // The start moves to 20:00. Toggling the switch and setting the last date picker
                // to the next day puts the 1:30 end on the following day.
                var pickers = Tree(punch).OfType<TimePicker>().ToList();
                pickers[0].Time = new TimeSpan(20, 0, 0);
                One<Switch>(punch).IsToggled = true;
                Tree(punch).OfType<DatePicker>().Last().Date = today.AddDays(1);
                pickers[1].Time = new TimeSpan(1, 30, 0);
            });
            toasts = Android.Widget.Toast.Shown.Count;
            punchVm.SaveCommand.Run();
            WaitToast("Saved successfully.", toasts);
            AppDriver.WaitUntil(() => AppDriver.Shown == card && cardVm.PunchLogList.Count == 1 && cardVm.PunchLogList[0].EmployeePunchOutTime.Contains("1:30:00 AM"), what: "the card showing the moved punch");
            // 20:00 to 1:30 the next day is 4 hours before midnight plus 1.5 after, so the server
            // total is 5.50.
            Assert.Equal("5.50", (string)Totals(c, bea)["TotalHours"]);
            Assert.StartsWith(today.AddDays(1).ToString("M/d/yyyy", Inv), AppDriver.OnMain(() => cardVm.PunchLogList[0].EmployeePunchOutTime));
            var moved = Post(c, "api/GetTimeCardEntry", entry)["Data"]["PunchLogList"][0];
            // The coordinates saved through the API are still on the punch after the app's edit.
            Assert.Equal((40.7128, -74.006), ((double)moved["InLatitude"], (double)moved["InLongitude"]));

            // The same record is deleted.
            TapPunch(card, cardVm);
            punchVm = Vm<EditPunchHoursViewModel>(AppDriver.WaitFor<EditPunchHoursPage>());
            int dialogs = Dialogs.Shown.Count;
            punchVm.DeleteCommand.Run();
            WaitDialog("Delete this punch?", dialogs);
            // After the accepted confirmation, the card shows no punch and a zero subtotal.
            AppDriver.WaitUntil(() => AppDriver.Shown == card && cardVm.PunchLogList.Count == 0 && cardVm.HoursSubtotal == "Total: 0.00 Hours", what: "the card without the punch");
            // Unlike deleting the whole entry in the earlier test, deleting the punch leaves a
            // total row of 0.00 on the server.
            Assert.Equal("0.00", (string)Totals(c, bea)["TotalHours"]);

            // A punch added on a new card shows on it, and saving the card keeps its hours.
            cardVm.BackCommand.Run();
            AppDriver.WaitUntil(() => AppDriver.Shown is TimeCardRecordPage, what: "the record again");
            record.AddCommand.Run();
            var fresh = AppDriver.WaitFor<TimeCardEditPage>();
            var freshVm = Vm<TimeCardEditViewModel>(fresh);
            AppDriver.OnMain(() => One<DatePicker>(fresh).Date = today);
            TapButton(fresh, "Add Punch");
            var newPunch = AppDriver.WaitFor<EditPunchHoursPage>();
            // Select is lazy, so ToList is what runs the assignments: the first picker gets 8:00
            // and the second 11:00, a 3-hour punch.
            AppDriver.OnMain(() => Tree(newPunch).OfType<TimePicker>().Select((p, i) => p.Time = new TimeSpan(i == 0 ? 8 : 11, 0, 0)).ToList());
            Vm<EditPunchHoursViewModel>(newPunch).SaveCommand.Run();
            // Before the card is saved, the new punch shows on the card with its 3.00 subtotal.
            AppDriver.WaitUntil(() => AppDriver.Shown == fresh && freshVm.PunchLogList.Count == 1 && freshVm.HoursSubtotal == "Total: 3.00 Hours", what: "the punch on the new card");
            toasts = Android.Widget.Toast.Shown.Count;
            freshVm.SaveCommand.Run();
            WaitToast("Saved successfully.", toasts);
            // Saving the card puts the 3 hours on the server.
            Assert.Equal("3.00", (string)Totals(c, bea)["TotalHours"]);
        }

        [Fact]
        public void EmailTimeCardsToAChosenRecipient()
        {
            var c = TestCompany.Create(_server);
            var email = NewEmail("ann");
            long ann = AddEmployee(c, "Ann", "Able", email);
            // The administrator is an employee too; the report still covers every employee.
            AddEmployee(c, "Olive", "Owner", c.Email);
            var day = PeriodStart(c);
            Punch(c, ann, day.AddHours(8), day.AddHours(12));

            var dashboard = LogInAs(c.Email);
            var tab = OpenTab(dashboard, "Timecards");
            var summary = (TimeCardSummaryViewModel)AppDriver.OnMain(() => tab.BindingContext);
            AppDriver.WaitUntil(() => summary.SummaryList.Count == 1, what: "the summary");
            Vm<DashboardViewModel>(dashboard.Content).TimeCardSummaryPage_EmailTimecardCommand.Run();
            var page = AppDriver.WaitFor<EmailTimeCardPage>();
            var vm = Vm<EmailTimeCardViewModel>(page);
            AppDriver.WaitUntil(() => vm.EmailTimeCardListSource?.Count == 2, what: "the recipients");
            // Both addresses are listed, the administrator's first and then Ann's.
            Assert.Equal(new[] { c.Email, email }, AppDriver.OnMain(() => vm.EmailTimeCardListSource.Select(e => e.EmailAddress).ToArray()));

            // Nothing chosen and nothing typed: refused.
            int dialogs = Dialogs.Shown.Count;
            // The server's line count is taken before any send, and WaitForLine below starts from
            // it.
            int lines = _server.LineCount;
            vm.SendCommand.Run();
            WaitDialog("Please specify at least one recipient email address.", dialogs);
            // A refused send leaves the email page in place.
            Assert.Same(page, AppDriver.Shown);

            // Ann's row is tapped; the totals report goes without the daily rows.
            AppDriver.OnMain(() =>
            {
                // Ann's row is the StackLayout bound to her EmailItem that has a gesture
                // recognizer; the tap goes to its first recognizer.
                var row = Tree(page).OfType<StackLayout>().First(s => s.GestureRecognizers.Count > 0 && (s.BindingContext as EmailItem)?.EmailAddress == email);
                ((TapGestureRecognizer)row.GestureRecognizers[0]).SendTapped(row);
            });
            Assert.Equal(1, vm.RecipientCount);
            // The first two switches on the page are turned off. The mail checks below show the
            // result: the totals line is there and the per-day 4.00h figure is not.
            AppDriver.OnMain(() => { foreach (var s in Tree(page).OfType<Switch>().Take(2)) s.IsToggled = false; });
            dialogs = Dialogs.Shown.Count;
            vm.SendCommand.Run();
            WaitDialog("Email sent successfully.", dialogs);
            AppDriver.WaitFor<DashboardPage>();
            // The mail is found among the server lines tagged [mail] that name Ann as a recipient.
            var mail = _server.WaitForLine(l => l.StartsWith("[mail]") && l.Contains("to=" + email), lines);
            Assert.Contains("Ann Able: Reg 4.00 OT 0.00 Other 0.00 Total 4.00", mail);
            Assert.DoesNotContain("4.00h", mail);
        }

        [Fact]
        public void EmployeeApprovesOwnTimeCardWithTypedNameAndUndoesIt()
        {
            var c = TestCompany.Create(_server);
            var email = NewEmail("bea");
            long bea = AddEmployee(c, "Bea", "Baker", email);
            var day = PeriodStart(c);
            Punch(c, bea, day.AddHours(8), day.AddHours(12));
            // Switching on employee approval with required typing is what shows the confirmation
            // text box in the popup.
            Features(c, new { EmployeeTimeCardApproval = "On", EmployeeTimeCardApprovalRequireTyping = "On" });

            var dashboard = LogInAs(email);
            TapMoreTile(dashboard, "Timecards");
            var page = AppDriver.WaitFor<TimeCardSummaryPage>();
            var summary = Vm<TimeCardSummaryViewModel>(page);
            AppDriver.WaitUntil(() => summary.SummaryList.Count == 1, what: "Bea's summary");
            Assert.False(AppDriver.OnMain(() => summary.SummaryList[0].IsApproved));
            Assert.True(summary.IsApprovalVisible);

            TapButton(page, "Approve");
            var popup = AppDriver.WaitFor<TimeCardApprovalPopup>();
            var approval = Vm<ViewModels.Popups.TimeCardApprovalViewModel>(popup);
            Assert.True(approval.IsTextConfirmationVisible);

            // Approving without typing is refused.
            int dialogs = Dialogs.Shown.Count;
            approval.ApproveCommand.Run();
            WaitDialog("Please type your confirmation.", dialogs);
            // The server holds no approval after the refused attempt.
            Assert.Empty(Post(c, "api/GetTimeSummaryList", new { EmployeeID = bea })["Data"]["TimeCardApprovals"]);

            // "BB" goes into the field bound to UserTyped.Value. The server keeps it with the
            // approver's role and the period start.
            TypeInto(popup, "UserTyped.Value", "BB");
            approval.ApproveCommand.Run();
            // An empty popup stack shows the popup has closed; the summary row then reloads with
            // its approved flag set.
            AppDriver.WaitUntil(() => PopupNavigation.Instance.PopupStack.Count == 0 && summary.SummaryList.Count == 1 && summary.SummaryList[0].IsApproved, what: "the approval tick");
            Assert.True(summary.IsPeriodApproved);
            var held = Post(c, "api/GetTimeSummaryList", new { EmployeeID = bea })["Data"]["TimeCardApprovals"].Single();
            Assert.Equal(("BB", "Employee", day), ((string)held["UserTyped"], (string)held["ApprovedByRole"], ((DateTime)held["StartDate"]).Date));

            TapButton(page, "Undo approval");
            // The undo is checked both on screen and on the server.
            AppDriver.WaitUntil(() => !summary.IsPeriodApproved && summary.SummaryList.Count == 1 && !summary.SummaryList[0].IsApproved, what: "the tick to go");
            Assert.Empty(Post(c, "api/GetTimeSummaryList", new { EmployeeID = bea })["Data"]["TimeCardApprovals"]);
        }

        [Fact]
        public void PtoTabShowsAllottedUsedAndRemainingPerType()
        {
            var c = TestCompany.Create(_server);
            var email = NewEmail("bea");
            long bea = AddEmployee(c, "Bea", "Baker", email);
            // Allotted hours: Vacation 40, Sick 16, Holiday and Personal none.
            Features(c, new { PTOEnabled = "On" }, new { Vacation = 40, Sick = 16, Holiday = 0, Personal = 0 });
            var today = DateTime.UtcNow.Date;
            // Only the approved 8-hour Vacation day counts as used, so Vacation reads 40 / 8 / 32.
            // The pending 4 hours of Sick leave Sick at 16 / 0 / 16.
            RequestPto(c, bea, "Vacation", today, today, "Approved", 8);
            RequestPto(c, bea, "Sick", today, today, "Pending", 4);

            var dashboard = LogInAs(email);
            var tab = OpenTab(dashboard, "PTO");
            var vm = (PtoDashboardViewModel)AppDriver.OnMain(() => tab.BindingContext);
            AppDriver.WaitUntil(() => vm.PTOSummaryList?.Count == 4, what: "the PTO balances");
            var rows = AppDriver.OnMain(() => vm.PTOSummaryList.Select(p => $"{p.PTOTypeLabel} {p.AllottedAccruedHours} {p.UsedHours} {p.RemainingHours}").ToArray());
            // Rows come in the screen's order (Vacation, Holiday, Sick, Personal), not in the
            // order of the allotments.
            Assert.Equal(new[] { "Vacation 40.00 8.00 32.00", "Holiday 0.00 0.00 0.00", "Sick 16.00 0.00 16.00", "Personal 0.00 0.00 0.00" }, rows);
            // Bea logged in herself, so the PTO tab is not the manager view.
            Assert.False(vm.IsManagerView);
        }

        [Fact]
        public void PtoRequestListFiltersByEmployeeTypeAndDates()
        {
            var c = TestCompany.Create(_server);
            long ann = AddEmployee(c, "Ann", "Able");
            long bea = AddEmployee(c, "Bea", "Baker");
            Features(c, new { PTOEnabled = "On" }, new { Vacation = 40, Sick = 16 });
            var today = DateTime.UtcNow.Date;
            // Bea has a pending two-day Vacation request ten days ahead and an approved Sick day
            // thirty days back. Ann's pending Vacation day must stay out of Bea's lists.
            RequestPto(c, bea, "Vacation", today.AddDays(10), today.AddDays(11), "Pending");
            RequestPto(c, bea, "Sick", today.AddDays(-30), today.AddDays(-30), "Approved");
            RequestPto(c, ann, "Vacation", today.AddDays(10), today.AddDays(10), "Pending");

            var dashboard = LogInAs(c.Email);
            TapMoreTile(dashboard, "PTO");
            var ptoPage = AppDriver.WaitFor<PTODashboardPage>();
            var pto = Vm<PtoDashboardViewModel>(ptoPage);
            AppDriver.WaitUntil(() => pto.EmployeeList?.Count == 2 && pto.PTOSummaryList?.Count > 0, what: "the employee picker");
            // Choosing Bea on the picker loads her balances; her approved 8-hour Sick day shows as
            // used.
            AppDriver.OnMain(() => One<Picker>(ptoPage).SelectedItem = pto.EmployeeList.First(e => e.DisplayValue == "Bea Baker"));
            AppDriver.WaitUntil(() => pto.PTOSummaryList.Any(p => p.PTOType == "Sick" && p.UsedHours == "8.00"), what: "Bea's balances");

            // Bea's requests of the three months before and after today, then only those in a narrower range.
            TapButton(ptoPage, "View all requests");
            var list = Vm<PtoRequestViewModel>(AppDriver.WaitFor<PTORequestPage>());
            AppDriver.WaitUntil(() => list.GroupListDataList.Count == 1 && list.GroupListDataList[0].Count == 2, what: "Bea's requests");
            Assert.Equal("Bea Baker", AppDriver.OnMain(() => list.GroupListDataList[0].LongName));
            // Only the whole part of TotalHours is compared: two Vacation days plus one Sick day
            // at 8 hours each make 24.
            Assert.Equal("24", list.TotalHours.Split('.')[0]);
            // A range from 40 to 20 days back holds only the Sick request from 30 days back.
            AppDriver.OnMain(() => { list.StartDate = today.AddDays(-40); list.EndDate = today.AddDays(-20); });
            list.ApplyDateFilterCommand.Run();
            AppDriver.WaitUntil(() => list.GroupListDataList.Count == 1 && list.GroupListDataList[0].Count == 1, what: "the date filter");
            Assert.Equal("Approved", AppDriver.OnMain(() => list.GroupListDataList[0][0].Status));

            // An end before the start is refused and the list stays.
            int dialogs = Dialogs.Shown.Count;
            // With start and end swapped, the filter is refused with a dialog and the one filtered
            // row stays.
            AppDriver.OnMain(() => { list.StartDate = today.AddDays(-20); list.EndDate = today.AddDays(-40); });
            list.ApplyDateFilterCommand.Run();
            WaitDialog("End time should be greater than start time.", dialogs);
            Assert.Equal(1, AppDriver.OnMain(() => list.GroupListDataList[0].Count));
            list.BackCommand.Run();
            AppDriver.WaitFor<PTODashboardPage>();

            // Tapping a PTO type lists that type only.
            AppDriver.OnMain(() => pto.SelectedPto = pto.PTOSummaryList.First(p => p.PTOType == "Vacation"));
            var byType = Vm<PtoRequestViewModel>(AppDriver.WaitFor<PTORequestPage>());
            AppDriver.WaitUntil(() => byType.GroupListDataList.Count == 1, what: "the Vacation requests");
            Assert.Equal(new[] { "Pending" }, AppDriver.OnMain(() => byType.GroupListDataList[0].Select(p => p.Status).ToArray()));
            Assert.False(byType.IsDateFiltersVisible);
        }

        [Fact]
        public void EmployeeRequestsPtoForThreeDaysWithANote()
        {
            var c = TestCompany.Create(_server);
            var email = NewEmail("bea");
            long bea = AddEmployee(c, "Bea", "Baker", email);
            Features(c, new { PTOEnabled = "On" }, new { Vacation = 40, Sick = 16 });
            var dashboard = LogInAs(email);
            var tab = OpenTab(dashboard, "PTO");
            var pto = (PtoDashboardViewModel)AppDriver.OnMain(() => tab.BindingContext);
            AppDriver.WaitUntil(() => pto.PTOSummaryList?.Count > 0, what: "the PTO tab");

            // The new request is started through the dashboard's own add command.
            Vm<DashboardViewModel>(dashboard.Content).PTODashboardPage_AddPTOCommand.Run();
            var edit = AppDriver.WaitFor<PTOEditPage>();
            var vm = Vm<PtoEditViewModel>(edit);
            // The page is ready once four PTO types have loaded and the button reads "Request
            // PTO".
            AppDriver.WaitUntil(() => vm.PTOTypeList?.Count == 4 && vm.RequestPTO == "Request PTO", what: "the new request");
            vm.PTOTypeListCommand.Run();
            var types = AppDriver.WaitFor<DropDownPTOTypeList>();
            AppDriver.OnMain(() =>
            {
                var list = Tree(types).OfType<ListView>().First();
                // Picking Sick in the type list returns to the edit page with PTOType set.
                list.SelectedItem = list.ItemsSource.Cast<PtoTypeList>().First(t => t.PTOType == "Sick");
            });
            AppDriver.WaitUntil(() => AppDriver.Shown == edit && vm.PTOType == "Sick", what: "Sick chosen");

            // A start seven days ahead, and an end two days after it, give three days: start,
            // start+1 and start+2.
            var start = DateTime.UtcNow.Date.AddDays(7);
            var dates = AppDriver.OnMain(() => Tree(edit).OfType<DatePicker>().ToList());
            // Each date starts a fetch of the day rows; the next date waits for the last one's rows.
            AppDriver.OnMain(() => dates[0].Date = start);
            AppDriver.WaitUntil(() => vm.PTOrequestdetail.Count == 1 && TryConvert.ToDateTime(vm.PTOrequestdetail[0].RequestDate) == start, what: "the first day's row");
            AppDriver.OnMain(() => dates[1].Date = start.AddDays(2));
            AppDriver.WaitUntil(() => vm.PTOrequestdetail.Count == 3, what: "one row per day");

            // No hours per day: refused.
            TypeInto(edit, "HoursPerDay.Value", "0");
            int dialogs = Dialogs.Shown.Count;
            vm.RequestPtoCommand.Run();
            WaitDialog("Hours per day must be between 0 and 24.", dialogs);
            Assert.Empty(PtoRequests(c, bea));

            TypeInto(edit, "HoursPerDay.Value", "6");
            // The day rows show the new hours (as the screen draws them), and their entries total the request.
            AppDriver.WaitUntil(() => vm.PTOrequestdetail.All(d => d.HoursPerDay == "6"), what: "6 hours on each day");
            // Enumerating TemplatedItems builds the row cells before the total is awaited: 3 days
            // at 6 hours is 18.
            AppDriver.OnMain(() => ((ITemplatedItemsView<Cell>)One<ListView>(edit)).TemplatedItems.ToList());
            AppDriver.WaitUntil(() => vm.TotalHours == 18, what: "18 hours");
            vm.NoteToManagerCommand.Run();
            var note = AppDriver.WaitFor<PTONotePage>();
            note.Type("note", "Dentist and recovery");
            Vm<PtoNoteViewModel>(note).SaveCommand.Run();
            AppDriver.WaitUntil(() => AppDriver.Shown == edit && vm.NoteToManager == "Dentist and recovery", what: "the note to the manager");

            dialogs = Dialogs.Shown.Count;
            vm.RequestPtoCommand.Run();
            WaitDialog("PTO has been submitted for review", dialogs);
            AppDriver.WaitFor<DashboardPage>();
            var saved = PtoRequests(c, bea).Single();
            // The server holds one pending Sick request with the note and 18.00 calculated hours,
            // and its three day rows each hold 6.00.
            Assert.Equal(("Pending", "Sick", "Dentist and recovery", "18.00"), ((string)saved["Status"], (string)saved["PTOType"], (string)saved["NoteToManager"], (string)saved["CalculatedTotalHours"]));
            var details = Post(c, "api/GetPTORequest", new { PTORequestID = (long)saved["PTORequestID"], EmployeeID = bea })["Data"]["PTORequestDetail"];
            Assert.Equal(new[] { "6.00", "6.00", "6.00" }, details.Select(d => (string)d["HoursPerDay"]).ToArray());
        }

        [Fact]
        public void ManagerApprovesUndoesDeniesWithNoteAndResetsPto()
        {
            var c = TestCompany.Create(_server);
            long bea = AddEmployee(c, "Bea", "Baker");
            Features(c, new { PTOEnabled = "On" }, new { Vacation = 40 });
            // The two days start on the second day of the current pay period, so approving them
            // puts their hours on that period's time card.
            var day = PeriodStart(c).AddDays(1);
            RequestPto(c, bea, "Vacation", day, day.AddDays(1), "Pending");

            var dashboard = LogInAs(c.Email);
            TapMoreTile(dashboard, "PTO");
            var pto = Vm<PtoDashboardViewModel>(AppDriver.WaitFor<PTODashboardPage>());
            // Bea is the only employee added, so she is already chosen on the picker.
            AppDriver.WaitUntil(() => pto.PTOSummaryList?.Count > 0 && pto.SelectedEmployee?.DisplayValue == "Bea Baker", what: "Bea's balances");
            pto.ViewAllRequestsCommand.Run();
            var list = Vm<PtoRequestViewModel>(AppDriver.WaitFor<PTORequestPage>());
            AppDriver.WaitUntil(() => list.GroupListDataList.Count == 1, what: "the request");
            AppDriver.OnMain(() => list.PTORequestSelectedItem = list.GroupListDataList[0][0]);
            var edit = AppDriver.WaitFor<PTOEditPage>();
            var vm = Vm<PtoEditViewModel>(edit);
            // The Approve button's parent holds the decision buttons, and its visibility marks the
            // request as waiting for a decision.
            var decide = AppDriver.OnMain(() => (View)One<Button>(edit, b => b.Text == "Approve").Parent);
            AppDriver.WaitUntil(() => vm.Status == "Pending" && vm.PTOrequestdetail.Count == 2 && decide.IsVisible, what: "the pending request with Approve / Deny / Pending");

            int dialogs = Dialogs.Shown.Count;
            TapButton(edit, "Approve");
            WaitDialog("PTO request is now approved and timecard has been created for employee.", dialogs);
            Assert.Equal("Approved", (string)PtoRequests(c, bea).Single()["Status"]);
            // Two days at the default 8 hours give 16 hours on the time card, all of them
            // Vacation.
            Assert.Equal("16.00", (string)Totals(c, bea)["TotalHours"]);
            Assert.Equal(16d, (double)Totals(c, bea)["VacationHours"]);

            // Undo: back to pending, and the hours come off the time card.
            dialogs = Dialogs.Shown.Count;
            vm.UndoCommand.Run();
            WaitDialog("you will have to manually delete the PTO hours", dialogs);
            AppDriver.WaitUntil(() => vm.Status == "Pending", what: "pending again");
            Assert.Equal("Pending", (string)PtoRequests(c, bea).Single()["Status"]);
            // After the undo, the request is pending again and the employee has no total row at
            // all.
            Assert.Null(Totals(c, bea));

            // Denied with a note to the employee.
            vm.NoteToEmployeeCommand.Run();
            var note = AppDriver.WaitFor<PTONotePage>();
            note.Type("note", "Too many people off that week");
            Vm<PtoNoteViewModel>(note).SaveCommand.Run();
            // The note is kept on the view model, and the decision buttons show again before Deny
            // is tapped.
            AppDriver.WaitUntil(() => vm.NoteToEmployee == "Too many people off that week" && decide.IsVisible, what: "the note to the employee");
            dialogs = Dialogs.Shown.Count;
            TapButton(edit, "Deny");
            WaitDialog("PTO request has been denied.", dialogs);
            var denied = PtoRequests(c, bea).Single();
            // The server keeps the Denied status together with the note to the employee.
            Assert.Equal(("Denied", "Too many people off that week"), ((string)denied["Status"], (string)denied["NoteToEmployee"]));

            // Set back to pending.
            vm.UndoCommand.Run();
            AppDriver.WaitUntil(() => vm.Status == "Pending", what: "pending once more");
            Assert.Equal("Pending", (string)PtoRequests(c, bea).Single()["Status"]);
        }

        [Fact]
        public void ScheduleListsAnEmployeesShiftsByPeriodAndLinksToTheWebSite()
        {
            var c = TestCompany.Create(_server);
            long ann = AddEmployee(c, "Ann", "Able");
            long bea = AddEmployee(c, "Bea", "Baker");
            var week = ScheduleWeekStart(c);
            // Ann gets 9:00 to 17:00 shifts on the second and third days of the current week and
            // Bea one on the fourth, all seeded through the test endpoint.
            foreach (var (emp, offset) in new[] { (ann, 1), (ann, 2), (bea, 3) })
                Assert.True((bool)Post(c, "/test/shift", new { EmployeeID = emp, Start = week.AddDays(offset).AddHours(9).ToString("M/d/yyyy h:mm tt", Inv), End = week.AddDays(offset).AddHours(17).ToString("M/d/yyyy h:mm tt", Inv), Notes = "Front desk" })["Success"]);

            var dashboard = LogInAs(c.Email);
            TapMoreTile(dashboard, "Schedule");
            var page = AppDriver.WaitFor<SchedulePage>();
            var vm = Vm<ScheduleViewModel>(page);
            AppDriver.WaitUntil(() => vm.Employee?.Count == 2 && vm.ScheduleRangeList != null, what: "the schedule pickers");
            // No employee is chosen when the page opens.
            Assert.Equal("Please Select", vm.EmployeeName);

            vm.EmployeeCommand.Run();
            PickFromDropDown("Ann Able");
            // Picking Ann lists her two shifts only, none of Bea's.
            AppDriver.WaitUntil(() => vm.ScheduleList?.Count == 2, what: "Ann's shifts");
            Assert.All(AppDriver.OnMain(() => vm.ScheduleList.ToList()), s => Assert.Equal("Ann Able", s.EmployeeName));

            // The next week has none.
            vm.PeriodListCommand.Run();
            // Periods are listed as "start thru end" in M/d/yyyy; the next week runs from day 7 to
            // day 13 after this week's start.
            PickFromDropDown($"{week.AddDays(7).ToString("M/d/yyyy", Inv)} thru {week.AddDays(13).ToString("M/d/yyyy", Inv)}");
            AppDriver.WaitUntil(() => vm.ScheduleList?.Count == 0 && vm.MonthName == "NO PUBLISHED SCHEDULES", what: "the empty week");

            // Creating shifts is done on the web site, through the sign-on shortcut.
            Assert.True(vm.IsLaunchInBrowserLinksVisible);
            int opened = Xamarin.Essentials.Launcher.Opened.Count;
            // The link opens through Xamarin.Essentials Launcher. Its count of opened URIs shows
            // the browser call, and the last URI must carry a sign-on shortcut query.
            vm.LaunchInBrowserCommand.Run(Interfaces.LaunchEventKey.CreateShifts);
            AppDriver.WaitUntil(() => Xamarin.Essentials.Launcher.Opened.Count > opened, what: "the browser");
            Assert.Contains("sign-on-shortcut?soscid=", Xamarin.Essentials.Launcher.Opened.Last().ToString());
        }

        [Fact]
        public void AnEmployeeSeesOnlyTheirOwnTimeCardsAndPersonalSchedule()
        {
            var c = TestCompany.Create(_server);
            var email = NewEmail("bea");
            long ann = AddEmployee(c, "Ann", "Able");
            long bea = AddEmployee(c, "Bea", "Baker", email);
            var day = PeriodStart(c);
            Punch(c, ann, day.AddHours(8), day.AddHours(12));
            // Ann works 8:00 to 12:00 and Bea 9:00 to 11:00, so Bea's own row must total 2 hours.
            Punch(c, bea, day.AddHours(9), day.AddHours(11));
            // With PunchSiteSchedule set to Personal, the schedule Bea sees lists only her own
            // shift.
            Features(c, new { PunchSiteSchedule = "Personal" });
            var week = ScheduleWeekStart(c);
            Post(c, "/test/shift", new { EmployeeID = ann, Start = week.AddDays(1).AddHours(9).ToString("M/d/yyyy h:mm tt", Inv), End = week.AddDays(1).AddHours(17).ToString("M/d/yyyy h:mm tt", Inv) });
            Post(c, "/test/shift", new { EmployeeID = bea, Start = week.AddDays(2).AddHours(9).ToString("M/d/yyyy h:mm tt", Inv), End = week.AddDays(2).AddHours(13).ToString("M/d/yyyy h:mm tt", Inv) });

            var dashboard = LogInAs(email);
            // An employee gets no Timecards tab on the dashboard and reaches time cards through
            // the More tile instead.
            Assert.DoesNotContain("Timecards", AppDriver.OnMain(() => Tabs(dashboard).Items.Select(i => i.Title).ToList()));
            TapMoreTile(dashboard, "Timecards");
            var summary = Vm<TimeCardSummaryViewModel>(AppDriver.WaitFor<TimeCardSummaryPage>());
            AppDriver.WaitUntil(() => summary.SummaryList.Count == 1, what: "Bea's own row");
            Assert.Equal(("Bea Baker", 2f), AppDriver.OnMain(() => (summary.SummaryList[0].LongName, summary.SummaryList[0].TotalSum)));
            summary.BackCommand.Run();
            AppDriver.WaitFor<DashboardPage>();

            TapMoreTile(dashboard, "Schedule");
            var schedule = Vm<ScheduleViewModel>(AppDriver.WaitFor<SchedulePage>());
            AppDriver.WaitUntil(() => schedule.ScheduleList?.Count == 1, what: "Bea's shift");
            Assert.Equal("Bea Baker", AppDriver.OnMain(() => schedule.ScheduleList[0].EmployeeName));
            // Bea has neither the access flag nor the browser links that the manager's schedule
            // shows.
            Assert.False(schedule.IsAccesible);
            Assert.False(schedule.IsLaunchInBrowserLinksVisible);
        }

        [Fact]
        public void WithoutManualEntryAnEmployeeHasNoAddHoursAndNoNewTimeCardEntry()
        {
            var c = TestCompany.Create(_server);
            var email = NewEmail("bea");
            AddEmployee(c, "Bea", "Baker", email);
            // With manual entry off, the Add Hours tile is gone and the summary page's + stays
            // hidden.
            Features(c, new { EmployeeAllowManualTimeEntry = "Off" });

            var dashboard = LogInAs(email);
            var tiles = MoreTiles(dashboard);
            Assert.Contains("Timecards", tiles);
            Assert.DoesNotContain("Add Hours", tiles);
            TapMoreTile(dashboard, "Timecards");
            var page = AppDriver.WaitFor<TimeCardSummaryPage>();
            var summary = Vm<TimeCardSummaryViewModel>(page);
            Assert.False(summary.IsAddTimeCardEntryVisible);
            // This lookup has no visibility filter, so it finds the + even when hidden and then
            // checks that it is not visible.
            Assert.False(One<ImageButton>(page, b => (b.Source as FileImageSource)?.File == "plus_080808.png").IsVisible);
        }

        [Fact]
        public void PtoDatesDragEachOtherAndTheDaysFollowTheRange()
        {
            var c = TestCompany.Create(_server);
            var email = NewEmail("bea");
            AddEmployee(c, "Bea", "Baker", email);
            Features(c, new { PTOEnabled = "On" }, new { Vacation = 40 });
            var dashboard = LogInAs(email);
            var tab = OpenTab(dashboard, "PTO");
            var pto = (PtoDashboardViewModel)AppDriver.OnMain(() => tab.BindingContext);
            AppDriver.WaitUntil(() => pto.PTOSummaryList?.Count > 0, what: "the PTO tab");
            pto.AddPTOCommand.Run();
            var edit = AppDriver.WaitFor<PTOEditPage>();
            var vm = Vm<PtoEditViewModel>(edit);
            AppDriver.WaitUntil(() => vm.PTOTypeList?.Count > 0, what: "the new request");
            var start = DateTime.UtcNow.Date.AddDays(10);
            var dates = AppDriver.OnMain(() => Tree(edit).OfType<DatePicker>().ToList());

            // A start after the end pulls the end along; an end before the start pulls the start back.
            AppDriver.OnMain(() => dates[0].Date = start);
            // A start ten days ahead, after the current end, pulls ThruDate to the same day, which
            // leaves one day row.
            AppDriver.WaitUntil(() => vm.ThruDate == start && vm.PTOrequestdetail.Count == 1, what: "the end following the start");
            AppDriver.OnMain(() => dates[1].Date = start.AddDays(3));
            // An end three days after the start gives four day rows, since both ends count.
            AppDriver.WaitUntil(() => vm.PTOrequestdetail.Count == 4, what: "four days");
            AppDriver.OnMain(() => dates[1].Date = start.AddDays(-1));
            // An end one day before the start moves FromDate back to that day, again leaving one
            // row.
            AppDriver.WaitUntil(() => vm.FromDate == start.AddDays(-1) && vm.PTOrequestdetail.Count == 1, what: "the start following the end");
        }
    }
}
