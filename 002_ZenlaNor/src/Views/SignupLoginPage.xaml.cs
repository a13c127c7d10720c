/*
 * Code-behind for the signup and login page: it hides the navigation bar, gives the survey chip
 * lists their templates in code and resets the static one-time login flag, so that a new page can
 * again try an automatic login. When the page is used as a login page, OnAppearing logs in again
 * with the stored session through CallLoginAsync and then opens either the dashboard or the group
 * punch page. The page subscribes to view model events when it appears and unsubscribes when it
 * disappears. The remaining handlers restyle the selected survey chips, copy combo box picks into
 * the view model, open links and toggle the password complexity hint.
 */
using ZenlaNor.Helpers;
using ZenlaNor.Interfaces;
using ZenlaNor.Services;
using ZenlaNor.ViewModels;
using Syncfusion.Buttons.XForms;
using Syncfusion.ListView.XForms;
using Syncfusion.SfNavigationDrawer.XForms;
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenlaNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignupLoginPage : SignupLoginPageXaml
    {
        /// <summary>
        /// Only used when the automatic login opens the dashboard, where it is handed to
        /// DashboardViewModel.
        /// </summary>
        readonly bool _isFromPushNotification;
        /// <summary>
        /// When false, OnAppearing neither tries the stored-session login nor touches
        /// SettingHelper.IsLogout.
        /// </summary>
        readonly bool _isLoginPage;
        /// <summary>
        /// Set the first time the other-roles list is built, so later OtherRolesLoaded events on
        /// this page instance don't rebuild it.
        /// </summary>
        bool _isOtherRolesLoaded;

        /// <summary>
        /// isLoginPage decides whether OnAppearing tries to log in with the stored session.
        /// isFromPushNotification is passed on to the dashboard view model.
        /// </summary>
        public SignupLoginPage(bool isFromPushNotification = false, bool isLoginPage = false)
        {

            _isFromPushNotification = isFromPushNotification;
            _isLoginPage = isLoginPage;

            NavigationPage.SetHasNavigationBar(this, false);

            // CallLoginAsync sets this static flag to true before it authenticates, so re-login
            // happens at most once until another SignupLoginPage is constructed and clears it
            // again.
            SettingHelper.OneTimeRefresh = false;

            InitializeComponent();

            // Set after InitializeComponent because the named controls exist only after it; the
            // app purpose selector gets the tall chip style.
            appPurposeSelector.ItemTemplate = CreateTallChipTemplate();
            // The chained assignment gives all three lists the same template instance.
            empCountListView.ItemTemplate = workTypeListView.ItemTemplate = hearAboutUsListView.ItemTemplate = CreateChipTemplate();

            // Only affects iOS, where content is kept inside the safe area insets.
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(this, true);
        }

        protected override bool OnBackButtonPressed()
        {
            // The view model's back command decides what happens; the cast relies on the page
            // content's BindingContext being a SignupLoginViewModel.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await (this.Content.BindingContext as SignupLoginViewModel).BackCommandAssetCommand();
            });
            // Returning true consumes the hardware back press, so the platform's default pop does
            // not run alongside the view model's command.
            return true;
        }

        private void ForgotPasswordClicked(object sender, EventArgs e)
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Forgot Password clicked (on Login page)");
            // Pushed modally with its own view model, using the same two trailing flags as the
            // dashboard and group punch pushes below.
            App.PushModalPage(new ForgotPasswordPage(), new ForgotPasswordViewModel(false, ""), true, true);
        }

        private void PhoneClicked(object sender, EventArgs e)
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Phone Clicked (on Login page)");
            // The returned task is not awaited, so the handler returns without waiting for the
            // dialer to open.
            Launcher.OpenAsync(new Uri("tel:5555550100"));
        }

        private void PrivacyPolicyClicked(object sender, EventArgs e)
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Privacy Policy (on Login page)");
            // Like the phone and terms handlers, it logs an analytics event first and then hands
            // the URI to the system launcher without awaiting it.
            Launcher.OpenAsync(new Uri("https://www.shiftapp.example/privacy-policy.aspx"));
        }

        private void TermsClicked(object sender, EventArgs e)
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Terms Clicked (on Login page)");
            Launcher.OpenAsync(new Uri("https://www.shiftapp.example/terms-of-service.aspx"));
        }

        private void ViewModel_EmailValidationFailed(object sender, EventArgs e)
        {
            // The scroll is a UI call, so it is marshalled to the main thread no matter which
            // thread raised the event; it animates back to the top-left origin.
            Device.BeginInvokeOnMainThread(() =>
            {
                pageScrollView.ScrollToAsync(0, 0, true);
            });
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            try
            {
                // The rotation service is platform-specific; the null-conditional covers platforms
                // with no registration, and any exception is swallowed so the page still appears.
                DependencyService.Get<IRotationSettingService>()?.EnableRotation();
            }
            catch (Exception) { }

            SignupLoginViewModel viewModel = (SignupLoginViewModel)this.Content.BindingContext;

            // Three outcomes on a login page: with no pending logout and a connection it tries
            // automatic login; with no connection it does nothing and IsLoading is left as it is;
            // after a logout it clears the flag and stops the loading indicator.
            if (_isLoginPage)
            {
                if (!SettingHelper.IsLogout)
                {
                    if (App.IsConnected)
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            // Authentication runs on the UI thread, which its awaits come back to,
                            // so CallLoginAsync touches the page and view model only there.
                            await CallLoginAsync();
                        });
                    }
                }
                else
                {
                    // Clearing the flag means the logout suppresses automatic login only once; the
                    // next appearance of a new login page can sign in again.
                    SettingHelper.IsLogout = false;
                    viewModel.IsLoading = false;
                }
            }

            // Subscribing on every appearance is balanced by the unsubscribes in OnDisappearing,
            // so handlers don't pile up when the page appears repeatedly.
            viewModel.EmailValidationFailed += ViewModel_EmailValidationFailed;
            viewModel.OtherRolesLoaded += ViewModel_OtherRolesLoaded;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            SignupLoginViewModel vm = (SignupLoginViewModel)this.Content.BindingContext;
            vm.EmailValidationFailed -= ViewModel_EmailValidationFailed;
            vm.OtherRolesLoaded -= ViewModel_OtherRolesLoaded;
        }

        public async Task CallLoginAsync()
        {
            // Guard on the static flag: after the first call it returns at once, with no loading
            // indicator or navigation.
            if (!SettingHelper.OneTimeRefresh)
            {
                SignupLoginViewModel viewModel = ((SignupLoginViewModel)this.Content.BindingContext);
                viewModel.IsLoading = true;
                // Set before the await, so a second call made while authentication is still
                // running returns at the guard.
                SettingHelper.OneTimeRefresh = true;

                // Tri-state result: null stays on this page (no usable session or failed
                // authentication), true opens the dashboard, false opens the group punch page.
                bool? gotoDashboard = null;
                // Login again.
                SessionData session = SettingHelper.SessionData;
                StateData previousStateData = SettingHelper.StateData;
                // A session with a blank AccountID counts as no session, and gotoDashboard stays
                // null.
                if (session != null && !string.IsNullOrWhiteSpace(session.AccountID))
                {
                    if (await viewModel.AuthenticationService.AuthenticateAsync(session.Email, session.Password, true))
                    {
                        // Go to group page if coming from Group Punch started by admin and page is turned on.
                        if (previousStateData != null && SettingHelper.AccountAuthData[0].fldAdminPID != 0 && previousStateData.GroupPunchOn)
                            gotoDashboard = false;
                        else
                            gotoDashboard = true;
                    }
                }

                // Navigation and IsLoading changes touch the UI, so they are marshalled onto the
                // main thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    // When authentication did not succeed, nothing is pushed and only the loading
                    // indicator is cleared.
                    if (gotoDashboard != null)
                    {
                        if (gotoDashboard == true)
                        {
                            SettingHelper.UserHasLoggedIn = "True";
                            App.PushModalPage(new DashboardPage(), new DashboardViewModel(_isFromPushNotification, false), true, true);
                        }
                        else
                        {
                            SettingHelper.UserHasLoggedIn = "True";
                            App.PushModalPage(new GroupPunchPage(), new GroupPunchViewModel(), true, true);
                        }
                    }
                    // Runs in every outcome, after any modal push, inside the same main-thread
                    // callback.
                    viewModel.IsLoading = false;
                });
            }
        }

        private void ViewModel_OtherRolesLoaded(object sender, EventArgs e)
        {
            DisplayOtherRolesBeingUpdated();
        }

        private void DisplayOtherRolesBeingUpdated()
        {
            SignupLoginViewModel viewModel = ((SignupLoginViewModel)this.Content.BindingContext);
            // With an empty OtherRoles list, or when the list is already built, the container
            // keeps its current children.
            if (viewModel.OtherRoles.Count > 0 && !_isOtherRolesLoaded)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    _isOtherRolesLoaded = true;

                    // Cleared first so the container shows exactly the roles from this build.
                    otherRolesBeingUpdated.Children.Clear();

                    foreach (var item in viewModel.OtherRoles)
                    {
                        var formattedString = new FormattedString();

                        // Both branches build the same bullet, name, opening parenthesis and role
                        // spans; only the closing span differs. Example: UserName "u1", RoleText
                        // "Admin", CompanyName blank gives "• u1 (Admin at another company)"; the
                        // same role that is not cross-account gives "• u1 (Admin)".
                        if (item.IsCrossAccount)
                        {
                            string checkCompanyName = string.IsNullOrWhiteSpace(item.CompanyName) ? "another company" : item.CompanyName;

                            formattedString.Spans.Add(new Span
                            {
                                Text = "• ",
                                TextColor = Color.FromHex("#856404")
                            });

                            formattedString.Spans.Add(new Span
                            {
                                Text = item.UserName,
                                TextColor = Color.FromHex("#363636"),
                                FontFamily = "proximanova-bold"
                            });

                            formattedString.Spans.Add(new Span
                            {
                                Text = " (",
                                TextColor = Color.FromHex("#856404")
                            });

                            // The role text is coloured by CommonData.GetRoleColor, looked up from
                            // the role text itself.
                            formattedString.Spans.Add(new Span
                            {
                                Text = item.RoleText,
                                TextColor = CommonData.GetRoleColor(item.RoleText),
                                FontFamily = "proximanova-bold"
                            });

                            formattedString.Spans.Add(new Span
                            {
                                Text = $" at {checkCompanyName})",
                                TextColor = Color.FromHex("#856404"),
                            });
                        }
                        else
                        {
                            formattedString.Spans.Add(new Span
                            {
                                Text = "• ",
                                TextColor = Color.FromHex("#856404")
                            });

                            formattedString.Spans.Add(new Span
                            {
                                Text = item.UserName,
                                TextColor = Color.FromHex("#363636"),
                                FontFamily = "proximanova-bold"
                            });

                            formattedString.Spans.Add(new Span
                            {
                                Text = " (",
                                TextColor = Color.FromHex("#856404")
                            });

                            formattedString.Spans.Add(new Span
                            {
                                Text = item.RoleText,
                                TextColor = CommonData.GetRoleColor(item.RoleText),
                                FontFamily = "proximanova-bold"
                            });

                            formattedString.Spans.Add(new Span
                            {
                                Text = ")",
                                TextColor = Color.FromHex("#856404"),
                            });
                        }

                        // Each role becomes its own label, indented 5 units on the left.
                        var itemLabel = new Label
                        {
                            FormattedText = formattedString,
                            Padding = new Thickness(5, 0, 0, 0)
                        };

                        otherRolesBeingUpdated.Children.Add(itemLabel);
                    }
                });
            }
        }

        public async Task ShowMessage(string message, string title, string buttonText, Action afterHideCallback)
        {
            // Awaits the alert's dismissal, so the callback runs only after the user closes it; a
            // null callback is skipped.
            await Application.Current.MainPage.DisplayAlert(title, message, buttonText);

            if (afterHideCallback != null)
                afterHideCallback();
        }

        private void CheckBox_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only IsChecked changes count; changes raised while no binding context is set are
            // ignored, so the view model's remember command runs only once it exists.
            if (e.PropertyName == "IsChecked")
            {
                if (Content?.BindingContext != null)
                    (this.Content.BindingContext as SignupLoginViewModel).RememberCommandAssetCommand();
            }
        }

        /// <summary>
        /// Handles the single-choice chip group: the deselected choice goes back to a white
        /// background with primary-coloured text, and the newly selected one gets the inverse.
        /// </summary>
        private void choiceType_SelectionChanging(object sender, Syncfusion.Buttons.XForms.SfChip.SelectionChangingEventArgs e)
        {
            try
            {
                // The try surrounds only the dispatch; the lambda runs later on the main thread,
                // outside it.
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (e.RemovedItem != null)
                    {
                        SignupSurveyChoice removedReason = (SignupSurveyChoice)e.RemovedItem;
                        removedReason.IsSelected = false;
                        removedReason.BackgroundColor = Color.White;
                        removedReason.TextColor = (Color)Application.Current.Resources["OriginalPrimary"];
                    }

                    if (e.AddedItem != null)
                    {
                        SignupSurveyChoice addedReason = (SignupSurveyChoice)e.AddedItem;
                        addedReason.IsSelected = true;
                        addedReason.BackgroundColor = (Color)Application.Current.Resources["OriginalPrimary"];
                        addedReason.TextColor = Color.White;
                    }
                });
            }
            catch (Exception) { }
        }

        /// <summary>
        /// List-view counterpart of the chip handler; it also sets the border colour and handles
        /// only the first removed and first added item.
        /// </summary>
        private void answer_SelectionChanging(object sender, Syncfusion.ListView.XForms.ItemSelectionChangingEventArgs e)
        {
            try
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (e.RemovedItems != null)
                    {
                        SignupSurveyChoice removedReason = (SignupSurveyChoice)e.RemovedItems.FirstOrDefault();
                        if (removedReason != null)
                        {
                            removedReason.IsSelected = false;
                            removedReason.BackgroundColor = Color.White;
                            removedReason.TextColor = (Color)Application.Current.Resources["OriginalPrimary"];
                            removedReason.ChipBorderColor = Color.LightGray;
                        }
                    }

                    if (e.AddedItems != null)
                    {
                        SignupSurveyChoice addedReason = (SignupSurveyChoice)e.AddedItems.FirstOrDefault();
                        if (addedReason != null)
                        {
                            addedReason.IsSelected = true;
                            addedReason.BackgroundColor = (Color)Application.Current.Resources["OriginalPrimary"];
                            addedReason.TextColor = Color.White;
                            addedReason.ChipBorderColor = (Color)Application.Current.Resources["OriginalPrimary"];

                            SignupLoginViewModel viewModel = ((SignupLoginViewModel)this.Content.BindingContext);
                            // Extra effects depend on which list raised the event: "Other" in the
                            // hear-about-us list shows the free-text field, and the app purpose
                            // values "Business" and "Personal" turn employee tracking on and off.
                            if (hearAboutUsListView.Equals(sender) && addedReason.Text == "Other")
                            {
                                viewModel.IsHearAboutUsOtherVisible = true;
                            }

                            if (appPurposeSelector.Equals(sender) && addedReason.BackendValue == "Business")
                            {
                                viewModel.IsEmployeeTrackingSelected = true;
                            }

                            if (appPurposeSelector.Equals(sender) && addedReason.BackendValue == "Personal")
                            {
                                viewModel.IsEmployeeTrackingSelected = false;
                            }
                        }
                    }
                });
            }
            catch (Exception) { }
        }

        private void PayrollProvider_SelectionChanged(object sender, Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            try
            {
                SignupLoginViewModel viewModel = ((SignupLoginViewModel)this.Content.BindingContext);
                // When the combo value is not a PayrollProvider (for example null), the view
                // model's value is left unchanged.
                ViewModels.PayrollProvider payrollProvider = e.Value as ViewModels.PayrollProvider;

                if (viewModel != null && payrollProvider != null)
                {
                    // Only the provider's Name is stored in the view model, not the object itself.
                    viewModel.PayrollProvider.Value = payrollProvider.Name;
                }
            }
            catch (Exception) { }
        }

        private void Industry_SelectionChanged(object sender, Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            try
            {
                SignupLoginViewModel viewModel = ((SignupLoginViewModel)this.Content.BindingContext);
                // Same pattern as the payroll provider handler: only a non-null Industry's Name is
                // copied into the view model.
                ViewModels.Industry industry = e.Value as ViewModels.Industry;

                if (viewModel != null && industry != null)
                {
                    viewModel.Industry.Value = industry.Name;
                }
            }
            catch (Exception) { }
        }

        private void Entry_Focused(object sender, FocusEventArgs e)
        {
            // The complexity hint is visible only while the entry wired to these two handlers has
            // focus.
            passwordComplexity.IsVisible = true;
        }

        private void Entry_Unfocused(object sender, FocusEventArgs e)
        {
            passwordComplexity.IsVisible = false;
        }
    }
}
