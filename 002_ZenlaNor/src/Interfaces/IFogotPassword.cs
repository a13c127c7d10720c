/*
 * Declares one async call from an email address to a string.
 */
using System.Threading.Tasks;

namespace ZenlaNor.Interfaces
{
    public interface IFogotPassword
    {
        Task<string> ForgotPasswordAsync(string email);
    }
}
