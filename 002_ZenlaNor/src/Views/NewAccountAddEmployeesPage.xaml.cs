/*
 * Code-behind for a form page that adds employees and shows a list of other roles the entered
 * users already hold. The view model is fetched in OnAppearing, and its three events are
 * subscribed there and unsubscribed in OnDisappearing. The role list is drawn as formatted labels,
 * either at once or when the view model raises OtherRolesLoaded. Typing in the four fields clears
 * that field's error state and switches the save button text between "Done" and "Save & Done".
 */
using ZenlaNor.Helpers;
using ZenlaNor.Models.Entities;
using ZenlaNor.ViewModels;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenlaNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewAccountAddEmployeesPage : NewAccountAddEmployeesPageXaml
    {
        /// <summary>
        /// Assigned only in OnAppearing, so it is null until the page first appears.
        /// </summary>
        private NewAccountAddEmployeesViewModel _viewModel;
        /// <summary>
        /// Set once the role list has been drawn, so later calls and events leave the list as it is
        /// for this page instance.
        /// </summary>
        private bool _isOtherRolesLoaded;

        public NewAccountAddEmployeesPage(bool isAddingFromEmployeeList = false)
        {
            InitializeComponent();
            BindingContext = new NewAccountAddEmployeesViewModel(isAddingFromEmployeeList);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Read through the content, which inherits the page's binding context unless the XAML
            // sets its own.
            _viewModel = (NewAccountAddEmployeesViewModel)Content.BindingContext;

            // Called before subscribing so that roles loaded before the page appeared are still
            // shown; the OtherRolesLoaded handler covers roles that arrive later.
            DisplayOtherRolesBeingUpdated();
            _viewModel.EmailValidationFailed += ViewModel_EmailValidationFailed;
            _viewModel.OtherRolesLoaded += ViewModel_OtherRolesLoaded;
            _viewModel.SaveAndNextClicked += _viewModel_SaveAndNextClicked;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Removing the same handlers that OnAppearing added keeps a page that reappears from
            // having each handler attached twice.
            _viewModel.EmailValidationFailed -= ViewModel_EmailValidationFailed;
            _viewModel.OtherRolesLoaded -= ViewModel_OtherRolesLoaded;
            _viewModel.SaveAndNextClicked -= _viewModel_SaveAndNextClicked;
        }

        private void _viewModel_SaveAndNextClicked(object sender, EventArgs e)
        {
            // Returns the form to its top with the cursor in the first name field, ready for the
            // next employee; the scroll is started but not awaited.
            empScrollView.ScrollToAsync(0, 0, true);
            firstName.Focus();
        }

        private void ViewModel_EmailValidationFailed(object sender, EventArgs e)
        {
            // Marshalled to the UI thread because the event may be raised from a background
            // thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                empScrollView.ScrollToAsync(0, 0, true);
            });
        }

        private void ViewModel_OtherRolesLoaded(object sender, EventArgs e)
        {
            DisplayOtherRolesBeingUpdated();
        }

        private void DisplayOtherRolesBeingUpdated()
        {
            // Does nothing when there are no roles to show or the list is already drawn.
            if (_viewModel.OtherRoles.Count <= 0 || _isOtherRolesLoaded)
            {
                return;
            }

            Device.BeginInvokeOnMainThread(() =>
            {
                // The flag is set inside the queued action, so it becomes true only when the
                // drawing runs on the UI thread.
                _isOtherRolesLoaded = true;
                otherRolesBeingUpdated.Children.Clear();

                foreach (OtherRoleItem otherRole in _viewModel.OtherRoles)
                {
                    FormattedString formattedString = new FormattedString();

                    if (otherRole.IsCrossAccount)
                    {
                        // A blank or missing company name falls back to the generic text, giving
                        // for example "(Manager at another company)".
                        string companyName = string.IsNullOrWhiteSpace(otherRole.CompanyName) ? "another company" : otherRole.CompanyName;

                        formattedString.Spans.Add(new Span { Text = "• ", TextColor = Color.FromHex("#856404") });
                        formattedString.Spans.Add(new Span { Text = otherRole.UserName, TextColor = Color.FromHex("#363636"), FontFamily = "proximanova-bold" });
                        formattedString.Spans.Add(new Span { Text = " (", TextColor = Color.FromHex("#856404") });
                        formattedString.Spans.Add(new Span { Text = otherRole.RoleText, TextColor = CommonData.GetRoleColor(otherRole.RoleText), FontFamily = "proximanova-bold" });
                        formattedString.Spans.Add(new Span { Text = " at " + companyName + ")", TextColor = Color.FromHex("#856404") });
                    }
                    else
                    {
                        formattedString.Spans.Add(new Span { Text = "• ", TextColor = Color.FromHex("#856404") });
                        formattedString.Spans.Add(new Span { Text = otherRole.UserName, TextColor = Color.FromHex("#363636"), FontFamily = "proximanova-bold" });
                        formattedString.Spans.Add(new Span { Text = " (", TextColor = Color.FromHex("#856404") });
                        formattedString.Spans.Add(new Span { Text = otherRole.RoleText, TextColor = CommonData.GetRoleColor(otherRole.RoleText), FontFamily = "proximanova-bold" });
                        // Same bullet, name and role as the cross-account case, but without the
                        // company suffix.
                        formattedString.Spans.Add(new Span { Text = ")", TextColor = Color.FromHex("#856404") });
                    }

                    // Each role becomes one indented label whose spans carry the text and colours
                    // built above.
                    Label roleBadge = new Label
                    {
                        FormattedText = formattedString,
                        Padding = new Thickness(5, 0, 0, 0)
                    };
                    otherRolesBeingUpdated.Children.Add(roleBadge);
                }
            });
        }

        /// <summary>
        /// Disabled back button.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }

        /// <summary>
        /// Gets invoked when While enter the firstname.
        /// </summary>
        private void FirstName_TextChanged(object sender, EventArgs e)
        {
            // Text events can fire before OnAppearing has set _viewModel, for example while the
            // XAML is being loaded.
            if (_viewModel == null)
                return;

            // Typing clears any earlier error on this field before the button text is recomputed.
            _viewModel.FirstName.IsValid = true;
            UpdateSaveButtonStatus();
        }

        /// <summary>
        /// Gets invoked when While enter the lastname.
        /// </summary>
        private void LastName_TextChanged(object sender, EventArgs e)
        {
            if (_viewModel == null)
                return;

            _viewModel.LastName.IsValid = true;
            UpdateSaveButtonStatus();
        }

        /// <summary>
        /// Gets invoked when While enter the email.
        /// </summary>
        private void Email_TextChanged(object sender, EventArgs e)
        {
            if (_viewModel == null)
                return;

            _viewModel.Email.IsValid = true;
            UpdateSaveButtonStatus();
        }

        /// <summary>
        /// Gets invoked when While enter the password.
        /// </summary>
        private void Password_TextChanged(object sender, EventArgs e)
        {
            if (_viewModel == null)
                return;

            _viewModel.Password.IsValid = true;
            UpdateSaveButtonStatus();
        }

        /// <summary>
        /// Updates the save button text depending on whether any field is filled in.
        /// </summary>
        private void UpdateSaveButtonStatus()
        {
            // Only when all four fields are blank does the button read "Done"; if just the email
            // has text, it reads "Save & Done".
            if (string.IsNullOrWhiteSpace(_viewModel.FirstName.Value)
                && string.IsNullOrWhiteSpace(_viewModel.LastName.Value)
                && string.IsNullOrWhiteSpace(_viewModel.Email.Value)
                && string.IsNullOrWhiteSpace(_viewModel.Password.Value))
            {
                saveAndDoneButton.Text = "Done";
            }
            else
            {
                saveAndDoneButton.Text = "Save & Done";
            }
        }
    }
}
