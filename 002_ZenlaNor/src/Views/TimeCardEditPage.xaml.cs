/*
 * Sets up the time card editing page and keeps it in step with the note and punch editor screens.
 * The constructor loads the XAML, gives the punch list a row template built in code, and
 * subscribes to note messages, which it copies into the view model. Each time the page appears it
 * re-enables Add Punch. When a shared setting flag reads "True", it clears the flag and reloads
 * the card, either from the current card or from a stored entry id. Each row is a framed
 * four-column grid whose labels bind to properties of the row's item.
 */
using ZenlaNor.Constants;
using ZenlaNor.Extensions;
using ZenlaNor.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenlaNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TimeCardEditPage : TimeCardEditPageXaml
    {
        public TimeCardEditPage()
        {
            InitializeComponent();
            // The template calls CreateTimeRecordCell for every row the list builds, so each row
            // gets its own grid, labels and bindings.
            punchListView.ItemTemplate = new DataTemplate(CreateTimeRecordCell);

            // The note screen sends the time card note under "timecardnote".
            MessagingCenter.Subscribe<ViewModels.PtoNoteViewModel, string>(this, Constants.Global.TIME_CARD_NOTE, (sender, note) =>
            {
                // A note that arrives before the page has a view model is dropped.
                if (ViewModel != null)
                {
                    ViewModel.Note = note;
                    ViewModel.IsTimeCardEdit = true;
                }
            });
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Add Punch and Add Hours turn themselves off while they open the punch editor.
            if (ViewModel != null)
                ViewModel.IsAddPunchEnabled = true;
            // The punch editor sets the flag after saving or deleting a punch of this entry.
            if (SettingHelper.RefreshTimeCard == "True" && ViewModel?.TimeCard != null)
            {
                // The flag is cleared before the reload so later appearances do not reload again
                // unless the editor sets it once more. The load is not awaited, so OnAppearing
                // returns before it finishes.
                SettingHelper.RefreshTimeCard = "False";
                ViewModel.LoadTimeCardAsync(ViewModel.TimeCard);
            }
            // A card opened as new learns its entry from the punch editor's save.
            else if (SettingHelper.RefreshTimeCard == "True" && ViewModel != null && TryConvert.ToInt64(SettingHelper.RefreshTimeCardId, 0) > 0)
            {
                SettingHelper.RefreshTimeCard = "False";
                // The item passed here carries only the entry id; the load works from that id
                // alone.
                ViewModel.LoadTimeCardAsync(new Models.Entities.TimeCardItem { TimeCardEntryID = SettingHelper.RefreshTimeCardId });
            }
        }

        private ViewCell CreateTimeRecordCell()
        {
            // The negative top and bottom margins pull the grid into the frame's padding so the
            // 55-high frame stays compact.
            var grid = new Grid
            {
                Margin = new Thickness(0, -10, 0, -10)
            };
            // The star weights 1.0, 3.6, 0.9 and 0.3 add up to 5.8, so the time column gets
            // 3.6/5.8, about 62% of the width.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.0, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3.6, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.9, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.3, GridUnitType.Star) });

            var recordLabel = CreateSecondaryLabel(0, 12, "RecordLabel");
            recordLabel.Margin = new Thickness(0);
            grid.Children.Add(recordLabel);

            var timeLabel = CreateSecondaryLabel(1, 13, "TimeLabel");
            grid.Children.Add(timeLabel);

            var hoursLabel = CreateSecondaryLabel(2, 13, "HoursLabel");
            // The negative right margin, together with End alignment, pushes the hours text toward
            // the arrow column.
            hoursLabel.Margin = new Thickness(0, 0, -7, 0);
            hoursLabel.HorizontalOptions = LayoutOptions.End;
            grid.Children.Add(hoursLabel);

            var arrow = new Image
            {
                Margin = new Thickness(0),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End,
                HeightRequest = 10,
                WidthRequest = 10,
                Source = ImageSource.FromFile("arrow_right_ff621a")
            };
            Grid.SetRow(arrow, 0);
            Grid.SetColumn(arrow, 3);
            grid.Children.Add(arrow);

            var frame = new Frame
            {
                HeightRequest = 55,
                Margin = new Thickness(0, 0, 0, 5),
                BackgroundColor = Color.FromRgb(243, 243, 243),
                HasShadow = false,
                CornerRadius = 10,
                Content = grid
            };

            var cell = new ExtendedViewCell();
            // A transparent selected background keeps a tapped row from being tinted.
            cell.SetValue(ExtendedViewCell.SelectedBackgroundColorProperty, Color.Transparent);
            cell.View = frame;
            return cell;
        }

        private Label CreateSecondaryLabel(int column, double fontSize, string textPath)
        {
            var label = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                FontSize = fontSize,
                Style = FindStyle("LabelSecondary")
            };
            Grid.SetRow(label, 0);
            Grid.SetColumn(label, column);
            // All three labels bind their decoration to the same OverrideDecoration value, so a
            // row's text is decorated as a whole.
            label.SetBinding(Label.TextDecorationsProperty, "OverrideDecoration");
            label.SetBinding(Label.TextProperty, textPath);
            return label;
        }

        private Style FindStyle(string key)
        {
            // The page's resources are searched before the application's. If the key holds
            // something other than a Style, the result is null and the application resources are
            // not tried.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value as Style;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value as Style;
            // A null Style leaves the label with its default look.
            return null;
        }
    }
}
