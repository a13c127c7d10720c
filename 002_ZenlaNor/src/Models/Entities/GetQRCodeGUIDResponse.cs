/*
 * A reply carrying a QR code GUID for an account and employee, with message and error text.
 */
namespace ZenlaNor.Models.Entities
{
    public class GetQRCodeGUIDResponse
    {
        public string AccountID { get; set; }
        public string EmployeeID { get; set; }
        public string QRCodeGUID { get; set; }
        public string Message { get; set; }
        public string ErrorMessage { get; set; }
    }
}
