/*
 * Values fall into three runs, 0 to 4 for account states, 10 and 11 for trial states and 20 to 22
 * for card states, each run counting up from its explicit start.
 */
namespace ZenlaNor.Helpers
{
    public enum AuthorizationStatus
    {
        Unknown,
        TrialActive,
        AccountActive,
        AccountSuspended,
        AccountCanceled,

        TrialExpiring = 10,
        TrialExpired,

        CreditCardExpiring = 20,
        CreditCardExpired,
        CreditCardDeclined
    }
}
