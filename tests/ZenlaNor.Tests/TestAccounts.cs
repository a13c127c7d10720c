/*
 * Creates a fresh company on the test server through the same registration calls a sign-up makes,
 * then drives the app's login page with its credentials. Create must run first, because LogIn
 * types the Email and Password that Create stores.
 */
using System;
using Newtonsoft.Json.Linq;
using ZenlaNor.Helpers;
using ZenlaNor.Views;

namespace ZenlaNor.Tests
{
    /// <summary>A company made through the app's own registration endpoints, as a sign-up does.</summary>
    public sealed class TestCompany
    {
        public string Email { get; private set; }
        public string Password { get; private set; }
        public long AccountId { get; private set; }
        public string AccountKey { get; private set; }

        public static TestCompany Create(ServerFixture server, string password = "Secret12")
        {
            // A new GUID in each address keeps the companies made by different tests apart on a
            // shared server.
            var email = $"owner-{Guid.NewGuid():N}@corp.example";
            var begun = server.Post("api/BeginRegistration", new { email, password, contactName = "Olive Owner", companyName = "Test Co", utcOffset = "-5" });
            // The sign-up token from BeginRegistration is sent straight back to finish the
            // registration before the first login.
            server.Post("api/CompleteRegistration", new { signupToken = (string)begun["Data"]["SignupToken"] });
            // The first item of the login Data array carries the account id and key; TimeJobTests
            // merges both into each of its own requests.
            var auth = server.Post("api/AccountLogin", new { EmailAddress = email, Password = password })["Data"][0];
            return new TestCompany { Email = email, Password = password, AccountId = (long)auth["fldAccountPID"], AccountKey = (string)auth["fldAccountKey"] };
        }

        /// <summary>Starts the app as a returning user and logs in on the login page, as the user does.</summary>
        public DashboardPage LogIn()
        {
            AppDriver.Launch();
            // The flag is set only after a first launch with fresh data. The second launch keeps
            // that data, and so shows the login page instead of the benefits page, as StartTests
            // checks.
            SettingHelper.UserHasLoggedIn = bool.TrueString;
            AppDriver.Launch(keepData: true);
            var login = AppDriver.WaitFor<SignupLoginPage>();
            login.Type("loginEmail", Email);
            login.Type("loginPassword", Password);
            login.Tap("loginButton");
            return AppDriver.WaitFor<DashboardPage>();
        }
    }
}
