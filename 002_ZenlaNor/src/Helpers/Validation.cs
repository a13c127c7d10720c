/*
 * Loosely checks phone numbers by keeping only digits and plus signs, then requiring at least ten
 * characters that parse as a long.
 */
namespace ZenlaNor.Helpers
{
    public static class Validation
    {
        public static bool IsValidatePhoneNumber(string mobilePhoneNumber)
        {
            if (string.IsNullOrWhiteSpace(mobilePhoneNumber))
                return false;

            return IsValidPhone(StripToNumbers(mobilePhoneNumber));
        }

        private static string StripToNumbers(string phoneNumberWithChars)
        {
            if (string.IsNullOrWhiteSpace(phoneNumberWithChars))
                return "";
            string retVal = "";
            foreach (char c in phoneNumberWithChars.ToCharArray())
            {
                // Spaces, dashes and brackets are dropped, so "(555) 123-4567" becomes
                // "5551234567", which passes with exactly ten digits.
                if (char.IsDigit(c) || c == '+')
                    retVal += c.ToString();
            }
            return retVal;
        }

        /// <summary>
        /// long.TryParse accepts one leading plus, so "+15551234567" passes. A plus anywhere else,
        /// or more than 19 digits, fails the parse and returns false.
        /// </summary>
        private static bool IsValidPhone(string phone)
        {

            // at least ten digits
            if (phone.Length < 10)
                return false;
            // test for non numbers
            if (long.TryParse(phone, out long y))
            {
                // reject negative numbers
                if (y < 0)
                    return false;
            }
            else
                return false;
            // passes basic validation
            return true;
        }
    }
}
