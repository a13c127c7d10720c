/*
 * Builds, in code, the row for one sub-project task on the job and costing page. The row has name
 * and code entries inside Syncfusion filled input layouts, a deactivate image button, and a
 * "re-activate" checkbox line. Its bindings resolve against whatever binding context the returned
 * view receives, which must supply ShouldHide, fldName, fldCode, fldActive and the related
 * visibility and height properties. The deactivate command is read from CustomerList's binding
 * context and gets the row's item as its parameter.
 */
using Xamarin.Forms;
using Syncfusion.XForms.TextInputLayout;

namespace ZenlaNor.Views
{
    public partial class JobAndCostingPage : JobAndCostingPageXaml
    {
        private View CreateSubProjectTaskView()
        {
            // Both resources are resolved once for each created row, checking page resources
            // before application resources.
            var boolInverter = (IValueConverter)FindTemplateResource("boolInverter");
            var originalPrimary = (Color)FindTemplateResource("OriginalPrimary");

            var container = new StackLayout { Spacing = 0 };

            var taskLayout = new StackLayout { StyleId = "custSubProjectTask", Spacing = 0 };
            // The task row is visible only while ShouldHide is false; hiddenLayout below is bound
            // the opposite way.
            taskLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShouldHide", converter: boolInverter));

            var fieldsGrid = new Grid
            {
                ColumnDefinitions = CreateTaskColumns(),
                Padding = new Thickness(0, 0, 0, 0)
            };

            var nameEntry = CreateTaskEntry("fldName");
            nameEntry.StyleId = "name";
            nameEntry.SetBinding(Entry.PlaceholderProperty, "PlaceholderText");
            // The name entry occupies column 0 and the code entry column 1 of the 7:3:1 grid.
            fieldsGrid.Children.Add(CreateTaskInputLayout(0, nameEntry, originalPrimary));

            var codeEntry = CreateTaskEntry("fldCode");
            codeEntry.StyleId = "code";
            codeEntry.Placeholder = "code";
            fieldsGrid.Children.Add(CreateTaskInputLayout(1, codeEntry, originalPrimary));

            var deactivateButton = new ImageButton
            {
                Source = "CancelSearch",
                HeightRequest = 25,
                Margin = new Thickness(5, 0, 0, 0),
                BackgroundColor = Color.Transparent,
                VerticalOptions = LayoutOptions.Center
            };
            deactivateButton.SetBinding(VisualElement.IsVisibleProperty, "ShouldShowDeactivateOption");
            // The command is taken from the list's context rather than the row's, because the
            // row's context is the item itself; the parameter line passes that item.
            deactivateButton.SetBinding(ImageButton.CommandProperty, new Binding("BindingContext.DeactivateCommand", source: CustomerList));
            deactivateButton.SetBinding(ImageButton.CommandParameterProperty, new Binding("BindingContext", source: taskLayout));
            Grid.SetColumn(deactivateButton, 2);
            fieldsGrid.Children.Add(deactivateButton);

            taskLayout.Children.Add(fieldsGrid);

            var activeGrid = new Grid { ColumnDefinitions = CreateTaskColumns() };
            // The grid's context is pinned to the row's item, so HeightRequest and visibility read
            // ActiveCheckBoxLayoutHeight and ShouldHideActiveCheckbox from it.
            activeGrid.SetBinding(BindableObject.BindingContextProperty, new Binding("BindingContext", source: taskLayout));
            activeGrid.SetBinding(VisualElement.HeightRequestProperty, "ActiveCheckBoxLayoutHeight");
            activeGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShouldHideActiveCheckbox", converter: boolInverter));

            var activeLayout = new StackLayout
            {
                Spacing = 0,
                Margin = new Thickness(0),
                Orientation = StackOrientation.Horizontal
            };
            Grid.SetColumn(activeLayout, 0);

            var activeCheckBox = new CheckBox
            {
                Color = originalPrimary,
                VerticalOptions = LayoutOptions.Center
            };
            // Two-way, so ticking "re-activate" writes fldActive straight back to the item.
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
            taskLayout.Children.Add(activeGrid);
            container.Children.Add(taskLayout);

            // This zero-height layout shows exactly when the task row is hidden, so only one of
            // the container's two children is visible at a time.
            var hiddenLayout = new StackLayout
            {
                HeightRequest = 0,
                Spacing = 0
            };
            hiddenLayout.SetBinding(VisualElement.IsVisibleProperty, "ShouldHide");
            container.Children.Add(hiddenLayout);

            return container;
        }

        private Entry CreateTaskEntry(string textPath)
        {
            var entry = new Entry
            {
                VerticalOptions = LayoutOptions.Center,
                FontSize = 14,
                PlaceholderColor = Color.Gray,
                TextColor = Color.Black,
                FontFamily = "proximanova-regular",
                BackgroundColor = Color.Transparent
            };
            // Two-way binding pushes typed text back into the property named by textPath; the
            // page's shared Focused, Unfocused and TextChanged handlers are attached to every task
            // entry.
            entry.SetBinding(Entry.TextProperty, textPath, BindingMode.TwoWay);
            entry.TextChanged += Entry_TextChanged;
            entry.Focused += Entry_Focused;
            entry.Unfocused += Entry_Unfocused;
            return entry;
        }

        private static SfTextInputLayout CreateTaskInputLayout(int column, Entry entry, Color focusedColor)
        {
            var inputLayout = new SfTextInputLayout
            {
                ContainerBackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                ReserveSpaceForAssistiveLabels = false,
                ShowCharCount = false,
                ShowHelperText = false,
                ContainerType = ContainerType.Filled,
                UnfocusedColor = Color.Gray,
                FocusedColor = focusedColor,
                InputView = entry
            };
            Grid.SetColumn(inputLayout, column);
            return inputLayout;
        }

        private static ColumnDefinitionCollection CreateTaskColumns()
        {
            // Star widths split the row 7:3:1; for a 330-unit row that gives 210, 90 and 30. Both
            // grids in a row use these proportions, so the checkbox under column 0 lines up with
            // the name field.
            return new ColumnDefinitionCollection
            {
                new ColumnDefinition { Width = new GridLength(7, GridUnitType.Star) },
                new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) },
                new ColumnDefinition { Width = GridLength.Star }
            };
        }

        private object FindTemplateResource(string key)
        {
            object value;
            // Page-level resources win over application ones, and a null page dictionary falls
            // through to the application.
            if (Resources != null && Resources.TryGetValue(key, out value))
            {
                return value;
            }
            // If the key is in neither dictionary, this indexer throws instead of returning null.
            return Application.Current.Resources[key];
        }
    }
}
