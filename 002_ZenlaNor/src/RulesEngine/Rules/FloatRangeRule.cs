/*
 * Checks that a text value parses as a float above MinValue and no higher than MaxValue. Blank
 * text passes.
 */
using RulesEngine.Base;
using ZenlaNor.Helpers;

namespace ZenlaNor.RulesEngine.Rules
{
    public class FloatRangeRule<T> : IValidationRule<T>
    {
        public string ValidationMessage { get; set; }

        public int MaxValue { get; set; }

        public int MinValue { get; set; }

        public bool Check(T value)
        {
            string stringValue = value as string;
            // A non-string value gives null from the as-cast, so it passes just as blank text
            // does.
            if (string.IsNullOrWhiteSpace(stringValue))
                return true;

            if (TryConvert.TryParseFloat(stringValue, out float tValue))
            {
                // MinValue is exclusive and MaxValue inclusive. With limits 0 and 10, "0" fails
                // and "10" passes.
                if (tValue <= MinValue)
                {
                    return false;
                }

                return tValue <= MaxValue;
            }

            // Text that is not a float fails.
            return false;
        }
    }
}
