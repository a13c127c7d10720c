/*
 * Builds the PTO dashboard page and the cell layout for its request list; the layout and its
 * bindings are set in code, not markup. The constructor first loads the markup-defined controls
 * and then assigns the list's item template, which describes one card per row. Each card is a grid
 * with a white rounded frame behind labels, which are bound by name to properties of the row item,
 * and a trailing arrow image. The two public lifecycle methods let a tab host start the page's
 * appearing and disappearing logic.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.CommunityToolkit.UI.Views;
using Syncfusion.SfBusyIndicator.XForms;
using ZenlaNor.Constants;
using ZenlaNor.Interfaces;
using ZenlaNor.Models;
using ZenlaNor.Extensions;
using ZenlaNor.Services;

namespace ZenlaNor.Views
{
    public partial class PTODashboardPage : PTODashboardPageXaml, IContentPageTabView
	{
        public PTODashboardPage()
        {
            InitializeComponent();
            // This must follow InitializeComponent, because lvPTORequests only exists once the
            // markup has been loaded.
            LoadDataTemplate();
        }

        /// <summary>
        /// Forwards to OnAppearing so that a tab host using IContentPageTabView can run the page's
        /// appearing logic when its tab is shown.
        /// </summary>
        public void OnContentAppearing()
        {
            OnAppearing();
        }

        public void OnContentDisappearing()
        {
            // Mirrors OnContentAppearing for when the tab is left.
            OnDisappearing();
        }

        protected override void LoadDataTemplate() 
        {
            // The factory runs once for each cell the list creates, so every row gets its own
            // views and its own row and column definitions.
            lvPTORequests.ItemTemplate = new DataTemplate(() =>
            {
                var row = new RowDefinition { Height = new GridLength(40) };
                // The first column is fixed at 120 and the other five share the rest equally; at a
                // width of 420, ignoring spacing, each star column gets 60.
                var columnA = new ColumnDefinition { Width = 120 };
                var columnB = new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) };
                var columnC = new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) };
                var columnD = new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) };
                var columnE = new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) };
                var columnF = new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) };

                var outerFrame = new Frame
                {
                    CornerRadius = 10,
                    BackgroundColor = Color.White,
                    HasShadow = false,
                    Padding = 0
                };
                // The frame spans columns 0 to 4 and is the first child, so it draws beneath the
                // labels as the card's rounded white background.
                Grid.SetColumnSpan(outerFrame, 5);

                var ptoTypeLabel = new Label
                {
                    Style = (Style)Application.Current.Resources["LabelSecondary"],
                    FontSize = 15,
                    HorizontalOptions = LayoutOptions.StartAndExpand, 
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Thickness(20, 0, 0, 0),
                    LineBreakMode = LineBreakMode.NoWrap
                };
                Grid.SetColumn(ptoTypeLabel, 0);
                ptoTypeLabel.SetBinding(Label.TextProperty, "PTOTypeLabel");

                var accruedLabel = new Label
                {
                    Style = (Style)Application.Current.Resources["LabelSecondary"],
                    FontSize = 15,
                    VerticalOptions = LayoutOptions.Center, 
                    HorizontalOptions = LayoutOptions.Start,
                    Margin = new Thickness(0, 0, -20, 0),
                    LineBreakMode = LineBreakMode.NoWrap
                };
                Grid.SetColumn(accruedLabel, 1);
                accruedLabel.SetBinding(Label.TextProperty, "AllottedAccruedHours");

                var availableHoursLabel = new Label
                {
                    Style = (Style)Application.Current.Resources["LabelSecondary"],
                    FontSize = 15,
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Thickness(0, 0, 0, 0),
                    LineBreakMode = LineBreakMode.NoWrap
                };
                Grid.SetColumn(availableHoursLabel, 2);
                // This label shows the item's UsedHours in column 2.
                availableHoursLabel.SetBinding(Label.TextProperty, "UsedHours");

                var usedHoursLabel = new Label
                {
                    Style = (Style)Application.Current.Resources["LabelSecondary"],
                    FontSize = 15,
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Thickness(10, 0, -15, 0),
                    LineBreakMode = LineBreakMode.NoWrap
                };
                Grid.SetColumn(usedHoursLabel, 3);
                // This label shows the item's RemainingHours in column 3.
                usedHoursLabel.SetBinding(Label.TextProperty, "RemainingHours");

                var arrowImage = new Image
                {
                    Source = ImageSource.FromFile("arrow_right_ff621a.png"),
                    HeightRequest = 15,
                    WidthRequest = 15,
                    Margin = new Thickness(10, 0, 0, 0),
                    Aspect = Aspect.AspectFit,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center
                };
                Grid.SetColumn(arrowImage, 4);

                var content = new Grid
                {
                    BackgroundColor = Color.Transparent,
                    Margin = new Thickness(0, 2, 0, 2),
                    RowSpacing = 0,
                    RowDefinitions = { row },
                    ColumnDefinitions = { columnA, columnB, columnC, columnD, columnE, columnF },
                    Children =
                    {
                        outerFrame,
                        ptoTypeLabel,
                        accruedLabel,
                        availableHoursLabel,
                        usedHoursLabel,
                        arrowImage
                    }
                };

                // The selected row gets a light grey background of RGB 240, 240, 240.
                return new ExtendedViewCell { View = content, SelectedBackgroundColor = Color.FromRgb(240, 240, 240) };
            });
        }
 	}
}
