/*
 * Declares the account-settings contract: GetSettings returns an AccountSetting for an account id
 * and key plus the current user's email, role and support id, and SaveSettingAsync takes every
 * setting as a separate argument, most of them strings, and returns an AccountSetting.
 */
using ZenlaNor.Models.Entities;
using System.Threading.Tasks;
using static ZenlaNor.Models.Entities.AccountSetting;

namespace ZenlaNor.Interfaces
{
    public interface IAccountSetting
    {
        Task<AccountSetting> GetSettings(long accountId, string accountKey, string currentUserEmailAddress, SELLATIXRole currentUserRole, long currentUserSupportId);
        /// <summary>
        /// The last two parameters default to empty strings; C# writes these defaults into each
        /// call site, so changing them takes effect only in callers that are rebuilt.
        /// </summary>
        Task<AccountSetting> SaveSettingAsync(long accountId, string accountKey, string localUTCOffset, string payPeriodType, string payPeriodFirstStartDay, string payPeriodSecondStartDay,
                                                                string payPeriodStartDate, string payPeriodStartDayOfWorkWeek, string punchRounding, string auditTrail,
                                                                string email, string password, string companyName, long employeePID, long managerPID, long additionalAdminPID, string userName,
                                                                bool allowPersonalEdit, bool isUnlinking, string unlinkingFromUsername, string signupPurpose = "", string employeeCount = "");
    }
}
