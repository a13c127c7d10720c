/*
 * Holds one account's settings as a flat set of auto-properties: the values chosen for time zone,
 * pay period, punch rounding, audit trail and time-card approval, plus the ListItem lists offered
 * as choices for them. It has no logic, so every member stays null or default until a caller fills
 * it.
 */
using System.Collections.Generic;

namespace ZenlaNor.Models.Entities
{
    public class AccountSetting
    {
        public string AccountID { get; set; }
        public string AccountKey { get; set; }
        public string EmailAddress { get; set; }
        public string Password { get; set; }
        public string LocalUTCOffset { get; set; }
        public string PayPeriodType { get; set; }
        public string PayPeriodFirstStartDay { get; set; }
        public string PayPeriodSecondStartDay { get; set; }
        public string PayPeriodStartDate { get; set; }
        public string PayPeriodStartDayOfWorkWeek { get; set; }
        public string PayPeriodFirstStartDayOfWorkWeek { get; set; }
        public string PunchRounding { get; set; }
        public string AuditTrail { get; set; }
        public string TimeCardApproval { get; set; }
        /// <summary>
        /// UTCId is an int while LocalUTCOffset is a string, and the class keeps no link between
        /// them or with the UTCOffsets list.
        /// </summary>
        public int UTCId { get; set; }
        public string CompanyName { get; set; }
        public List<ListItem> DepartmentList { get; set; }
        public List<ListItem> UTCOffsets { get; set; }
        public List<ListItem> PayPeriodTypeList { get; set; }
        public List<ListItem> PunchRoundingList { get; set; }
        public List<ListItem> PayPeriodFirstStartDayList { get; set; }
        public bool AllowPersonalEdit { get; set; }
        public List<OtherRoleItem> OtherRoles { get; set; }
        public string MobilePhoneNumber { get; set; }
    }
}
