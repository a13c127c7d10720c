/*
 * Builds, in code, the row view used for each item of the task list on the job-and-costing page,
 * with every control bound to that row's item. A row shows either a tappable "Add new task..."
 * label or a framed editor, depending on IsNewItemPlaceholder. The editor holds name and code
 * entries, a deactivate button and a re-activate checkbox. Commands are resolved on the TaskList's
 * BindingContext, and the row's own item is passed as their parameter. When ShouldHide is true,
 * the editor part is swapped for an empty zero-height layout.
 */
using ZenlaNor.Constants;
using ZenlaNor.Models;
using ZenlaNor.TriggerActions;
using Rg.Plugins.Popup.Services;
using Syncfusion.XForms.TextInputLayout;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenlaNor.Views
{
    public partial class JobAndCostingPage : JobAndCostingPageXaml
    {
        /// <summary>
        /// Looks in the page's own Resources first and falls back to the application dictionary, so
        /// a page-level key of the same name wins.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }

        /// <summary>
        /// Each call creates a new, separate element tree. Unless a binding overrides it, every
        /// element inherits the row item as its BindingContext.
        /// </summary>
        private View CreateTaskItemView()
        {
            var itemLayout = new StackLayout { Spacing = 0 };

            var taskLayout = new StackLayout();
            // Shown only while ShouldHide is false. The hiddenLayout added at the end binds the
            // same property without the inverter, so exactly one of the two is visible.
            taskLayout.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("ShouldHide", converter: (IValueConverter)FindResource("boolInverter")));

            var addTaskLabel = new Label
            {
                Margin = new Thickness(0, 10, 0, 0),
                FontSize = 16,
                Padding = new Thickness(15),
                TextColor = (Color)FindResource("TextBody"),
                Text = "Add new task..."
            };
            // The inverted binding on taskFrame makes this label and the frame mutually exclusive:
            // a placeholder row shows only the label, and a real item shows only the frame.
            addTaskLabel.SetBinding(VisualElement.IsVisibleProperty, "IsNewItemPlaceholder");

            var addTaskTap = new TapGestureRecognizer();
            // The recognizer's context is moved to the list's context so that AddTaskCommand
            // resolves there. Because of this, its parameter cannot come from its own context and
            // is read from taskLayout instead, which still holds the row item.
            addTaskTap.SetBinding(BindableObject.BindingContextProperty, new Binding("BindingContext", source: TaskList));
            addTaskTap.SetBinding(TapGestureRecognizer.CommandProperty, "AddTaskCommand");
            addTaskTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("BindingContext", source: taskLayout));
            addTaskLabel.GestureRecognizers.Add(addTaskTap);
            taskLayout.Children.Add(addTaskLabel);

            var taskFrame = new Frame
            {
                HasShadow = false,
                Margin = new Thickness(0, 10, 0, 0),
                Padding = new Thickness(15),
                CornerRadius = 10,
                BackgroundColor = (Color)FindResource("EntryBackgroundColor")
            };
            taskFrame.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("IsNewItemPlaceholder", converter: (IValueConverter)FindResource("boolInverter")));

            var frameContent = new StackLayout
            {
                Spacing = 0,
                Padding = new Thickness(0)
            };

            // The star widths split the row 7:2:1 between name, code and deactivate. For example,
            // 350 units of width give 245, 70 and 35.
            var entryGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(7, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                }
            };

            var nameInputLayout = new SfTextInputLayout
            {
                Margin = new Thickness(10, 0, 0, 0),
                ContainerBackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                ReserveSpaceForAssistiveLabels = false,
                ShowCharCount = false,
                ShowHelperText = false,
                ContainerType = ContainerType.Filled,
                UnfocusedColor = Color.Gray,
                FocusedColor = (Color)FindResource("OriginalPrimary")
            };
            Grid.SetColumn(nameInputLayout, 0);

            var nameEntry = new Entry
            {
                VerticalOptions = LayoutOptions.Center,
                FontSize = 14,
                PlaceholderColor = Color.Gray,
                TextColor = Color.Black,
                FontFamily = "proximanova-regular",
                BackgroundColor = Color.Transparent
            };
            nameEntry.SetBinding(Entry.PlaceholderProperty, "PlaceholderText");
            // The name and code entries share the same TextChanged, Focused and Unfocused
            // handlers.
            nameEntry.TextChanged += Entry_TextChanged;
            nameEntry.Focused += Entry_Focused;
            nameEntry.Unfocused += Entry_Unfocused;
            // Two-way mode writes typed text back into the item's fldName.
            nameEntry.SetBinding(Entry.TextProperty, "fldName", BindingMode.TwoWay);

            // The FocusTriggerAction runs only on entering the matching state. To focus the entry
            // again, ShouldFocus must first leave that state and then return to it.
            var focusTrigger = new DataTrigger(typeof(Entry))
            {
                Binding = new Binding("ShouldFocus"),
                Value = "True"
            };
            focusTrigger.EnterActions.Add(new FocusTriggerAction { Focused = true });
            nameEntry.Triggers.Add(focusTrigger);

            nameInputLayout.InputView = nameEntry;
            entryGrid.Children.Add(nameInputLayout);

            var codeInputLayout = new SfTextInputLayout
            {
                ContainerBackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                ReserveSpaceForAssistiveLabels = false,
                ShowCharCount = false,
                ShowHelperText = false,
                ContainerType = ContainerType.Filled,
                UnfocusedColor = Color.Gray,
                FocusedColor = (Color)FindResource("OriginalPrimary")
            };
            Grid.SetColumn(codeInputLayout, 1);

            var codeEntry = new Entry
            {
                VerticalOptions = LayoutOptions.Center,
                FontSize = 14,
                Placeholder = "code",
                PlaceholderColor = Color.Gray,
                TextColor = Color.Black,
                FontFamily = "proximanova-regular",
                BackgroundColor = Color.Transparent
            };
            // Two-way mode writes edits back into fldCode.
            codeEntry.SetBinding(Entry.TextProperty, "fldCode", BindingMode.TwoWay);
            codeEntry.TextChanged += Entry_TextChanged;
            codeEntry.Focused += Entry_Focused;
            codeEntry.Unfocused += Entry_Unfocused;

            codeInputLayout.InputView = codeEntry;
            entryGrid.Children.Add(codeInputLayout);

            var deactivateButton = new ImageButton
            {
                HeightRequest = 25,
                Source = "CancelSearch",
                Margin = new Thickness(5, 0, 0, 0),
                BackgroundColor = Color.Transparent,
                VerticalOptions = LayoutOptions.Center
            };
            deactivateButton.SetBinding(VisualElement.IsVisibleProperty, "ShouldShowDeactivateOption");
            // Unlike the tap recognizer, the button keeps the row as its context. It reaches the
            // command through the path BindingContext.DeactivateCommand on TaskList, and its
            // parameter is again the row item taken from taskLayout.
            deactivateButton.SetBinding(ImageButton.CommandProperty, new Binding("BindingContext.DeactivateCommand", source: TaskList));
            deactivateButton.SetBinding(ImageButton.CommandParameterProperty, new Binding("BindingContext", source: taskLayout));
            Grid.SetColumn(deactivateButton, 2);
            entryGrid.Children.Add(deactivateButton);

            frameContent.Children.Add(entryGrid);

            // Only column 0 receives a child, so the 7:3:1 split just limits the checkbox area to
            // about 7/11 of the width.
            var activeGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(7, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                }
            };
            // The context is bound explicitly to taskLayout's item. Its height and visibility
            // bindings therefore read the row, not whatever context it would otherwise inherit.
            activeGrid.SetBinding(BindableObject.BindingContextProperty, new Binding("BindingContext", source: taskLayout));
            // The height is taken from the item's ActiveCheckBoxLayoutHeight rather than from
            // measuring the checkbox.
            activeGrid.SetBinding(VisualElement.HeightRequestProperty, "ActiveCheckBoxLayoutHeight");
            activeGrid.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("ShouldHideActiveCheckbox", converter: (IValueConverter)FindResource("boolInverter")));

            var activeLayout = new StackLayout
            {
                Spacing = 0,
                Margin = new Thickness(10, 0, 0, 0),
                Orientation = StackOrientation.Horizontal
            };
            Grid.SetColumn(activeLayout, 0);

            var activeCheckBox = new CheckBox
            {
                Color = (Color)FindResource("OriginalPrimary"),
                VerticalOptions = LayoutOptions.Center
            };
            // Checking or unchecking the box writes the value straight into the item's fldActive.
            activeCheckBox.SetBinding(CheckBox.IsCheckedProperty, "fldActive", BindingMode.TwoWay);
            activeCheckBox.SetBinding(BindableObject.BindingContextProperty, new Binding("BindingContext", source: taskLayout));
            activeLayout.Children.Add(activeCheckBox);

            activeLayout.Children.Add(new Label
            {
                Text = "re-activate",
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.Center
            });

            activeGrid.Children.Add(activeLayout);
            frameContent.Children.Add(activeGrid);

            taskFrame.Content = frameContent;
            taskLayout.Children.Add(taskFrame);
            itemLayout.Children.Add(taskLayout);

            // Has zero height and no children, so a hidden row keeps an element in the list but
            // adds no visible space.
            var hiddenLayout = new StackLayout
            {
                HeightRequest = 0,
                Spacing = 0
            };
            hiddenLayout.SetBinding(VisualElement.IsVisibleProperty, "ShouldHide");
            itemLayout.Children.Add(hiddenLayout);

            // The outer layout uses Spacing 0, so switching between taskLayout and hiddenLayout
            // leaves no gap between them.
            return itemLayout;
        }
    }
}
