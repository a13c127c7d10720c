/*
 * Builds the page in code: header, grouped entries, hour totals, and a loading overlay.
 */
using ZenlaNor.Helpers;
using Syncfusion.SfBusyIndicator.XForms;
using Xamarin.Forms;
namespace ZenlaNor.Views
{
    public partial class TimeCardDetailPage : TimeCardDetailPageXaml
    {
        private void InitializeComponent()
        {
            T Resource<T>(string key) => (T)Application.Current.Resources[key];

            Thickness PlatformThickness(Thickness iOS, Thickness android)
            {
                if (Device.RuntimePlatform == Device.iOS)
                    return iOS;
                if (Device.RuntimePlatform == Device.Android)
                    return android;
                return default(Thickness);
            }

            var itemTemplate = new DataTemplate(LoadItemTemplate);
            var footerTemplate = new DataTemplate(LoadFooterTemplate);
            var resources = new ResourceDictionary();
            resources.Add("itemTemplate", itemTemplate);
            resources.Add("footerTemplate", footerTemplate);
            var timeCardDetailDataTemplateSelector = new TimeCardDetailDataTemplateSelector
            {
                ItemTemplate = itemTemplate,
                FooterTemplate = footerTemplate
            };
            resources.Add("timeCardDetailDataTemplateSelector", timeCardDetailDataTemplateSelector);
            Resources = resources;

            var root = new AbsoluteLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var mainLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Resource<Color>("PageBackgroungColor"),
                Padding = Device.RuntimePlatform == Device.iOS ? new Thickness(0, 20, 0, 0) : default(Thickness)
            };
            AbsoluteLayout.SetLayoutFlags(mainLayout, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(mainLayout, new Rectangle(0, 0, 1, 1));

            // Header bar
            var headerGrid = new Grid
            {
                BackgroundColor = Color.White,
                ColumnDefinitions = (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("*,2*,*")
            };
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = Resource<GridLength>("NavBarHeight") });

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
            Grid.SetColumn(backButton, 0);
            backButton.SetBinding(ImageButton.CommandProperty, "BackCommand");
            headerGrid.Children.Add(backButton);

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
            headerGrid.Children.Add(titleLabel);

            var actionLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 20,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 20, 0)
            };
            Grid.SetColumn(actionLayout, 2);

            var shareButton = new ImageButton
            {
                Source = "send_icon_080808",
                BackgroundColor = Color.Transparent,
                WidthRequest = 20,
                HeightRequest = 20
            };
            shareButton.SetBinding(ImageButton.CommandProperty, "ShareCommand");
            shareButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsAllow", BindingMode.TwoWay));
            actionLayout.Children.Add(shareButton);

            var addButton = new ImageButton
            {
                Source = "plus_080808",
                BackgroundColor = Color.Transparent,
                WidthRequest = 20,
                HeightRequest = 20
            };
            addButton.SetBinding(ImageButton.CommandProperty, "AddCommand");
            addButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsAllowPlus", BindingMode.TwoWay));
            actionLayout.Children.Add(addButton);

            headerGrid.Children.Add(actionLayout);
            mainLayout.Children.Add(headerGrid);

            // Date
            var dateLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0),
                FontSize = 14,
                Style = Resource<Style>("LabelHeaderSecondary")
            };
            dateLabel.SetBinding(Label.TextProperty, "TodayDate");
            mainLayout.Children.Add(dateLabel);

            // Time card entries
            var listView = new ListView
            {
                BackgroundColor = Color.Transparent,
                SeparatorVisibility = SeparatorVisibility.None,
                HasUnevenRows = true,
                IsGroupingEnabled = true,
                ItemTemplate = timeCardDetailDataTemplateSelector,
                GroupHeaderTemplate = new DataTemplate(new EmployeeHeaderTemplate().LoadDataTemplate)
            };
            listView.SetBinding(ListView.ItemsSourceProperty, "GroupListDataList");
            listView.SetBinding(ListView.SelectedItemProperty, new Binding("TimeCardSelectedItem", BindingMode.TwoWay));
            mainLayout.Children.Add(listView);

            // Totals footer
            var footerLayout = new StackLayout
            {
                BackgroundColor = Color.FromRgb(255, 239, 232),
                VerticalOptions = LayoutOptions.End,
                HeightRequest = 100,
                Margin = new Thickness(0, 0, 0, 0)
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
                Margin = new Thickness(0, 0, 0, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Vertical
            };
            Grid.SetRow(totalHoursLayout, 0);
            Grid.SetColumn(totalHoursLayout, 0);
            totalHoursLayout.Children.Add(new Label
            {
                Text = "Total Hours",
                FontSize = 13,
                Style = Resource<Style>("LabelSecondary"),
                FontFamily = "proximanova-bold",
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start,
                Margin = PlatformThickness(new Thickness(0, 0, 0, 0), new Thickness(0, 0, 0, 0))
            });
            totalsGrid.Children.Add(totalHoursLayout);

            var regularLayout = new StackLayout
            {
                Margin = new Thickness(0, 0, 0, 0),
                Spacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical
            };
            Grid.SetRow(regularLayout, 0);
            Grid.SetColumn(regularLayout, 1);
            regularLayout.Children.Add(new Label
            {
                Text = "Regular",
                TextColor = Color.Gray,
                FontSize = 13,
                Style = Resource<Style>("LabelSecondary"),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Margin = PlatformThickness(new Thickness(10, 0, 0, 0), new Thickness(10, 0, 0, 0))
            });
            var regularHoursLabel = new Label
            {
                FontSize = 13,
                FontFamily = "proximanova-bold",
                Style = Resource<Style>("LabelSecondary"),
                LineBreakMode = LineBreakMode.NoWrap,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Margin = PlatformThickness(new Thickness(10, 0, 0, 0), new Thickness(10, 0, 0, 0))
            };
            regularHoursLabel.SetBinding(Label.TextProperty, new Binding("RegularHours", stringFormat: "{0:N}"));
            regularLayout.Children.Add(regularHoursLabel);
            totalsGrid.Children.Add(regularLayout);

            var overtimeLayout = new StackLayout
            {
                Margin = new Thickness(0, 0, 0, 0),
                Spacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical
            };
            Grid.SetRow(overtimeLayout, 0);
            Grid.SetColumn(overtimeLayout, 2);
            overtimeLayout.Children.Add(new Label
            {
                Text = "OT",
                TextColor = Color.Gray,
                FontSize = 13,
                Style = Resource<Style>("LabelSecondary"),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Margin = PlatformThickness(new Thickness(0, 0, 0, 0), new Thickness(12, 0, 0, 0))
            });
            var overtimeHoursLabel = new Label
            {
                FontSize = 13,
                FontFamily = "proximanova-bold",
                Style = Resource<Style>("LabelSecondary"),
                LineBreakMode = LineBreakMode.NoWrap,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Margin = PlatformThickness(new Thickness(0, 0, 0, 0), new Thickness(12, 0, 0, 0))
            };
            overtimeHoursLabel.SetBinding(Label.TextProperty, new Binding("OTHours", stringFormat: "{0:N}"));
            overtimeLayout.Children.Add(overtimeHoursLabel);
            totalsGrid.Children.Add(overtimeLayout);

            var otherLayout = new StackLayout
            {
                Margin = new Thickness(0, 0, 0, 0),
                Spacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical
            };
            Grid.SetRow(otherLayout, 0);
            Grid.SetColumn(otherLayout, 3);
            otherLayout.Children.Add(new Label
            {
                Text = "Other",
                TextColor = Color.Gray,
                FontSize = 13,
                Style = Resource<Style>("LabelSecondary"),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Margin = PlatformThickness(new Thickness(0, 0, 0, 0), new Thickness(0, 0, 0, 0))
            });
            var otherHoursLabel = new Label
            {
                FontSize = 13,
                FontFamily = "proximanova-bold",
                Style = Resource<Style>("LabelSecondary"),
                LineBreakMode = LineBreakMode.NoWrap,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Margin = PlatformThickness(new Thickness(0, 0, 0, 0), new Thickness(0, 0, 0, 0))
            };
            otherHoursLabel.SetBinding(Label.TextProperty, new Binding("OtherHours", stringFormat: "{0:N}"));
            otherLayout.Children.Add(otherHoursLabel);
            totalsGrid.Children.Add(otherLayout);

            var totalLayout = new StackLayout
            {
                Margin = new Thickness(0, 0, 0, 0),
                Spacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical
            };
            Grid.SetRow(totalLayout, 0);
            Grid.SetColumn(totalLayout, 4);
            totalLayout.Children.Add(new Label
            {
                Text = "Total",
                TextColor = Color.Gray,
                FontSize = 13,
                Style = Resource<Style>("LabelSecondary"),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Margin = PlatformThickness(new Thickness(0, 0, 15, 0), new Thickness(0, 0, 5, 0))
            });
            var totalHoursLabel = new Label
            {
                FontSize = 13,
                FontFamily = "proximanova-bold",
                Style = Resource<Style>("LabelSecondary"),
                LineBreakMode = LineBreakMode.NoWrap,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Margin = PlatformThickness(new Thickness(0, 0, 15, 0), new Thickness(0, 0, 5, 0))
            };
            totalHoursLabel.SetBinding(Label.TextProperty, new Binding("TotalHours", stringFormat: "{0:N}"));
            totalLayout.Children.Add(totalHoursLabel);
            totalsGrid.Children.Add(totalLayout);

            footerLayout.Children.Add(totalsGrid);
            mainLayout.Children.Add(footerLayout);
            root.Children.Add(mainLayout);

            // Loading overlay
            var loadingView = new ContentView
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.White,
                Padding = new Thickness(10, 0)
            };
            AbsoluteLayout.SetLayoutBounds(loadingView, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(loadingView, AbsoluteLayoutFlags.All);
            loadingView.SetBinding(VisualElement.IsVisibleProperty, "IsLoading");

            var busyIndicator = new SfBusyIndicator();
            busyIndicator.SetValue(SfBusyIndicator.AnimationTypeProperty, AnimationTypes.Gear);
            busyIndicator.SetValue(SfBusyIndicator.ViewBoxWidthProperty, 75);
            busyIndicator.SetValue(SfBusyIndicator.ViewBoxHeightProperty, 75);
            busyIndicator.SetValue(SfBusyIndicator.TitleProperty, "Loading...");
            busyIndicator.SetValue(SfBusyIndicator.TextSizeProperty, 14f);
            busyIndicator.BackgroundColor = Color.Transparent;
            busyIndicator.TextColor = Resource<Color>("OriginalPrimary");
            loadingView.Content = busyIndicator;
            root.Children.Add(loadingView);

            this.lstView = listView;
            this.loading2 = loadingView;
            this.busyindicator = busyIndicator;

            Content = root;
        }
    }
}
