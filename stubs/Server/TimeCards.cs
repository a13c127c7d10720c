// Part of the stand-in for the app's server: time cards. Daily rows and totals are computed from
// the punches and the hours typed on each card: regular hours up to the employee's weekly
// overtime threshold (EmployeeOvertime1After, 40 when unset) and OT1 beyond it, counted through
// each work week that starts on the account's PayPeriodStartDayOfWorkWeek; hours typed on a card
// override its punches; leave (vacation, holiday, sick, personal) comes from the card and from
// approved PTO. Also entries saved and deleted, approvals, dashboard totals and the e-mailed report
// (written to the log).
using System.Text;

namespace ZenlaNor.Server;

public sealed class DayRow
{
    public EmployeeRec Employee;
    public TimeEntry Entry;
    public double Regular, OT1, OT2, OT3, Vacation, Holiday, Sick, Personal, Total;
    public DateTime? FirstIn, LastOut;
    public double Leave => Vacation + Holiday + Sick + Personal;
    public double Overtime => OT1 + OT2 + OT3;
}

public static class TimeMath
{
    public static double ParseHours(string text) => Api.ParseDouble(text, 0);

    public static bool IsOverridden(TimeEntry e)
        => !string.IsNullOrWhiteSpace(e.Total) || !string.IsNullOrWhiteSpace(e.Regular) || !string.IsNullOrWhiteSpace(e.OT1)
           || !string.IsNullOrWhiteSpace(e.OT2) || !string.IsNullOrWhiteSpace(e.OT3);

    public static DayOfWeek WeekStart(Account a)
        => Enum.TryParse<DayOfWeek>(a.PayPeriodStartDayOfWorkWeek, true, out var d) ? d : DayOfWeek.Sunday;

    public static DateTime StartOfWeek(Account a, DateTime date)
    {
        int diff = ((int)date.DayOfWeek - (int)WeekStart(a) + 7) % 7;
        return date.Date.AddDays(-diff);
    }

    /// <summary>A pay period start day as the app sends it: "16" or "16th" (of the month).</summary>
    private static int StartDay(string text, int fallback) =>
        int.TryParse(new string((text ?? "").Trim().TakeWhile(char.IsDigit).ToArray()), out var day) ? day : fallback;

    /// <summary>The pay period holding the date, by the account's pay period type.</summary>
    public static (DateTime From, DateTime Thru) PayPeriod(Account a, DateTime date)
    {
        date = date.Date;
        switch (a.PayPeriodType)
        {
            case "Semi-Monthly":
            {
                int first = Math.Clamp(StartDay(a.PayPeriodFirstStartDay, 1), 1, 28);
                int second = Math.Clamp(StartDay(a.PayPeriodSecondStartDay, 16), first + 1, 28);
                var monthStart = new DateTime(date.Year, date.Month, 1);
                var s1 = monthStart.AddDays(first - 1);
                var s2 = monthStart.AddDays(second - 1);
                if (date >= s2) return (s2, s1.AddMonths(1).AddDays(-1));
                if (date >= s1) return (s1, s2.AddDays(-1));
                return (s2.AddMonths(-1), s1.AddDays(-1));
            }
            case "Monthly":
            {
                int first = Math.Clamp(StartDay(a.PayPeriodFirstStartDay, 1), 1, 28);
                var start = new DateTime(date.Year, date.Month, 1).AddDays(first - 1);
                if (date < start) start = start.AddMonths(-1);
                return (start, start.AddMonths(1).AddDays(-1));
            }
            default:
            {
                int length = a.PayPeriodType == "Bi-Weekly" ? 14 : 7;
                var anchor = Api.ParseDate(a.PayPeriodStartDate)?.Date ?? StartOfWeek(a, date);
                int periods = (int)Math.Floor((date - anchor).TotalDays / length);
                var start = anchor.AddDays(periods * length);
                return (start, start.AddDays(length - 1));
            }
        }
    }

    public static string PeriodText((DateTime From, DateTime Thru) p) => $"{Api.Date(p.From)} thru {Api.Date(p.Thru)}";

    public static List<object> PayPeriodList(Account a, (DateTime From, DateTime Thru) selected)
    {
        var list = new List<object>();
        var current = PayPeriod(a, a.LocalNow);
        var p = current;
        for (int i = 0; i < 12; i++)
        {
            list.Add(new { ID = PeriodText(p), DisplayValue = PeriodText(p), SelectedValue = p.From == selected.From && p.Thru == selected.Thru });
            p = PayPeriod(a, p.From.AddDays(-1));
        }
        return list;
    }

    /// <summary>The period a request names: both dates, or the current pay period when empty.</summary>
    public static (DateTime From, DateTime Thru) Range(Account a, string from, string thru)
    {
        var f = Api.ParseDate(from);
        var t = Api.ParseDate(thru);
        if (f == null || t == null || f.Value.Year < 1901)
            return PayPeriod(a, a.LocalNow);
        return (f.Value.Date, t.Value.Date);
    }

    public static double EntryWorkedFromPunches(Account a, TimeEntry e)
        => a.Punches.Where(p => p.EntryId == e.Id).Sum(p => p.Hours);

    public static double OvertimeThreshold(EmployeeRec e)
    {
        var t = Api.ParseDouble(e.Get("EmployeeOvertime1After"), 0);
        return t > 0 ? t : 40;
    }

    /// <summary>The day rows of one employee between two dates (inclusive).</summary>
    public static List<DayRow> Days(Account a, EmployeeRec emp, DateTime from, DateTime thru)
    {
        var rows = new List<DayRow>();
        var weekStart = StartOfWeek(a, from);
        var entries = a.Entries.Where(e => e.EmployeeId == emp.Id && e.Date >= weekStart && e.Date <= thru).OrderBy(e => e.Date).ToList();
        double threshold = OvertimeThreshold(emp);
        DateTime? currentWeek = null;
        double running = 0;
        foreach (var e in entries)
        {
            var week = StartOfWeek(a, e.Date);
            if (currentWeek != week)
            {
                currentWeek = week;
                running = 0;
            }
            var row = new DayRow { Employee = emp, Entry = e, Vacation = e.Vacation, Holiday = e.Holiday, Sick = e.Sick, Personal = e.Personal };
            if (IsOverridden(e))
            {
                row.Regular = ParseHours(e.Regular);
                row.OT1 = ParseHours(e.OT1);
                row.OT2 = ParseHours(e.OT2);
                row.OT3 = ParseHours(e.OT3);
                if (string.IsNullOrWhiteSpace(e.Regular) && !string.IsNullOrWhiteSpace(e.Total))
                    row.Regular = Math.Max(0, ParseHours(e.Total) - row.Overtime - row.Leave);
                running += row.Regular;
            }
            else
            {
                double worked = EntryWorkedFromPunches(a, e);
                row.Regular = Math.Max(0, Math.Min(worked, threshold - running));
                row.OT1 = worked - row.Regular;
                running += worked;
            }
            row.Total = row.Regular + row.Overtime + row.Leave;
            var punches = a.Punches.Where(p => p.EntryId == e.Id && p.Kind != PunchKind.HoursOnly).ToList();
            row.FirstIn = punches.Count == 0 ? null : punches.Min(p => p.In);
            row.LastOut = punches.Where(p => p.Out.HasValue).Select(p => p.Out).DefaultIfEmpty(null).Max();
            if (e.Date >= from)
                rows.Add(row);
        }
        return rows;
    }

    /// <summary>The employees a request covers: one, a manager's, or all of the account's.</summary>
    public static List<EmployeeRec> Covered(Account a, long managerId, long employeeId, DateTime from, DateTime thru)
    {
        if (employeeId > 0)
            return a.Employees.Where(e => e.Id == employeeId).ToList();
        var manager = a.Managers.FirstOrDefault(m => m.Id == managerId);
        return a.Employees
            .Where(e => e.Active || a.Entries.Any(x => x.EmployeeId == e.Id && x.Date >= from && x.Date <= thru))
            .Where(e => manager == null || manager.EmployeePermission != "Assigned" || e.ManagerId == managerId)
            .OrderBy(e => e.LastName).ThenBy(e => e.FirstName).ToList();
    }

    public static Dictionary<string, object> Item(Account a, DayRow r) => new()
    {
        ["AccountID"] = a.Id.ToString(Api.Inv),
        ["TimeCardEntryID"] = r.Entry?.Id.ToString(Api.Inv) ?? "0",
        ["EmployeeID"] = r.Employee?.Id.ToString(Api.Inv) ?? "0",
        ["EmployeeNumber"] = r.Employee?.Number ?? "",
        ["EmployeeName"] = r.Employee?.Name ?? "",
        ["TimeCardEntryDate"] = r.Entry == null ? "" : Api.Date(r.Entry.Date),
        ["TimeCardEntryDay"] = r.Entry == null ? "" : r.Entry.Date.ToString("dddd", Api.Inv),
        ["TotalHours"] = Api.Hours(r.Total),
        ["RegularHours"] = Api.Hours(r.Regular),
        ["OverTime1Hours"] = Math.Round(r.OT1, 2),
        ["OverTime2Hours"] = Math.Round(r.OT2, 2),
        ["OverTime3Hours"] = Math.Round(r.OT3, 2),
        ["VacationHours"] = Math.Round(r.Vacation, 2),
        ["HolidayHours"] = Math.Round(r.Holiday, 2),
        ["SickHours"] = Math.Round(r.Sick, 2),
        ["Personalhours"] = Math.Round(r.Personal, 2),
        ["OverTimeSum"] = Math.Round(r.Overtime, 2),
        ["OTSum"] = Math.Round(r.Leave, 2),
        ["FirstPunchInDateTime"] = Api.DateTimeText(r.FirstIn),
        ["LastPunchOutDateTime"] = Api.DateTimeText(r.LastOut),
        ["GroupCount"] = "",
        ["IsFooter"] = false,
        ["SubTotal"] = "",
        ["PunchOverrideHours"] = r.Entry != null && IsOverridden(r.Entry) ? r.Entry.Total : "",
    };

    public static DayRow Sum(IEnumerable<DayRow> rows, EmployeeRec emp = null)
    {
        var s = new DayRow { Employee = emp };
        foreach (var r in rows)
        {
            s.Regular += r.Regular; s.OT1 += r.OT1; s.OT2 += r.OT2; s.OT3 += r.OT3;
            s.Vacation += r.Vacation; s.Holiday += r.Holiday; s.Sick += r.Sick; s.Personal += r.Personal; s.Total += r.Total;
        }
        return s;
    }

    /// <summary>Drops the employee's entries left with no punches, hours or note.</summary>
    public static void PruneEmpty(Account a, long employeeId)
        => a.Entries.RemoveAll(e => e.EmployeeId == employeeId && !a.Punches.Any(x => x.EntryId == e.Id) && !IsOverridden(e)
            && e.Vacation + e.Holiday + e.Sick + e.Personal == 0 && e.Note.Length == 0);

    public static TimeEntry EntryFor(Store store, Account a, long employeeId, DateTime date)
    {
        var e = a.Entries.FirstOrDefault(x => x.EmployeeId == employeeId && x.Date == date.Date);
        if (e == null)
            a.Entries.Add(e = new TimeEntry { Id = store.NewId(), EmployeeId = employeeId, Date = date.Date });
        return e;
    }
}

public static class TimeCardEndpoints
{
    public static void Map(WebApplication app, Store store)
    {
        Api.Post(app, store, "GetTimeSummaryList", r => Summary(store, r));
        Api.Post(app, store, "GetTimecardTotalsForDashboard", r => DashboardTotals(store, r));
        Api.Post(app, store, "GetTimeCardEntry", r => GetEntry(store, r));
        Api.Post(app, store, "SaveTimeCard", r => SaveEntry(store, r));
        Api.Post(app, store, "GetTimeCardEmailData", r => EmailData(store, r));
        Api.Post(app, store, "SendEmailTimeCard", r => SendEmail(store, r));
        Api.Post(app, store, "DeleteTimeCard", r => DeleteEntry(store, r));
        Api.Post(app, store, "SaveTimeCardApprovals", r => SaveApprovals(store, r));
        Api.Post(app, store, "DeleteTimeCardApprovals", r => DeleteApprovals(store, r));
    }

    private static Reply Summary(Store store, Req r)
    {
        var a = store.Auth(r);
        if (a == null)
            return Api.Fail("Invalid account.");
        var period = TimeMath.Range(a, r.Str("FromDate"), r.Str("ThruDate"));
        var employees = TimeMath.Covered(a, r.Long("ManagerID"), r.Long("EmployeeID"), period.From, period.Thru);
        var all = new List<DayRow>();
        var subtotals = new List<object>();
        foreach (var emp in employees)
        {
            var rows = TimeMath.Days(a, emp, period.From, period.Thru);
            all.AddRange(rows);
            if (rows.Count > 0)
                subtotals.Add(TimeMath.Item(a, TimeMath.Sum(rows, emp)));
        }
        var items = all.Select(x => (object)TimeMath.Item(a, x)).ToList();
        var ids = employees.Select(e => e.Id).ToHashSet();
        return Api.Ok(new
        {
            AccountID = a.Id.ToString(Api.Inv),
            CurrentWorkPeriod = TimeMath.PeriodText(period),
            TimeCardDailyList = items,
            TimeCardSubTotalList = subtotals,
            PayPeriodList = TimeMath.PayPeriodList(a, period),
            TimeCardGrandTotalList = new List<object> { TimeMath.Item(a, TimeMath.Sum(all)) },
            TimeCardSummaryList = items,
            TimeCardApprovals = a.Approvals.Where(x => ids.Contains(x.EmployeeId) && x.StartDate <= period.Thru && x.EndDate >= period.From)
                .Select(x => new { EmployeeID = x.EmployeeId, x.StartDate, x.EndDate, x.ApprovedBy, x.ApprovedDate, x.ApprovedByRole, x.UserTyped }).ToList(),
        });
    }

    private static Reply DashboardTotals(Store store, Req r)
    {
        var a = store.Auth(r);
        if (a == null)
            return Api.Fail("Invalid account.");
        var period = TimeMath.Range(a, r.Str("FromDate"), r.Str("ThruDate"));
        var rows = TimeMath.Covered(a, r.Long("ManagerID"), r.Long("EmployeeID"), period.From, period.Thru)
            .SelectMany(e => TimeMath.Days(a, e, period.From, period.Thru)).ToList();
        var sum = TimeMath.Sum(rows);
        return Api.Ok(new
        {
            CurrentPayPeriod = TimeMath.PeriodText(period),
            TotalHours = Api.Hours(sum.Total),
            RegularHours = Api.Hours(sum.Regular),
            OTHours = Api.Hours(sum.Overtime),
            OtherHours = Api.Hours(sum.Leave),
        });
    }

    public static object PunchLogItem(Account a, PunchLog p)
    {
        var emp = a.Employees.FirstOrDefault(e => e.Id == p.EmployeeId);
        return new
        {
            AccountID = a.Id.ToString(Api.Inv),
            PunchLogID = p.Id.ToString(Api.Inv),
            TimeCardEntryID = p.EntryId.ToString(Api.Inv),
            EmployeeID = p.EmployeeId.ToString(Api.Inv),
            EmployeeName = emp?.Name ?? "",
            SelectedDepartment = p.Department,
            SelectedJob = p.Job,
            EmployeePunchInTime = p.Kind == PunchKind.HoursOnly ? "" : Api.DateTimeText(p.In),
            EmployeePunchOutTime = Api.DateTimeText(p.Out),
            HasPunchOutTime = p.Out.HasValue,
            PunchOverrideHours = p.OverrideHours,
            PunchNotes = p.Note,
            PunchInIPAddress = p.InIP,
            PunchOutIPAddress = p.OutIP,
            InLongitude = p.InLong,
            InLatitude = p.InLat,
            InAccuracy = p.InAccuracy.ToString(Api.Inv),
            OutLongitude = p.OutLong,
            OutLatitude = p.OutLat,
            OutAccuracy = p.OutAccuracy.ToString(Api.Inv),
            PunchRecordType = p.Kind.ToString(),
        };
    }

    private static string HoursOrBlank(double h) => h == 0 ? "" : Api.Hours(h);

    public static object EntryJson(Store store, Account a, TimeEntry e, long managerId, string error = "")
    {
        var manager = a.Managers.FirstOrDefault(m => m.Id == managerId);
        var emp = e == null ? null : a.Employees.FirstOrDefault(x => x.Id == e.EmployeeId);
        return new
        {
            AccountID = a.Id.ToString(Api.Inv),
            TimeCardEntryID = e?.Id.ToString(Api.Inv) ?? "0",
            EmployeeID = emp?.Id.ToString(Api.Inv) ?? "0",
            EmployeeNumber = emp?.Number ?? "",
            EmployeeName = emp?.Name ?? "",
            TimeCardEntryDate = e == null ? Api.Date(a.LocalNow) : Api.Date(e.Date),
            TimeCardEntryDay = (e?.Date ?? a.LocalNow).ToString("dddd", Api.Inv),
            TotalHours = e?.Total ?? "",
            RegularHours = e?.Regular ?? "",
            OverTime1Hours = e?.OT1 ?? "",
            OverTime2Hours = e?.OT2 ?? "",
            OverTime3Hours = e?.OT3 ?? "",
            VacationHours = HoursOrBlank(e?.Vacation ?? 0),
            HolidayHours = HoursOrBlank(e?.Holiday ?? 0),
            TipAmount = e?.Tip ?? "",
            BonusAmount = e?.Bonus ?? "",
            CommissionAmount = e?.Commission ?? "",
            SickHours = HoursOrBlank(e?.Sick ?? 0),
            Personalhours = HoursOrBlank(e?.Personal ?? 0),
            Note = e?.Note ?? "",
            AllowManualTimeEntry = a.Features.GetValueOrDefault("EmployeeAllowManualTimeEntry", "On"),
            TimeCardPermission = manager?.TimeCardPermission ?? "Full",
            EmployeeList = a.Employees.Where(x => x.Active && (manager == null || manager.EmployeePermission != "Assigned" || x.ManagerId == manager.Id))
                .Select(x => new { ID = x.Id.ToString(Api.Inv), DisplayValue = x.Name, SelectedValue = x == emp }).ToList(),
            PunchLogList = e == null ? new List<object>() : a.Punches.Where(p => p.EntryId == e.Id).OrderBy(p => p.In).Select(p => PunchLogItem(a, p)).ToList(),
            ErrorMessage = error,
        };
    }

    private static Reply GetEntry(Store store, Req r)
    {
        var a = store.Auth(r);
        if (a == null)
            return Api.Fail("Invalid account.");
        long id = r.Long("TimeCardEntryID");
        if (id == 0)
            return Api.Ok(EntryJson(store, a, null, r.Long("ManagerID")));
        var e = a.Entries.FirstOrDefault(x => x.Id == id);
        return e == null ? Api.Fail("Time card entry not found.") : Api.Ok(EntryJson(store, a, e, r.Long("ManagerID")));
    }

    private static Reply SaveEntry(Store store, Req r)
    {
        var a = store.Auth(r);
        if (a == null)
            return Api.Fail("Invalid account.");
        long employeeId = r.Long("EmployeeID");
        var emp = a.Employees.FirstOrDefault(x => x.Id == employeeId);
        if (emp == null)
            return Api.Fail("Choose an employee.");
        var date = r.Date("EntryDate")?.Date;
        if (date == null)
            return Api.Fail("Choose a date.");
        var manager = a.Managers.FirstOrDefault(m => m.Id == r.Long("ManagerID"));
        if (manager != null && manager.TimeCardPermission == "Read Only")
            return Api.Fail("Your time card permission is read only.");

        long id = r.Long("TimeCardEntryID");
        TimeEntry e;
        if (id > 0)
        {
            e = a.Entries.FirstOrDefault(x => x.Id == id);
            if (e == null)
                return Api.Fail("Time card entry not found.");
            if (e.EmployeeId != employeeId || e.Date != date.Value)
            {
                if (a.Entries.Any(x => x != e && x.EmployeeId == employeeId && x.Date == date.Value))
                    return Api.Fail("That employee already has a time card entry on that date.");
                var shift = date.Value - e.Date;
                foreach (var p in a.Punches.Where(p => p.EntryId == e.Id))
                {
                    p.EmployeeId = employeeId;
                    p.In += shift;
                    if (p.Out.HasValue) p.Out = p.Out.Value + shift;
                }
                e.EmployeeId = employeeId;
                e.Date = date.Value;
            }
        }
        else
        {
            e = TimeMath.EntryFor(store, a, employeeId, date.Value);
        }

        static string H(string text) => string.IsNullOrWhiteSpace(text) ? "" : Api.Hours(TimeMath.ParseHours(text));
        e.Total = H(r.Str("TotalHours"));
        e.Regular = H(r.Str("RegularHours"));
        e.OT1 = H(r.Str("OverTime1Hours"));
        e.OT2 = H(r.Str("OverTime2Hours"));
        e.OT3 = H(r.Str("OverTime3Hours"));
        e.Vacation = TimeMath.ParseHours(r.Str("VacationHours"));
        e.Holiday = TimeMath.ParseHours(r.Str("HolidayHours"));
        e.Sick = TimeMath.ParseHours(r.Str("SickHours"));
        e.Personal = TimeMath.ParseHours(r.Str("PersonalHours"));
        e.Tip = r.Str("TipAmount");
        e.Bonus = r.Str("BonusAmount");
        e.Commission = r.Str("CommissionAmount");
        e.Note = r.Str("Note");
        ChatHub.DashboardChanged(store, a, "TimecardsCRUD");
        return Api.Ok(EntryJson(store, a, e, r.Long("ManagerID")));
    }

    private static Reply DeleteEntry(Store store, Req r)
    {
        var a = store.Auth(r);
        if (a == null)
            return Api.Fail("Invalid account.", false);
        long id = r.Long("TimeCardID", "TimeCardEntryID");
        if (a.Entries.RemoveAll(x => x.Id == id) == 0)
            return Api.Fail("Time card entry not found.", false);
        a.Punches.RemoveAll(p => p.EntryId == id);
        foreach (var d in a.PtoRequests.SelectMany(p => p.Details).Where(d => d.EntryId == id))
            d.EntryId = 0;
        ChatHub.DashboardChanged(store, a, "TimecardsCRUD");
        return Api.Ok(true);
    }

    private static Reply EmailData(Store store, Req r)
    {
        var a = store.Auth(r);
        if (a == null)
            return Api.Fail("Invalid account.");
        var list = new List<object>();
        var seen = new HashSet<string>();
        void Add(string email, string name, string role)
        {
            if (!string.IsNullOrWhiteSpace(email) && seen.Add(Store.Norm(email)))
                list.Add(new { AccountID = a.Id.ToString(Api.Inv), EmailAddress = email, Name = name, Role = role, CheckedIcon = "" });
        }
        Add(a.OwnerEmail, Roles.OwnerName(store, a), "Administrator");
        foreach (var x in a.Admins) Add(x.Email, x.Name, "Administrator");
        foreach (var x in a.Managers) Add(x.Email, x.Name, "Manager");
        foreach (var x in a.Employees.Where(x => x.Active)) Add(x.Email, x.Name, "Employee");
        return Api.Ok(new { AccountID = a.Id.ToString(Api.Inv), EmailList = list });
    }

    private static Reply SendEmail(Store store, Req r)
    {
        var a = store.Auth(r);
        if (a == null)
            return Api.Fail("Invalid account.", false);
        var addresses = r.Str("EmailAddresses").Split(new[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (addresses.Length == 0)
            return Api.Fail("Choose at least one e-mail address.", false);
        var period = TimeMath.Range(a, r.Str("FromDate"), r.Str("ThruDate"));
        var report = new StringBuilder();
        report.Append($"Time cards {TimeMath.PeriodText(period)} for {a.CompanyName}.");
        // As the summary asks: an administrator or manager covers their employees, an employee only themselves.
        string role = r.Str("UserRole");
        long employeeId = role.Contains("admin") || role.Contains("manager") ? 0 : r.Long("EmployeeID");
        foreach (var emp in TimeMath.Covered(a, r.Long("ManagerID"), employeeId, period.From, period.Thru))
        {
            var rows = TimeMath.Days(a, emp, period.From, period.Thru);
            var s = TimeMath.Sum(rows);
            report.Append($" | {emp.Name}: Reg {Api.Hours(s.Regular)} OT {Api.Hours(s.Overtime)} Other {Api.Hours(s.Leave)} Total {Api.Hours(s.Total)}");
            if (r.Bool("ShowDailyReport") || r.Bool("ShowDetailReport"))
                foreach (var row in rows)
                    report.Append($"; {Api.Date(row.Entry.Date)} {Api.Hours(row.Total)}h");
        }
        foreach (var address in addresses)
            Store.Send("mail", address, $"Time cards from {r.Str("EmailedByName")}", "report=\"" + report + "\"");
        return Api.Ok(true);
    }

    private static Reply SaveApprovals(Store store, Req r)
    {
        var a = store.Auth(r);
        if (a == null)
            return Api.Fail("Invalid account.", false);
        var start = r.Date("StartDate")?.Date;
        var end = r.Date("EndDate")?.Date;
        var ids = r.Longs("EmployeeIDs");
        if (start == null || end == null || ids.Count == 0)
            return Api.Fail("Employees and a period are required.", false);
        string role = r.Str("ApprovedByRole");
        foreach (var id in ids.Where(id => a.Employees.Any(e => e.Id == id)))
        {
            a.Approvals.RemoveAll(x => x.EmployeeId == id && x.StartDate == start && x.EndDate == end && x.ApprovedByRole == role);
            a.Approvals.Add(new Approval
            {
                EmployeeId = id, StartDate = start.Value, EndDate = end.Value, ApprovedBy = r.Str("ApprovedBy"),
                ApprovedDate = r.Date("ApprovedDate") ?? DateTime.UtcNow, ApprovedByRole = role, UserTyped = r.Str("UserTyped"),
            });
        }
        return Api.Ok(true);
    }

    private static Reply DeleteApprovals(Store store, Req r)
    {
        var a = store.Auth(r);
        if (a == null)
            return Api.Fail("Invalid account.", false);
        var start = r.Date("StartDate")?.Date;
        var end = r.Date("EndDate")?.Date;
        var ids = r.Longs("EmployeeIDs").ToHashSet();
        string role = r.Str("ApprovedByRole");
        a.Approvals.RemoveAll(x => ids.Contains(x.EmployeeId) && x.StartDate == start && x.EndDate == end && (role.Length == 0 || x.ApprovedByRole == role));
        return Api.Ok(true);
    }
}
