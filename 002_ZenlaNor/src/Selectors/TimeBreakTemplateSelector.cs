/*
 * Builds a group header for items grouped by date: the group key is parsed as day/month/year text.
 * A gray line is drawn on each side of a centred italic label. The label reads Today, Yesterday or
 * the full date. Each call builds a new grid, and the returned template's factory gives back that
 * same grid instance.
 */
using System;
using Xamarin.Forms;
using System.Globalization;
using Syncfusion.DataSource.Extensions;

namespace ZenlaNor.Selectors
{
    public class TimeBreakTemplateSelector : DataTemplateSelector
    {
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // The key's text must be day, then month, then a four-digit year, split by slashes,
            // with single-digit day and month allowed. Any other shape makes ParseExact throw.
            var date = DateTime.ParseExact((item as GroupResult).Key.ToString(), "d/M/yyyy", CultureInfo.InvariantCulture);
         
            // Uses the current culture to give a short weekday, short month, day and year.
            var displayDate = date.ToString("ddd, MMM d, yyyy");

            // The two star columns share the width left over by the auto-sized middle column,
            // which holds the label.
            var dayGrid = new Grid()
            {
                Padding = new Thickness(3, 4, 2, 0),
                RowDefinitions =
                {
                    new RowDefinition(){ Height = 20},
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition{Width = GridLength.Star},
                    new ColumnDefinition{Width = GridLength.Auto},
                    new ColumnDefinition{Width = GridLength.Star}
                }
            };

            var lbl = new Label()
            {
                FontSize = 11,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.Gray,
                FontAttributes = FontAttributes.Italic,
                BackgroundColor = Color.Transparent
            };

            dayGrid.Children.Add(new BoxView
            {
                HeightRequest = 1,
                BackgroundColor = Color.LightGray,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            }, 0, 0);

            dayGrid.Children.Add(new BoxView
            {
                HeightRequest = 1,
                BackgroundColor = Color.LightGray,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            }, 2, 0);

            // The parsed date has no time part, so it is compared against today's midnight from
            // the device clock.
            if (date == DateTime.Now.Date)
            {
                // The width request grows with the text: 60, then 80 for Yesterday, then 120 for
                // the full date.
                lbl.WidthRequest = 60;
                lbl.Text = "Today";
                dayGrid.Children.Add(lbl, 1, 0);
                return new DataTemplate(() => dayGrid);
            }
            else if (date == DateTime.Today.AddDays(-1))
            {
                lbl.WidthRequest = 80;
                lbl.Text = "Yesterday";
                dayGrid.Children.Add(lbl, 1, 0);
                return new DataTemplate(() => dayGrid);
            }
            else
            {
                lbl.WidthRequest = 120;
                lbl.Text = displayDate;
                dayGrid.Children.Add(lbl, 1, 0);
                return new DataTemplate(() => dayGrid);
            }
        }
    }
}
