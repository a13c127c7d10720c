using System.Linq;
using RulesEngine.Base;

namespace RulesEngine.Rules
{
    /// <summary>
    /// 6 to 15 characters with at least one uppercase letter, one lowercase letter and one digit.
    /// </summary>
    public class PasswordStrengthRule<T> : IValidationRule<T>
    {
        public string ValidationMessage { get; set; }

        public bool Check(T value)
        {
            var password = value?.ToString();
            if (password == null || password.Length < 6 || password.Length > 15)
                return false;

            return password.Any(char.IsUpper) && password.Any(char.IsLower) && password.Any(char.IsDigit);
        }
    }
}
