/*
 * Builds in code a list cell with a caption, a bound name and one row of column headings.
 * LoadDataTemplate stacks these vertically in a ViewCell and returns it. CreateColumnHeader makes
 * each heading label and places it in the grid's single row. FindStaticResource resolves each
 * style and color key, checking the elements in parentValues first and then application resources,
 * so parentValues should be set before LoadDataTemplate runs if page-level resources must apply.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZenlaNor.Helpers;
using Syncfusion.SfBusyIndicator.XForms;
using Xamarin.CommunityToolkit.Extensions;

namespace ZenlaNor.Views
{
    public partial class TimeCardDetailPage : TimeCardDetailPageXaml
    {
        private sealed partial class EmployeeHeaderTemplate
        {
            /// <summary>
            /// Searched in array order by FindStaticResource, and the first element holding the key
            /// wins. When it is null, only application resources are used.
            /// </summary>
            internal object[] parentValues;

            internal object LoadDataTemplate()
            {
                // The cell asks for a fixed row height of 120, shared by the caption, the 44-high
                // name row and the headings grid.
                var cell = new ViewCell { Height = 120d };

                var container = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    BackgroundColor = (Color)FindStaticResource("PageBackgroungColor"),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(0d, 0d, 0d, 0d)
                };

                var employeeCaption = new Label
                {
                    Text = "Employee",
                    Margin = new Thickness(10d, 5d, 0d, 0d),
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    Style = (Style)FindStaticResource("LabelTirtiaryHeader"),
                    FontSize = 13d
                };
                container.Children.Add(employeeCaption);

                var nameLayout = new StackLayout
                {
                    HeightRequest = 44d,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = Color.Transparent
                };
                var nameLabel = new Label
                {
                    Padding = new Thickness(15d, 0d, 0d, 0d),
                    FontSize = 18d,
                    FontFamily = "proximanova-bold",
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center,
                    TextColor = Color.Black
                };
                // Resolves against the cell's BindingContext, which this code never sets, so the
                // name stays empty until the list assigns a context with a LongName property.
                nameLabel.SetBinding(Label.TextProperty, new Binding("LongName"));
                nameLayout.Children.Add(nameLabel);
                container.Children.Add(nameLayout);

                var columnsGrid = new Grid
                {
                    Margin = new Thickness(0d, 10d, 10d, 0d),
                    BackgroundColor = Color.Transparent
                };
                columnsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                // Star columns split the width left after the auto and fixed columns in a 1 to 0.5
                // ratio. For example, 300 units left gives 200 to Date and 100 to Regular.
                columnsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1d, GridUnitType.Star) });
                columnsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.5d, GridUnitType.Star) });
                // OT, Other and Total columns size to their own heading text.
                columnsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                columnsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                columnsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                // The last column is fixed at 20 units.
                columnsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20d) });

                // Each heading passes its own column index, alignment and margin, so these calls
                // must match the column definitions above.
                columnsGrid.Children.Add(CreateColumnHeader("Date", 0, LayoutOptions.Start, new Thickness(25d, 10d, 0d, 0d)));
                columnsGrid.Children.Add(CreateColumnHeader("Regular", 1, LayoutOptions.End, new Thickness(0d, 10d, 10d, 0d)));
                columnsGrid.Children.Add(CreateColumnHeader("OT", 2, LayoutOptions.End, new Thickness(0d, 10d, 10d, 0d)));
                columnsGrid.Children.Add(CreateColumnHeader("Other", 3, LayoutOptions.End, new Thickness(0d, 10d, 0d, 0d)));
                columnsGrid.Children.Add(CreateColumnHeader("Total", 4, LayoutOptions.End, new Thickness(0d, 10d, 0d, 0d)));
                columnsGrid.Children.Add(CreateColumnHeader("", 5, LayoutOptions.Center, new Thickness(20d, 10d, 1d, 0d)));
                container.Children.Add(columnsGrid);

                cell.View = container;
                return cell;
            }

            private Label CreateColumnHeader(string text, int column, LayoutOptions horizontalOptions, Thickness margin)
            {
                var header = new Label
                {
                    Text = text,
                    Style = (Style)FindStaticResource("LabelTirtiary"),
                    FontSize = 13d,
                    HorizontalOptions = horizontalOptions,
                    Margin = margin
                };
                // Row 0 is the only row, and its Auto height follows the tallest heading.
                Grid.SetRow(header, 0);
                Grid.SetColumn(header, column);
                return header;
            }

            private object FindStaticResource(string key)
            {
                if (parentValues != null)
                {
                    foreach (var parent in parentValues)
                    {
                        // The type pattern skips null and non-VisualElement entries, and the null
                        // check guards elements without a resource dictionary.
                        if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
                            return value;
                    }
                }
                // The fallback uses the indexer, so a key missing everywhere throws rather than
                // returning null. A found value of the wrong type fails at the caller's cast.
                return Application.Current.Resources[key];
            }
        }
    }
}
