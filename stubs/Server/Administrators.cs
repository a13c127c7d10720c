// Part of the stand-in for the app's server: administrators (the owner plus additional ones) and
// managers: list, read, save, delete and e-mail checks.
namespace ZenlaNor.Server;

public static class AdministratorEndpoints
{
    public static void Map(WebApplication app, Store store)
    {
        Api.Post(app, store, "GetAllAdministrator", r =>
        {
            var a = store.Auth(r);
            return a == null ? Api.Fail("Invalid account.") : Api.Ok(new { AccountID = a.Id.ToString(Api.Inv), AdministratorList = Administrators(store, a) });
        });
        Api.Post(app, store, "GetAdministratorById", r =>
        {
            var a = store.Auth(r);
            if (a == null)
                return Api.Fail("Invalid account.");
            var admin = Administrators(store, a).FirstOrDefault(x => (string)x["AdministratorID"] == r.Long("AdministratorID").ToString(Api.Inv));
            return admin == null ? Api.Fail("Administrator not found.") : Api.Ok(admin);
        });
        Api.Post(app, store, "SaveAdministratorById", r => SaveAdministrator(store, r));
        Api.Post(app, store, "SendEmailAdministrator", r =>
        {
            var a = store.Auth(r);
            if (a == null)
                return Api.Fail("Invalid account.", false);
            Store.Send("mail", a.OwnerEmail, r.Str("Subject"), $"from=\"{r.Str("Name")}\" <{r.Str("EmailAddress")}> phone={r.Str("MobilePhone")} details=\"{r.Str("Details")}\"");
            return Api.Ok(true);
        });
        Api.Post(app, store, "CheckAdministratorEmailExist", r =>
        {
            string email = Store.Norm(r.Str("AdministratorEmail"));
            long id = r.Long("AdministratorID");
            bool taken = email.Length > 0 && Roles.Of(store, email).Any(h => (h.Role == Role.Owner || h.Role == Role.Administrator) && h.SupportId != id);
            return Api.Ok(taken);
        });
        Api.Post(app, store, "DeleteAdministratorById", r =>
        {
            var a = store.Auth(r);
            if (a == null)
                return Api.Fail("Invalid account.", false);
            long id = r.Long("AdministratorID");
            if (id == a.Id)
                return Api.Fail("The account owner cannot be deleted.", false);
            return a.Admins.RemoveAll(x => x.Id == id) > 0 ? Api.Ok(true) : Api.Fail("Administrator not found.", false);
        });

        Api.Post(app, store, "GetAllManagers", r =>
        {
            var a = store.Auth(r);
            return a == null ? Api.Fail("Invalid account.") : Api.Ok(new { AccountID = a.Id.ToString(Api.Inv), ManagerList = a.Managers.Select(m => ManagerJson(store, a, m)).ToList() });
        });
        Api.Post(app, store, "GetManagerById", r =>
        {
            var a = store.Auth(r);
            var m = a?.Managers.FirstOrDefault(x => x.Id == r.Long("ManagerID"));
            return m == null ? Api.Fail("Manager not found.") : Api.Ok(ManagerJson(store, a, m));
        });
        Api.Post(app, store, "SaveManager", r => SaveManager(store, r));
        Api.Post(app, store, "CheckManagerEmailExists", r =>
        {
            string email = Store.Norm(r.Str("Email"));
            long id = r.Long("ManagerID");
            return Api.Ok(email.Length > 0 && Roles.Of(store, email).Any(h => h.Role == Role.Manager && h.SupportId != id));
        });
        Api.Post(app, store, "DeleteManager", r =>
        {
            var a = store.Auth(r);
            if (a == null)
                return Api.Fail("Invalid account.", false);
            long id = r.Long("ManagerID");
            if (a.Managers.RemoveAll(x => x.Id == id) == 0)
                return Api.Fail("Manager not found.", false);
            foreach (var e in a.Employees.Where(e => e.ManagerId == id))
                e.Fields["ManagerID"] = "0";
            return Api.Ok(true);
        });
    }

    private static string ListName(string first, string last) => string.IsNullOrWhiteSpace(last) ? (first ?? "") : $"{last}, {first}";

    public static List<Dictionary<string, object>> Administrators(Store store, Account a)
    {
        var list = new List<Dictionary<string, object>>();
        var owner = store.FindPerson(a.OwnerEmail);
        list.Add(new Dictionary<string, object>
        {
            ["AdministratorID"] = a.Id.ToString(Api.Inv),
            ["AdministratorName"] = ListName(owner?.FirstName ?? a.ContactName, owner?.LastName ?? ""),
            ["AccountID"] = a.Id.ToString(Api.Inv),
            ["FirstName"] = owner?.FirstName ?? a.ContactName,
            ["LastName"] = owner?.LastName ?? "",
            ["EmailAddress"] = a.OwnerEmail,
            ["Password"] = owner?.Password ?? "",
            ["MobilePhone"] = owner?.Phone ?? a.Phone,
            ["IsPrimaryAdmin"] = true,
            ["AllowPersonalEdit"] = a.AllowPersonalEdit,
            ["OtherRoles"] = Roles.OtherRoles(store, a.OwnerEmail, a, h => h.Account == a && h.Role == Role.Owner),
        });
        foreach (var x in a.Admins)
        {
            list.Add(new Dictionary<string, object>
            {
                ["AdministratorID"] = x.Id.ToString(Api.Inv),
                ["AdministratorName"] = ListName(x.FirstName, x.LastName),
                ["AccountID"] = a.Id.ToString(Api.Inv),
                ["FirstName"] = x.FirstName,
                ["LastName"] = x.LastName,
                ["EmailAddress"] = x.Email,
                ["Password"] = store.FindPerson(x.Email)?.Password ?? "",
                ["MobilePhone"] = x.Phone,
                ["IsPrimaryAdmin"] = false,
                ["AllowPersonalEdit"] = x.AllowPersonalEdit,
                ["OtherRoles"] = Roles.OtherRoles(store, x.Email, a, h => h.Account == a && h.Role == Role.Administrator && h.SupportId == x.Id),
            });
        }
        return list;
    }

    public static Dictionary<string, object> ManagerJson(Store store, Account a, ManagerUser m) => new()
    {
        ["AccountID"] = a.Id,
        ["ManagerID"] = m.Id.ToString(Api.Inv),
        ["ManagerName"] = ListName(m.FirstName, m.LastName),
        ["FirstName"] = m.FirstName,
        ["LastName"] = m.LastName,
        ["EmailAddress"] = m.Email,
        ["Password"] = store.FindPerson(m.Email)?.Password ?? "",
        ["EmployeePermission"] = m.EmployeePermission,
        ["TimeCardPermission"] = m.TimeCardPermission,
        ["MobilePhoneNumber"] = m.Phone,
        ["AllowPersonalEdit"] = m.AllowPersonalEdit,
        ["OtherRoles"] = Roles.OtherRoles(store, m.Email, a, h => h.Account == a && h.Role == Role.Manager && h.SupportId == m.Id),
    };

    private static void Invite(Store store, Account a, Req r, string role, string email, string phone, string password, bool generated)
    {
        if (r.Bool("ShouldSendEmailInvite") && email.Length > 0)
            Store.Send("mail", email, $"You were added to {a.CompanyName} on ZenlaNor", $"role={role} login={email}" + (generated ? " password=" + password : ""));
        if (r.Bool("ShouldSendTextInvite") && phone.Trim().Length > 0)
            Store.Send("sms", phone, $"You were added to {a.CompanyName} on ZenlaNor", $"role={role} login={email}" + (generated ? " password=" + password : ""));
    }

    /// <summary>Sets the login of a role; returns the password and whether it was generated here.</summary>
    private static (string Password, bool Generated) Login(Store store, string oldEmail, string email, string password, string first, string last, string phone)
    {
        bool generated = false;
        if (store.FindPerson(email) == null && string.IsNullOrEmpty(password))
        {
            var old = store.FindPerson(oldEmail);
            if (old != null && Roles.Of(store, oldEmail).Count <= 1)
                password = old.Password;
            else
            {
                password = Secrets.NewPassword();
                generated = true;
            }
        }
        var p = store.EnsurePerson(email, password, first, last, phone);
        return (p.Password, generated);
    }

    private static Reply SaveAdministrator(Store store, Req r)
    {
        var a = store.Auth(r);
        if (a == null)
            return Api.Fail("Invalid account.", false);
        long id = r.Long("AdministratorID");
        string email = Store.Norm(r.Str("EmailAddress"));
        string first = r.Str("FirstName").Trim(), last = r.Str("LastName").Trim(), phone = r.Str("MobilePhone");
        string password = r.Str("Password");
        if (email.Length == 0)
            return Api.Fail("An e-mail address is required.", false);
        if (first.Length == 0 && last.Length == 0)
            return Api.Fail("A name is required.", false);

        if (id == a.Id)
        {
            if (email != Store.Norm(a.OwnerEmail))
            {
                if (store.FindPerson(email) != null)
                    return Api.Fail("This e-mail address is already in use.", false);
                EmployeeEndpoints.RenameLogin(store, a.OwnerEmail, email);
            }
            var owner = store.EnsurePerson(email, password);
            owner.FirstName = first;
            owner.LastName = last;
            owner.Phone = phone;
            a.ContactName = (first + " " + last).Trim();
            a.AllowPersonalEdit = r.Bool("AllowPersonalEdit");
            return Api.Ok(true);
        }

        var admin = id > 0 ? a.Admins.FirstOrDefault(x => x.Id == id) : null;
        if (id > 0 && admin == null)
            return Api.Fail("Administrator not found.", false);
        if (Roles.Of(store, email).Any(h => h.Account == a && (h.Role == Role.Owner || h.Role == Role.Administrator) && h.SupportId != id))
            return Api.Fail("This e-mail address is already an administrator of this account.", false);
        string oldEmail = admin?.Email ?? "";
        if (admin == null)
            a.Admins.Add(admin = new AdminUser { Id = store.NewId() });
        admin.Email = email;
        admin.FirstName = first;
        admin.LastName = last;
        admin.Phone = phone;
        admin.AllowPersonalEdit = r.Bool("AllowPersonalEdit");
        var (pw, generated) = Login(store, oldEmail, email, password, first, last, phone);
        Invite(store, a, r, "Administrator", email, phone, pw, generated);
        return Api.Ok(true);
    }

    private static Reply SaveManager(Store store, Req r)
    {
        var a = store.Auth(r);
        if (a == null)
            return Api.Fail("Invalid account.", false);
        long id = r.Long("ManagerID");
        string email = Store.Norm(r.Str("Email", "EmailAddress"));
        string first = r.Str("FirstName").Trim(), last = r.Str("LastName").Trim(), phone = r.Str("MobilePhoneNumber");
        if (email.Length == 0)
            return Api.Fail("An e-mail address is required.", false);
        if (first.Length == 0 && last.Length == 0)
            return Api.Fail("A name is required.", false);
        var m = id > 0 ? a.Managers.FirstOrDefault(x => x.Id == id) : null;
        if (id > 0 && m == null)
            return Api.Fail("Manager not found.", false);
        if (a.Managers.Any(x => x != m && Store.Norm(x.Email) == email))
            return Api.Fail("This e-mail address is already a manager of this account.", false);
        string oldEmail = m?.Email ?? "";
        if (m == null)
            a.Managers.Add(m = new ManagerUser { Id = store.NewId() });
        m.Email = email;
        m.FirstName = first;
        m.LastName = last;
        m.Phone = phone;
        m.EmployeePermission = r.Str("EmployeePermission") is { Length: > 0 } ep ? ep : m.EmployeePermission;
        m.TimeCardPermission = r.Str("TimeCardPermission") is { Length: > 0 } tp ? tp : m.TimeCardPermission;
        m.AllowPersonalEdit = r.Bool("AllowPersonalEdit");
        var (pw, generated) = Login(store, oldEmail, email, r.Str("Password"), first, last, phone);
        Invite(store, a, r, "Manager", email, phone, pw, generated);
        return Api.Ok(true);
    }
}
