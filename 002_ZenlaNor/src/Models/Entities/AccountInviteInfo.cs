namespace ZenlaNor.Models.Entities
{
    /// <summary>
    /// Model represents the appraoch of account data initation
    /// </summary>
    public class AccountInviteInfo
    {
        /// <summary>
        /// Ids of the admin or manager who sent the invite; a missing id binds as zero.
        /// </summary>
        public long AccountId       { get; set; }
        public string AccountKey    { get; set; }
        public string CompanyName   { get; set; }
        /// <summary>
        /// Invite creator's Email.
        /// </summary>
        public string InviterUserName { get; set; }
        public long PrimaryAdminId     { get; set; }
        public long AdditionalAdminId  { get; set; }
        public long ManagerId          { get; set; }
        public string EmployeeNumber { get; set; }
    }
}
