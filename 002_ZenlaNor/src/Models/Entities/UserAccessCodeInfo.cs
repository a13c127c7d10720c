/*
 * Holds a user access code with its expiry time and whether it has been verified.
 */
using ZenlaNor.Helpers;
using System;

namespace ZenlaNor.Models.Entities
{
    public class UserAccessCodeInfo
    {
        public string UserAccessCode { get; set; }
        public DateTime Expiration { get; set; }
        public bool Verified { get; set; }
    }
}
