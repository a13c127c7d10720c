/*
 * Builds the whole login page view tree in code, and binds its inputs, the login command and the
 * loading overlay by name to properties of the page's binding context. A full-page AbsoluteLayout
 * holds the scrolling form with its footer carousel. A white busy-indicator overlay sits on top of
 * it and is shown while IsLoading is true. Colors and styles are read from application resources
 * during construction, so those keys must already exist.
 */
using System.Linq;
using CarouselView.FormsPlugin.Abstractions;
using ZenlaNor.Extensions;
using ZenlaNor.Helpers;
using Syncfusion.SfBusyIndicator.XForms;
using Syncfusion.XForms.TextInputLayout;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenlaNor.Views
{
    public partial class LoginPage : LoginPageXaml
    {
        private SfTextInputLayout emailInput;
        private SfTextInputLayout passwordInput;
        private SfBusyIndicator busyindicator;
        /// <summary>
        /// Added to the absolute layout after the form, so it covers the whole page when visible.
        /// </summary>
        private ContentView loading2;

        private void InitializeComponent()
        {
            var emailEntry = new Entry
            {
                VerticalOptions = LayoutOptions.Center,
                TextColor = Color.Black,
                FontFamily = "proximanova-regular",
                BackgroundColor = Color.Transparent
            };
            emailEntry.Focused += SfTextInputLayout_Email_Focused;
            emailEntry.SetBinding(Entry.TextProperty, new Binding("Email", BindingMode.TwoWay));

            emailInput = new SfTextInputLayout
            {
                ContainerBackgroundColor = Color.FromHex("#F3F3F3"),
                VerticalOptions = LayoutOptions.Center,
                ErrorColor = Resource<Color>("Red"),
                ReserveSpaceForAssistiveLabels = false,
                ShowCharCount = false,
                ShowHelperText = false,
                ContainerType = ContainerType.Filled,
                FocusedColor = Resource<Color>("OriginalPrimary"),
                LeadingViewPosition = ViewPosition.Inside,
                LeadingView = new Image { Source = "Employee", BackgroundColor = Color.Transparent },
                InputView = emailEntry
            };
            emailInput.SetBinding(SfTextInputLayout.HasErrorProperty, new Binding("EmailHasError", BindingMode.TwoWay));
            emailInput.SetBinding(SfTextInputLayout.UnfocusedStrokeWidthProperty, new Binding("EmailUnfocusedStrokeWidth", BindingMode.TwoWay));

            var emailStack = new StackLayout
            {
                BackgroundColor = Color.Transparent,
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            emailStack.Children.Add(new Label { Text = "Email / User Name", Margin = new Thickness(0, 0, 0, -5) });
            emailStack.Children.Add(emailInput);

            var passwordEntry = new Entry
            {
                VerticalOptions = LayoutOptions.Center,
                TextColor = Color.Black,
                IsPassword = true,
                FontFamily = "proximanova-regular",
                BackgroundColor = Color.Transparent
            };
            passwordEntry.Focused += SfTextInputLayout_Password_Focused;
            passwordEntry.SetBinding(Entry.TextProperty, new Binding("Password", BindingMode.TwoWay));

            passwordInput = new SfTextInputLayout
            {
                ContainerBackgroundColor = Color.FromHex("#F3F3F3"),
                VerticalOptions = LayoutOptions.Center,
                ErrorColor = Resource<Color>("Red"),
                ReserveSpaceForAssistiveLabels = false,
                ShowCharCount = false,
                ShowHelperText = false,
                EnablePasswordVisibilityToggle = true,
                ContainerType = ContainerType.Filled,
                FocusedColor = Resource<Color>("OriginalPrimary"),
                LeadingViewPosition = ViewPosition.Inside,
                LeadingView = new Image { Source = "lock_ff621a", BackgroundColor = Color.Transparent },
                InputView = passwordEntry
            };
            passwordInput.SetBinding(SfTextInputLayout.HasErrorProperty, new Binding("PasswordHasError", BindingMode.TwoWay));
            passwordInput.SetBinding(SfTextInputLayout.UnfocusedStrokeWidthProperty, new Binding("PasswordUnfocusedStrokeWidth", BindingMode.TwoWay));

            var passwordStack = new StackLayout
            {
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(0, 5, 0, 0),
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            passwordStack.Children.Add(new Label { Text = "Password", Margin = new Thickness(0) });
            passwordStack.Children.Add(passwordInput);

            var loginButton = new Button
            {
                Text = "Login",
                Margin = new Thickness(0, 10, 0, 0),
                FontSize = 16,
                HorizontalOptions = LayoutOptions.Center,
                Style = Resource<Style>("ButtonPrimary")
            };
            loginButton.SetBinding(Button.CommandProperty, new Binding("LogInCommand"));

            var rememberMeCheckBox = new CheckBox
            {
                Color = Resource<Color>("OriginalPrimary"),
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            rememberMeCheckBox.SetBinding(CheckBox.IsCheckedProperty, new Binding("IsRememberMeChecked"));
            rememberMeCheckBox.PropertyChanged += CheckBox_PropertyChanged;

            var rememberMeStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            rememberMeStack.Children.Add(rememberMeCheckBox);
            rememberMeStack.Children.Add(new Label
            {
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(-5, 0, 0, 0),
                HorizontalOptions = LayoutOptions.Center,
                Text = "Remember Me?",
                TextColor = Color.Black,
                Style = Resource<Style>("SignOnEmailPassword")
            });

            var newCompanyLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                Text = "New Company",
                TextColor = Resource<Color>("OriginalPrimary"),
                FontFamily = "proximanova-bold",
                Style = Resource<Style>("LabelNewComapny"),
                HorizontalOptions = LayoutOptions.Center
            };
            var newCompanyTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            newCompanyTap.Tapped += NewCompanyClicked;
            newCompanyLabel.GestureRecognizers.Add(newCompanyTap);

            var forgotPasswordLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                Text = "Forgot Password?",
                TextColor = Resource<Color>("OriginalPrimary"),
                FontFamily = "proximanova-bold",
                HorizontalOptions = LayoutOptions.Center,
                Style = Resource<Style>("LabelNewComapny")
            };
            var forgotPasswordTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            forgotPasswordTap.Tapped += ForgotPasswordClicked;
            forgotPasswordLabel.GestureRecognizers.Add(forgotPasswordTap);

            var linksGrid = new Grid
            {
                RowDefinitions = { new RowDefinition { Height = GridLength.Star } },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            linksGrid.Children.Add(newCompanyLabel, 0, 0);
            linksGrid.Children.Add(forgotPasswordLabel, 1, 0);

            var formStack = new StackLayout
            {
                BackgroundColor = Color.Transparent,
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Start
            };
            formStack.Children.Add(emailStack);
            formStack.Children.Add(passwordStack);
            formStack.Children.Add(loginButton);
            formStack.Children.Add(rememberMeStack);
            formStack.Children.Add(linksGrid);

            var formFrame = new Frame
            {
                BackgroundColor = Color.White,
                HasShadow = false,
                HorizontalOptions = LayoutOptions.Center,
                Padding = new Thickness(20),
                Margin = new Thickness(20, 20, 20, 0),
                BorderColor = Color.FromHex("#DDDDDD"),
                CornerRadius = 10,
                IsClippedToBounds = true,
                VerticalOptions = LayoutOptions.Center,
                Content = formStack
            };

            var phoneLabel = new Label
            {
                VerticalOptions = LayoutOptions.Start,
                Text = "(555)010-0199",
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                TextColor = Resource<Color>("OriginalPrimary"),
                Style = Resource<Style>("SignOnEmailPassword")
            };
            var phoneTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            phoneTap.Tapped += PhoneClicked;
            phoneLabel.GestureRecognizers.Add(phoneTap);

            var helpStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(0, 10, 0, 0),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Start
            };
            helpStack.Children.Add(new Label
            {
                VerticalOptions = LayoutOptions.Start,
                Text = "Need Help?",
                HorizontalOptions = LayoutOptions.Center,
                TextColor = Color.Black,
                Style = Resource<Style>("SignOnEmailPassword")
            });
            helpStack.Children.Add(phoneLabel);

            var centerStack = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            centerStack.Children.Add(formFrame);
            centerStack.Children.Add(helpStack);

            var logoStack = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(0, 20, 0, 0)
            };
            logoStack.Children.Add(new Image
            {
                Source = "sellatix_logo_vertical",
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Aspect = Aspect.AspectFit,
                WidthRequest = 125
            });

            var scrollStack = new StackLayout { VerticalOptions = LayoutOptions.FillAndExpand };
            scrollStack.Children.Add(logoStack);
            scrollStack.Children.Add(centerStack);

            var scrollView = new ScrollView { Content = scrollStack };

            var featuresCarousel = new CarouselViewControl
            {
                ShowIndicators = true,
                HeightRequest = 100,
                IndicatorsTintColor = Color.FromHex("#FFE0D1"),
                CurrentPageIndicatorTintColor = Resource<Color>("OriginalPrimary"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End,
                ItemsSource = new View[]
                {
                    FeatureItem(PlatformImage("Gps"), "GPS Tracking"),
                    FeatureItem(PlatformImage("Sand_Clock"), "Track Employee \nTime"),
                    FeatureItem("cal_track_order", "Time Off & \nAccrual Tracking"),
                    FeatureItem(PlatformImage("Edit_Graph_Report"), "Timecard \nReporting"),
                    FeatureItem(PlatformImage("Hand_Cursor"), "Simple & \nEffective")
                }
            };

            var featuresStack = new StackLayout
            {
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            featuresStack.Children.Add(new Label
            {
                Text = "Features",
                FontSize = 20,
                Style = Resource<Style>("LabelPrimary"),
                FontFamily = "proximanova-bold",
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Center
            });
            featuresStack.Children.Add(featuresCarousel);

            var footerStack = new StackLayout
            {
                VerticalOptions = LayoutOptions.EndAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 0, 0, 10)
            };
            footerStack.Children.Add(featuresStack);

            var rootStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = Device.RuntimePlatform == Device.iOS ? new Thickness(0, 20, 0, 0) : new Thickness(0)
            };
            AbsoluteLayout.SetLayoutFlags(rootStack, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(rootStack, new Rectangle(0, 0, 1, 1));
            rootStack.Children.Add(scrollView);
            rootStack.Children.Add(footerStack);

            busyindicator = new SfBusyIndicator
            {
                AnimationType = (AnimationTypes)17,
                ViewBoxWidth = 75,
                ViewBoxHeight = 75,
                Title = "Loading...",
                TextSize = 14f,
                BackgroundColor = Color.Transparent,
                TextColor = Resource<Color>("OriginalPrimary")
            };

            loading2 = new ContentView
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.White,
                Padding = new Thickness(10, 0),
                Content = busyindicator
            };
            AbsoluteLayout.SetLayoutBounds(loading2, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(loading2, AbsoluteLayoutFlags.All);
            loading2.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsLoading"));

            var pageLayout = new AbsoluteLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.White
            };
            pageLayout.Children.Add(rootStack);
            pageLayout.Children.Add(loading2);

            Content = pageLayout;
        }

        /// <summary>
        /// Places the icon and the caption in two equal star columns of a single-row grid, then
        /// wraps the grid in a horizontal stack.
        /// </summary>
        private static View FeatureItem(ImageSource source, string text)
        {
            var grid = new Grid
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                RowDefinitions = { new RowDefinition { Height = GridLength.Star } },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            grid.Children.Add(new Image
            {
                HeightRequest = 60,
                WidthRequest = 60,
                Source = source,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Margin = new Thickness(0, 0, 25, 15),
                VerticalOptions = LayoutOptions.Center
            }, 0, 0);
            grid.Children.Add(new Label
            {
                VerticalOptions = LayoutOptions.Center,
                Text = text,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Margin = new Thickness(0, 0, 0, 15),
                Style = Resource<Style>("LabelSecondary")
            }, 1, 0);

            var item = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
            item.Children.Add(grid);
            return item;
        }

        /// <summary>
        /// iOS and Android return the bare name, UWP returns it with ".png" appended, and every
        /// other platform returns null.
        /// </summary>
        private static ImageSource PlatformImage(string name)
        {
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                case Device.Android:
                    return name;
                case Device.UWP:
                    return name + ".png";
                default:
                    return null;
            }
        }

        private static T Resource<T>(string key)
        {
            // A missing key throws, and a value of a different type fails the cast.
            return (T)Application.Current.Resources[key];
        }
    }
}
