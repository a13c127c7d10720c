using System;
using Syncfusion.SfBusyIndicator.XForms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Linq;
using ZenlaNor.ViewModels;
using ZenlaNor.Models;
using Syncfusion.ListView.XForms;
using ZenlaNor.Helpers;
using ZenlaNor.Models.Entities;
namespace ZenlaNor.Views
{
    public partial class EmployeeSettingsPage : EmployeeSettingsPageXaml
    {
        /// <summary>
        /// Set once on the main thread when the list is first filled and never reset, so the
        /// other-roles list is built at most once per page instance, even across later OnAppearing
        /// calls or OtherRolesLoaded events.
        /// </summary>
        private bool _isOtherRolesLoaded;

        public EmployeeSettingsPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            // Covers roles the view model already loaded before this page subscribed to
            // OtherRolesLoaded below.
            DisplayOtherRolesBeingUpdated();

            var viewModel = (EmployeeSettingsViewModel)Content.BindingContext;
            // The handlers are attached on every appearance and detached in OnDisappearing, so the
            // view model never holds more than one subscription from this page at a time.
            viewModel.EmailValidationFailed += ViewModel_EmailValidationFailed;
            viewModel.OtherRolesLoaded += ViewModel_OtherRolesLoaded;

            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            var viewModel = (EmployeeSettingsViewModel)Content.BindingContext;
            viewModel.EmailValidationFailed -= ViewModel_EmailValidationFailed;
            viewModel.OtherRolesLoaded -= ViewModel_OtherRolesLoaded;

            base.OnDisappearing();
        }

        private void ViewModel_OtherRolesLoaded(object sender, EventArgs e)
        {
            DisplayOtherRolesBeingUpdated();
        }

        private void DisplayOtherRolesBeingUpdated()
        {
            var viewModel = (EmployeeSettingsViewModel)Content.BindingContext;

            // Returns when there are no roles yet; the OtherRolesLoaded handler calls this again
            // once the roles arrive, so whichever of the two runs first with data builds the list.
            if (viewModel.OtherRoles.Count <= 0 || _isOtherRolesLoaded)
                return;

            Device.BeginInvokeOnMainThread(() =>
            {
                // The flag is set inside the queued action, not before it, so two calls made
                // before the action runs can both queue a build; the Clear below keeps the second
                // from duplicating labels.
                _isOtherRolesLoaded = true;
                otherRolesBeingUpdated.Children.Clear();

                foreach (var item in viewModel.OtherRoles)
                {
                    // Create formatted string with mixed colors
                    var formattedText = new FormattedString();

                    // Cross-account roles end with " at {company}", falling back to "another
                    // company" when the name is blank; otherwise the entry ends right after the
                    // role.
                    if (item.IsCrossAccount)
                    {
                        var companyName = !string.IsNullOrWhiteSpace(item.CompanyName) ?
                            item.CompanyName :
                            "another company";

                        formattedText.Spans.Add(new Span
                        {
                            Text = "• ",
                            TextColor = Color.FromHex("#856404")
                        });

                        formattedText.Spans.Add(new Span
                        {
                            Text = $"{item.UserName}",
                            TextColor = Color.FromHex("#363636"),
                            FontFamily = "proximanova-bold"
                        });

                        formattedText.Spans.Add(new Span
                        {
                            Text = $" (",
                            TextColor = Color.FromHex("#856404")
                        });

                        formattedText.Spans.Add(new Span
                        {
                            Text = $"{item.RoleText}",
                            TextColor = CommonData.GetRoleColor(item.RoleText),
                            FontFamily = "proximanova-bold"
                        });

                        formattedText.Spans.Add(new Span
                        {
                            Text = $" at {companyName})",
                            TextColor = Color.FromHex("#856404")
                        });
                    }
                    else
                    {
                        formattedText.Spans.Add(new Span
                        {
                            Text = "• ",
                            TextColor = Color.FromHex("#856404")
                        });

                        formattedText.Spans.Add(new Span
                        {
                            Text = $"{item.UserName}",
                            TextColor = Color.FromHex("#363636"),
                            FontFamily = "proximanova-bold"
                        });

                        formattedText.Spans.Add(new Span
                        {
                            Text = $" (",
                            TextColor = Color.FromHex("#856404")
                        });

                        formattedText.Spans.Add(new Span
                        {
                            Text = $"{item.RoleText}",
                            TextColor = CommonData.GetRoleColor(item.RoleText),
                            FontFamily = "proximanova-bold"
                        });

                        formattedText.Spans.Add(new Span
                        {
                            Text = $")",
                            TextColor = Color.FromHex("#856404")
                        });
                    }

                    var userLabel = new Label
                    {
                        FormattedText = formattedText,
                        Padding = new Thickness(5, 0, 0, 0)
                    };

                    otherRolesBeingUpdated.Children.Add(userLabel);
                }
            });
        }

        private void ViewModel_EmailValidationFailed(object sender, EventArgs e)
        {
            // The event may be raised off the UI thread, so the scroll is marshalled to the main
            // thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                employeeScrollView.ScrollToAsync(0, 0, true);
            });
        }
        void FloatingEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            var viewModel = (EmployeeSettingsViewModel)Content.BindingContext;
            if (viewModel.IsEditMode)
            {
                // In edit mode the first TextChanged carries a null old value while the binding
                // fills the field with the stored data; skipping it keeps loading from marking the
                // form as edited.
                if (e.OldTextValue != null)
                    viewModel.IsEmployeeEdit = true;
            }
            else
            {
                // Outside edit mode any real change of text counts as an edit, including the first
                // one typed into an empty field.
                if (e.OldTextValue != e.NewTextValue)
                    viewModel.IsEmployeeEdit = true;
            }
        }

        private void Permission_SelectedIndexChanged(object sender, EventArgs e)
        {
            var viewModel = (EmployeeSettingsViewModel)Content.BindingContext;
            // Filling the picker from the loaded record is not an edit.
            if (viewModel != null && !viewModel.IsLoading)
                viewModel.IsEmployeeEdit = true;
        }
    }
}
