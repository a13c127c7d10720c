/*
 * Groups the app's enums as nested types, together with reflection helpers that turn a value into
 * the text of its Description attribute and back again. GetDescription is the core helper.
 * GetDescriptions, FromDescription, GetDescriptionMap and ValidateDescription each loop over
 * Enum.GetValues and call it, so a member without a Description is matched by its own name.
 * SafeParseEnum works on member names instead and returns default(T) when parsing fails.
 * PlatformMap builds a new dictionary on every read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace SELLATIX.Base
{
    /// <summary>
    /// Every member is static or a nested enum, so nothing here needs an instance.
    /// </summary>
    public class Enums
    {

        /// <summary>
        /// Maps a requesting platform to its broader group.
        /// </summary>
        public static IReadOnlyDictionary<Platform, PlatformGroup> PlatformMap => new Dictionary<Platform, PlatformGroup>
        {
            {Platform.AdminSite, PlatformGroup.Desktop },
            {Platform.AdminSiteMobile, PlatformGroup.Mobile },
            {Platform.EmployeeSite, PlatformGroup.Desktop },
            {Platform.EmployeeSiteMobile, PlatformGroup.Mobile },
            {Platform.Android, PlatformGroup.Android },
            {Platform.iOS, PlatformGroup.iOS },
            {Platform.AutomationService, PlatformGroup.Other },
            {Platform.AppUnknownOS, PlatformGroup.Other },
            {Platform.AdpRun, PlatformGroup.Other },
        };


        /// <summary>
        /// Members are numbered implicitly from 0, so LoggedIn is the default and GetDescriptionMap
        /// gives "Logged In"→0, "Logged Out"→1, "Both"→2.
        /// </summary>
        public enum Audience
        {
            [Description("Logged In")]
            LoggedIn,
            [Description("Logged Out")]
            LoggedOut,
            [Description("Both")]
            Both
        }

        /// <summary>
        /// Byte-backed, so GetDescriptionMap cannot handle it (see the int cast there); Anonymous
        /// at 0 is the default.
        /// </summary>
        public enum BannerFilterRoles : byte
        {
            [Description("Anonymous")]
            Anonymous = 0,

            [Description("All Administrators")]
            AllAdmins = 1,

            [Description("Main Administrator")]
            Owner = 2,

            [Description("Administrator")]
            Administrator = 3,

            [Description("Manager")]
            Manager = 4,

            [Description("Employee")]
            Employee = 5
        }

        /// <summary>
        /// Also byte-backed; Inactive is 0 and therefore the default.
        /// </summary>
        public enum BannerStatus : byte
        {
            [Description("Inactive")]
            Inactive = 0,

            [Description("Active")]
            Active = 1,

            [Description("Test")]
            Test = 2
        }

        /// <summary>
        /// Off is 0 and therefore the default.
        /// </summary>
        public enum OnOff
        {
            [Description("Off")]
            Off,
            [Description("On")]
            On
        }

        /// <summary>
        /// Each number equals its description text, so GetDescriptionMap would give "0"→0, "6"→6,
        /// "15"→15, and Zero is the default.
        /// </summary>
        public enum PunchRoundingAmount
        {
            [Description("0")]
            Zero = 0,
            [Description("6")]
            Six = 6,
            [Description("15")]
            Fifteen = 15
        }

        /// <summary>
        /// Bit flags stored in a long; Payroll is bit 0, value 1. A value carrying bits with no
        /// named member gives a numeric ToString, no field matches it, and GetDescription throws.
        /// </summary>
        [Flags]
        public enum AccountFlags : long
        {
            [Description("No flags enabled")]
            None = 0,

            [Description("Integrated Payroll")]
            Payroll = (1 << 0)
        }

        /// <summary>
        /// Numbering is positional (Active 0 … Trial 4), so inserting a member shifts the numbers
        /// of every later member.
        /// </summary>
        public enum AccountStatus
        {
            [Description("Active")]
            Active,
            [Description("Cancelled")]
            Cancelled,
            [Description("Seasonal Cancelled")]
            SeasonalCancelled,
            [Description("Suspended")]
            Suspended,
            [Description("Trial")]
            Trial
        }

        /// <summary>
        /// Free's description is lower-case "free", so FromDescription&lt;AccountType&gt;("Free")
        /// throws, while "free" returns Free.
        /// </summary>
        public enum AccountType
        {
            [Description("Default")]
            Default,
            [Description("Accountant")]
            Accountant,
            [Description("Accountant Pending")]
            AccountantPending,
            [Description("ConnectPay")]
            ConnectPay,
            [Description("Corona Help Pending")]
            CoronaHelpPending,
            [Description("free")]
            Free,
            [Description("RTG")]
            RTG,
        }

        /// <summary>
        /// There are no Description attributes and the names are lower snake case, so
        /// GetDescription returns the name itself (run_payroll → "run_payroll") and SafeParseEnum
        /// must get these exact names. unknown is 0, so unmatched text parses to unknown.
        /// </summary>
        public enum CheckPayrollComponent
        {
            unknown,

            run_payroll,

            company_details,
            company_onboard,
            full_service_setup_submission,

            employee_onboard,
            
            reports,
            paystubs,
            employee_tax_documents,
            pay_settings,
            employee_post_tax_deductions,
            company_tax_documents,
            filing_authorization,
            verification_documents,
            employee_profile,
            employee_benefits
        }

        public enum CheckPayrollImplementationStatus
        {
            unknown,
            needs_attention,
            in_review,
            completed,
        }

        /// <summary>
        /// Numbers follow member order; adding members only at the end keeps existing numbers
        /// unchanged.
        /// </summary>
        public enum CheckPayrollStatus
        {
            unknown,
            collecting_company_info,
            collecting_company_location,
            collecting_employee_info,
            collecting_signatory_info,
            onboard_pending,
            check_in_review,
            check_needs_attention,
            check_blocking,
            check_completed,
            collecting_authorization_info,
        }

        public enum CheckPayrollStatusCommand
        {
            unknown,
            initiate_enroll,
            back,
            submit_company_info,
            submit_company_location,
            submit_employee_info,
            submit_signatory_info,
            complete_onboard,
            complete_onboard_authorization_needed,
            submit_authorization_info,
            check_updated_status_to_needs_attention,
            check_updated_status_to_completed,
            check_updated_status_to_blocking,
        }

        /// <summary>
        /// unknown is 0, so a topic string matching no member comes back from SafeParseEnum as
        /// unknown instead of causing an error.
        /// </summary>
        public enum CheckPayrollWebhookEventTopic
        {
            unknown,
            payroll,
            company_tax_document,
            company_authorization_document,
            employee_tax_document,
            contractor_tax_document,
            setup_document,
            bank_account,
            benefit,
            company_benefit,
            post_tax_deduction,
            company,
            employee,
            contractor,
            workplace,
            earning_code,
            payment,
            federal_ein_verification,
            requirement,
            company_processing_status,
            pay_schedule,
            earning_rate,
            tax_filing,
            net_pay_split,
            integration_access,
            enrollment_profile
        }

        public enum CheckPayrollWebhookEventType
        {
            unknown,
            status_change,
            updated,
            created,
            deleted,
            terminated
        }

        /// <summary>
        /// These names are PascalCase, unlike the lower-case Check enums above.
        /// SafeParseEnum("complete") therefore fails the case-sensitive match and returns Unknown.
        /// </summary>
        public enum CheckPayrollWebhookStatus
        {
            Unknown,
            Received,
            Processing,
            Complete,
            Failed
        }

        /// <summary>
        /// ADP is 0 and the default; descriptions differ from names only by spacing, for example
        /// ThomsonReuters ↔ "Thomson Reuters".
        /// </summary>
        public enum Integration
        {
            [Description("ADP")]
            ADP,
            [Description("Gusto")]
            Gusto,
            [Description("Quickbooks")]
            Quickbooks,
            [Description("Square")]
            Square,
            [Description("Thomson Reuters")]
            ThomsonReuters,
            [Description("ConnectPay")]
            ConnectPay,
            [Description("Payroll Connect")]
            PayrollConnect,
        }

        /// <summary>
        /// Numbering starts at 1, so default(InteractionType), which SafeParseEnum returns on bad
        /// input, is 0 and matches no member.
        /// </summary>
        public enum InteractionType
        {
            Dismiss = 1,
            Url = 2
        }

        /// <summary>
        /// Disconnected, Connected and Deleted have no Description, so GetDescription returns their
        /// names; AccessRequested at 0 is the default.
        /// </summary>
        public enum LinkedAccountStatus
        {
            [Description("Access Requested")]
            AccessRequested,

            Disconnected,
            Connected,

            [Description("Access Denied")]
            AccessDenied,

            [Description("Access Offered")]
            AccessOffered,

            Deleted
        }

        /// <summary>
        /// Byte-backed, so the int cast in GetDescriptionMap rules it out.
        /// </summary>
        public enum OneTimeCodeType : byte
        {
            [Description("KioskRegistration")]
            KioskRegistration
        }

        public enum LinkedAccountStatusUpdateCommand
        {
            Approve,
            Accept,
            Deny,
            Disconnect,
            Delete
        }

        /// <summary>
        /// Weekly is 0 and the default; FromDescription needs the hyphenated text, for example
        /// "Bi-Weekly" rather than "BiWeekly".
        /// </summary>
        public enum PayPeriodType
        {
            [Description("Weekly")]
            Weekly,
            [Description("Bi-Weekly")]
            BiWeekly,
            [Description("Semi-Monthly")]
            SemiMonthly,
            [Description("Monthly")]
            Monthly
        }

        public enum PaymentMode
        {
            [Description("Annual Check Draft")]
            AnnualCheckDraft,
            [Description("Annual Credit Card")]
            AnnualCreditCard,
            [Description("Annual Invoice")]
            AnnualInvoice,
            [Description("Free")]
            Free,
            [Description("Monthly Check Draft")]
            MonthlyCheckDraft,
            [Description("Monthly Credit Card")]
            MonthlyCreditCard,
        }

        /// <summary>
        /// Implicit numbering from 0, so SELLATIX is the default value.
        /// </summary>
        public enum PayScheduleType
        {
            SELLATIX,
            Check,
            Transition
        }

        /// <summary>
        /// GetDescription reads only DescriptionAttribute, so the Display name on OnCameraOnly is
        /// not consulted by these helpers; Off and On return their names.
        /// </summary>
        public enum PhotoAttachmentRule
        {
            Off,

            On,

            [Display(Name = "On, Camera Only")]
            [Description("On, Camera Only")]
            OnCameraOnly,
        }

        /// <summary>
        /// Numbering starts at 1, so 0 has no name. CheckWebhookProcessing and ToolsSite have no
        /// PlatformMap entry: indexing the map with them throws KeyNotFoundException, while
        /// TryGetValue returns false.
        /// </summary>
        public enum Platform
        {
            [Description("Admin Site")]
            AdminSite = 1,

            [Description("Admin Site - Mobile")]
            AdminSiteMobile = 2,

            [Description("Employee Site")]
            EmployeeSite = 3,

            [Description("Employee Site - Mobile")]
            EmployeeSiteMobile = 4,

            [Description("Android")]
            Android = 5,

            [Description("iOS")]
            iOS = 6,

            [Description("Automation Service")]
            AutomationService = 7,

            [Description("App/Unknown OS")]
            AppUnknownOS = 8,

            [Description("ADP Run")]
            AdpRun = 9,

            [Description("Check Webhook Processing")]
            CheckWebhookProcessing = 10,

            [Description("Tools Site")]
            ToolsSite = 11
        }

        /// <summary>
        /// Explicit values 1–5 with no 0 member, so default(PlatformGroup) matches no name.
        /// </summary>
        public enum PlatformGroup
        {
            [Description("Android")] Android = 1,
            [Description("Desktop")] Desktop = 2,
            [Description("iOS")] iOS = 3,
            [Description("Mobile")] Mobile = 4,
            [Description("Other")] Other = 5
        }

        public enum TimeEntryType
        {
            PunchIn,
            PunchOut
        }

        public enum ReportExportType
        {
            PDF,
            XLSX
        }

        /// <summary>
        /// Starts at 1; the default 0 matches no named account.
        /// </summary>
        public enum SendGridAccount
        {
            MasterSandboxAccount = 1,
            TransactionalAccount = 2,
            MarketingAccount = 3
        }

        /// <summary>
        /// Unknown is 0 and the default.
        /// </summary>
        public enum SendGridTransactionalTemplate
        {
            Unknown,
            ExternalGeneralEmail,
            InternalEmailFeaturesRequestsEtc,
            AccountActivationAppTest,
            OnboardingADPFounderEmail,
            ADPRunOnboardingAdditionalAdmin,
            AccountActivation,
            RequestAuthorization,
            ChangeOfAdminOnboarding,
            OnboardingAccountantEmail,
            OnboardingFounderEmail,
            OnboardingAdditionalEmployee,
            OnboardingAdditionalManager,
            OnboardingAdditionalAdmin,
            InviteTest,
        }

        /// <summary>
        /// Looks up the enum field named by ToString and returns its first DescriptionAttribute, or
        /// else the name. For example, Platform.AppUnknownOS → "App/Unknown OS", and
        /// CheckPayrollStatus.check_blocking → "check_blocking". A value with no member, such as
        /// (Platform)99, gives ToString "99". GetField then returns null and the next line throws
        /// NullReferenceException.
        /// </summary>
        public static string GetDescription(Enum value)
        {
            var item = value.GetType().GetField(value.ToString());
            var attributes = (DescriptionAttribute[])item.GetCustomAttributes(typeof(DescriptionAttribute), false);
            return attributes.Length > 0 ? attributes[0].Description : value.ToString();
        }

        /// <summary>
        /// A lazy iterator: nothing runs until the result is enumerated, and each enumeration
        /// repeats the reflection. The order follows Enum.GetValues, which sorts by underlying
        /// value.
        /// </summary>
        public static IEnumerable<string> GetDescriptions<T>()
        {
            foreach (var value in Enum.GetValues(typeof(T)))
            {
                yield return GetDescription((Enum)value);
            }
        }

        /// <summary>
        /// A linear scan comparing with ==, which is ordinal and case-sensitive, so the first match
        /// in value order wins when descriptions repeat. For example,
        /// FromDescription&lt;Platform&gt;("iOS") → Platform.iOS. A plain Exception is thrown when
        /// nothing matches, null input included.
        /// </summary>
        public static T FromDescription<T>(string description) where T : Enum
        {
            foreach (var value in Enum.GetValues(typeof(T)))
            {
                if (GetDescription((Enum) value) == description)
                {
                    return (T)value;
                }
            }

            throw new Exception("Invalid description");
        }

        /// <summary>
        /// Keys are descriptions and values are the enum numbers, for example Audience → {"Logged
        /// In":0, "Logged Out":1, "Both":2}. Add throws ArgumentException if two members share a
        /// description. The (int) unboxing needs an int-backed enum; byte- or long-backed ones such
        /// as BannerStatus or AccountFlags throw InvalidCastException.
        /// </summary>
        public static Dictionary<string, int> GetDescriptionMap<T>() where T : Enum
        {
            var map = new Dictionary<string, int>();
            foreach (var value in Enum.GetValues(typeof(T)))
            {
                map.Add(GetDescription((Enum)value), (int)value);
            }
            return map;
        }

        /// <summary>
        /// Returns the input unchanged when it matches some member's description; otherwise the
        /// exception from FromDescription propagates to the caller.
        /// </summary>
        public static string ValidateDescription<T>(string description) where T : Enum
        {
            FromDescription<T>(description);
            return description;
        }

        /// <summary>
        /// Safely parse an enum without worrying about exceptions blowing up.
        /// </summary>
        /// <typeparam name="T">The enum type.</typeparam>
        /// <param name="s">The string to convert to enum type.</param>
        /// <returns>On-null enum.  If invalid string cannot be parsed to enum then it will return the default of that enum type.</returns>
        public static T SafeParseEnum<T>(string s) where T : struct, IConvertible
        {
            // Enum.TryParse is case-sensitive and also accepts numeric text, even for numbers with
            // no member: "42" for Platform gives (Platform)42. Null or empty input skips parsing.
            // Any failure leaves default(T), which is SELLATIX for PayScheduleType and the unnamed
            // 0 for Platform.
            T result = default(T);
            if (!string.IsNullOrEmpty(s) && Enum.TryParse(s, out result))
            {
                return result;
            }
            else
            {
                return result;  // This is the default value of the enum type
            }
        }

    }



}
