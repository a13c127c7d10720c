/*
 * A reply carrying a push registration ID for an account and employee, with message and error
 * text.
 */
namespace ZenlaNor.Models.Entities
{
    public class GetPushRegistrationIDResponse
    {
        public string AccountID { get; set; }
        public string EmployeeID { get; set; }
        public string RegistrationID { get; set; }
        public string Message { get; set; }
        public string ErrorMessage { get; set; }
    }
}
