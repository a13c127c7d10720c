/*
 * Describes one account a user may belong to: text fields for its details and a read-only role
 * summary worked out from the roles string.
 */
namespace ZenlaNor.Helpers
{

    public class MultiAccountItem
    {
        public long AccountId { get; set; }
        public string AccountDescription { get; set; }
        public string CompanyName { get; set; }
        public string ContactName { get; set; }
        public string BillingContactName { get; set; }
        public string CreationDate { get; set; }
        public string AccountStatus { get; set; }
        public string EmailAddress { get; set; }
        public string RolesInAccount { get; set; }
        /// <summary>
        /// Recomputed on every read, so it follows changes to RolesInAccount, but it raises no
        /// change notification.
        /// </summary>
        public string RoleSummary { get => GetRoleSummary(); }

        /// <summary>
        /// Each test is a case-sensitive substring match against the lowercased enum names such as
        /// "admin", so RolesInAccount must hold lowercase role names; order and separators don't
        /// matter.
        /// </summary>
        private string GetRoleSummary()
        {
            string result = "";
            // A null, empty or whitespace roles string gives an empty summary.
            if (string.IsNullOrWhiteSpace(RolesInAccount)) { return result; }
            // Checks run from most roles to fewest and the first full match returns: all three
            // give "Admin/Mgr/Emp", then each pair follows. For example, "manager,employee" fails
            // the three Admin checks and then returns "Manager/Employee".
            if (RolesInAccount.Contains(Enums.UserRoles.Admin.ToString().ToLower()))
            {
                if (RolesInAccount.Contains(Enums.UserRoles.Manager.ToString().ToLower()))
                {
                    if (RolesInAccount.Contains(Enums.UserRoles.Employee.ToString().ToLower()))
                    {
                        result = "Admin/Mgr/Emp"; return result;
                    }
                }
            }
            if (RolesInAccount.Contains(Enums.UserRoles.Admin.ToString().ToLower()))
            {
                if (RolesInAccount.Contains(Enums.UserRoles.Manager.ToString().ToLower()))
                {
                    result = "Admin/Manager"; return result;
                }
            }
            if (RolesInAccount.Contains(Enums.UserRoles.Admin.ToString().ToLower()))
            {
                if (RolesInAccount.Contains(Enums.UserRoles.Employee.ToString().ToLower()))
                {
                    result = "Admin/Employee"; return result;
                }
            }
            if (RolesInAccount.Contains(Enums.UserRoles.Manager.ToString().ToLower()))
            {
                if (RolesInAccount.Contains(Enums.UserRoles.Employee.ToString().ToLower()))
                {
                    result = "Manager/Employee"; return result;
                }
            }
            // A single role falls back in priority order Admin, Manager, Employee; a string with
            // none of them leaves the summary empty.
            if (RolesInAccount.Contains(Enums.UserRoles.Admin.ToString().ToLower())) { result = "Administrator"; }
            else if (RolesInAccount.Contains(Enums.UserRoles.Manager.ToString().ToLower())) { result = "Manager"; }
            else if (RolesInAccount.Contains(Enums.UserRoles.Employee.ToString().ToLower())) { result = "Employee"; }
            return result;
        }
    }
}
