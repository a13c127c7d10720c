/*
 * Defines string constants whose values equal their own names, so a code can be compared or logged
 * as plain text without any lookup table.
 */
namespace SELLATIX.Base
{
    public static class AdpRunErrorCodes
    {
        public const string BAD_STATE = "BAD_STATE";
        public const string BAD_TOKEN = "BAD_TOKEN";
        public const string BAD_USER_PROFILE = "BAD_USER_PROFILE";
        public const string BAD_SUBSCRIPTION = "BAD_SUBSCRIPTION";
        public const string EMPLOYEE_NOT_ALLOWED = "EMPLOYEE_NOT_ALLOWED";
        public const string NO_MATCHING_USER = "NO_MATCHING_USER";
        public const string CANCELLED_SUBSCRIPTION = "CANCELLED_SUBSCRIPTION";
    }
}
