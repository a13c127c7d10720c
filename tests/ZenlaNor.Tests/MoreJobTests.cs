/*
 * Tests of the More tab's menu and the web links the app opens, run against the test server, where
 * each test creates its own company and logs in through the login page. Expected links are read
 * from the Android project's settings.xml, found by walking up from the test binaries to the
 * folder holding the solution file. The constructor sets default dialog answers: alerts with an
 * accept button are accepted and action sheets are cancelled, unless a test overrides this.
 * Launcher.Opened and Dialogs.Shown are read by position, so tests count their entries before an
 * action and read what was added after it. Server-side effects are checked through the test
 * endpoints for account features and the event log.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.TabView;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using ZenlaNor.Helpers;
using ZenlaNor.Services;
using ZenlaNor.ViewModels;
using ZenlaNor.ViewModels.More;
using ZenlaNor.ViewModels.Popups;
using ZenlaNor.Views;
using ZenlaNor.Views.Payroll;
using ZenlaNor.Views.Popups;

namespace ZenlaNor.Tests
{
    /// <summary>The More menu and web links: help, sign-on shortcut, web-only features, log out, app update, free plan, merged users, payroll.</summary>
    [Collection("app")]
    public class MoreJobTests
    {
        /// <summary>
        /// A static field loaded the first time the class is used. If the file or its root fails to
        /// load, every test in the class fails.
        /// </summary>
        private static readonly XElement Settings = XDocument.Load(Path.Combine(RepoRoot(), "003_ZenlaNorDroid", "src", "Configurations", "settings.xml")).Root;

        private readonly ServerFixture _server;

        /// <summary>
        /// Dialogs.AlertAnswer and ActionSheetAnswer are static, so each test starts from these
        /// defaults. Some tests replace them later.
        /// </summary>
        public MoreJobTests(ServerFixture server)
        {
            _server = server;
            AppDriver.OnMain(() =>
            {
                Dialogs.AlertAnswer = args => args.Accept != null;
                Dialogs.ActionSheetAnswer = args => args.Cancel;
            });
        }

        /// <summary>
        /// Walks up parent folders until one holds the solution file. The first step only drops
        /// BaseDirectory's trailing separator. Past the drive root GetDirectoryName returns null,
        /// so Path.Combine throws rather than looping.
        /// </summary>
        private static string RepoRoot()
        {
            var root = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "ZenlaNor.sln")))
                root = Path.GetDirectoryName(root);
            return root;
        }

        /// <summary>
        /// Element returns null for a missing key, so an unknown key throws here instead of
        /// returning an empty link.
        /// </summary>
        private static string Config(string key) => Settings.Element(key).Value;

        /// <summary>The sign-on shortcut link the service builds for an app page: the auth URL with a fresh shortcut id.</summary>
        private static string ShortcutPattern(string configKey) =>
            "^" + Regex.Escape(Config("BaseAuthUrl") + "?soscid=") + "[0-9a-f]{32}" + Regex.Escape("&returnurl=" + Config(configKey)) + "$";

        /// <summary>
        /// Writes account features on the server through the test endpoint, which sets up prompts
        /// such as the update and upgrade popups.
        /// </summary>
        private JObject Features(TestCompany company, object features)
            => _server.Post("test/account-features", new { AccountID = company.AccountId, AccountKey = company.AccountKey, Features = features });

        /// <summary>
        /// The titles of the account's logged events, read again on every call so waits can poll
        /// for new entries.
        /// </summary>
        private List<string> EventTitles(TestCompany company)
            => _server.Post("test/event-log", new { AccountID = company.AccountId, AccountKey = company.AccountKey })["Data"].Select(e => (string)e["Title"]).ToList();

        private long SaveEmployee(TestCompany company, string first, string last, string email = "", string password = "")
        {
            // A random 8-character employee number marks the new employee so it can be found again
            // in the full list.
            var number = Guid.NewGuid().ToString("N").Substring(0, 8);
            // fldEmployeeID "-1" asks for a new employee. The request must report Success.
            Assert.True((bool)_server.Post("api/SaveEmployee", new
            {
                AccountID = company.AccountId, AccountKey = company.AccountKey, fldEmployeeID = "-1", fldEmployeeFirstName = first,
                fldEmployeeLastName = last, fldEmailAddress = email, fldPassword = password, fldEmployeenumber = number,
            })["Success"]);
            var list = (JArray)_server.Post("api/GetAllEmployees", new { AccountID = company.AccountId, AccountKey = company.AccountKey })["Data"]["EmployeeList"];
            // First throws if no employee in the list carries the generated number.
            return (long)list.First(e => (string)e["EmployeeNumber"] == number)["EmployeeID"];
        }

        /// <summary>Starts the app as a returning user and logs in on the login page with any login.</summary>
        private static DashboardPage LogIn(string email, string password)
        {
            // The first launch does not keep data, the second does. Setting UserHasLoggedIn
            // between them makes the app start as a returning user and open the login page.
            AppDriver.Launch();
            SettingHelper.UserHasLoggedIn = bool.TrueString;
            AppDriver.Launch(keepData: true);
            var login = AppDriver.WaitFor<SignupLoginPage>();
            // the page's own sign-in of a stored session runs first (there is none on a fresh install)
            AppDriver.WaitUntil(() => SettingHelper.OneTimeRefresh && !((SignupLoginViewModel)((BindableObject)login).BindingContext).IsLoading, what: "the stored-session check");
            login.Type("loginEmail", email);
            login.Type("loginPassword", password);
            login.Tap("loginButton");
            // Returns only once the dashboard's settings are loaded, so any prompt they trigger
            // may already be open.
            return WaitForDashboard();
        }

        /// <summary>The dashboard once its app settings are loaded (and any prompt they ask for is open).</summary>
        private static DashboardPage WaitForDashboard()
        {
            DashboardPage page = null;
            // page is assigned inside the condition, so the dashboard that satisfied it is
            // returned. A non-null ChatHubUrl is taken as the sign that the settings have arrived.
            AppDriver.WaitUntil(() => (page = App.GetCurrentPage(Application.Current.MainPage) as DashboardPage) != null
                && ((DashboardViewModel)page.Content.BindingContext).AppSettings.ChatHubUrl != null, what: "the dashboard with its settings");
            return page;
        }

        private static T WaitForPopup<T>() where T : PopupPage => AppDriver.WaitFor<T>();

        private static DashboardViewModel Vm(DashboardPage page) => AppDriver.OnMain(() => (DashboardViewModel)page.Content.BindingContext);

        private static IEnumerable<Element> Walk(Element e)
        {
            yield return e;
            foreach (var child in ((IElementController)e).LogicalChildren)
                foreach (var d in Walk(child))
                    yield return d;
        }

        /// <summary>
        /// ToList forces the lazy walk and the filter to finish inside the main-thread call.
        /// </summary>
        private static List<T> Find<T>(Element root, Func<T, bool> match = null) where T : Element
            => AppDriver.OnMain(() => Walk(root).OfType<T>().Where(x => match == null || match(x)).ToList());

        private static void TapButton(Element root, string text)
        {
            // First throws if no button under root has this text.
            var button = Find<Button>(root, b => b.Text == text).First();
            AppDriver.OnMain(() => ((IButtonController)button).SendClicked());
        }

        /// <summary>Taps the label (or its parent) carrying a tap gesture, as a finger on the text does.</summary>
        private static void TapLabel(Element root, string text)
        {
            // Matches either plain text or formatted text shown as a string.
            var label = Find<Label>(root, l => l.Text == text || l.FormattedText?.ToString() == text).First();
            AppDriver.OnMain(() =>
            {
                View view = label;
                // Climbs to the nearest ancestor with a tap recognizer, since the gesture may sit
                // on a container rather than on the label.
                while (!view.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
                    view = (View)view.Parent;
                view.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(view);
            });
        }

        /// <summary>
        /// Visible only if the view and every VisualElement ancestor are visible. The loop stops at
        /// the first parent that is not a VisualElement, including null.
        /// </summary>
        private static bool IsVisible(VisualElement view) => AppDriver.OnMain(() =>
        {
            for (Element e = view; e is VisualElement v; e = e.Parent)
                if (!v.IsVisible)
                    return false;
            return true;
        });

        /// <summary>Taps the More tab and returns its content (tiles and buttons) once the tiles are built.</summary>
        private static View OpenMore(DashboardPage page)
        {
            var tab = AppDriver.OnMain(() => Vm(page).DashboardItems.First(t => t.Title == "More"));
            AppDriver.OnMain(() => Walk(page).OfType<SfTabView>().First().NotifyTabItemTapped(tab));
            // The tab counts as open once it is current and its left tile list has items.
            AppDriver.WaitUntil(() => Vm(page).CurrentPageTitle == "More" && ((MoreViewModel)tab.Content.BindingContext).MenuItemsLeft.Count > 0, what: "the More tab");
            return AppDriver.OnMain(() => tab.Content);
        }

        /// <summary>
        /// Tile titles from the left column, then the right.
        /// </summary>
        private static List<string> Tiles(View more) => AppDriver.OnMain(() =>
        {
            var vm = (MoreViewModel)more.BindingContext;
            return vm.MenuItemsLeft.Concat(vm.MenuItemsRight).Select(i => i.PageTitle).ToList();
        });

        /// <summary>
        /// Searches every list in the tab. It throws if no list holds a tile with that title.
        /// </summary>
        private static void TapTile(View more, string title) => AppDriver.OnMain(() =>
        {
            foreach (var list in Walk(more).OfType<SfListView>())
            {
                var item = ((IEnumerable<object>)list.ItemsSource).OfType<MoreMenuItem>().FirstOrDefault(i => i.PageTitle == title);
                if (item != null)
                {
                    list.NotifyItemTapped(item);
                    return;
                }
            }
            throw new InvalidOperationException("No tile " + title);
        });

        /// <summary>Runs an action and returns the one URI the app opened because of it.</summary>
        private static string Opens(Action action)
        {
            // Returns the first URI opened after the action by indexing at the count taken before
            // it, so later opens are ignored. OriginalString gives the link as the app built it.
            int before = Launcher.Opened.Count;
            action();
            AppDriver.WaitUntil(() => Launcher.Opened.Count > before, what: "a link to open");
            return Launcher.Opened[before].OriginalString;
        }

        // ---- Help and links

        [Fact]
        public void Help_TheHelpSheetAboutUsContactUsAndTheLoginPageOpenTheirLinks()
        {
            var company = TestCompany.Create(_server);
            var more = OpenMore(LogIn(company.Email, company.Password));

            // The sheet's answer picks the demo entry by its text.
            AppDriver.OnMain(() => Dialogs.ActionSheetAnswer = args => "Request A Demo");
            Assert.Equal(Config("RequestDemoUrl"), Opens(() => TapButton(more, "Help")));
            // Dialogs.Shown records an action sheet as its title, a colon, and its buttons joined
            // by commas.
            Assert.Contains(Dialogs.Shown, d => d.StartsWith("Help: Questions? 555-010-0199, Contact Us, Help Directory, Webinars, Request A Demo"));
            AppDriver.OnMain(() => Dialogs.ActionSheetAnswer = args => "Questions? 555-010-0199");
            // Choosing the phone entry opens a tel: URI holding the digits only, with the dashes
            // removed.
            Assert.Equal("tel:5550100199", Opens(() => TapButton(more, "Help")));

            TapButton(more, "About Us");
            var about = WaitForPopup<AboutUsPopup>();
            // The Privacy Policy label in the popup opens the URL taken from settings.xml.
            Assert.Equal(Config("PrivacyPolicyUrl"), Opens(() => TapLabel(about, "Privacy Policy")));
            TapButton(about, "Back");
            AppDriver.WaitFor<DashboardPage>();

            AppDriver.OnMain(() => Dialogs.ActionSheetAnswer = args => "Contact Us");
            TapButton(more, "Help");
            var contact = AppDriver.WaitFor<ContactUsPage>();
            // With the sheet answered Contact Us, the help button opens the contact page, and its
            // review button opens the store link.
            Assert.Equal(Config("AndroidAppReviewUrl"), Opens(() => contact.Tap("reviewUsButton")));

            // Relaunched as a returning user to reach the login page. Its two links are compared
            // with fixed addresses, not with settings.xml.
            AppDriver.Launch();
            SettingHelper.UserHasLoggedIn = bool.TrueString;
            AppDriver.Launch(keepData: true);
            var login = AppDriver.WaitFor<SignupLoginPage>();
            Assert.Equal("https://www.shiftapp.example/privacy-policy.aspx", Opens(() => TapLabel(login, "Privacy Policy")));
            Assert.Equal("https://www.shiftapp.example/terms-of-service.aspx", Opens(() => TapLabel(login, "Terms of Service")));
        }

        [Fact]
        public void Help_AnEmployeeHasNoHelpButtonAndCancellingTheSheetOpensNothing()
        {
            var company = TestCompany.Create(_server);
            var more = OpenMore(LogIn(company.Email, company.Password));
            // Counted before the tap: the default sheet answer is Cancel, so nothing new may open.
            int opened = Launcher.Opened.Count;
            TapButton(more, "Help");
            AppDriver.WaitUntil(() => Dialogs.Shown.Any(d => d.StartsWith("Help: ")), what: "the help sheet");
            Assert.Equal(opened, Launcher.Opened.Count);

            // A unique email each run, so the employee login never clashes with an earlier one.
            var email = $"erin-{Guid.NewGuid():N}@corp.example";
            SaveEmployee(company, "Erin", "Employee", email, "Worker12");
            more = OpenMore(LogIn(email, "Worker12"));
            // The Help button exists for an employee but is hidden.
            Assert.False(IsVisible(Find<Button>(more, b => b.Text == "Help").First()));
            Assert.DoesNotContain("Employees", Tiles(more));
        }

        // ---- Open the web app

        [Fact]
        public void LaunchInBrowser_OpensTheLoginUrlWithANewSignOnShortcut()
        {
            var company = TestCompany.Create(_server);
            var more = OpenMore(LogIn(company.Email, company.Password));
            var first = Opens(() => TapButton(more, "Open ZenlaNor in Browser"));
            // A fresh shortcut id of 32 lowercase hex digits follows the login URL.
            Assert.Matches("^" + Regex.Escape(Config("ZenlaNorLoginUrl") + "?signonshortcut=") + "[0-9a-f]{32}$", first);
            // A second tap yields a different link, so each open gets a new shortcut.
            Assert.NotEqual(first, Opens(() => TapButton(more, "Open ZenlaNor in Browser")));
        }

        [Fact]
        public void LaunchInBrowser_AnEmployeeSeesNoButtonAndGetsThePlainLoginUrl()
        {
            var company = TestCompany.Create(_server);
            var email = $"evan-{Guid.NewGuid():N}@corp.example";
            SaveEmployee(company, "Evan", "Employee", email, "Worker12");
            var more = OpenMore(LogIn(email, "Worker12"));
            var button = Find<Button>(more, b => b.Text == "Open ZenlaNor in Browser").First();
            Assert.False(IsVisible(button));
            // Running the hidden button's command opens the plain login URL with no shortcut.
            Assert.Equal(Config("ZenlaNorLoginUrl"), Opens(() => button.Command.Run()));
        }

        // ---- Web-only features

        [Fact]
        public void WebOnlyFeatures_EachLinkOpensItsPageThroughTheShortcutAndIsLogged()
        {
            var company = TestCompany.Create(_server);
            var dashboard = LogIn(company.Email, company.Password);
            var more = OpenMore(dashboard);
            TapButton(more, "Change Password");
            var settings = AppDriver.WaitFor<AccountSettingsPage>();
            // Waits until the browser links are visible before tapping them.
            AppDriver.WaitUntil(() => Find<Label>(settings, l => l.Text == "Renew PTO on browser").Any(IsVisible), what: "the browser links");

            // Each entry pairs the label text with its settings.xml key and the event title the
            // server should log.
            var links = new[]
            {
                ("View PTO calendar on browser", "PTOCalendarUrl", "Clicked View PTO Calendar on browser"),
                ("Renew PTO on browser", "RenewPTOUrl", "Clicked Renew PTO on browser"),
                ("Add holidays on browser", "AddHolidaysUrl", "Clicked Add Holidays on browser"),
                ("Add mileage & more on browser", "EmployeeListUrl", "Clicked Add mileage & more on browser"),
                ("More breaks options on browser", "FixedScheduleUrl", "Clicked More breaks options on browser"),
            };
            foreach (var (text, key, _) in links)
                Assert.Matches(ShortcutPattern(key), Opens(() => TapLabel(settings, text)));
            // The event log is written on the server, so all five titles are polled for rather
            // than asserted at once.
            AppDriver.WaitUntil(() => links.All(l => EventTitles(company).Contains(l.Item3)), what: "the logged clicks");

            // The page's first ImageButton is taken as its back control, and its command is run.
            AppDriver.OnMain(() => Find<ImageButton>(settings).First().Command.Execute(null));
            AppDriver.WaitFor<DashboardPage>();
            TapButton(more, "Settings");
            var manage = AppDriver.WaitFor<ManageSettingsPage>();
            // Closing the account from the settings page uses a shortcut link and logs its own
            // event.
            Assert.Matches(ShortcutPattern("ZenlaNorCloseAccountUrl"), Opens(() => TapLabel(manage, "Close Account")));
            AppDriver.WaitUntil(() => EventTitles(company).Contains("Clicked Close Account on browser"), what: "the logged close-account click");
        }

        [Fact]
        public void WebOnlyFeatures_EveryLaunchKeyNamesAPageThatSettingsXmlHolds()
        {
            foreach (var mapping in LaunchEventMappings.Mappings)
            {
                // Each mapping's key must equal the key stored in its value, and each config URL
                // must start with the app host's https prefix.
                Assert.Equal(mapping.Key, mapping.Value.Key);
                Assert.StartsWith("https://app.", Config(mapping.Value.ConfigKey));
                Assert.StartsWith("Clicked ", mapping.Value.EventMessage);
            }
            // The mapping count must be one less than the enum's value count.
            Assert.Equal(Enum.GetValues(typeof(ZenlaNor.Interfaces.LaunchEventKey)).Length - 1, LaunchEventMappings.Mappings.Count);
        }

        // ---- Log out

        [Fact]
        public void Logout_ClearsTheSessionOpensTheLoginPageAndTheNextStartDoesNotLogIn()
        {
            var company = TestCompany.Create(_server);
            var more = OpenMore(LogIn(company.Email, company.Password));
            // The push registration is awaited so that a real id and token exist before logout.
            AppDriver.WaitUntil(() => !string.IsNullOrEmpty(SettingHelper.PushRegistrationId), what: "the push registration");
            var registration = SettingHelper.PushRegistrationId;
            var token = SettingHelper.PushToken;

            TapButton(more, "Logout");
            var login = AppDriver.WaitFor<SignupLoginPage>();
            // Logout asks first. The alert has an empty title, and the default answer accepts it.
            Assert.Contains(Dialogs.Shown, d => d == ": Sign out of the app?");
            Assert.Null(SettingHelper.SessionData);
            Assert.Null(SettingHelper.AccountAuthData);
            // Asked again with the same push token, the server returns a different registration id
            // than the one held before logout.
            Assert.NotEqual(registration, (string)_server.Post("api/GetPushRegistrationIdOrRequestNewOne",
                new { AccountID = company.AccountId, AccountKey = company.AccountKey, Handle = token })["Data"]["RegistrationID"]);

            // Restarted with the data kept, the app must stay on the login page without signing
            // in.
            AppDriver.Launch(keepData: true);
            login = AppDriver.WaitFor<SignupLoginPage>();
            AppDriver.WaitUntil(() => !((SignupLoginViewModel)((BindableObject)login).BindingContext).IsLoading, what: "the login page to settle");
            Assert.IsType<SignupLoginPage>(AppDriver.Shown);
            Assert.Null(SettingHelper.AccountAuthData);
        }

        [Fact]
        public void Logout_AnsweringNoKeepsTheUserSignedIn()
        {
            var company = TestCompany.Create(_server);
            var dashboard = LogIn(company.Email, company.Password);
            var more = OpenMore(dashboard);
            // Answering the sign-out question with no.
            AppDriver.OnMain(() => Dialogs.AlertAnswer = args => false);
            int dialogs = Dialogs.Shown.Count;
            TapButton(more, "Logout");
            AppDriver.WaitUntil(() => Dialogs.Shown.Count > dialogs, what: "the sign-out question");
            // The same dashboard stays shown and the session still holds the company email.
            Assert.Same(dashboard, AppDriver.Shown);
            Assert.Equal(company.Email, SettingHelper.SessionData.Email);
        }

        // ---- App update

        [Fact]
        public void AppUpdate_RecommendedShowsTheUpdatePopupWhoseButtonOpensTheStore()
        {
            var company = TestCompany.Create(_server);
            Features(company, new { ForceAppUpdateStatus = "recommended" });
            LogIn(company.Email, company.Password);
            // A recommended update shows the popup with a visible Skip label.
            var popup = WaitForPopup<UpdateAppPopup>();
            Assert.Contains(Find<Label>(popup), l => l.Text == "A new version is available");
            Assert.True(IsVisible(Find<Label>(popup, l => l.Text == "Skip").Single()));
            Assert.Equal(Config("AndroidAppReviewUrl"), Opens(() => TapButton(popup, "Update")));
            AppDriver.WaitFor<DashboardPage>();
        }

        [Fact]
        public void AppUpdate_RecommendedCanBeSkippedButRequiredCannotBeDismissed()
        {
            var company = TestCompany.Create(_server);
            Features(company, new { ForceAppUpdateStatus = "recommended" });
            LogIn(company.Email, company.Password);
            TapLabel(WaitForPopup<UpdateAppPopup>(), "Skip");
            AppDriver.WaitFor<DashboardPage>();

            Features(company, new { ForceAppUpdateStatus = "required" });
            LogIn(company.Email, company.Password);
            var popup = WaitForPopup<UpdateAppPopup>();
            Assert.False(IsVisible(Find<Label>(popup, l => l.Text == "Skip").Single()));
            // Back and background taps must not close a required update popup. The Update button
            // still opens the store and the popup stays shown.
            AppDriver.OnMain(() => popup.SendBackButtonPressed());
            AppDriver.OnMain(() => popup.SendBackgroundClick());
            Assert.Equal(Config("AndroidAppReviewUrl"), Opens(() => TapButton(popup, "Update")));
            Assert.Same(popup, AppDriver.Shown);

            // An empty status means no update prompt, so the dashboard shows directly.
            Features(company, new { ForceAppUpdateStatus = "" });
            LogIn(company.Email, company.Password);
            Assert.IsType<DashboardPage>(AppDriver.Shown);
        }

        // ---- Free-plan upgrade prompt

        [Fact]
        public void FreePlan_UpgradePromptOpensBillingAndCloseAccountAndThePlanStaysUnpaid()
        {
            var company = TestCompany.Create(_server);
            Features(company, new { ShouldShowFreeAccountUpgradeDialog = "On" });
            LogIn(company.Email, company.Password);
            var popup = WaitForPopup<FreeAccountUpgradePopup>();
            // Matched by prefix, since the label goes on past this sentence.
            Assert.Contains(Find<Label>(popup), l => l.Text?.StartsWith("The free version of ZenlaNor covers up to 2 active employees") == true);

            Assert.Matches(ShortcutPattern("BillingInfoUrl"), Opens(() => TapButton(popup, "Update Billing Information")));
            Assert.Matches(ShortcutPattern("ZenlaNorCloseAccountUrl"), Opens(() => TapButton(popup, "Close Account")));
            // Intersect counts distinct titles, so 2 means both clicks are logged.
            AppDriver.WaitUntil(() => EventTitles(company).Intersect(new[] { "Clicked Update billing info on browser", "Clicked Close Account on browser" }).Count() == 2, what: "the logged clicks");
            TapLabel(popup, "Remind Me");
            AppDriver.WaitFor<DashboardPage>();

            // The login endpoint shows no billing method on file and a payment mode of None after
            // the prompt's links were used.
            var auth = _server.Post("api/AccountLogin", new { EmailAddress = company.Email, Password = company.Password })["Data"][0];
            Assert.False((bool)auth["HasBillingMethodOnFile"]);
            Assert.Equal("None", (string)auth["AccountPaymentMode"]);
        }

        [Fact]
        public void FreePlan_MoreThanTwoActiveEmployeesAskForTheUpgradeAndAnUnskippablePromptStays()
        {
            var company = TestCompany.Create(_server);
            // Three employees plus the owner put the account above two active employees.
            for (int i = 0; i < 3; i++)
                SaveEmployee(company, "Staff" + i, "Member");
            Features(company, new { IsFreeAccountUpgradeDialogSkippable = "Off" });
            LogIn(company.Email, company.Password);
            var popup = WaitForPopup<FreeAccountUpgradePopup>();
            // With skipping off, Remind Me is hidden, and back and background taps leave the popup
            // shown.
            Assert.False(IsVisible(Find<Label>(popup, l => l.Text == "Remind Me").Single()));
            AppDriver.OnMain(() => popup.SendBackButtonPressed());
            AppDriver.OnMain(() => popup.SendBackgroundClick());
            Assert.Same(popup, AppDriver.Shown);
        }

        // ---- Merged-users report

        [Fact]
        public void MergedUsers_TheReportListsThemAndEditOpensTheMergedUsersSettings()
        {
            // The static skip flag outlives a test, so it is reset before the report is expected.
            App.UserConsolidationSummarySkipped = false;
            var company = TestCompany.Create(_server);
            // An employee saved with the owner's email is what the report lists as merged with the
            // owner.
            SaveEmployee(company, "Olivia", "Smith", company.Email);
            LogIn(company.Email, company.Password);
            var popup = WaitForPopup<UserConsolidationReport>();
            AppDriver.WaitUntil(() => Find<Button>(popup, b => b.Text == "Edit").Any(), what: "the merged users");
            // Each label's formatted text, or its plain text, joined so the assertions can match
            // across labels.
            var text = string.Join("\n", Find<Label>(popup).Select(l => AppDriver.OnMain(() => l.FormattedText?.ToString() ?? l.Text)));
            Assert.Contains("1 ) Olive Owner, Owner, " + company.Email + " was merged with the following users:", text);
            Assert.Contains("Original Name: Olivia Smith", text);
            Assert.Contains("Updated Name: Olive Owner", text);

            TapButton(popup, "Edit");
            var settings = AppDriver.WaitFor<EmployeeSettingsPage>();
            AppDriver.WaitUntil(() => ((EmployeeSettingsViewModel)((BindableObject)settings).BindingContext).FirstName.Value == "Olivia", what: "the merged employee's settings");
            // After Edit, the popup is gone from the popup stack and the merged employee's
            // settings page shows.
            Assert.Empty(AppDriver.OnMain(() => PopupNavigation.Instance.PopupStack));
        }

        [Fact]
        public void MergedUsers_SkipHidesItForTheSessionAndDismissHidesItForGoodAndIsLogged()
        {
            App.UserConsolidationSummarySkipped = false;
            var company = TestCompany.Create(_server);
            SaveEmployee(company, "Olivia", "Smith", company.Email);
            LogIn(company.Email, company.Password);
            // Skip sets the static flag and shows the dashboard.
            TapButton(WaitForPopup<UserConsolidationReport>(), "Skip");
            AppDriver.WaitFor<DashboardPage>();
            Assert.True(App.UserConsolidationSummarySkipped);

            // Clearing the flag makes the next start behave like a new session, so the report
            // shows again.
            App.UserConsolidationSummarySkipped = false;
            // Rejects only the permanent-dismiss confirmation, so the first Dismiss does nothing.
            AppDriver.OnMain(() => Dialogs.AlertAnswer = args => args.Message != "Are you sure you want to permanently dismiss?");
            var popup = WaitForPopupAfterRestart();
            TapButton(popup, "Dismiss");
            AppDriver.WaitUntil(() => Dialogs.Shown.LastOrDefault() == ": Are you sure you want to permanently dismiss?", what: "the dismiss question");
            Assert.Same(popup, AppDriver.Shown);

            // Accepting the confirmation stores the hidden flag and logs the dismissal on the
            // server.
            AppDriver.OnMain(() => Dialogs.AlertAnswer = args => args.Accept != null);
            TapButton(popup, "Dismiss");
            AppDriver.WaitFor<DashboardPage>();
            Assert.Equal("True", SettingHelper.IsUserConsolidationHidden);
            AppDriver.WaitUntil(() => EventTitles(company).Contains("Dismissed UC Summary - Mobile App"), what: "the logged dismissal");

            // A restart with the data kept goes straight to the dashboard with no report.
            AppDriver.Launch(keepData: true);
            WaitForDashboard();
            Assert.IsType<DashboardPage>(AppDriver.Shown);
        }

        /// <summary>The app started again by the returning user (it logs in by itself) until the report shows.</summary>
        private static UserConsolidationReport WaitForPopupAfterRestart()
        {
            // Relaunched with the data kept: the stored session signs in by itself, with no login
            // page.
            AppDriver.Launch(keepData: true);
            return WaitForPopup<UserConsolidationReport>();
        }

        // ---- Payroll page

        [Fact]
        public void Payroll_ThePayrollTileLoadsTheEmployeeSiteThroughTheSignOnShortcut()
        {
            var company = TestCompany.Create(_server);
            Features(company, new { IsPayrollEnabled = "On" });
            var more = OpenMore(LogIn(company.Email, company.Password));
            TapTile(more, "Payroll");
            var payroll = AppDriver.WaitFor<EmployeePayrollPage>();
            string url = null;
            // url is assigned inside the condition, so the wait ends with the loaded source's
            // address.
            AppDriver.WaitUntil(() => (url = (payroll.FindByName<WebView>("payrollWebView").Source as UrlWebViewSource)?.Url) != null, what: "the payroll page to load");
            // TrimEnd drops the pattern's end anchor so the source parameter can be appended
            // before a new one.
            Assert.Matches(ShortcutPattern("EmployeePayrollUrl").TrimEnd('$') + Regex.Escape("&source=mobile-app-webview") + "$", url);

            // The first ImageButton acts as back and returns to the dashboard.
            AppDriver.OnMain(() => Find<ImageButton>(payroll).First().Command.Execute(null));
            AppDriver.WaitFor<DashboardPage>();
        }

        [Fact]
        public void Payroll_WithoutPayrollThereIsNoPayrollTile()
        {
            var company = TestCompany.Create(_server);
            var d = LogIn(company.Email, company.Password);
            // Without the payroll feature, no Payroll tile is built.
            Assert.DoesNotContain("Payroll", Tiles(OpenMore(d)));
        }
    }
}
