/*
 * Declares fetching AppSetting for an account and its user ids, and fetching the choices for
 * sign-up questions.
 */
using ZenlaNor.Models.Entities;
using System.Threading.Tasks;

namespace ZenlaNor.Interfaces
{
    public interface IAppSetting
    {
        Task<AppSetting> GetAppSettings(long accountId, string accountKey, long primaryAdmin, long additionalAdmin, long managerID, long employeeID);
        Task<SignUpQuestionChoices> GetSignupQuestionChoices();
    }
}
