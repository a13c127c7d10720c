/*
 * Describes one role entry for a user on an account, with display text and a flag for
 * cross-account roles.
 */
namespace ZenlaNor.Models.Entities
{
    public class OtherRoleItem
    {
        public long AccountId { get; set; }
        public string UserName { get; set; }
        public string CompanyName { get; set; }
        public string RoleText { get; set; }
        public bool IsCrossAccount { get; set; }
    }
}
