/*
 * Declares the contract for signing in, registration, password reset, email checks and QR-code
 * invites, with IsAuthenticated exposed read-only. Sign-in comes in a bool form and a
 * LoginResponse form that also takes a chosen account id and flags for the multi-account check and
 * for logging the app opening. Registration can be done in one call or split into a begin call and
 * a completion that takes only a signup token and none of the other details. Password reset is two
 * calls: verifying a reset token returns a PasswordResetResponse, the same type ResetPassword
 * takes along with the new password.
 */
using System.Threading.Tasks;
using ZenlaNor.Models.Entities;
using ZenlaNor.Helpers;
using ZenlaNor.Services;

namespace ZenlaNor.Interfaces
{
    public interface IAuthentication
    {
        bool IsAuthenticated { get; }

        Task<bool> AuthenticateAsync(string email, string password, bool isReAuthorizing);
        Task<LoginResponse> AuthenticateAsync(string email, string password, bool isReAuthorizing, long selectedAccountId, bool checkMultiAccount, bool shouldLogAppOpened);
        /// <summary>
        /// accountid defaults to 0 when omitted.
        /// </summary>
        Task<bool> CheckAccountExists(string email, long accountid = 0);
        Task<bool> CheckAdministratorPasswordExists(long accountid, string accountkey, string password);
        Task<bool> NewRegisterAsync(string email, string password, string contactName, string phoneNumber,
            string signUpPlatform, bool agreedToTOS, string howDidYouHearAboutUs, string ipAddress,
            string companyName, string utcOffset, string employeeCount, string payrollProvider,
            string hearAboutSELLATIX, string industry, string workType, string signupPurpose);
        Task<RegistrationResponse> BeginRegistrationAsync(string email, string password, string contactName, string phoneNumber,
            string signUpPlatform, string howDidYouHearAboutUs, string ipAddress, string companyName, string utcOffset);
        Task<CompleteRegistrationResponse> CompleteRegistration(string signupToken);
        Task<GetSignOnShortcutResponse> GetSignOnShortCut(long accountId, string accountKey, string password,
            string emailAddress, long managerId, long employeeId, string userRole);
        /// <summary>
        /// isCompleteRegistration defaults to false when omitted.
        /// </summary>
        Task<SendEmailAccessProofResponse> SendEmailAddressAccessProofCode(long accountid, string accountkey,
            string emailAddress, bool isCompleteRegistration=false);
        Task<CheckEmailAvailibilityResponse> CheckEmailAvailibility(long accountID, string accountKey, string editedUserEmailAddress,
            SELLATIXRole editedUserRole, long editedUserSupportId, string currentUserEmailAddress, SELLATIXRole currentUserRole,
            long currentUserSupportId, bool isUnlinking, bool isEmployeeJoining);
        Task RefreshAppSettings(string email, string password);
        Task GetAppSettingsAsync();
        /// <summary>
        /// The QR-code GUID is handled as a string here and in the two QR-code calls below.
        /// </summary>
        Task<GetQRCodeGUIDResponse> GetQRCodeGUID(long accountId, string accountKey, string password,
    string emailAddress, long managerId, long employeeId, string userRole);
        Task<AccountInviteInfo> GetAccountInfoFromQRCode(string qRCodeGuid);
        Task<bool> DeleteEmployeeInviteQRCode(string qrCodeGuid);
        Task<GetRandomGeneratedPasswordResponse> GetRandomGeneratedPassword();
        Task<bool> ResendRegistrationEmail(string emailAddress);
        Task<PasswordResetResponse> VerifyPasswordResetCode(string resetToken);
        Task<bool> ResetPassword(PasswordResetResponse passwordResetResponse, string newPassword);
    }
}
