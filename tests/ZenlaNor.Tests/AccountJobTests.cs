/*
 * End-to-end xUnit tests that drive the app's account flows by launching it through AppDriver,
 * typing into named entries, tapping what a page shows, and then checking both view-model state
 * and the server. The server fixture is shared through the "app" collection. Its log lines are
 * counted before an action and searched after it, and they carry the links and codes the server
 * mails; tests cut these out and feed them back to the app as launch links or typed codes. Dialog
 * checks only look at dialogs shown since the test began, because the Dialogs.Shown list is not
 * cleared here. The AccountUi extensions walk a page's element tree and tap what a person would: a
 * Button is clicked, otherwise the nearest TapGestureRecognizer up the parent chain fires.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Services;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using ZenlaNor.Helpers;
using ZenlaNor.ViewModels;
using ZenlaNor.ViewModels.Popups;
using ZenlaNor.Views;
using ZenlaNor.Views.Popups;

namespace ZenlaNor.Tests
{
    /// <summary>The jobs from the start: welcome, language, sign-up, login, join, verify, password, contact, telemetry.</summary>
    [Collection("app")]
    public class AccountJobTests
    {
        /// <summary>
        /// Shared server fixture: tests post straight to its API and read its numbered log lines to
        /// find mails sent during the test.
        /// </summary>
        private readonly ServerFixture _server;

        /// <summary>
        /// xUnit builds a new instance for every test, so this runs before each one and resets the
        /// static knobs that earlier tests may have changed.
        /// </summary>
        public AccountJobTests(ServerFixture server)
        {
            _server = server;
            // Default answer to every alert: accept whenever the alert has an accept button. The
            // crash-alert test swaps this out and restores it afterwards.
            AppDriver.OnMain(() => Dialogs.AlertAnswer = args => args.Accept != null);
            // ScanResultText is static, so a code set by an earlier QR test would otherwise still
            // be scanned. With null, a scan yields no result, as when the user cancels.
            ZXing.Mobile.MobileBarcodeScanner.ScanResultText = null;
        }

        /// <summary>
        /// The field initializer runs when the test instance is built. It records how many dialogs
        /// earlier tests left, so WaitForDialog can ignore them.
        /// </summary>
        private readonly int _dialogsAtStart = Dialogs.Shown.Count;

        /// <summary>Waits for an alert (or sheet) whose "title: message" contains the text, shown in this test (after <paramref name="since"/> dialogs).</summary>
        private void WaitForDialog(string text, int since = -1)
        {
            // A negative since means "from the start of this test". For example, with 5 dialogs
            // already shown, skip is 5 and only the sixth onward is searched. A test expecting the
            // same message twice passes a later count.
            var skip = since < 0 ? _dialogsAtStart : since;
            AppDriver.WaitUntil(() => Dialogs.Shown.Skip(skip).Any(d => d.Contains(text)), what: $"the dialog \"{text}\"");
        }

        /// <summary>
        /// Reads the page's BindingContext through AppDriver.OnMain and casts it. A page bound to
        /// another view-model type throws InvalidCastException here.
        /// </summary>
        private static T Vm<T>(Page page) => AppDriver.OnMain(() => (T)page.BindingContext);

        /// <summary>
        /// The "N" format gives 32 hex digits without hyphens. Every call therefore yields a fresh
        /// address, and registrations on the shared server never collide.
        /// </summary>
        private static string NewEmail(string who) => $"{who}-{Guid.NewGuid():N}@corp.example";

        /// <summary>
        /// Tests needing first-run state start here. It relaunches and waits until the welcome
        /// slides page is the one shown.
        /// </summary>
        private static BenefitsPage FreshInstall()
        {
            AppDriver.Launch();
            return AppDriver.WaitFor<BenefitsPage>();
        }

        /// <summary>
        /// Reaches the login form the way a new user does, starting from the welcome page.
        /// </summary>
        private static SignupLoginPage OpenLogin()
        {
            FreshInstall().TapText("Login");
            return AppDriver.WaitFor<SignupLoginPage>();
        }

        /// <summary>Sign-up through the app up to "check your e-mail"; returns the completion link the server "sent".</summary>
        private string SignUp(string email, string password = "Secret12")
        {
            // Walks the business-owner path: welcome page, user type, then the create-account
            // form.
            FreshInstall().TapText("Setup my business");
            AppDriver.WaitFor<UserTypeSelectionPage>().TapText("Setting up your business");
            var page = AppDriver.WaitFor<SignupLoginPage>();
            // The log count is taken before the create tap, so the later search can only match the
            // mail this sign-up caused.
            var since = _server.LineCount;
            page.Type("contactName", "Carla Creator");
            page.Type("createEmail", email);
            page.Type("accountPhoneNumber", "5555550123");
            page.Type("createPassword", password);
            page.Tap("createAccountButton");
            // Waits for the view model to switch to the check-your-email state before looking for
            // the mail on the server.
            AppDriver.WaitUntil(() => Vm<SignupLoginViewModel>(page).IsCompleteRegistrationPage, what: "the check-your-email state");
            // The server logs each sent mail as one line; it must name this address and the
            // completion route.
            var line = _server.WaitForLine(l => l.Contains("to=" + email) && l.Contains("complete-registration"), since);
            return line.Substring(line.IndexOf("link=", StringComparison.Ordinal) + 5).Trim();
        }

        /// <summary>The tab titles of the dashboard the user sees (they follow the user's role).</summary>
        private static List<string> DashboardTabs() => AppDriver.OnMain(() =>
            ((DashboardViewModel)((BindableObject)AppDriver.Shown).BindingContext).DashboardItems.Select(t => t.Title).ToList());

        /// <summary>
        /// Logs in straight against the server, bypassing the app, and returns the Data array.
        /// Tests take [0] for the first account and expect it empty when the credentials are
        /// refused.
        /// </summary>
        private JToken Login(string email, string password) =>
            _server.Post("api/AccountLogin", new { EmailAddress = email, Password = password })["Data"];

        // ---- Welcome
        [Fact]
        public void Welcome_FreshInstallShowsTheSlidesAndItsButtonsLeadToTheThreeStarts()
        {
            var benefits = FreshInstall();
            // The carousel's ItemsSource holds the slide objects; they are read on the main path
            // through OnMain.
            var slides = AppDriver.OnMain(() => benefits.Find<Xamarin.Forms.CarouselView>("benefitsCarousel").ItemsSource.Cast<SELLATIXBenefit>().ToList());
            Assert.Equal(7, slides.Count);
            Assert.Equal("Welcome to ZenlaNor!", slides[0].TitleLine1);

            benefits.TapText("Setup my business");
            AppDriver.WaitFor<UserTypeSelectionPage>();
            // Each start button is tried from a freshly launched welcome page, because the
            // previous tap has navigated away.
            FreshInstall().TapText("Join as employee");
            AppDriver.WaitFor<WhoAreYouPage>();
            Assert.True(Vm<SignupLoginViewModel>(OpenLogin()).IsLoginPage);
        }

        // ---- Change language
        [Fact]
        public void Language_TheToggleSwitchesToSpanishKeepsItAfterARestartAndSwitchesBack()
        {
            // The language choice persists across restarts, so the finally block launches a fresh
            // install even if an assertion fails midway.
            try
            {
                FreshInstall().TapText("Toggle language");
                AppDriver.WaitUntil(() => AppDriver.Shown.HasText("Configurar mi negocio"), what: "Spanish texts");
                Assert.Equal("es", SettingHelper.CurrentLanguage);

                // keepData: true restarts without wiping settings, which shows that the Spanish
                // choice survives a restart.
                AppDriver.Launch(keepData: true);
                var benefits = AppDriver.WaitFor<BenefitsPage>();
                Assert.True(benefits.HasText("Unirme como empleado"));

                benefits.TapText("Configurar mi negocio");
                var userType = AppDriver.WaitFor<UserTypeSelectionPage>();
                Assert.True(userType.HasText("Bienvenido"));
                // The same toggle on the user-type page switches back; both the English text and
                // SettingHelper.CurrentLanguage are checked.
                userType.TapText("Cambiar idioma");
                AppDriver.WaitUntil(() => userType.HasText("Welcome"), what: "English texts");
                Assert.Equal("en", SettingHelper.CurrentLanguage);
            }
            finally
            {
                FreshInstall();
            }
        }

        // ---- Sign up
        [Fact]
        public void SignUp_CreatesAPendingRegistrationSaysToCheckTheEmailAndResendsIt()
        {
            var email = NewEmail("signup");
            SignUp(email);
            var page = (SignupLoginPage)AppDriver.Shown;
            Assert.Contains(email, Vm<SignupLoginViewModel>(page).EmailVerificationText);

            // The count taken here makes the wait below match only the resent mail, not the one
            // the sign-up already produced.
            var since = _server.LineCount;
            page.Tap("resendEmailButton");
            _server.WaitForLine(l => l.Contains("to=" + email) && l.Contains("complete-registration"), since);
            // Only the most recent toast is compared, so an older toast with the same text would
            // not satisfy the wait.
            AppDriver.WaitUntil(() => Android.Widget.Toast.Shown.LastOrDefault() == "Email Resent!", what: "the resent toast");
            Assert.True(Vm<SignupLoginViewModel>(page).IsVerificationEmailResentVisible);
        }

        [Fact]
        public void SignUp_RefusesAnEmailInUseAndAnInvalidEmail()
        {
            // An account created on the server supplies an address that is already registered.
            var taken = TestCompany.Create(_server).Email;
            FreshInstall().TapText("Setup my business");
            AppDriver.WaitFor<UserTypeSelectionPage>().TapText("Setting up your business");
            var page = AppDriver.WaitFor<SignupLoginPage>();
            page.Type("contactName", "Carla Creator");
            page.Type("createPassword", "Secret12");

            // The malformed address is tried first. The taken one follows, so that each refusal is
            // checked on its own.
            page.Type("createEmail", "not-an-email");
            page.Tap("createAccountButton");
            WaitForDialog("Valid email address required.");

            page.Type("createEmail", taken);
            page.Tap("createAccountButton");
            WaitForDialog("The email address provided is already in use.");
            // After both refusals the form must still be on the create-account step.
            Assert.True(Vm<SignupLoginViewModel>(page).IsCreateAccountPage);
        }

        // ---- Complete registration, new company setup
        [Fact]
        public void CompleteRegistration_TheEmailedLinkCreatesTheAccountLogsInAndOpensTheFollowUp()
        {
            var email = NewEmail("complete");
            var link = SignUp(email);
            Assert.StartsWith("https://auth.staging.example/complete-registration?signup-token=", link);

            // The mailed link is opened as a launch link in the same installation (keepData:
            // true), so the pending sign-up state is still there.
            AppDriver.Launch(link, keepData: true);
            AppDriver.WaitFor<NewAccountFollowUpPage>();
            Assert.Equal(email, SettingHelper.SessionData.Email);
            // The role is checked through a direct server login, independent of what the app
            // stored in SessionData.
            Assert.Contains("admin", (string)Login(email, "Secret12")[0]["UserRole"]);
        }

        [Fact]
        public void NewCompanySetup_SavesTheSettingsAndTheOwnersEmployeeThenLeadsToTheDashboard()
        {
            var email = NewEmail("setup");
            AppDriver.Launch(SignUp(email), keepData: true);
            var page = AppDriver.WaitFor<NewAccountFollowUpPage>();
            var vm = Vm<NewAccountFollowUpViewModel>(page);
            // Time zones load asynchronously after the page appears; picking one before they
            // arrive would fail.
            AppDriver.WaitUntil(() => vm.Timezones?.Count > 0, what: "the time zones");

            // Takes the first zone whose name contains "Pacific". Its ItemId is what the server
            // should later store as LocalUTCOffset.
            var zone = AppDriver.OnMain(() => vm.Timezones.First(t => t.Name.Contains("Pacific")));
            // Selects the zone by setting the first combo box's SelectedIndex to the zone's ID.
            AppDriver.OnMain(() => page.All().OfType<Syncfusion.XForms.ComboBox.SfComboBox>().First().SelectedIndex = zone.ID);
            page.TapItem("appPurposeSelector", "My Employees");
            AppDriver.WaitUntil(() => vm.IsEmployeeTrackingSelected, what: "the purpose choice");
            page.TapItem("empCountListView", "16-25");
            page.TapText("Next");

            var instructions = AppDriver.WaitFor<NewAccountInstructionsPage>();
            var auth = Login(email, "Secret12")[0];
            // The account id and key come from a fresh server login. They are needed to call the
            // settings and employee APIs directly.
            var id = new { AccountID = (string)auth["fldAccountPID"], AccountKey = (string)auth["fldAccountKey"] };
            var settings = _server.Post("api/GetSettings", new { id.AccountID, id.AccountKey, CurrentUserEmailAddress = email, CurrentUserRole = 1, CurrentUserSupportId = id.AccountID })["Data"];
            Assert.Equal(zone.ItemId, (string)settings["LocalUTCOffset"]);
            var employees = _server.Post("api/GetAllEmployees", new { id.AccountID, id.AccountKey })["Data"]["EmployeeList"];
            // The address is compared case-insensitively, so the test does not depend on how the
            // server stores its case.
            Assert.Contains(employees, e => string.Equals((string)e["EmailAddress"], email, StringComparison.OrdinalIgnoreCase));
            // After setup, the owner's role also contains "employee", alongside the admin role
            // checked at sign-up.
            Assert.Contains("employee", (string)auth["UserRole"]);

            instructions.TapText("Continue to Your Dashboard");
            // The owner who is also an employee sees the dashboard with the consolidation summary over it.
            AppDriver.WaitUntil(() => Application.Current.MainPage.Navigation.ModalStack.LastOrDefault() is DashboardPage, what: "the dashboard");
            // Passes only if the consolidation report page is shown above the dashboard.
            AppDriver.WaitFor<UserConsolidationReport>();
        }

        // ---- Log in
        [Fact]
        public void LogIn_WrongPasswordStaysRightOneOpensTheDashboardRememberMeAndAutoLoginOnRestart()
        {
            var company = TestCompany.Create(_server);
            var page = OpenLogin();
            page.Type("loginEmail", company.Email);
            // A wrong password must raise the refusal dialog and leave this very page instance in
            // front.
            page.Type("loginPassword", "Wrong999");
            page.Tap("loginButton");
            WaitForDialog("Username or password is invalid.");
            Assert.Same(page, AppDriver.Shown);

            // Remember-me is ticked before the good login, so the later restarts can log in on
            // their own and prefill the address.
            AppDriver.OnMain(() => page.Find<CheckBox>("rememberMeCheckBox").IsChecked = true);
            page.Type("loginPassword", company.Password);
            page.Tap("loginButton");
            AppDriver.WaitFor<DashboardPage>();
            Assert.Equal("admin", SettingHelper.SessionData.UserRole);
            // An admin's dashboard includes the "Who's In" tab; the joining test checks that an
            // employee's does not.
            Assert.Contains("Who's In", DashboardTabs());

            // the restart's sign-in sets the page's spinner on the main thread only
            var loadingOffMainThread = false;
            // Hooks every SignupLoginPage shown during the restart. The |= makes one
            // off-main-thread IsLoading change stick as true.
            Action<Page> watchLoading = shown =>
            {
                if (shown is SignupLoginPage)
                    ((SignupLoginViewModel)shown.BindingContext).PropertyChanged += (s, e) => loadingOffMainThread |= e.PropertyName == "IsLoading" && !MainThread.IsMainThread;
            };
            // Subscribed only around this restart and removed right after, so later launches in
            // other tests are not watched.
            AndroidHost.Host.PageShown += watchLoading;
            AppDriver.Launch(keepData: true);
            // Restarting with kept data must reach the dashboard with nothing typed, because the
            // stored login is used.
            AppDriver.WaitFor<DashboardPage>();
            AndroidHost.Host.PageShown -= watchLoading;
            Assert.False(loadingOffMainThread);

            // With the logout flag set, the restart stops at the login form. The remembered
            // address is expected to be prefilled there.
            SettingHelper.IsLogout = true;
            AppDriver.Launch(keepData: true);
            var again = AppDriver.WaitFor<SignupLoginPage>();
            Assert.Equal(company.Email, again.Find<Entry>("loginEmail").Text);
        }

        [Fact]
        public void LogIn_EmptyFieldsAreRefused()
        {
            // Tapping login with both fields empty must be refused on the client, before any
            // server call.
            OpenLogin().Tap("loginButton");
            WaitForDialog("Looks like you missed one or more required fields.");
            Assert.IsType<SignupLoginPage>(AppDriver.Shown);
        }

        // ---- Several accounts
        [Fact]
        public void SeveralAccounts_ThePopupListsBothAndPickingOneLogsIntoIt()
        {
            var first = TestCompany.Create(_server);
            // Registering the same address and password again, under another company name, gives
            // one login two accounts.
            var begun = _server.Post("api/BeginRegistration", new { email = first.Email, password = first.Password, contactName = "Olive Owner", companyName = "Second Co" });
            // The new account id is cast to long so it compares directly with each listed
            // account's AccountId.
            var secondId = (long)_server.Post("api/CompleteRegistration", new { signupToken = (string)begun["Data"]["SignupToken"] })["Data"]["AccountId"];

            var page = OpenLogin();
            page.Type("loginEmail", first.Email);
            page.Type("loginPassword", first.Password);
            page.Tap("loginButton");
            var popup = AppDriver.WaitFor<MultiAccountPopup>();
            var accounts = Vm<MultiAccountPopupViewModel>(popup).UserAccounts;
            Assert.Equal(2, accounts.Count);

            // Simulates a tap on the second account's row through the list's own item-tapped path.
            AppDriver.OnMain(() => popup.Find<SfListView>("accountListView").NotifyItemTapped(accounts.Single(a => a.AccountId == secondId)));
            AppDriver.WaitFor<DashboardPage>();
            // The session must belong to the picked account, not the first one, which is why the
            // second id is checked.
            Assert.Equal(secondId.ToString(), SettingHelper.SessionData.AccountID);
        }

        // ---- Join by QR code, verify e-mail access
        private string NewInvite(TestCompany company) => (string)_server.Post("api/GetQRCodeGUID", new
        {
            accountId = company.AccountId, accountKey = company.AccountKey, password = company.Password,
            emailAddress = company.Email, managerId = 0, employeeId = 0, userRole = "Administrator",
        })["Data"]["QRCodeGUID"];

        private SignupLoginPage ScanAndGoOn(string code)
        {
            // Set before the scan so the scanner returns this text at once; null would mean a
            // cancelled scan.
            ZXing.Mobile.MobileBarcodeScanner.ScanResultText = code;
            FreshInstall().TapText("Join as employee");
            var who = AppDriver.WaitFor<WhoAreYouPage>();
            who.TapText("Scan QR Code");
            // Waits until the invite check succeeds. The assertion below expects the inviting
            // company to be named "Test Co".
            AppDriver.WaitUntil(() => Vm<WhoAreYouViewModel>(who).IsQRScanSuccessVisible, what: "the scanned company");
            Assert.Contains("Test Co", Vm<WhoAreYouViewModel>(who).InviteWelcomeDescription);
            who.TapText("Next");
            return AppDriver.WaitFor<SignupLoginPage>();
        }

        [Fact]
        public void JoinByQrCode_ShowsTheCompanyCreatesTheEmployeeAndLogsIn()
        {
            var company = TestCompany.Create(_server);
            var page = ScanAndGoOn(NewInvite(company));
            // Scanning an invite puts the form in employee-joining mode instead of create-account
            // mode.
            Assert.True(Vm<SignupLoginViewModel>(page).IsEmployeeJoiningPage);
            var email = NewEmail("joiner");
            page.Type("firstName", "Jo");
            page.Type("lastName", "Joiner");
            page.Type("joinEmail", email);
            page.Type("joinPassword", "Join1234");
            page.Tap("joinButton");

            AppDriver.WaitFor<DashboardPage>();
            Assert.Contains("You've successfully joined.", Android.Widget.Toast.Shown);
            // A joined employee sees the PTO tab but not the admin-only "Who's In" tab.
            Assert.Contains("PTO", DashboardTabs());
            Assert.DoesNotContain("Who's In", DashboardTabs());
            var auth = Login(email, "Join1234")[0];
            // A direct login confirms the new user belongs to the inviting company with the plain
            // employee role.
            Assert.Equal(company.AccountId.ToString(), (string)auth["fldAccountPID"]);
            Assert.Equal("employee", (string)auth["UserRole"]);
        }

        [Fact]
        public void JoinByQrCode_AnUnknownOrDeletedCodeIsInvalid()
        {
            // A code the server never issued must be refused.
            ZXing.Mobile.MobileBarcodeScanner.ScanResultText = "no-such-code";
            FreshInstall().TapText("Join as employee");
            var who = AppDriver.WaitFor<WhoAreYouPage>();
            who.TapText("Scan QR Code");
            WaitForDialog("QR Code is invalid.");

            var company = TestCompany.Create(_server);
            var code = NewInvite(company);
            // A real invite is deleted before scanning, so it is known but no longer valid.
            _server.Post("api/DeleteEmployeeInviteQRCode", new { qRCodeGuid = code });
            ZXing.Mobile.MobileBarcodeScanner.ScanResultText = code;
            // Both cases raise the same message, so the count is taken here. Otherwise the first
            // dialog would satisfy the second wait at once.
            var since = Dialogs.Shown.Count;
            who.TapText("Scan QR Code");
            WaitForDialog("QR Code is invalid.", since);
            Assert.False(Vm<WhoAreYouViewModel>(who).IsQRScanSuccessVisible);
        }

        [Fact]
        public void JoinByQrCode_AMissingFieldIsRefused()
        {
            var page = ScanAndGoOn(NewInvite(TestCompany.Create(_server)));
            page.Type("firstName", "Jo");
            page.Type("joinEmail", NewEmail("joiner"));
            page.Type("joinPassword", "Join1234");
            page.Tap("joinButton");
            // Every field except last name is filled, so this is the only refusal that can come.
            WaitForDialog("Last name is required");
            Assert.Same(page, AppDriver.Shown);
        }

        [Fact]
        public void VerifyEmailAccess_SendsTheCodeAWrongCodeIsRefusedTheRightOneVerifies()
        {
            var page = ScanAndGoOn(NewInvite(TestCompany.Create(_server)));
            var email = NewEmail("elsewhere");
            page.Type("joinEmail", email);
            // The command is run directly on the view model rather than through a tap.
            Vm<SignupLoginViewModel>(page).VerifyEmailAccessCommand.Run();
            var popup = AppDriver.WaitFor<VerifyEmailAccessPopup>();
            var vm = Vm<VerifyEmailAccessPopupViewModel>(popup);

            var since = _server.LineCount;
            popup.TapText("Send Code Now");
            var line = _server.WaitForLine(l => l.Contains("to=" + email) && l.Contains("code="), since);
            // Cuts the code after "code=" the same way the link is cut from a mail line; for
            // example, "... code=123456" gives "123456".
            var code = line.Substring(line.IndexOf("code=", StringComparison.Ordinal) + 5).Trim();
            WaitForDialog("Verification code will expire");

            // Chooses a code that surely differs from the real one: "111111" if the real code is
            // "000000", else "000000".
            AppDriver.OnMain(() => vm.AccessCode = code == "000000" ? "111111" : "000000");
            popup.TapText("OK");
            WaitForDialog("Invalid or expired code.");
            // A failed attempt must not grant edit permission for this address.
            Assert.False(App.VerifiedEmailEditPermission.ContainsKey(email));

            AppDriver.OnMain(() => vm.AccessCode = code);
            popup.TapText("OK");
            WaitForDialog("Access Verified!");
            AppDriver.WaitUntil(() => PopupNavigation.Instance.PopupStack.Count == 0, what: "the popup to close");
            // The stored value is an expiry time, which must lie in the future once access is
            // verified.
            Assert.True(App.VerifiedEmailEditPermission[email] > DateTime.UtcNow);
        }

        // ---- Forgot password, reset from the link
        private string RequestReset(string email)
        {
            // Opens the reset form from the login page.
            OpenLogin().TapText("Forgot password?");
            var page = AppDriver.WaitFor<ForgotPasswordPage>();
            // The log count is taken before the request is sent. It is returned as a string, and
            // callers parse it back with int.Parse.
            var since = _server.LineCount;
            // The reset form's only text input is taken as the first InputView in tree order.
            AppDriver.OnMain(() => page.All().OfType<InputView>().First().Text = email);
            page.TapText("Send Reset Link");
            return since.ToString();
        }

        [Fact]
        public void ForgotPassword_MakesAResetLinkAndConfirmsAnUnknownEmailGetsTheAnswerForIt()
        {
            var company = TestCompany.Create(_server);
            var since = int.Parse(RequestReset(company.Email));
            // The sent mail must name this address and carry a reset token link.
            _server.WaitForLine(l => l.Contains("to=" + company.Email) && l.Contains("password-reset.aspx?resetToken="), since);
            WaitForDialog("An e-mail with a link to reset your password has been sent to " + company.Email);

            // Stays on the same form to try an address with no user and then a malformed one, in
            // that order.
            var page = (ForgotPasswordPage)AppDriver.Shown;
            AppDriver.OnMain(() => page.All().OfType<InputView>().First().Text = NewEmail("nobody"));
            page.TapText("Send Reset Link");
            WaitForDialog("We could not find a user with that e-mail address.");

            AppDriver.OnMain(() => page.All().OfType<InputView>().First().Text = "nobody-at-all");
            page.TapText("Send Reset Link");
            WaitForDialog("Valid email address required.");
        }

        [Fact]
        public void ResetPassword_TheLinkOpensResetModeSavesTheNewPasswordAndLogsIn()
        {
            var company = TestCompany.Create(_server);
            var since = int.Parse(RequestReset(company.Email));
            var line = _server.WaitForLine(l => l.Contains("to=" + company.Email) && l.Contains("resetToken="), since);
            // Cut from the mail line like the sign-up link. It is launched without keepData, so
            // the reset works from a fresh start.
            var link = line.Substring(line.IndexOf("link=", StringComparison.Ordinal) + 5).Trim();

            AppDriver.Launch(link);
            var page = AppDriver.WaitFor<ForgotPasswordPage>();
            var vm = Vm<ForgotPasswordViewModel>(page);
            // The token is checked asynchronously, so the test waits for both reset mode and a
            // verified token.
            AppDriver.WaitUntil(() => vm.IsResetPage && vm.IsResetTokenVerified, what: "the verified reset token");
            AppDriver.OnMain(() =>
            {
                // The password entries in tree order are the new password first and its
                // confirmation second. Renewed12 versus Renewed99 must be refused.
                var entries = page.All().OfType<Entry>().Where(e => e.IsPassword).ToList();
                entries[0].Text = "Renewed12";
                entries[1].Text = "Renewed99";
            });
            page.TapText("Reset Now");
            WaitForDialog("must match");
            // Only the confirmation is corrected; the first entry still holds Renewed12.
            AppDriver.OnMain(() => page.All().OfType<Entry>().Where(e => e.IsPassword).ToList()[1].Text = "Renewed12");
            page.TapText("Reset Now");

            AppDriver.WaitFor<DashboardPage>();
            // The new password now logs in, and the old one gets an empty Data array.
            Assert.NotEmpty(Login(company.Email, "Renewed12"));
            Assert.Empty(Login(company.Email, company.Password));
        }

        [Fact]
        public void ResetPassword_AnInvalidTokenOpensNoResetForm()
        {
            AppDriver.Launch("https://www.staging.example/password-reset.aspx?resetToken=not-a-token");
            var page = AppDriver.WaitFor<ForgotPasswordPage>();
            var vm = Vm<ForgotPasswordViewModel>(page);
            // The token check finishes when the response object is set; only then are the flags
            // and message read.
            AppDriver.WaitUntil(() => vm.PasswordResetResponse != null, what: "the token check");
            Assert.True(vm.IsResetPage);
            Assert.False(vm.IsResetTokenVerified);
            Assert.Equal("This password reset link is not valid or has expired.", vm.PasswordResetResponse.ResetMessage);
        }

        // ---- The older pages
        [Fact]
        public void OlderPages_LoginPageLogsIn()
        {
            var company = TestCompany.Create(_server);
            FreshInstall();
            // The view model is created first and its handler is attached before the page exists.
            // This way even the first IsLoading change is observed.
            var vm = AppDriver.OnMain(() => new LoginViewModel());
            var loadingOffMainThread = false;
            vm.PropertyChanged += (s, e) => loadingOffMainThread |= e.PropertyName == "IsLoading" && !MainThread.IsMainThread;
            // Replaces the app's main page with the login page inside a NavigationPage, so it can
            // push further pages.
            AppDriver.OnMain(() => Application.Current.MainPage = new NavigationPage(new LoginPage(false) { BindingContext = vm }));
            var login = AppDriver.WaitFor<LoginPage>();
            // Waits for the stored-session check to finish: the refresh flag is set and loading is
            // over.
            AppDriver.WaitUntil(() => SettingHelper.OneTimeRefresh && !vm.IsLoading, what: "the stored-session check");
            Assert.False(loadingOffMainThread);

            login.TapText("Login");
            // Checked right after the tap without waiting, so the empty-field check must already
            // have run during the tap.
            Assert.True(Vm<LoginViewModel>(login).EmailHasError);

            // The first entry is taken as the e-mail and the second as the password, by tree
            // order.
            var entries = AppDriver.OnMain(() => login.All().OfType<Entry>().ToList());
            AppDriver.OnMain(() => { entries[0].Text = company.Email; entries[1].Text = company.Password; });
            login.TapText("Login");
            AppDriver.WaitFor<DashboardPage>();
        }

        [Fact]
        public void OlderPages_NewCompanyLeadsABusinessOwnerToTheOlderSignUpWithItsSurveyAndReason()
        {
            FreshInstall();
            AppDriver.OnMain(() => Application.Current.MainPage = new NavigationPage(new LoginPage(false) { BindingContext = new LoginViewModel() }));
            AppDriver.WaitFor<LoginPage>().TapText("New Company");
            var profile = AppDriver.WaitFor<NewCompanyProfilePage>();
            // The command is run directly rather than through a tap on the profile page.
            Vm<NewCompanyProfileViewModel>(profile).BusinessOwnerCommand.Run();
            var page = AppDriver.WaitFor<SignUpPage>();
            var vm = Vm<SignOnViewModel>(page);
            // The payroll and industry lists need at least two entries, because index 1 is picked
            // below.
            AppDriver.WaitUntil(() => vm.HowDidYouHearChoices?.Count > 0 && vm.PayrollProviders?.Count > 1 && vm.Industries?.Count > 1, what: "the survey's choices");

            page.TapItem("hearAboutUsListView", "Other");
            // Sets index 1 in every combo box on the page; the next lines expect the second
            // payroll provider and industry to be selected.
            AppDriver.OnMain(() => page.All().OfType<Syncfusion.XForms.ComboBox.SfComboBox>().ToList().ForEach(box => box.SelectedIndex = 1));
            AppDriver.WaitUntil(() => vm.HowDidYouHearChoices.Single(c => c.IsSelected).Text == "Other" && vm.IsHearAboutUsOtherVisible, what: "the choice picked");
            Assert.Equal(vm.PayrollProviders[1].Name, vm.PayrollProvider.Value);
            Assert.Equal(vm.Industries[1].Name, vm.Industry.Value);

            // a SignUpPage another test built (without its view model) listens for the reason until it is collected
            GC.Collect();
            // GC.Collect only queues finalizers; waiting here lets them finish before the tap
            // below.
            GC.WaitForPendingFinalizers();
            page.TapText("Why are you signing up?");
            var reason = AppDriver.WaitFor<ZenlaNor.Views.Account.SignupReasonPage>();
            reason.Type("SignupReason", "Paper time sheets");
            reason.TapText("Done");
            AppDriver.WaitFor<SignUpPage>();
            // The typed reason must come back to the sign-up page and be shown there.
            Assert.True(page.HasText("Paper time sheets"));

            var email = NewEmail("older");
            page.Type("createEmail", email);
            page.Type("accountPhoneNumber", "5555550123");
            page.Type("createPassword", "Secret12");
            page.TapText("Create Account");
            // Contact name is left empty on purpose. The next lines fill it and expect the
            // registration mail.
            WaitForDialog("Name is required.");
            page.Type("contactName", "Olga Older");
            var since = _server.LineCount;
            page.TapText("Create Account");
            _server.WaitForLine(l => l.Contains("to=" + email) && l.Contains("complete-registration"), since);
            AppDriver.WaitUntil(() => page.HasText("To continue, click the account confirmation link we just emailed to " + email), what: "the check-your-email text");
        }

        // ---- Contact us
        private static void FillContactForm(ContactUsPage page, string subject)
        {
            // Fills all five fields; a caller clears one afterwards to test a refusal.
            page.Type("nameEntry", "Pat Person");
            page.Type("emailEntry", "pat@corp.example");
            page.Type("phoneEntry", "5555550142");
            page.Type("subjectEntry", subject);
            page.Type("descriptionEditor", "The clock shows the wrong hours.");
        }

        [Fact]
        public void ContactUs_FromHelpTheFormIsSavedAndConfirmed()
        {
            // LogIn returns the dashboard page, whose tabs are searched for the More view model.
            var dashboard = TestCompany.Create(_server).LogIn();
            var subject = "Help " + Guid.NewGuid().ToString("N");
            // The help sheet is answered with "Contact Us" whenever offered, else cancelled. The
            // finally block restores plain cancelling for later tests.
            AppDriver.OnMain(() => Dialogs.ActionSheetAnswer = args => args.Buttons.Contains("Contact Us") ? "Contact Us" : args.Cancel);
            try
            {
                // Finds the More tab by its content's view-model type, not by title.
                var more = AppDriver.OnMain(() => ((DashboardViewModel)((BindableObject)dashboard).BindingContext).DashboardItems.Select(t => t.Content?.BindingContext).OfType<ZenlaNor.ViewModels.More.MoreViewModel>().First());
                more.HelpCommand.Run();
                var page = AppDriver.WaitFor<ContactUsPage>();
                FillContactForm(page, subject);
                var since = _server.LineCount;
                page.Tap("sendButton");
                // A request sent while logged in is logged with its subject and an account
                // reference.
                _server.WaitForLine(l => l.Contains("Contact us: " + subject) && l.Contains("account="), since);
                WaitForDialog("Your request has been submitted.");
                // After confirming, the form is expected to close by itself.
                AppDriver.WaitUntil(() => !(AppDriver.Shown is ContactUsPage), what: "the form to close");
            }
            finally
            {
                AppDriver.OnMain(() => Dialogs.ActionSheetAnswer = args => args.Cancel);
            }
        }

        [Fact]
        public void ContactUs_BeforeLoginFromTheCrashAlertSavesAndAnEmptyFieldIsRefused()
        {
            FreshInstall();
            // Declines only the generic error alert, so ShowCrashAlert yields false and the
            // contact form is pushed.
            AppDriver.OnMain(() => Dialogs.AlertAnswer = args => args.Message != "An error occurred. Please try again later.");
            AppDriver.OnMain(async () =>
            {
                if (!await App.ShowCrashAlert())
                    App.PushModalPage(new ContactUsPage(), new ContactUsViewModel());
            });
            var page = AppDriver.WaitFor<ContactUsPage>();
            // Restores the default answer, so the dialogs that follow are accepted.
            AppDriver.OnMain(() => Dialogs.AlertAnswer = args => args.Accept != null);

            var subject = "Crash " + Guid.NewGuid().ToString("N");
            FillContactForm(page, subject);
            // Clears only the subject, so "Subject is required" is the only refusal that can come.
            page.Type("subjectEntry", "");
            page.Tap("sendButton");
            WaitForDialog("Subject is required");

            page.Type("subjectEntry", subject);
            var since = _server.LineCount;
            page.Tap("sendButton");
            // Before login the subject alone is matched; no account reference is required.
            _server.WaitForLine(l => l.Contains("Contact us: " + subject), since);
            WaitForDialog("Your request has been submitted.");
        }

        // ---- Telemetry
        [Fact]
        public void Telemetry_SessionStartedAndOpenedAppReachTheEventLogWithUserAndAccount()
        {
            var company = TestCompany.Create(_server);
            company.LogIn();
            // The running app is finished first, so the next launch is a real restart.
            AndroidHost.Host.Finish();
            // The last session time is set two hours back before relaunching; the test then
            // expects a "Session Started" event.
            SettingHelper.SessionDateTime = DateTime.UtcNow.AddHours(-2).ToString();
            AppDriver.Launch(keepData: true);
            AppDriver.WaitFor<DashboardPage>();
            // The round trip through the background is what the "Opened App" event is expected
            // from.
            AndroidHost.Host.SendToBackgroundAndBack();

            // A local function re-queries the server on every call, so the wait sees events as
            // they arrive.
            List<JToken> Events() => _server.Post("test/event-log", new { AccountID = company.AccountId, AccountKey = company.AccountKey })["Data"].ToList();
            AppDriver.WaitUntil(() => Events().Any(e => (string)e["Title"] == "Session Started") && Events().Any(e => (string)e["Title"] == "Opened App"), what: "the events on the server");
            // Every logged event must carry the company's address as its user name.
            Assert.All(Events(), e => Assert.Equal(company.Email, (string)e["UserName"]));
            Assert.Contains(Events(), e => (string)e["Title"] == "Opened App" && (string)e["UserRole"] == "admin");
        }
    }

    /// <summary>Acting on what a page shows by its text, as a person does.</summary>
    internal static class AccountUi
    {
        /// <summary>
        /// Depth-first walk with an explicit stack that yields each element once, parent before its
        /// children. Content and layout children often repeat LogicalChildren, so the seen set
        /// removes the duplicates, and nulls are skipped.
        /// </summary>
        public static IEnumerable<Element> All(this Element element)
        {
            var seen = new HashSet<Element>();
            var stack = new Stack<Element>();
            stack.Push(element);
            while (stack.Count > 0)
            {
                var e = stack.Pop();
                if (e == null || !seen.Add(e))
                    continue;
                yield return e;
                // The children are copied into a new list so that adding Content and layout
                // children never touches the element's own collection.
                var children = new List<Element>(((IElementController)e).LogicalChildren);
                if (e is ContentPage cp) children.Add(cp.Content);
                if (e is ContentView cv) children.Add(cv.Content);
                if (e is ScrollView sv) children.Add(sv.Content);
                if (e is Layout<View> layout) children.AddRange(layout.Children);
                // Pushing in reverse makes children come out in their original order. For a layout
                // [A, B], A and all of its subtree come before B.
                for (var i = children.Count - 1; i >= 0; i--)
                    stack.Push(children[i]);
            }
        }

        /// <summary>
        /// Only labels and buttons have text here; a label falls back to its formatted text. Every
        /// other element gives null and never matches.
        /// </summary>
        private static string TextOf(Element e) => e is Label l ? (l.Text ?? l.FormattedText?.ToString()) : e is Button b ? b.Text : null;

        /// <summary>
        /// Matches the whole trimmed text, not a substring.
        /// </summary>
        public static bool HasText(this Element page, string text) => AppDriver.OnMain(() => page.All().Any(e => TextOf(e)?.Trim() == text));

        /// <summary>Taps the visible button or label with this text (a label's tap is its own or its container's gesture).</summary>
        public static void TapText(this Element page, string text) => AppDriver.OnMain(() =>
        {
            // Ranks matches: visible ones first, then ones that can be tapped. OrderBy is stable,
            // so ties keep tree order, and it throws when nothing carries the text.
            var view = page.All().OfType<View>().Where(v => TextOf(v)?.Trim() == text)
                .OrderBy(v => IsShown(v) ? 0 : 1).ThenBy(v => v is Button || TapOf(v).tap != null ? 0 : 1).FirstOrDefault()
                ?? throw new InvalidOperationException($"No \"{text}\" on {page.GetType().Name}.");
            // A button is clicked through IButtonController.SendClicked.
            if (view is Button button)
            {
                ((IButtonController)button).SendClicked();
                return;
            }
            // Fires the recognizer found on the label or its nearest ancestor, passing the view
            // that owns it.
            var (tapped, tap) = TapOf(view);
            if (tap == null)
                throw new InvalidOperationException($"Nothing to tap at \"{text}\".");
            // SendTapped is looked up by reflection, public or not, and invoked on the recognizer
            // with that owning view.
            typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).Invoke(tap, new object[] { tapped });
        });

        /// <summary>
        /// Walks up the parents while they are Views and returns the first tap recognizer found
        /// with its owner. It stops at the page, which is not a View.
        /// </summary>
        private static (View view, TapGestureRecognizer tap) TapOf(View view)
        {
            for (var v = view; v != null; v = v.Parent as View)
            {
                var tap = v.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
                if (tap != null)
                    return (v, tap);
            }
            return (view, null);
        }

        /// <summary>
        /// Hidden if any VisualElement ancestor has IsVisible false; the walk stops at the first
        /// parent that is not a VisualElement.
        /// </summary>
        private static bool IsShown(VisualElement v)
        {
            for (Element e = v; e is VisualElement ve; e = e.Parent)
                if (!ve.IsVisible)
                    return false;
            return true;
        }

        /// <summary>Taps the list item whose Text is this.</summary>
        public static void TapItem(this Element page, string listName, string text) => AppDriver.OnMain(() =>
        {
            // The items are cast to SignupSurveyChoice, so only lists of that type work here;
            // First throws if no item has this text.
            var list = page.FindByName<SfListView>(listName);
            list.NotifyItemTapped(list.ItemsSource.Cast<SignupSurveyChoice>().First(c => c.Text == text));
        });

    }
}
