/*
 * Drives the app's own service interfaces, resolved through AppPlatform, against the server
 * replacement shared by the "app" collection. Most tests first sign up a fresh owner with a unique
 * e-mail, so no test sees another's accounts, employees or records. Login writes static
 * SettingHelper state that later calls read; Dispose clears it after each test. Whatever the
 * server "sends" (mail links, reset tokens, texts, pushes) is read back from its output. The
 * pattern is to take LineCount before the action and pass it to WaitForLine, so lines from earlier
 * tests cannot match.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;
using ZenlaNor.Enums;
using ZenlaNor.Helpers;
using ZenlaNor.Interfaces;
using ZenlaNor.Interfaces.Entities;
using ZenlaNor.Models;
using ZenlaNor.Models.Entities;
using ZenlaNor.Services.Entities;

namespace ZenlaNor.Tests
{
    /// <summary>
    /// The app's own service classes (as DependencyService gives them, paths from settings.xml)
    /// against the server replacement.
    /// </summary>
    [Collection("app")]
    public class ServiceTests : IDisposable
    {
        /// <summary>
        /// The same password is used for every owner, employee, administrator and manager created
        /// here, so any of them can be logged in afterwards.
        /// </summary>
        private const string Password = "Secret12";
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        /// <summary>
        /// Computed once, when the class is first used, as a UTC date in MM/dd/yyyy with invariant
        /// culture. It serves as the pay-period start, the PTO dates and the time-card range.
        /// </summary>
        private static readonly string Today = DateTime.UtcNow.ToString("MM/dd/yyyy", Inv);
        private readonly ServerFixture _server;

        /// <summary>
        /// xUnit passes the collection's single ServerFixture, so every test here talks to the same
        /// running server.
        /// </summary>
        public ServiceTests(ServerFixture server) => _server = server;

        /// <summary>Signs out, as the app's logout does, so the next test in the collection starts signed out.</summary>
        public void Dispose()
        {
            // All login state lives in static settings; without clearing it, one test's session
            // would leak into the next.
            SettingHelper.UserName = null;
            SettingHelper.SessionData = null;
            SettingHelper.AccountAuthData = null;
            // UseAppSettingsAsync fills these two settings, so they are emptied too.
            SettingHelper.AwsS3BucketName = SettingHelper.ChatHubUrl = "";
        }

        private static T Get<T>() where T : class => AppPlatform.Service<T>();

        /// <summary>
        /// The account id is kept as a string and parsed with invariant culture, because every
        /// service call takes it as a long.
        /// </summary>
        private static long Id(AccountAuthData a) => long.Parse(a.fldAccountPID, Inv);

        /// <summary>
        /// Builds "u" plus the first 10 hex digits of a new GUID, so addresses do not collide
        /// across tests or runs on the shared server.
        /// </summary>
        private static string NewEmail() => "u" + Guid.NewGuid().ToString("N").Substring(0, 10) + "@x.example";

        /// <summary>
        /// A selectedAccountId of 0 picks no account. For an e-mail in several accounts this yields
        /// MultiAccountSelect, while a specific id logs into that account (see the first test).
        /// </summary>
        private static async Task<LoginResult> LogInAsync(string email, string password, long selectedAccountId = 0)
            => (await Get<IAuthentication>().AuthenticateAsync(email, password, false, selectedAccountId, true, false)).LoginResult;

        /// <summary>A new owner, signed up and logged in through the app's authentication service.</summary>
        private static async Task<AccountAuthData> SignUpAsync()
        {
            string email = NewEmail();
            var auth = Get<IAuthentication>();
            // Registration is completed at once with the token the begin call returns, skipping
            // the mailed link that the first test covers.
            var begun = await auth.BeginRegistrationAsync(email, Password, "Ann Owner", "5551234567", "Android", "", "127.0.0.1", "Co " + email, "0");
            await auth.CompleteRegistration(begun.SignupToken.ToString());
            Assert.Equal(LoginResult.LoginSuccessful, await LogInAsync(email, Password));
            // A successful login leaves exactly one entry here for a fresh owner; Single throws if
            // there are more.
            return SettingHelper.AccountAuthData.Single();
        }

        private static async Task<Employee> AddEmployeeAsync(AccountAuthData a, string firstName, string email = "")
        {
            var employees = Get<IEmployee>();
            // EmployeeID "0" asks for a new record. The read-back then finds it by first name, so
            // names must differ within one account.
            var item = new Employee { EmployeeID = "0", FirstName = firstName, LastName = "Tester", EmailAddress = email, Password = Password };
            Assert.True(await employees.SaveEmployeeAsync(Id(a), a.fldAccountKey, item, 0, 0, 0, a.UserName, false, false, true, false, ""));
            return (await employees.GetAllEmployeesAsync(Id(a), a.fldAccountKey, 0)).EmployeeList.Single(e => e.FirstName == firstName);
        }

        /// <summary>Keeps the settings the app's login keeps from GetAppSettings: the photo bucket and the chat hub.</summary>
        private static async Task UseAppSettingsAsync(AccountAuthData a)
        {
            // The chat and photo tests call this before using ChatService or UploadPhoto, which
            // need the bucket and hub values kept below.
            var settings = await Get<IAppSetting>().GetAppSettings(Id(a), a.fldAccountKey, Id(a), 0, 0, 0);
            SettingHelper.AwsS3BucketName = settings.AwsS3BucketName;
            SettingHelper.ChatHubUrl = settings.ChatHubUrl;
        }

        [Fact]
        public async Task RegistrationCompletesByTheMailedLinkAndLoginListsEveryAccount()
        {
            var auth = Get<IAuthentication>();
            string email = NewEmail();
            // Taken before registering, so the wait below skips every earlier line in the server's
            // output.
            int since = _server.LineCount;
            Assert.True((await auth.BeginRegistrationAsync(email, Password, "Ann Owner", "", "Android", "", "", "First Co", "0")).Success);
            // Until the mailed link is used, the new address cannot log in and gets the same
            // result as a wrong password.
            Assert.Equal(LoginResult.InvalidUserNamePassword, await LogInAsync(email, Password));
            string link = _server.WaitForLine(l => l.Contains("to=" + email) && l.Contains("signup-token="), since);
            // The token is taken from the link as the 36-character GUID form that follows
            // "signup-token=".
            string token = Regex.Match(link, "signup-token=([0-9a-f-]{36})").Groups[1].Value;
            Assert.True((await auth.CompleteRegistration(token)).Success);
            // A second use of the same token fails, so a token completes one registration only.
            Assert.False((await auth.CompleteRegistration(token)).Success);

            Assert.Equal(LoginResult.LoginSuccessful, await LogInAsync(email, Password));
            // The owner's session carries the company name given at sign-up and the role "admin".
            Assert.Equal(("First Co", "admin"), (SettingHelper.SessionData.CompanyName, SettingHelper.SessionData.UserRole));
            Assert.Equal(LoginResult.InvalidUserNamePassword, await LogInAsync(email, "Wrong123"));

            // The same e-mail becomes an employee of a second account: login then asks which one.
            var other = await SignUpAsync();
            // Adding the first user's e-mail as an employee of a second owner's account makes one
            // login match two accounts.
            await AddEmployeeAsync(other, "Ann", email);
            var login = await auth.AuthenticateAsync(email, Password, false, 0, true, false);
            Assert.Equal(LoginResult.MultiAccountSelect, login.LoginResult);
            // Accounts are listed with the owned one first and the employee one second.
            Assert.Equal(new[] { "Owner", "Employee" }, login.UserAccounts.Select(x => x.RolesInAccount));
            Assert.Equal(LoginResult.LoginSuccessful, await LogInAsync(email, Password, Id(other)));
            // Choosing the second account's id logs in there with the role "employee".
            Assert.Equal((other.fldAccountPID, "employee"), (SettingHelper.SessionData.AccountID, SettingHelper.SessionData.UserRole));
        }

        [Fact]
        public async Task EmployeeSavedIsReadBackAndEdited()
        {
            var a = await SignUpAsync();
            var service = Get<IEmployee>();
            var saved = await AddEmployeeAsync(a, "Bo");
            var read = await service.GetEmployeeByIdAsync(Id(a), a.fldAccountKey, 0, long.Parse(saved.EmployeeID), a.UserName, SELLATIXRole.Owner, Id(a));
            Assert.Equal("Tester", read.LastName);

            read.LastName = "Renamed";
            // Saving the read-back object keeps its EmployeeID, so this updates the record. The
            // Single check below shows no second employee was added.
            Assert.True(await service.SaveEmployeeAsync(Id(a), a.fldAccountKey, read, 0, 0, 0, a.UserName, false, false, true, false, ""));
            // The edit is read back by EmployeeNumber, a second way to reach the same record.
            Assert.Equal("Renamed", (await service.GetEmployeeByNumber(Id(a), a.fldAccountKey, read.EmployeeNumber)).LastName);
            Assert.Single((await service.GetAllEmployeesAsync(Id(a), a.fldAccountKey, 0)).EmployeeList);
        }

        [Fact]
        public async Task DepartmentSavedIsReadBackAndDeleted()
        {
            var a = await SignUpAsync();
            var service = Get<IDepartment>();
            // Id 0 creates the department; saving again with the listed id renames and recodes it
            // in place.
            Assert.True(await service.SaveDepartmentAsync(Id(a), a.fldAccountKey, 0, "Paint", "P1"));
            long id = long.Parse((await service.GetAllDepartmentsAsync(Id(a), a.fldAccountKey)).DepartmentList.Single().DepartmentID);
            Assert.True(await service.SaveDepartmentAsync(Id(a), a.fldAccountKey, id, "Paint shop", "P2"));
            var read = await service.GetDepartmentByIdAsync(Id(a), a.fldAccountKey, id);
            Assert.Equal(("Paint shop", "P2"), (read.DepartmentName, read.DepartmentCode));

            Assert.True(await service.DeleteDepartmentAsync(Id(a), a.fldAccountKey, id));
            Assert.Empty((await service.GetAllDepartmentsAsync(Id(a), a.fldAccountKey)).DepartmentList);
            // A wrong account key gives null instead of an exception or an empty list.
            Assert.Null(await service.GetAllDepartmentsAsync(Id(a), "not-the-key"));
        }

        [Fact]
        public async Task JobSavedIsReadBackAndDeleted()
        {
            var a = await SignUpAsync();
            var service = Get<IJob>();
            Assert.True(await service.SaveJobsAsync(Id(a), a.fldAccountKey, 0, "Framing", "F1"));
            var job = (await service.GetAllJobsAsync(Id(a), a.fldAccountKey)).JobList.Single();
            Assert.Equal("F1", (await service.GetJobsByIdAsync(Id(a), a.fldAccountKey, long.Parse(job.JobID))).JobCode);
            // Deleting a job takes its name as well as its id.
            Assert.True(await service.DeleteJobsAsync(Id(a), a.fldAccountKey, long.Parse(job.JobID), job.JobName));
            Assert.Empty((await service.GetAllJobsAsync(Id(a), a.fldAccountKey)).JobList);
        }

        [Fact]
        public async Task ProjectItemsAndTheirLabelsAreSavedAndReadBack()
        {
            var a = await SignUpAsync();
            var service = Get<IProjectItem>();
            var items = new List<ProjectItem> { new ProjectItem { fldType = "Customer", fldName = "Harbor Inc", fldCode = "H1", fldActive = true } };
            // The three strings are the labels that come back as CustomerReName, ProjectReName and
            // TaskReName.
            Assert.True(await service.SaveProjectItemsAsync(Id(a), a.fldAccountKey, "Client", "Site", "Step", items, false));
            var read = await service.GetProjectItemsAsync(Id(a), a.fldAccountKey);
            Assert.Equal(("Client", "Site", "Step"), (read.CustomerReName, read.ProjectReName, read.TaskReName));
            var item = read.ProjectItems.Single();
            Assert.Equal(("Customer", "Harbor Inc", "H1", true), (item.fldType, item.fldName, item.fldCode, item.fldActive));
        }

        [Fact]
        public async Task AccountSettingsSavedAreReadBack()
        {
            var a = await SignUpAsync();
            var service = Get<IAccountSetting>();
            // Only five of these arguments are checked below: the offset "-5", "BiWeekly",
            // "Monday", "15" and the new company name.
            var saved = await service.SaveSettingAsync(Id(a), a.fldAccountKey, "-5", "BiWeekly", "1", "16", Today, "Monday", "15", "On",
                a.UserName, Password, "Renamed Co", 0, 0, 0, a.UserName, true, false, "");
            Assert.NotNull(saved);
            var read = await service.GetSettings(Id(a), a.fldAccountKey, a.UserName, SELLATIXRole.Owner, Id(a));
            Assert.Equal(("-5", "BiWeekly", "Monday", "15", "Renamed Co"),
                (read.LocalUTCOffset, read.PayPeriodType, read.PayPeriodStartDayOfWorkWeek, read.PunchRounding, read.CompanyName));
        }

        [Fact]
        public async Task LocationSavedIsListedAndArchived()
        {
            var a = await SignUpAsync();
            var service = Get<IPunchMap>();
            // LocationID "0" asks for a new location.
            var yard = new PunchMap { LocationID = "0", LocationName = "Yard", Latitude = "45.5", Longitude = "-122.6", Proximity = "200", PunchRule = "1", Primary = true };
            Assert.True(await service.SaveLocation(Id(a), a.fldAccountKey, yard));
            var read = (await service.GetPunchLocation(Id(a), a.fldAccountKey)).LocationList.Single();
            Assert.Equal(("Yard", "45.5", "200", true), (read.LocationName, read.Latitude, read.Proximity, read.Primary));

            // DeleteLocation returns a result object with Success, not a bare bool like the other
            // deletes.
            Assert.True((await service.DeleteLocation(Id(a), a.fldAccountKey, read.LocationID)).Success);
            Assert.Empty((await service.GetPunchLocation(Id(a), a.fldAccountKey)).LocationList);
        }

        [Fact]
        public async Task AdministratorSavedCanLogInAndIsDeleted()
        {
            var a = await SignUpAsync();
            var service = Get<IAdministrator>();
            string email = NewEmail();
            Assert.True(await service.SaveAdministratorByIdAsync(Id(a), a.fldAccountKey, 0, "Cy", "Admin", email, Password, "5551234567", false, false, true, false, ""));
            var added = (await service.GetAllAdministratorAsync(Id(a), a.fldAccountKey)).AdministratorList.Single(x => x.EmailAddress == email);
            var read = await service.GetAdministratorByIdAsync(Id(a), a.fldAccountKey, long.Parse(added.AdministratorID), a.UserName, SELLATIXRole.Owner, Id(a));
            Assert.Equal(("Cy", "Admin"), (read.FirstName, read.LastName));
            // A saved administrator can log in at once with the password given on save, and gets
            // the role "admin".
            Assert.Equal(LoginResult.LoginSuccessful, await LogInAsync(email, Password));
            Assert.Equal("admin", SettingHelper.SessionData.UserRole);

            Assert.True(await service.DeleteAdministratorByIdAsync(Id(a), a.fldAccountKey, long.Parse(added.AdministratorID)));
            Assert.DoesNotContain((await service.GetAllAdministratorAsync(Id(a), a.fldAccountKey)).AdministratorList, x => x.EmailAddress == email);
            // Deleting the administrator also removes its login.
            Assert.Equal(LoginResult.InvalidUserNamePassword, await LogInAsync(email, Password));
        }

        [Fact]
        public async Task ManagerSavedIsReadBackAndDeleted()
        {
            var a = await SignUpAsync();
            var service = Get<IManager>();
            string email = NewEmail();
            // "Assigned" and "ViewOnly" come back as EmployeePermission and TimeCardPermission.
            Assert.True(await service.SaveManagerAsync(Id(a), a.fldAccountKey, 0, "Di", "Boss", email, Password, "Assigned", "ViewOnly", "5551234567", false, false, true, false, ""));
            var added = (await service.GetAllManagersAsync(Id(a), a.fldAccountKey)).ManagerList.Single();
            var read = await service.GetManagerByIdAsync(Id(a), a.fldAccountKey, long.Parse(added.ManagerID), a.UserName, SELLATIXRole.Owner, Id(a));
            Assert.Equal((email, "Assigned", "ViewOnly"), (read.EmailAddress, read.EmployeePermission, read.TimeCardPermission));
            Assert.Equal(LoginResult.LoginSuccessful, await LogInAsync(email, Password));
            Assert.Equal("manager", SettingHelper.SessionData.UserRole);

            Assert.True(await service.DeleteManagerAsync(Id(a), a.fldAccountKey, long.Parse(added.ManagerID), "Di", "Boss"));
            Assert.Empty((await service.GetAllManagersAsync(Id(a), a.fldAccountKey)).ManagerList);
        }

        [Fact]
        public async Task PunchInThenOutGivesATimeCardWithThoseHours()
        {
            var a = await SignUpAsync();
            long employeeId = long.Parse((await AddEmployeeAsync(a, "Eve")).EmployeeID);
            var punch = Get<IPunch>();
            // Reads the status two ways: the employee's own punch status and the who's-in list.
            // The list holds exactly one entry because the account has one employee.
            async Task<(string, string)> Status() => ((await punch.GetPunchStatusAsync(Id(a), a.fldAccountKey, employeeId, false)).Punchstatus,
                (await punch.GetWhosInList(Id(a), a.fldAccountKey, 0)).Single().PunchStatus);

            // The explicit times set the hours: 08:00 AM to 11:30 AM is 3.5 hours.
            await punch.PunchInAsync(Id(a), a.fldAccountKey, employeeId, "", "", "start", 45.5, -122.6, 10, 2, 0, 0, 0, "08:00 AM");
            Assert.Equal(("IN", "IN"), await Status());
            await punch.PunchOutAsync(Id(a), a.fldAccountKey, employeeId, "", "", "done", 45.5, -122.6, 10, 2, "11:30 AM");
            Assert.Equal(("OUT", "OUT"), await Status());

            // Today is both start and end, so the card covers one day, and exactly one daily row
            // is expected.
            var card = await Get<ITimeCard>().GetTimeSummaryList(Id(a), a.fldAccountKey, Today, Today, Id(a), 0, employeeId);
            var day = card.TimeCardDailyList.Single();
            Assert.Equal(3.5, double.Parse(day.TotalHours, Inv));
            // All 3.5 hours are counted as regular.
            Assert.Equal(3.5, double.Parse(day.RegularHours, Inv));
        }

        [Fact]
        public async Task ApprovedPtoRequestShowsInTheBalance()
        {
            var a = await SignUpAsync();
            long employeeId = long.Parse((await AddEmployeeAsync(a, "Flo")).EmployeeID);
            var pto = Get<IPto>();
            // Pending requests carry no approver name; other statuses name the owner. Each request
            // is for 8 hours dated Today.
            Task<PtoRequestIndividual> Save(long id, string status, List<PtoRequestDetail> days) => pto.SavePTORequest(Id(a), a.fldAccountKey, id, Id(a), 0, employeeId,
                "Vacation", status, Today, Today, Today, "trip", "", 8, status == "Pending" ? "" : "Ann Owner", Today, days, false);

            var request = await Save(0, "Pending", new List<PtoRequestDetail>());
            // A pending request does not count toward used hours.
            Assert.Equal(0, double.Parse((await Balance(pto, a, employeeId)).UsedHours, Inv));
            // Approval re-saves the same request id with the detail rows the pending save
            // returned.
            await Save(long.Parse(request.PTORequestID), "Approved", request.PTORequestDetail);

            var vacation = await Balance(pto, a, employeeId);
            // After approval 8 hours are used and 32 remain, so the Vacation balance totals 40.
            Assert.Equal((8.0, 32.0), (double.Parse(vacation.UsedHours, Inv), double.Parse(vacation.RemainingHours, Inv)));
            // Because the approved request is dated Today, the dashboard counts one person off
            // today.
            Assert.Equal(1, (await pto.GetPTODashboardSummary(Id(a), a.fldAccountKey, 0, false)).OffTodayTotal);
        }

        private static async Task<Pto> Balance(IPto pto, AccountAuthData a, long employeeId)
            => (await pto.GetAllPTO(Id(a), a.fldAccountKey, 0, employeeId, false, false)).PTOSummaryList.Single(p => p.PTOType == "Vacation");

        [Fact]
        public async Task MessageSentShowsInTheConversationAsUnreadUntilRead()
        {
            var a = await SignUpAsync();
            long employeeId = long.Parse((await AddEmployeeAsync(a, "Gus")).EmployeeID);
            var messaging = Get<IMessaging>();
            // Only the employee is listed as a user; the owner takes part through the ids passed
            // to SaveConversation.
            var conversation = new Conversation { Subject = "Shift swap", Users = new ObservableCollection<ConversationUser> { new ConversationUser { EmployeeID = employeeId } } };
            var created = await messaging.SaveConversation(Id(a), a.fldAccountKey, Id(a), Id(a), 0, 0, conversation);
            // The owner's unique user id is sent with the message as its sender.
            string ownerId = await messaging.GetUniqueUserId(Id(a), a.fldAccountKey, Id(a), 0, 0);
            Assert.True(await messaging.SaveConversationMessage(Id(a), a.fldAccountKey, Id(a), Id(a), 0, 0, created.ConversationPID,
                "Can you cover Friday?", ownerId, created.Users.ToList(), "", ""));

            Task<Conversation> Theirs() => messaging.GetConversations(Id(a), a.fldAccountKey, 0, 0, 0, employeeId).ContinueWith(t => t.Result.Single());
            // The employee, who did not send the message, sees one unread reply; the sender sees
            // none.
            Assert.Equal(1, (await Theirs()).RepliesSinceLastRead);
            Assert.Equal(0, (await messaging.GetConversations(Id(a), a.fldAccountKey, Id(a), Id(a), 0, 0)).Single().RepliesSinceLastRead);
            var message = (await messaging.GetConversationMessages(Id(a), a.fldAccountKey, created.ConversationPID, 0, 0, 0, employeeId)).Single();
            // Read as the employee, the owner's message is marked Incoming.
            Assert.Equal(("Can you cover Friday?", true), (message.Message, message.Incoming));

            Assert.True(await messaging.UpdateConversationRead(Id(a), a.fldAccountKey, 0, 0, 0, employeeId, created.ConversationPID));
            // After UpdateConversationRead for the employee, the unread count drops to zero.
            Assert.Equal(0, (await Theirs()).RepliesSinceLastRead);
        }

        [Fact]
        public async Task ChatMessageReachesTheOtherUsersOpenConversation()
        {
            var a = await SignUpAsync();
            long employeeId = long.Parse((await AddEmployeeAsync(a, "Ida")).EmployeeID);
            await UseAppSettingsAsync(a);
            var created = await Get<IMessaging>().SaveConversation(Id(a), a.fldAccountKey, Id(a), Id(a), 0, 0,
                new Conversation { Subject = "Today", Users = new ObservableCollection<ConversationUser> { new ConversationUser { EmployeeID = employeeId } } });
            // Two ChatService instances stand for two users on one machine.
            IChat owner = new ChatService(), employee = new ChatService();
            var received = new TaskCompletionSource<ConversationMessage>();
            // TrySetResult lets a repeated event pass without throwing once the result is set.
            employee.NewMessage += (s, e) => received.TrySetResult(e.Message);
            try
            {
                // The employee connects and joins first, so it is listening before the owner
                // sends.
                foreach (var (chat, user) in new[] { (employee, created.Users.Single(u => u.EmployeeID == employeeId)), (owner, created.CurrentUser) })
                {
                    await chat.CreateConnection(created.ConversationGuid);
                    await chat.JoinConversation(user);
                    Assert.True(chat.IsConnected);
                }
                await owner.SendMessage(new ConversationMessage { Message = "Running late", ConversationID = created.ConversationPID, UserName = "Ann Owner" },
                    created.CurrentUser, new List<string>(), created);
                // WaitAsync ends with a TimeoutException after 20 seconds instead of hanging if
                // the message never arrives.
                var message = await received.Task.WaitAsync(TimeSpan.FromSeconds(20));
                Assert.Equal(("Running late", true), (message.Message, message.Incoming));
            }
            finally
            {
                // Both hub connections are stopped even when an assert fails.
                owner.StopHubConnection();
                employee.StopHubConnection();
            }
        }

        [Fact]
        public async Task ShiftScheduledForAnEmployeeIsListed()
        {
            var a = await SignUpAsync();
            long employeeId = long.Parse((await AddEmployeeAsync(a, "Jo")).EmployeeID);
            // The shift starts at 09:00 UTC tomorrow and is created through the server's test-only
            // endpoint.
            var start = DateTime.UtcNow.Date.AddDays(1).AddHours(9);
            _server.Post("test/shift", new { AccountID = Id(a), AccountKey = a.fldAccountKey, EmployeeID = employeeId, Start = start, End = start.AddHours(8), Notes = "Front desk" });
            // The query spans from the shift's date to six days later, which includes the shift.
            var schedules = await Get<ISchedule>().GetAllScheduleAsync(Id(a), a.fldAccountKey, 0, Id(a), 0, employeeId, 0,
                start.Date.ToString("MM/dd/yyyy", Inv), start.Date.AddDays(6).ToString("MM/dd/yyyy", Inv), false);
            var shift = schedules.ScheduleList.Single();
            Assert.Equal(("Jo Tester", "Front desk"), (shift.EmployeeName, shift.ShiftNotes));
            // EndDateTime comes back as a string; parsed with invariant culture, it equals start
            // plus 8 hours.
            Assert.Equal(start.AddHours(8), DateTime.Parse(shift.EndDateTime, Inv));
        }

        [Fact]
        public async Task ForgottenPasswordIsResetByTheMailedLink()
        {
            var a = await SignUpAsync();
            int since = _server.LineCount;
            // The reply text names the address the reset was sent to.
            Assert.Contains(a.UserName, await Get<IFogotPassword>().ForgotPasswordAsync(a.UserName));
            // The token is the run of non-space characters after "resetToken=" in the logged mail.
            string token = Regex.Match(_server.WaitForLine(l => l.Contains("to=" + a.UserName) && l.Contains("resetToken="), since), "resetToken=(\\S+)").Groups[1].Value;
            var auth = Get<IAuthentication>();
            var reset = await auth.VerifyPasswordResetCode(token);
            Assert.True(reset.IsResetTokenValid);
            Assert.True(await auth.ResetPassword(reset, "Changed9"));
            Assert.Equal(LoginResult.LoginSuccessful, await LogInAsync(a.UserName, "Changed9"));
            Assert.Equal(LoginResult.InvalidUserNamePassword, await LogInAsync(a.UserName, Password));
            // Once used, the reset token no longer checks as valid, and only the new password logs
            // in.
            Assert.False((await auth.VerifyPasswordResetCode(token)).IsResetTokenValid);
        }

        [Fact]
        public async Task InvitesAreSentByMailAndText()
        {
            var a = await SignUpAsync();
            string email = NewEmail();
            int since = _server.LineCount;
            Assert.True(await Get<IEmail>().SendEmailInviteAsync(Id(a), a.fldAccountKey, email, "Kim", "Ann Owner", "Temp1234", "employee"));
            // WaitForLine filters by the "[mail]" tag, so the same since value also serves for the
            // text message below.
            Assert.Contains("password=Temp1234", _server.WaitForLine(l => l.Contains("[mail]") && l.Contains("to=" + email), since));
            Assert.True(await Get<ISMS>().SendTextInviteAsync(Id(a), a.fldAccountKey, 0, "5559876543", "Ann Owner", "Kim", email, "Temp1234", "employee"));
            Assert.Contains("login=" + email, _server.WaitForLine(l => l.Contains("[sms]") && l.Contains("5559876543"), since));
        }

        [Fact]
        public async Task BreadcrumbsUploadedAreQueriedByEmployeeAndDates()
        {
            var a = await SignUpAsync();
            long employeeId = long.Parse((await AddEmployeeAsync(a, "Lu")).EmployeeID);
            var now = DateTime.UtcNow;
            // Builds three crumbs at -3, -2 and -1 hours from now, with latitudes 45.47, 45.48 and
            // 45.49 and notes "h-3", "h-2" and "h-1".
            var crumbs = new[] { -3, -2, -1 }.Select(h => new GPSBreadCrumb(45.5 + h / 100.0, -122.6, now.AddHours(h), now, punchLogFID: 7, note: "h" + h)).ToList();
            var service = Get<IGPSBreadCrumb>();
            Assert.NotNull(await service.SaveGPSBreadCrumbsAsync(new GPSBreadCrumbs { AccountID = Id(a), AccountKey = a.fldAccountKey, EmployeeID = employeeId, PunchLogFID = 7, GPSBreadCrumbList = crumbs }));

            // The window from 2.5 hours ago to now leaves out the -3 h crumb, so "h-2" and "h-1"
            // come back in time order.
            var read = await service.GetGPSBreadCrumbs(Id(a), a.fldAccountKey, employeeId, true, 7, now.AddHours(-2.5), now, 0);
            Assert.Equal(new[] { "h-2", "h-1" }, read.Select(c => c.Note));
            // An employee with no crumbs gets an empty list, not null.
            Assert.Empty(await service.GetGPSBreadCrumbs(Id(a), a.fldAccountKey, employeeId + 1, true, 0, now.AddHours(-4), now, 0));
        }

        [Fact]
        public async Task PushRegistrationIsCreatedUsedAndDeleted()
        {
            var a = await SignUpAsync();
            var push = Get<IPushNotification>();
            var tags = new List<string> { "account:" + a.fldAccountPID };
            string id = (await push.GetPushRegistrationIdOrRequestNewOne(Id(a), a.fldAccountKey, "handle-1")).RegistrationID;
            Assert.True(await push.CreateOrUpdatePushRegistration(Id(a), a.fldAccountKey, "admin", id, 0, 0, 0,
                new DeviceRegistration { Platform = "fcm", Handle = "handle-1", Tags = tags }));
            // Asking again with the same handle returns the same registration id.
            Assert.Equal(id, (await push.GetPushRegistrationIdOrRequestNewOne(Id(a), a.fldAccountKey, "handle-1")).RegistrationID);

            int since = _server.LineCount;
            Assert.True(await push.SendPushNotification(Id(a), a.fldAccountKey, "Schedule", "Shifts posted", tags));
            // The server logs the push under "[push]" with the registration id, which shows the
            // tag reached this registration.
            Assert.Contains("Shifts posted", _server.WaitForLine(l => l.Contains("[push]") && l.Contains(id), since));

            Assert.True(await push.DeletePushRegistration(Id(a), a.fldAccountKey, id));
            // After deletion the same handle is given a new id.
            Assert.NotEqual(id, (await push.GetPushRegistrationIdOrRequestNewOne(Id(a), a.fldAccountKey, "handle-1")).RegistrationID);
        }

        [Fact]
        public async Task ContactUsRequestIsSent()
        {
            var a = await SignUpAsync();
            int since = _server.LineCount;
            Assert.True(await Get<IContact>().SaveContactUSAsync(Id(a), a.fldAccountKey, "Ann Owner", a.UserName, "5551234567", "Plans", "Which plan fits?", "Billing"));
            // The server logs the request with its subject, and the message appears in that same
            // line.
            Assert.Contains("Which plan fits?", _server.WaitForLine(l => l.Contains("Contact us: Plans"), since));
        }

        [Fact]
        public async Task PhotoUploadedAndAttachedToAPunchIsReadBack()
        {
            var a = await SignUpAsync();
            long employeeId = long.Parse((await AddEmployeeAsync(a, "Hal")).EmployeeID);
            // The returned PunchInPunchLogId is what the attachment is tied to and looked up by.
            var punched = await Get<IPunch>().PunchInAsync(Id(a), a.fldAccountKey, employeeId, "", "", "", 0, 0, 0, 2, 0, 0, 0, "");
            await UseAppSettingsAsync(a);

            byte[] photo = { 0xFF, 0xD8, 0xFF, 0xE0, 1, 2, 3, 4 };
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".jpg");
            File.WriteAllBytes(file, photo);
            // UploadPhoto returns the storage key, used below as both AwsKey and FileName; the
            // local file is only needed until the upload finishes.
            string key = await Get<IAmazonWebService>().UploadPhoto(file, Path.GetFileName(file));
            File.Delete(file);
            var attachments = Get<IAttachment>();
            Assert.True(await attachments.SaveAttachmentsAsync(Id(a), a.fldAccountKey, new List<Attachment> { new Attachment
            {
                CategoryType = AttachmentCategoryType.PunchIn, RecordFID = punched.PunchInPunchLogId, EmployeeFID = employeeId,
                AwsKey = key, FileName = key, AttachedDateTime = DateTime.UtcNow,
            } }));

            var stored = (await attachments.GetAttachments(Id(a), a.fldAccountKey, AttachmentCategoryType.PunchIn, punched.PunchInPunchLogId)).Single();
            using var http = new HttpClient();
            // The presigned URL serves back exactly the uploaded bytes.
            Assert.Equal(photo, await http.GetByteArrayAsync(stored.PreSignedUrl));

            Assert.True(await attachments.DeleteAttachmentsAsync(Id(a), a.fldAccountKey, new List<long> { stored.AttachmentPID }));
            Assert.Empty(await attachments.GetAttachments(Id(a), a.fldAccountKey, AttachmentCategoryType.PunchIn, punched.PunchInPunchLogId));
            // After the attachment is deleted, its URL returns 404, so the stored file is removed
            // as well as the record.
            Assert.Equal(HttpStatusCode.NotFound, (await http.GetAsync(stored.PreSignedUrl)).StatusCode);
        }
    }
}
