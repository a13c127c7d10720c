using RulesEngine.Base;

namespace RulesEngine.Rules
{
    /// <summary>
    /// Length is the most characters allowed; null counts as empty and passes.
    /// </summary>
    public class StringLengthRule<T> : IValidationRule<T>
    {
        public string ValidationMessage { get; set; }

        public int Length { get; set; }

        public bool Check(T value)
        {
            var text = value?.ToString() ?? string.Empty;
            return text.Length <= Length;
        }
    }
}
