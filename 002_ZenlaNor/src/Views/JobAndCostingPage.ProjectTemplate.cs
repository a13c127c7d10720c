/*
 * Builds in code the view tree for one row of the project list on the job-and-costing page. A row
 * is either an "Add new project..." tap target or an editable project card, followed by a
 * zero-height spacer. LoadDataTemplate creates every view and binds most of them to the row item:
 * name, code, active flag and visibility flags. Commands come from the binding context of the
 * page's ProjectList, and the row item itself is passed as the command parameter. The root field
 * must be set before LoadDataTemplate runs, because resource lookups, entry event handlers and the
 * sub-task item template all go through it.
 */
using ZenlaNor.TriggerActions;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.TextInputLayout;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Expander = Xamarin.CommunityToolkit.UI.Views.Expander;

namespace ZenlaNor.Views
{
    public partial class JobAndCostingPage : JobAndCostingPageXaml
    {
        private sealed partial class ProjectTemplate
        {
            internal object[] parentValues;
            /// <summary>
            /// Page whose resources, ProjectList, entry handlers and sub-task factory the template
            /// uses; a null value makes the first FindResource call throw.
            /// </summary>
            internal JobAndCostingPage root;

            /// <summary>
            /// Each call creates a fresh view tree and caches nothing, so no two rows share view
            /// instances.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var root = this.root;
                var container = new StackLayout { Spacing = 0 };

                // Besides holding the row's views, project serves as the binding source that hands
                // the row item to the add and deactivate commands as their parameter.
                var project = new StackLayout();
                project.StyleId = "xProject";
                // The row content is visible when ShouldHide, passed through boolInverter, is
                // true; hiddenLayout below binds ShouldHide directly.
                project.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("ShouldHide", converter: (IValueConverter)FindResource("boolInverter")));

                var addProjectLabel = new Label
                {
                    Margin = new Thickness(0, 10, 0, 0),
                    FontSize = 16,
                    TextColor = (Color)FindResource("TextBody"),
                    Padding = new Thickness(15),
                    Text = "Add new project..."
                };
                // The placeholder label binds IsNewItemPlaceholder directly, while the project
                // frame binds it through boolInverter, so the two depend on the same flag.
                addProjectLabel.SetBinding(VisualElement.IsVisibleProperty, "IsNewItemPlaceholder");

                var addProjectTap = new TapGestureRecognizer();
                // The gesture's BindingContext is switched to the list's context so
                // AddProjectCommand resolves there rather than on the row item.
                addProjectTap.SetBinding(BindableObject.BindingContextProperty, new Binding("BindingContext", source: root.ProjectList));
                addProjectTap.SetBinding(TapGestureRecognizer.CommandProperty, "AddProjectCommand");
                addProjectTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("BindingContext", source: project));
                addProjectLabel.GestureRecognizers.Add(addProjectTap);
                project.Children.Add(addProjectLabel);

                var projectFrame = new Frame
                {
                    HasShadow = false,
                    Margin = new Thickness(0, 10, 0, 0),
                    Padding = new Thickness(15),
                    CornerRadius = 10,
                    BackgroundColor = (Color)FindResource("EntryBackgroundColor")
                };
                projectFrame.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("IsNewItemPlaceholder", converter: (IValueConverter)FindResource("boolInverter")));

                var frameContent = new StackLayout { Spacing = 0, Padding = new Thickness(0) };
                var expander = new Expander();

                var header = new StackLayout { Spacing = 0 };

                var headerGrid = new Grid();
                // Four star columns in the ratio 1:7:3:1. Out of 12 units, the arrow gets 1/12 of
                // the width, the name 7/12, the code 3/12 and the deactivate button 1/12, matching
                // the column indices 0 to 3 set below.
                headerGrid.ColumnDefinitions = (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("*, 7*, 3*, *");

                var arrowLabel = new Label
                {
                    Text = "\uF078",
                    Margin = new Thickness(0),
                    FontSize = 16,
                    TextColor = (Color)FindResource("OriginalPrimary"),
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Start,
                    FontFamily = "fontawesome-solid"
                };
                Grid.SetColumn(arrowLabel, 0);
                // Looks up the nearest Expander ancestor and compares its IsExpanded to "True".
                // While that matches, the setter swaps the glyph; once it stops matching, the
                // DataTrigger restores the original Text.
                var expandedTrigger = new DataTrigger(typeof(Label))
                {
                    Binding = new Binding("IsExpanded", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(Expander))),
                    Value = "True"
                };
                expandedTrigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = "\uF077" });
                arrowLabel.Triggers.Add(expandedTrigger);
                headerGrid.Children.Add(arrowLabel);

                var nameEntry = new Entry
                {
                    VerticalOptions = LayoutOptions.Center,
                    FontSize = 14,
                    PlaceholderColor = Color.Gray
                };
                nameEntry.SetBinding(Entry.PlaceholderProperty, "PlaceholderText");
                // Two-way, so typing writes straight back to fldName on the row item; codeEntry
                // does the same for fldCode.
                nameEntry.SetBinding(Entry.TextProperty, "fldName", BindingMode.TwoWay);
                // Both entries share the page's TextChanged, Focused and Unfocused handlers, which
                // receive the entry as sender.
                nameEntry.TextChanged += root.Entry_TextChanged;
                nameEntry.Focused += root.Entry_Focused;
                nameEntry.Unfocused += root.Entry_Unfocused;
                nameEntry.TextColor = Color.Black;
                nameEntry.FontFamily = "proximanova-regular";
                nameEntry.BackgroundColor = Color.Transparent;
                // FocusTriggerAction is an enter action, so it fires only when ShouldFocus changes
                // into the "True" state. To focus the entry again, the flag has to leave that
                // state first.
                var focusTrigger = new DataTrigger(typeof(Entry))
                {
                    Binding = new Binding("ShouldFocus"),
                    Value = "True"
                };
                focusTrigger.EnterActions.Add(new FocusTriggerAction { Focused = true });
                nameEntry.Triggers.Add(focusTrigger);
                // The wrapper, not the entry, is what the grid holds, so CreateInputLayout sets
                // the column on the wrapper.
                headerGrid.Children.Add(CreateInputLayout(1, nameEntry));

                var codeEntry = new Entry
                {
                    VerticalOptions = LayoutOptions.Center,
                    FontSize = 14,
                    Placeholder = "code",
                    PlaceholderColor = Color.Gray
                };
                codeEntry.SetBinding(Entry.TextProperty, "fldCode", BindingMode.TwoWay);
                codeEntry.TextChanged += root.Entry_TextChanged;
                codeEntry.Focused += root.Entry_Focused;
                codeEntry.Unfocused += root.Entry_Unfocused;
                codeEntry.TextColor = Color.Black;
                codeEntry.FontFamily = "proximanova-regular";
                codeEntry.BackgroundColor = Color.Transparent;
                headerGrid.Children.Add(CreateInputLayout(2, codeEntry));

                var deactivateButton = new ImageButton();
                deactivateButton.SetBinding(VisualElement.IsVisibleProperty, "ShouldShowDeactivateOption");
                deactivateButton.HeightRequest = 25;
                // The command path reaches into the list's BindingContext directly, while the
                // parameter is still the row item taken from project.
                deactivateButton.SetBinding(ImageButton.CommandProperty, new Binding("BindingContext.DeactivateCommand", source: root.ProjectList));
                deactivateButton.SetBinding(ImageButton.CommandParameterProperty, new Binding("BindingContext", source: project));
                deactivateButton.Source = ImageSource.FromFile("CancelSearch");
                Grid.SetColumn(deactivateButton, 3);
                deactivateButton.Margin = new Thickness(5, 0, 0, 0);
                deactivateButton.BackgroundColor = Color.Transparent;
                deactivateButton.VerticalOptions = LayoutOptions.Center;
                headerGrid.Children.Add(deactivateButton);
                header.Children.Add(headerGrid);

                var activeGrid = new Grid();
                activeGrid.ColumnDefinitions = (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("*, 7*, 3*, *");
                // The reactivation row shares the header's column layout and takes its context
                // from project. It also takes its height from ActiveCheckBoxLayoutHeight and is
                // visible when ShouldHideActiveCheckbox, through boolInverter, is true.
                activeGrid.SetBinding(BindableObject.BindingContextProperty, new Binding("BindingContext", source: project));
                activeGrid.SetBinding(VisualElement.HeightRequestProperty, "ActiveCheckBoxLayoutHeight");
                activeGrid.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("ShouldHideActiveCheckbox", converter: (IValueConverter)FindResource("boolInverter")));

                var activeLayout = new StackLayout
                {
                    Spacing = 0,
                    Margin = new Thickness(0),
                    Orientation = StackOrientation.Horizontal
                };
                Grid.SetColumn(activeLayout, 1);

                var activeCheckBox = new CheckBox { Color = (Color)FindResource("OriginalPrimary") };
                // Two-way, so ticking "re-activate" writes fldActive back to the row item.
                activeCheckBox.SetBinding(CheckBox.IsCheckedProperty, "fldActive", BindingMode.TwoWay);
                activeCheckBox.SetBinding(BindableObject.BindingContextProperty, new Binding("BindingContext", source: project));
                activeCheckBox.VerticalOptions = LayoutOptions.Center;
                activeLayout.Children.Add(activeCheckBox);

                activeLayout.Children.Add(new Label
                {
                    Text = "re-activate",
                    TextColor = Color.Black,
                    VerticalOptions = LayoutOptions.Center
                });
                activeGrid.Children.Add(activeLayout);
                header.Children.Add(activeGrid);
                // The header holds both grids, so the name, code, deactivate button and
                // re-activate checkbox stay on screen whether or not the expander is open; only
                // the sub-task frame collapses.
                expander.Header = header;

                var subTasksFrame = new Frame
                {
                    HasShadow = false,
                    Margin = new Thickness(0, 10, 0, 0),
                    Padding = new Thickness(0),
                    CornerRadius = 10,
                    BackgroundColor = Color.White
                };

                var subTasksContent = new StackLayout { Spacing = 0, Padding = new Thickness(0) };
                subTasksContent.Children.Add(new Label
                {
                    Text = "Sub Tasks",
                    TextColor = Color.White,
                    FontSize = 16,
                    Padding = new Thickness(10, 10, 10, 10),
                    FontFamily = "proximanova-bold",
                    BackgroundColor = (Color)FindResource("OriginalPrimary")
                });

                var listHolder = new StackLayout { Padding = new Thickness(20) };
                // The nested sub-task list has selection, scrolling and the scrollbar turned off,
                // so it only displays and sizes its items. DynamicHeight lets each item grow to
                // its content.
                var subItemList = new SfListView();
                subItemList.SetBinding(SfListView.ItemsSourceProperty, "ProjectSubItems");
                subItemList.SelectionMode = Syncfusion.ListView.XForms.SelectionMode.None;
                subItemList.SelectionBackgroundColor = Color.Transparent;
                subItemList.IsScrollBarVisible = false;
                subItemList.IsScrollingEnabled = false;
                subItemList.ItemSize = 90;
                subItemList.AutoFitMode = AutoFitMode.DynamicHeight;
                // Each sub-task item view comes from the page's CreateSubProjectTaskView factory,
                // so that layout lives on the page rather than in this class.
                subItemList.ItemTemplate = new DataTemplate(root.CreateSubProjectTaskView);
                listHolder.Children.Add(subItemList);
                subTasksContent.Children.Add(listHolder);
                subTasksFrame.Content = subTasksContent;
                expander.Content = subTasksFrame;

                frameContent.Children.Add(expander);
                projectFrame.Content = frameContent;
                project.Children.Add(projectFrame);
                container.Children.Add(project);

                // Binds ShouldHide directly and has HeightRequest 0 with no spacing, so it takes
                // up no height whether it is shown or not.
                var hiddenLayout = new StackLayout();
                hiddenLayout.SetBinding(VisualElement.IsVisibleProperty, "ShouldHide");
                hiddenLayout.HeightRequest = 0;
                hiddenLayout.Spacing = 0;
                container.Children.Add(hiddenLayout);

                return container;
            }

            /// <summary>
            /// Wraps an entry in a filled SfTextInputLayout that reserves no space for assistive
            /// labels and shows no character count or helper text, then places the wrapper in the
            /// given grid column. For example, passing 2 puts the code field in the 3* column.
            /// </summary>
            private SfTextInputLayout CreateInputLayout(int column, Entry entry)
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
                    FocusedColor = (Color)FindResource("OriginalPrimary"),
                    InputView = entry
                };
                Grid.SetColumn(inputLayout, column);
                return inputLayout;
            }

            /// <summary>
            /// Looks in the page's own resources first and falls back to the application
            /// dictionary. A key found in neither fails at the application indexer. Callers cast
            /// the result, so a resource of the wrong type fails at the cast.
            /// </summary>
            private object FindResource(string key)
            {
                if (root.Resources != null && root.Resources.TryGetValue(key, out var value))
                    return value;
                return Application.Current.Resources[key];
            }
        }
    }
}
