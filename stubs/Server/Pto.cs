// Part of the stand-in for the app's server: paid time off. Balances per type come from the hours
// allotted (the employee's own PTO fields, else the account's policy) and the hours of approved
// requests in the PTO year; requests are saved with their day rows, listed and filtered; approving
// one puts its hours on the employee's time cards (and un-approving takes them off again).
namespace ZenlaNor.Server;

public static class PtoEndpoints
{
    public static readonly string[] Types = { "Vacation", "Holiday", "Sick", "Personal" };

    public static void Map(WebApplication app, Store store)
    {
        Api.Post(app, store, "GetAllPTO", r => AllPto(store, r));
        Api.Post(app, store, "GetPTORequestList", r => RequestList(store, r));
        Api.Post(app, store, "GetPTORequest", r => GetRequest(store, r));
        Api.Post(app, store, "GetPTODetailListUsingDates", r => DetailList(store, r));
        Api.Post(app, store, "SavePTORequest", r => SaveRequest(store, r));
        Api.Post(app, store, "GetPTODashboardSummary", r => Dashboard(store, r));
    }

    private static string Label(Account a, string type) => a.Titles.TryGetValue(type, out var l) && l.Length > 0 ? l : type;

    private static string Canonical(string type) => Types.FirstOrDefault(t => string.Equals(t, type?.Trim(), StringComparison.OrdinalIgnoreCase)) ?? "";

    /// <summary>Whether the type is on for the employee, and its mode.</summary>
    private static (bool On, string Mode) TypeMode(Account a, EmployeeRec e, string type)
    {
        string mode = e.Get(type + "Mode");
        if (string.Equals(mode, "Off", StringComparison.OrdinalIgnoreCase))
            return (false, "Off");
        if (mode.Length > 0)
            return (true, mode);
        return (a.PtoAllotted.ContainsKey(type), "Fixed");
    }

    private static (DateTime Start, DateTime End) PtoYear(Account a, EmployeeRec e, string type)
    {
        var start = Api.ParseDate(e.Get(type + "StartDate"));
        var end = Api.ParseDate(e.Get(type + "EndDate"));
        var today = a.LocalNow.Date;
        if (start.HasValue && end.HasValue && end >= start)
            return (start.Value.Date, end.Value.Date);
        return (new DateTime(today.Year, 1, 1), new DateTime(today.Year, 12, 31));
    }

    private static double Allotted(Account a, EmployeeRec e, string type)
    {
        string value = e.Get(type + "Value"), startHours = e.Get(type + "StartHours");
        double allotted = value.Length > 0 || startHours.Length > 0
            ? Api.ParseDouble(startHours) + Api.ParseDouble(value)
            : a.PtoAllotted.GetValueOrDefault(type);
        double max = Api.ParseDouble(e.Get(type + "MaxHoursPerYear"));
        return max > 0 ? Math.Min(allotted, max) : allotted;
    }

    public static double Used(Account a, EmployeeRec e, string type)
    {
        var year = PtoYear(a, e, type);
        return a.PtoRequests.Where(p => p.EmployeeId == e.Id && p.Status == "Approved" && p.Type == type)
            .SelectMany(p => p.Details).Where(d => d.Date >= year.Start && d.Date <= year.End).Sum(d => d.Hours);
    }

    private static List<object> EmployeeList(Account a, long managerId, long selected)
    {
        var manager = a.Managers.FirstOrDefault(m => m.Id == managerId);
        return a.Employees.Where(e => e.Active && (manager == null || manager.EmployeePermission != "Assigned" || e.ManagerId == managerId))
            .OrderBy(e => e.LastName).ThenBy(e => e.FirstName)
            .Select(e => (object)new { ID = e.Id.ToString(Api.Inv), DisplayValue = e.Name, SelectedValue = e.Id == selected }).ToList();
    }

    private static Reply AllPto(Store store, Req r)
    {
        var a = store.Auth(r);
        if (a == null)
            return Api.Fail("Invalid account.");
        long employeeId = r.Long("EmployeeID");
        var e = a.Employees.FirstOrDefault(x => x.Id == employeeId);
        var summary = new List<object>();
        if (e != null)
        {
            foreach (var type in Types)
            {
                var (on, mode) = TypeMode(a, e, type);
                if (!on)
                    continue;
                double allotted = Allotted(a, e, type), used = Used(a, e, type);
                var year = PtoYear(a, e, type);
                summary.Add(new
                {
                    PTOType = type, AccountID = a.Id.ToString(Api.Inv), PTOMode = mode, PTOTypeLabel = Label(a, type),
                    AllottedAccruedHours = Api.Hours(allotted), UsedHours = Api.Hours(used), RemainingHours = Api.Hours(allotted - used),
                    PTODescription = $"{Api.Hours(used)} of {Api.Hours(allotted)} hours used",
                    PTOStartDate = Api.Date(year.Start), PTOEndDate = Api.Date(year.End),
                });
            }
        }
        return Api.Ok(new
        {
            AccountID = a.Id.ToString(Api.Inv),
            EmployeeID = employeeId.ToString(Api.Inv),
            PTOSummaryList = summary,
            EmployeeList = r.Bool("LoadEmployeeList") ? EmployeeList(a, r.Long("ManagerID"), employeeId) : new List<object>(),
        });
    }

    private static List<object> TypeList(Account a, EmployeeRec e, string selected)
    {
        var list = new List<object>();
        foreach (var type in Types)
        {
            var (on, mode) = e == null ? (true, "Fixed") : TypeMode(a, e, type);
            if (on)
                list.Add(new { AccountID = a.Id.ToString(Api.Inv), PTOType = type, PTOMode = mode, PTOTypeLabel = Label(a, type), SelectedValue = type == selected });
        }
        return list;
    }

    private static object DetailJson(Account a, PtoRequestRec p, PtoDetail d) => new
    {
        AccountID = a.Id.ToString(Api.Inv),
        PTORequestDetailID = d.Id.ToString(Api.Inv),
        PTORequestID = (p?.Id ?? 0).ToString(Api.Inv),
        RequestDate = Api.Date(d.Date),
        RequestDayOfWeek = d.Date.ToString("dddd", Api.Inv),
        HoursPerDay = Api.Hours(d.Hours),
        TimeCardEntryID = d.EntryId.ToString(Api.Inv),
        IsVisibleCancelButton = p == null || p.Status == "Pending",
    };

    private static Dictionary<string, object> RequestJson(Account a, PtoRequestRec p, EmployeeRec e, bool individual)
    {
        var json = new Dictionary<string, object>
        {
            ["PTORequestID"] = p.Id.ToString(Api.Inv),
            ["AccountID"] = a.Id.ToString(Api.Inv),
            ["IsFirstItemInGroup"] = false,
            ["EmployeeID"] = p.EmployeeId.ToString(Api.Inv),
            ["EmployeeName"] = e?.Name ?? "",
            ["FromDate"] = Api.Date(p.From),
            ["ThruDate"] = Api.Date(p.Thru),
            ["Status"] = p.Status,
            ["ApprovedDeniedDate"] = p.ApprovedDeniedDate,
            ["ApprovedDeniedBy"] = p.ApprovedDeniedBy,
            ["HoursPerDay"] = Api.Hours(p.HoursPerDay),
            ["CalculatedTotalHours"] = Api.Hours(p.TotalHours),
            ["TimeOffSummary"] = $"{Api.Hours(p.TotalHours)} hours of {Label(a, p.Type)}",
            ["PTOType"] = p.Type,
            ["PTOTypeLabel"] = Label(a, p.Type),
            ["NoteToManager"] = p.NoteToManager,
            ["NoteToEmployee"] = p.NoteToEmployee,
            ["PTORequestDetail"] = p.Details.OrderBy(d => d.Date).Select(d => DetailJson(a, p, d)).ToList(),
        };
        if (individual)
        {
            json["RequestDate"] = Api.Date(p.RequestDate);
            json["PTOTypes"] = TypeList(a, e, p.Type);
        }
        else
        {
            json["PTOTypes"] = p.Type;
        }
        return json;
    }

    private static Reply RequestList(Store store, Req r)
    {
        var a = store.Auth(r);
        if (a == null)
            return Api.Fail("Invalid account.");
        long employeeId = r.Long("EmployeeID");
        long managerId = r.Long("ManagerID");
        var manager = a.Managers.FirstOrDefault(m => m.Id == managerId);
        string type = Canonical(r.Str("PTOType"));
        string status = r.Str("PTOStatus").Trim();
        var from = r.Date("PTOStartDate");
        var thru = r.Date("PTOEndDate");
        var list = a.PtoRequests
            .Where(p => employeeId > 0 ? p.EmployeeId == employeeId : manager == null || manager.EmployeePermission != "Assigned" || a.Employees.Any(e => e.Id == p.EmployeeId && e.ManagerId == managerId))
            .Where(p => type.Length == 0 || p.Type == type)
            .Where(p => status.Length == 0 || status.Equals("All", StringComparison.OrdinalIgnoreCase) || string.Equals(p.Status, status, StringComparison.OrdinalIgnoreCase))
            .Where(p => (from == null || from.Value.Year < 1901 || p.Thru >= from.Value.Date) && (thru == null || thru.Value.Year < 1901 || p.From <= thru.Value.Date))
            .OrderByDescending(p => p.From)
            .Select(p => (object)RequestJson(a, p, a.Employees.FirstOrDefault(e => e.Id == p.EmployeeId), false))
            .ToList();
        var emp = a.Employees.FirstOrDefault(e => e.Id == employeeId);
        return Api.Ok(new
        {
            AccountID = a.Id.ToString(Api.Inv),
            EmployeeID = employeeId.ToString(Api.Inv),
            PTOTypes = TypeList(a, emp, ""),
            EmployeeList = EmployeeList(a, managerId, employeeId),
            PTOList = list,
        });
    }

    private static Reply GetRequest(Store store, Req r)
    {
        var a = store.Auth(r);
        if (a == null)
            return Api.Fail("Invalid account.");
        long id = r.Long("PTORequestID");
        if (id > 0)
        {
            var p = a.PtoRequests.FirstOrDefault(x => x.Id == id);
            if (p == null)
                return Api.Fail("PTO request not found.");
            return Api.Ok(RequestJson(a, p, a.Employees.FirstOrDefault(e => e.Id == p.EmployeeId), true));
        }
        var emp = a.Employees.FirstOrDefault(e => e.Id == r.Long("EmployeeID"));
        var today = a.LocalNow.Date;
        return Api.Ok(new Dictionary<string, object>
        {
            ["PTORequestID"] = "0", ["AccountID"] = a.Id.ToString(Api.Inv), ["IsFirstItemInGroup"] = false,
            ["EmployeeID"] = (emp?.Id ?? 0).ToString(Api.Inv), ["EmployeeName"] = emp?.Name ?? "",
            ["FromDate"] = Api.Date(today), ["ThruDate"] = Api.Date(today), ["RequestDate"] = Api.Date(today),
            ["Status"] = "New", ["ApprovedDeniedDate"] = "", ["ApprovedDeniedBy"] = "", ["HoursPerDay"] = Api.Hours(8),
            ["CalculatedTotalHours"] = Api.Hours(0), ["TimeOffSummary"] = "", ["PTOTypes"] = TypeList(a, emp, ""),
            ["PTOTypeLabel"] = "", ["PTOType"] = "", ["NoteToManager"] = "", ["NoteToEmployee"] = "",
            ["PTORequestDetail"] = new List<object>(),
        });
    }

    private static Reply DetailList(Store store, Req r)
    {
        var a = store.Auth(r);
        if (a == null)
            return Api.Fail("Invalid account.");
        var from = r.Date("StartDate")?.Date;
        var thru = r.Date("EndDate")?.Date;
        if (from == null || thru == null || thru < from)
            return Api.Fail("Choose a valid date range.");
        if ((thru.Value - from.Value).TotalDays > 366)
            return Api.Fail("The range is longer than a year.");
        double hours = r.Dbl("HoursPerDay");
        long id = r.Long("PTORequestID");
        var p = id > 0 ? a.PtoRequests.FirstOrDefault(x => x.Id == id) : null;
        var details = new List<object>();
        for (var d = from.Value; d <= thru.Value; d = d.AddDays(1))
            details.Add(DetailJson(a, p, new PtoDetail { Id = 0, Date = d, Hours = hours }));
        return Api.Ok(new Dictionary<string, object>
        {
            ["PTORequestID"] = id.ToString(Api.Inv), ["AccountID"] = a.Id.ToString(Api.Inv),
            ["FromDate"] = Api.Date(from.Value), ["ThruDate"] = Api.Date(thru.Value), ["HoursPerDay"] = Api.Hours(hours),
            ["CalculatedTotalHours"] = Api.Hours(hours * details.Count), ["Status"] = p?.Status ?? "New",
            ["PTORequestDetail"] = details,
        });
    }

    /// <summary>Puts an approved request's hours on the time cards, or takes them off.</summary>
    private static void Post(Store store, Account a, PtoRequestRec p, int sign)
    {
        foreach (var d in p.Details)
        {
            var e = sign > 0 ? TimeMath.EntryFor(store, a, p.EmployeeId, d.Date) : a.Entries.FirstOrDefault(x => x.Id == d.EntryId);
            if (e == null)
                continue;
            double h = sign * d.Hours;
            switch (p.Type)
            {
                case "Vacation": e.Vacation = Math.Max(0, e.Vacation + h); break;
                case "Holiday": e.Holiday = Math.Max(0, e.Holiday + h); break;
                case "Sick": e.Sick = Math.Max(0, e.Sick + h); break;
                case "Personal": e.Personal = Math.Max(0, e.Personal + h); break;
            }
            d.EntryId = sign > 0 ? e.Id : 0;
        }
        if (sign < 0)
            TimeMath.PruneEmpty(a, p.EmployeeId);
    }

    private static Reply SaveRequest(Store store, Req r)
    {
        var a = store.Auth(r);
        if (a == null)
            return Api.Fail("Invalid account.");
        long id = r.Long("PTORequestID");
        var p = id > 0 ? a.PtoRequests.FirstOrDefault(x => x.Id == id) : null;
        if (id > 0 && p == null)
            return Api.Fail("PTO request not found.");
        var emp = a.Employees.FirstOrDefault(e => e.Id == (r.Long("EmployeeID") is long eid && eid > 0 ? eid : p?.EmployeeId ?? 0));
        if (emp == null)
            return Api.Fail("Choose an employee.");
        string type = Canonical(r.Str("PTOType")) is { Length: > 0 } t ? t : p?.Type ?? "";
        if (type.Length == 0)
            return Api.Fail("Choose a PTO type.");
        string status = r.Str("Status").Trim();
        status = status.Length == 0 || status.Equals("New", StringComparison.OrdinalIgnoreCase) ? "Pending"
            : char.ToUpperInvariant(status[0]) + status.Substring(1).ToLowerInvariant();
        if (status != "Pending" && status != "Approved" && status != "Denied")
            return Api.Fail("Unknown status " + status + ".");

        var from = r.Date("FromDate")?.Date ?? p?.From;
        var thru = r.Date("ThruDate")?.Date ?? p?.Thru;
        if (from == null || thru == null || thru < from)
            return Api.Fail("Choose a valid date range.");
        double hoursPerDay = r.Dbl("HoursPerDay");
        var details = new List<PtoDetail>();
        var sent = r.List("PTORequestDetail");
        foreach (var d in sent)
        {
            var date = d.Date("RequestDate")?.Date;
            if (date == null)
                continue;
            double h = d.Str("HoursPerDay").Length > 0 ? d.Dbl("HoursPerDay") : hoursPerDay;
            long detailId = d.Long("PTORequestDetailID");
            details.Add(new PtoDetail { Id = detailId > 0 ? detailId : store.NewId(), Date = date.Value, Hours = h });
        }
        if (sent.Count == 0)
        {
            if (p != null && p.From == from && p.Thru == thru)
                details = p.Details.Select(d => new PtoDetail { Id = d.Id, Date = d.Date, Hours = d.Hours }).ToList();
            else
                for (var d = from.Value; d <= thru.Value; d = d.AddDays(1))
                    details.Add(new PtoDetail { Id = store.NewId(), Date = d, Hours = hoursPerDay });
        }
        if (details.Sum(d => d.Hours) <= 0)
            return Api.Fail("Total hours requested must be greater than 0.");

        bool wasApproved = p?.Status == "Approved";
        if (p != null && wasApproved)
            Post(store, a, p, -1);
        if (p == null)
        {
            p = new PtoRequestRec { Id = store.NewId(), RequestDate = r.Date("RequestDate")?.Date ?? a.LocalNow.Date };
            a.PtoRequests.Add(p);
        }
        p.EmployeeId = emp.Id;
        p.Type = type;
        p.From = from.Value;
        p.Thru = thru.Value;
        p.HoursPerDay = hoursPerDay;
        p.NoteToManager = r.Str("NoteToManager");
        p.NoteToEmployee = r.Str("NoteToEmployee");
        p.Details = details;
        if (p.Status != status)
        {
            p.Status = status;
            if (status == "Pending")
            {
                p.ApprovedDeniedBy = "";
                p.ApprovedDeniedDate = "";
            }
            else
            {
                p.ApprovedDeniedBy = r.Str("ApprovedDeniedBy");
                p.ApprovedDeniedDate = r.Str("ApprovedDeniedDate") is { Length: > 0 } ad ? ad : Api.Date(a.LocalNow);
            }
        }
        if (p.Status == "Approved")
            Post(store, a, p, +1);
        if (r.Bool("NotifyEmployee") && emp.Email.Length > 0)
            Store.Send("mail", emp.Email, $"Your {Label(a, type)} request is {p.Status.ToLowerInvariant()}", $"dates={Api.Date(p.From)}-{Api.Date(p.Thru)} hours={Api.Hours(p.TotalHours)} note=\"{p.NoteToEmployee}\"");
        if (p.Status == "Pending" && !wasApproved)
            Store.Send("mail", a.OwnerEmail, $"{emp.Name} requested {Label(a, type)}", $"dates={Api.Date(p.From)}-{Api.Date(p.Thru)} hours={Api.Hours(p.TotalHours)} note=\"{p.NoteToManager}\"");
        ChatHub.DashboardChanged(store, a, "PTOCRUD");
        return Api.Ok(RequestJson(a, p, emp, true));
    }

    private static Reply Dashboard(Store store, Req r)
    {
        var a = store.Auth(r);
        if (a == null)
            return Api.Fail("Invalid account.");
        long managerId = r.Long("ManagerID");
        var manager = a.Managers.FirstOrDefault(m => m.Id == managerId);
        var today = a.LocalNow.Date;
        var weekStart = TimeMath.StartOfWeek(a, today);
        var approved = a.PtoRequests.Where(p => p.Status == "Approved"
            && (manager == null || manager.EmployeePermission != "Assigned" || a.Employees.Any(e => e.Id == p.EmployeeId && e.ManagerId == managerId))).ToList();
        int offToday = approved.Where(p => p.Details.Any(d => d.Date == today && d.Hours > 0)).Select(p => p.EmployeeId).Distinct().Count();
        int offWeek = approved.Where(p => p.Details.Any(d => d.Date >= weekStart && d.Date < weekStart.AddDays(7) && d.Hours > 0)).Select(p => p.EmployeeId).Distinct().Count();
        return Api.Ok(new { OffTodayTotal = offToday, OffThisWeekTotal = offWeek });
    }
}
