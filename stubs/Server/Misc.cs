// Part of the stand-in for the app's server: GPS breadcrumbs (saved, queried by employee and dates,
// last-updated), push registrations (per device; notifications "sent" to the log), contact-us
// requests, surveys and customer surveys (stored), mobile status logs, and photo attachments
// (stored with the record they belong to).
namespace ZenlaNor.Server;

public static class MiscEndpoints
{
    public static void Map(WebApplication app, Store store)
    {
        Api.Post(app, store, "SaveGPSBreadCrumbs", r => SaveCrumbs(store, r));
        Api.Post(app, store, "GetGPSBreadCrumbs", r => GetCrumbs(store, r));
        Api.Post(app, store, "SaveGpsBcLastUpdated", r =>
        {
            var a = store.Auth(r);
            if (a == null)
                return Api.Fail("Invalid account.");
            var c = a.Crumbs.FirstOrDefault(x => x.Id == r.Long("idFromRemoteDB") && x.EmployeeId == r.Long("EmployeeID"));
            if (c == null)
                return Api.Fail("Breadcrumb not found.");
            c.LastUpdatedDateTime = r.Date("LastUpdatedDateTime") ?? DateTime.UtcNow;
            return Api.Ok(new { AccountID = a.Id.ToString(Api.Inv), EmployeeID = c.EmployeeId.ToString(Api.Inv), LastGPSBreadCrumbID = c.Id, Message = "", ErrorMessage = "" });
        });

        Api.Post(app, store, "GetPushRegistrationIdOrRequestNewOne", r =>
        {
            var a = store.Auth(r);
            if (a == null)
                return Api.Fail("Invalid account.");
            string handle = r.Str("Handle");
            var reg = handle.Length > 0 ? a.PushRegistrations.FirstOrDefault(p => p.Handle == handle) : null;
            string id = reg?.RegistrationID ?? ("reg-" + Guid.NewGuid().ToString("N"));
            return Api.Ok(new { AccountID = a.Id.ToString(Api.Inv), EmployeeID = (reg?.EmployeeID ?? 0).ToString(Api.Inv), RegistrationID = id, Message = "", ErrorMessage = "" });
        });
        Api.Post(app, store, "CreateOrUpdatePushRegistration", r =>
        {
            var a = store.Auth(r);
            if (a == null)
                return Api.Fail("Invalid account.", false);
            string id = r.Str("RegistrationID");
            if (id.Length == 0)
                return Api.Fail("A registration id is required.", false);
            var device = r.Sub("DeviceRegistration");
            var reg = a.PushRegistrations.FirstOrDefault(p => p.RegistrationID == id);
            if (reg == null)
                a.PushRegistrations.Add(reg = new PushRegistration { RegistrationID = id });
            reg.Handle = device.Str("Handle");
            reg.Platform = device.Str("Platform");
            reg.Tags = device.Strings("Tags");
            reg.UserRole = r.Str("UserRole");
            reg.AdditionalAdminID = r.Long("AdditionalAdminID");
            reg.ManagerID = r.Long("ManagerID");
            reg.EmployeeID = r.Long("EmployeeID");
            return Api.Ok(true);
        });
        Api.Post(app, store, "SendPushNotification", r =>
        {
            var a = store.Auth(r);
            if (a == null)
                return Api.Fail("Invalid account.", false);
            var tags = r.Strings("Tags");
            foreach (var reg in a.PushRegistrations.Where(p => tags.Count == 0 || p.Tags.Intersect(tags).Any()))
                Store.Send("push", reg.RegistrationID, r.Str("Title"), "body=\"" + r.Str("Message") + "\"");
            return Api.Ok(true);
        });
        Api.Post(app, store, "DeletePushRegistration", r =>
        {
            var a = store.Auth(r);
            if (a == null)
                return Api.Fail("Invalid account.", false);
            return Api.Ok(a.PushRegistrations.RemoveAll(p => p.RegistrationID == r.Str("RegistrationID")) > 0);
        });

        Api.Post(app, store, "SaveContactUs", r =>
        {
            var a = store.Auth(r);
            var request = new Dictionary<string, object>
            {
                ["Name"] = r.Str("Name"), ["Email"] = r.Str("Email"), ["Phone"] = r.Str("Phone"), ["Subject"] = r.Str("Subject"),
                ["Details"] = r.Str("Details"), ["IssueType"] = r.Str("IssueType"), ["Received"] = DateTime.UtcNow,
            };
            a?.ContactRequests.Add(request);
            Store.Send("mail", "support@zenlanor.example", $"Contact us: {r.Str("Subject")}", $"from=\"{r.Str("Name")}\" <{r.Str("Email")}> phone={r.Str("Phone")} type={r.Str("IssueType")} account={a?.Id} details=\"{r.Str("Details")}\"");
            return Api.Ok(true);
        });

        Api.Post(app, store, "GetSurveysForAccount", r =>
        {
            var a = store.Auth(r);
            if (a == null)
                return Api.Fail("Invalid account.");
            long employeeId = r.Long("EmployeeID");
            var day = (r.Date("CurrentDateTime") ?? a.LocalNow).Date;
            var list = a.Surveys.Where(s => s.Enabled)
                .Where(s => !a.SurveyAnswers.Any(x => (long)x["EmployeeId"] == employeeId && ((DateTime)x["AnswerDate"]).Date == day
                    && s.Questions.Any(q => (long)q["QuestionId"] == (long)x["QuestionId"])))
                .Select(s => (object)new { SurveyID = s.SurveyId.ToString(Api.Inv), Title = s.Name, Questions = s.Questions }).ToList();
            return Api.Ok(list);
        });
        Api.Post(app, store, "SaveSurveyAnswers", r =>
        {
            var a = store.Auth(r);
            if (a == null)
                return Api.Fail("Invalid account.", false);
            foreach (var x in r.List("SurveyAnswers"))
            {
                a.SurveyAnswers.Add(new Dictionary<string, object>
                {
                    ["EmployeeId"] = x.Long("EmployeeId"), ["QuestionId"] = x.Long("QuestionId"), ["AnswerDate"] = x.Date("AnswerDate") ?? a.LocalNow,
                    ["Answer"] = x.Str("Answer"), ["OriginalQuestion"] = x.Str("OriginalQuestion"), ["Flagged"] = x.Bool("Flagged"),
                });
                if (x.Bool("Flagged"))
                    Store.Send("mail", a.OwnerEmail, "A survey answer was flagged", $"employee={x.Long("EmployeeId")} question=\"{x.Str("OriginalQuestion")}\" answer=\"{x.Str("Answer")}\"");
            }
            return Api.Ok(true);
        });
        Api.Post(app, store, "SaveCustomerSurveyAnswers", r =>
        {
            var a = store.Auth(r);
            if (a == null)
                return Api.Fail("Invalid account.", false);
            foreach (var x in r.List("Answers"))
                a.CustomerSurveyAnswers.Add(new Dictionary<string, object>
                {
                    ["Survey"] = x.Str("Survey"), ["Question"] = x.Str("Question"), ["Answer"] = x.Str("Answer"), ["Platform"] = x.Str("Platform"),
                    ["AnswerDate"] = x.Date("AnswerDate") ?? DateTime.UtcNow, ["EmployeeId"] = x.Long("EmployeeId"), ["ManagerId"] = x.Long("ManagerId"),
                });
            return Api.Ok(true);
        });

        Api.Post(app, store, "SaveStatus", r => SaveStatuses(store, r, new List<Req> { r }));
        Api.Post(app, store, "SaveStatusList", r => SaveStatuses(store, r, r.List("MobileStatusLogList")));

        Api.Post(app, store, "SaveAttachments", r => SaveAttachments(store, r));
        Api.Post(app, store, "DeleteAttachments", r =>
        {
            var a = store.Auth(r);
            if (a == null)
                return Api.Fail("Invalid account.", false);
            var ids = r.Longs("AttachmentIDs").ToHashSet();
            foreach (var x in a.Attachments.Where(x => ids.Contains(x.AttachmentPID)))
                StorageEndpoints.Remove(store, x.AwsKey);
            return Api.Ok(a.Attachments.RemoveAll(x => ids.Contains(x.AttachmentPID)) > 0);
        });
        Api.Post(app, store, "GetAttachments", r =>
        {
            var a = store.Auth(r);
            if (a == null)
                return Api.Fail("Invalid account.");
            return Api.Ok(AttachmentsOf(store, a, (int)r.Long("CategoryType"), r.Long("RecordFID")));
        });
    }

    public static List<object> AttachmentsOf(Store store, Account a, int category, long recordId)
        => a.Attachments.Where(x => x.CategoryType == category && x.RecordFID == recordId).OrderBy(x => x.AttachedDateTime)
            .Select(x => (object)new
            {
                x.AttachmentPID, AccountFID = a.Id, x.AdministratorFID, x.ManagerFID, x.EmployeeFID, x.CategoryType, x.RecordFID,
                x.AwsKey, x.OriginalFileName, x.FileName, x.OriginalFileExtension, x.OriginalFileSize, x.AttachedDateTime, x.Description,
                IsUploadToAwsSuccess = true,
                PreSignedUrl = StorageEndpoints.UrlOf(store, x.AwsKey),
                PreSignedUrlThumb = StorageEndpoints.UrlOf(store, x.AwsKey),
            }).ToList();

    private static Reply SaveAttachments(Store store, Req r)
    {
        var a = store.Auth(r);
        if (a == null)
            return Api.Fail("Invalid account.", false);
        foreach (var x in r.List("Attachments"))
        {
            int category = (int)x.Long("CategoryType");
            long record = x.Long("RecordFID");
            if (category < 1 || category > 5 || record <= 0)
                return Api.Fail("Each attachment needs its category and record.", false);
            long id = x.Long("AttachmentPID");
            var att = id > 0 ? a.Attachments.FirstOrDefault(y => y.AttachmentPID == id) : null;
            if (att == null)
                a.Attachments.Add(att = new AttachmentRec { AttachmentPID = store.NewId() });
            att.AdministratorFID = x.Long("AdministratorFID");
            att.ManagerFID = x.Long("ManagerFID");
            att.EmployeeFID = x.Long("EmployeeFID");
            att.CategoryType = category;
            att.RecordFID = record;
            att.AwsKey = x.Str("AwsKey");
            att.OriginalFileName = x.Str("OriginalFileName");
            att.FileName = x.Str("FileName");
            att.OriginalFileExtension = x.Str("OriginalFileExtension");
            att.OriginalFileSize = x.Has("OriginalFileSize") ? (int)x.Long("OriginalFileSize") : null;
            att.AttachedDateTime = x.Date("AttachedDateTime") ?? DateTime.UtcNow;
            att.Description = x.Str("Description");
        }
        return Api.Ok(true);
    }

    private static Reply SaveStatuses(Store store, Req r, List<Req> logs)
    {
        var a = store.Auth(r);
        if (a == null)
            return Api.Fail("Invalid account.");
        foreach (var x in logs)
            a.StatusLogs.Add(new Dictionary<string, object> { ["EmployeeID"] = x.Long("EmployeeID"), ["StatusID"] = x.Long("StatusID"), ["LocalDateTime"] = x.Str("LocalDateTime") });
        return Api.Ok(new { AccountID = a.Id.ToString(Api.Inv), EmployeeID = (logs.FirstOrDefault()?.Long("EmployeeID") ?? 0).ToString(Api.Inv), Message = $"{logs.Count} saved.", ErrorMessage = "" });
    }

    private static Reply SaveCrumbs(Store store, Req r)
    {
        var a = store.Auth(r);
        if (a == null)
            return Api.Fail("Invalid account.");
        long employeeId = r.Long("EmployeeID");
        if (!a.Employees.Any(e => e.Id == employeeId))
            return Api.Fail("Employee not found.");
        long last = 0;
        foreach (var x in r.List("GPSBreadCrumbsJSON"))
        {
            var c = new GpsCrumb
            {
                Id = store.NewId(),
                EmployeeId = employeeId,
                PunchLogFID = x.Long("PunchLogFID") is long pl && pl > 0 ? pl : r.Long("PunchLogFID"),
                LocalDateTime = x.Date("LocalDateTime") ?? DateTime.UtcNow,
                LastUpdatedDateTime = x.Date("LastUpdatedDateTime") ?? DateTime.UtcNow,
                Latitude = x.Dbl("Latitude"), Longitude = x.Dbl("Longitude"), Accuracy = x.Dbl("Accuracy"), Bearing = x.Dbl("Bearing"),
                Speed = x.Dbl("Speed"), Altitude = x.Dbl("Altitude"), DurationSinceLast = x.Dbl("DurationSinceLast"), DistanceSinceLast = x.Dbl("DistanceSinceLast"),
                Note = x.Str("Note"),
            };
            a.Crumbs.Add(c);
            last = c.Id;
        }
        return Api.Ok(new { AccountID = a.Id.ToString(Api.Inv), EmployeeID = employeeId.ToString(Api.Inv), LastGPSBreadCrumbID = last, Message = "", ErrorMessage = "" });
    }

    private static Reply GetCrumbs(Store store, Req r)
    {
        var a = store.Auth(r);
        if (a == null)
            return Api.Fail("Invalid account.");
        long employeeId = r.Long("EmployeeID");
        long punch = r.Long("PunchLogFID");
        var from = r.Date("FromDate");
        var thru = r.Date("ThruDate");
        int count = (int)r.Long("BreadCrumbCount");
        var list = a.Crumbs
            .Where(c => employeeId == -9999 || c.EmployeeId == employeeId)
            .Where(c => punch <= 0 || c.PunchLogFID == punch)
            .Where(c => (from == null || from.Value.Year < 1901 || c.LocalDateTime >= from) && (thru == null || thru.Value.Year < 1901 || c.LocalDateTime <= thru))
            .OrderBy(c => c.LocalDateTime).ToList();
        if (count > 0 && list.Count > count)
            list = list.Skip(list.Count - count).ToList();
        return Api.Ok(list.Select(c => (object)new
        {
            Id = c.Id, c.LocalDateTime, c.LastUpdatedDateTime, c.Latitude, c.Longitude, c.PunchLogFID, GPSBreadCrumbID = c.Id,
            AccountID = a.Id, EmployeeID = c.EmployeeId, c.Accuracy, c.Bearing, c.Speed, c.Altitude, c.DurationSinceLast, c.DistanceSinceLast, c.Note,
        }).ToList());
    }
}
