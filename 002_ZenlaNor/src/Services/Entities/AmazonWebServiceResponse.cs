/*
 * Plain data holder for a web service reply: account and employee IDs, a team picture URL, and
 * message or error text.
 */
namespace ZenlaNor.Services.Entities
{
    public class AmazonWebServiceResponse
    {
        public string AccountID { get; set; }
        public string EmployeeID { get; set; }
        public string TeamProfilePicUrl { get; set; }
        public string Message { get; set; }
        public string ErrorMessage { get; set; }
    }
}
