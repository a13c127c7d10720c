// Part of the stand-in for the app's server: the in-memory data. One lock (Sync) guards it all;
// every endpoint runs under it.
namespace ZenlaNor.Server;

public sealed class Person
{
    public string Email;
    public string Password;
    public string FirstName = "";
    public string LastName = "";
    public string Phone = "";
}

public sealed class Account
{
    public long Id;
    public string Key;
    public string CompanyName;
    public string OwnerEmail;
    public string ContactName;
    public string Phone;
    public DateTime CreatedUtc;
    public string SignUpPlatform;
    public string HowDidYouHear;

    // Plan and billing: the free plan with no billing method unless a test's own call says otherwise.
    public string StatusResult = "AccountActive";
    public string PaymentMode = "None";
    public bool HasBillingMethodOnFile;

    // Account settings (AccountSetting).
    public string LocalUTCOffset = "0";
    public string PayPeriodType = "Weekly";
    public string PayPeriodFirstStartDay = "1";
    public string PayPeriodSecondStartDay = "16";
    public string PayPeriodStartDate;
    public string PayPeriodStartDayOfWorkWeek = "Sunday";
    public string PunchRounding = "None";
    public string AuditTrail = "Off";
    public bool AllowPersonalEdit = true;
    public string SignupPurpose = "";
    public string EmployeeCount = "";

    // Feature switches and labels read through GetAppSettings.
    public Dictionary<string, string> Features = new(StringComparer.OrdinalIgnoreCase)
    {
        ["EmployeeAllowPunch"] = "On",
        ["EmployeeAllowCheckIn"] = "On",
        ["GroupPunchingEnabled"] = "On",
        ["PunchSiteSchedule"] = "On",
        ["PTOEnabled"] = "On",
        ["ManagerTimeCardPermission"] = "Full",
        ["ManagerEmployeePermission"] = "All",
        ["EmployeeAllowManualTimeEntry"] = "On",
        ["EmployeeAllowChangingPassword"] = "On",
        ["TimeCardApproval"] = "Off",
        ["GpsTracking"] = "Off",
        ["MobileStatusLoggingEnabled"] = "Off",
        ["PhotoAttachmentRule"] = "1",
        ["ForceAppUpdateStatus"] = "",
    };

    public Dictionary<string, string> Titles = new(StringComparer.OrdinalIgnoreCase)
    {
        ["TipAmount"] = "Tips", ["BonusAmount"] = "Bonus", ["CommissionAmount"] = "Commission",
        ["UnitsOfWorkAmount"] = "Units", ["TotalHours"] = "Total", ["RegularHours"] = "Regular",
        ["Personal"] = "Personal", ["OT1"] = "OT1", ["OT2"] = "OT2", ["OT3"] = "OT3",
        ["Vacation"] = "Vacation", ["Holiday"] = "Holiday", ["Sick"] = "Sick",
    };

    // Account-wide PTO policy: hours allotted per year for each type, unless the employee's own
    // PTO fields say otherwise.
    public Dictionary<string, double> PtoAllotted = new(StringComparer.OrdinalIgnoreCase)
    {
        ["Vacation"] = 40, ["Holiday"] = 0, ["Sick"] = 24, ["Personal"] = 8,
    };

    public List<AdminUser> Admins = new();
    public List<ManagerUser> Managers = new();
    public List<EmployeeRec> Employees = new();
    public List<Department> Departments = new();
    public List<JobRec> Jobs = new();
    public List<Dictionary<string, object>> ProjectItems = new();
    public string CustomerReName = "Customer", ProjectReName = "Project", TaskReName = "Task";
    public List<PunchLog> Punches = new();
    public List<TimeEntry> Entries = new();
    public List<Approval> Approvals = new();
    public List<PtoRequestRec> PtoRequests = new();
    public List<Shift> Shifts = new();
    public List<Location> Locations = new();
    public List<ConversationRec> Conversations = new();
    public List<Dictionary<string, object>> EventLogs = new();
    public List<Dictionary<string, object>> BannerInteractions = new();
    public List<GpsCrumb> Crumbs = new();
    public List<PushRegistration> PushRegistrations = new();
    public List<AttachmentRec> Attachments = new();
    public List<SurveyRec> Surveys = new();
    public List<Dictionary<string, object>> SurveyAnswers = new();
    public List<Dictionary<string, object>> CustomerSurveyAnswers = new();
    public List<Dictionary<string, object>> StatusLogs = new();
    public List<Dictionary<string, object>> ContactRequests = new();
    public BannerRec Banner;

    public double UtcOffsetHours => Api.ParseDouble(LocalUTCOffset, 0);

    /// <summary>The account's wall-clock time (its UTC offset; no daylight saving).</summary>
    public DateTime LocalNow => DateTime.SpecifyKind(DateTime.UtcNow.AddHours(UtcOffsetHours), DateTimeKind.Unspecified);
}

public sealed class AdminUser
{
    public long Id;
    public string Email;
    public string FirstName = "";
    public string LastName = "";
    public string Phone = "";
    public bool AllowPersonalEdit = true;
    public string Name => (FirstName + " " + LastName).Trim();
}

public sealed class ManagerUser
{
    public long Id;
    public string Email;
    public string FirstName = "";
    public string LastName = "";
    public string Phone = "";
    public string EmployeePermission = "All";
    public string TimeCardPermission = "Full";
    public bool AllowPersonalEdit = true;
    public string Name => (FirstName + " " + LastName).Trim();
}

public sealed class EmployeeRec
{
    public long Id;
    public bool Active = true;
    public DateTime CreatedUtc = DateTime.UtcNow;
    /// <summary>The Employee model's properties as the app last saved them.</summary>
    public Dictionary<string, string> Fields = new(StringComparer.OrdinalIgnoreCase);

    public string Get(string name) => Fields.TryGetValue(name, out var v) ? v ?? "" : "";
    public string Email => Get("EmailAddress").Trim();
    public string Number => Get("EmployeeNumber");
    public string FirstName => Get("FirstName");
    public string LastName => Get("LastName");
    public string Name => (FirstName + " " + LastName).Trim();
    /// <summary>"Last, First", the list form the app splits back on the comma.</summary>
    public string ListName => string.IsNullOrWhiteSpace(LastName) ? FirstName : LastName + ", " + FirstName;
    public long ManagerId => long.TryParse(Get("ManagerID"), out var m) ? m : 0;
    public long DepartmentId => long.TryParse(Get("DefaultDepartmentID"), out var d) ? d : 0;
}

public sealed class Department { public long Id; public string Name; public string Code; }

public sealed class JobRec { public long Id; public string Name; public string Code; }

public enum PunchKind { None = 0, Punch = 1, HoursOnly = 2, CheckIn = 3 }

public sealed class PunchLog
{
    public long Id;
    public long EmployeeId;
    public long EntryId;
    public PunchKind Kind = PunchKind.Punch;
    public DateTime In;
    public DateTime? Out;
    public string Department = "";
    public string Job = "";
    public string Note = "";
    public double InLat, InLong, InAccuracy, OutLat, OutLong, OutAccuracy;
    public string InIP = "127.0.0.1", OutIP = "";
    public long CustomerId, ProjectId, TaskId;
    public string Customer = "", Project = "", Task = "";
    public decimal Tip, Bonus, Commission, Units;
    public string OverrideHours = "";
    public int Platform;

    public double Hours => Kind switch
    {
        PunchKind.Punch when Out.HasValue && Out.Value >= In => (Out.Value - In).TotalHours,
        PunchKind.HoursOnly => Api.ParseDouble(OverrideHours, 0),
        _ => 0,
    };
}

public sealed class TimeEntry
{
    public long Id;
    public long EmployeeId;
    public DateTime Date;
    // Overrides typed on the time card; "" means "computed from the punches".
    public string Total = "", Regular = "", OT1 = "", OT2 = "", OT3 = "";
    // Leave hours typed on the card, and those added by approved PTO requests.
    public double Vacation, Holiday, Sick, Personal;
    public string Tip = "", Bonus = "", Commission = "";
    public string Note = "";
}

public sealed class Approval
{
    public long EmployeeId;
    public DateTime StartDate, EndDate, ApprovedDate;
    public string ApprovedBy = "", ApprovedByRole = "", UserTyped = "";
}

public sealed class PtoRequestRec
{
    public long Id;
    public long EmployeeId;
    public string Type = "";
    public string Status = "Pending";
    public DateTime RequestDate;
    public DateTime From, Thru;
    public string NoteToManager = "", NoteToEmployee = "";
    public double HoursPerDay;
    public string ApprovedDeniedBy = "", ApprovedDeniedDate = "";
    public List<PtoDetail> Details = new();
    public double TotalHours => Details.Sum(d => d.Hours);
}

public sealed class PtoDetail { public long Id; public DateTime Date; public double Hours; public long EntryId; }

public sealed class Shift
{
    public long Id;
    public long EmployeeId;
    public long LocationId;
    public DateTime Start, End;
    public string Notes = "";
    public int ColorIndex;
}

public sealed class Location
{
    public long Id;
    public string Name = "";
    public string PunchRule = "0";
    public string Latitude = "", Longitude = "", Proximity = "";
    public bool Primary;
    public bool Archived;
}

public sealed class ConversationRec
{
    public long Id;
    public string Guid;
    public string Subject = "";
    public DateTime CreatedOn, UpdatedOn;
    public List<ConvUser> Users = new();
    public List<MessageRec> Messages = new();
}

public sealed class ConvUser
{
    public long Id;
    public long ConversationId;
    public string UniqueUserID;
    public string UserName = "";
    public long AccountID, AdministratorID, ManagerID, EmployeeID;
    public DateTime LastReadDate;
    public bool IsActive = true;
}

public sealed class MessageRec
{
    public long Id;
    public long ConversationId;
    public DateTime CreatedOn;
    public DateTime AccountDateTime;
    public string Text = "";
    public long UserId;
    public string UserName = "";
}

public sealed class GpsCrumb
{
    public long Id;
    public long EmployeeId;
    public long PunchLogFID;
    public DateTime LocalDateTime, LastUpdatedDateTime;
    public double Latitude, Longitude, Accuracy, Bearing, Speed, Altitude, DurationSinceLast, DistanceSinceLast;
    public string Note = "";
}

public sealed class PushRegistration
{
    public string RegistrationID;
    public string Handle = "";
    public string Platform = "";
    public string UserRole = "";
    public long AdditionalAdminID, ManagerID, EmployeeID;
    public List<string> Tags = new();
}

public sealed class AttachmentRec
{
    public long AttachmentPID;
    public long AdministratorFID, ManagerFID, EmployeeFID;
    public int CategoryType;
    public long RecordFID;
    public string AwsKey = "", OriginalFileName = "", FileName = "", OriginalFileExtension = "", Description = "";
    public int? OriginalFileSize;
    public DateTime AttachedDateTime;
}

public sealed class SurveyRec
{
    public long SurveyId;
    public string Name = "";
    public bool Enabled = true;
    public List<Dictionary<string, object>> Questions = new();
}

public sealed class BannerRec
{
    public long BannerPID;
    public string Message = "";
    public string Url = "";
    public bool Hideable = true;
    public DateTime Modified;
}

public sealed class PendingSignup
{
    public Guid Token;
    public string Email, Password, ContactName, Phone, CompanyName, UtcOffset, Platform, HowDidYouHear;
    public DateTime CreatedUtc;
}

public sealed class ResetToken
{
    public string Token;
    public string Email;
    public DateTime CreatedUtc;
    public bool Used;
}

public sealed class QrInvite
{
    public string Guid;
    public long AccountId;
    public string InviterUserName = "";
    public long PrimaryAdminId, AdditionalAdminId, ManagerId;
}

public sealed class Store
{
    public readonly object Sync = new();
    private long _nextId = 1000;
    private readonly List<Action> _pending = new();

    public readonly Dictionary<string, Person> People = new(StringComparer.OrdinalIgnoreCase);
    public readonly Dictionary<long, Account> Accounts = new();
    public readonly List<PendingSignup> Signups = new();
    public readonly List<ResetToken> ResetTokens = new();
    public readonly Dictionary<string, QrInvite> QrInvites = new(StringComparer.OrdinalIgnoreCase);
    public readonly Dictionary<string, (long AccountId, string Email)> SignOnShortcuts = new();
    public readonly Dictionary<string, string> AccessCodes = new(StringComparer.OrdinalIgnoreCase);
    public readonly Dictionary<string, (byte[] Data, string ContentType)> Files = new(StringComparer.Ordinal);

    /// <summary>This server's own address as the app reaches it (set by the first request).</summary>
    public string BaseUrl = "http://127.0.0.1:5080/";

    public long NewId() => ++_nextId;

    public static string Norm(string email) => (email ?? "").Trim().ToLowerInvariant();

    public Person FindPerson(string email)
    {
        var key = Norm(email);
        return key.Length == 0 ? null : People.GetValueOrDefault(key);
    }

    public Person EnsurePerson(string email, string password, string first = "", string last = "", string phone = "")
    {
        var key = Norm(email);
        if (key.Length == 0)
            return null;
        if (!People.TryGetValue(key, out var p))
        {
            p = new Person { Email = key, Password = string.IsNullOrEmpty(password) ? Secrets.NewPassword() : password, FirstName = first ?? "", LastName = last ?? "", Phone = phone ?? "" };
            People[key] = p;
        }
        else if (!string.IsNullOrEmpty(password))
        {
            p.Password = password;
        }
        return p;
    }

    /// <summary>The account named by the body's id and key, or null when they do not match.</summary>
    public Account Auth(Req r)
    {
        long id = r.Long("AccountID", "Id", "AccountPId", "AccountFID");
        string key = r.Str("AccountKey", "Key");
        if (id == 0 || !Accounts.TryGetValue(id, out var account))
            return null;
        return account.Key == key ? account : null;
    }

    public Account ById(long id) => Accounts.GetValueOrDefault(id);

    /// <summary>Work done once the lock is released (real-time pushes).</summary>
    public void After(Action action) => _pending.Add(action);

    public void FlushEvents()
    {
        List<Action> actions;
        lock (Sync)
        {
            if (_pending.Count == 0)
                return;
            actions = new List<Action>(_pending);
            _pending.Clear();
        }
        foreach (var a in actions)
        {
            try { a(); } catch (Exception ex) { Console.WriteLine("[error] push: " + ex.Message); }
        }
    }

    /// <summary>"Sends" a mail or text: this server writes it to its log.</summary>
    public static void Send(string channel, string to, string subject, string body)
    {
        Console.WriteLine($"[{channel}] to={to} subject=\"{subject}\" {body}");
    }
}

public static class Secrets
{
    private const string Alphabet = "ABCDEFGHJKLMNPQRSTUVWXYZabcdefghijkmnopqrstuvwxyz23456789";

    public static string NewPassword(int length = 10)
    {
        var chars = new char[length];
        for (int i = 0; i < length; i++)
            chars[i] = Alphabet[System.Security.Cryptography.RandomNumberGenerator.GetInt32(Alphabet.Length)];
        return new string(chars);
    }

    public static string NewCode() => System.Security.Cryptography.RandomNumberGenerator.GetInt32(100000, 1000000).ToString(Api.Inv);

    public static string NewKey() => Guid.NewGuid().ToString("N");
}
