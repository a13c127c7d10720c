/*
 * Holds the credentials and context for a sign-in: device text, the chosen account, and flags for
 * re-authorization and for logging app opens.
 */
using ZenlaNor.Helpers;

namespace ZenlaNor.Models.Core
{
    public class AuthenticationInfo
    {        
        public string EmailAddress { get; set; }
        public string Password { get; set; }       
        public bool IsReAuthorizing { get; set; }
        public string DeviceInfo { get; set; }
        public long SelectedAccountId { get; set; }
        public bool ShouldLogAppOpened { get; set; }        
    }
}
