/*
 * Declares one async save of contact-form text fields for an account, returning a success flag.
 */
using System.Threading.Tasks;

namespace ZenlaNor.Interfaces.Entities
{
    public interface IContact
    {
        Task<bool> SaveContactUSAsync(long accountId, string accountKey, string name, string email, string phone, string subject, string details, string issueType);
    }
}
