/*
 * Builds the page for editing a time-off request: each row of the list shows a date, an hours
 * entry and a clear control. The nested template class builds every row in code and reaches back
 * through its root field to the page for the TextChanged handler and the list view. Hours typed
 * into a row go to the page's view model through NewValue. Notes from the note screen come in
 * through MessagingCenter and are stored on the same view model.
 */
using ZenlaNor.Extensions;
using ZenlaNor.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenlaNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PTOEditPage : PTOEditPageXaml
    {
        public PTOEditPage()
        {
            InitializeComponent();
            // DataTemplate calls LoadDataTemplate once for each cell it needs, so every row gets
            // its own controls. The root field must be set here because the template reads it
            // while building each row.
            listViewn.ItemTemplate = new DataTemplate(new hn { root = this }.LoadDataTemplate);

            // The note screen sends the notes to the manager and to the employee under their own names.
            MessagingCenter.Subscribe<ViewModels.PtoNoteViewModel, string>(this, Constants.Global.PTO_IN_NOTE_MAN, (sender, note) =>
            {
                // A message can arrive while no view model is bound; in that case the note is
                // dropped.
                if (ViewModel != null)
                {
                    ViewModel.NoteToManager = note;
                    // IsPTOEdit is set together with each note.
                    ViewModel.IsPTOEdit = true;
                }
            });
            // This works like the manager-note subscription, but stores the note in
            // NoteToEmployee.
            MessagingCenter.Subscribe<ViewModels.PtoNoteViewModel, string>(this, Constants.Global.PTO_IN_NOTE_EMP, (sender, note) =>
            {
                if (ViewModel != null)
                {
                    ViewModel.NoteToEmployee = note;
                    ViewModel.IsPTOEdit = true;
                }
            });
        }

        /// <summary>
        /// A typed day total recomputes the request's total hours.
        /// </summary>
        private void Entry_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (ViewModel != null)
            {
                // This passes on the raw text, which may be empty or not a number. TextChanged
                // also fires when the two-way HoursPerDay binding writes a value into the entry,
                // not only when the user types.
                ViewModel.NewValue = e.NewTextValue;
            }
        }

        private sealed partial class hn
        {
            internal PTOEditPage root;

            internal object LoadDataTemplate()
            {
                // One colour is shared by the frame, label, entry, image and button, so the
                // controls blend into the rounded row background.
                var rowBackground = Color.FromHex("#F3F3F3");

                var cell = new ExtendedViewCell();
                cell.SetValue(ExtendedViewCell.SelectedBackgroundColorProperty, Color.Transparent);

                var grid = new Grid
                {
                    BackgroundColor = Color.Transparent,
                    Margin = new Thickness(0, 0, 0, 5),
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
                // The columns split the width 2:1:1. In a 400-unit row the date gets 200 and the
                // entry and clear columns get 100 each.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                var frame = new Frame
                {
                    CornerRadius = 10,
                    BackgroundColor = rowBackground,
                    HasShadow = false,
                    OutlineColor = rowBackground,
                    Padding = new Thickness(0)
                };
                // The frame spans all three columns and is added first, so it sits behind the
                // other controls as the row's rounded background.
                Grid.SetColumnSpan(frame, 3);
                grid.Children.Add(frame);

                var dateLabel = new Label
                {
                    Style = FindStyle("LabelSecondary"),
                    LineBreakMode = LineBreakMode.NoWrap,
                    BackgroundColor = rowBackground,
                    FontSize = 13,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Thickness(10, 0, 0, 0)
                };
                Grid.SetColumn(dateLabel, 0);
                dateLabel.SetBinding(Label.TextProperty, new Binding("RequestDate"));
                grid.Children.Add(dateLabel);

                var hoursEntry = new BorderlessEntry
                {
                    Style = FindStyle("LabelSecondary"),
                    Keyboard = Keyboard.Numeric,
                    BackgroundColor = rowBackground,
                    FontSize = 13,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.CenterAndExpand
                };
                Grid.SetColumn(hoursEntry, 1);
                hoursEntry.TextChanged += root.Entry_TextChanged;
                // The entry can be edited only while IsVisibleCancelButton is true, which is the
                // same flag that shows the clear controls in column 2.
                hoursEntry.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsVisibleCancelButton", BindingMode.TwoWay));
                // The "{0:N}" format shows a number with group separators and two decimals in the
                // current culture, so 8 is shown as "8.00".
                hoursEntry.SetBinding(Entry.TextProperty, new Binding("HoursPerDay", BindingMode.TwoWay, stringFormat: "{0:N}"));
                if (Device.RuntimePlatform == Device.Android)
                {
                    hoursEntry.Margin = new Thickness(30, 0, 0, 0);
                }
                else if (Device.RuntimePlatform == Device.iOS)
                {
                    hoursEntry.Margin = new Thickness(40, 0, 0, 0);
                }
                else
                {
                    hoursEntry.Margin = default(Thickness);
                }
                // The entry is 40 wide on iOS and Android and 0 on any other platform. This
                // matches the margin chosen just above.
                hoursEntry.WidthRequest = Device.RuntimePlatform == Device.iOS || Device.RuntimePlatform == Device.Android ? 40d : 0d;
                grid.Children.Add(hoursEntry);

                var cancelImage = new Image
                {
                    Source = ImageSource.FromFile("Cancel.png"),
                    HeightRequest = 15,
                    BackgroundColor = rowBackground,
                    WidthRequest = 15,
                    Margin = new Thickness(0, 0, 14, 0),
                    Aspect = Aspect.AspectFit,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.EndAndExpand
                };
                Grid.SetColumn(cancelImage, 2);
                // The image and the button share column 2 and the same visibility binding. The
                // button, at 0.3 opacity, is drawn over the image.
                cancelImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsVisibleCancelButton", BindingMode.TwoWay));
                grid.Children.Add(cancelImage);

                var clearButton = new Button
                {
                    Opacity = 0.3,
                    BorderColor = Color.Black,
                    BorderRadius = 3,
                    BorderWidth = 1,
                    BackgroundColor = rowBackground,
                    WidthRequest = 45,
                    HorizontalOptions = LayoutOptions.EndAndExpand
                };
                Grid.SetColumn(clearButton, 2);
                clearButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsVisibleCancelButton", BindingMode.TwoWay));
                // The binding source is the list view, so the path resolves against the page's
                // view model rather than the row item. The command parameter comes from the row's
                // PTORequestDetailID.
                clearButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.ClearHoursCommand", source: root.FindByName("listViewn")));
                clearButton.SetBinding(Button.CommandParameterProperty, new Binding("PTORequestDetailID"));
                grid.Children.Add(clearButton);

                cell.View = grid;
                return cell;
            }

            private Style FindStyle(string key)
            {
                // The page's own resources are searched before the application's. The method
                // returns null if neither has the key, or if the value found is not a Style.
                if (root.Resources != null && root.Resources.TryGetValue(key, out var value))
                {
                    return value as Style;
                }
                if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                {
                    return value as Style;
                }
                return null;
            }
        }
    }
}
