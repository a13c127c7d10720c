using RulesEngine.Base;
using ZenlaNor.Helpers;

namespace RulesEngine.Rules
{
    /// <summary>
    /// An empty value passes, so an optional phone field is not flagged; anything else must hold
    /// at least ten digits (see Validation.IsValidatePhoneNumber).
    /// </summary>
    public class PhoneRule<T> : IValidationRule<T>
    {
        public string ValidationMessage { get; set; }

        public bool Check(T value)
        {
            var phone = value?.ToString();
            if (string.IsNullOrWhiteSpace(phone))
                return true;

            return Validation.IsValidatePhoneNumber(phone);
        }
    }
}
