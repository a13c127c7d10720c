/*
 * Builds a list cell for the schedule page entirely in code, with no XAML template. Its left
 * column shows the day of month stacked over a weekday label. Its main column holds a white
 * rounded card with a colored side bar, a start–end time line and location notes. Every changing
 * value comes from bindings to the cell's binding context: DayOfMonth, DayCustom, ColorCustom,
 * StartTime, EndTime and LocationNotes.
 */
using ZenlaNor.Constants;
using ZenlaNor.Interfaces;
using ZenlaNor.Models;
using ZenlaNor.Views;
using ZenlaNor.ViewModels;
using ZenlaNor.Extensions;
using Xamarin.Forms.Internals;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Essentials;
using Newtonsoft.Json;
using ZXing.Mobile;
using System.Net.Http;
using Plugin.DeviceInfo;

namespace ZenlaNor.Views
    {
        [XamlFilePath("Views\\Schedule\\SchedulePage.xaml")]
        public partial class SchedulePage : SchedulePageXaml, IContentPageTabView
        {
            /// <summary>
            /// Each instance builds its own view tree in the constructor, and its bindings resolve
            /// against whatever object the list assigns as the cell's binding context.
            /// </summary>
            public class TemplateViewCellExt : ExtendedViewCell
            {
                public TemplateViewCellExt()
                {
                    SelectedBackgroundColor = Color.Transparent;
                    Grid grid = new Grid { BackgroundColor = Color.Transparent, Margin = new Thickness(0, 2, 10, 2), HorizontalOptions = LayoutOptions.FillAndExpand, RowSpacing = 0};
                    grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                    // The three columns are a fixed 40 units for the date, the remaining width for
                    // the card, and a 1-unit column that gets no child here and so only reserves
                    // that sliver at the right edge.
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1) });
                    // The resource lookups throw if the key is missing or if the stored value is
                    // not a Style. The string "14" has no decimal separator, so double.Parse
                    // yields 14 under any culture.
                    Label dayOfMonthLabel = new Label { Style = (Style)(Application.Current.Resources["LabelSecondary"]), LineBreakMode = LineBreakMode.NoWrap ,HorizontalOptions = LayoutOptions.Center , FontSize = double.Parse("14")};
                    dayOfMonthLabel.SetBinding(Label.TextProperty, "DayOfMonth");
                    // The stack's width request of 40 matches the first column. It is given no
                    // Grid.SetColumn call, so it defaults to row 0, column 0.
                    StackLayout stackLayoutDayOfMonthWeekday = new StackLayout { VerticalOptions = LayoutOptions.Center, Children = { dayOfMonthLabel }, Orientation = StackOrientation.Vertical, WidthRequest = 40, Margin = new Thickness(10, 0, 0, 0), HorizontalOptions = LayoutOptions.Start };
                    // The -5 top margin pulls the weekday label up, tight under the day number.
                    Label dayLabel = new Label { Style = (Style)(Application.Current.Resources["LabelTirtiary"]), LineBreakMode = LineBreakMode.NoWrap, FontFamily = "proximanova-bold" , HorizontalOptions = LayoutOptions.Center, Margin = new Thickness(0, -5, 0, 0), FontSize = double.Parse("14") };
                    dayLabel.SetBinding(Label.TextProperty, "DayCustom");
                    stackLayoutDayOfMonthWeekday.Children.Add(dayLabel);
                    grid.Children.Add(stackLayoutDayOfMonthWeekday);
                    Frame frame = new Frame { HasShadow = false, Margin = new Thickness(10, 0, 0, 0), BackgroundColor = Color.White, CornerRadius = 10, HorizontalOptions = LayoutOptions.FillAndExpand};
                    Grid.SetRow(frame, 0);
                    Grid.SetColumn(frame, 1);
                    BoxView colorBar = new BoxView { VerticalOptions = LayoutOptions.Fill, WidthRequest = 5 };
                    colorBar.SetBinding(VisualElement.BackgroundColorProperty, "ColorCustom");
                    // The -20 left, top and bottom margins cancel the Frame's default padding of
                    // 20, so the color bar runs to the card's edges. The right side keeps its
                    // padding.
                    StackLayout stackLayoutColor = new StackLayout { Orientation = StackOrientation.Horizontal, Margin = new Thickness(-20, -20, 0, -20), Children = { colorBar } };
                    StackLayout stackLayoutInfo = new StackLayout { VerticalOptions = LayoutOptions.Center , Margin = new Thickness(10, 0, 0, 0) };
                    Label startTimeLabel = new Label { Style = (Style)(Application.Current.Resources["LabelPrimary"]), LineBreakMode = LineBreakMode.NoWrap, Margin = new Thickness(0, 0, 0, 0), FontSize = double.Parse("15") };
                    startTimeLabel.SetBinding(Label.TextProperty, "StartTime");
                    Label endTimeLabel = new Label { Style = (Style)(Application.Current.Resources["LabelPrimary"]), LineBreakMode = LineBreakMode.NoWrap, Margin = new Thickness(0, 0, 0, 0), FontSize = double.Parse("15") };
                    endTimeLabel.SetBinding(Label.TextProperty, "EndTime");
                    // The two bound times sit on either side of a literal "-" label, spaced apart
                    // by the StackLayout's default spacing.
                    StackLayout startEndWeek = new StackLayout { Orientation = StackOrientation.Horizontal, Margin = new Thickness(0, 10, 0, 0), Children = { startTimeLabel, new Label { Style = (Style)(Application.Current.Resources["LabelPrimary"]), Text = "-", LineBreakMode = LineBreakMode.NoWrap, Margin = new Thickness(0, 0, 0, 0), FontSize = double.Parse("15") }, endTimeLabel } };
                    stackLayoutInfo.Children.Add(startEndWeek);
                    // The fontSizeSmall resource must hold a boxed double, or this cast throws
                    // InvalidCastException.
                    Label locationNotesLabel = new Label { TextColor = (Color)(Application.Current.Resources["PrimaryLabelTextColor"]), FontSize = (double)(Application.Current.Resources["fontSizeSmall"]), FontFamily = "proximanova-bold", Margin = new Thickness(0, 0, 0, 0) };
                    locationNotesLabel.SetBinding(Label.TextProperty, "LocationNotes");
                    stackLayoutInfo.Children.Add(locationNotesLabel);
                    // The info stack is added after the color bar in the horizontal stack, so the
                    // bar stays at the left of the card.
                    stackLayoutColor.Children.Add(stackLayoutInfo);
                    frame.Content = stackLayoutColor;
                    grid.Children.Add(frame);
                    View = grid;
                }
            }
        }
    }
