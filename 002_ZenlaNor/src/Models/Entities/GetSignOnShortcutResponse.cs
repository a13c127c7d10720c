/*
 * A reply carrying a sign-on shortcut for an account and employee, with message and error text.
 */
namespace ZenlaNor.Models.Entities
{
    public class GetSignOnShortcutResponse
    {
        public string AccountID { get; set; }
        public string EmployeeID { get; set; }
        public string SignOnShortCut { get; set; }
        public string Message { get; set; }
        public string ErrorMessage { get; set; }
    }
}
