/*
 * Pairs an AWS identity ID with its OpenID token string.
 */
namespace ZenlaNor.Models.Entities
{
    public class AwsOpenIdToken
    {
        public string IdentityId { get; set; }
        public string Token { get; set; }
    }
}
