/*
 * Declares one async email invite carrying a user's name, credentials and role.
 */
using System.Threading.Tasks;

namespace ZenlaNor.Interfaces
{
    public interface IEmail
    {
        Task<bool> SendEmailInviteAsync(long accountID, string accountKey, string emailAddress, string firstName, string userName, string password, string userRole);
    }
}
