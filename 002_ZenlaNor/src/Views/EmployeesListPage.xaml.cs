/*
 * Builds the employee list screen in code and binds it to an EmployeesListViewModel taken from the
 * root content's binding context. InitializeComponent stacks three full-size layers in an
 * AbsoluteLayout. The first holds the header, search box, active/inactive filter and list. The
 * second is an add-employee overlay with store QR codes and a join QR code, shown while
 * IsScanUsingQRVisible is true. The third is a white loading cover, shown while IsLoading is true.
 * Typing, the switch and the two filter labels pass user input to the view model, which reloads
 * the list.
 */
using ZenlaNor.EntryEffects;
using ZenlaNor.Models;
using ZenlaNor.ViewModels;
using Plugin.Settings;
using Syncfusion.ListView.XForms;
using Syncfusion.SfBusyIndicator.XForms;
using Syncfusion.XForms.Border;

using System.Linq;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using ZXing.Net.Mobile.Forms;

using static ZenlaNor.Interfaces.LaunchEventKey;
using Expander = Xamarin.CommunityToolkit.UI.Views.Expander;

namespace ZenlaNor.Views
{
    public partial class EmployeesListPage : EmployeesListPageXaml
    {
        /// <summary>
        /// Font family shared by every bold label on this page, including the store expanders.
        /// </summary>
        private const string BoldFont = "proximanova-bold";

        /// <summary>
        /// Held as a field so the Active and Inactive label taps can set it; its Toggled handler
        /// then triggers the reload.
        /// </summary>
        private Switch inactiveSwitch;
        private ZXingBarcodeImageView qrCode;
        private SfBusyIndicator busyindicator;
        private ContentView loading2;

        public EmployeesListPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A direct cast, so it only works after InitializeComponent has set Content and an
        /// EmployeesListViewModel has become its binding context; any other context type throws.
        /// </summary>
        private EmployeesListViewModel PageViewModel => (EmployeesListViewModel)Content.BindingContext;

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The opener and the settings page set the flag when the list must be read again.
            if (Helpers.SettingHelper.RefreshListItem == "True")
            {
                // The flag is compared as the exact string "True", so any other value, including
                // null, skips the reload.
                PageViewModel.LoadEmployeesAsync();
            }
        }

        private void Entry_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Runs on every text change, including changes pushed in through the two-way FirstName
            // binding, not only on keystrokes.
            PageViewModel.EntryChanged.Execute(e.NewTextValue);
        }

        private void Active_Tapped(object sender, System.EventArgs e)
        {
            // Toggled fires only when IsToggled actually changes, so tapping "Active" while active
            // is already shown does not reload.
            inactiveSwitch.IsToggled = false;
        }

        private void Inactive_Tapped(object sender, System.EventArgs e)
        {
            inactiveSwitch.IsToggled = true;
        }

        private void Switch_Toggled(object sender, ToggledEventArgs e)
        {
            // The list is read again with or without the inactive employees.
            PageViewModel.ShowInactive = e.Value;
            PageViewModel.LoadEmployeesAsync();
        }

        /// <summary>
        /// One employee row: the name and an arrow, as on the other settings lists.
        /// </summary>
        private sealed class EmployeeItemTemplate
        {
            internal EmployeesListPage root;

            /// <summary>
            /// Used as the DataTemplate factory, so it runs once per created row. The label, arrow
            /// and divider all share the grid's single cell and are placed only by their alignment
            /// options.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var nameLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center,
                    Style = GetResource<Style>("LabelTirtiary"),
                    TextColor = Color.Black,
                    Margin = new Thickness(20, 0, 0, 0)
                };
                nameLabel.SetBinding(Label.TextProperty, "EmployeeName");

                var grid = new Grid
                {
                    Children =
                    {
                        nameLabel,
                        new Image
                        {
                            Source = "arrow_right_ff621a",
                            HorizontalOptions = LayoutOptions.End,
                            VerticalOptions = LayoutOptions.Center,
                            Aspect = Aspect.AspectFit,
                            HeightRequest = 15,
                            WidthRequest = 15,
                            Margin = new Thickness(0, 0, 20, 0)
                        },
                        new BoxView
                        {
                            HeightRequest = 0.8,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            VerticalOptions = LayoutOptions.End,
                            Color = Color.FromHex("#F0F0F0")
                        }
                    }
                };
                // The selected-row colour matches the divider colour.
                return new Extensions.ExtendedViewCell { View = grid, SelectedBackgroundColor = Color.FromHex("#F0F0F0") };
            }
        }

        /// <summary>
        /// Children added later are drawn on top, so the loading cover hides both the overlay and
        /// the list, and the overlay hides the list. The header columns split 1:5:1, so the title
        /// gets five sevenths of the width. iOS gets a top padding of 20 on the main layer.
        /// </summary>
        private void InitializeComponent()
        {
            Background = new SolidColorBrush(Color.White);

            var backButton = new ImageButton
            {
                IsVisible = true,
                Source = "Back_080808.png",
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                Margin = new Thickness(15, 0, 0, 0),
                Padding = new Thickness(0),
                HeightRequest = 25,
                WidthRequest = 25,
                BackgroundColor = Color.Transparent
            };
            backButton.SetBinding(ImageButton.CommandProperty, "BackCommand");

            var titleLabel = new Label
            {
                IsVisible = true,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Text = "Employees",
                FontSize = 18,
                BackgroundColor = Color.Transparent,
                FontFamily = BoldFont,
                TextColor = Color.Black
            };

            var addButton = new ImageButton
            {
                Source = "plus_080808",
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 20, 0),
                WidthRequest = 20,
                HeightRequest = 20
            };
            addButton.SetBinding(ImageButton.CommandProperty, "AddCommand");
            addButton.SetBinding(IsEnabledProperty, "IsAddButtonEnabled");

            var headerGrid = new Grid
            {
                BackgroundColor = Color.White,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = GetResource<GridLength>("NavBarHeight") }
                }
            };
            headerGrid.Children.Add(backButton, 0, 0);
            headerGrid.Children.Add(titleLabel, 1, 0);
            headerGrid.Children.Add(addButton, 2, 0);

            var searchEntry = new Entry
            {
                BackgroundColor = Color.FromHex("#F0F0F0"),
                Placeholder = "Search",
                Style = GetResource<Style>("PrimaryEntry"),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0),
                WidthRequest = 300
            };
            searchEntry.SetBinding(Entry.TextProperty, "FirstName", BindingMode.TwoWay);
            searchEntry.TextChanged += Entry_TextChanged;
            searchEntry.Effects.Add(new ClearEntryEffect());

            var activeLabel = new Label
            {
                Text = "Active",
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                Style = GetResource<Style>("LabelSecondaryBold")
            };
            var activeTap = new TapGestureRecognizer();
            activeTap.Tapped += Active_Tapped;
            activeLabel.GestureRecognizers.Add(activeTap);

            inactiveSwitch = new Switch
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Scale = 1
            };
            inactiveSwitch.SetBinding(Switch.IsToggledProperty, "ShowInactive");
            inactiveSwitch.Toggled += Switch_Toggled;

            var inactiveLabel = new Label
            {
                Text = "Inactive",
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                Style = GetResource<Style>("LabelSecondaryBold")
            };
            var inactiveTap = new TapGestureRecognizer();
            inactiveTap.Tapped += Inactive_Tapped;
            inactiveLabel.GestureRecognizers.Add(inactiveTap);

            var filterLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center,
                Padding = new Thickness(10, 0, 0, 0),
                Children = { activeLabel, inactiveSwitch, inactiveLabel }
            };

            var employeeGroupsLabel = new Label
            {
                Text = "Create employee groups on browser",
                TextColor = GetResource<Color>("OriginalPrimary"),
                FontFamily = BoldFont,
                Margin = new Thickness(0, 5, 0, 0),
                HorizontalOptions = LayoutOptions.Center,
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label))
            };
            var employeeGroupsTap = new TapGestureRecognizer { CommandParameter = CreateEmployeeGroups };
            employeeGroupsTap.SetBinding(TapGestureRecognizer.CommandProperty, "LaunchInBrowserCommand");
            employeeGroupsLabel.GestureRecognizers.Add(employeeGroupsTap);

            var noDataLabel = new Label
            {
                Text = "No records available",
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Style = GetResource<Style>("LabelTirtiary"),
                TextColor = Color.Black,
                Margin = new Thickness(20)
            };
            noDataLabel.SetBinding(IsVisibleProperty, "NoData");

            var employeesListView = new ListView
            {
                BackgroundColor = GetResource<Color>("PageBackgroungColor"),
                SeparatorVisibility = SeparatorVisibility.None,
                RowHeight = 50,
                ItemTemplate = new DataTemplate(new EmployeeItemTemplate { root = this }.LoadDataTemplate)
            };
            employeesListView.SetBinding(ListView.ItemsSourceProperty, "EmployeesList");
            employeesListView.SetBinding(ListView.SelectedItemProperty, "EmployeeSelectedItem", BindingMode.TwoWay);

            var mainLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                BackgroundColor = GetResource<Color>("PageBackgroungColor"),
                Padding = Device.RuntimePlatform == Device.iOS ? new Thickness(0, 20, 0, 0) : default(Thickness),
                Children = { headerGrid, searchEntry, filterLayout, employeeGroupsLabel, noDataLabel, employeesListView }
            };
            AbsoluteLayout.SetLayoutFlags(mainLayout, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(mainLayout, new Rectangle(0, 0, 1, 1));

            var addEmployeeLabel = new Label
            {
                Text = "Add Employee",
                HorizontalOptions = LayoutOptions.Center,
                FontFamily = BoldFont,
                FontSize = 20
            };

            var stepOneLabel = new Label
            {
                FontSize = 16,
                FontFamily = BoldFont,
                TextColor = Color.Black,
                FontAttributes = FontAttributes.Italic,
                Text = "Step 1"
            };

            var stepOneTextLabel = new Label
            {
                FontSize = 14,
                TextColor = Color.Black,
                FontAttributes = FontAttributes.Italic,
                Text = "Expand the correct link below, then ask employee to scan with phone camera to get ZenlaNor app:"
            };

            var iosExpander = CreateStoreExpander(
                "iOS App Store - QR Code",
                "IOSAppStoreBarCodeValue",
                "https://cms-images.example/app-store-qr-code-add-employees.png");

            var androidExpander = CreateStoreExpander(
                "Android Google Play - QR Code",
                "AndroidAppStoreBarCodeValue",
                "https://cms-images.example/google-play-qr-code-add-employees.png");

            var stepTwoLabel = new Label
            {
                FontSize = 16,
                FontFamily = BoldFont,
                TextColor = Color.Black,
                FontAttributes = FontAttributes.Italic,
                Text = "Step 2"
            };

            var stepTwoTextLabel = new Label
            {
                FontSize = 14,
                TextColor = Color.Black,
                FontAttributes = FontAttributes.Italic,
                Text = "Ask employee(s) to open app and click \"Join as Employee\", then \"Join using QR Code\". They will be prompted to scan the QR Code below:"
            };

            var qrLoadingIndicator = CreateBusyIndicator();
            qrLoadingIndicator.HorizontalOptions = LayoutOptions.Center;
            qrLoadingIndicator.VerticalOptions = LayoutOptions.Center;

            var qrLoadingLayout = new StackLayout { Children = { qrLoadingIndicator } };
            qrLoadingLayout.SetBinding(IsVisibleProperty, "IsLoading");

            qrCode = CreateQrCodeView("BarcodeValue");
            qrCode.HorizontalOptions = LayoutOptions.Center;
            qrCode.VerticalOptions = LayoutOptions.Center;
            qrCode.Margin = new Thickness(0);

            var qrGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 200,
                WidthRequest = 200
            };
            qrGrid.Children.Add(qrLoadingLayout);
            qrGrid.Children.Add(qrCode);

            var qrBorder = new SfBorder
            {
                CornerRadius = new Thickness(20),
                BorderColor = GetResource<Color>("OriginalPrimary"),
                Margin = new Thickness(0, 5, 0, 0),
                BackgroundColor = Color.White,
                BorderThickness = new Thickness(2),
                HasShadow = false,
                Padding = new Thickness(10),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Content = qrGrid
            };

            var doneButton = new Button
            {
                Style = GetResource<Style>("ButtonPrimary"),
                Margin = new Thickness(0, 10, 0, 0),
                Text = "Done",
                MinimumHeightRequest = 50,
                HorizontalOptions = LayoutOptions.Center
            };
            doneButton.SetBinding(Button.CommandProperty, "DoneCommand");

            var addEmployeeFrame = new Frame
            {
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(20),
                Padding = new Thickness(20),
                CornerRadius = 10f,
                Content = new ScrollView
                {
                    Content = new StackLayout
                    {
                        Children =
                        {
                            addEmployeeLabel,
                            stepOneLabel,
                            stepOneTextLabel,
                            iosExpander,
                            androidExpander,
                            stepTwoLabel,
                            stepTwoTextLabel,
                            qrBorder,
                            doneButton
                        }
                    }
                }
            };

            var scanUsingQrOverlay = new ContentView
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(10, 0),
                BackgroundColor = Color.FromHex("#F2FFF0E9"),
                Content = addEmployeeFrame
            };
            scanUsingQrOverlay.SetBinding(IsVisibleProperty, "IsScanUsingQRVisible");
            AbsoluteLayout.SetLayoutBounds(scanUsingQrOverlay, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(scanUsingQrOverlay, AbsoluteLayoutFlags.All);

            busyindicator = CreateBusyIndicator();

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
            loading2.SetBinding(IsVisibleProperty, "IsLoading");

            var rootLayout = new AbsoluteLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            rootLayout.Children.Add(mainLayout);
            rootLayout.Children.Add(scanUsingQrOverlay);
            rootLayout.Children.Add(loading2);

            Content = rootLayout;
        }

        /// <summary>
        /// The header holds the title and an arrow glyph. The collapsed content holds a QR code
        /// bound to barcodeValuePath, an image loaded from imageUrl and a caption.
        /// </summary>
        private static Expander CreateStoreExpander(string title, string barcodeValuePath, string imageUrl)
        {
            var titleLabel = new Label
            {
                FontSize = 14,
                Text = title,
                VerticalOptions = LayoutOptions.Center,
                FontFamily = BoldFont,
                TextColor = GetResource<Color>("OriginalPrimary")
            };

            var arrowLabel = new Label
            {
                Text = "\uF078",
                Margin = new Thickness(5, 0, 0, 0),
                FontSize = 16,
                TextColor = GetResource<Color>("OriginalPrimary"),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                FontFamily = "fontawesome-solid"
            };
            // Binds to the nearest Expander ancestor and compares IsExpanded with the string
            // "True". While it matches, the setter swaps the arrow glyph. When it stops matching,
            // the trigger restores the original text.
            var expandedTrigger = new DataTrigger(typeof(Label))
            {
                Binding = new Binding("IsExpanded", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(Expander))),
                Value = "True"
            };
            expandedTrigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = "\uF077" });
            arrowLabel.Triggers.Add(expandedTrigger);

            // Builds a new view on each call, because one view cannot sit in two expanders.
            var barcodeView = CreateQrCodeView(barcodeValuePath);
            barcodeView.Margin = new Thickness(0, 10, 0, 0);

            return new Expander
            {
                Header = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.Center,
                    Children = { titleLabel, arrowLabel }
                },
                Content = new StackLayout
                {
                    Padding = new Thickness(0, 0, 0, 10),
                    Children =
                    {
                        barcodeView,
                        new Image
                        {
                            HorizontalOptions = LayoutOptions.Center,
                            Source = imageUrl
                        },
                        new Label
                        {
                            FontSize = 12,
                            Text = "(Scan with phone)",
                            HorizontalOptions = LayoutOptions.Center
                        }
                    }
                }
            };
        }

        /// <summary>
        /// The view size and the encoder size are both 200 with zero margin, so the generated code
        /// fills the view. The value comes from the binding path, resolved against the inherited
        /// binding context.
        /// </summary>
        private static ZXingBarcodeImageView CreateQrCodeView(string barcodeValuePath)
        {
            var barcodeView = new ZXingBarcodeImageView
            {
                BarcodeFormat = ZXing.BarcodeFormat.QR_CODE,
                HeightRequest = 200,
                WidthRequest = 200,
                BarcodeOptions = new ZXing.Common.EncodingOptions
                {
                    Height = 200,
                    Width = 200,
                    Margin = 0
                }
            };
            barcodeView.SetBinding(ZXingBarcodeImageView.BarcodeValueProperty, barcodeValuePath);
            return barcodeView;
        }

        /// <summary>
        /// Both the QR placeholder and the page-wide loading cover use this look. Each call returns
        /// a new instance.
        /// </summary>
        private static SfBusyIndicator CreateBusyIndicator()
        {
            return new SfBusyIndicator
            {
                AnimationType = AnimationTypes.CircularMaterial,
                ViewBoxWidth = 75,
                ViewBoxHeight = 75,
                Title = "Loading...",
                TextSize = 14f,
                BackgroundColor = Color.Transparent,
                TextColor = GetResource<Color>("OriginalPrimary")
            };
        }

        /// <summary>
        /// Read once while the views are built, so later changes to the entry never reach them. A
        /// missing key or a value of another type throws.
        /// </summary>
        private static T GetResource<T>(string key)
        {
            return (T)Application.Current.Resources[key];
        }
    }
}
