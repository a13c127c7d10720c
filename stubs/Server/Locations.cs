// Part of the stand-in for the app's server: punch locations (saved and archived) and the punch
// map: the punches with their positions for a date range.
namespace ZenlaNor.Server;

public static class LocationEndpoints
{
    public static void Map(WebApplication app, Store store)
    {
        Api.Post(app, store, "GetPunchLocation", r =>
        {
            var a = store.Auth(r);
            if (a == null)
                return Api.Fail("Invalid account.");
            return Api.Ok(new { AccountID = a.Id.ToString(Api.Inv), LocationList = a.Locations.Where(l => !l.Archived).Select(l => LocationJson(a, l)).ToList() });
        });
        Api.Post(app, store, "GetPunchMapLocationList", r => PunchMap(store, r));
        Api.Post(app, store, "SaveLocation", r => SaveLocation(store, r));
        Api.Post(app, store, "DeleteLocation", r =>
        {
            var a = store.Auth(r);
            if (a == null)
                return Api.Fail("Invalid account.");
            var l = a.Locations.FirstOrDefault(x => x.Id.ToString(Api.Inv) == r.Str("LocationID").Trim() && !x.Archived);
            if (l == null)
                return Api.Ok(new { Success = false, Message = "Location not found." });
            l.Archived = true;
            return Api.Ok(new { Success = true, Message = $"{l.Name} was archived." });
        });
    }

    public static object LocationJson(Account a, Location l) => new
    {
        AccountID = a.Id.ToString(Api.Inv),
        LocationID = l.Id.ToString(Api.Inv),
        LocationName = l.Name,
        l.PunchRule,
        l.Latitude,
        l.Longitude,
        l.Proximity,
        l.Primary,
    };

    private static Reply SaveLocation(Store store, Req r)
    {
        var a = store.Auth(r);
        if (a == null)
            return Api.Fail("Invalid account.", false);
        var loc = r.Sub("Location");
        string name = loc.Str("LocationName").Trim();
        if (name.Length == 0)
            return Api.Fail("A location name is required.", false);
        long id = loc.Long("LocationID");
        var l = id > 0 ? a.Locations.FirstOrDefault(x => x.Id == id) : null;
        if (id > 0 && l == null)
            return Api.Fail("Location not found.", false);
        if (l == null)
            a.Locations.Add(l = new Location { Id = store.NewId() });
        l.Name = name;
        l.PunchRule = loc.Str("PunchRule") is { Length: > 0 } rule ? rule : "0";
        l.Latitude = loc.Str("Latitude");
        l.Longitude = loc.Str("Longitude");
        l.Proximity = loc.Str("Proximity");
        l.Primary = loc.Bool("Primary");
        if (l.Primary)
            foreach (var other in a.Locations.Where(x => x != l))
                other.Primary = false;
        return Api.Ok(true);
    }

    // The app reads "0.0" as "no position" (no pin for that side of the punch).
    private static string Coordinate(double degrees) => degrees == 0 ? "0.0" : degrees.ToString(Api.Inv);

    private static Reply PunchMap(Store store, Req r)
    {
        var a = store.Auth(r);
        if (a == null)
            return Api.Fail("Invalid account.");
        long employeeId = r.Long("EmployeeID");
        long managerId = r.Long("ManagerID");
        long entryId = r.Long("TimeCardEntryID");
        long punchId = r.Long("PunchLogID");
        var manager = a.Managers.FirstOrDefault(m => m.Id == managerId);
        var today = a.LocalNow.Date;
        var from = r.Date("FromDate")?.Date ?? today;
        var thru = r.Date("ThruDate")?.Date ?? today;
        var punches = a.Punches
            .Where(p => p.Kind != PunchKind.HoursOnly)
            .Where(p => punchId > 0 ? p.Id == punchId : entryId > 0 ? p.EntryId == entryId : p.In.Date >= from && p.In.Date <= thru)
            .Where(p => employeeId > 0 ? p.EmployeeId == employeeId : manager == null || manager.EmployeePermission != "Assigned" || a.Employees.Any(e => e.Id == p.EmployeeId && e.ManagerId == managerId))
            .OrderBy(p => p.In)
            .Select(p => (object)new
            {
                AccountID = a.Id.ToString(Api.Inv),
                PunchLogID = p.Id.ToString(Api.Inv),
                TimeCardEntryID = p.EntryId.ToString(Api.Inv),
                EmployeeID = p.EmployeeId.ToString(Api.Inv),
                EmployeeName = a.Employees.FirstOrDefault(e => e.Id == p.EmployeeId)?.Name ?? "",
                EmployeePunchInTime = Api.DateTimeText(p.In),
                EmployeePunchOutTime = Api.DateTimeText(p.Out),
                SelectedJob = p.Job,
                PunchNotes = p.Note,
                PunchLogInIPAddress = p.InIP,
                PunchLogOutIPAddress = p.OutIP,
                InLongitude = Coordinate(p.InLong),
                InLatitude = Coordinate(p.InLat),
                InAccuracy = p.InAccuracy.ToString(Api.Inv),
                OutLongitude = p.Out.HasValue ? Coordinate(p.OutLong) : "0.0",
                OutLatitude = p.Out.HasValue ? Coordinate(p.OutLat) : "0.0",
                OutAccuracy = p.Out.HasValue ? p.OutAccuracy.ToString(Api.Inv) : "",
            }).ToList();
        return Api.Ok(new
        {
            AccountID = a.Id.ToString(Api.Inv),
            LocationList = a.Locations.Where(l => !l.Archived).Select(l => LocationJson(a, l)).ToList(),
            StartEndDate = $"{Api.Date(from)} - {Api.Date(thru)}",
            EmployeeID = employeeId.ToString(Api.Inv),
            PunchList = punches,
        });
    }
}
