/*
 * Builds the project list's row template in code, along with the small helpers it uses. Each row
 * stacks a parent panel and a zero-height panel whose visibility both follow ShouldHide. The
 * parent panel holds an "Add new project..." label, a grid with name and code entries plus a
 * deactivate button, and a re-activate checkbox row. Commands come from the ProjectList's binding
 * context, while the row's own item is passed as the command parameter. Colors and the
 * boolInverter converter are looked up through FindResource.
 */
using ZenlaNor.Constants;
using ZenlaNor.TriggerActions;
using ZenlaNor.ViewModels.ManageSetting;
using Syncfusion.SfBusyIndicator.XForms;
using Syncfusion.XForms.TextInputLayout;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenlaNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JobAndCostingPage : JobAndCostingPageXaml
    {
        /// <summary>
        /// Constructor of job and costing page 
        /// </summary>
        public JobAndCostingPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Creates the template of a project row in the project list
        /// </summary>
        private DataTemplate CreateProjectItemTemplate()
        {
            // The factory runs for each realized row, so every row gets its own views and handler
            // subscriptions, and any binding without an explicit source resolves against that
            // row's item.
            return new DataTemplate(() =>
            {
                var itemLayout = new StackLayout { Spacing = 0 };

                var parentProjectItem = new StackLayout
                {
                    Spacing = 0,
                    StyleId = "xParentProjectItem"
                };
                // The parent panel's visibility is the row item's ShouldHide passed through the
                // boolInverter resource.
                parentProjectItem.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("ShouldHide", converter: (IValueConverter)FindResource("boolInverter")));

                // Placeholder row to add a new project
                var addNewProjectLabel = new Label
                {
                    Margin = new Thickness(0, 10, 0, 0),
                    FontSize = 16,
                    TextColor = (Color)FindResource("TextBody"),
                    Padding = new Thickness(15),
                    Text = "Add new project..."
                };
                // The label shows only for the item flagged as the new-item placeholder, so
                // ordinary rows never display it.
                addNewProjectLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsNewItemPlaceholder"));

                var addNewProjectTap = new TapGestureRecognizer();
                addNewProjectTap.Tapped += AddNewProject_Tapped;
                // Giving the recognizer the list's binding context makes AddSubProjectCommand
                // resolve on the list's view model rather than on the row item; a tap also raises
                // AddNewProject_Tapped.
                addNewProjectTap.SetBinding(BindableObject.BindingContextProperty, new Binding("BindingContext", source: ProjectList));
                addNewProjectTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("AddSubProjectCommand"));
                // The command parameter is the parent panel's binding context, which is the row
                // item itself.
                addNewProjectTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("BindingContext", source: parentProjectItem));
                addNewProjectLabel.GestureRecognizers.Add(addNewProjectTap);
                parentProjectItem.Children.Add(addNewProjectLabel);

                // Name, code and deactivate button
                var editGrid = new Grid();
                // Star widths split the free width in 7:3:1 parts; for example, 1100 units gives
                // columns of 700, 300 and 100.
                editGrid.SetValue(Grid.ColumnDefinitionsProperty,
                    new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("7*, 3*, *"));

                var nameInputLayout = CreateInputLayout(0);
                var nameEntry = CreateProjectEntry("fldName");
                nameEntry.SetBinding(Entry.PlaceholderProperty, new Binding("PlaceholderText"));
                // When the item's ShouldFocus matches "True", the enter action runs
                // FocusTriggerAction with Focused set, so the name entry can be focused from the
                // item's data.
                var focusTrigger = new DataTrigger(typeof(Entry))
                {
                    Binding = new Binding("ShouldFocus"),
                    Value = "True"
                };
                focusTrigger.EnterActions.Add(new FocusTriggerAction { Focused = true });
                nameEntry.Triggers.Add(focusTrigger);
                nameInputLayout.InputView = nameEntry;
                editGrid.Children.Add(nameInputLayout);

                var codeInputLayout = CreateInputLayout(1);
                var codeEntry = CreateProjectEntry("fldCode");
                // The code entry uses a fixed placeholder, whereas the name entry takes its
                // placeholder from the item's PlaceholderText.
                codeEntry.Placeholder = "code";
                codeInputLayout.InputView = codeEntry;
                editGrid.Children.Add(codeInputLayout);

                var deactivateButton = new ImageButton
                {
                    HeightRequest = 25,
                    Source = "CancelSearch",
                    Margin = new Thickness(5, 0, 0, 0),
                    BackgroundColor = Color.Transparent,
                    VerticalOptions = LayoutOptions.Center
                };
                deactivateButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShouldShowDeactivateOption"));
                // The command is read from the list's view model through a binding path, and the
                // row item goes in as the parameter, the same pattern the add label uses.
                deactivateButton.SetBinding(ImageButton.CommandProperty, new Binding("BindingContext.DeactivateCommand", source: ProjectList));
                deactivateButton.SetBinding(ImageButton.CommandParameterProperty, new Binding("BindingContext", source: parentProjectItem));
                // The button sits in the narrow third column, next to the name and code inputs.
                Grid.SetColumn(deactivateButton, 2);
                editGrid.Children.Add(deactivateButton);
                parentProjectItem.Children.Add(editGrid);

                // Re-activate checkbox
                var activeGrid = new Grid();
                activeGrid.SetValue(Grid.ColumnDefinitionsProperty,
                    new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("7*, 3*, *"));
                // This grid's bindings, including the height and visibility below, read from the
                // same row item as the parent panel.
                activeGrid.SetBinding(BindableObject.BindingContextProperty, new Binding("BindingContext", source: parentProjectItem));
                // The item supplies the row height, so it controls how much space the checkbox row
                // takes.
                activeGrid.SetBinding(VisualElement.HeightRequestProperty, new Binding("ActiveCheckBoxLayoutHeight"));
                activeGrid.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("ShouldHideActiveCheckbox", converter: (IValueConverter)FindResource("boolInverter")));

                var activeLayout = new StackLayout
                {
                    Spacing = 0,
                    Margin = new Thickness(0),
                    Orientation = StackOrientation.Horizontal
                };
                Grid.SetColumn(activeLayout, 0);

                var activeCheckBox = new CheckBox
                {
                    Color = (Color)FindResource("OriginalPrimary"),
                    VerticalOptions = LayoutOptions.Center
                };
                // Two-way binding writes the tick straight back to the item's fldActive.
                activeCheckBox.SetBinding(CheckBox.IsCheckedProperty, new Binding("fldActive", BindingMode.TwoWay));
                activeCheckBox.SetBinding(BindableObject.BindingContextProperty, new Binding("BindingContext", source: parentProjectItem));
                activeLayout.Children.Add(activeCheckBox);

                activeLayout.Children.Add(new Label
                {
                    Text = "re-activate",
                    TextColor = Color.Black,
                    VerticalOptions = LayoutOptions.Center
                });
                activeGrid.Children.Add(activeLayout);
                parentProjectItem.Children.Add(activeGrid);

                itemLayout.Children.Add(parentProjectItem);

                // The hidden panel is bound to ShouldHide directly, with no converter, and keeps
                // zero height, so at most an empty strip shows for hidden items.
                var hiddenLayout = new StackLayout
                {
                    HeightRequest = 0,
                    Spacing = 0
                };
                hiddenLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShouldHide"));
                itemLayout.Children.Add(hiddenLayout);

                return itemLayout;
            });
        }

        /// <summary>
        /// Creates a text input layout for the given grid column
        /// </summary>
        private SfTextInputLayout CreateInputLayout(int column)
        {
            // The filled container reserves no space for assistive labels and shows neither a
            // character count nor helper text, which keeps the input to a single compact line
            // inside its grid cell.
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
                FocusedColor = (Color)FindResource("OriginalPrimary")
            };
            Grid.SetColumn(inputLayout, column);
            return inputLayout;
        }

        /// <summary>
        /// Creates an entry bound two way to the given project field
        /// </summary>
        private Entry CreateProjectEntry(string textPath)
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
            // Each entry binds two-way to the given field of the row item, and every entry built
            // here shares the page's TextChanged, Focused and Unfocused handlers.
            entry.SetBinding(Entry.TextProperty, new Binding(textPath, BindingMode.TwoWay));
            entry.TextChanged += Entry_TextChanged;
            entry.Focused += Entry_Focused;
            entry.Unfocused += Entry_Unfocused;
            return entry;
        }

        /// <summary>
        /// Looks up a resource in the page resources, then in the application resources
        /// </summary>
        private object FindResource(string key)
        {
            // The page's own dictionary is checked first. If the key is not there, the
            // application's dictionary indexer is used, which throws when the key is also missing
            // there.
            if (Resources != null && Resources.TryGetValue(key, out object value))
                return value;
            return Application.Current.Resources[key];
        }
    }
}
