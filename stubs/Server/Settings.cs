// Part of the stand-in for the app's server: app settings (per user and account), account settings
// (read and saved) and the sign-up question choices.
namespace ZenlaNor.Server;

public static class SettingsEndpoints
{
    public static readonly (double Offset, string Name)[] UtcOffsets =
    {
        (-12, "(GMT -12)"), (-11, "(GMT -11)"), (-10, "(GMT -10) Hawaii"), (-9, "(GMT -9) Alaska"),
        (-8, "(GMT -8) Pacific Time"), (-7, "(GMT -7) Mountain Time"), (-6, "(GMT -6) Central Time"),
        (-5, "(GMT -5) Eastern Time"), (-4, "(GMT -4)"), (-3.5, "(GMT -3.5)"), (-3, "(GMT -3)"), (-2.5, "(GMT -2.5)"),
        (-2, "(GMT -2)"), (-1, "(GMT -1)"), (0, "(GMT)"), (1, "(GMT +1)"), (2, "(GMT +2)"), (2.5, "(GMT +2.5)"),
        (3, "(GMT +3)"), (4, "(GMT +4)"), (4.5, "(GMT +4.5)"), (5, "(GMT +5)"), (5.5, "(GMT +5.5)"), (5.75, "(GMT +5.75)"),
        (6, "(GMT +6)"), (6.5, "(GMT +6.5)"), (7, "(GMT +7)"), (8, "(GMT +8)"), (8.5, "(GMT +8.5)"), (9, "(GMT +9)"),
        (9.5, "(GMT +9.5)"), (10, "(GMT +10)"), (10.5, "(GMT +10.5)"), (11, "(GMT +11)"), (12, "(GMT +12)"),
    };

    public static readonly string[] PayPeriodTypes = { "Weekly", "Bi-Weekly", "Semi-Monthly", "Monthly" };

    public static readonly (string Id, string Name)[] PunchRoundings =
    {
        ("None", "None"), ("5", "5 Minutes"), ("6", "6 Minutes"), ("10", "10 Minutes"), ("15", "15 Minutes"), ("30", "30 Minutes"),
    };

    public const int FreePlanEmployeeSeats = 2;

    public static void Map(WebApplication app, Store store)
    {
        Api.Post(app, store, "GetAppSettings", (r, ctx) => AppSettings(store, r, ctx));
        Api.Post(app, store, "GetSignupQuestionChoices", r => Api.Ok(new
        {
            SignupQuestionsEnabled = true,
            EmployeeCountChoices = new[] { "1-10", "11-25", "26-50", "51-100", "100+" },
            PayrollProviderChoices = new[] { "None", "In-house", "Other" },
            HearAboutSELLATIXChoices = new[] { "Search engine", "App store", "Friend or colleague", "Other" },
            IndustryChoices = new[] { "Construction", "Retail", "Healthcare", "Services", "Other" },
            WorkTypeChoices = new[] { "On site", "In the field", "Both" },
        }));
        Api.Post(app, store, "GetSettings", r => GetSettings(store, r));
        Api.Post(app, store, "SaveSettings", r => SaveSettings(store, r));
    }

    public static string BaseUrl(HttpContext ctx) => $"{ctx.Request.Scheme}://{ctx.Request.Host}/";

    private static Reply AppSettings(Store store, Req r, HttpContext ctx)
    {
        var a = store.Auth(r);
        if (a == null)
            return Api.Fail("Invalid account.");
        var employee = a.Employees.FirstOrDefault(e => e.Id == r.Long("EmployeeId"));
        string F(string key, string fallback = "") => a.Features.TryGetValue(key, out var v) ? v : fallback;
        int activeEmployees = a.Employees.Count(e => e.Active);
        bool overFreePlan = !a.HasBillingMethodOnFile && a.PaymentMode != "Annual Invoice" && activeEmployees > FreePlanEmployeeSeats;
        string baseUrl = BaseUrl(ctx);
        // A hideable banner this user dismissed (under any of their ids) is not sent to them again.
        var ids = new[] { ("Originator", "PrimaryAdminId"), ("AdditionalPId", "AdditionalAdminId"), ("ManagerPId", "ManagerId"), ("EmployeePId", "EmployeeId") };
        var b = a.Banner != null && a.Banner.Hideable && a.BannerInteractions.Any(x => (long)x["BannerId"] == a.Banner.BannerPID && (string)x["InteractionType"] == "Dismiss"
            && ids.Any(k => (long)x[k.Item1] > 0 && (long)x[k.Item1] == r.Long(k.Item2))) ? null : a.Banner;
        var settings = new Dictionary<string, object>
        {
            ["GpsTracking"] = employee?.Get("GPSTracking") is { Length: > 0 } g ? g : F("GpsTracking", "Off"),
            ["GpsTrackingUploadFrequency"] = F("GpsTrackingUploadFrequency", "30"),
            ["GpsTrackingMinDistance"] = F("GpsTrackingMinDistance", "200"),
            ["GpsTrackingLastUpdated"] = "15",
            ["GpsTrackingAutoStopFilter"] = "9",
            ["GpsTrackingMinAccuracy"] = F("GpsTrackingMinAccuracy", "100"),
            ["GPSPunchStatusRecheckInterval"] = "5",
            ["PunchSiteSchedule"] = F("PunchSiteSchedule", "On"),
            ["TimeCardApproval"] = F("TimeCardApproval", "Off"),
            ["EmployeeTimeCardApproval"] = F("EmployeeTimeCardApproval", "Off") == "On",
            ["EmployeeTimeCardApprovalRequireTyping"] = F("EmployeeTimeCardApprovalRequireTyping", "Off") == "On",
            ["EmployeeTimeCardApprovalMessage"] = F("EmployeeTimeCardApprovalMessage", "I certify that this time card is correct."),
            ["PhotoAttachmentRule"] = int.TryParse(F("PhotoAttachmentRule", "1"), out var par) ? par : 1,
            ["AwsS3BucketName"] = "zenlanor-photos",
            ["AwsS3ThumbNailBucketName"] = "zenlanor-thumbnails",
            ["AwsS3CustomerLogosBucketName"] = "zenlanor-customer-logos",
            ["AwsS3TeamProfilePicsBucketName"] = "zenlanor-team-profile-pics",
            ["AwsS3CMSImagesBucketName"] = "zenlanor-cms-images",
            ["ProfilePicUrl"] = employee?.Get("ProfilePicUrl") ?? "",
            ["AccountDisplayID"] = a.Id.ToString(Api.Inv),
            ["MobileStatusLoggingEnabled"] = F("MobileStatusLoggingEnabled", "Off"),
            ["EmployeeLocalGMT"] = employee?.Get("LocalGMT") is { Length: > 0 } gmt ? gmt : a.LocalUTCOffset,
            ["EmployeeAutoAdjustDaylightSaving"] = "False",
            ["AccountLocalUTCOffset"] = a.LocalUTCOffset,
            ["AccountAutoAdjustDaylightSaving"] = "False",
            ["CustomerBannerMessage"] = b?.Message ?? "",
            ["CustomerBannerURL"] = b?.Url ?? "",
            ["CustomerBannerModifiedDate"] = b == null ? "" : Api.DateTimeText(b.Modified),
            ["IsCustomerBannerHideable"] = b == null ? "False" : b.Hideable.ToString(),
            ["BannerElements"] = b == null ? null : new
            {
                BannerPID = b.BannerPID,
                Elements = new[] { new { Text = b.Message, IsBold = false, IsItalic = false, IsLink = !string.IsNullOrEmpty(b.Url), Href = b.Url } },
            },
            ["ChatHubUrl"] = baseUrl + "signalr",
            ["ForceAppUpdateStatus"] = F("ForceAppUpdateStatus", ""),
            ["AppUpdateTitle"] = "A new version is available",
            ["AppUpdateDescription"] = "Please update the app to the latest version.",
            ["LocalDashDataCacheExpiration"] = "5",
            ["RealTimeUpdatesMaxFrequency"] = "5",
            ["UserAccessCodeExpireMinutes"] = "10",
            ["UserAccessCodeRequestExpireMinutes"] = "2",
            ["IsNPSSurveyEnabled"] = F("IsNPSSurveyEnabled", "Off") == "On" ? "True" : "False",
            ["DidUserAlreadyTakeNPSSurvey"] = a.CustomerSurveyAnswers.Any(x => (string)x["Survey"] == "NPS" && (long)x["EmployeeId"] == r.Long("EmployeeId") && (long)x["ManagerId"] == r.Long("ManagerId")) ? "True" : "False",
            ["IsPayrollEnabled"] = F("IsPayrollEnabled", "Off") == "On",
            ["AccountHasPayroll"] = false,
            ["ShouldShowFreeAccountUpgradeDialog"] = overFreePlan || F("ShouldShowFreeAccountUpgradeDialog", "Off") == "On",
            ["FreeAccountUpgradeDescription"] = $"The free version of ZenlaNor covers up to {FreePlanEmployeeSeats} active employees. Add a billing method to keep using every feature.",
            ["FreeAccountUpgradeNote"] = "Billing is managed on the web site.",
            ["IsFreeAccountUpgradeDialogSkippable"] = F("IsFreeAccountUpgradeDialogSkippable", "On") == "On",
            ["UserSummaryMergedUsers"] = r.Long("PrimaryAdminId") > 0 || r.Long("AdditionalAdminId") > 0 ? MergedUsers(store, a) : new List<object>(),
        };
        foreach (var key in new[] { "EmployeeAllowPunch", "EmployeeAllowCheckIn", "GroupPunchingEnabled", "PTOEnabled", "ManagerTimeCardPermission", "ManagerEmployeePermission", "EmployeeAllowManualTimeEntry", "EmployeeAllowChangingPassword" })
            settings[key] = F(key);
        foreach (var t in a.Titles)
            settings["TimecardTitle" + t.Key] = t.Value;
        return Api.Ok(settings);
    }

    /// <summary>
    /// The users of the account whose login e-mail is also used, under another name, by other
    /// roles: they share the one login (its name and password). Each lists the role holding the
    /// login's name and the account's roles holding another.
    /// </summary>
    private static List<object> MergedUsers(Store store, Account a)
    {
        var emails = new[] { a.OwnerEmail }.Concat(a.Admins.Select(x => x.Email)).Concat(a.Managers.Select(x => x.Email))
            .Concat(a.Employees.Where(x => x.Active).Select(x => x.Email)).Select(Store.Norm).Where(x => x.Length > 0).Distinct();
        var report = new List<object>();
        foreach (var email in emails)
        {
            var person = store.FindPerson(email);
            string name = person == null ? "" : (person.FirstName + " " + person.LastName).Trim();
            bool Same(string n) => string.Equals((n ?? "").Trim(), name, StringComparison.OrdinalIgnoreCase);
            var holdings = Roles.Of(store, email);
            var primary = holdings.FirstOrDefault(h => Same(h.Name)) ?? holdings.FirstOrDefault();
            var merged = holdings.Where(h => h != primary && h.Account == a && !Same(h.Name)).ToList();
            if (name.Length == 0 || merged.Count == 0)
                continue;
            object Item(RoleHolding h) => new
            {
                AccountId = h.Account.Id, UserName = email, OriginalName = h.Name, UpdatedName = name, SELLATIXRole = (int)h.Role,
                RoleText = Roles.RoleText(h.Role), SupportFid = h.SupportId, IsCrossAccount = h.Account != a, IsPrimaryUserRole = h == primary,
            };
            report.Add(new { PrimaryUser = Item(primary), SecondaryUsers = merged.Select(Item).ToList() });
        }
        return report;
    }

    public static List<object> ListItems(IEnumerable<(string Id, string Name)> items, string selected)
        => items.Select(i => (object)new { ID = i.Id, DisplayValue = i.Name, SelectedValue = string.Equals(i.Id, selected, StringComparison.OrdinalIgnoreCase) }).ToList();

    public static object AccountSettingOf(Store store, Account a, string currentEmail, Role role, long supportId)
    {
        var person = store.FindPerson(currentEmail);
        return new
        {
            AccountID = a.Id.ToString(Api.Inv),
            AccountKey = a.Key,
            EmailAddress = person?.Email ?? "",
            Password = person?.Password ?? "",
            a.LocalUTCOffset,
            a.PayPeriodType,
            a.PayPeriodFirstStartDay,
            a.PayPeriodSecondStartDay,
            a.PayPeriodStartDate,
            a.PayPeriodStartDayOfWorkWeek,
            PayPeriodFirstStartDayOfWorkWeek = a.PayPeriodStartDayOfWorkWeek,
            a.PunchRounding,
            a.AuditTrail,
            TimeCardApproval = a.Features.GetValueOrDefault("TimeCardApproval", "Off"),
            UTCId = Array.FindIndex(UtcOffsets, o => o.Offset == a.UtcOffsetHours),
            a.CompanyName,
            DepartmentList = ListItems(a.Departments.Select(d => (d.Id.ToString(Api.Inv), d.Name)), ""),
            UTCOffsets = ListItems(UtcOffsets.Select(o => (o.Offset.ToString(Api.Inv), o.Name)), a.LocalUTCOffset),
            PayPeriodTypeList = ListItems(PayPeriodTypes.Select(p => (p, p)), a.PayPeriodType),
            PunchRoundingList = ListItems(PunchRoundings, a.PunchRounding),
            PayPeriodFirstStartDayList = ListItems(Enumerable.Range(1, 28).Select(d => (d.ToString(Api.Inv), d.ToString(Api.Inv))), a.PayPeriodFirstStartDay),
            a.AllowPersonalEdit,
            OtherRoles = Roles.OtherRoles(store, currentEmail, a, h => h.Account == a && (h.Role == role || (role <= Role.Administrator && h.Role <= Role.Administrator)) && (h.SupportId == supportId || supportId == 0)),
            MobilePhoneNumber = person?.Phone ?? a.Phone,
        };
    }

    private static Reply GetSettings(Store store, Req r)
    {
        var a = store.Auth(r);
        if (a == null)
            return Api.Fail("Invalid account.");
        var role = (Role)Math.Max(1, r.Long("CurrentUserRole"));
        return Api.Ok(AccountSettingOf(store, a, r.Str("CurrentUserEmailAddress"), role, r.Long("CurrentUserSupportId")));
    }

    private static Reply SaveSettings(Store store, Req r)
    {
        var a = store.Auth(r);
        if (a == null)
            return Api.Fail("Invalid account.");
        string S(string name, string current) => r.Has(name) && r.Str(name).Length > 0 ? r.Str(name) : current;
        a.LocalUTCOffset = S("LocalUTCOffset", a.LocalUTCOffset);
        a.PayPeriodType = S("PayPeriodType", a.PayPeriodType);
        a.PayPeriodFirstStartDay = S("PayPeriodFirstStartDay", a.PayPeriodFirstStartDay);
        a.PayPeriodSecondStartDay = S("PayPeriodSecondStartDay", a.PayPeriodSecondStartDay);
        a.PayPeriodStartDate = S("PayPeriodStartDate", a.PayPeriodStartDate);
        a.PayPeriodStartDayOfWorkWeek = S("PayPeriodStartDayOfWorkWeek", a.PayPeriodStartDayOfWorkWeek);
        a.PunchRounding = S("PunchRounding", a.PunchRounding);
        a.AuditTrail = S("AuditTrail", a.AuditTrail);
        a.CompanyName = S("CompanyName", a.CompanyName);
        a.SignupPurpose = S("SignupPurpose", a.SignupPurpose);
        a.EmployeeCount = S("EmployeeCount", a.EmployeeCount);
        if (r.Has("AllowPersonalEdit"))
            a.AllowPersonalEdit = r.Bool("AllowPersonalEdit");

        // The signed-in user's own login: a new e-mail address moves every role of the old one.
        string current = Store.Norm(r.Str("CurrentUserEmailAddress"));
        string email = Store.Norm(r.Str("Email"));
        string password = r.Str("Password");
        var person = store.FindPerson(current);
        if (person != null)
        {
            if (email.Length > 0 && email != current)
            {
                if (store.FindPerson(email) != null)
                    return Api.Fail("This e-mail address is already in use.");
                EmployeeEndpoints.RenameLogin(store, current, email);
                person = store.FindPerson(email);
            }
            if (!string.IsNullOrEmpty(password))
                person.Password = password;
        }
        return Api.Ok(AccountSettingOf(store, a, person?.Email ?? current, Role.Owner, r.Long("AdditionalAdminPID")));
    }
}
