/*
 * Backs a modal page where the user gives a reason for signing up, exposing the prompt text, the
 * title and the reason itself as bindable properties. Both the back and the save commands
 * broadcast the current reason through MessagingCenter before they navigate, so subscribers get
 * the latest text whichever way the user leaves. Saving pops the modal directly. If saving fails,
 * the error is reported to App Center and the user chooses between closing the page and opening a
 * contact page.
 */
using Microsoft.AppCenter.Crashes;
using ZenlaNor.Views;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ZenlaNor.ViewModels.Account
{
    public class SignupReasonViewModel : BaseViewModel
    {

        #region Private Variables
        private Command _backCommand;
        private Command _saveCommand;
        private string _signupReason;
        private string _signupReasonText;
        private string _signupReasonTitle;
        #endregion

        #region Command Methods

        public Command BackCommand => _backCommand ?? (_backCommand = new Command(async () =>
        {
            // The reason is sent before the base back handling is awaited, so listeners see the
            // edited text even though the save path is skipped.
            MessagingCenter.Send(this, "", SignupReason);
            await BackCommandAssetCommand();
        }));
        public string SignupReasonText
        {
            get { return _signupReasonText; }
            set
            {
                _signupReasonText = value;
                OnPropertyChanged("SignupReasonText");
            }
        }


        public string SignupReasonTitle
        {
            get { return _signupReasonTitle; }
            set
            {
                _signupReasonTitle = value;
                OnPropertyChanged("SignupReasonTitle");
            }
        }

        public string SignupReason
        {
            get { return _signupReason; }
            set
            {
                _signupReason = value;
                OnPropertyChanged("SignupReason");
            }
        }

        public Command SaveCommand => _saveCommand ?? (_saveCommand = new Command(async () =>
        {
            await SaveCommandAssetCommandAsync();
        }));
        private async Task SaveCommandAssetCommandAsync()
        {
            try
            {
                // Sending first means listeners get the reason even if closing the page then
                // throws; either failure lands in the catch below.
                MessagingCenter.Send(this, "", SignupReason);
                await App.Current.MainPage.Navigation.PopModalAsync();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                // The alert's answer picks the way out: true tries to close the modal again, and
                // any other answer opens the contact page as a new modal.
                if (await App.ShowCrashAlert())
                {
                    await App.Current.MainPage.Navigation.PopModalAsync();
                }
                else
                {
                    App.PushModalPage(new ContactUsPage(), new ContactUsViewModel(), true, true);
                }
            }
        }
        #endregion
        #region  Constructors  
        public SignupReasonViewModel(string signupReason):base()
        {
            // The incoming value seeds the editable reason, so leaving without changes sends back
            // exactly what was passed in.
            SignupReason = signupReason;
            SignupReasonText = "What is the main problem you are trying to solve using ZenlaNor?";
            SignupReasonTitle = "Sign-Up Reason";
        }
        #endregion  
    }
}
