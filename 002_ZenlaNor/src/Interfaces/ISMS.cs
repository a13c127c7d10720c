/*
 * Declares one async text invite send to a mobile number, carrying sign-in details and returning
 * success.
 */
using System.Threading.Tasks;

namespace ZenlaNor.Interfaces
{
    public interface ISMS
    {
        Task<bool> SendTextInviteAsync(long accountID, string accountKey, long employeeID, string mobilePhoneNumber, string signedInUserName, string firstName, string userNameOrEmail, string password, string userRole);
    }
}
