using System.Collections.Generic;
using ZenlaNor.Helpers;

namespace ZenlaNor.Models.Entities
{
    /// <summary>
    /// One account the user can sign in to, as returned by the login call and kept in
    /// SettingHelper.AccountAuthData. A PID of 0 means the user has no such role on the account.
    /// </summary>
    public class AccountAuthData
    {
        /// <summary>
        /// Sent as text; callers convert it with Convert.ToInt64.
        /// </summary>
        public string fldAccountPID { get; set; }
        public string fldAccountKey { get; set; }
        public string fldAccountCompanyName { get; set; }
        public long fldAdminPID { get; set; }
        public long fldAdditionalAdminPID { get; set; }
        public int fldManagerPID { get; set; }
        public long fldEmployeePID { get; set; }
        /// <summary>
        /// Lower-case role names, e.g. "admin,employee"; tested with Contains.
        /// </summary>
        public string UserRole { get; set; }
        public string UserName { get; set; }
        public string PrimaryAdminUserName { get; set; }
        public string AccountStatusResult { get; set; }
        public string AccountStatusMessage { get; set; }
        public string AccountStatusMessageTitle { get; set; }
        public bool ShouldDisplayMultiAccountList { get; set; }
        public List<MultiAccountItem> UserAcounts { get; set; }
        public bool HasBillingMethodOnFile { get; set; }
        /// <summary>
        /// "Free", "Annual Invoice" or a paid mode.
        /// </summary>
        public string AccountPaymentMode { get; set; }
    }
}
