/*
 * Collects string identifiers for clients, scopes and token claims as nested classes of constants.
 * openid, profile, offline_access, sub and client_id use the standard OpenID Connect and JWT
 * names.
 */
namespace SELLATIX.Base
{
    /// <summary>
    /// Constants for SELLATIX Identity
    /// </summary>
    public class SELLATIXIdentityConstants
    {
        public class ClientIds
        {
            public const string salesforce = "salesforce";
            public const string adp = "adp";
            public const string mainSite = "mainSite";
            public const string punchSite = "punchSite";
            public const string bff = "bff";
        }

        public class Scopes
        {
            public const string salesforce = "salesforce";
            public const string api = "api";
            public const string adp = "adp";
            public const string openid = "openid";
            public const string profile = "profile";
            public const string offline_access = "offline_access";
        }

        public class Claims
        {
            public const string sub = "sub";
            public const string client_id = "client_id";
            /// <summary>
            /// Unlike the other constants, this value is hyphenated and differs from the field
            /// name, so match on the value.
            /// </summary>
            public const string adpRunSSOLogin = "adp-run-sso-login";
        }
    }
}
