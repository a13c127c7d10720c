// Part of the stand-in for the app's server: endpoints for tests only (the app never calls them),
// to set what the web site would otherwise set: an account's plan and billing, its feature
// switches, shifts, surveys and the customer banner. They take the account id and key like the
// app's own calls.
namespace ZenlaNor.Server;

public static class TestEndpoints
{
    public static void Map(WebApplication app, Store store)
    {
        // {AccountID, AccountKey, AccountStatusResult?, AccountPaymentMode?, HasBillingMethodOnFile?}
        Api.Post(app, store, "/test/account-plan", r =>
        {
            var a = store.Auth(r);
            if (a == null)
                return Api.Fail("Invalid account.");
            if (r.Str("AccountStatusResult").Length > 0) a.StatusResult = r.Str("AccountStatusResult");
            if (r.Str("AccountPaymentMode").Length > 0) a.PaymentMode = r.Str("AccountPaymentMode");
            if (r.Has("HasBillingMethodOnFile")) a.HasBillingMethodOnFile = r.Bool("HasBillingMethodOnFile");
            return Api.Ok(new { a.StatusResult, a.PaymentMode, a.HasBillingMethodOnFile });
        });
        // {AccountID, AccountKey, Features: {name: value}, Titles: {name: label}, PtoAllotted: {type: hours}}
        Api.Post(app, store, "/test/account-features", r =>
        {
            var a = store.Auth(r);
            if (a == null)
                return Api.Fail("Invalid account.");
            if (r.Node("Features") is System.Text.Json.Nodes.JsonObject f)
                foreach (var kv in f) a.Features[kv.Key] = kv.Value?.ToString() ?? "";
            if (r.Node("Titles") is System.Text.Json.Nodes.JsonObject t)
                foreach (var kv in t) a.Titles[kv.Key] = kv.Value?.ToString() ?? "";
            if (r.Node("PtoAllotted") is System.Text.Json.Nodes.JsonObject p)
                foreach (var kv in p) a.PtoAllotted[kv.Key] = Api.ParseDouble(kv.Value?.ToString());
            return Api.Ok(new { a.Features, a.Titles, a.PtoAllotted });
        });
        // {AccountID, AccountKey, EmployeeID, LocationID?, Start, End, Notes?, ColorIndex?}
        Api.Post(app, store, "/test/shift", r =>
        {
            var a = store.Auth(r);
            if (a == null)
                return Api.Fail("Invalid account.");
            var start = r.Date("Start");
            var end = r.Date("End");
            if (!a.Employees.Any(e => e.Id == r.Long("EmployeeID")) || start == null || end == null || end < start)
                return Api.Fail("An employee and a start before the end are required.");
            var s = new Shift { Id = store.NewId(), EmployeeId = r.Long("EmployeeID"), LocationId = r.Long("LocationID"), Start = start.Value, End = end.Value, Notes = r.Str("Notes"), ColorIndex = (int)r.Long("ColorIndex") };
            a.Shifts.Add(s);
            return Api.Ok(s.Id);
        });
        // {AccountID, AccountKey, Title, Questions: [{QuestionText, QuestionTypeId, Required, PotentialAnswers, FlaggedAnswers}]}
        Api.Post(app, store, "/test/survey", r =>
        {
            var a = store.Auth(r);
            if (a == null)
                return Api.Fail("Invalid account.");
            var s = new SurveyRec { SurveyId = store.NewId(), Name = r.Str("Title") };
            int order = 0;
            foreach (var q in r.List("Questions"))
                s.Questions.Add(new Dictionary<string, object>
                {
                    ["QuestionId"] = store.NewId(), ["SurveyId"] = s.SurveyId, ["Required"] = q.Bool("Required"), ["QuestionTypeId"] = (int)q.Long("QuestionTypeId"),
                    ["QuestionText"] = q.Str("QuestionText"), ["PotentialAnswers"] = q.Str("PotentialAnswers"), ["FlaggedAnswers"] = q.Str("FlaggedAnswers"),
                    ["Enabled"] = true, ["SortOrder"] = ++order,
                });
            a.Surveys.Add(s);
            return Api.Ok(s.SurveyId);
        });
        // {AccountID, AccountKey, Message, Url?, Hideable?}; an empty message removes the banner.
        Api.Post(app, store, "/test/banner", r =>
        {
            var a = store.Auth(r);
            if (a == null)
                return Api.Fail("Invalid account.");
            a.Banner = r.Str("Message").Length == 0 ? null : new BannerRec { BannerPID = store.NewId(), Message = r.Str("Message"), Url = r.Str("Url"), Hideable = !r.Has("Hideable") || r.Bool("Hideable"), Modified = DateTime.UtcNow };
            return Api.Ok(a.Banner?.BannerPID ?? 0);
        });
        // {AccountID, AccountKey}: reads the mobile event log the app saved (SaveMobileEventLog).
        Api.Post(app, store, "/test/event-log", r =>
        {
            var a = store.Auth(r);
            return a == null ? Api.Fail("Invalid account.") : Api.Ok(a.EventLogs);
        });
    }
}
