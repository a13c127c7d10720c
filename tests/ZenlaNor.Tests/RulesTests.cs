/*
 * Pins down the behaviour of the validation rules, ValidatableObject's error list, TryConvert's
 * parsing and fallbacks, and DateUtil's text formatting through fixed inputs and expected outputs.
 * Passes wraps one rule in a fresh ValidatableObject, so each assertion judges that rule alone.
 * The remaining tests use the helpers directly.
 */
using System;
using RulesEngine.Base;
using RulesEngine.Rules;
using Xunit;
using ZenlaNor.Helpers;
using ZenlaNor.RulesEngine.Rules;

namespace ZenlaNor.Tests
{
    public class RulesTests
    {
        /// <summary>
        /// Returns the result of Validate for a field holding only this rule.
        /// </summary>
        private static bool Passes<T>(IValidationRule<T> rule, T value)
        {
            var field = new ValidatableObject<T> { Value = value };
            field.Validations.Add(rule);
            return field.Validate();
        }

        [Fact]
        public void ValidationRulesPassAndFail()
        {
            Assert.True(Passes(new IsNotNullOrEmptyRule<string>(), "x"));
            // A string of spaces counts as empty, not just null or "".
            Assert.False(Passes(new IsNotNullOrEmptyRule<string>(), "  "));
            Assert.False(Passes(new IsNotNullOrEmptyRule<string>(), null));

            // Leading and trailing spaces around an address are accepted.
            Assert.True(Passes(new EmailRule<string>(), " ann@corp.example "));
            Assert.False(Passes(new EmailRule<string>(), "ann@"));
            Assert.False(Passes(new EmailRule<string>(), ""));

            Assert.True(Passes(new PhoneRule<string>(), "(555) 123-4567"));
            // An empty phone passes while an empty e-mail fails, so this rule only checks values
            // that are present.
            Assert.True(Passes(new PhoneRule<string>(), ""));
            Assert.False(Passes(new PhoneRule<string>(), "555-1234"));

            Assert.True(Passes(new PasswordStrengthRule<string>(), "Secret12"));
            Assert.False(Passes(new PasswordStrengthRule<string>(), "secret12"));
            // "Sh0rt" has an uppercase letter and a digit but only five characters, so length
            // alone fails it.
            Assert.False(Passes(new PasswordStrengthRule<string>(), "Sh0rt"));

            // Length acts as a maximum here: three characters pass and four fail.
            Assert.True(Passes(new StringLengthRule<string> { Length = 3 }, "abc"));
            Assert.False(Passes(new StringLengthRule<string> { Length = 3 }, "abcd"));
            Assert.True(Passes(new StringMinimumLengthRule<string> { Length = 3 }, "abc"));
            Assert.False(Passes(new StringMinimumLengthRule<string> { Length = 3 }, null));

            Assert.True(Passes(new FloatRangeRule<string> { MinValue = 0, MaxValue = 10 }, "10"));
            // 10 passes but 0 fails with the same range, so the upper bound is inclusive and the
            // lower bound is not.
            Assert.False(Passes(new FloatRangeRule<string> { MinValue = 0, MaxValue = 10 }, "0"));
            Assert.False(Passes(new FloatRangeRule<string> { MinValue = 0, MaxValue = 10 }, "abc"));
            // Non-numeric text fails, but an empty string passes as an absent value.
            Assert.True(Passes(new FloatRangeRule<string> { MinValue = 0, MaxValue = 10 }, ""));
        }

        [Fact]
        public void ValidatableObjectKeepsTheMessagesOfFailedRules()
        {
            var email = new ValidatableObject<string> { Value = "" };
            email.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "required" });
            email.Validations.Add(new EmailRule<string> { ValidationMessage = "bad e-mail" });
            // IsValid is still true before Validate runs, so it reflects the last validation
            // rather than the current value.
            Assert.True(email.IsValid);
            Assert.False(email.Validate());
            // Every failed rule adds its message, in the order the rules were added.
            Assert.Equal(new[] { "required", "bad e-mail" }, email.Errors);
            email.Value = "ann@corp.example";
            // A passing run clears the messages left by the earlier failure.
            Assert.True(email.Validate());
            Assert.Empty(email.Errors);
        }

        [Fact]
        public void TryConvertReadsCommasAndFallsBackToDefaults()
        {
            // A comma is read as the decimal separator, but "1,234.5" is rejected, so a comma is
            // not taken as a thousands separator.
            Assert.True(TryConvert.TryParseFloat("3,5", out var f));
            Assert.Equal(3.5f, f);
            Assert.False(TryConvert.TryParseFloat("1,234.5", out _));
            Assert.Equal(2.25, TryConvert.ToDouble("2,25"));
            Assert.Equal(-1, TryConvert.ToDouble("x", -1));
            Assert.Equal(7.5m, TryConvert.ToDecimal("7,5"));
            // "3.5" does not parse as an integer, so the given default 4 comes back.
            Assert.Equal(4, TryConvert.ToInt32("3.5", 4));
            Assert.Equal(12L, "12".ToInt64());
            Assert.Equal(new DateTime(2024, 3, 1), TryConvert.ToDateTime("nope", new DateTime(2024, 3, 1)));
        }

        [Fact]
        public void DateUtilFormatsSpansAndPunchTimes()
        {
            var start = new DateTime(2024, 3, 4, 9, 0, 0);
            // 8.75 hours splits into 8 whole hours and 45 minutes.
            Assert.Equal("8 hrs 45 min", DateUtil.GetTimeDifferenceString(start, start.AddHours(8.75)));
            // An end time before the start gives an empty string.
            Assert.Equal("", DateUtil.GetTimeDifferenceString(start, start.AddMinutes(-5)));
            Assert.Equal("Monday", DateUtil.GetFullDayFromDate("2024-03-04"));
            Assert.Equal("--", DateUtil.GetPunchInOutTimeInfo("", null));
            Assert.Equal("IN:9:00 AM Out:5:00 PM", DateUtil.GetPunchInOutTimeInfo("9:00 AM", "5:00 PM"));
            // An in-time with a date part and no out-time also gives "--".
            Assert.Equal("--", DateUtil.GetPunchInOutTimeInfo("1/1/2024 12:00 AM", null));
        }
    }
}
