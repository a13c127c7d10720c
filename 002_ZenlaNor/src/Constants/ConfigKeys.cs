namespace ZenlaNor.Constants
{
    /// <summary>
    /// Names of the web-page URLs in settings.xml, read through IConfigFetcher.GetAsync. Each value
    /// is the element name in that file.
    /// </summary>
    public static class ConfigKeys
    {
        public const string PTOCalendarUrl = "PTOCalendarUrl";
        public const string RenewPTOUrl = "RenewPTOUrl";
        public const string AddHolidaysUrl = "AddHolidaysUrl";
        public const string EmployeeListUrl = "EmployeeListUrl";
        public const string ScheduleSetupUrl = "ScheduleSetupUrl";
        public const string ScheduleUrl = "ScheduleUrl";
        public const string FixedScheduleUrl = "FixedScheduleUrl";
        public const string BillingInfoUrl = "BillingInfoUrl";
        public const string EmployeeGroupUrl = "EmployeeGroupUrl";
        public const string ZenlaNorCloseAccountUrl = "ZenlaNorCloseAccountUrl";
    }
}
