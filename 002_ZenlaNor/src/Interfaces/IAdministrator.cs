/*
 * Declares async operations on an account's administrators, most keyed by the account id and key.
 * Listing and single fetch return Administrators and Administrator objects, while saving,
 * emailing, the email check and deleting return only a bool, so callers learn whether the call
 * succeeded but not why.
 */
using ZenlaNor.Models.Entities;
using System.Threading.Tasks;

namespace ZenlaNor.Interfaces
{
    public interface IAdministrator
    {
        Task<Administrators> GetAllAdministratorAsync(long accountID, string accountKey);
        Task<Administrator> GetAdministratorByIdAsync(long accountID, string accountKey, long administratorID, string currentUserEmailAddress, SELLATIXRole currentUserRole, long currentUserSupportId);
        Task<bool> SaveAdministratorByIdAsync(long accountID, string accountKey, long administratorID, string firstName, string lastName, string emailAddress,
           string password, string mobilePhone, bool shouldSendEmailInvite, bool shouldSendTextInvite, bool allowPersonalEdit, bool isUnlinking, string unlinkingFromUsername);
        Task<bool> SendEmailAdministratorAsync(long accountID, string accountKey, string name, string emailAddress, string mobilePhone, string subject, string details);
        /// <summary>
        /// Unlike the other methods, this one takes the administrator id as a string and has no
        /// account id or key.
        /// </summary>
        Task<bool> CheckAdministratorEmailExist(string administratorID, string administratorEmail);
        Task<bool> DeleteAdministratorByIdAsync(long accountId, string accountKey, long administratorId);
    }
}
