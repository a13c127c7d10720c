/*
 * Builds a snapshot of the signed-in user by copying the session email and the first entry of
 * SettingHelper.AccountAuthData into plain properties, converting each id to long. Each call reads
 * the settings again, so an object already returned does not follow later session changes.
 */
using System;

namespace ZenlaNor.Helpers
{
    public class CurrentUserInfo
    {
        public string CurrentUserEmailAddress { get; set; }
        public long AccountId { get; set; }
        public long AdminID { get; set; }
        public long ManagerId { get; set; }
        public long EmployeeId { get; set; }
        public long AdditionalAdminId { get; set; }
        public long PrimaryAdminId { get; set; }
        public string UserRoles { get; set; }
        public static CurrentUserInfo GetCurrentUserInfo()
        {
            var currentUserInfo = new CurrentUserInfo()
            {
                CurrentUserEmailAddress = SettingHelper.SessionData.Email,
                AccountId = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID),
                AdminID = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAdminPID),
                ManagerId = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldManagerPID),
                EmployeeId = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldEmployeePID),
                AdditionalAdminId = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAdditionalAdminPID),
                UserRoles = SettingHelper.AccountAuthData[0].UserRole
            };
            // The role check is a case-sensitive substring match, so any role text containing
            // "admin" qualifies. Otherwise PrimaryAdminId keeps its default 0. UserRole must be
            // non-null here.
            if (currentUserInfo.UserRoles.Contains("admin") && currentUserInfo.AdditionalAdminId == 0)
            {
                currentUserInfo.PrimaryAdminId = currentUserInfo.AccountId;
            }
            return currentUserInfo;
        }
    }
}
