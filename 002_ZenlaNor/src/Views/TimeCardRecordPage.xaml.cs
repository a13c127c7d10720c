/*
 * Builds the time card detail page entirely in code and binds it to a view model. The page has a
 * navigation bar with back, share and add commands, a read-only employee name field, a column
 * header, a list of time card items, and a footer of hour totals. A white busy overlay bound to
 * IsLoading covers the whole page. Each time the page appears, it reloads the summary if the
 * refresh setting is "True".
 */
using ZenlaNor.Extensions;
using Syncfusion.SfBusyIndicator.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenlaNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TimeCardRecordPage : TimeCardRecordPageXaml
    {
        private ExtendedEntry employeeEntry;
        private ListView listViewn;
        private ContentView loading2;
        private SfBusyIndicator busyindicator;

        public TimeCardRecordPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The time card editor sets the flag after saving or deleting an entry; the summary
            // beneath reads it again, so it is left set.
            if (Helpers.SettingHelper.RefreshListItem == "True" && ViewModel != null)
            {
                // Reloads with the employee and date range the view model already holds, so the
                // list and totals pick up the editor's changes without new input.
                ViewModel.LoadTimeCardSummaryAsync(ViewModel.SelectedEmployeeID, ViewModel.selectedFromDate, ViewModel.selectedThrDate);
            }
        }

        /// <summary>
        /// Both mainLayout and the loading overlay use proportional bounds (0,0,1,1) to fill the
        /// AbsoluteLayout. The overlay is added second, so it draws on top and hides the page while
        /// IsLoading is true.
        /// </summary>
        private void InitializeComponent()
        {
            var mainLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = (Color)FindResource("PageBackgroungColor"),
                Padding = Device.RuntimePlatform == Device.iOS ? new Thickness(0, 20, 0, 0) : new Thickness(0)
            };
            AbsoluteLayout.SetLayoutFlags(mainLayout, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(mainLayout, new Rectangle(0, 0, 1, 1));

            // Navigation bar
            var navBar = new Grid
            {
                BackgroundColor = Color.White,
                ColumnDefinitions = (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("*,2*,*")
            };
            navBar.RowDefinitions.Add(new RowDefinition { Height = (GridLength)FindResource("NavBarHeight") });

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
            navBar.Children.Add(backButton);

            var titleLabel = new Label
            {
                IsVisible = true,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Text = "Time Card Detail",
                FontSize = 18,
                BackgroundColor = Color.Transparent,
                FontFamily = "proximanova-bold",
                TextColor = Color.Black
            };
            Grid.SetColumn(titleLabel, 1);
            navBar.Children.Add(titleLabel);

            var actionsLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 20,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 20, 0)
            };
            Grid.SetColumn(actionsLayout, 2);

            var shareButton = new ImageButton
            {
                Source = "send_icon_080808",
                BackgroundColor = Color.Transparent,
                WidthRequest = 20,
                HeightRequest = 20
            };
            shareButton.SetBinding(ImageButton.CommandProperty, "ShareCommand");
            shareButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsAllow", BindingMode.TwoWay));
            actionsLayout.Children.Add(shareButton);

            var addButton = new ImageButton
            {
                Source = "plus_080808",
                BackgroundColor = Color.Transparent,
                WidthRequest = 20,
                HeightRequest = 20
            };
            addButton.SetBinding(ImageButton.CommandProperty, "AddCommand");
            addButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsAllowPlus", BindingMode.TwoWay));
            actionsLayout.Children.Add(addButton);

            navBar.Children.Add(actionsLayout);
            mainLayout.Children.Add(navBar);

            // Content
            var contentLayout = new StackLayout
            {
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(10, 0, 10, 0)
            };

            var employeeLabel = new Label
            {
                Text = "Employee",
                Margin = new Thickness(10, 5, 0, 0),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Style = (Style)FindResource("LabelTirtiary"),
                FontSize = 13
            };
            contentLayout.Children.Add(employeeLabel);

            employeeEntry = new ExtendedEntry
            {
                Margin = new Thickness(10, 5, 10, 0)
            };
            employeeEntry.StyleId = "employeeEntry";
            employeeEntry.SetValue(Plugin.Controls.ExtendedEntry.ExtendedControls.RoundedCornerView.BorderThicknessProperty, 0f);
            employeeEntry.SetBinding(Plugin.Controls.ExtendedEntry.Base.ExtendedEntryBase.TextProperty, "EmployeeName");
            employeeEntry.Style = (Style)FindResource("ReadOnlyEntryField");
            contentLayout.Children.Add(employeeEntry);

            var headerContainer = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 10,
                Margin = new Thickness(0, 10, 0, 0)
            };
            headerContainer.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30) });
            headerContainer.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var headerGrid = new Grid();
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.5, GridUnitType.Star) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20) });

            AddHeaderLabel(headerGrid, 0, "Date", LayoutOptions.Start, new Thickness(25, 10, 0, 0));
            AddHeaderLabel(headerGrid, 1, "Regular", LayoutOptions.End, new Thickness(0, 10, 10, 0));
            AddHeaderLabel(headerGrid, 2, "OT", LayoutOptions.End, new Thickness(0, 10, 10, 0));
            AddHeaderLabel(headerGrid, 3, "Other", LayoutOptions.End, new Thickness(0, 10, 0, 0));
            AddHeaderLabel(headerGrid, 4, "Total", LayoutOptions.End, new Thickness(0, 10, 0, 0));
            AddHeaderLabel(headerGrid, 5, "", LayoutOptions.Center, new Thickness(20, 10, 1, 0));

            headerContainer.Children.Add(headerGrid);
            contentLayout.Children.Add(headerContainer);

            listViewn = new ListView
            {
                HasUnevenRows = true,
                SeparatorVisibility = SeparatorVisibility.Default,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Transparent
            };
            listViewn.StyleId = "listViewn";
            listViewn.SetBinding(ListView.SelectedItemProperty, new Binding("TimeCardSelectedItem", BindingMode.TwoWay));
            listViewn.SetBinding(ItemsView<Cell>.ItemsSourceProperty, "TimeCardItemList");
            listViewn.ItemTemplate = new DataTemplate(LoadTimeCardItemTemplate);
            contentLayout.Children.Add(listViewn);

            mainLayout.Children.Add(contentLayout);

            // Totals footer
            var footerLayout = new StackLayout
            {
                BackgroundColor = Color.FromRgb(255, 239, 232),
                VerticalOptions = LayoutOptions.End,
                HeightRequest = 100,
                Margin = new Thickness(0)
            };

            var totalsGrid = new Grid
            {
                RowSpacing = 5,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            totalsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            totalsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            totalsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.5, GridUnitType.Star) });
            totalsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            totalsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            totalsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.5, GridUnitType.Star) });

            var totalHoursLayout = new StackLayout
            {
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Vertical
            };
            Grid.SetRow(totalHoursLayout, 0);
            Grid.SetColumn(totalHoursLayout, 0);
            totalHoursLayout.Children.Add(new Label
            {
                Text = "Total Hours",
                Margin = new Thickness(0),
                FontSize = 13,
                FontFamily = "proximanova-bold",
                Style = (Style)FindResource("LabelSecondary"),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start
            });
            totalsGrid.Children.Add(totalHoursLayout);

            var otMargin = Device.RuntimePlatform == Device.Android ? new Thickness(12, 0, 0, 0) : new Thickness(0);
            var otherMargin = Device.RuntimePlatform == Device.iOS || Device.RuntimePlatform == Device.Android
                ? new Thickness(0, 0, 5, 0)
                : new Thickness(0);

            AddTotalColumn(totalsGrid, 1, "Regular", "RegularHours", new Thickness(10, 0, 0, 0));
            AddTotalColumn(totalsGrid, 2, "OT", "OTHours", otMargin);
            AddTotalColumn(totalsGrid, 3, "Other", "OtherHours", otherMargin);
            AddTotalColumn(totalsGrid, 4, "Total", "TotalHours", new Thickness(0, 0, 10, 0));

            footerLayout.Children.Add(totalsGrid);
            mainLayout.Children.Add(footerLayout);

            // Loading overlay
            busyindicator = new SfBusyIndicator();
            busyindicator.StyleId = "busyindicator";
            busyindicator.SetValue(SfBusyIndicator.AnimationTypeProperty, AnimationTypes.SingleCircle);
            busyindicator.SetValue(SfBusyIndicator.ViewBoxWidthProperty, 75);
            busyindicator.SetValue(SfBusyIndicator.ViewBoxHeightProperty, 75);
            busyindicator.SetValue(SfBusyIndicator.TitleProperty, "Loading...");
            busyindicator.SetValue(SfBusyIndicator.TextSizeProperty, 14f);
            busyindicator.BackgroundColor = Color.Transparent;
            busyindicator.TextColor = (Color)FindResource("OriginalPrimary");

            loading2 = new ContentView
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.White,
                Padding = new Thickness(10, 0),
                Content = busyindicator
            };
            loading2.StyleId = "loading2";
            AbsoluteLayout.SetLayoutBounds(loading2, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(loading2, AbsoluteLayoutFlags.All);
            loading2.SetBinding(VisualElement.IsVisibleProperty, "IsLoading");

            var rootLayout = new AbsoluteLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            rootLayout.Children.Add(mainLayout);
            rootLayout.Children.Add(loading2);

            Content = rootLayout;
        }

        /// <summary>
        /// Each header label sits in row 0 of the given column, so the columns match the widths
        /// defined on headerGrid.
        /// </summary>
        private void AddHeaderLabel(Grid grid, int column, string text, LayoutOptions horizontalOptions, Thickness margin)
        {
            var label = new Label
            {
                Text = text,
                FontSize = 13,
                Style = (Style)FindResource("LabelTirtiary"),
                HorizontalOptions = horizontalOptions,
                Margin = margin
            };
            Grid.SetRow(label, 0);
            Grid.SetColumn(label, column);
            grid.Children.Add(label);
        }

        /// <summary>
        /// Stacks a gray caption above a bound value in one footer column; both use the same margin
        /// so they line up.
        /// </summary>
        private void AddTotalColumn(Grid grid, int column, string caption, string valuePath, Thickness margin)
        {
            var layout = new StackLayout
            {
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                Orientation = StackOrientation.Vertical
            };
            Grid.SetRow(layout, 0);
            Grid.SetColumn(layout, column);

            layout.Children.Add(new Label
            {
                Text = caption,
                TextColor = Color.Gray,
                Margin = margin,
                FontSize = 13,
                Style = (Style)FindResource("LabelSecondary"),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Start
            });

            var valueLabel = new Label
            {
                FontFamily = "proximanova-bold",
                Margin = margin,
                FontSize = 13,
                Style = (Style)FindResource("LabelSecondary"),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Start
            };
            // The "{0:N}" format uses the current culture's default of two decimals; under en-US,
            // 7.5 shows as "7.50".
            valueLabel.SetBinding(Label.TextProperty, new Binding(valuePath, stringFormat: "{0:N}"));
            layout.Children.Add(valueLabel);

            grid.Children.Add(layout);
        }

        /// <summary>
        /// Page resources are searched first, then the application's, and null is returned if
        /// neither has the key. Casting that null to Color or GridLength throws, while a Style cast
        /// just yields null.
        /// </summary>
        private object FindResource(string key)
        {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value))
                return value;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
