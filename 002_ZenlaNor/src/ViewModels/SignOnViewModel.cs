using System;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using RulesEngine.Base;
using Xamarin.Forms;
using ZenlaNor.Interfaces;
using ZenlaNor.ViewModels.Account;
using ZenlaNor.Views.Account;

namespace ZenlaNor.ViewModels
{
    /// <summary>
    /// The sign-up page's view model: the "setup my business" flow of SignupLoginViewModel plus the reason the
    /// user gives on SignupReasonPage.
    /// </summary>
    public class SignOnViewModel : SignupLoginViewModel
    {
        Command _signupReasonCommand;
        public Command SignupReasonCommand => _signupReasonCommand ?? (_signupReasonCommand = new Command(async () => await GoToSignupReasonPage()));

        public SignOnViewModel() : base(false, isCreateAccount: true)
        {
        }

        public ValidatableObject<string> SignupReason { get; } = new ValidatableObject<string>();

        /// <summary>
        /// The survey's choices come from the server once the page is shown.
        /// </summary>
        protected override async Task Initialize()
        {
            SignUpQuestionChoices = await DependencyService.Get<IAppSetting>().GetSignupQuestionChoices();
            InitHowDidYouHearChoices();
            InitPayrollProviders();
            InitIndustries();
        }

        private async Task GoToSignupReasonPage()
        {
            try
            {
                await App.PushModalPageAsync(new SignupReasonPage(), new SignupReasonViewModel(SignupReason.Value), true);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
    }
}
