/*
 * Holds an account's authorization status, with a message and a title, and converts the incoming
 * status code text into the AuthorizationStatus enum.
 */
namespace ZenlaNor.Helpers
{
    public class AccountStatus
    {
        public AccountStatus(string statusCode, string statusMessage, string statusMessageTitle)
        {
            // If the code does not parse, which includes null, StatusCode keeps the enum's default
            // value and no exception is thrown.
            if (System.Enum.TryParse<AuthorizationStatus>(statusCode, out var authOut))
            {
                StatusCode = authOut;
            }
            this.StatusMessage = statusMessage;
            this.StatusMessageTitle = statusMessageTitle;
        }
        public AuthorizationStatus StatusCode { get; set; }
        public string StatusMessage { get; set; }
        public string StatusMessageTitle { get; set; }
    }
}
