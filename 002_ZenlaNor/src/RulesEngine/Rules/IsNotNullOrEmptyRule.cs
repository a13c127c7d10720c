using RulesEngine.Base;

namespace RulesEngine.Rules
{
    /// <summary>
    /// Fails on null, and on text that is empty or only whitespace.
    /// </summary>
    public class IsNotNullOrEmptyRule<T> : IValidationRule<T>
    {
        public string ValidationMessage { get; set; }

        public bool Check(T value)
        {
            if (value == null)
                return false;

            return !string.IsNullOrWhiteSpace(value.ToString());
        }
    }
}
