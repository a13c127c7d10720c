    /*
     * Builds the schedule page's view tree in code: a header, an expandable panel of links that
     * open schedule actions in a browser, pay period and employee pickers, the schedule list, and
     * a loading overlay. Controls bind by name to properties of the page's binding context.
     */
    using ZenlaNor.Constants;
using ZenlaNor.Extensions;
using ZenlaNor.Helpers;
using ZenlaNor.Interfaces;
using ZenlaNor.Models;
using ZenlaNor.Services;
using ZenlaNor.ViewModels;
using Plugin.Controls.ExtendedEntry.Base;
using Plugin.Controls.ExtendedEntry.Enumerations;
using Syncfusion.SfBusyIndicator.XForms;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Expander = Xamarin.CommunityToolkit.UI.Views.Expander;

namespace ZenlaNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SchedulePage : SchedulePageXaml, IContentPageTabView
    {
        /// <summary>
        /// Overlay that covers the whole page and is shown while IsLoading is true.
        /// </summary>
        private ContentView loading2;
        private SfBusyIndicator busyindicator;

        public SchedulePage()
        {
            InitializeComponent();
        }

        public void OnContentAppearing()
        {
            OnAppearing();
        }

        public void OnContentDisappearing()
        {
            OnDisappearing();
        }

        /// <summary>
        /// Looks up the key in the page's own resources first, then falls back to the application's
        /// resources.
        /// </summary>
        private T FindResource<T>(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out object value))
            {
                return (T)value;
            }
            return (T)Application.Current.Resources[key];
        }

        private void InitializeComponent()
        {
            var rootLayout = new AbsoluteLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var mainLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = FindResource<Color>("PageBackgroungColor"),
                Padding = Device.RuntimePlatform == Device.iOS ? new Thickness(0, 20, 0, 0) : new Thickness(0)
            };
            AbsoluteLayout.SetLayoutFlags(mainLayout, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(mainLayout, new Rectangle(0, 0, 1, 1));

            // Navigation bar
            var headerGrid = new Grid { BackgroundColor = Color.White };
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = FindResource<GridLength>("NavBarHeight") });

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
            Grid.SetColumn(backButton, 0);
            headerGrid.Children.Add(backButton);

            var titleLabel = new Label
            {
                IsVisible = true,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Text = "Schedule",
                FontSize = 18,
                BackgroundColor = Color.Transparent,
                FontFamily = "proximanova-bold",
                TextColor = Color.Black
            };
            Grid.SetColumn(titleLabel, 1);
            headerGrid.Children.Add(titleLabel);

            mainLayout.Children.Add(headerGrid);

            var filterLayout = new StackLayout { Margin = new Thickness(10, 5, 10, 0) };

            // Browser links
            var browserLinksExpander = new Expander { Margin = new Thickness(5, 0, 0, 0) };
            Grid.SetRow(browserLinksExpander, 0);
            Grid.SetColumn(browserLinksExpander, 1);
            browserLinksExpander.SetBinding(VisualElement.IsVisibleProperty, "IsLaunchInBrowserLinksVisible");

            var expanderHeader = new StackLayout { Orientation = StackOrientation.Horizontal };

            var browserOptionsLabel = new Label
            {
                FontSize = 16,
                Text = "More Schedule options on browser",
                VerticalOptions = LayoutOptions.Center,
                FontFamily = "proximanova-bold",
                TextColor = FindResource<Color>("OriginalPrimary")
            };
            expanderHeader.Children.Add(browserOptionsLabel);

            var arrowLabel = new Label
            {
                Text = "\uF078",
                Margin = new Thickness(5, 0, 0, 0),
                FontSize = 16,
                TextColor = FindResource<Color>("OriginalPrimary"),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                FontFamily = "fontawesome-solid"
            };
            var arrowTrigger = new DataTrigger(typeof(Label))
            {
                Binding = new Binding("IsExpanded", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(Expander))),
                Value = "True"
            };
            arrowTrigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = "\uF077" });
            arrowLabel.Triggers.Add(arrowTrigger);
            expanderHeader.Children.Add(arrowLabel);

            browserLinksExpander.Header = expanderHeader;

            var linksFrame = new Frame
            {
                HasShadow = false,
                Margin = new Thickness(0, 10, 0, 0),
                Padding = new Thickness(15),
                CornerRadius = 10,
                BackgroundColor = Color.FromHex("#DDDDDD")
            };

            var linksLayout = new StackLayout { Spacing = 0 };

            var createShiftsLabel = new Label
            {
                Text = "Create Shifts",
                TextColor = FindResource<Color>("OriginalPrimary"),
                FontFamily = "proximanova-bold",
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label))
            };
            var createShiftsTap = new TapGestureRecognizer { CommandParameter = LaunchEventKey.CreateShifts };
            createShiftsTap.SetBinding(TapGestureRecognizer.CommandProperty, "LaunchInBrowserCommand");
            createShiftsLabel.GestureRecognizers.Add(createShiftsTap);
            linksLayout.Children.Add(createShiftsLabel);

            var buildScheduleLabel = new Label
            {
                Text = "Build Schedule",
                TextColor = FindResource<Color>("OriginalPrimary"),
                FontFamily = "proximanova-bold",
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label))
            };
            var buildScheduleTap = new TapGestureRecognizer { CommandParameter = LaunchEventKey.BuildSchedule };
            buildScheduleTap.SetBinding(TapGestureRecognizer.CommandProperty, "LaunchInBrowserCommand");
            buildScheduleLabel.GestureRecognizers.Add(buildScheduleTap);
            linksLayout.Children.Add(buildScheduleLabel);

            linksFrame.Content = linksLayout;
            browserLinksExpander.Content = linksFrame;
            filterLayout.Children.Add(browserLinksExpander);

            // Pay period and employee selection
            var filterGrid = new Grid
            {
                Margin = new Thickness(0, 5, 0, 10),
                RowSpacing = 2,
                BackgroundColor = Color.Transparent
            };
            for (int row = 0; row < 5; row++)
            {
                filterGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            }
            filterGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1) });
            filterGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            filterGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1) });

            var dateRangeLabel = new Label
            {
                Text = "Date Range",
                Margin = new Thickness(0, 5, 0, 0),
                Style = FindResource<Style>("LabelTirtiary")
            };
            dateRangeLabel.SetBinding(Label.TextColorProperty, new Binding("JobNameRequired", converter: FindResource<IValueConverter>("colorConverter")));
            Grid.SetRow(dateRangeLabel, 0);
            Grid.SetColumn(dateRangeLabel, 1);
            filterGrid.Children.Add(dateRangeLabel);

            var payPeriodEntry = new ExtendedEntry { Margin = new Thickness(0) };
            payPeriodEntry.SetValue(ExtendedEntryBase.UnitProperty, "\uF125");
            payPeriodEntry.SetValue(ExtendedEntryBase.UnitFontNameProperty, "Ionicons");
            payPeriodEntry.SetValue(ExtendedEntryBase.ErrorTextProperty, "Normal");
            payPeriodEntry.SetValue(ExtendedEntryBase.CustomKeyboardProperty, CustomKeyboard.Plain);
            payPeriodEntry.SetBinding(ExtendedEntryBase.TextProperty, new Binding("SelectedPayPeriodID", BindingMode.TwoWay));
            Grid.SetRow(payPeriodEntry, 1);
            Grid.SetColumn(payPeriodEntry, 1);
            filterGrid.Children.Add(payPeriodEntry);

            var payPeriodButton = new Button
            {
                Text = "",
                BackgroundColor = Color.Transparent
            };
            payPeriodButton.SetBinding(Button.CommandProperty, "PeriodListCommand");
            Grid.SetRow(payPeriodButton, 1);
            Grid.SetColumn(payPeriodButton, 1);
            filterGrid.Children.Add(payPeriodButton);

            var noScheduleLabel = new Label
            {
                Text = "There are no schedules currently published.",
                Margin = new Thickness(0),
                Style = FindResource<Style>("LabelTirtiary"),
                TextColor = Color.Red
            };
            noScheduleLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsDateRange", BindingMode.TwoWay));
            Grid.SetRow(noScheduleLabel, 2);
            Grid.SetColumn(noScheduleLabel, 1);
            filterGrid.Children.Add(noScheduleLabel);

            var employeeLabel = new Label
            {
                Text = "Employee",
                Margin = new Thickness(0, 5, 0, 0),
                Style = FindResource<Style>("LabelTirtiary")
            };
            employeeLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsAccesible", BindingMode.TwoWay));
            employeeLabel.SetBinding(Label.TextColorProperty, new Binding("JobNameRequired", converter: FindResource<IValueConverter>("colorConverter")));
            Grid.SetRow(employeeLabel, 3);
            Grid.SetColumn(employeeLabel, 1);
            filterGrid.Children.Add(employeeLabel);

            var employeeEntry = new ExtendedEntry { Margin = new Thickness(0) };
            employeeEntry.SetValue(ExtendedEntryBase.UnitProperty, "\uF125");
            employeeEntry.SetValue(ExtendedEntryBase.UnitFontNameProperty, "Ionicons");
            employeeEntry.SetValue(ExtendedEntryBase.ErrorTextProperty, "Normal");
            employeeEntry.SetValue(ExtendedEntryBase.CustomKeyboardProperty, CustomKeyboard.Plain);
            employeeEntry.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsAccesible", BindingMode.TwoWay));
            employeeEntry.SetBinding(ExtendedEntryBase.TextProperty, new Binding("EmployeeName", BindingMode.TwoWay));
            Grid.SetRow(employeeEntry, 4);
            Grid.SetColumn(employeeEntry, 1);
            filterGrid.Children.Add(employeeEntry);

            var employeeButton = new Button
            {
                Text = "",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Transparent
            };
            employeeButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsAccesible", BindingMode.TwoWay));
            employeeButton.SetBinding(Button.CommandProperty, "EmployeeCommand");
            Grid.SetRow(employeeButton, 4);
            Grid.SetColumn(employeeButton, 1);
            filterGrid.Children.Add(employeeButton);

            filterLayout.Children.Add(filterGrid);

            var monthLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                Style = FindResource<Style>("LabelTirtiary"),
                FontSize = 16
            };
            monthLabel.SetBinding(Label.TextProperty, "MonthName");
            filterLayout.Children.Add(monthLabel);

            mainLayout.Children.Add(filterLayout);

            // Schedule list
            var scheduleListView = new ListView
            {
                SeparatorVisibility = SeparatorVisibility.None,
                BackgroundColor = Color.Transparent,
                HasUnevenRows = true,
                Margin = Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.iOS
                    ? new Thickness(0, 10, 0, 0)
                    : new Thickness(0),
                ItemTemplate = new DataTemplate(typeof(TemplateViewCellExt))
            };
            scheduleListView.SetBinding(ListView.ItemsSourceProperty, "ScheduleList");
            mainLayout.Children.Add(scheduleListView);

            rootLayout.Children.Add(mainLayout);

            // Loading overlay
            loading2 = new ContentView
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.White,
                Padding = new Thickness(10, 0)
            };
            AbsoluteLayout.SetLayoutBounds(loading2, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(loading2, AbsoluteLayoutFlags.All);
            loading2.SetBinding(VisualElement.IsVisibleProperty, "IsLoading");

            busyindicator = new SfBusyIndicator
            {
                AnimationType = AnimationTypes.SingleCircleMaterial,
                ViewBoxWidth = 75,
                ViewBoxHeight = 75,
                Title = "Loading...",
                TextSize = 14f,
                BackgroundColor = Color.Transparent,
                TextColor = FindResource<Color>("OriginalPrimary")
            };
            loading2.Content = busyindicator;

            rootLayout.Children.Add(loading2);

            Content = rootLayout;
        }
    }
}
