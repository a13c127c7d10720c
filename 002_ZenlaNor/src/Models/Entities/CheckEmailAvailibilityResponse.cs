/*
 * Carries the result of an email availability check: a validation code, several message strings,
 * an account ID and a list of OtherRoleItem entries.
 */
using System.Collections.Generic;

namespace ZenlaNor.Models.Entities
{
    public class CheckEmailAvailibilityResponse
    {
        public string AccountID { get; set; }
        public EmailValidationCode EmailValidationCode { get; set; }
        public string Message { get; set; }
        public string ErrorMessage { get; set; }
        public string ValidationMessage { get; set; }
        public List<OtherRoleItem> OtherRoles { get; set; }
    }
}
