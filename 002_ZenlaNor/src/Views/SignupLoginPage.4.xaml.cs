using ZenlaNor.Interface;
using ZenlaNor.Constants;
using ZenlaNor.Core.ViewModel;
using ZenlaNor.Model;
using ZenlaNor.ViewModels;
using ZenlaNor.ViewModels.Login;
using ZenlaNor.Views.Core;
using ZenlaNor.Views.Login;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZenlaNor.DependencyService;
using Syncfusion.XForms.Border;

namespace ZenlaNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignupLoginPage : SignupLoginPageXaml
    {
        private DataTemplate CreateChipTemplate()
        {
            // The factory runs once per created item, so every chip gets its own border, stack and
            // label; none are shared between items.
            return new DataTemplate(() =>
            {
                var border = new SfBorder
                {
                    BackgroundColor = (Color)FindStaticResource("OriginalPrimary"),
                    BorderWidth = 1d,
                    HeightRequest = 60d,
                    WidthRequest = 75d,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Center
                };
                // These paths resolve against each item's binding context, so the chip item type
                // must expose ChipCornerRadius, ChipBorderColor, BackgroundColor, Text and
                // TextColor.
                border.SetBinding(SfBorder.CornerRadiusProperty, "ChipCornerRadius");
                border.SetBinding(SfBorder.BorderColorProperty, "ChipBorderColor");

                var stack = new StackLayout
                {
                    Spacing = 0d,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                // The stack's bound background covers the border's primary colour wherever it
                // fills, leaving the border edge and rounded corners visible.
                stack.SetBinding(VisualElement.BackgroundColorProperty, "BackgroundColor");

                var label = new Label
                {
                    FontSize = 14d,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    FontFamily = "proximanova-bold",
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center
                };
                label.SetBinding(Label.TextProperty, "Text");
                label.SetBinding(Label.TextColorProperty, "TextColor");

                stack.Children.Add(label);
                border.Content = stack;
                return border;
            });
        }

        /// <summary>
        /// Looks in the page's own resources first, then falls back to the application-wide
        /// dictionary. The fallback indexer throws KeyNotFoundException when the key is missing
        /// there too, so an unknown key is never silently null.
        /// </summary>
        private object FindStaticResource(string key)
        {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value))
            {
                return value;
            }
            return Application.Current.Resources[key];
        }
    }

    public abstract class SignupLoginPageXaml : ModelBoundContentPage<SignupLoginViewModel>
    {
        protected SignupLoginPageXaml()
        {
        }
    }

}
