/*
 * Three sign-in outcomes numbered 0 to 2, with LoginSuccessful as the default.
 */
namespace ZenlaNor.Helpers
{
    public enum LoginResult
    {
        LoginSuccessful,
        InvalidUserNamePassword,
        MultiAccountSelect
    }
}
