/*
 * Builds the list-item cell for time card records in code, as one two-row, six-column grid inside
 * an ExtendedViewCell. Each item shows either a record layout or a footer subtotal, switched by
 * its IsFooter value. Record elements bind IsVisible to IsFooter through the "boolInverter"
 * converter, while the subtotal label binds to IsFooter directly, so the two layouts show in turn.
 * Styles and the converter are looked up by key in the page's resources first, then in the
 * application's.
 */
using ZenlaNor.Extensions;
using ZenlaNor.Models;
using ZenlaNor.Services;
using ZenlaNor.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenlaNor.Views
{
    public partial class TimeCardRecordPage : TimeCardRecordPageXaml
    {
        /// <summary>
        /// Returns a new cell on each call, so no view instances are shared between rows.
        /// </summary>
        private object LoadTimeCardItemTemplate()
        {
            var inverter = (IValueConverter)FindTemplateResource("boolInverter");
            var secondaryStyle = (Style)FindTemplateResource("LabelSecondary");

            var cell = new ExtendedViewCell();
            // Sets the highlight color shown when the cell is selected, a light gray (240, 240,
            // 240).
            cell.SetValue(ExtendedViewCell.SelectedBackgroundColorProperty, Color.FromRgb(240, 240, 240));

            var grid = new Grid
            {
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(0, 5, 0, 5)
            };
            // Row 0 is fixed at 20 units for the day and punch text, and row 1 at 30 units for the
            // date and hour totals.
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30) });
            // The first column takes 3.8 star shares, the next four take one each, and the last is
            // fixed at 20. At 320 units wide, 300 is shared over 7.8 stars, so the date column
            // gets about 146 and each hours column about 38.5.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3.8, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20) });

            var frame = new Frame
            {
                CornerRadius = 10f,
                BackgroundColor = Color.Transparent,
                HasShadow = false,
                Padding = new Thickness(0)
            };
            // Spanning all six columns and both rows lets the rounded frame sit behind the whole
            // record.
            Grid.SetColumnSpan(frame, 6);
            Grid.SetRowSpan(frame, 2);
            frame.SetBinding(VisualElement.IsVisibleProperty, FooterHiddenBinding(inverter));
            grid.Children.Add(frame);

            // The day and punch labels share row 0 across the full width; one is left-aligned with
            // a 30-unit inset and the other is centered.
            var dayLabel = CreateRecordLabel(secondaryStyle, 10, 0, 0, LayoutOptions.Start,
                new Binding("DayCustom"), new Thickness(30, 5, 0, 0), inverter);
            Grid.SetColumnSpan(dayLabel, 6);
            grid.Children.Add(dayLabel);

            var punchLabel = CreateRecordLabel(secondaryStyle, 10, 0, 0, LayoutOptions.Center,
                new Binding("PunchInOutInfo"), new Thickness(0, 5, 0, 0), inverter);
            Grid.SetColumnSpan(punchLabel, 6);
            grid.Children.Add(punchLabel);

            grid.Children.Add(CreateRecordLabel(secondaryStyle, 13, 0, 1, LayoutOptions.StartAndExpand,
                new Binding("TimeCardEntryDate"), new Thickness(10, 0, 0, 0), inverter));

            // "{0:N}" formats with group separators and two decimals in the current culture, so
            // 7.5 shows as "7.50" under en-US.
            grid.Children.Add(CreateRecordLabel(secondaryStyle, 13, 1, 1, LayoutOptions.End,
                new Binding("RegularHours", stringFormat: "{0:N}"), new Thickness(0), inverter));

            grid.Children.Add(CreateRecordLabel(secondaryStyle, 13, 2, 1, LayoutOptions.End,
                new Binding("OverTimeSum", stringFormat: "{0:N}"), new Thickness(0), inverter));

            grid.Children.Add(CreateRecordLabel(secondaryStyle, 13, 3, 1, LayoutOptions.End,
                new Binding("OTSum", stringFormat: "{0:N}"), new Thickness(0), inverter));

            grid.Children.Add(CreateRecordLabel(secondaryStyle, 13, 4, 1, LayoutOptions.End,
                new Binding("TotalHours", stringFormat: "{0:N}"), new Thickness(0), inverter));

            var arrow = new Image
            {
                Source = ImageSource.FromFile("arrow_right_ff621a.png"),
                HeightRequest = 15,
                WidthRequest = 15,
                Margin = new Thickness(0),
                Aspect = Aspect.AspectFit,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start
            };
            // The arrow spans both rows in the fixed 20-unit last column, so it stays vertically
            // centered on the item.
            Grid.SetRow(arrow, 0);
            Grid.SetRowSpan(arrow, 2);
            Grid.SetColumn(arrow, 5);
            arrow.SetBinding(VisualElement.IsVisibleProperty, FooterHiddenBinding(inverter));
            grid.Children.Add(arrow);

            var subTotalLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                Style = (Style)FindTemplateResource("LabelTirtiaryHeader"),
                Margin = new Thickness(0)
            };
            Grid.SetColumnSpan(subTotalLabel, 6);
            Grid.SetRowSpan(subTotalLabel, 2);
            // Bound without the inverter, so this label is visible exactly when the record
            // elements are hidden.
            subTotalLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsFooter", BindingMode.TwoWay));
            subTotalLabel.SetBinding(Label.TextProperty, new Binding("SubTotal"));
            grid.Children.Add(subTotalLabel);

            cell.View = grid;
            return cell;
        }

        /// <summary>
        /// Places a label at the given column and row, binds its text, and hides it on footer
        /// items. Callers add span settings and add it to the grid.
        /// </summary>
        private static Label CreateRecordLabel(Style style, double fontSize, int column, int row,
            LayoutOptions horizontalOptions, Binding textBinding, Thickness margin, IValueConverter inverter)
        {
            var label = new Label
            {
                Style = style,
                FontSize = fontSize,
                HorizontalOptions = horizontalOptions,
                VerticalOptions = LayoutOptions.Center,
                Margin = margin
            };
            Grid.SetColumn(label, column);
            Grid.SetRow(label, row);
            label.SetBinding(Label.TextProperty, textBinding);
            label.SetBinding(VisualElement.IsVisibleProperty, FooterHiddenBinding(inverter));
            return label;
        }

        /// <summary>
        /// Creates a new Binding on each call, so every element gets its own binding instance.
        /// </summary>
        private static Binding FooterHiddenBinding(IValueConverter inverter)
        {
            return new Binding("IsFooter", BindingMode.TwoWay, inverter);
        }

        private object FindTemplateResource(string key)
        {
            // Page resources are checked first, so a page-level entry overrides an
            // application-level one with the same key.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            // With no match, null is returned and the caller's cast also gives null.
            return null;
        }
    }
}
