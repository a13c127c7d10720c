// Part of the stand-in for the app's server: schedules. Shifts per employee and period (shifts are
// built on the web site; here a test-only endpoint adds them), in weekly ranges.
namespace ZenlaNor.Server;

public static class ScheduleEndpoints
{
    public static void Map(WebApplication app, Store store)
    {
        Api.Post(app, store, "GetAllSchedule", r => AllSchedule(store, r));
    }

    private static string Range(DateTime from) => $"{Api.Date(from)} thru {Api.Date(from.AddDays(6))}";

    private static Reply AllSchedule(Store store, Req r)
    {
        var a = store.Auth(r);
        if (a == null)
            return Api.Fail("Invalid account.");
        var currentWeek = TimeMath.StartOfWeek(a, a.LocalNow.Date);
        var from = r.Date("StartDateTime");
        var thru = r.Date("EndDateTime");
        if (from == null || thru == null || from.Value.Year < 1901)
        {
            from = currentWeek;
            thru = currentWeek.AddDays(6);
        }
        long employeeId = r.Long("EmployeeID");
        long locationId = r.Long("LocationID");
        long departmentId = r.Long("DepartmentID");
        long managerId = r.Long("ManagerID");
        var manager = a.Managers.FirstOrDefault(m => m.Id == managerId);
        bool personal = string.Equals(a.Features.GetValueOrDefault("PunchSiteSchedule"), "Personal", StringComparison.OrdinalIgnoreCase);

        var shifts = a.Shifts
            .Where(s => s.Start.Date <= thru.Value.Date && s.End.Date >= from.Value.Date)
            .Where(s => employeeId > 0 ? s.EmployeeId == employeeId : !personal || r.Long("AdminID") > 0 || managerId > 0)
            .Where(s => locationId <= 0 || s.LocationId == locationId)
            .Where(s => departmentId <= 0 || a.Employees.Any(e => e.Id == s.EmployeeId && e.DepartmentId == departmentId))
            .OrderBy(s => s.Start)
            .Select(s =>
            {
                var emp = a.Employees.FirstOrDefault(e => e.Id == s.EmployeeId);
                var loc = a.Locations.FirstOrDefault(l => l.Id == s.LocationId);
                return (object)new
                {
                    AccountID = a.Id.ToString(Api.Inv),
                    ShiftDefinationPID = s.Id.ToString(Api.Inv),
                    IsMultiDay = (s.End.Date > s.Start.Date).ToString(),
                    DayXOf = "",
                    RecurringDays = "",
                    MonthName = s.Start.ToString("MMMM yyyy", Api.Inv),
                    DayOfMonth = s.Start.Day.ToString(Api.Inv),
                    ShiftNotes = s.Notes,
                    ItemDateTime = Api.DateTimeText(s.Start),
                    StartDateTime = Api.DateTimeText(s.Start),
                    EndDateTime = Api.DateTimeText(s.End),
                    ScheduleShiftID = s.Id.ToString(Api.Inv),
                    EmployeeID = s.EmployeeId.ToString(Api.Inv),
                    LocationID = s.LocationId.ToString(Api.Inv),
                    EmployeeName = emp?.Name ?? "",
                    LocationName = loc?.Name ?? "",
                    ScheduleNotes = s.Notes,
                    ColorIndex = s.ColorIndex,
                };
            }).ToList();

        var ranges = new List<object>();
        for (int i = 0; i < 6; i++)
        {
            var w = currentWeek.AddDays(7 * i);
            ranges.Add(new { ID = Range(w), DisplayValue = Range(w), SelectedValue = w == TimeMath.StartOfWeek(a, from.Value.Date) });
        }
        var employees = r.Bool("LoadEmployeeList")
            ? a.Employees.Where(e => e.Active && (manager == null || manager.EmployeePermission != "Assigned" || e.ManagerId == managerId))
                .OrderBy(e => e.LastName).ThenBy(e => e.FirstName)
                .Select(e => (object)new { ID = e.Id.ToString(Api.Inv), DisplayValue = e.Name, SelectedValue = e.Id == employeeId }).ToList()
            : new List<object>();
        return Api.Ok(new
        {
            AccountID = a.Id.ToString(Api.Inv),
            CurrentSchedulePeriod = Range(TimeMath.StartOfWeek(a, from.Value.Date)),
            EmployeeList = employees,
            ScheduleRangeList = ranges,
            ScheduleGroups = a.Departments.Select(d => (object)new { ID = d.Id.ToString(Api.Inv), DisplayValue = d.Name, SelectedValue = d.Id == departmentId }).ToList(),
            ScheduleList = shifts,
        });
    }
}
