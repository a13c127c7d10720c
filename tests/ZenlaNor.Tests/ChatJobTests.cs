/*
 * End-to-end tests of messaging and push notifications, run against the live server fixture that
 * the "app" collection shares. Each test creates its own company, seeds employees, conversations
 * and messages with direct server posts, logs in through the app, and drives its pages with
 * AppDriver on the main thread. It waits on view-model state with timeouts instead of fixed
 * sleeps. The other user acts by posting to the server and, for real-time checks, through a second
 * ChatService joined to the conversation hub. Helpers at the end wrap the server calls, find
 * controls by walking the logical tree, and read the alerts the app showed.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Services;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.TabView;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using ZenlaNor.Enums;
using ZenlaNor.Helpers;
using ZenlaNor.Models.Entities;
using ZenlaNor.Services.Entities;
using ZenlaNor.ViewModels;
using ZenlaNor.ViewModels.More;
using ZenlaNor.ViewModels.Messaging;
using ZenlaNor.Views;
using ZenlaNor.Views.Messaging;

namespace ZenlaNor.Tests
{
    /// <summary>
    /// Messages and push: the conversation list, a new conversation, reading and sending
    /// in real time over the server's hub, and the device's push registration. The other user is
    /// an employee of the same account, acting through the server and a second ChatService.
    /// </summary>
    [Collection("app")]
    public class ChatJobTests
    {
        /// <summary>
        /// Injected by xUnit from the collection, so all these tests post to one running server.
        /// </summary>
        private readonly ServerFixture _server;

        public ChatJobTests(ServerFixture server)
        {
            _server = server;
        }

        [Fact]
        public void ChatButtonAndMoreTileListTheConversationsNewestFirstWithUnreadCounts()
        {
            // A fresh company per test keeps the counts and lists below free of earlier tests'
            // data.
            var company = TestCompany.Create(_server);
            long eve = AddEmployee(company, "Eve");
            EveStarts(company, eve, "Older subject");
            // Started second, this conversation must list first. Its two messages are the only
            // unread ones, so the badge below reads "2".
            var newer = EveStarts(company, eve, "Newer subject");
            EveSays(company, eve, newer, "Can you swap Friday?");
            EveSays(company, eve, newer, "Or Saturday?");

            var dashboard = company.LogIn();
            // The badge fills in after login loads the counts, so it is waited for rather than
            // read at once.
            AppDriver.WaitUntil(() => Vm(dashboard).ChatBadgeText == "2", what: "the chat badge");
            Vm(dashboard).ChatButtonClickedCommand.Run();
            var list = Loaded(AppDriver.WaitFor<ConversationsPage>());
            AppDriver.OnMain(() =>
            {
                // Newest first: the conversation Eve started last heads the list.
                Assert.Equal(new[] { "Newer subject", "Older subject" }, list.Conversations.Select(c => c.SubjectSummary));
                Assert.Equal("2 new messages", list.Conversations[0].NewMessagesText);
                Assert.True(list.Conversations[0].HasNewMessages);
                Assert.False(list.Conversations[1].HasNewMessages);
                // Only the other participant shows, by the first name given and the "Staff" last
                // name that AddEmployee always uses.
                Assert.Equal("Eve Staff", list.Conversations[0].UsersSummary);
            });

            // Going back and in again through the More tab's Chat tile must show the same two
            // conversations.
            list.BackCommand.Run();
            TapMoreTile(AppDriver.WaitFor<DashboardPage>(), "Chat");
            Assert.Equal(2, Loaded(AppDriver.WaitFor<ConversationsPage>()).Conversations.Count);
        }

        [Fact]
        public void NewConversationWithAnEmployeeIsSavedAndOpens()
        {
            var company = TestCompany.Create(_server);
            long eve = AddEmployee(company, "Eve");
            // Adding a manager gives two people to choose from: Mo and Eve.
            Assert.True((bool)_server.Post("api/SaveManager", new { company.AccountId, company.AccountKey, FirstName = "Mo", LastName = "Boss", Email = $"mo-{Guid.NewGuid():N}@corp.example", Password = "Secret12" })["Success"]);

            Vm(company.LogIn()).ChatButtonClickedCommand.Run();
            Loaded(AppDriver.WaitFor<ConversationsPage>()).NewConversationCommand.Run();
            var page = AppDriver.WaitFor<NewConversationPage>();
            var vm = AppDriver.OnMain(() => (NewConversationViewModel)((BindableObject)page).BindingContext);
            // Both people must be loaded and loading finished before fields are set, or a later
            // load could reset them.
            AppDriver.WaitUntil(() => vm.ConversationParticipants.Count == 2 && !vm.IsLoading, what: "the participants");
            AppDriver.OnMain(() =>
            {
                Assert.Contains(vm.ConversationParticipants, p => p.Role == UserRoles.Manager && p.DisplayUserName.Contains("Mo"));
                // the owner is not offered to themself
                Assert.DoesNotContain(vm.ConversationParticipants, p => p.Role == UserRoles.Admin);
                // The first Entry in the page's tree is the subject field.
                Find<Entry>(page).Text = "Friday shift";
                // Only Eve is picked, so Mo must not end up in the saved conversation.
                vm.ConversationParticipants.Single(p => p.Role == UserRoles.Employee).IsSelected = true;
            });
            TapButton(page, "Start Conversation");

            var opened = AppDriver.WaitFor<ConversationPage>();
            // Saving opens the new conversation, titled with its subject.
            Assert.Equal("Friday shift", AppDriver.OnMain(() => ((ConversationViewModel)((BindableObject)opened).BindingContext).Title));
            var evesList = (JArray)_server.Post("api/GetConversations", new { company.AccountId, company.AccountKey, EmployeeID = eve })["Data"];
            var saved = Assert.Single(evesList);
            Assert.Equal("Friday shift", (string)saved["Subject"]);
            // Read as Eve sees it: one conversation with the owner first, then Eve, and no Mo.
            Assert.Equal(new[] { "Olive Owner", "Eve Staff" }, saved["Users"].Select(u => (string)u["UserName"]));
        }

        [Fact]
        public void MessagesGoBothWaysInRealTimeAndTheDashboardBadgeFollows()
        {
            var company = TestCompany.Create(_server);
            long eve = AddEmployee(company, "Eve");
            var conversation = EveStarts(company, eve, "Shift swap");
            EveSays(company, eve, conversation, "Can you swap Friday?");

            var dashboard = company.LogIn();
            Vm(dashboard).ChatButtonClickedCommand.Run();
            var list = Loaded(AppDriver.WaitFor<ConversationsPage>());
            // Setting the selected item is what a tap on the row does; it opens the conversation.
            AppDriver.OnMain(() => Find<ListView>(AppDriver.Shown).SelectedItem = list.Conversations[0]);
            var page = AppDriver.WaitFor<ConversationPage>();
            var vm = AppDriver.OnMain(() => (ConversationViewModel)((BindableObject)page).BindingContext);
            // Eve's one message has to arrive and loading must end before the page is used.
            AppDriver.WaitUntil(() => vm.Conversation.Messages.Count == 1 && !vm.IsLoading, what: "the messages");
            // Eve's message shows as incoming on the owner's page.
            Assert.True(AppDriver.OnMain(() => vm.Conversation.Messages[0].Incoming));

            // Eve's app has the same conversation open.
            var eveApp = new ChatService();
            // A concurrent queue, because the hub's handler may run on another thread than the one
            // polling it.
            var eveGot = new ConcurrentQueue<ConversationMessage>();
            eveApp.NewMessage += (s, e) => eveGot.Enqueue(e.Message);
            // CurrentUser in Eve's copy of the conversation identifies her to the hub.
            var eveUser = conversation["CurrentUser"].ToObject<ConversationUser>();
            // The connection for this conversation is made before joining it as Eve.
            eveApp.CreateConnection((string)conversation["ConversationGuid"]).Wait();
            eveApp.JoinConversation(eveUser).Wait();
            Assert.True(eveApp.HasJoinedConversation);

            AppDriver.OnMain(() => Find<Entry>(page).Text = "Yes, fine");
            TapButton(page, "Send");
            // The owner's reply reaches Eve's app over the hub, not just the server.
            AppDriver.WaitUntil(() => eveGot.Any(m => m.Message == "Yes, fine"), what: "Eve to get the reply");
            // The app shows its own message under the owner's name.
            Assert.Equal("Olive Owner", AppDriver.OnMain(() => vm.Conversation.Messages.Single(m => m.Message == "Yes, fine").UserName));
            // The server stores both messages in the order sent.
            Assert.Equal(new[] { "Can you swap Friday?", "Yes, fine" }, Messages(company, eve, conversation).Select(m => (string)m["Message"]));
            // The owner's own reply leaves nothing unread on the owner's side.
            Assert.Equal(0, (int)OwnersConversations(company)[0]["RepliesSinceLastRead"]);

            // Passing Eve's app makes EveSays send over the hub as well as save, so the open page
            // gets it live.
            EveSays(company, eve, conversation, "Thanks!", eveApp, eveUser);
            AppDriver.WaitUntil(() => vm.Conversation.Messages.Count == 3, what: "Eve's message on the open page");
            Assert.True(AppDriver.OnMain(() => vm.Conversation.Messages[2].Incoming && vm.Conversation.Messages[2].Message == "Thanks!"));
            // Shown on an open page, the message is marked read on the server, bringing the count
            // back to 0.
            AppDriver.WaitUntil(() => (int)OwnersConversations(company)[0]["RepliesSinceLastRead"] == 0, what: "the shown message to count as read");

            vm.BackCommand.Run();
            // back on the list, the conversation counts as read
            AppDriver.WaitUntil(() => AppDriver.Shown is ConversationsPage && !list.IsLoading && !list.Conversations[0].HasNewMessages, what: "the list read again");
            list.BackCommand.Run();
            // The timeout text is built once, before waiting, so it reports the badge as it was at
            // the start of the wait.
            AppDriver.WaitUntil(() => AppDriver.Shown == dashboard && Vm(dashboard).ChatBadgeText == "", 5, "the dashboard, all read (badge '" + Vm(dashboard).ChatBadgeText + "')");
            var appChat = AppPlatform.Service<ZenlaNor.Interfaces.Entities.IChat>();
            // Eve speaks only after the dashboard listens for updates; a message sent before that
            // would not move the badge.
            AppDriver.WaitUntil(() => appChat.IsGettingConversationUpdates, what: "the dashboard to listen for conversation updates");
            EveSays(company, eve, conversation, "See you then", eveApp, eveUser);
            // One new message from Eve takes the cleared badge to "1".
            AppDriver.WaitUntil(() => Vm(dashboard).ChatBadgeText == "1", what: "the badge to follow");
            // Dispose returns a task, so the test waits for Eve's connection to close.
            eveApp.Dispose().Wait();
        }

        [Fact]
        public void PullingTheMessagesDownLoadsTheEarlierPage()
        {
            var company = TestCompany.Create(_server);
            long eve = AddEmployee(company, "Eve");
            var conversation = EveStarts(company, eve, "Long thread");
            // Twenty-seven messages, two more than a page holds.
            for (int i = 1; i <= 27; i++)
                EveSays(company, eve, conversation, $"Message {i}");

            Vm(company.LogIn()).ChatButtonClickedCommand.Run();
            var list = Loaded(AppDriver.WaitFor<ConversationsPage>());
            AppDriver.OnMain(() => Find<ListView>(AppDriver.Shown).SelectedItem = list.Conversations[0]);
            var page = AppDriver.WaitFor<ConversationPage>();
            var vm = AppDriver.OnMain(() => (ConversationViewModel)((BindableObject)page).BindingContext);
            // The first load shows the latest 25 messages: 27 − 25 + 1 means it starts at "Message
            // 3".
            AppDriver.WaitUntil(() => vm.Conversation.Messages.Count == 25 && !vm.IsLoading, what: "the last page");
            Assert.Equal("Message 3", AppDriver.OnMain(() => vm.Conversation.Messages[0].Message));

            // A pull-down on the list asks for the earlier page.
            AppDriver.OnMain(() => ((IListViewController)Find<ListView>(page)).SendRefreshing());
            AppDriver.WaitUntil(() => vm.Conversation.Messages.Count == 27 && !vm.IsLoading, what: "the earlier page");
            // The 2 earlier messages go in front, so all 27 show in order.
            Assert.Equal(Enumerable.Range(1, 27).Select(i => $"Message {i}"), AppDriver.OnMain(() => vm.Conversation.Messages.Select(m => m.Message).ToList()));
        }

        [Fact]
        public void PushRegistrationIsMadeOnLoginUpdatedOnANewTokenAndDeletedOnLogout()
        {
            var company = TestCompany.Create(_server);
            var dashboard = company.LogIn();
            // The registration id starts empty and is filled in after login registers the device.
            AppDriver.WaitUntil(() => SettingHelper.PushRegistrationId != "", what: "the push registration");
            string registration = SettingHelper.PushRegistrationId;
            // The server holds that same registration for the device's current token.
            Assert.Equal(registration, RegistrationFor(company, SettingHelper.PushToken));

            // A new token delivered by the host must update the existing registration, not create
            // another.
            AndroidHost.Host.NewPushToken("fcm-renewed-" + Guid.NewGuid().ToString("N"));
            AppDriver.WaitUntil(() => RegistrationFor(company, SettingHelper.PushToken) == registration, what: "the registration to take the new token");

            // The token is kept before logout so the server can still be asked about it
            // afterwards.
            string token = SettingHelper.PushToken;
            // Accepts every alert that has an accept button; here that confirms the logout.
            Dialogs.AlertAnswer = a => a.Accept != null;
            TapButton(OpenMore(dashboard), "Logout");
            AppDriver.WaitFor<SignupLoginPage>();
            // After logout the server holds no registration for the token, so asking gives a
            // different id.
            Assert.NotEqual(registration, RegistrationFor(company, token));
        }

        [Fact]
        public void KioskModeDeletesThePushRegistration()
        {
            var company = TestCompany.Create(_server);
            var dashboard = company.LogIn();
            AppDriver.WaitUntil(() => SettingHelper.PushRegistrationId != "", what: "the push registration");
            string registration = SettingHelper.PushRegistrationId;

            Dialogs.AlertAnswer = a => a.Accept != null;
            // Turning on group punch mode asks for confirmation, which the answer above accepts.
            TapMoreTile(dashboard, "Group Punch Mode");
            AppDriver.WaitFor<GroupPunchPage>();
            AppDriver.WaitUntil(() => SettingHelper.StateData?.GroupPunchOn == true, what: "kiosk mode");
            // Entering kiosk mode deletes the registration, so the server no longer returns the
            // old id.
            AppDriver.WaitUntil(() => RegistrationFor(company, SettingHelper.PushToken) != registration, what: "the registration to be deleted");
        }

        [Fact]
        public void StartingFromANotificationOpensTheConversations()
        {
            var company = TestCompany.Create(_server);
            long eve = AddEmployee(company, "Eve");
            EveSays(company, eve, EveStarts(company, eve, "Late tomorrow"), "Running late");
            // Logging in stores the session that the relaunch below keeps.
            company.LogIn();

            // Relaunching with the data kept and from a notification opens the conversations
            // directly.
            AppDriver.Launch(keepData: true, fromNotification: true);
            var list = Loaded(AppDriver.WaitFor<ConversationsPage>());
            // One unread message uses the singular text.
            Assert.Equal("1 new message", AppDriver.OnMain(() => list.Conversations.Single().NewMessagesText));
        }

        [Fact]
        public void NewConversationNeedsASubjectAndAParticipant()
        {
            var company = TestCompany.Create(_server);
            AddEmployee(company, "Eve");
            Vm(company.LogIn()).ChatButtonClickedCommand.Run();
            Loaded(AppDriver.WaitFor<ConversationsPage>()).NewConversationCommand.Run();
            var page = AppDriver.WaitFor<NewConversationPage>();
            var vm = AppDriver.OnMain(() => (NewConversationViewModel)((BindableObject)page).BindingContext);
            // One participant only: the owner is not offered to themself.
            AppDriver.WaitUntil(() => vm.ConversationParticipants.Count == 1, what: "the participants");

            // Checks run one at a time, in order: subject missing, then subject too long, then no
            // participant.
            Assert.Equal(": Looks like you missed one or more required fields.\n\nSubject is required.", AlertAfter(() => TapButton(page, "Start Conversation")));
            // 151 characters is one over the 150 allowed.
            AppDriver.OnMain(() => Find<Entry>(page).Text = new string('x', 151));
            Assert.Equal(": Subject should not exceed 150 characters.", AlertAfter(() => TapButton(page, "Start Conversation")));
            AppDriver.OnMain(() => Find<Entry>(page).Text = "Friday");
            Assert.Equal(": Please select at least one participant.", AlertAfter(() => TapButton(page, "Start Conversation")));
            // Every check stops the save: the page stays and the server has no conversation.
            Assert.Same(page, AppDriver.Shown);
            Assert.Empty(OwnersConversations(company));
        }

        [Fact]
        public void AnEmptyMessageIsNotSentAndTheServerRefusesOutsiders()
        {
            var company = TestCompany.Create(_server);
            long eve = AddEmployee(company, "Eve");
            long bob = AddEmployee(company, "Bob");
            var conversation = EveStarts(company, eve, "Shift swap");

            Vm(company.LogIn()).ChatButtonClickedCommand.Run();
            var list = Loaded(AppDriver.WaitFor<ConversationsPage>());
            AppDriver.OnMain(() => Find<ListView>(AppDriver.Shown).SelectedItem = list.Conversations[0]);
            var page = AppDriver.WaitFor<ConversationPage>();
            var vm = AppDriver.OnMain(() => (ConversationViewModel)((BindableObject)page).BindingContext);
            AppDriver.WaitUntil(() => !vm.IsLoading, what: "the messages");
            // A whitespace-only message is not sent; the count of 1 below shows only the real one
            // went.
            AppDriver.OnMain(() => Find<Entry>(page).Text = "   ");
            TapButton(page, "Send");
            AppDriver.OnMain(() => Find<Entry>(page).Text = "Real one");
            TapButton(page, "Send");
            AppDriver.WaitUntil(() => vm.Conversation.Messages.Count == 1, what: "the sent message");
            // The server has only the real message.
            Assert.Equal(new[] { "Real one" }, Messages(company, eve, conversation).Select(m => (string)m["Message"]));

            // Bob is not in the conversation: he neither reads nor writes it.
            long id = (long)conversation["Id"];
            // Being outside the conversation, Bob's read and write are both refused with Success
            // false, and his list is empty.
            Assert.False((bool)_server.Post("api/GetConversationMessages", new { company.AccountId, company.AccountKey, EmployeeID = bob, ConversationID = id })["Success"]);
            Assert.False((bool)_server.Post("api/SaveConversationMessage", new { company.AccountId, company.AccountKey, EmployeeID = bob, ConversationID = id, Message = "hi" })["Success"]);
            Assert.Empty((JArray)_server.Post("api/GetConversations", new { company.AccountId, company.AccountKey, EmployeeID = bob })["Data"]);
        }

        // ---- helpers ----

        private long AddEmployee(TestCompany company, string first)
        {
            // A unique email per call lets tests add the same first name against the shared
            // server.
            var email = $"{first.ToLowerInvariant()}-{Guid.NewGuid():N}@corp.example";
            var saved = _server.Post("api/SaveEmployee", new { company.AccountId, company.AccountKey, fldEmployeeFirstName = first, fldEmployeeLastName = "Staff", fldEmailAddress = email, fldPassword = "Secret12" });
            // The server's reply is the failure message, so a refusal explains itself.
            Assert.True((bool)saved["Success"], saved.ToString());
            // The new employee's id is read by logging in as her and taking the first row.
            return (long)_server.Post("api/AccountLogin", new { EmailAddress = email, Password = "Secret12" })["Data"][0]["fldEmployeePID"];
        }

        /// <summary>The employee starts a conversation with the owner, as her app does; returns it as she sees it.</summary>
        private JObject EveStarts(TestCompany company, long eve, string subject)
        {
            // Eve is named by her employee id and the owner by the account id.
            var users = new object[] { new { EmployeeID = eve }, new { AccountID = company.AccountId } };
            // Data is the conversation as Eve sees it, including CurrentUser and Users.
            return (JObject)_server.Post("api/SaveConversation", new { company.AccountId, company.AccountKey, EmployeeID = eve, Conversation = new { Subject = subject, Users = users } })["Data"];
        }

        /// <summary>The employee sends a message: saved on the server, then (when her app is connected) sent over the hub to the conversation and to its users' lists.</summary>
        private void EveSays(TestCompany company, long eve, JObject conversation, string text, ChatService eveApp = null, ConversationUser eveUser = null)
        {
            long id = (long)conversation["Id"];
            // The message is saved as Eve, tagged with her unique id from the conversation.
            Assert.True((bool)_server.Post("api/SaveConversationMessage", new { company.AccountId, company.AccountKey, EmployeeID = eve, ConversationID = id, Message = text, CurrentUserUniqueId = (string)conversation["CurrentUser"]["UniqueUserID"] })["Success"]);
            // Without Eve's app the message is only saved, and open pages see it only when they
            // load again.
            if (eveApp == null)
                return;
            // The hub message goes to every other participant, found by unique id.
            var others = conversation["Users"].Select(u => (string)u["UniqueUserID"]).Where(u => u != eveUser.UniqueUserID).ToList();
            // A missing user id is sent as 0.
            var message = new ConversationMessage { ConversationID = id, Message = text, UserID = eveUser.Id ?? 0, UserName = eveUser.UserName, CreatedOn = DateTime.UtcNow, AccountDateTime = DateTime.Now };
            eveApp.SendMessage(message, eveUser, others, null).Wait();
        }

        private JArray Messages(TestCompany company, long eve, JObject conversation)
            => (JArray)_server.Post("api/GetConversationMessages", new { company.AccountId, company.AccountKey, EmployeeID = eve, ConversationID = (long)conversation["Id"] })["Data"];

        /// <summary>
        /// The owner's list is asked for by AccountUserID instead of an employee id.
        /// </summary>
        private JArray OwnersConversations(TestCompany company)
            => (JArray)_server.Post("api/GetConversations", new { company.AccountId, company.AccountKey, AccountUserID = company.AccountId })["Data"];

        /// <summary>The registration the server holds for a device token (a new id when it holds none).</summary>
        private string RegistrationFor(TestCompany company, string token)
            => (string)_server.Post("api/GetPushRegistrationIdOrRequestNewOne", new { company.AccountId, company.AccountKey, Handle = token })["Data"]["RegistrationID"];

        /// <summary>
        /// The dashboard's view model, read on the main thread as every binding read here is.
        /// </summary>
        private static DashboardViewModel Vm(DashboardPage page) => AppDriver.OnMain(() => (DashboardViewModel)((BindableObject)page).BindingContext);

        private static ConversationsViewModel Loaded(ConversationsPage page)
        {
            var vm = AppDriver.OnMain(() => (ConversationsViewModel)((BindableObject)page).BindingContext);
            // Loading counts as finished with rows or with the no-data flag, so an empty list
            // doesn't time out.
            AppDriver.WaitUntil(() => !vm.IsLoading && (vm.Conversations.Count > 0 || vm.NoData), what: "the conversations");
            return vm;
        }

        private static string AlertAfter(Action action)
        {
            // The count before the action marks where new alerts start; the alert at that index is
            // the first one the action showed.
            int before = Dialogs.Shown.Count;
            action();
            AppDriver.WaitUntil(() => Dialogs.Shown.Count > before, what: "an alert");
            return Dialogs.Shown[before];
        }

        private static void TapButton(Element page, string text)
            => AppDriver.OnMain(() => ((IButtonController)Find<Button>(page, b => b.Text == text)).SendClicked());

        /// <summary>
        /// The dashboard's tab with the given title, from its view model's items.
        /// </summary>
        private static SfTabItem Tab(DashboardPage page, string title) => AppDriver.OnMain(() => Vm(page).DashboardItems.First(t => t.Title == title));

        private static View OpenMore(DashboardPage page)
        {
            var tab = Tab(page, "More");
            // Raising the tab-tapped event acts as a tap; the page title changing shows the tab
            // opened.
            AppDriver.OnMain(() => Find<SfTabView>(page).NotifyTabItemTapped(tab));
            AppDriver.WaitUntil(() => Vm(page).CurrentPageTitle == "More", what: "the More tab");
            // The tab's content is where the More tiles and the Logout button live.
            return AppDriver.OnMain(() => tab.Content);
        }

        private static void TapMoreTile(DashboardPage page, string title)
        {
            var tab = Tab(page, "More");
            OpenMore(page);
            // The tiles load after the tab opens and can sit in either column, so both lists are
            // searched.
            AppDriver.WaitUntil(() => ((MoreViewModel)tab.Content.BindingContext).MenuItemsLeft.Concat(((MoreViewModel)tab.Content.BindingContext).MenuItemsRight).Any(i => i.PageTitle == title), what: $"the {title} tile");
            AppDriver.OnMain(() =>
            {
                // The tile is tapped through whichever list view shows it, with the item that list
                // holds.
                var list = Walk(tab.Content).OfType<SfListView>().First(l => ((IEnumerable<object>)l.ItemsSource).OfType<MoreMenuItem>().Any(i => i.PageTitle == title));
                list.NotifyItemTapped(((IEnumerable<object>)list.ItemsSource).OfType<MoreMenuItem>().First(i => i.PageTitle == title));
            });
        }

        /// <summary>
        /// Takes the first match in the tree's depth-first order; First throws when there is none.
        /// </summary>
        private static T Find<T>(Element root, Func<T, bool> match = null) where T : Element
            => Walk(root).OfType<T>().First(e => match == null || match(e));

        /// <summary>
        /// Yields a parent before its children, walking the logical tree recursively.
        /// </summary>
        private static IEnumerable<Element> Walk(Element e)
        {
            yield return e;
            foreach (var child in ((IElementController)e).LogicalChildren)
                foreach (var d in Walk(child))
                    yield return d;
        }
    }
}
