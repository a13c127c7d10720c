// Part of the stand-in for the app's server: punches. Punch in/out and check in create punch logs
// with the time (now in the account's time zone, rounded by the account's punch rounding, or the
// time the app overrides it with), department, job, job-costing items, note and position; the
// punch status comes from the open punch; job switching closes one punch and opens the next;
// who's in comes from the open punches; punch cards are read, saved and deleted.
namespace ZenlaNor.Server;

public static class PunchEndpoints
{
    public static void Map(WebApplication app, Store store)
    {
        Api.Post(app, store, "PunchIn", (r, ctx) => PunchIn(store, r, ctx));
        Api.Post(app, store, "PunchOut", (r, ctx) => PunchOut(store, r, ctx));
        Api.Post(app, store, "CheckIn", (r, ctx) => CheckIn(store, r, ctx));
        Api.Post(app, store, "GetPunchStatus", (r, ctx) => Status(store, r, ctx));
        Api.Post(app, store, "GetValidateEmployeePunchLocation", (r, ctx) => ValidateLocation(store, r, ctx));
        Api.Post(app, store, "GetPunchCard", (r, ctx) => GetCard(store, r, ctx));
        Api.Post(app, store, "SavePunchCard", (r, ctx) => SaveCard(store, r, ctx));
        Api.Post(app, store, "DeletePunchCard", r => DeleteCard(store, r));
        Api.Post(app, store, "GetWhosIn", r => WhosIn(store, r));
    }

    public static string Ip(HttpContext ctx) => ctx.Connection.RemoteIpAddress?.ToString() ?? "";

    public static DateTime Round(Account a, DateTime t)
    {
        if (!int.TryParse(a.PunchRounding, out var minutes) || minutes <= 0)
            return new DateTime(t.Year, t.Month, t.Day, t.Hour, t.Minute, t.Second);
        var step = TimeSpan.FromMinutes(minutes).Ticks;
        return new DateTime((t.Ticks + step / 2) / step * step);
    }

    /// <summary>The punch time: the override ("hh:mm tt", today) when given, else now.</summary>
    private static DateTime PunchTime(Account a, string overrideText)
    {
        var now = a.LocalNow;
        if (!string.IsNullOrWhiteSpace(overrideText)
            && DateTime.TryParseExact(overrideText.Trim(), new[] { "hh:mm tt", "h:mm tt", "HH:mm", "H:mm" }, Api.Inv, System.Globalization.DateTimeStyles.None, out var t))
            return now.Date + t.TimeOfDay;
        return Round(a, now);
    }

    public static PunchLog OpenPunch(Account a, long employeeId)
        => a.Punches.Where(p => p.EmployeeId == employeeId && p.Kind == PunchKind.Punch && !p.Out.HasValue).OrderByDescending(p => p.In).FirstOrDefault();

    public static string StatusOf(Account a, long employeeId)
    {
        var open = OpenPunch(a, employeeId);
        if (open == null) return "OUT";
        return open.In.Date < a.LocalNow.Date ? "INPRIORDAY" : "IN";
    }

    public static string DepartmentName(Account a, string value)
    {
        if (string.IsNullOrWhiteSpace(value)) return "";
        var d = a.Departments.FirstOrDefault(x => x.Id.ToString(Api.Inv) == value.Trim() || string.Equals(x.Name, value.Trim(), StringComparison.OrdinalIgnoreCase));
        return d?.Name ?? (long.TryParse(value, out _) ? "" : value.Trim());
    }

    public static string JobName(Account a, string value)
    {
        if (string.IsNullOrWhiteSpace(value)) return "";
        var j = a.Jobs.FirstOrDefault(x => x.Id.ToString(Api.Inv) == value.Trim() || string.Equals(x.Name, value.Trim(), StringComparison.OrdinalIgnoreCase));
        return j?.Name ?? (long.TryParse(value, out _) ? "" : value.Trim());
    }

    private static string ItemName(Account a, long id)
        => id <= 0 ? "" : a.ProjectItems.FirstOrDefault(x => (long)x["fldProjectItemPID"] == id)?["fldName"] as string ?? "";

    private static object Response(Account a, long employeeId, string status, DateTime time, string message, string error = "", bool jobSwitch = false, long inId = 0, long outId = 0) => new
    {
        AccountID = a.Id.ToString(Api.Inv),
        EmployeeID = employeeId.ToString(Api.Inv),
        PunchStatus = status,
        PunchTime = time.ToString("h:mm tt", Api.Inv),
        Message = message,
        ErrorMessage = error,
        IsJobSwitchResult = jobSwitch,
        PunchInPunchLogId = inId,
        PunchOutPunchLogId = outId,
    };

    private static EmployeeRec Employee(Account a, Req r)
        => a.Employees.FirstOrDefault(e => e.Id == r.Long("EmployeeID") && e.Active);

    /// <summary>Ends the open punch at t where the request says the device was.</summary>
    private static void Close(PunchLog open, DateTime t, Req r, HttpContext ctx)
    {
        open.Out = t;
        open.OutLat = r.Dbl("Latitude");
        open.OutLong = r.Dbl("Longitude");
        open.OutAccuracy = r.Dbl("GpsAccuracy");
        open.OutIP = Ip(ctx);
    }

    private static Reply PunchIn(Store store, Req r, HttpContext ctx)
    {
        var a = store.Auth(r);
        if (a == null)
            return Api.Fail("Invalid account.");
        var emp = Employee(a, r);
        if (emp == null)
            return Api.Fail("Employee not found.");
        var t = PunchTime(a, r.Str("PunchTimeOverride"));
        var open = OpenPunch(a, emp.Id);
        long outId = 0;
        bool switching = r.Bool("IsJobSwitching");
        if (open != null)
        {
            if (!switching)
                return Api.Ok(Response(a, emp.Id, StatusOf(a, emp.Id), t, "", "You are already punched in."));
            if (t < open.In)
                return Api.Ok(Response(a, emp.Id, StatusOf(a, emp.Id), t, "", "The switch time is before the punch-in time."));
            Close(open, t, r, ctx);
            outId = open.Id;
        }
        var entry = TimeMath.EntryFor(store, a, emp.Id, t);
        var p = new PunchLog
        {
            Id = store.NewId(),
            EmployeeId = emp.Id,
            EntryId = entry.Id,
            Kind = PunchKind.Punch,
            In = t,
            Department = DepartmentName(a, r.Str("Department")) is { Length: > 0 } d ? d : (open?.Department ?? DepartmentName(a, emp.Get("DefaultDepartmentID"))),
            Job = JobName(a, r.Str("Job")),
            Note = r.Str("PunchNote"),
            InLat = r.Dbl("Latitude"),
            InLong = r.Dbl("Longitude"),
            InAccuracy = r.Dbl("GpsAccuracy"),
            InIP = Ip(ctx),
            CustomerId = r.Long("CustomerID"),
            ProjectId = r.Long("ProjectID"),
            TaskId = r.Long("TaskID"),
            Units = r.Dec("UnitsOfWorkAmount"),
            Platform = (int)r.Long("Platform"),
        };
        p.Customer = ItemName(a, p.CustomerId);
        p.Project = ItemName(a, p.ProjectId);
        p.Task = ItemName(a, p.TaskId);
        a.Punches.Add(p);
        Console.WriteLine($"[punch] {emp.Name} ({emp.Id}) in at {Api.DateTimeText(t)}" + (switching ? " (job switch)" : ""));
        ChatHub.DashboardChanged(store, a, "PunchIn");
        return Api.Ok(Response(a, emp.Id, "IN", t, switching ? "Job switched." : "Punched in.", "", switching && outId > 0, p.Id, outId));
    }

    private static Reply PunchOut(Store store, Req r, HttpContext ctx)
    {
        var a = store.Auth(r);
        if (a == null)
            return Api.Fail("Invalid account.");
        var emp = Employee(a, r);
        if (emp == null)
            return Api.Fail("Employee not found.");
        var t = PunchTime(a, r.Str("PunchTimeOverride"));
        var open = OpenPunch(a, emp.Id);
        if (open == null)
            return Api.Ok(Response(a, emp.Id, "OUT", t, "", "You are not punched in."));
        if (t < open.In)
            return Api.Ok(Response(a, emp.Id, StatusOf(a, emp.Id), t, "", "The punch-out time is before the punch-in time."));
        Close(open, t, r, ctx);
        open.Tip = r.Dec("TipAmount");
        open.Bonus = r.Dec("BonusAmount");
        open.Commission = r.Dec("CommissionAmount");
        if (r.Has("UnitsOfWorkAmount") && r.Dec("UnitsOfWorkAmount") != 0)
            open.Units = r.Dec("UnitsOfWorkAmount");
        if (r.Str("PunchNote").Length > 0)
            open.Note = open.Note.Length > 0 ? open.Note + " / " + r.Str("PunchNote") : r.Str("PunchNote");
        if (DepartmentName(a, r.Str("Department")) is { Length: > 0 } d)
            open.Department = d;
        if (JobName(a, r.Str("Job")) is { Length: > 0 } j)
            open.Job = j;
        Console.WriteLine($"[punch] {emp.Name} ({emp.Id}) out at {Api.DateTimeText(t)} ({Api.Hours(open.Hours)} h)");
        ChatHub.DashboardChanged(store, a, "PunchOut");
        return Api.Ok(Response(a, emp.Id, "OUT", t, "Punched out.", "", false, 0, open.Id));
    }

    private static Reply CheckIn(Store store, Req r, HttpContext ctx)
    {
        var a = store.Auth(r);
        if (a == null)
            return Api.Fail("Invalid account.");
        var emp = Employee(a, r);
        if (emp == null)
            return Api.Fail("Employee not found.");
        var t = Round(a, a.LocalNow);
        var entry = TimeMath.EntryFor(store, a, emp.Id, t);
        var p = new PunchLog
        {
            Id = store.NewId(), EmployeeId = emp.Id, EntryId = entry.Id, Kind = PunchKind.CheckIn, In = t,
            Department = DepartmentName(a, r.Str("Department")), Job = JobName(a, r.Str("Job")), Note = r.Str("PunchNote"),
            InLat = r.Dbl("Latitude"), InLong = r.Dbl("Longitude"), InAccuracy = r.Dbl("GpsAccuracy"), InIP = Ip(ctx),
            CustomerId = r.Long("CustomerID"), ProjectId = r.Long("ProjectID"), TaskId = r.Long("TaskID"), Platform = (int)r.Long("Platform"),
        };
        p.Customer = ItemName(a, p.CustomerId);
        p.Project = ItemName(a, p.ProjectId);
        p.Task = ItemName(a, p.TaskId);
        a.Punches.Add(p);
        Console.WriteLine($"[punch] {emp.Name} ({emp.Id}) checked in at {Api.DateTimeText(t)}");
        return Api.Ok(Response(a, emp.Id, StatusOf(a, emp.Id), t, "Checked in.", "", false, p.Id, 0));
    }

    private static List<object> Items<T>(IEnumerable<T> source, Func<T, string> id, Func<T, string> name, string selectedName)
        => source.Select(x => (object)new { ID = id(x), DisplayValue = name(x), SelectedValue = string.Equals(name(x), selectedName, StringComparison.OrdinalIgnoreCase) }).ToList();

    private static object Costing(Account a, long customerId, long projectId, long taskId)
    {
        List<object> Of(string type, long selected) => a.ProjectItems
            .Where(x => string.Equals(x["fldType"] as string, type, StringComparison.OrdinalIgnoreCase) && x["fldActive"] is true)
            .Select(x => (object)new
            {
                ID = ((long)x["fldProjectItemPID"]).ToString(Api.Inv),
                ParentID = x["fldParentProjectItemID"] is long pid ? pid.ToString(Api.Inv) : "",
                Type = type,
                SelectedValue = (long)x["fldProjectItemPID"] == selected,
                Name = x["fldName"] as string,
            }).ToList();
        return new
        {
            AccountID = a.Id.ToString(Api.Inv),
            ProjectGroupID = "0",
            CustomerLabel = a.CustomerReName,
            ProjectLabel = a.ProjectReName,
            TaskLabel = a.TaskReName,
            SelectedCustomer = ItemName(a, customerId),
            SelectedProject = ItemName(a, projectId),
            SelectedTask = ItemName(a, taskId),
            CustomerList = Of("Customer", customerId),
            ProjectList = Of("Project", projectId),
            TaskList = Of("Task", taskId),
        };
    }

    private static string OnOff(bool on) => on ? "On" : "Off";

    private static Reply Status(Store store, Req r, HttpContext ctx)
    {
        var a = store.Auth(r);
        if (a == null)
            return Api.Fail("Invalid account.");
        var emp = a.Employees.FirstOrDefault(e => e.Id == r.Long("EmployeeID"));
        if (emp == null)
            return Api.Fail("Employee not found.");
        var open = OpenPunch(a, emp.Id);
        var last = a.Punches.Where(p => p.EmployeeId == emp.Id && p.Kind == PunchKind.Punch).OrderByDescending(p => p.In).FirstOrDefault();
        string dept = open?.Department ?? DepartmentName(a, emp.Get("DefaultDepartmentID"));
        bool hasCosting = a.ProjectItems.Any(x => x["fldActive"] is true);
        var now = a.LocalNow;
        return Api.Ok(new
        {
            EmployeeID = emp.Id.ToString(Api.Inv),
            Punchstatus = StatusOf(a, emp.Id),
            SelectedDepartment = dept,
            SelectedJob = open?.Job ?? "",
            EmployeeName = emp.Name,
            EmployeeLocalTime = Api.DateTimeText(Round(a, now)),
            EmployeeLocalTimeUnRounded = Api.DateTimeText(now),
            PunchLogID = (open ?? last)?.Id.ToString(Api.Inv) ?? "0",
            TimeCardEntryID = (open ?? last)?.EntryId.ToString(Api.Inv) ?? "0",
            EmployeePunchInTime = Api.DateTimeText(open?.In ?? last?.In),
            EmployeePunchOutTime = open != null ? "" : Api.DateTimeText(last?.Out),
            EmployeeDepartmentTransfering = emp.Get("EmployeeDepartmentTransfering") is { Length: > 0 } t ? t : "Off",
            AllowJobSwitching = emp.Get("AllowJobSelection") is { Length: > 0 } j ? j : "Off",
            AllowTaskSelection = OnOff(hasCosting),
            AllowCustomerSelection = OnOff(hasCosting),
            AllowProjectSelection = OnOff(hasCosting),
            AllowEmployeePunchNotes = emp.Get("PunchNotes") is { Length: > 0 } n ? n : "On",
            AllowEnteringTips = a.Features.GetValueOrDefault("AllowEnteringTips", "Off") == "On",
            AllowEnteringBonuses = a.Features.GetValueOrDefault("AllowEnteringBonuses", "Off") == "On",
            AllowEnteringCommission = a.Features.GetValueOrDefault("AllowEnteringCommission", "Off") == "On",
            AllowEnteringUnitsOfWork = a.Features.GetValueOrDefault("AllowEnteringUnitsOfWork", "Off") == "On",
            a.PunchRounding,
            TimeCardPermission = "Full",
            CurrentIPAddress = Ip(ctx),
            PunchRules = emp.Get("MobilePunchRule"),
            SelectedCustomer = open?.Customer ?? "",
            SelectedCustomerID = open?.CustomerId.ToString(Api.Inv) ?? "0",
            SelectedProject = open?.Project ?? "",
            SelectedProjectID = open?.ProjectId.ToString(Api.Inv) ?? "0",
            SelectedTask = open?.Task ?? "",
            SelectedTaskID = open?.TaskId.ToString(Api.Inv) ?? "0",
            UTCId = 0,
            a.CompanyName,
            DepartmentList = Items(a.Departments, d => d.Id.ToString(Api.Inv), d => d.Name, dept),
            JobList = Items(a.Jobs, x => x.Id.ToString(Api.Inv), x => x.Name, open?.Job ?? ""),
            ProjectCosting = Costing(a, open?.CustomerId ?? 0, open?.ProjectId ?? 0, open?.TaskId ?? 0),
            EmployeeMessage = "",
            PunchOutAttachments = open == null ? new List<object>() : MiscEndpoints.AttachmentsOf(store, a, 3, open.Id),
        });
    }

    private static Reply ValidateLocation(Store store, Req r, HttpContext ctx)
    {
        var a = store.Auth(r);
        if (a == null)
            return Api.Fail("Invalid account.");
        var emp = a.Employees.FirstOrDefault(e => e.Id == r.Long("EmployeeID"));
        if (emp == null)
            return Api.Fail("Employee not found.");
        string rule = emp.Get("MobilePunchRule");
        var locations = a.Locations.Where(l => !l.Archived).ToList();
        if (r.Bool("SendLocationViolationEmail") && r.Bool("EnableEmails"))
            Store.Send("mail", a.OwnerEmail, $"Punch location notice for {emp.Name}", $"location=\"{r.Str("GpsLocationDescription")}\"");
        return Api.Ok(new
        {
            AccountID = a.Id.ToString(Api.Inv),
            EmployeeID = emp.Id.ToString(Api.Inv),
            Status = locations.Any(l => l.PunchRule == "1") ? "CheckLocation" : "OK",
            Message = "",
            CurrentIPAddress = Ip(ctx),
            EmployeeMobilePunchRule = rule,
            LocationList = locations.Select(l => LocationEndpoints.LocationJson(a, l)).ToList(),
        });
    }

    private static object Card(Store store, Account a, EmployeeRec emp, PunchLog p, HttpContext ctx)
    {
        var now = a.LocalNow;
        return new
        {
            AccountID = a.Id.ToString(Api.Inv),
            EmployeeID = emp?.Id.ToString(Api.Inv) ?? "0",
            PunchStatus = emp == null ? "OUT" : StatusOf(a, emp.Id),
            SelectedDepartment = p?.Department ?? DepartmentName(a, emp?.Get("DefaultDepartmentID")),
            SelectedJob = p?.Job ?? "",
            EmployeeName = emp?.Name ?? "",
            EmployeeLocalTime = Api.DateTimeText(now),
            PunchLogID = p?.Id.ToString(Api.Inv) ?? "0",
            TimeCardEntryID = p?.EntryId.ToString(Api.Inv) ?? "0",
            EmployeePunchInTime = p == null || p.Kind == PunchKind.HoursOnly ? "" : Api.DateTimeText(p.In),
            EmployeePunchOutTime = Api.DateTimeText(p?.Out),
            EmployeeDepartmentTransfering = emp?.Get("EmployeeDepartmentTransfering") ?? "Off",
            AllowJobSwitching = emp?.Get("AllowJobSelection") ?? "Off",
            AllowTaskSelection = "On",
            AllowCustomerSelection = "On",
            AllowProjectSelection = "On",
            AllowEnteringTips = true,
            AllowEnteringBonuses = true,
            AllowEnteringCommission = true,
            AllowEnteringUnitsOfWork = true,
            DoNotAllowPunchingBeforeTime = "",
            PunchNotes = p?.Note ?? "",
            a.PunchRounding,
            TimeCardEntryDate = p == null ? Api.Date(now) : Api.Date(p.In),
            PunchOverHours = p?.OverrideHours ?? "",
            TimeCardPermission = "Full",
            EmployeeMessage = "",
            CurrentIPAddress = Ip(ctx),
            PunchRules = emp?.Get("MobilePunchRule") ?? "",
            IPViolationStatus = "",
            RecordPunchLocation = "On",
            SelectedCustomer = p?.Customer ?? "",
            SelectedProject = p?.Project ?? "",
            SelectedTask = p?.Task ?? "",
            SelectedCustomerID = p?.CustomerId.ToString(Api.Inv) ?? "0",
            SelectedProjectID = p?.ProjectId.ToString(Api.Inv) ?? "0",
            SelectedTaskID = p?.TaskId.ToString(Api.Inv) ?? "0",
            TipAmount = p?.Tip ?? 0,
            BonusAmount = p?.Bonus ?? 0,
            CommissionAmount = p?.Commission ?? 0,
            UnitsOfWorkAmount = p?.Units ?? 0,
            UTCId = 0,
            a.CompanyName,
            EmployeeList = Items(a.Employees.Where(e => e.Active), e => e.Id.ToString(Api.Inv), e => e.Name, emp?.Name ?? ""),
            DepartmentList = Items(a.Departments, d => d.Id.ToString(Api.Inv), d => d.Name, p?.Department ?? ""),
            JobList = Items(a.Jobs, x => x.Id.ToString(Api.Inv), x => x.Name, p?.Job ?? ""),
            ProjectCosting = Costing(a, p?.CustomerId ?? 0, p?.ProjectId ?? 0, p?.TaskId ?? 0),
            PunchRecordType = (p?.Kind ?? PunchKind.Punch).ToString(),
            PunchInAttachments = p == null ? new List<object>() : MiscEndpoints.AttachmentsOf(store, a, 2, p.Id),
            PunchOutAttachments = p == null ? new List<object>() : MiscEndpoints.AttachmentsOf(store, a, 3, p.Id),
        };
    }

    private static Reply GetCard(Store store, Req r, HttpContext ctx)
    {
        var a = store.Auth(r);
        if (a == null)
            return Api.Fail("Invalid account.");
        long id = r.Long("PunchLogID");
        var p = id > 0 ? a.Punches.FirstOrDefault(x => x.Id == id) : null;
        if (id > 0 && p == null)
            return Api.Fail("Punch not found.");
        var emp = a.Employees.FirstOrDefault(e => e.Id == (p?.EmployeeId ?? r.Long("EmployeeID")));
        return Api.Ok(Card(store, a, emp, p, ctx));
    }

    private static Reply SaveCard(Store store, Req r, HttpContext ctx)
    {
        var a = store.Auth(r);
        if (a == null)
            return Api.Fail("Invalid account.");
        var emp = a.Employees.FirstOrDefault(e => e.Id == r.Long("EmployeeID"));
        if (emp == null)
            return Api.Fail("Choose an employee.");
        long id = r.Long("PunchLogID");
        var p = id > 0 ? a.Punches.FirstOrDefault(x => x.Id == id) : null;
        if (id > 0 && p == null)
            return Api.Fail("Punch not found.");

        var inTime = Api.ParseDate(r.Str("EmployeePunchInTime"));
        var outTime = Api.ParseDate(r.Str("EmployeePunchOutTime"));
        string overrideHours = r.Str("PunchOverrideHours").Trim();
        bool hoursOnly = inTime == null && overrideHours.Length > 0;
        if (!hoursOnly && inTime == null)
            return Api.Fail("A punch-in time is required.");
        if (outTime.HasValue && inTime.HasValue && outTime < inTime)
            return Api.Fail("The punch-out time is before the punch-in time.");

        DateTime date = (inTime ?? Api.ParseDate(r.Str("TimeCardEntryDate")) ?? a.Entries.FirstOrDefault(e => e.Id == r.Long("TimeCardEntryID"))?.Date ?? a.LocalNow).Date;
        if (p == null)
        {
            p = new PunchLog { Id = store.NewId() };
            a.Punches.Add(p);
        }
        p.EmployeeId = emp.Id;
        p.Kind = hoursOnly ? PunchKind.HoursOnly : (p.Kind == PunchKind.CheckIn && outTime == null ? PunchKind.CheckIn : PunchKind.Punch);
        p.In = inTime ?? date;
        p.Out = hoursOnly ? null : outTime;
        p.OverrideHours = hoursOnly ? Api.Hours(Api.ParseDouble(overrideHours)) : "";
        p.EntryId = TimeMath.EntryFor(store, a, emp.Id, date).Id;
        p.Department = DepartmentName(a, r.Str("SelectedDepartment"));
        p.Job = JobName(a, r.Str("SelectedJob"));
        p.Note = r.Str("PunchNotes");
        p.InIP = r.Str("PunchLogInIPAddress") is { Length: > 0 } ip ? ip : p.InIP;
        p.OutIP = r.Str("PunchLogOutIPAddress");
        p.InLat = r.Dbl("InLatitude"); p.InLong = r.Dbl("InLongitude"); p.InAccuracy = r.Dbl("InAccuracy");
        p.OutLat = r.Dbl("OutLatitude"); p.OutLong = r.Dbl("OutLongitude"); p.OutAccuracy = r.Dbl("OutAccuracy");
        p.CustomerId = r.Long("CustomerID"); p.ProjectId = r.Long("ProjectID"); p.TaskId = r.Long("TaskID");
        p.Customer = r.Str("SelectedCustomer") is { Length: > 0 } c ? c : ItemName(a, p.CustomerId);
        p.Project = r.Str("SelectedProject") is { Length: > 0 } pr ? pr : ItemName(a, p.ProjectId);
        p.Task = r.Str("SelectedTask") is { Length: > 0 } tk ? tk : ItemName(a, p.TaskId);
        p.Tip = r.Dec("TipAmount"); p.Bonus = r.Dec("BonusAmount"); p.Commission = r.Dec("CommissionAmount"); p.Units = r.Dec("UnitsOfWorkAmount");
        ChatHub.DashboardChanged(store, a, "TimecardsCRUD");
        return Api.Ok(Card(store, a, emp, p, ctx));
    }

    private static Reply DeleteCard(Store store, Req r)
    {
        var a = store.Auth(r);
        if (a == null)
            return Api.Fail("Invalid account.", false);
        long id = r.Long("PunchLogID");
        var p = a.Punches.FirstOrDefault(x => x.Id == id);
        if (p == null)
            return Api.Fail("Punch not found.", false);
        a.Punches.Remove(p);
        a.Attachments.RemoveAll(x => (x.CategoryType == 2 || x.CategoryType == 3) && x.RecordFID == id);
        Console.WriteLine($"[punch] punch {id} deleted by {r.Str("UserName")} ({r.Str("UserRole")})");
        ChatHub.DashboardChanged(store, a, "TimecardsCRUD");
        return Api.Ok(true);
    }

    private static Reply WhosIn(Store store, Req r)
    {
        var a = store.Auth(r);
        if (a == null)
            return Api.Fail("Invalid account.");
        long managerId = r.Long("ManagerID");
        var manager = a.Managers.FirstOrDefault(m => m.Id == managerId);
        var today = a.LocalNow.Date;
        var list = a.Employees
            .Where(e => e.Active && (manager == null || manager.EmployeePermission != "Assigned" || e.ManagerId == managerId))
            .OrderBy(e => e.LastName).ThenBy(e => e.FirstName)
            .Select(e =>
            {
                var open = OpenPunch(a, e.Id);
                var todays = a.Punches.Where(p => p.EmployeeId == e.Id && p.Kind == PunchKind.Punch && (p.In.Date == today || p == open)).OrderBy(p => p.In).ToList();
                return (object)new
                {
                    AccountID = a.Id.ToString(Api.Inv),
                    EmployeeID = e.Id.ToString(Api.Inv),
                    EmployeeName = e.Name,
                    Department = open?.Department ?? DepartmentName(a, e.Get("DefaultDepartmentID")),
                    PunchStatus = StatusOf(a, e.Id),
                    FirstPunchInDateTime = Api.DateTimeText(todays.FirstOrDefault()?.In),
                    LastPunchInDateTime = Api.DateTimeText(todays.LastOrDefault()?.In),
                };
            }).ToList();
        return Api.Ok(list);
    }
}
