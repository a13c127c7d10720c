/*
 * Runs the login form. It marks empty email or password fields with error flags and a stroke
 * width, calls AuthenticateAsync, and on success stores the remember-me choice and navigates to
 * the root. When the user belongs to several accounts, a popup lets them pick one, and its
 * callback runs the login again with the chosen account id. IsBusy keeps a second login from
 * starting while one is in progress.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using ZenlaNor.Helpers;
using ZenlaNor.Interfaces;
using ZenlaNor.Views;
using ZenlaNor.Views.Popups;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace ZenlaNor.ViewModels
{
    /// <summary>
    /// The old login page's view model (LoginPage): email, password, remember-me, and the login itself.
    /// </summary>
    public class LoginViewModel : BaseViewModel
    {
        private string _email;
        private string _password;
        private bool _emailHasError;
        private bool _passwordHasError;
        private double _emailUnfocusedStrokeWidth;
        private double _passwordUnfocusedStrokeWidth;
        private bool _isRememberMeChecked;

        /// <summary>
        /// Resolved once in the constructor and used for every login attempt.
        /// </summary>
        public IAuthentication AuthenticationService;

        Command _logInCommand;
        /// <summary>
        /// The command always starts with selectedAccountId 0; only the account popup passes a real
        /// id.
        /// </summary>
        public Command LogInCommand => _logInCommand ?? (_logInCommand = new Command(async () => await LogInCommandAssetCommand()));

        public string Email { get => _email; set { _email = value; OnPropertyChanged(); } }

        public string Password { get => _password; set { _password = value; OnPropertyChanged(); } }

        public bool EmailHasError { get => _emailHasError; set { _emailHasError = value; OnPropertyChanged(); } }

        public bool PasswordHasError { get => _passwordHasError; set { _passwordHasError = value; OnPropertyChanged(); } }

        public double EmailUnfocusedStrokeWidth { get => _emailUnfocusedStrokeWidth; set { _emailUnfocusedStrokeWidth = value; OnPropertyChanged(); } }

        public double PasswordUnfocusedStrokeWidth { get => _passwordUnfocusedStrokeWidth; set { _passwordUnfocusedStrokeWidth = value; OnPropertyChanged(); } }

        public bool IsRememberMeChecked { get => _isRememberMeChecked; set { _isRememberMeChecked = value; OnPropertyChanged(); } }

        public LoginViewModel() : base()
        {
            AuthenticationService = DependencyService.Get<IAuthentication>();

            // The remembered email is restored only when the stored flag is exactly
            // "RememberMeOn".
            if (SettingHelper.RememberMe == "RememberMeOn")
            {
                IsRememberMeChecked = true;
                Email = SettingHelper.RememberEmail;
            }
        }

        /// <summary>
        /// Called only after a successful login, so a failed attempt never overwrites the stored
        /// choice. Unchecking stores "" as the email.
        /// </summary>
        public void RememberCommandAssetCommand()
        {
            SettingHelper.RememberMe = IsRememberMeChecked ? "RememberMeOn" : "RememberMeOff";
            SettingHelper.RememberEmail = IsRememberMeChecked ? Email : "";
        }

        /// <summary>
        /// selectedAccountId 0 means no account has been chosen yet; the argument after it is true
        /// only in that case.
        /// </summary>
        async Task LogInCommandAssetCommand(long selectedAccountId = 0)
        {
            try
            {
                EmailHasError = string.IsNullOrWhiteSpace(Email);
                PasswordHasError = string.IsNullOrWhiteSpace(Password);
                // A width of 1 outlines a field in error, and 0 removes the outline.
                EmailUnfocusedStrokeWidth = EmailHasError ? 1 : 0;
                PasswordUnfocusedStrokeWidth = PasswordHasError ? 1 : 0;
                // The busy check comes after the error flags, so empty fields are still marked
                // while a login is running.
                if (EmailHasError || PasswordHasError || IsBusy)
                {
                    return;
                }
                if (!App.IsConnected)
                {
                    await App.ShowNetworkConnectionAlert();
                    return;
                }

                IsBusy = true;
                IsLoading = true;
                var result = await AuthenticationService.AuthenticateAsync(Email, Password, false, selectedAccountId, selectedAccountId == 0, true);
                IsLoading = false;
                if (result.LoginResult == LoginResult.LoginSuccessful)
                {
                    RememberCommandAssetCommand();
                    SettingHelper.UserHasLoggedIn = "True";
                    App.GoToRoot(false);
                }
                else if (result.LoginResult == LoginResult.MultiAccountSelect)
                {
                    // The outer call's finally block has already run by the time the user picks an
                    // account, so the callback resets IsBusy itself before calling the login
                    // again.
                    await PopupNavigation.Instance.PushAsync(new MultiAccountPopup(result.UserAccounts, async () =>
                    {
                        IsBusy = false;
                        // A missing or non-numeric stored id parses to 0, so the retry behaves
                        // like a login with no account selected.
                        long.TryParse(SettingHelper.SelectedAccountId, out var accountId);
                        await LogInCommandAssetCommand(accountId);
                    }));
                }
                else
                {
                    // Both fields are marked in error because the result does not say which one
                    // was wrong.
                    EmailHasError = PasswordHasError = true;
                    await Application.Current.MainPage.DisplayAlert("", "Username or password is invalid.", "Ok");
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                // The contact page opens only when the crash alert returns false.
                if (!await App.ShowCrashAlert())
                {
                    App.PushModalPage(new ContactUsPage(), new ContactUsViewModel());
                }
            }
            finally
            {
                IsBusy = false;
                IsLoading = false;
            }
        }
    }
}
