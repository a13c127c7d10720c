// Part of the stand-in for the app's server: employees (list, read, save, number and e-mail checks,
// activate/deactivate, join from an invite), departments, jobs, job-costing project items, e-mail
// and text invites (written to the log), event logs and banner interactions.
using System.Text.Json.Nodes;

namespace ZenlaNor.Server;

public static class EmployeeEndpoints
{
    public static void Map(WebApplication app, Store store)
    {
        Api.Post(app, store, "GetAllEmployees", r => AllEmployees(store, r));
        Api.Post(app, store, "GetEmployeeById", r =>
        {
            var a = store.Auth(r);
            var e = a?.Employees.FirstOrDefault(x => x.Id == r.Long("EmployeeID"));
            return e == null ? Api.Fail("Employee not found.") : Api.Ok(EmployeeJson(store, e));
        });
        Api.Post(app, store, "GetEmployeeByNumber", r =>
        {
            var a = store.Auth(r);
            if (a == null)
                return Api.Fail("Invalid account.");
            var e = a.Employees.FirstOrDefault(x => x.Active && string.Equals(x.Number.Trim(), r.Str("EmployeeNumber").Trim(), StringComparison.OrdinalIgnoreCase));
            return Api.Ok(e == null ? new Dictionary<string, object> { ["EmployeeID"] = "0" } : EmployeeJson(store, e));
        });
        Api.Post(app, store, "CheckEmployeeNumberExists", r =>
        {
            var a = store.ById(r.Long("AccountId", "AccountID"));
            if (a == null)
                return Api.Fail("Invalid account.", false);
            string number = r.Str("EmployeeNumber").Trim();
            long id = r.Long("EmployeeID");
            return Api.Ok(number.Length > 0 && a.Employees.Any(e => e.Id != id && string.Equals(e.Number.Trim(), number, StringComparison.OrdinalIgnoreCase)));
        });
        Api.Post(app, store, "CheckEmployeeEmailExists", r =>
        {
            string email = Store.Norm(r.Str("EmployeeEmail"));
            long id = r.Long("EmployeeID");
            return Api.Ok(email.Length > 0 && store.Accounts.Values.SelectMany(a => a.Employees).Any(e => e.Active && e.Id != id && Store.Norm(e.Email) == email));
        });
        Api.Post(app, store, "SaveEmployee", r => SaveEmployee(store, r));
        Api.Post(app, store, "SetEmployeeActive", r => SetActive(store, r, true));
        Api.Post(app, store, "SetEmployeeInActive", r => SetActive(store, r, false));

        Api.Post(app, store, "GetAllDepartments", r =>
        {
            var a = store.Auth(r);
            return a == null ? Api.Fail("Invalid account.") : Api.Ok(new { AccountID = a.Id.ToString(Api.Inv), DepartmentList = a.Departments.Select(DepartmentJson).ToList() });
        });
        Api.Post(app, store, "GetDepartmentById", r =>
        {
            var d = store.Auth(r)?.Departments.FirstOrDefault(x => x.Id == r.Long("DepartmentID"));
            return d == null ? Api.Fail("Department not found.") : Api.Ok(DepartmentJson(d));
        });
        Api.Post(app, store, "SaveDepartment", r => SaveDepartment(store, r));
        Api.Post(app, store, "DeleteDepartment", r =>
        {
            var a = store.Auth(r);
            if (a == null)
                return Api.Fail("Invalid account.", false);
            return a.Departments.RemoveAll(x => x.Id == r.Long("DepartmentID")) > 0 ? Api.Ok(true) : Api.Fail("Department not found.", false);
        });

        Api.Post(app, store, "GetJobList", r =>
        {
            var a = store.Auth(r);
            return a == null ? Api.Fail("Invalid account.") : Api.Ok(new { AccountID = a.Id.ToString(Api.Inv), JobList = a.Jobs.Select(JobJson).ToList() });
        });
        Api.Post(app, store, "GetJob", r =>
        {
            var j = store.Auth(r)?.Jobs.FirstOrDefault(x => x.Id == r.Long("JobsID", "JobID"));
            return j == null ? Api.Fail("Job not found.") : Api.Ok(JobJson(j));
        });
        Api.Post(app, store, "SaveJob", r => SaveJob(store, r));
        Api.Post(app, store, "DeleteJob", r =>
        {
            var a = store.Auth(r);
            if (a == null)
                return Api.Fail("Invalid account.", false);
            return a.Jobs.RemoveAll(x => x.Id == r.Long("jobId", "JobsID")) > 0 ? Api.Ok(true) : Api.Fail("Job not found.", false);
        });

        Api.Post(app, store, "GetProjectItems", r =>
        {
            var a = store.Auth(r);
            return a == null ? Api.Fail("Invalid account.") : Api.Ok(new { ProjectItems = a.ProjectItems, a.CustomerReName, a.ProjectReName, a.TaskReName });
        });
        Api.Post(app, store, "SaveProjectItems", r => SaveProjectItems(store, r));

        Api.Post(app, store, "SendEmailInvite", r =>
        {
            var a = store.Auth(r);
            if (a == null)
                return Api.Fail("Invalid account.", false);
            string email = Store.Norm(r.Str("emailaddress"));
            if (email.Length == 0)
                return Api.Fail("An e-mail address is required.", false);
            Store.Send("mail", email, $"{r.Str("UserName")} invited you to {a.CompanyName} on ZenlaNor",
                $"role={r.Str("UserRole")} firstName=\"{r.Str("FirstName")}\" login={email} password={r.Str("Password")}");
            return Api.Ok(true);
        });
        Api.Post(app, store, "SendTextInvite", r =>
        {
            var a = store.Auth(r);
            if (a == null)
                return Api.Fail("Invalid account.", false);
            string phone = r.Str("MobilePhoneNumber");
            if (phone.Trim().Length == 0)
                return Api.Fail("A mobile phone number is required.", false);
            Store.Send("sms", phone, $"{r.Str("SignedInUserName")} invited you to {a.CompanyName} on ZenlaNor",
                $"role={r.Str("UserRole")} firstName=\"{r.Str("FirstName")}\" login={r.Str("UserNameOrEmail")} password={r.Str("Password")}");
            return Api.Ok(true);
        });
        Api.Post(app, store, "SaveMobileEventLog", r =>
        {
            var a = store.Auth(r);
            if (a == null)
                return Api.Fail("Invalid account.", false);
            a.EventLogs.Add(new Dictionary<string, object>
            {
                ["EmployeePID"] = r.Long("EmployeePID"), ["ManagerPID"] = r.Long("ManagerPID"), ["AdditionalAdminPID"] = r.Long("AdditionalAdminPID"),
                ["UserName"] = r.Str("UserName"), ["UserRole"] = r.Str("UserRole"), ["LogTablesList"] = r.Str("LogTablesList"),
                ["DeviceDateTime"] = r.Str("DeviceDateTime"), ["Title"] = r.Str("Title"), ["Body"] = r.Str("Body"), ["Device"] = r.DeviceName(),
            });
            return Api.Ok(true);
        });
        Api.Post(app, store, "BannerInteraction", r =>
        {
            var a = store.Auth(r);
            if (a == null)
                return Api.Fail("Invalid account.", false);
            a.BannerInteractions.Add(new Dictionary<string, object>
            {
                ["Originator"] = r.Long("Originator"), ["AdditionalPId"] = r.Long("AdditionalPId"), ["ManagerPId"] = r.Long("ManagerPId"),
                ["EmployeePId"] = r.Long("EmployeePId"), ["BannerId"] = r.Long("BannerId"), ["InteractionType"] = r.Str("InteractionType"), ["Url"] = r.Str("Url"),
            });
            Console.WriteLine($"[banner] account={a.Id} banner={r.Long("BannerId")} interaction={r.Str("InteractionType")} url={r.Str("Url")}");
            return Api.Ok(true);
        });
    }

    public static object DepartmentJson(Department d) => new { DepartmentID = d.Id.ToString(Api.Inv), DepartmentName = d.Name, DepartmentCode = d.Code };

    public static object JobJson(JobRec j) => new { JobID = j.Id.ToString(Api.Inv), JobName = j.Name, JobCode = j.Code };

    public static Dictionary<string, object> EmployeeJson(Store store, EmployeeRec e)
    {
        var json = new Dictionary<string, object>();
        foreach (var f in e.Fields)
            json[f.Key] = f.Value;
        json["EmployeeID"] = e.Id.ToString(Api.Inv);
        json["EmployeeName"] = e.Name;
        json["IsActive"] = e.Active;
        json["Password"] = store.FindPerson(e.Email)?.Password ?? "";
        return json;
    }

    public static string NextEmployeeNumber(Account a)
    {
        long max = 0;
        foreach (var e in a.Employees)
            if (long.TryParse(e.Number, out var n) && n > max)
                max = n;
        return (max + 1).ToString(Api.Inv);
    }

    /// <summary>Employee property name for a body field ("fldEmployeeLastName" is LastName...).</summary>
    private static string FieldName(string bodyName)
    {
        var name = bodyName.Substring(3);
        return name.ToLowerInvariant() switch
        {
            "employeenumber" => "EmployeeNumber",
            "employeelastname" => "LastName",
            "employeefirstname" => "FirstName",
            "managerpid" => "ManagerID",
            "overtime1after" => "EmployeeOvertime1After",
            "employeeid" => null,
            "password" => null,
            _ => name,
        };
    }

    private static Reply AllEmployees(Store store, Req r)
    {
        var a = store.Auth(r);
        if (a == null)
            return Api.Fail("Invalid account.");
        long managerId = r.Long("ManagerID");
        bool showDeleted = r.Bool("ShowDeleted");
        var manager = a.Managers.FirstOrDefault(m => m.Id == managerId);
        var list = a.Employees
            .Where(e => showDeleted || e.Active)
            .Where(e => manager == null || manager.EmployeePermission != "Assigned" || e.ManagerId == managerId)
            .OrderBy(e => e.LastName).ThenBy(e => e.FirstName)
            .Select(e => EmployeeJson(store, e)).ToList();
        return Api.Ok(new { AccountID = a.Id.ToString(Api.Inv), EmployeeList = list });
    }

    private static Reply SaveEmployee(Store store, Req r)
    {
        var a = store.Auth(r);
        if (a == null)
            return Api.Fail("Invalid account.", false);

        long id = r.Long("fldEmployeeID");
        var e = id > 0 ? a.Employees.FirstOrDefault(x => x.Id == id) : null;
        if (id > 0 && e == null)
            return Api.Fail("Employee not found.", false);
        bool isNew = e == null;

        var fields = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        foreach (var name in new[] { "fldEmployeenumber", "fldEmployeeLastName", "fldEmployeeFirstName", "fldEmailAddress", "fldLocalGMT", "fldEmployeeDepartmentTransfering", "fldAllowJobSelection", "fldDefaultDepartmentID", "fldManagerPID", "fldMobilePhoneNumber", "fldMobilePunchRule", "fldGPSTracking", "fldPunchNotes", "fldOvertime1After", "fldEmployeeAutoDeductBreak", "fldEmployeeBreakDuration", "fldOverrideJobCosting", "fldOverrideAdditionalOptions", "fldOverrideMobileRules", "fldOverridePunchMessages", "fldOverrideOvertimeAndBreaks" }
            .Concat(new[] { "Vacation", "Holiday", "Sick", "Personal" }.SelectMany(t => new[] { "Mode", "Value", "StartDate", "EndDate", "StartHours", "MaxHoursPerYear" }.Select(s => $"fld{t}{s}").Append($"fldOverride{t}PTO")))
            .Concat(new[] { "Regular", "Overtime1", "Overtime2", "Overtime3", "Vacation", "Holiday", "Sick", "Personal" }.Select(t => $"fld{t}PayRate")))
        {
            if (r.Has(name) && FieldName(name) is string prop)
                fields[prop] = r.Str(name);
        }
        if (r.Has("AllowPersonalEdit"))
            fields["AllowPersonalEdit"] = r.Bool("AllowPersonalEdit").ToString();

        string email = Store.Norm(fields.GetValueOrDefault("EmailAddress", e?.Email ?? ""));
        fields["EmailAddress"] = email;
        string first = fields.GetValueOrDefault("FirstName", e?.FirstName ?? "").Trim();
        string last = fields.GetValueOrDefault("LastName", e?.LastName ?? "").Trim();
        if (first.Length == 0 && last.Length == 0)
            return Api.Fail("A first or last name is required.", false);
        if (email.Length > 0 && a.Employees.Any(x => x != e && x.Active && Store.Norm(x.Email) == email))
            return Api.Fail("This e-mail address is already used by another employee of this account.", false);
        string number = fields.GetValueOrDefault("EmployeeNumber", e?.Number ?? "").Trim();
        if (number.Length == 0)
            number = NextEmployeeNumber(a);
        if (a.Employees.Any(x => x != e && string.Equals(x.Number.Trim(), number, StringComparison.OrdinalIgnoreCase)))
            return Api.Fail("This employee number is already taken.", false);
        fields["EmployeeNumber"] = number;

        if (isNew)
        {
            e = new EmployeeRec { Id = store.NewId() };
            e.Fields["EmployeeDepartmentTransfering"] = "Off";
            e.Fields["AllowJobSelection"] = "Off";
            e.Fields["DefaultDepartmentID"] = "0";
            e.Fields["ManagerID"] = "0";
            e.Fields["LocalGMT"] = a.LocalUTCOffset;
            a.Employees.Add(e);
        }
        string oldEmail = e.Email;
        foreach (var f in fields)
            e.Fields[f.Key] = f.Value;

        // The login: the e-mail's password is the one typed here; a new login without one gets a
        // generated password, which the invite carries.
        string password = r.Str("fldPassword");
        string generated = null;
        if (email.Length > 0)
        {
            if (store.FindPerson(email) == null && string.IsNullOrEmpty(password))
            {
                var old = store.FindPerson(oldEmail);
                password = old != null && Roles.Of(store, oldEmail).All(h => h.Account == a && h.Role == Role.Employee && h.SupportId == e.Id) ? old.Password : (generated = Secrets.NewPassword());
            }
            store.EnsurePerson(email, password, first, last, fields.GetValueOrDefault("MobilePhoneNumber", ""));
        }

        string inviter = r.Str("UserName");
        if (r.Bool("ShouldSendEmailInvite") && email.Length > 0)
            Store.Send("mail", email, $"{inviter} invited you to {a.CompanyName} on ZenlaNor", $"role=Employee login={email}" + (generated != null ? " password=" + generated : ""));
        if (r.Bool("ShouldSendTextInvite") && e.Get("MobilePhoneNumber").Length > 0)
            Store.Send("sms", e.Get("MobilePhoneNumber"), $"{inviter} invited you to {a.CompanyName} on ZenlaNor", $"login={(email.Length > 0 ? email : number)}" + (generated != null ? " password=" + generated : ""));
        if (r.Bool("NewEmployeeFromInvite"))
            Console.WriteLine($"[account] {email} joined {a.Id} as employee {e.Id} from an invite");
        return Api.Ok(true);
    }

    private static Reply SetActive(Store store, Req r, bool active)
    {
        var a = store.Auth(r);
        var e = a?.Employees.FirstOrDefault(x => x.Id == r.Long("EmployeeID"));
        if (e == null)
            return Api.Fail("Employee not found.");
        if (active && e.Email.Length > 0 && a.Employees.Any(x => x != e && x.Active && Store.Norm(x.Email) == Store.Norm(e.Email)))
            return Api.Fail("Another active employee uses this e-mail address.");
        e.Active = active;
        return Api.Ok(EmployeeJson(store, e));
    }

    /// <summary>Moves every role of one login e-mail to another.</summary>
    public static void RenameLogin(Store store, string from, string to)
    {
        from = Store.Norm(from);
        to = Store.Norm(to);
        if (!store.People.Remove(from, out var person))
            return;
        person.Email = to;
        store.People[to] = person;
        foreach (var a in store.Accounts.Values)
        {
            if (Store.Norm(a.OwnerEmail) == from) a.OwnerEmail = to;
            foreach (var x in a.Admins.Where(x => Store.Norm(x.Email) == from)) x.Email = to;
            foreach (var x in a.Managers.Where(x => Store.Norm(x.Email) == from)) x.Email = to;
            foreach (var x in a.Employees.Where(x => Store.Norm(x.Email) == from)) x.Fields["EmailAddress"] = to;
        }
    }

    private static Reply SaveDepartment(Store store, Req r)
    {
        var a = store.Auth(r);
        if (a == null)
            return Api.Fail("Invalid account.", false);
        string name = r.Str("DepartmentName").Trim();
        if (name.Length == 0)
            return Api.Fail("A department name is required.", false);
        long id = r.Long("DepartmentID");
        var d = id > 0 ? a.Departments.FirstOrDefault(x => x.Id == id) : null;
        if (id > 0 && d == null)
            return Api.Fail("Department not found.", false);
        if (d == null)
            a.Departments.Add(d = new Department { Id = store.NewId() });
        d.Name = name;
        d.Code = r.Str("DepartmentCode");
        return Api.Ok(true);
    }

    private static Reply SaveJob(Store store, Req r)
    {
        var a = store.Auth(r);
        if (a == null)
            return Api.Fail("Invalid account.", false);
        string name = r.Str("jobName").Trim();
        if (name.Length == 0)
            return Api.Fail("A job name is required.", false);
        long id = r.Long("jobsID", "JobID");
        var j = id > 0 ? a.Jobs.FirstOrDefault(x => x.Id == id) : null;
        if (id > 0 && j == null)
            return Api.Fail("Job not found.", false);
        if (j == null)
            a.Jobs.Add(j = new JobRec { Id = store.NewId() });
        j.Name = name;
        j.Code = r.Str("jobCode");
        return Api.Ok(true);
    }

    private static Reply SaveProjectItems(Store store, Req r)
    {
        var a = store.Auth(r);
        if (a == null)
            return Api.Fail("Invalid account.", false);
        a.CustomerReName = r.Str("CustomerReName") is { Length: > 0 } c ? c : a.CustomerReName;
        a.ProjectReName = r.Str("ProjectReName") is { Length: > 0 } p ? p : a.ProjectReName;
        a.TaskReName = r.Str("TaskReName") is { Length: > 0 } t ? t : a.TaskReName;
        if (r.Bool("ShouldSaveSettingsOnly"))
            return Api.Ok(true);

        void Upsert(Req item, long? parentId)
        {
            string name = item.Str("fldName").Trim();
            if (item.Bool("IsNewItemPlaceholder") || name.Length == 0)
                return;
            long id = item.Long("fldProjectItemPID");
            var existing = id > 0 ? a.ProjectItems.FirstOrDefault(x => (long)x["fldProjectItemPID"] == id) : null;
            if (existing == null)
            {
                id = store.NewId();
                existing = new Dictionary<string, object> { ["fldProjectItemPID"] = id, ["fldAccountFID"] = a.Id, ["fldProjectGroupFID"] = 0L };
                a.ProjectItems.Add(existing);
            }
            var parentNode = item.Node("fldParentProjectItemID");
            long? parent = parentId ?? (parentNode == null ? null : Req.ToLong(parentNode) is long pl && pl > 0 ? pl : null);
            existing["fldType"] = item.Str("fldType");
            existing["fldCode"] = item.Str("fldCode");
            existing["fldName"] = name;
            existing["fldParentProjectItemID"] = parent;
            existing["fldActive"] = item.Bool("fldActive");
            foreach (var sub in item.List("ProjectSubItems"))
                Upsert(sub, id);
        }

        foreach (var item in r.List("ItemsJson"))
            Upsert(item, null);
        return Api.Ok(true);
    }
}
