// Part of the stand-in for the app's server: conversations and messages. Conversations are listed
// per user, created with their users, messages read by page, sent, marked read, and counted unread.
// A user is the account owner (AccountUserID / ConversationUser.AccountID), an additional
// administrator, a manager or an employee; each has a unique user id "{account}-{O|A|M|E}-{id}".
namespace ZenlaNor.Server;

public sealed record Me(long Owner, long Admin, long Manager, long Employee)
{
    public bool Matches(ConvUser u)
        => (u.AccountID > 0 && u.AccountID == Owner) || (u.AdministratorID > 0 && u.AdministratorID == Admin)
           || (u.ManagerID > 0 && u.ManagerID == Manager) || (u.EmployeeID > 0 && u.EmployeeID == Employee);
}

public static class MessagingEndpoints
{
    public const int PageSize = 25;

    public static void Map(WebApplication app, Store store)
    {
        Api.Post(app, store, "GetConversations", r =>
        {
            var a = store.Auth(r);
            if (a == null)
                return Api.Fail("Invalid account.");
            var me = MeOf(a, r);
            var list = a.Conversations.Where(c => c.Users.Any(me.Matches)).OrderByDescending(c => c.UpdatedOn)
                .Select(c => (object)ConversationJson(a, c, c.Users.First(me.Matches))).ToList();
            return Api.Ok(list);
        });
        Api.Post(app, store, "SaveConversation", r => SaveConversation(store, r));
        Api.Post(app, store, "GetConversationUsers", r =>
        {
            var c = Conversation(store, r, out var a);
            return c == null ? Api.Fail("Conversation not found.") : Api.Ok(c.Users.Select(u => UserJson(c, u)).ToList());
        });
        Api.Post(app, store, "SaveConversationUsers", r => SaveUsers(store, r));
        Api.Post(app, store, "GetConversationUserDetails", r =>
        {
            var c = Conversation(store, r, out var a);
            var u = c?.Users.FirstOrDefault(MeOf(a, r).Matches);
            return u == null ? Api.Fail("Not a user of this conversation.") : Api.Ok(UserJson(c, u));
        });
        Api.Post(app, store, "GetConversationMessages", r =>
        {
            var c = Conversation(store, r, out var a);
            var u = c?.Users.FirstOrDefault(MeOf(a, r).Matches);
            if (u == null)
                return Api.Fail("Not a user of this conversation.");
            return Api.Ok(c.Messages.OrderBy(m => m.Id).TakeLast(PageSize).Select(m => MessageJson(m, u)).ToList());
        });
        Api.Post(app, store, "GetConversationMessagesPage", r =>
        {
            var c = Conversation(store, r, out var a);
            var u = c?.Users.FirstOrDefault(MeOf(a, r).Matches);
            if (u == null)
                return Api.Fail("Not a user of this conversation.");
            long before = r.Long("ConversationMessageID");
            return Api.Ok(c.Messages.Where(m => before <= 0 || m.Id < before).OrderBy(m => m.Id).TakeLast(PageSize).Select(m => MessageJson(m, u)).ToList());
        });
        Api.Post(app, store, "UpdateConversationRead", r =>
        {
            var c = Conversation(store, r, out var a);
            var u = c?.Users.FirstOrDefault(MeOf(a, r).Matches);
            if (u == null)
                return Api.Fail("Not a user of this conversation.", false);
            u.LastReadDate = DateTime.UtcNow;
            return Api.Ok(true);
        });
        Api.Post(app, store, "SaveConversationMessage", r => SaveMessage(store, r));
        Api.Post(app, store, "GetUniqueUserId", r =>
        {
            var a = store.Auth(r);
            if (a == null)
                return Api.Fail("Invalid account.");
            var u = Normalize(store, a, new ConvUser { AdministratorID = r.Long("AdministratorID"), ManagerID = r.Long("ManagerID"), EmployeeID = r.Long("EmployeeID"), AccountID = r.Long("AccountUserID") });
            return u.UniqueUserID == null ? Api.Fail("Unknown user.") : Api.Ok(u.UniqueUserID);
        });
    }

    public static Me MeOf(Account a, Req r)
    {
        long owner = r.Long("AccountUserID");
        long admin = r.Long("AdministratorID");
        if (admin == a.Id)
        {
            owner = a.Id;
            admin = 0;
        }
        return new Me(owner, admin, r.Long("ManagerID"), r.Long("EmployeeID"));
    }

    /// <summary>Keeps one identity per user (owner, admin, manager or employee, in that order) and
    /// fills its name and unique id.</summary>
    public static ConvUser Normalize(Store store, Account a, ConvUser u)
    {
        if (u.AdministratorID == a.Id)
        {
            u.AccountID = a.Id;
            u.AdministratorID = 0;
        }
        if (u.AccountID > 0 && u.AccountID != a.Id)
            u.AccountID = 0;
        if (u.AccountID > 0)
        {
            u.AdministratorID = u.ManagerID = u.EmployeeID = 0;
            u.UserName = Roles.OwnerName(store, a);
            u.UniqueUserID = $"{a.Id}-O-{a.Id}";
        }
        else if (a.Admins.FirstOrDefault(x => x.Id == u.AdministratorID) is AdminUser ad)
        {
            u.ManagerID = u.EmployeeID = 0;
            u.UserName = ad.Name;
            u.UniqueUserID = $"{a.Id}-A-{ad.Id}";
        }
        else if (a.Managers.FirstOrDefault(x => x.Id == u.ManagerID) is ManagerUser m)
        {
            u.AdministratorID = u.EmployeeID = 0;
            u.UserName = m.Name;
            u.UniqueUserID = $"{a.Id}-M-{m.Id}";
        }
        else if (a.Employees.FirstOrDefault(x => x.Id == u.EmployeeID) is EmployeeRec e)
        {
            u.AdministratorID = u.ManagerID = 0;
            u.UserName = e.Name;
            u.UniqueUserID = $"{a.Id}-E-{e.Id}";
        }
        else
        {
            u.UniqueUserID = null;
        }
        return u;
    }

    private static ConversationRec Conversation(Store store, Req r, out Account a)
    {
        a = store.Auth(r);
        long id = r.Long("ConversationID");
        return a?.Conversations.FirstOrDefault(c => c.Id == id);
    }

    private static long? N(long v) => v > 0 ? v : null;

    public static object UserJson(ConversationRec c, ConvUser u) => new
    {
        Id = u.Id,
        u.UniqueUserID,
        u.UserName,
        AccountID = N(u.AccountID),
        AdministratorID = N(u.AdministratorID),
        ManagerID = N(u.ManagerID),
        EmployeeID = N(u.EmployeeID),
        RepliesSinceLastRead = Unread(c, u),
        ConversationID = c.Id,
        u.LastReadDate,
        ConnectionId = "",
        u.IsActive,
    };

    public static int Unread(ConversationRec c, ConvUser u) => c.Messages.Count(m => m.UserId != u.Id && m.CreatedOn > u.LastReadDate);

    public static object MessageJson(MessageRec m, ConvUser viewer) => new
    {
        ConversationMessagePID = m.Id,
        m.CreatedOn,
        m.AccountDateTime,
        Message = m.Text,
        ConversationID = m.ConversationId,
        m.UserId,
        m.UserName,
        Initials = string.Concat(m.UserName.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(w => char.ToUpperInvariant(w[0]))),
        Incoming = viewer == null || m.UserId != viewer.Id,
    };

    public static object ConversationJson(Account a, ConversationRec c, ConvUser me)
    {
        int unread = Unread(c, me);
        return new
        {
            ConversationPID = c.Id,
            Id = c.Id,
            c.CreatedOn,
            c.UpdatedOn,
            c.Subject,
            AccountID = a.Id,
            Users = c.Users.Select(u => UserJson(c, u)).ToList(),
            CurrentUser = UserJson(c, me),
            RepliesSinceLastRead = unread,
            me.LastReadDate,
            ConversationGuid = c.Guid,
            HasNewMessages = unread > 0,
            NewMessagesText = unread == 0 ? "" : unread == 1 ? "1 new message" : $"{unread} new messages",
        };
    }

    private static ConvUser UserFrom(Store store, Account a, Req u) => Normalize(store, a, new ConvUser
    {
        AccountID = u.Long("AccountID"),
        AdministratorID = u.Long("AdministratorID"),
        ManagerID = u.Long("ManagerID"),
        EmployeeID = u.Long("EmployeeID"),
    });

    private static Reply SaveConversation(Store store, Req r)
    {
        var a = store.Auth(r);
        if (a == null)
            return Api.Fail("Invalid account.");
        var me = MeOf(a, r);
        var body = r.Sub("Conversation");
        long id = body.Long("ConversationPID", "Id");
        var c = id > 0 ? a.Conversations.FirstOrDefault(x => x.Id == id) : null;
        if (id > 0 && c == null)
            return Api.Fail("Conversation not found.");
        if (c != null && !c.Users.Any(me.Matches))
            return Api.Fail("Not a user of this conversation.");
        var now = DateTime.UtcNow;
        if (c == null)
        {
            c = new ConversationRec { Id = store.NewId(), Guid = Guid.NewGuid().ToString(), CreatedOn = now };
            a.Conversations.Add(c);
            // The creator comes first; the one posting it is a user even when left out.
            var creator = Normalize(store, a, new ConvUser { AccountID = me.Owner, AdministratorID = me.Admin, ManagerID = me.Manager, EmployeeID = me.Employee });
            if (creator.UniqueUserID != null)
                c.Users.Add(Sub(store, c, creator, now));
        }
        c.Subject = body.Str("Subject");
        c.UpdatedOn = now;
        foreach (var u in body.List("Users").Select(x => UserFrom(store, a, x)).Where(u => u.UniqueUserID != null))
            if (!c.Users.Any(x => x.UniqueUserID == u.UniqueUserID))
                c.Users.Add(Sub(store, c, u, DateTime.MinValue));
        if (c.Users.Count < 2)
        {
            a.Conversations.Remove(c);
            return Api.Fail("A conversation needs at least one other user.");
        }
        var mine = c.Users.First(me.Matches);
        ChatHub.ConversationUpdated(store, a, c, null);
        return Api.Ok(ConversationJson(a, c, mine));
    }

    private static ConvUser Sub(Store store, ConversationRec c, ConvUser u, DateTime lastRead)
    {
        u.Id = store.NewId();
        u.ConversationId = c.Id;
        u.LastReadDate = lastRead;
        return u;
    }

    private static Reply SaveUsers(Store store, Req r)
    {
        var a = store.Auth(r);
        if (a == null)
            return Api.Fail("Invalid account.", false);
        foreach (var item in r.List("ConversationUsers"))
        {
            var c = a.Conversations.FirstOrDefault(x => x.Id == item.Long("ConversationID"));
            if (c == null)
                return Api.Fail("Conversation not found.", false);
            var u = UserFrom(store, a, item);
            if (u.UniqueUserID == null)
                continue;
            var existing = c.Users.FirstOrDefault(x => x.UniqueUserID == u.UniqueUserID);
            if (existing == null)
                c.Users.Add(existing = Sub(store, c, u, DateTime.MinValue));
            if (item.Has("IsActive"))
                existing.IsActive = item.Bool("IsActive");
            c.UpdatedOn = DateTime.UtcNow;
        }
        return Api.Ok(true);
    }

    private static Reply SaveMessage(Store store, Req r)
    {
        var c = Conversation(store, r, out var a);
        if (c == null)
            return Api.Fail(a == null ? "Invalid account." : "Conversation not found.", false);
        string uid = r.Str("CurrentUserUniqueId");
        var me = MeOf(a, r);
        var sender = c.Users.FirstOrDefault(u => uid.Length > 0 && u.UniqueUserID == uid) ?? c.Users.FirstOrDefault(me.Matches);
        if (sender == null)
            return Api.Fail("Not a user of this conversation.", false);
        string text = r.Str("Message");
        if (text.Trim().Length == 0)
            return Api.Fail("The message is empty.", false);
        var now = DateTime.UtcNow;
        var m = new MessageRec { Id = store.NewId(), ConversationId = c.Id, CreatedOn = now, AccountDateTime = a.LocalNow, Text = text, UserId = sender.Id, UserName = sender.UserName };
        c.Messages.Add(m);
        c.UpdatedOn = now;
        sender.LastReadDate = now;
        // Push notifications to the other users' registered devices are "sent" to the log.
        foreach (var other in c.Users.Where(u => u != sender))
        {
            foreach (var reg in a.PushRegistrations.Where(p => (other.EmployeeID > 0 && p.EmployeeID == other.EmployeeID) || (other.ManagerID > 0 && p.ManagerID == other.ManagerID) || (other.AdministratorID > 0 && p.AdditionalAdminID == other.AdministratorID) || (other.AccountID > 0 && p.UserRole.Contains("admin", StringComparison.OrdinalIgnoreCase) && p.AdditionalAdminID == 0)))
                Store.Send("push", reg.RegistrationID, r.Str("PushNotificationTitle") is { Length: > 0 } t ? t : c.Subject, r.Str("PushNotificationBody") is { Length: > 0 } b ? "body=\"" + b + "\"" : "body=\"" + text + "\"");
        }
        return Api.Ok(true);
    }
}
