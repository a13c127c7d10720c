/*
 * Builds, in code, the item templates for a dashboard page's department-hours cells and rating
 * chips, and copies a rating chosen in a picker into the dashboard view model. Each template binds
 * its views to property names on the item it is given, so items must expose those names. The chip
 * border's fill comes from a color resource looked up first on the page, then on the application.
 */
using ZenlaNor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZenlaNor.Interfaces;
using ZenlaNor.Models;
using Syncfusion.SfChart.XForms;
using Syncfusion.SfBusyIndicator.XForms;
using Syncfusion.XForms.Border;
using ZenlaNor.Services;
namespace ZenlaNor.Views.Dashboard
{
    public partial class DashPage : DashPageXaml, IContentPageTabView
    {
        // The rating picker stands in for the chip group: a pick is handled like a chip selection.
        private void NPSPicker_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // The tab holds this page's content, not the page, so the view model is the picker's.
            collapsedSection.IsVisible = true;
            // Both type tests must pass before NPSScore changes, so another binding context or a
            // null selection leaves the score as it was, though the collapsed section is shown
            // either way.
            if (((Picker)sender).BindingContext is ViewModels.Dashboard.DashViewModel vm && ((Picker)sender).SelectedItem is ViewModels.Popups.NPSChoice choice)
                vm.NPSScore = choice.Rating;
        }

        /// <summary>
        /// The returned template's factory runs once per item and stacks a bold hours value above
        /// its title.
        /// </summary>
        private DataTemplate CreateDepartmentHoursTemplate()
        {
            return new DataTemplate(() =>
            {
                var hoursLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.Center,
                    FontFamily = "proximanova-bold",
                    TextColor = Color.Black,
                    FontSize = 16
                };
                hoursLabel.SetBinding(Label.TextProperty, "Hours");

                var titleLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.Center,
                    FontSize = 14
                };
                titleLabel.SetBinding(Label.TextProperty, "DisplayTitle");

                // Negative spacing pulls the title five units up under the hours so the pair reads
                // as one block.
                return new StackLayout
                {
                    Spacing = -5,
                    Children = { hoursLabel, titleLabel }
                };
            });
        }

        private DataTemplate CreateRatingChipTemplate()
        {
            return new DataTemplate(() =>
            {
                var ratingLabel = new Label
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    FontFamily = "proximanova-bold",
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center
                };
                ratingLabel.SetBinding(Label.TextProperty, "Rating");
                ratingLabel.SetBinding(Label.TextColorProperty, "TextColor");

                var chipContent = new StackLayout
                {
                    Spacing = 0,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Children = { ratingLabel }
                };
                // This per-item category color fills the stack, which sits inside the border whose
                // own background is the OriginalPrimary resource.
                chipContent.SetBinding(VisualElement.BackgroundColorProperty, "NPSCategoryColor");

                var chipBorder = new SfBorder
                {
                    BackgroundColor = FindColorResource("OriginalPrimary"),
                    BorderWidth = 1,
                    HeightRequest = 40,
                    WidthRequest = 75,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    Content = chipContent
                };
                // Shape and outline are bound, so each chip follows its own item's values.
                chipBorder.SetBinding(SfBorder.CornerRadiusProperty, "ChipCornerRadius");
                chipBorder.SetBinding(SfBorder.BorderColorProperty, "ChipBorderColor");

                return chipBorder;
            });
        }

        /// <summary>
        /// Page resources win over application ones; a key found in neither throws from the
        /// application dictionary's indexer, and a non-Color value fails the cast.
        /// </summary>
        private Color FindColorResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out object pageValue))
            {
                return (Color)pageValue;
            }
            return (Color)Application.Current.Resources[key];
        }
    }
}
