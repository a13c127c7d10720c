using RulesEngine.Base;

namespace ZenlaNor.ViewModels
{
    /// <summary>
    /// The sign-up page's view model: the "setup my business" flow of SignupLoginViewModel plus the reason the
    /// user gives on SignupReasonPage.
    /// </summary>
    public class SignOnViewModel : SignupLoginViewModel
    {
        public SignOnViewModel() : base(false, isCreateAccount: true)
        {
        }

        public ValidatableObject<string> SignupReason { get; } = new ValidatableObject<string>();
    }
}
