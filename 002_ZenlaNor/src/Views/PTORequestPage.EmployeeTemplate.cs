/*
 * Builds the row template for an employee entry on the PTO request page. The template's factory
 * creates a white horizontal row with a small "Employee" caption beside a bold name bound to the
 * item's LongName. FindStyle resolves the caption style, checking the page's resources first and
 * then the application's.
 */
using Syncfusion.SfBusyIndicator.XForms;
using System.Net.Http;
using Xamarin.Forms;
using Newtonsoft.Json;
using Syncfusion.ListView.XForms;
using ZenlaNor.Views;
using ZenlaNor.Services;

namespace ZenlaNor.Views
{
    public partial class PTORequestPage : PTORequestPageXaml
    {
        private DataTemplate CreateEmployeeTemplate()
        {
            // The factory runs for each cell it builds, so every item gets its own controls, and
            // the bindings resolve against that cell's BindingContext.
            return new DataTemplate(() =>
            {
                var employeeLabel = new Label
                {
                    Text = "Employee",
                    Margin = new Thickness(10, 10, 10, 0),
                    FontSize = 13,
                    Style = FindStyle("LabelTirtiary")
                };

                var nameLabel = new Label
                {
                    Margin = new Thickness(0, 0, 0, 0),
                    FontSize = 22,
                    FontFamily = "proximanova-bold",
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center,
                    TextColor = Color.Black
                };
                // Reads LongName from whatever object the cell is bound to.
                nameLabel.SetBinding(Label.TextProperty, "LongName");

                var nameStack = new StackLayout
                {
                    BackgroundColor = Color.Transparent,
                    Margin = new Thickness(10, 0, 10, 0),
                    Orientation = StackOrientation.Vertical
                };
                nameStack.Children.Add(nameLabel);

                var row = new StackLayout
                {
                    Margin = new Thickness(0, 0, 0, 0),
                    BackgroundColor = Color.White,
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                row.Children.Add(employeeLabel);
                row.Children.Add(nameStack);

                return new ViewCell
                {
                    Height = 90,
                    View = row
                };
            });
        }

        private Style FindStyle(string key)
        {
            object value;
            // Page resources take priority. A key found in neither dictionary makes the
            // application indexer throw, and a value that is not a Style fails the cast.
            if (Resources != null && Resources.TryGetValue(key, out value))
                return (Style)value;
            return (Style)Application.Current.Resources[key];
        }
    }
}
