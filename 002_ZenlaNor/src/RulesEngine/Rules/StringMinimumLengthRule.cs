using RulesEngine.Base;

namespace RulesEngine.Rules
{
    /// <summary>
    /// Length is the fewest characters allowed; null counts as empty.
    /// </summary>
    public class StringMinimumLengthRule<T> : IValidationRule<T>
    {
        public string ValidationMessage { get; set; }

        public int Length { get; set; }

        public bool Check(T value)
        {
            var text = value?.ToString() ?? string.Empty;
            return text.Length >= Length;
        }
    }
}
