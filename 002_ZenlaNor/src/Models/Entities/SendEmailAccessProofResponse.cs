/*
 * Holds the reply to an email access proof request: account ID, access code, message and error
 * message.
 */
namespace ZenlaNor.Models.Entities
{
    public class SendEmailAccessProofResponse
    {
        public string AccountID { get; set; }

        public string AccessCode { get; set; }

        public string Message { get; set; }

        public string ErrorMessage { get; set; }
    }
}
