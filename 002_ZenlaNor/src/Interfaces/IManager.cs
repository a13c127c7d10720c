/*
 * Declares async manager operations for an account: list all, read one given the current user's
 * email, role and support ID, save with permissions, phone and invite flags, check whether an
 * email exists, and delete. CheckManagerEmailExists alone skips the account ID and key and takes
 * the manager ID as a string.
 */
using ZenlaNor.Models.Entities;
using System;
using System.Threading.Tasks;

namespace ZenlaNor.Interfaces
{
    public interface IManager
    {
        Task<Managers> GetAllManagersAsync(long accountID, string accountKey);

        Task<Manager> GetManagerByIdAsync(long accountID, string accountKey, long managerid, string currentUserEmailAddress, SELLATIXRole currentUserRole, long currentUserSupportId);

        Task<bool> SaveManagerAsync(long accountID, string accountKey, long managerId, string firstname, string lastname, string email, string password, string employeepermission, string timecardpermission, string mobilePhoneNumber, bool shouldSendEmailInvite, bool shouldSendTextInvite, bool allowPersonalEdit, bool isUnlinking, string unlinkingFromUsername);

        //Checks if manager email exists in db
        Task<Boolean> CheckManagerEmailExists(String email, String managerId);

        Task<bool> DeleteManagerAsync(long accountId, string accountKey, long managerId, string firstName, string lastName);
    }
}
