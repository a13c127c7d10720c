/*
 * A reply carrying a generated password for an account and employee, with message and error text.
 */
namespace ZenlaNor.Models.Entities
{
    public class GetRandomGeneratedPasswordResponse
    {
        public string AccountID { get; set; }
        public string EmployeeID { get; set; }
        public string GeneratedPassword { get; set; }
        public string Message { get; set; }
        public string ErrorMessage { get; set; }
    }
}
