/*
 * Backs both the forgot-password and reset-password pages with one view model whose mode is fixed
 * at construction. In forgot mode the email is validated, and ForgotCommand sends it to the
 * forgot-password service and shows the reply text in an alert. In reset mode the constructor
 * starts verifying the link's token, filling PasswordResetResponse and IsResetTokenVerified.
 * ResetCommand then validates the new password, checks it against the confirmation, resets it and
 * signs in. Both flows share validatableEntries and errors, which AddValidations fills for the
 * current mode and Validate reads back.
 */
using Microsoft.AppCenter.Crashes;
using ZenlaNor.Helpers;
using ZenlaNor.Interfaces;
using ZenlaNor.Services;
using ZenlaNor.Views;
using Plugin.Controls.ExtendedEntry.Enumerations;
using RulesEngine.Base;
using RulesEngine.Rules;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ZenlaNor.ViewModels
{
    /// <summary>
    /// ViewModel for the forgot and reset password pages.
    /// </summary>
    public partial class ForgotPasswordViewModel : BaseViewModel
    {
        #region Properties
        /// <summary>
        /// Resolved from DependencyService in the constructor; only ForgotPasswordApiCall uses it.
        /// </summary>
        private readonly IFogotPassword _forgotPasswordService;
        /// <summary>
        /// Used for the token check, the password reset and the sign-in that follows it.
        /// </summary>
        public readonly IAuthentication _authenticationService;
        private Command _forgotCommand;
        private ValidatableObject<string> _email;
        private ExtendedEntryState _emailRequired;
        private Command _backCommand;
        private Command _resetCommand;
        /// <summary>
        /// Token from the reset link, sent unchanged to the verification call.
        /// </summary>
        private string _resetToken;
        /// <summary>
        /// Decides which rules AddValidations installs, so it has to be set before that call runs.
        /// </summary>
        private bool isResetPage = false;
        /// <summary>
        /// Becomes true only when the server reports the token as valid. It stays false for an
        /// invalid token or a failed check.
        /// </summary>
        private bool _isResetTokenVerified = false;

        private ValidatableObject<string> _newPassword;
        private ValidatableObject<string> _confirmPassword;

        public Command BackCommand
        {
            get => _backCommand ?? (_backCommand = new Command(async () => await BackCommandAssetCommand()));
        }

        public Command ForgotCommand
        {
            get => _forgotCommand ?? (_forgotCommand = new Command(async () => await ForgotCommandAssetCommand()));
        }

        public Command ResetCommand
        {
            get => _resetCommand ?? (_resetCommand = new Command(async () => await ResetPassword()));
        }
        public string ResetToken
        {
            get => _resetToken;
            set
            {
                _resetToken = value;
                OnPropertyChanged(nameof(ResetToken));
            }
        }

        public ValidatableObject<string> Email
        {
            get => _email;
            set
            {
                _email = value;
                OnPropertyChanged(nameof(Email));
            }
        }
        public ExtendedEntryState EmailRequired
        {
            get => _emailRequired;
            set
            {
                _emailRequired = value;
                OnPropertyChanged(nameof(EmailRequired));
            }
        }

        public bool IsResetPage
        {
            get
            {
                return isResetPage;
            }
            set
            {
                isResetPage = value;
                OnPropertyChanged(nameof(IsResetPage));
            }
        }

        public bool IsResetTokenVerified
        {
            get { return _isResetTokenVerified; }
            set
            {
                _isResetTokenVerified = value;
                OnPropertyChanged(nameof(IsResetTokenVerified));
            }
        }

        public ValidatableObject<string> NewPassword
        {
            get => _newPassword;
            set
            {
                _newPassword = value;
                OnPropertyChanged(nameof(NewPassword));
            }
        }

        public ValidatableObject<string> ConfirmPassword
        {
            get => _confirmPassword;
            set
            {
                _confirmPassword = value;
                OnPropertyChanged(nameof(ConfirmPassword));
            }
        }

        /// <summary>
        /// Filled by VerifyPasswordResetCode. ResetPassword passes the whole object back to the
        /// reset call and reads its EmailAddress, so it must be populated before ResetCommand runs.
        /// </summary>
        public PasswordResetResponse PasswordResetResponse { get; set; }
        #endregion

        #region Constructor
        /// <summary>
        /// When isFromResetVerificationLink is false, resetToken is ignored and the page works in
        /// forgot mode.
        /// </summary>
        public ForgotPasswordViewModel(bool isFromResetVerificationLink = false, string resetToken = "") : base()
        {
            _forgotPasswordService = DependencyService.Get<IFogotPassword>();
            _authenticationService = DependencyService.Get<IAuthentication>();

            _newPassword = new ValidatableObject<string>();
            _confirmPassword = new ValidatableObject<string>();

            // IsResetPage is set before AddValidations is called below, so the password rules are
            // installed instead of the email rules.
            if(isFromResetVerificationLink == true)
            {
                IsResetPage = true;
                ResetToken = resetToken;

                // The returned task is not awaited. The constructor finishes while verification is
                // still running, and its results arrive later through property change
                // notifications.
                VerifyPasswordResetCode();
            }

            // The email object is created in both modes, so Email is not null for bindings even
            // though reset mode registers no rules on it.
            this._email = new ValidatableObject<string>();

            AddValidations();
        }
        #endregion

        /// <summary>
        /// Each mode registers exactly one entry for Validate: the new password in reset mode and
        /// the email otherwise. ConfirmPassword gets no rules here; ResetPassword compares it to
        /// NewPassword directly.
        /// </summary>
        private void AddValidations()
        {
            if(IsResetPage == true)
            {
                // Clearing the password rules first stops them from being added twice if this
                // method runs again.
                _newPassword.Validations.Clear();
                _newPassword.Validations.Add(new IsNotNullOrEmptyRule<string>() { ValidationMessage = "Password is required." });
                this._newPassword.Validations.Add(new PasswordStrengthRule<string> { ValidationMessage = "Password must be 6-15 characters and contain at least one uppercase letter, one lowercase letter, and one number." });

                validatableEntries.Clear();
                errors.Clear();
                validatableEntries.Add(_newPassword);

                return;
            }
            
            this._email.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "Email is required." });
            this._email.Validations.Add(new EmailRule<string> { ValidationMessage = "Valid email address required." });

            validatableEntries.Clear();
            errors.Clear();
            validatableEntries.Add(_email);
        }

        /// <summary>
        /// Holds at most one message per invalid entry, the first from that entry's Errors, in the
        /// order of validatableEntries.
        /// </summary>
        readonly List<string> errors = new List<string>();
        readonly List<ValidatableObject<string>> validatableEntries = new List<ValidatableObject<string>>();

        /// <summary>
        /// Returns false for null, empty or whitespace input without touching the regex. Any other
        /// input is matched against the shared CommonData.EmailRegex.
        /// </summary>
        public bool ValidateEmail(string email)
        {
            if (string.IsNullOrWhiteSpace(email))
                return false;

            return Helpers.CommonData.EmailRegex.IsMatch(email);
        }

        /// <summary>
        /// Every entry is validated, not just those up to the first failure, so errors gets a
        /// message from each invalid entry. The return value then checks IsValid on all entries
        /// after their Validate calls.
        /// </summary>
        public bool Validate()
        {
            errors.Clear();

            foreach (var entry in validatableEntries)
            {
                if (!entry.Validate())
                {
                    errors.Add(entry.Errors.FirstOrDefault());
                }
            }

            return !validatableEntries.Any(a => !a.IsValid);
        }

        private async Task ForgotCommandAssetCommand()
        {
            try
            {
                if (App.IsConnected == true)
                {
                    if (Validate() == false)
                    {
                        // Messages are told apart by the case-sensitive substring "Valid". Typing
                        // "abc" passes the required rule and fails only the format rule, giving
                        // "Valid email address required.", which is shown alone. A message without
                        // that substring, such as "Email is required.", gets the missed-fields
                        // lead-in.
                        if (errors[0].Contains("Valid"))
                        {
                            await
                                Xamarin.Forms.Application.Current.MainPage.DisplayAlert("", string.Format("{0}",
                                    String.Join("\n", errors)), "Ok");
                        }
                        else
                        {
                            await
                                Xamarin.Forms.Application.Current.MainPage.DisplayAlert("", string.Format("{0}\n\n{1}", "Looks like you missed one or more required fields.", String.Join("\n", errors)), "Ok");
                        }

                        return;
                    }

                    // Loading is raised and the command's state refreshed before the network call,
                    // so the page can show progress meanwhile.
                    IsLoading = true;
                    ForgotCommand.ChangeCanExecute();

                    await ForgotPasswordApiCall();

                    IsBusy = false;
                    ForgotCommand.ChangeCanExecute();
                }
                else
                {
                    // When offline, no validation runs and only the connection alert is shown.
                    IsLoading = false;

                    await App.ShowNetworkConnectionAlert();
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                //Page shows Crash Alert with two button. If user select OK: dismiss/go backto previous page. If user select Cancel; Move to contact page
                if (await App.ShowCrashAlert() == true)
                {
                    await Xamarin.Forms.Application.Current.MainPage.Navigation.PopModalAsync();
                }
                else
                {
                    App.PushModalPage(new ContactUsPage(), new ContactUsViewModel(), removePreviousPage: true);
                }
            }
            finally
            {
                // Runs on every path, including the early return after a failed validation.
                IsLoading = false;
            }
        }

        private async Task ResetPassword()
        {
            try
            {
                if (App.IsConnected)
                {
                    if (!Validate())
                    {
                        // Only the first error picks the layout. The password rules' messages lack
                        // "Valid", so in reset mode this normally takes the missed-fields branch.
                        if (errors[0].Contains("Valid"))
                        {
                            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("", $"{string.Join("\n", errors)}", "Ok");
                        }
                        else
                        {
                            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("", $"{"Looks like you missed one or more required fields."}\n\n{string.Join("\n", errors)}", "Ok");
                        }

                        return;
                    }

                    // A plain string comparison, so any difference, including letter case, counts
                    // as a mismatch. This is the only check ConfirmPassword gets.
                    if (NewPassword.Value != ConfirmPassword.Value)
                    {
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("", "The new password and confirm password fields must match. Please re-enter your new password and confirm it by typing it again.", "Ok");

                        return;
                    }

                    IsLoading = true;

                    // When the reset call returns false, nothing further happens here and no
                    // message is shown.
                    bool isPasswordChanged = await _authenticationService.ResetPassword(PasswordResetResponse, NewPassword.Value);

                    if (isPasswordChanged)
                    {
                        // Signs in at once with the email held in the verification response and
                        // the new password. A MultiAccountSelect result gets neither an alert nor
                        // navigation here.
                        var response = await _authenticationService.AuthenticateAsync(PasswordResetResponse.EmailAddress, NewPassword.Value, false, 0L, true, true);

                        //Login Successfully
                        if (response.LoginResult == LoginResult.LoginSuccessful)
                        {
                            // The email is remembered and the logged-in flags are set before the
                            // dashboard replaces the current page.
                            SettingHelper.RememberEmail = PasswordResetResponse.EmailAddress;

                            SettingHelper.UserHasLoggedIn = "True";
                            SettingHelper.IsLogout = false;

                            App.PushModalPage(new DashboardPage(), new DashboardViewModel(), removePreviousPage: true);
                        }
                        else if (response.LoginResult != LoginResult.MultiAccountSelect)
                        {
                            //empName && pass is wrong
                            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("", "Username or password is invalid.", "Ok");
                        }
                    }
                }
                else
                {
                    await App.ShowNetworkConnectionAlert();
                }
            }
            catch (Exception ex)
            {
                // Errors here are only tracked; unlike the forgot flow, no crash alert is offered.
                Crashes.TrackError(ex);
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// A null response counts as a failed request, so an alert is shown and the modal page is
        /// closed. A non-null response with an invalid token leaves IsResetTokenVerified false
        /// without any message.
        /// </summary>
        private async Task VerifyPasswordResetCode()
        {
            try
            {
                IsLoading = true;

                PasswordResetResponse = await _authenticationService.VerifyPasswordResetCode(ResetToken);

                if (PasswordResetResponse != null)
                {
                    if (PasswordResetResponse.IsResetTokenValid == true)
                    {
                        IsResetTokenVerified = true;
                    }   
                }
                else
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("", "An error occured. Please try again later.", "Ok");
                    await Xamarin.Forms.Application.Current.MainPage.Navigation.PopModalAsync();
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            finally { IsLoading = false; }
        }

        /// <summary>
        /// The service's returned string is shown as the alert text as it stands. Loading is
        /// cleared before the alert, so no busy state shows while it is open.
        /// </summary>
        private async Task ForgotPasswordApiCall()
        {
            try
            {
                string forgotPasswordResponse = await _forgotPasswordService.ForgotPasswordAsync(Email.Value);

                IsLoading = false;
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("", forgotPasswordResponse, "Ok");

            }
            catch (Exception ex)
            {
                // Uses the same crash-alert choice as ForgotCommandAssetCommand. Since it is
                // caught here, that caller's own catch does not see it.
                Crashes.TrackError(ex);
                //Page shows Crash Alert with two button. If user select OK: dismiss/go backto previous page. If user select Cancel; Move to contact page
                if (await App.ShowCrashAlert() == true)
                {
                    await Xamarin.Forms.Application.Current.MainPage.Navigation.PopModalAsync();
                }
                else
                {
                    App.PushModalPage(new ContactUsPage(), new ContactUsViewModel(), removePreviousPage: true);
                }
            }
            finally
            {
                IsLoading = false;
            }
        }
    }
}
