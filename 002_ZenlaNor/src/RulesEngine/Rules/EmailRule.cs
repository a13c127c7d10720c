using RulesEngine.Base;
using ZenlaNor.Helpers;

namespace RulesEngine.Rules
{
    /// <summary>
    /// Passes an address that matches CommonData.EmailRegex; surrounding spaces are ignored.
    /// </summary>
    public class EmailRule<T> : IValidationRule<T>
    {
        public string ValidationMessage { get; set; }

        public bool Check(T value)
        {
            var email = value?.ToString()?.Trim();
            if (string.IsNullOrEmpty(email))
                return false;

            return CommonData.EmailRegex.IsMatch(email);
        }
    }
}
