/*
 * Builds the chip item templates for this page: two DataTemplates that differ only in height, each
 * producing a bordered view. Caption text, text color, inner background, corner radius and border
 * color are bound by name to the item's binding context. The border's own background is read from
 * the page's resources first, then from the application's resources.
 */
namespace ZenlaNor.Views
{
    using ZenlaNor.Extensions;
    using Syncfusion.XForms.Border;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    public partial class SignupLoginPage : SignupLoginPageXaml
    {
        private DataTemplate CreateChipTemplate()
        {
            // The factory runs each time the template is instantiated, so every chip gets its own
            // view tree.
            return new DataTemplate(() => CreateChip(40d));
        }

        private DataTemplate CreateTallChipTemplate()
        {
            return new DataTemplate(() => CreateChip(55d));
        }

        private View CreateChip(double heightRequest)
        {
            var caption = new Label
            {
                FontSize = 14d,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                FontFamily = "proximanova-bold",
                HorizontalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            // Paths resolve against the item's BindingContext, so items must expose Text and
            // TextColor.
            caption.SetBinding(Label.TextProperty, "Text");
            caption.SetBinding(Label.TextColorProperty, "TextColor");

            var content = new StackLayout
            {
                Spacing = 0d,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            // The inner layout fills the border, so this bound color covers the resource
            // background set below.
            content.SetBinding(VisualElement.BackgroundColorProperty, "BackgroundColor");
            content.Children.Add(caption);

            var border = new SfBorder
            {
                BackgroundColor = GetPrimaryColor(),
                BorderWidth = 1d,
                HeightRequest = heightRequest,
                WidthRequest = 75d,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
            border.SetBinding(SfBorder.CornerRadiusProperty, "ChipCornerRadius");
            border.SetBinding(SfBorder.BorderColorProperty, "ChipBorderColor");
            border.Content = content;

            return border;
        }

        private Color GetPrimaryColor()
        {
            object value;
            // The page's own resources win; otherwise the application resources are used, whose
            // indexer throws if the key is absent.
            if (Resources != null && Resources.TryGetValue("OriginalPrimary", out value))
            {
                return (Color)value;
            }

            return (Color)Application.Current.Resources["OriginalPrimary"];
        }
    }
}
