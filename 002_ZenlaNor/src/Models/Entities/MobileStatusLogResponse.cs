/*
 * Holds the server's reply to a status log upload: IDs, a message and an error message.
 */
using SQLite;

namespace ZenlaNor.Models.Entities
{
    public class MobileStatusLogResponse
    {
        public string AccountID { get; set; }
        public string EmployeeID { get; set; }
        public string Message { get; set; }
        public string ErrorMessage { get; set; }
    }
}
