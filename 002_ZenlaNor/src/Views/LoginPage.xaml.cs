/*
 * Login page code-behind that, each time it appears, may try to sign in automatically with the
 * saved session credentials and then open either the dashboard or the group punch page as a modal
 * page. OnAppearing decides whether to start that attempt, and CallLoginAsync guards it with the
 * static OneTimeRefresh flag, which the constructor clears, so it runs once per constructed page.
 * The other handlers open the new-company or forgot-password pages, open a tel: URI, clear field
 * error styling on focus, and pass checkbox changes to the view model. Every handler casts
 * Content.BindingContext to LoginViewModel.
 */
using Syncfusion.XForms.TextInputLayout;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using ZenlaNor.ViewModels;
using ZenlaNor.Helpers;
using Microsoft.AppCenter.Analytics;
using Xamarin.Essentials;

namespace ZenlaNor.Views
{
    /// <summary>
    /// Login page.
    /// </summary>
    public partial class LoginPage : LoginPageXaml
    {
        #region Fields

        /// <summary>
        /// Passed on to DashboardViewModel when automatic sign-in leads to the dashboard.
        /// </summary>
        private bool _isFromPushNotification = false;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="LoginPage"/> class.
        /// </summary>
        public LoginPage(bool isFromPushNotification)
        {
            _isFromPushNotification = isFromPushNotification;
            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
            // Clearing the flag lets the next CallLoginAsync run once for this page; that call
            // sets it back to true, so later appearances of the page skip the attempt.
            SettingHelper.OneTimeRefresh = false;
            InitializeComponent();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Called when [new company clicked].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void NewCompanyClicked(object sender, EventArgs e)
        {
            Analytics.TrackEvent("New Company clicked (on Login page)");
            App.PushModalPage(new NewCompanyProfilePage(), new NewCompanyProfileViewModel(), true);
        }

        /// <summary>
        /// Called when [forgot password clicked].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void ForgotPasswordClicked(object sender, EventArgs e)
        {
            Analytics.TrackEvent("Forgot Password clicked (on Login page)");
            App.PushModalPage(new ForgotPasswordPage(), new ForgotPasswordViewModel(false,""), true);
        }

        private void PhoneClicked(object sender, EventArgs e)
        {
            Analytics.TrackEvent("Phone Clicked (on Login page)");
            Launcher.OpenAsync(new Uri("tel:5555550100"));
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // After a logout, the flag is consumed and the loading indicator is cleared without
            // signing in again; otherwise an attempt starts only when a connection is available.
            if (!SettingHelper.IsLogout)
            {
                if (App.IsConnected)
                {
                    // Runs on the UI thread, which its awaits come back to, and is not awaited, so
                    // OnAppearing returns at its first await and any exception from the task is not
                    // observed here.
                    CallLoginAsync();
                }
            }
            else
            {
                SettingHelper.IsLogout = false;
                ((LoginViewModel)this.Content.BindingContext).IsLoading = false;
            }
        }

        public async Task CallLoginAsync()
        {
            // Stops repeated OnAppearing calls, such as after a modal page closes, from
            // authenticating again.
            if (!SettingHelper.OneTimeRefresh)
            {
                LoginViewModel viewModel = (LoginViewModel)this.Content.BindingContext;
                viewModel.IsLoading = true;
                SettingHelper.OneTimeRefresh = true;
                // Null keeps the user on the login page, true opens the dashboard and false opens
                // the group punch page.
                bool? gotoDashboard = null;

                var previousSessionData = SettingHelper.SessionData;
                var previousStateData = SettingHelper.StateData;
                // The attempt is made only when a saved session exists and has a non-blank
                // AccountID.
                if (previousSessionData != null && !string.IsNullOrWhiteSpace(previousSessionData.AccountID))
                {
                    var isAuthenticated = await viewModel.AuthenticationService.AuthenticateAsync(previousSessionData.Email, previousSessionData.Password, true);
                    if (isAuthenticated)
                    {
                        // Group punch needs all three conditions; for example, an fldAdminPID of 0
                        // goes to the dashboard even when GroupPunchOn is true. This reads
                        // AccountAuthData[0], so it relies on authentication having left at least
                        // one entry.
                        if (previousStateData != null && (SettingHelper.AccountAuthData[0].fldAdminPID != 0) && previousStateData.GroupPunchOn)
                        {
                            gotoDashboard = false;
                        }
                        else
                        {
                            gotoDashboard = true;
                        }
                    }
                }
                // Navigation and the IsLoading change are marshalled onto the UI thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (gotoDashboard != null)
                    {
                        if (gotoDashboard.Value)
                        {
                            App.PushModalPage(new DashboardPage(), new DashboardViewModel(_isFromPushNotification, false), true);
                        }
                        else
                        {
                            App.PushModalPage(new GroupPunchPage(), new GroupPunchViewModel(), true);
                        }
                    }
                    // Runs on every path, including failed authentication, so the loading
                    // indicator always stops.
                    viewModel.IsLoading = false;
                });
            }
        }

        /// <summary>
        /// Shows the alert on the current main page and runs the callback, if one is given, only
        /// after the user closes the alert.
        /// </summary>
        public async Task ShowMessage(string message, string title, string buttonText, Action afterHideCallback)
        {
            await Application.Current.MainPage.DisplayAlert(title, message, buttonText);
            afterHideCallback?.Invoke();
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the hardware back press, so the user cannot leave the login
            // page with it.
            return true;
        }

        /// <summary>
        /// Focusing the field clears its error flag and removes the unfocused stroke that marks the
        /// error.
        /// </summary>
        private void SfTextInputLayout_Email_Focused(object sender, FocusEventArgs e)
        {
            Device.BeginInvokeOnMainThread(() => {
                ((LoginViewModel)this.Content.BindingContext).EmailHasError = false;
                this.emailInput.UnfocusedStrokeWidth = 0;
            });
        }

        /// <summary>
        /// Same as the email handler, for the password field.
        /// </summary>
        private void SfTextInputLayout_Password_Focused(object sender, FocusEventArgs e)
        {
            Device.BeginInvokeOnMainThread(() => {
                ((LoginViewModel)this.Content.BindingContext).PasswordHasError = false;
                this.passwordInput.UnfocusedStrokeWidth = 0;
            });
        }
        #endregion     

        private void CheckBox_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only IsChecked changes are forwarded, and the null check skips any events raised
            // before a binding context is set.
            if (e.PropertyName == "IsChecked")
            {
                if (this.Content?.BindingContext != null)
                {
                    ((LoginViewModel)this.Content.BindingContext).RememberCommandAssetCommand();
                }
            }
        }
    }
}
