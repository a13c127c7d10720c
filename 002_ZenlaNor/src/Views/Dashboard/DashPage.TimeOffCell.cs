/*
 * Builds the dashboard's time-off list cell: a pill-shaped colored badge holding the type label,
 * then a bold summary and the word "used", laid out in one horizontal row. The bindings give only
 * property paths and set no source, so they resolve against whatever BindingContext the cell gets.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using ZenlaNor.Views.Core;
using ZenlaNor.Interfaces;
using ZenlaNor.ViewModels.Dashboard;
using ZenlaNor.Models;
using ZenlaNor.Controls;

namespace ZenlaNor.Views.Dashboard
{
    public partial class DashPage : DashPageXaml, IContentPageTabView
    {
        /// <summary>
        /// Static and builds new controls on every call, so cells never share views.
        /// </summary>
        private static ViewCell CreateTimeOffCell()
        {
            var typeLabel = new Label
            {
                FontFamily = "proximanova-bold",
                TextColor = Color.White,
                FontSize = 11,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            typeLabel.SetBinding(Label.TextProperty, "PTOTypeLabel");

            // The fixed 50×25 size does not grow with longer type text. A radius of 12, about half
            // the height, rounds the ends into a pill.
            var typeBadge = new Frame
            {
                VerticalOptions = LayoutOptions.Center,
                HasShadow = false,
                CornerRadius = 12f,
                HorizontalOptions = LayoutOptions.Center,
                WidthRequest = 50,
                HeightRequest = 25,
                Margin = new Thickness(0, 0, 5, 0),
                Padding = new Thickness(0),
                Content = typeLabel
            };
            // The white label text depends on this bound color for contrast.
            typeBadge.SetBinding(VisualElement.BackgroundColorProperty, "PTOTypeColor");

            var summaryLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                FontSize = 12,
                FontFamily = "proximanova-bold",
                TextColor = Color.Black,
                Margin = new Thickness(0, 0, 2, 0)
            };
            summaryLabel.SetBinding(Label.TextProperty, "DisplaySummary");

            // Fixed text, not bound.
            var usedLabel = new Label
            {
                Text = "used",
                FontSize = 11,
                VerticalOptions = LayoutOptions.Center
            };

            // With Spacing 0, the gaps come only from margins: 5 after the badge and 2 after the
            // summary.
            var row = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                Padding = new Thickness(0, 0, 0, 0)
            };
            row.Children.Add(typeBadge);
            row.Children.Add(summaryLabel);
            row.Children.Add(usedLabel);

            return new ViewCell { View = row };
        }
    }

    /// <summary>
    /// Closes the generic base page over DashViewModel, so DashPage derives from a non-generic
    /// type.
    /// </summary>
    public abstract class DashPageXaml : ModelBoundContentPage<DashViewModel>
    {

    }
}
