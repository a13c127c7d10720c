/*
 * Shared code behind of the person settings pages. When a page appears, it draws the view model's
 * merged roles as one coloured label each. It then subscribes to two view model events: a later
 * OtherRolesLoaded draws the list if it was not drawn yet, and EmailValidationFailed scrolls the
 * page to the top. OnDisappearing removes both handlers. FloatingEntry_TextChanged, used by the
 * pages' entries, sets IsEdited when the user really changes a field.
 */
using System;
using Xamarin.Forms;
using ZenlaNor.Helpers;
using ZenlaNor.ViewModels;

namespace ZenlaNor.Views
{
    /// <summary>
    /// The code behind that the administrator, manager and employee settings pages share: the list of
    /// merged roles, the scroll to the top when the e-mail is refused, and marking the form as edited.
    /// </summary>
    /// <typeparam name="TViewModel">The page's view model</typeparam>
    public abstract class PersonSettingPage<TViewModel> : Core.ModelBoundContentPage<TViewModel> where TViewModel : PersonSettingViewModel
    {
        /// <summary>
        /// Set once the roles list has been drawn and never cleared, so later OnAppearing calls or
        /// OtherRolesLoaded events do not rebuild it.
        /// </summary>
        private bool _isOtherRolesLoaded;

        /// <summary>
        /// The page's scroll view, scrolled to the top when the e-mail is refused.
        /// </summary>
        protected abstract ScrollView PersonScrollView { get; }

        /// <summary>
        /// The page's list of the roles merged with this person.
        /// </summary>
        protected abstract StackLayout OtherRolesBeingUpdated { get; }

        /// <summary>
        /// Draws first so that roles already loaded show at once. Subscribing here and
        /// unsubscribing in OnDisappearing keeps one handler per visit instead of adding another
        /// each time the page reappears.
        /// </summary>
        protected override void OnAppearing()
        {
            DisplayOtherRolesBeingUpdated();

            var viewModel = (TViewModel)Content.BindingContext;
            viewModel.EmailValidationFailed += ViewModel_EmailValidationFailed;
            viewModel.OtherRolesLoaded += ViewModel_OtherRolesLoaded;

            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            var viewModel = (TViewModel)Content.BindingContext;
            viewModel.EmailValidationFailed -= ViewModel_EmailValidationFailed;
            viewModel.OtherRolesLoaded -= ViewModel_OtherRolesLoaded;

            base.OnDisappearing();
        }

        private void ViewModel_OtherRolesLoaded(object sender, EventArgs e)
        {
            DisplayOtherRolesBeingUpdated();
        }

        /// <summary>
        /// Returns at once when there are no merged roles or the list is already drawn. Otherwise
        /// the labels are built on the main thread, the only place a layout's children may be
        /// changed.
        /// </summary>
        private void DisplayOtherRolesBeingUpdated()
        {
            var viewModel = (TViewModel)Content.BindingContext;

            if (viewModel.OtherRoles.Count <= 0 || _isOtherRolesLoaded)
                return;

            Device.BeginInvokeOnMainThread(() =>
            {
                _isOtherRolesLoaded = true;
                // Removes whatever the layout holds before adding one label per role.
                OtherRolesBeingUpdated.Children.Clear();

                foreach (var item in viewModel.OtherRoles)
                {
                    // Create formatted string with mixed colors
                    var formattedText = new FormattedString();

                    // Each role becomes one label made of spans. A cross-account role with a blank
                    // company name reads "• Name (Role at another company)", and a same-account
                    // role reads "• Name (Role)". Only the name and the role are bold, and the
                    // role's colour comes from CommonData.GetRoleColor.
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

                    if (item.IsCrossAccount)
                    {
                        // A null, empty or whitespace company name falls back to the generic
                        // wording.
                        var companyName = !string.IsNullOrWhiteSpace(item.CompanyName) ?
                            item.CompanyName :
                            "another company";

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
                            Text = $")",
                            TextColor = Color.FromHex("#856404")
                        });
                    }

                    var userLabel = new Label
                    {
                        FormattedText = formattedText,
                        Padding = new Thickness(5, 0, 0, 0)
                    };

                    OtherRolesBeingUpdated.Children.Add(userLabel);
                }
            });
        }

        private void ViewModel_EmailValidationFailed(object sender, EventArgs e)
        {
            // Scrolls to the top with animation on the main thread; the scroll task is not
            // awaited, so the handler returns before the scroll ends.
            Device.BeginInvokeOnMainThread(() =>
            {
                PersonScrollView.ScrollToAsync(0, 0, true);
            });
        }

        /// <summary>
        /// In edit mode, a change whose old text is null does not count, so the first fill of an
        /// empty entry from the loaded record leaves IsEdited false, while later typing sets it.
        /// For a new person, any change where the old and new text differ sets it. IsEdited is only
        /// ever set to true here.
        /// </summary>
        protected void FloatingEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            var viewModel = (TViewModel)Content.BindingContext;
            if (viewModel.IsEditMode)
            {
                if (e.OldTextValue != null)
                    viewModel.IsEdited = true;
            }
            else
            {
                if (e.OldTextValue != e.NewTextValue)
                    viewModel.IsEdited = true;
            }
        }
    }
}
