/*
 * Pairs a login result with the accounts the signed-in user can choose from.
 */
using ZenlaNor.Enums;
using System.Collections.Generic;

namespace ZenlaNor.Helpers
{

    public class LoginResponse
    {
        public LoginResult LoginResult { get; set; }
        public List<MultiAccountItem> UserAccounts { get; set; }
    }
}
