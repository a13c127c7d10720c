/*
 * Shows a tab page listing time card summaries, building each row in code as a grid with an
 * approval icon, a name, four numeric sums and an arrow. The constructor installs a DataTemplate
 * whose factory, CreateSummaryItemCell, runs for each row, and every label in the row binds by
 * path to that row's item. Whenever the page appears, directly or through the tab host's
 * OnContentAppearing, a string flag in SettingHelper triggers the view model's refresh command.
 * Choosing a pay period in the picker pushes its ID into the view model.
 */
using ZenlaNor.Extensions;
using ZenlaNor.Helpers;
using ZenlaNor.Interfaces;
using ZenlaNor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace ZenlaNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TimeCardSummaryPage : TimeCardSummaryPageXaml, IContentPageTabView
    {
        public TimeCardSummaryPage()
        {
            InitializeComponent();
            // This runs after InitializeComponent because summaryListView only exists once the
            // XAML has loaded.
            summaryListView.ItemTemplate = new DataTemplate(CreateSummaryItemCell);
        }

        public void OnContentAppearing()
        {
            // The tab host calls this on a tab switch, so the same refresh check runs as on a
            // normal page appearance.
            OnAppearing();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The time card editor sets the flag after saving or deleting an entry.
            if (SettingHelper.RefreshListItem == "True" && ViewModel != null)
            {
                // The flag is cleared before the refresh runs, so one save or delete causes
                // exactly one refresh. If ViewModel is null, the flag stays "True" and the refresh
                // happens on a later appearance instead.
                SettingHelper.RefreshListItem = "False";
                ViewModel.RefreshCommand.Execute(null);
            }
        }

        public void OnContentDisappearing()
        {
            OnDisappearing();
        }

        private void PayPeriodPicker_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // A null selection or an item that is not a ListItem is ignored, and so is a selection
            // made while ViewModel is null.
            if (payPeriodPicker.SelectedItem is Models.Entities.ListItem payPeriod && ViewModel != null)
            {
                ViewModel.SelectedPayPeriodID = payPeriod.ID;
            }
        }

        private ExtendedViewCell CreateSummaryItemCell()
        {
            var cell = new ExtendedViewCell();
            cell.SetValue(ExtendedViewCell.SelectedBackgroundColorProperty, Color.FromRgb(240, 240, 240));

            var grid = new Grid
            {
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(0, 5, 0, 5)
            };
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });
            // There are seven columns: an auto-sized icon column, a name column, three sum
            // columns, a total column and a fixed 20-unit arrow column. The star weights 2.6, 1,
            // 1, 1 and 1.1 add up to 6.7, so the name column gets about 39% of the width left
            // after the auto and fixed columns.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2.6, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20) });

            var frame = new Frame
            {
                CornerRadius = 10,
                BackgroundColor = Color.Transparent,
                HasShadow = false,
                Padding = new Thickness(0)
            };
            // The frame spans columns 0 to 5 and leaves out the arrow column.
            Grid.SetColumnSpan(frame, 6);
            grid.Children.Add(frame);

            var approvedImage = new Image
            {
                Source = ImageSource.FromFile("Approved"),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 15,
                WidthRequest = 15
            };
            Grid.SetColumn(approvedImage, 0);
            // The icon is visible only while the item's IsApproved value is true.
            approvedImage.SetBinding(VisualElement.IsVisibleProperty, "IsApproved");
            grid.Children.Add(approvedImage);

            var nameLabel = new Label
            {
                Style = FindStyle("LabelSecondary"),
                FontSize = 13,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(5, 0, 0, 0)
            };
            Grid.SetColumn(nameLabel, 1);
            nameLabel.SetBinding(Label.TextProperty, "LongName");
            grid.Children.Add(nameLabel);

            grid.Children.Add(CreateSumLabel(2, "RegularSum"));
            grid.Children.Add(CreateSumLabel(3, "OverTimeSum"));
            grid.Children.Add(CreateSumLabel(4, "OtherSum"));
            grid.Children.Add(CreateSumLabel(5, "TotalSum"));

            var arrowImage = new Image
            {
                Source = ImageSource.FromFile("arrow_right_ff621a.png"),
                HeightRequest = 15,
                WidthRequest = 15,
                Margin = new Thickness(0),
                Aspect = Aspect.AspectFit,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start
            };
            Grid.SetColumn(arrowImage, 6);
            grid.Children.Add(arrowImage);

            cell.View = grid;
            return cell;
        }

        private Label CreateSumLabel(int column, string path)
        {
            var label = new Label
            {
                Style = FindStyle("LabelSecondary"),
                FontSize = 13,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0),
                LineBreakMode = LineBreakMode.NoWrap
            };
            Grid.SetColumn(label, column);
            // The "N" format uses the current culture with two decimals, so 1234.5 shows as
            // "1,234.50" under en-US.
            label.SetBinding(Label.TextProperty, new Binding(path, stringFormat: "{0:N}"));
            return label;
        }

        /// <summary>
        /// Page resources are checked first, then application resources. The method returns null if
        /// the key is missing or the value is not a Style, and the label then keeps its default
        /// look.
        /// </summary>
        private Style FindStyle(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value as Style;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value as Style;
            return null;
        }
    }

}
