/*
 * Builds one list row as an ExtendedViewCell whose two-row, six-column Grid shows the entry's day
 * and punch text on top, then its date, four hour totals and an arrow underneath, with a thin
 * separator at the bottom. Each label takes its text from a named property of the cell's binding
 * context, so the row changes with whatever item it is bound to. Every call creates a new set of
 * controls. Application.Current must already hold a "LabelSecondary" style, because the indexer
 * throws if the key is missing.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZenlaNor.Extensions;
using ZenlaNor.Helpers;
using Rg.Plugins.Popup.Pages;
using ZenlaNor.Views;
using Syncfusion.SfBusyIndicator.XForms;
using ZenlaNor.ViewModels;
using ZenlaNor.Models;

namespace ZenlaNor.Views
{
    public partial class TimeCardDetailPage : TimeCardDetailPageXaml
	{
		/// <summary>
		/// Returns the cell typed as object, so callers get no ExtendedViewCell members without a
		/// cast.
		/// </summary>
		private static object LoadItemTemplate()
		{
            // The transparent frame with no shadow covers both rows and all six columns. It is the
            // first child, so it is drawn behind every other view.
            var frame = new Frame{
                CornerRadius= 10,
                BackgroundColor=Color.Transparent,
                HasShadow=false,
                Padding=new Thickness(0),
            };
            Grid.SetColumnSpan(frame, 6);
            Grid.SetRowSpan(frame, 2);

            var dayLabel = new Label{
                Style = (Style)Application.Current.Resources["LabelSecondary"],
                FontSize = 10,
                HorizontalOptions=LayoutOptions.Start,
                VerticalOptions=LayoutOptions.Center,
                Margin= new Thickness(30, 5, 0,0),
            };
            Grid.SetColumn(dayLabel, 0);
            Grid.SetRow(dayLabel, 0);
            Grid.SetColumnSpan(dayLabel, 6);
            // The day label shares row 0 with the punch label below it. The day label sits at the
            // left with a 30-unit inset, and the punch label is centred, so long text in either
            // one can run into the other.
            dayLabel.SetBinding(Label.TextProperty, "TimeCardEntryDay");

            var punchLabel = new Label{
                Style = (Style)Application.Current.Resources["LabelSecondary"],
                FontSize = 10,
                HorizontalOptions=LayoutOptions.Center,
                VerticalOptions=LayoutOptions.Center,
                Margin= new Thickness(0, 5, 0,0),
            };
            Grid.SetColumn(punchLabel, 0);
            Grid.SetRow(punchLabel, 0);
            Grid.SetColumnSpan(punchLabel, 6);
            punchLabel.SetBinding(Label.TextProperty, "PunchInOutInfo");

            var dateLabel = new Label{
                FontSize = 13,
                Style = (Style)Application.Current.Resources["LabelSecondary"],
                HorizontalOptions=LayoutOptions.StartAndExpand,
                VerticalOptions=LayoutOptions.Center,
                Margin = new Thickness(10, 0, 0, 0)
            };
            Grid.SetColumn(dateLabel, 0);
            Grid.SetRow(dateLabel, 1);
            // Unlike the labels above it, the date has no column span, so it is limited to column
            // 0. That column takes the 3.8* width share.
            dateLabel.SetBinding(Label.TextProperty, "TimeCardEntryDate");

            var regularHoursLabel = new Label{
                FontSize = 13,
                Style = (Style)Application.Current.Resources["LabelSecondary"],
                VerticalOptions=LayoutOptions.Center,
                HorizontalOptions=LayoutOptions.End,
                Margin = new Thickness(0, 0, 0, 0)
            };
            Grid.SetColumn(regularHoursLabel, 1);
            Grid.SetRow(regularHoursLabel, 1);
            // The "{0:N}" format uses the current culture's group separator and two decimals by
            // default. For example, 8.5 shows as "8.50" and 1234.5 as "1,234.50" in an en-US
            // culture.
            regularHoursLabel.SetBinding(Label.TextProperty, "RegularHours", stringFormat: "{0:N}");

            var overTimeLabel = new Label{
                FontSize = 13,
                Style = (Style)Application.Current.Resources["LabelSecondary"],
                HorizontalOptions=LayoutOptions.End,
                VerticalOptions=LayoutOptions.Center,
                Margin = new Thickness(0,0,0,0)
            };
            Grid.SetColumn(overTimeLabel, 2);
            Grid.SetRow(overTimeLabel, 1);
            overTimeLabel.SetBinding(Label.TextProperty, "OverTimeSum", stringFormat: "{0:N}");

            var otLabel = new Label{
                FontSize = 13,
                Style = (Style)Application.Current.Resources["LabelSecondary"],
                HorizontalOptions=LayoutOptions.End,
                VerticalOptions=LayoutOptions.Center,
                Margin = new Thickness(0, 0, 0, 0)
            };
            Grid.SetColumn(otLabel, 3);
            Grid.SetRow(otLabel, 1);
            // Columns 1 to 4 hold, in order, RegularHours, OverTimeSum, OTSum and TotalHours, all
            // right-aligned so the decimals line up.
            otLabel.SetBinding(Label.TextProperty, "OTSum", stringFormat: "{0:N}");

            var totalHoursLabel = new Label{
                FontSize = 13,
                Style = (Style)Application.Current.Resources["LabelSecondary"],
                HorizontalOptions=LayoutOptions.End,
                VerticalOptions=LayoutOptions.Center,
                Margin = new Thickness(0, 0, 0, 0)
            };
            Grid.SetColumn(totalHoursLabel, 4);
            Grid.SetRow(totalHoursLabel, 1);
            totalHoursLabel.SetBinding(Label.TextProperty, "TotalHours", stringFormat: "{0:N}");

            var arrowImage = new Image {
                Source="arrow_right_ff621a.png",
                HeightRequest=15,
                WidthRequest=15,
                Margin = new Thickness(0, 0, 0, 0),
                Aspect=Aspect.AspectFit,
                VerticalOptions=LayoutOptions.Center,
                HorizontalOptions=LayoutOptions.Start,
            };
            Grid.SetRow(arrowImage, 0);
            Grid.SetRowSpan(arrowImage, 2);
            // The arrow takes the fixed 20-unit last column and spans both rows, so the 15x15
            // image is centred on the whole row's height.
            Grid.SetColumn(arrowImage, 5);

            var separator = new BoxView
            {
                HeightRequest=0.8,
                HorizontalOptions=LayoutOptions.FillAndExpand,
                VerticalOptions=LayoutOptions.End,
                Color=Color.FromRgb(208,212,220)
            };
            Grid.SetRow(separator, 1);
            // With no column set, the separator starts at column 0 and spans all six columns.
            // VerticalOptions.End pins its 0.8-unit line to the bottom of row 1, the bottom edge
            // of the row.
            Grid.SetColumnSpan(separator, 6);

            // Rows are a fixed 20 and 30 units. Once the fixed 20-unit last column is taken out,
            // the star columns split the remaining width in a 3.8 : 1 : 1 : 1 : 1 ratio. For
            // example, with 330 units left, column 0 gets 330 × 3.8 / 7.8 ≈ 160.8 and each hour
            // column gets about 42.3. The order of Children also sets the drawing order, so later
            // children are drawn on top.
            return new ExtendedViewCell
            {
                SelectedBackgroundColor = Color.FromRgb(240, 240, 240),
                View =
                    new Grid
                    {
                        BackgroundColor = Color.Transparent,
                        Margin= new Thickness(10, 5, 10, 5),
                        RowDefinitions =
                        {
                             new RowDefinition { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("20") },
                             new RowDefinition { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("30") }
                         },
                        ColumnDefinitions =
                        {
                             new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("3.8*") },
                             new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") },
                             new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") },
                             new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") },
                             new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") },
                             new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("20") }
                         },
                        Children =
                        {
                            frame,
                            dayLabel,
                            punchLabel,
                            dateLabel,
                            regularHoursLabel,
                            overTimeLabel,
                            otLabel,
                            totalHoursLabel,
                            arrowImage,
                            separator
                        }
                    }
            };
        }
    }
}
