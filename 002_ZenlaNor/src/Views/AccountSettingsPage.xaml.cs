/*
 * Runs the account settings page: while the page is visible it listens to two view model events,
 * draws the other roles as rich-text labels, scrolls to the top when email validation fails, and
 * marks the account as edited when a field's text changes from an earlier value. Each handler
 * reads the view model from Content.BindingContext, so that binding must be set before the page
 * appears. The subscriptions made in OnAppearing are removed in OnDisappearing, so returning to
 * the page does not add the handlers twice.
 */
using ZenlaNor.Extensions;
using ZenlaNor.Helpers;
using ZenlaNor.ViewModels;
using Syncfusion.SfBusyIndicator.XForms;
using Syncfusion.XForms.TextInputLayout;
using System;
using Xamarin.Forms;

namespace ZenlaNor.Views
{
    /// <summary>
    /// Page to show the account settings
    /// </summary>
    public partial class AccountSettingsPage : AccountSettingsPageXaml
    {
        /// <summary>
        /// Set once the role labels are built; after that every call draws nothing, so each page
        /// instance draws the list at most once.
        /// </summary>
        private bool _isOtherRolesLoaded = false;

        public AccountSettingsPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            // Draws right away in case the roles loaded before the page appeared; the
            // OtherRolesLoaded event covers roles that arrive later.
            DisplayOtherRolesBeingUpdated();
            var viewModel = (AccountSettingsViewModel)Content.BindingContext;
            viewModel.EmailValidationFailed += ViewModel_EmailValidationFailed;
            viewModel.OtherRolesLoaded += ViewModel_OtherRolesLoaded;
            base.OnAppearing();
        }

        private void ViewModel_OtherRolesLoaded(object sender, EventArgs e)
        {
            DisplayOtherRolesBeingUpdated();
        }

        protected override void OnDisappearing()
        {
            var viewModel = (AccountSettingsViewModel)Content.BindingContext;
            viewModel.EmailValidationFailed -= ViewModel_EmailValidationFailed;
            viewModel.OtherRolesLoaded -= ViewModel_OtherRolesLoaded;
            base.OnDisappearing();
        }

        private void DisplayOtherRolesBeingUpdated()
        {
            var viewModel = (AccountSettingsViewModel)Content.BindingContext;
            // With an empty list the flag stays false, so a later load can still draw the roles.
            if (viewModel.OtherRoles.Count > 0 && !_isOtherRolesLoaded)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    _isOtherRolesLoaded = true;
                    // Removes any labels already in the container, so it holds only the rows added
                    // in this pass.
                    otherRolesBeingUpdated.Children.Clear();
                    foreach (var item in viewModel.OtherRoles)
                    {
                        var formattedString = new FormattedString();
                        // For example, user Sam with role Admin gives "• Sam (Admin at another
                        // company)" when cross-account with a blank company name, and "• Sam
                        // (Admin)" when not cross-account.
                        if (item.IsCrossAccount)
                        {
                            var companyText = string.IsNullOrWhiteSpace(item.CompanyName) ? "another company" : item.CompanyName;
                            formattedString.Spans.Add(new Span { Text = "• ", TextColor = Color.FromHex("#856404") });
                            formattedString.Spans.Add(new Span { Text = item.UserName, TextColor = Color.FromHex("#363636"), FontFamily = "proximanova-bold" });
                            formattedString.Spans.Add(new Span { Text = " (", TextColor = Color.FromHex("#856404") });
                            // The role colour comes from CommonData.GetRoleColor, keyed by the
                            // role text, so the same role always gets the same colour.
                            formattedString.Spans.Add(new Span { Text = item.RoleText, TextColor = CommonData.GetRoleColor(item.RoleText), FontFamily = "proximanova-bold" });
                            formattedString.Spans.Add(new Span { Text = $" at {companyText})", TextColor = Color.FromHex("#856404") });
                        }
                        else
                        {
                            formattedString.Spans.Add(new Span { Text = "• ", TextColor = Color.FromHex("#856404") });
                            formattedString.Spans.Add(new Span { Text = item.UserName, TextColor = Color.FromHex("#363636"), FontFamily = "proximanova-bold" });
                            formattedString.Spans.Add(new Span { Text = " (", TextColor = Color.FromHex("#856404") });
                            formattedString.Spans.Add(new Span { Text = item.RoleText, TextColor = CommonData.GetRoleColor(item.RoleText), FontFamily = "proximanova-bold" });
                            formattedString.Spans.Add(new Span { Text = ")", TextColor = Color.FromHex("#856404") });
                        }
                        var label = new Label
                        {
                            FormattedText = formattedString,
                            Padding = new Thickness(5, 0, 0, 0),
                        };
                        otherRolesBeingUpdated.Children.Add(label);
                    }
                });
            }
        }

        private void ViewModel_EmailValidationFailed(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // Passed to the main thread because scrolling touches the UI; the returned task is
                // not awaited.
                accountScrollView.ScrollToAsync(0, 0, true);
            });
        }

        private void FloatingEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            var viewModel = (AccountSettingsViewModel)Content.BindingContext;
            // OldTextValue is null when text is first assigned, such as by the initial binding, so
            // that first fill does not mark the account as edited.
            if (e.OldTextValue != null)
            {
                viewModel.IsAccountEdit = true;
            }
        }
    }
}
