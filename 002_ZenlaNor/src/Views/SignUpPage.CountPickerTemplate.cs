/*
 * Builds the sign-up page and a chip-shaped view that can serve as a custom item template. The
 * page gets its view model from its base class. The chip draws a bordered, centered label whose
 * corner radius, colors and text come from bindings on the item it displays.
 */
using ZenlaNor.Auth;
using ZenlaNor.Extensions;
using ZenlaNor.Models;
using ZenlaNor.Services;
using ZenlaNor.Services.Company;
using ZenlaNor.Services.Email;
using ZenlaNor.Services.Login;
using ZenlaNor.Services.User;
using Syncfusion.XForms.ComboBox;
using Syncfusion.ListView.XForms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenlaNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignUpPage : SignUpPageXaml
    {
        public SignUpPage()
        {
            InitializeComponent();
        }
    }

    public class SignUpPageXaml : ContentPage
    {
        public SignUpPageXaml()
        {
            // This runs before SignUpPage's InitializeComponent, because base constructors execute
            // first, so bindings declared in the XAML resolve against this view model from the
            // start.
            BindingContext = new SignUpViewModel();
        }
    }

    public class CountPickerCustomTemplate : Syncfusion.XForms.Border.SfBorder
    {
        public CountPickerCustomTemplate()
        {
            // The resource indexer throws if the application resources lack this key. The stack
            // inside sets its own bound background over this fixed color.
            this.BackgroundColor = (Color)Application.Current.Resources["OriginalPrimary"];
            // These binding paths resolve against the bound item's binding context, not the page's
            // view model.
            this.SetBinding(Syncfusion.XForms.Border.SfBorder.CornerRadiusProperty, new Binding("ChipCornerRadius"));
            this.BorderWidth = 1;
            this.SetBinding(Syncfusion.XForms.Border.SfBorder.BorderColorProperty, new Binding("ChipBorderColor"));
            this.HeightRequest = 40;
            this.WidthRequest = 75;
            this.HorizontalOptions = LayoutOptions.FillAndExpand;
            this.VerticalOptions = LayoutOptions.Center;
            var stack = new StackLayout();
            stack.Spacing = 0;
            stack.SetBinding(VisualElement.BackgroundColorProperty, new Binding("BackgroundColor"));
            stack.HorizontalOptions = LayoutOptions.FillAndExpand;
            stack.VerticalOptions = LayoutOptions.FillAndExpand;
            Label label = new Label();
            label.SetBinding(Label.TextProperty, new Binding("Text"));
            label.FontSize = 14;
            label.SetBinding(Label.TextColorProperty, new Binding("TextColor"));
            label.VerticalOptions = LayoutOptions.CenterAndExpand;
            label.FontFamily = "proximanova-bold";
            label.HorizontalOptions = LayoutOptions.Center;
            label.VerticalTextAlignment = TextAlignment.Center;
            label.HorizontalTextAlignment = TextAlignment.Center;
            stack.Children.Add(label);
            this.Content = stack;
        }
    }
}
