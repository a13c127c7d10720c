/*
 * Builds the data template for chips on the signup and login page. Each item becomes a fixed-size
 * bordered box holding one centered, bold label. Its text, colors and corner radius are bound to
 * the item's properties, and only the border fill comes from a resource.
 */
namespace ZenlaNor.Views {
    using Syncfusion.XForms.Border;
    using Xamarin.Forms;

    public partial class SignupLoginPage : SignupLoginPageXaml {
        private DataTemplate CreateChipTemplate() {
            // The factory runs once per realized item, so each chip gets its own view tree.
            return new DataTemplate(() => {
                var chipBorder = new SfBorder {
                    BorderWidth = 1d,
                    HeightRequest = 40d,
                    WidthRequest = 75d,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Center
                };

                object originalPrimary;
                // Page resources win; application resources are the fallback. One of them must
                // hold a Color under this key, or the cast to Color fails.
                if (!Resources.TryGetValue("OriginalPrimary", out originalPrimary))
                    Application.Current.Resources.TryGetValue("OriginalPrimary", out originalPrimary);
                chipBorder.BackgroundColor = (Color)originalPrimary;
                // These bindings resolve against each item's BindingContext.
                chipBorder.SetBinding(SfBorder.CornerRadiusProperty, "ChipCornerRadius");
                chipBorder.SetBinding(SfBorder.BorderColorProperty, "ChipBorderColor");

                var chipContent = new StackLayout {
                    Spacing = 0d,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                // The stack's bound color paints over the border's resource fill inside the
                // border.
                chipContent.SetBinding(VisualElement.BackgroundColorProperty, "BackgroundColor");

                var chipLabel = new Label {
                    FontSize = 14d,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    FontFamily = "proximanova-bold",
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center
                };
                chipLabel.SetBinding(Label.TextProperty, "Text");
                chipLabel.SetBinding(Label.TextColorProperty, "TextColor");

                chipContent.Children.Add(chipLabel);
                chipBorder.Content = chipContent;
                return chipBorder;
            });
        }
    }
}
