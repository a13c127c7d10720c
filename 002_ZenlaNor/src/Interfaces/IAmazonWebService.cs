/*
 * Declares calls that get an AwsOpenIdToken for an account user and upload or delete photos, each
 * photo call returning a string.
 */
using ZenlaNor.Models.Entities;
using System.Threading.Tasks;

namespace ZenlaNor.Interfaces
{
    public interface IAmazonWebService
    {
        Task<AwsOpenIdToken> GetOpenIdTokenForDeveloperIdentity(long accountId, string accountKey, long additionalAdminID, long managerID, long employeeID);
        Task<string> UploadPhoto(string fromFilePath, string fileName);
        Task<string> UploadTeamProfilePicPhoto(long employeeId, string fromFilePath, string fileName);
        Task<string> DeletePhoto(string awsKey);
    }
}
