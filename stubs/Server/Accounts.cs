// Part of the stand-in for the app's server: accounts and sign-in. Registration (pending sign-up,
// completion link "sent" to the log), login with the AccountAuthData of every account the e-mail
// holds a role in, e-mail checks and access-proof codes, password reset, sign-on shortcuts and QR
// invite codes.
namespace ZenlaNor.Server;

/// <summary>SELLATIXRole numbers as the app sends them.</summary>
public enum Role { Owner = 1, Administrator = 2, Manager = 3, Employee = 4 }

public sealed record RoleHolding(Account Account, Role Role, long SupportId, string Name);

public static class Roles
{
    /// <summary>Every role the e-mail holds, in every account (inactive employees hold none).</summary>
    public static List<RoleHolding> Of(Store store, string email)
    {
        var key = Store.Norm(email);
        var list = new List<RoleHolding>();
        if (key.Length == 0)
            return list;
        foreach (var a in store.Accounts.Values.OrderBy(a => a.Id))
        {
            if (Store.Norm(a.OwnerEmail) == key)
                list.Add(new RoleHolding(a, Role.Owner, a.Id, a.ContactName));
            foreach (var ad in a.Admins.Where(x => Store.Norm(x.Email) == key))
                list.Add(new RoleHolding(a, Role.Administrator, ad.Id, ad.Name));
            foreach (var m in a.Managers.Where(x => Store.Norm(x.Email) == key))
                list.Add(new RoleHolding(a, Role.Manager, m.Id, m.Name));
            foreach (var e in a.Employees.Where(x => x.Active && Store.Norm(x.Email) == key))
                list.Add(new RoleHolding(a, Role.Employee, e.Id, e.Name));
        }
        return list;
    }

    public static string RoleText(Role r) => r switch
    {
        Role.Owner => "Owner",
        Role.Administrator => "Administrator",
        Role.Manager => "Manager",
        _ => "Employee",
    };

    public static string OwnerName(Store store, Account a)
    {
        var p = store.FindPerson(a.OwnerEmail);
        var name = p == null ? "" : (p.FirstName + " " + p.LastName).Trim();
        return name.Length > 0 ? name : (a.ContactName ?? a.OwnerEmail);
    }

    public static string StatusMessage(Account a) => a.StatusResult switch
    {
        "TrialExpired" => "Your free trial has ended.",
        "AccountSuspended" => "This account is suspended.",
        "AccountCanceled" => "This account has been canceled.",
        _ => "",
    };

    public static Dictionary<string, object> MultiAccountItem(Store store, Account a, string email, List<RoleHolding> holdings)
    {
        var roles = holdings.Where(h => h.Account == a).Select(h => RoleText(h.Role)).Distinct().ToList();
        return new Dictionary<string, object>
        {
            ["AccountId"] = a.Id,
            ["AccountDescription"] = a.CompanyName,
            ["CompanyName"] = a.CompanyName,
            ["ContactName"] = OwnerName(store, a),
            ["BillingContactName"] = OwnerName(store, a),
            ["CreationDate"] = Api.Date(a.CreatedUtc),
            ["AccountStatus"] = a.StatusResult,
            ["EmailAddress"] = Store.Norm(email),
            ["RolesInAccount"] = string.Join(",", roles),
        };
    }

    public static Dictionary<string, object> AuthData(Store store, Account a, string email, List<RoleHolding> holdings, bool multi, List<Dictionary<string, object>> userAccounts)
    {
        var mine = holdings.Where(h => h.Account == a).ToList();
        bool owner = mine.Any(h => h.Role == Role.Owner);
        long addAdmin = mine.FirstOrDefault(h => h.Role == Role.Administrator)?.SupportId ?? 0;
        long manager = mine.FirstOrDefault(h => h.Role == Role.Manager)?.SupportId ?? 0;
        long employee = mine.FirstOrDefault(h => h.Role == Role.Employee)?.SupportId ?? 0;
        var roles = new List<string>();
        if (owner || addAdmin > 0) roles.Add("admin");
        if (manager > 0) roles.Add("manager");
        if (employee > 0) roles.Add("employee");
        return new Dictionary<string, object>
        {
            ["fldAccountPID"] = a.Id.ToString(Api.Inv),
            ["fldAccountKey"] = a.Key,
            ["fldAdminPID"] = owner ? a.Id : 0,
            ["fldAdditionalAdminPID"] = addAdmin,
            ["fldManagerPID"] = manager,
            ["fldEmployeePID"] = employee,
            ["UserRole"] = string.Join(",", roles),
            ["UserName"] = Store.Norm(email),
            ["fldAccountCompanyName"] = a.CompanyName,
            ["AccountStatusResult"] = a.StatusResult,
            ["AccountStatusMessage"] = StatusMessage(a),
            ["AccountStatusMessageTitle"] = StatusMessage(a).Length > 0 ? "Account status" : "",
            ["ShouldDisplayMultiAccountList"] = multi,
            ["UserAcounts"] = userAccounts,
            ["HasBillingMethodOnFile"] = a.HasBillingMethodOnFile,
            ["AccountPaymentMode"] = a.PaymentMode,
            ["PrimaryAdminUserName"] = OwnerName(store, a),
        };
    }

    public static List<Dictionary<string, object>> OtherRoles(Store store, string email, Account current, Func<RoleHolding, bool> exclude = null)
    {
        return Of(store, email)
            .Where(h => exclude == null || !exclude(h))
            .Select(h => new Dictionary<string, object>
            {
                ["AccountId"] = h.Account.Id,
                ["UserName"] = h.Name,
                ["CompanyName"] = h.Account.CompanyName,
                ["RoleText"] = RoleText(h.Role),
                ["IsCrossAccount"] = current == null || h.Account.Id != current.Id,
            }).ToList();
    }
}

public static class AccountEndpoints
{
    private static readonly TimeSpan ResetTokenLifetime = TimeSpan.FromHours(2);

    public static void Map(WebApplication app, Store store)
    {
        Api.Post(app, store, "AccountLogin", r => Login(store, r));
        Api.Post(app, store, "AccountSignin", r => SignIn(store, r));
        Api.Post(app, store, "BeginRegistration", r => BeginRegistration(store, r));
        Api.Post(app, store, "CompleteRegistration", r => CompleteRegistration(store, r));
        Api.Post(app, store, "ResendRegistrationEmail", r => ResendRegistrationEmail(store, r));
        Api.Post(app, store, "CheckAccountExists", r =>
            Api.Ok(new { EmailExists = store.FindPerson(r.Str("email")) != null && Roles.Of(store, r.Str("email")).Count > 0 }));
        Api.Post(app, store, "CheckAdministratorPasswordExists", r => CheckAdministratorPassword(store, r));
        Api.Post(app, store, "GetSignOnShortCut", r => SignOnShortcut(store, r));
        Api.Post(app, store, "GetQRCodeGUID", r => NewQrCode(store, r));
        Api.Post(app, store, "GetAccountInfoFromQRCode", r => QrInfo(store, r));
        Api.Post(app, store, "DeleteEmployeeInviteQRCode", r => Api.Ok(store.QrInvites.Remove(r.Str("qRCodeGuid"))));
        Api.Post(app, store, "GetRandomGeneratedPassword", r =>
            Api.Ok(new { AccountID = "", EmployeeID = "", GeneratedPassword = Secrets.NewPassword(), Message = "", ErrorMessage = "" }));
        Api.Post(app, store, "SendEmailAddressAccessProofCode", r => SendAccessProofCode(store, r));
        Api.Post(app, store, "CheckEmailAvailibility", r => CheckEmailAvailability(store, r));
        Api.Post(app, store, "ForgotPassword", r => ForgotPassword(store, r));
        Api.Post(app, store, "PasswordResetCodes", r => VerifyResetToken(store, r));
        Api.Post(app, store, "ResetPassword", r => ResetPassword(store, r));
    }

    private static Reply Login(Store store, Req r)
    {
        string email = r.Str("EmailAddress");
        string password = r.Str("Password");
        var person = store.FindPerson(email);
        // A wrong e-mail or password is an empty list, which the app reads as bad credentials.
        if (person == null || string.IsNullOrEmpty(password) || person.Password != password)
            return Api.Ok(new List<object>());

        var holdings = Roles.Of(store, email);
        var accounts = holdings.Select(h => h.Account).Distinct().ToList();
        if (accounts.Count == 0)
            return Api.Ok(new List<object>());

        var userAccounts = accounts.Select(a => Roles.MultiAccountItem(store, a, email, holdings)).ToList();
        long selected = r.Long("SelectedAccountId");
        var chosen = accounts.FirstOrDefault(a => a.Id == selected);
        if (chosen != null)
            return Api.Ok(new List<object> { Roles.AuthData(store, chosen, email, holdings, false, userAccounts) });

        bool multi = accounts.Count > 1;
        return Api.Ok(accounts.Select(a => (object)Roles.AuthData(store, a, email, holdings, multi, userAccounts)).ToList());
    }

    private static Account CreateAccount(Store store, string email, string password, string contactName, string phone, string companyName, string utcOffset)
    {
        var names = (contactName ?? "").Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        var person = store.EnsurePerson(email, password, names.ElementAtOrDefault(0) ?? "", names.ElementAtOrDefault(1) ?? "", phone);
        if (string.IsNullOrWhiteSpace(person.FirstName) && names.Length > 0)
        {
            person.FirstName = names[0];
            person.LastName = names.ElementAtOrDefault(1) ?? "";
        }
        var account = new Account
        {
            Id = store.NewId(),
            Key = Secrets.NewKey(),
            CompanyName = string.IsNullOrWhiteSpace(companyName) ? (string.IsNullOrWhiteSpace(contactName) ? person.Email : contactName.Trim()) : companyName.Trim(),
            OwnerEmail = person.Email,
            ContactName = string.IsNullOrWhiteSpace(contactName) ? person.Email : contactName.Trim(),
            Phone = phone ?? "",
            CreatedUtc = DateTime.UtcNow,
        };
        if (double.TryParse(utcOffset, System.Globalization.NumberStyles.Float, Api.Inv, out var off) && off >= -12 && off <= 14)
            account.LocalUTCOffset = off.ToString(Api.Inv);
        var today = account.LocalNow.Date;
        account.PayPeriodStartDate = Api.Date(today.AddDays(-(int)today.DayOfWeek));
        store.Accounts[account.Id] = account;
        Console.WriteLine($"[account] created {account.Id} \"{account.CompanyName}\" owner={person.Email}");
        return account;
    }

    private static Reply SignIn(Store store, Req r)
    {
        string email = r.Str("email");
        string password = r.Str("password");
        if (Store.Norm(email).Length == 0 || string.IsNullOrEmpty(password))
            return Api.Fail("E-mail and password are required.", false);
        var existing = store.FindPerson(email);
        if (existing != null && existing.Password != password)
            return Api.Fail("This e-mail address is already in use.", false);
        CreateAccount(store, email, password, r.Str("contactName"), r.Str("phoneNumber"), r.Str("companyName"), r.Str("utcOffset"));
        return Api.Ok(true);
    }

    private static void SendCompletionLink(PendingSignup s)
    {
        Store.Send("mail", s.Email, "Complete your registration",
            $"link=https://auth.staging.example/complete-registration?signup-token={s.Token}");
    }

    private static Reply BeginRegistration(Store store, Req r)
    {
        string email = Store.Norm(r.Str("email"));
        string password = r.Str("password");
        if (email.Length == 0 || !email.Contains('@'))
            return Api.Ok(new { Success = false, SignupToken = Guid.Empty, Message = "", ErrorMessage = "A valid e-mail address is required." });
        if (password.Length < 4)
            return Api.Ok(new { Success = false, SignupToken = Guid.Empty, Message = "", ErrorMessage = "The password is too short." });
        var existing = store.FindPerson(email);
        if (existing != null && existing.Password != password && Roles.Of(store, email).Count > 0)
            return Api.Ok(new { Success = false, SignupToken = Guid.Empty, Message = "", ErrorMessage = "This e-mail address is already in use. Log in, or reset the password." });

        store.Signups.RemoveAll(s => s.Email == email);
        var signup = new PendingSignup
        {
            Token = Guid.NewGuid(),
            Email = email,
            Password = password,
            ContactName = r.Str("contactName"),
            Phone = r.Str("phoneNumber"),
            CompanyName = r.Str("companyName"),
            UtcOffset = r.Str("utcOffset"),
            Platform = r.Str("signUpPlatform"),
            HowDidYouHear = r.Str("howDidYouHearAboutUs"),
            CreatedUtc = DateTime.UtcNow,
        };
        store.Signups.Add(signup);
        SendCompletionLink(signup);
        return Api.Ok(new { Success = true, SignupToken = signup.Token, Message = "Check your e-mail to complete the registration.", ErrorMessage = "" });
    }

    private static Reply CompleteRegistration(Store store, Req r)
    {
        if (!Guid.TryParse(r.Str("signupToken"), out var token))
            return Api.Ok(new { Success = false, Message = "", ErrorMessage = "The sign-up link is not valid.", AccountId = 0L, EmailAddress = "" });
        var signup = store.Signups.FirstOrDefault(s => s.Token == token);
        if (signup == null)
            return Api.Ok(new { Success = false, Message = "", ErrorMessage = "The sign-up link has already been used or has expired.", AccountId = 0L, EmailAddress = "" });
        store.Signups.Remove(signup);
        var account = CreateAccount(store, signup.Email, signup.Password, signup.ContactName, signup.Phone, signup.CompanyName, signup.UtcOffset);
        account.SignUpPlatform = signup.Platform;
        account.HowDidYouHear = signup.HowDidYouHear;
        return Api.Ok(new { Success = true, Message = "Registration completed.", ErrorMessage = "", AccountId = account.Id, EmailAddress = signup.Email });
    }

    private static Reply ResendRegistrationEmail(Store store, Req r)
    {
        var signup = store.Signups.FirstOrDefault(s => s.Email == Store.Norm(r.Str("emailAddress")));
        if (signup == null)
            return Api.Ok(false);
        SendCompletionLink(signup);
        return Api.Ok(true);
    }

    private static Reply CheckAdministratorPassword(Store store, Req r)
    {
        var a = store.Auth(r);
        if (a == null)
            return Api.Fail("Invalid account.", false);
        string password = r.Str("password");
        var adminEmails = new[] { a.OwnerEmail }.Concat(a.Admins.Select(x => x.Email));
        bool match = !string.IsNullOrEmpty(password) && adminEmails.Any(e => store.FindPerson(e)?.Password == password);
        return Api.Ok(match);
    }

    private static Reply SignOnShortcut(Store store, Req r)
    {
        var a = store.Auth(r);
        if (a == null)
            return Api.Fail("Invalid account.");
        var person = store.FindPerson(r.Str("emailAddress"));
        if (person == null || person.Password != r.Str("password") || !Roles.Of(store, person.Email).Any(h => h.Account == a))
            return Api.Fail("The user name or password is not valid.");
        var id = Guid.NewGuid().ToString("N");
        store.SignOnShortcuts[id] = (a.Id, person.Email);
        return Api.Ok(new { AccountID = a.Id.ToString(Api.Inv), EmployeeID = r.Long("employeeId").ToString(Api.Inv), SignOnShortCut = id, Message = "", ErrorMessage = "" });
    }

    private static Reply NewQrCode(Store store, Req r)
    {
        var a = store.Auth(r);
        if (a == null)
            return Api.Fail("Invalid account.");
        var email = r.Str("emailAddress");
        var holdings = Roles.Of(store, email).Where(h => h.Account == a).ToList();
        if (holdings.Count == 0 || store.FindPerson(email)?.Password != r.Str("password"))
            return Api.Fail("The user name or password is not valid.");
        var invite = new QrInvite
        {
            Guid = Guid.NewGuid().ToString(),
            AccountId = a.Id,
            InviterUserName = holdings[0].Name,
            PrimaryAdminId = holdings.Any(h => h.Role == Role.Owner) ? a.Id : 0,
            AdditionalAdminId = holdings.FirstOrDefault(h => h.Role == Role.Administrator)?.SupportId ?? 0,
            ManagerId = r.Long("managerId"),
        };
        store.QrInvites[invite.Guid] = invite;
        return Api.Ok(new { AccountID = a.Id.ToString(Api.Inv), EmployeeID = "", QRCodeGUID = invite.Guid, Message = "", ErrorMessage = "" });
    }

    private static Reply QrInfo(Store store, Req r)
    {
        if (!store.QrInvites.TryGetValue(r.Str("qRCodeGuid"), out var invite) || store.ById(invite.AccountId) is not Account a)
            return Api.Fail("This invite code is not valid.");
        return Api.Ok(new
        {
            AccountId = a.Id,
            AccountKey = a.Key,
            a.CompanyName,
            invite.InviterUserName,
            invite.PrimaryAdminId,
            invite.AdditionalAdminId,
            invite.ManagerId,
            EmployeeNumber = EmployeeEndpoints.NextEmployeeNumber(a),
        });
    }

    private static Reply SendAccessProofCode(Store store, Req r)
    {
        string email = Store.Norm(r.Str("emailAddress"));
        if (email.Length == 0)
            return Api.Fail("An e-mail address is required.");
        var code = Secrets.NewCode();
        store.AccessCodes[email] = code;
        Store.Send("mail", email, "Your access code", "code=" + code);
        return Api.Ok(new { AccountID = r.Long("accountid").ToString(Api.Inv), AccessCode = code, Message = "A code was sent to " + email + ".", ErrorMessage = "" });
    }

    private static Reply CheckEmailAvailability(Store store, Req r)
    {
        var a = store.Auth(r);
        string email = Store.Norm(r.Str("editedUserEmailAddress"));
        var editedRole = (Role)r.Long("editedUserRole");
        long editedId = r.Long("editedUserSupportId");
        string current = Store.Norm(r.Str("currentUserEmailAddress"));

        object Result(int code, string message, List<Dictionary<string, object>> others) => new
        {
            AccountID = a?.Id.ToString(Api.Inv) ?? "",
            EmailValidationCode = code,
            Message = "",
            ErrorMessage = "",
            ValidationMessage = message,
            OtherRoles = others,
        };

        if (email.Length == 0)
        {
            if (editedRole != Role.Employee)
                return Api.Ok(Result(5, "An e-mail address is required for this role.", new()));
            return Api.Ok(Result(1, "", new()));
        }

        bool IsEdited(RoleHolding h) => a != null && h.Account == a && h.SupportId == editedId
            && (h.Role == editedRole || (editedRole == Role.Owner && h.Role == Role.Owner) || (editedRole == Role.Administrator && h.Role == Role.Owner));
        var others = Roles.Of(store, email).Where(h => !IsEdited(h)).ToList();
        var otherItems = Roles.OtherRoles(store, email, a, IsEdited);
        if (others.Count == 0)
            return Api.Ok(Result(1, "", otherItems));

        var sameAccount = others.Where(h => a != null && h.Account == a).ToList();
        bool Admin(Role x) => x == Role.Owner || x == Role.Administrator;
        if (sameAccount.Any(h => h.Role == editedRole || (Admin(h.Role) && Admin(editedRole))))
            return Api.Ok(Result(2, "This e-mail address is already in use by another user in this account.", otherItems));
        if (sameAccount.Any(h => h.Role != Role.Employee && editedRole != Role.Employee))
            return Api.Ok(Result(4, "This e-mail address already has another role in this account that cannot be combined with this one.", otherItems));
        // The user editing their own roles already has access to that e-mail address.
        if (email == current || r.Bool("isEmployeeJoining"))
            return Api.Ok(Result(1, "", otherItems));
        return Api.Ok(Result(3, "This e-mail address is already in use. Its owner must confirm access with a code.", otherItems));
    }

    private static Reply ForgotPassword(Store store, Req r)
    {
        string email = Store.Norm(r.Str("Email", "EmailAddress"));
        var person = store.FindPerson(email);
        if (person == null || Roles.Of(store, email).Count == 0)
            return Api.Ok("We could not find a user with that e-mail address.");
        var token = new ResetToken { Token = Secrets.NewKey(), Email = email, CreatedUtc = DateTime.UtcNow };
        store.ResetTokens.Add(token);
        Store.Send("mail", email, "Reset your password", $"link=https://www.staging.example/password-reset.aspx?resetToken={token.Token}");
        return Api.Ok("An e-mail with a link to reset your password has been sent to " + email + ".");
    }

    private static ResetToken LiveToken(Store store, string token)
        => store.ResetTokens.FirstOrDefault(t => t.Token == token && !t.Used && DateTime.UtcNow - t.CreatedUtc < ResetTokenLifetime);

    private static Reply VerifyResetToken(Store store, Req r)
    {
        var token = LiveToken(store, r.Str("resetToken"));
        if (token == null)
            return Api.Ok(new { AccountID = 0L, AdditionalAdministratorID = 0L, ManagerID = 0L, EmployeeID = 0L, UserRole = "", DateTimeStamp = DateTime.UtcNow, EmailAddress = "", ResetMessage = "This password reset link is not valid or has expired.", IsResetTokenValid = false });
        var holding = Roles.Of(store, token.Email).FirstOrDefault();
        var a = holding?.Account;
        var mine = Roles.Of(store, token.Email).Where(h => h.Account == a).ToList();
        return Api.Ok(new
        {
            AccountID = a?.Id ?? 0,
            AdditionalAdministratorID = mine.FirstOrDefault(h => h.Role == Role.Administrator)?.SupportId ?? 0,
            ManagerID = mine.FirstOrDefault(h => h.Role == Role.Manager)?.SupportId ?? 0,
            EmployeeID = mine.FirstOrDefault(h => h.Role == Role.Employee)?.SupportId ?? 0,
            UserRole = holding == null ? "" : Roles.RoleText(holding.Role),
            DateTimeStamp = token.CreatedUtc,
            EmailAddress = token.Email,
            ResetMessage = "",
            IsResetTokenValid = true,
        });
    }

    private static Reply ResetPassword(Store store, Req r)
    {
        string email = Store.Norm(r.Str("emailAddress"));
        string newPassword = r.Str("newPassword");
        // Only an e-mail with a live reset token (from the forgot-password request) can be reset.
        var token = store.ResetTokens.LastOrDefault(t => t.Email == email && !t.Used && DateTime.UtcNow - t.CreatedUtc < ResetTokenLifetime);
        var person = store.FindPerson(email);
        if (token == null || person == null)
            return Api.Fail("There is no password reset pending for this e-mail address.", false);
        if (newPassword.Length < 4)
            return Api.Fail("The password is too short.", false);
        person.Password = newPassword;
        token.Used = true;
        Console.WriteLine($"[account] password reset for {email}");
        return Api.Ok(true);
    }
}
