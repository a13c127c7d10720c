/*
 * Builds the job-and-costing page entirely in code: an absolute-layout root holding the main
 * column (header with back button, browser link, toolbar, three tabbed lists and a Save button)
 * plus full-screen overlays for title settings, help and loading. Nearly every control binds to
 * the page's binding context by property name, so visibility, titles, list data and commands come
 * from that object. The helper methods build repeated pieces: tab items, lists, popup headings,
 * title inputs and overlays. GetResource resolves colors, styles and sizes for all of them.
 */
using Syncfusion.ListView.XForms;
using Syncfusion.SfBusyIndicator.XForms;
using Syncfusion.XForms.TabView;
using Syncfusion.XForms.TextInputLayout;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZenlaNor.Interfaces;

namespace ZenlaNor.Views
{
    public partial class JobAndCostingPage : JobAndCostingPageXaml
    {
        #region Fields
        /// <summary>
        /// These controls are assigned only inside InitializeComponent, so they stay null until it
        /// has run.
        /// </summary>
        private SfListView CustomerList;
        private SfListView ProjectList;
        private SfListView TaskList;
        private Button saveButton;
        private ContentView loading2;
        private SfBusyIndicator busyindicator;
        #endregion


        /// <summary>
        /// Overlays are added to rootLayout after mainStack, and the loading view comes last. Later
        /// children draw on top, so the loading view covers the popups, and the popups cover the
        /// main content.
        /// </summary>
        private void InitializeComponent()
        {
            var rootLayout = new AbsoluteLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var mainStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                BackgroundColor = GetResource<Color>("PageBackgroungColor"),
                Padding = Device.RuntimePlatform == Device.iOS ? new Thickness(0, 20, 0, 0) : new Thickness()
            };
            AbsoluteLayout.SetLayoutFlags(mainStack, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(mainStack, new Rectangle(0, 0, 1, 1));

            // Navigation bar
            var headerGrid = new Grid
            {
                BackgroundColor = Color.White,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = GetResource<GridLength>("NavBarHeight") }
                }
            };

            var backButton = new ImageButton
            {
                IsVisible = true,
                Source = "Back_080808.png",
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                Margin = new Thickness(15, 0, 0, 0),
                Padding = new Thickness(0),
                HeightRequest = 25,
                WidthRequest = 25,
                BackgroundColor = Color.Transparent
            };
            backButton.SetBinding(ImageButton.CommandProperty, "BackCommand");
            Grid.SetColumn(backButton, 0);
            headerGrid.Children.Add(backButton);

            var titleLabel = new Label
            {
                IsVisible = true,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Text = "Job & Project Costing Setup",
                FontSize = 18,
                BackgroundColor = Color.Transparent,
                FontFamily = "proximanova-bold",
                TextColor = Color.Black
            };
            Grid.SetColumn(titleLabel, 1);
            headerGrid.Children.Add(titleLabel);
            mainStack.Children.Add(headerGrid);

            // Browser link
            var launchInBrowserLabel = new Label
            {
                Text = "Enable Job & Costing on browser",
                TextColor = GetResource<Color>("OriginalPrimary"),
                Padding = new Thickness(20, 0, 20, 0),
                FontFamily = "proximanova-bold",
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label))
            };
            launchInBrowserLabel.SetBinding(VisualElement.IsVisibleProperty, "IsLaunchInBrowserLinksVisible");
            var launchInBrowserTap = new TapGestureRecognizer { CommandParameter = LaunchEventKey.EnableJobCosting };
            launchInBrowserTap.SetBinding(TapGestureRecognizer.CommandProperty, "LaunchInBrowserCommand");
            launchInBrowserLabel.GestureRecognizers.Add(launchInBrowserTap);
            mainStack.Children.Add(launchInBrowserLabel);

            // Toolbar: inactive toggle, settings and help
            var toolbar = new StackLayout
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Padding = new Thickness(0, 0, 20, 0),
                Orientation = StackOrientation.Horizontal
            };

            var inactiveToggleStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Padding = new Thickness(0, 0, 10, 0),
                VerticalOptions = LayoutOptions.Center
            };
            var inactiveSwitch = new Switch
            {
                OnColor = GetResource<Color>("OriginalPrimary"),
                ThumbColor = GetResource<Color>("EntryBackgroundColor"),
                VerticalOptions = LayoutOptions.Center
            };
            inactiveSwitch.SetBinding(Switch.IsToggledProperty, "IsShowingInactive");
            inactiveToggleStack.Children.Add(inactiveSwitch);
            var inactiveLabel = new Label
            {
                FontSize = 16,
                VerticalOptions = LayoutOptions.Center
            };
            inactiveLabel.SetBinding(Label.TextProperty, "ToggleActiveText");
            inactiveToggleStack.Children.Add(inactiveLabel);
            toolbar.Children.Add(inactiveToggleStack);

            var settingsStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Margin = new Thickness(0, 0, 5, 0),
                VerticalOptions = LayoutOptions.Center
            };
            var settingsButton = new ImageButton
            {
                Source = "settings_ff621a",
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = Color.Transparent,
                HeightRequest = 25,
                WidthRequest = 25
            };
            settingsButton.SetBinding(ImageButton.CommandProperty, "ShowSettingsCommand");
            settingsStack.Children.Add(settingsButton);
            toolbar.Children.Add(settingsStack);

            var helpButton = new ImageButton
            {
                Source = "Help",
                HeightRequest = 20,
                WidthRequest = 20,
                VerticalOptions = LayoutOptions.Center
            };
            helpButton.SetBinding(ImageButton.CommandProperty, "JobCostingHelpCommand");
            toolbar.Children.Add(helpButton);
            mainStack.Children.Add(toolbar);

            // Tabs
            var tabView = new SfTabView
            {
                OverflowMode = OverflowMode.Scroll,
                VerticalOptions = LayoutOptions.FillAndExpand,
                EnableSwiping = false,
                VisibleHeaderCount = 3,
                DisplayMode = TabDisplayMode.Text,
                SelectionIndicatorSettings = new SelectionIndicatorSettings
                {
                    Color = GetResource<Color>("OriginalPrimary"),
                    Position = SelectionIndicatorPosition.Bottom,
                    StrokeThickness = 5
                }
            };

            var customerTab = CreateTabItem("CustomerTitle");
            var customerStack = new StackLayout { Padding = new Thickness(20, 0, 20, 0) };
            var customerScroll = new ScrollView { Content = customerStack };
            CustomerList = CreateProjectItemList("CustomerProjectItems");
            var customerTemplate = new DataTemplate();
            ((Xamarin.Forms.Internals.IDataTemplate)customerTemplate).LoadTemplate = CreateCustomerItem;
            CustomerList.ItemTemplate = customerTemplate;
            customerStack.Children.Add(CustomerList);
            customerTab.Content = customerScroll;
            tabView.Items.Add(customerTab);

            var projectTab = CreateTabItem("ProjectTitle");
            var projectStack = new StackLayout { Padding = new Thickness(20, 0, 20, 0) };
            var projectScroll = new ScrollView { Content = projectStack };
            ProjectList = CreateProjectItemList("ProjectProjectItems");
            var projectTemplate = new DataTemplate();
            ((Xamarin.Forms.Internals.IDataTemplate)projectTemplate).LoadTemplate = new ProjectTemplate
            {
                parentValues = new object[] { projectTemplate, ProjectList, projectStack, projectScroll, projectTab, tabView, mainStack, rootLayout, this },
                root = this
            }.LoadDataTemplate;
            ProjectList.ItemTemplate = projectTemplate;
            projectStack.Children.Add(ProjectList);
            projectTab.Content = projectScroll;
            tabView.Items.Add(projectTab);

            var taskTab = CreateTabItem("TaskTitle");
            var taskStack = new StackLayout { Padding = new Thickness(20, 0, 20, 0) };
            var taskScroll = new ScrollView { Content = taskStack };
            TaskList = CreateProjectItemList("TaskProjectItems");
            var taskTemplate = new DataTemplate();
            ((Xamarin.Forms.Internals.IDataTemplate)taskTemplate).LoadTemplate = CreateTaskItemView;
            TaskList.ItemTemplate = taskTemplate;
            taskStack.Children.Add(TaskList);
            taskTab.Content = taskScroll;
            tabView.Items.Add(taskTab);

            mainStack.Children.Add(tabView);

            saveButton = new Button
            {
                Text = "Save",
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(0, 10, 0, 20),
                FontSize = 14,
                Style = GetResource<Style>("ButtonPrimary")
            };
            saveButton.Clicked += Button_Clicked;
            saveButton.SetBinding(VisualElement.IsEnabledProperty, "IsSaveButtonEnable", BindingMode.TwoWay);
            saveButton.SetBinding(Button.CommandProperty, "SaveCommand");
            mainStack.Children.Add(saveButton);

            rootLayout.Children.Add(mainStack);

            // Title settings popup
            var settingsBody = new StackLayout { Padding = new Thickness(0) };
            settingsBody.Children.Add(CreatePopupHeading("Customize Titles"));
            AddTitleInput(settingsBody, "Customer", "Ex: Customer", "CustomerTitle");
            AddTitleInput(settingsBody, "Project", "Ex: Project", "ProjectTitle");
            AddTitleInput(settingsBody, "Task", "Ex: Task", "TaskTitle");

            var settingsButtons = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(0, 10, 0, 10),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            var cancelSettingsButton = new Button
            {
                Style = GetResource<Style>("ButtonOutline"),
                Text = "Cancel",
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            cancelSettingsButton.SetBinding(Button.CommandProperty, "CancelSettingsCommand");
            settingsButtons.Children.Add(cancelSettingsButton);
            var saveSettingsButton = new Button
            {
                Style = GetResource<Style>("ButtonPrimary"),
                Text = "Save",
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            saveSettingsButton.SetBinding(Button.CommandProperty, "SaveSettingsCommand");
            settingsButtons.Children.Add(saveSettingsButton);
            settingsBody.Children.Add(settingsButtons);

            rootLayout.Children.Add(CreateOverlay("IsSettingsVisible", settingsBody));

            // Help popup
            var helpBody = new StackLayout { Padding = new Thickness(0) };
            helpBody.Children.Add(CreatePopupHeading("Helpful Instructions"));
            foreach (var instruction in new[]
            {
                "• Add customers, projects and tasks individually or nested",
                "• If nested, employee may only select nested items",
                "• To ADD an item, click add new or use blank spaces, enter the name and optionally a code, click save",
                "• To mark an item as in-active, click the red X next to the item.",
                "• To allow or require employees to select items, go to the employee list"
            })
            {
                helpBody.Children.Add(new Label { Text = instruction, TextColor = Color.Black });
            }
            var helpBackButton = new Button
            {
                Style = GetResource<Style>("ButtonPrimary"),
                Margin = new Thickness(0, 10, 0, 10),
                Text = "Back",
                HorizontalOptions = LayoutOptions.Center
            };
            helpBackButton.SetBinding(Button.CommandProperty, "CancelJobCostingHelpCommand");
            helpBody.Children.Add(helpBackButton);

            rootLayout.Children.Add(CreateOverlay("IsHelpVisible", helpBody));

            // Loading overlay
            busyindicator = new SfBusyIndicator
            {
                AnimationType = AnimationTypes.CircularMaterial,
                ViewBoxWidth = 75,
                ViewBoxHeight = 75,
                Title = "Loading...",
                TextSize = 14,
                BackgroundColor = Color.Transparent,
                TextColor = GetResource<Color>("OriginalPrimary")
            };
            loading2 = new ContentView
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.White,
                Padding = new Thickness(10, 0),
                Content = busyindicator
            };
            AbsoluteLayout.SetLayoutBounds(loading2, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(loading2, AbsoluteLayoutFlags.All);
            loading2.SetBinding(VisualElement.IsVisibleProperty, "IsLoading");
            rootLayout.Children.Add(loading2);

            Content = rootLayout;
        }

        private SfTabItem CreateTabItem(string titlePath)
        {
            // Tab titles share the property paths that AddTitleInput binds in the settings popup.
            // Editing a title there renames the matching tab.
            var tabItem = new SfTabItem
            {
                TitleFontColor = Color.Black,
                TitleFontSize = 16,
                TitleFontFamily = "proximanova-bold",
                SelectionColor = GetResource<Color>("OriginalPrimary")
            };
            tabItem.SetBinding(SfTabItem.TitleProperty, titlePath, BindingMode.TwoWay);
            return tabItem;
        }

        private static SfListView CreateProjectItemList(string itemsSourcePath)
        {
            // Rows are not selectable. DynamicHeight lets each row size to its content, and
            // ItemSize gives the 90-unit default.
            var listView = new SfListView
            {
                SelectionMode = Syncfusion.ListView.XForms.SelectionMode.None,
                SelectionBackgroundColor = Color.Transparent,
                IsScrollBarVisible = false,
                IsScrollingEnabled = true,
                ItemSize = 90,
                AutoFitMode = AutoFitMode.DynamicHeight
            };
            listView.SetBinding(SfListView.ItemsSourceProperty, itemsSourcePath);
            return listView;
        }

        private static Label CreatePopupHeading(string text)
        {
            return new Label
            {
                Text = text,
                HorizontalOptions = LayoutOptions.Center,
                FontFamily = "proximanova-bold",
                TextColor = Color.Black,
                Margin = new Thickness(0, 0, 0, 10),
                FontSize = 18
            };
        }

        /// <summary>
        /// Adds a caption label followed by a filled text box whose text binds TwoWay to titlePath.
        /// Typing in the box writes straight back to the bound title property.
        /// </summary>
        private void AddTitleInput(StackLayout parent, string caption, string placeholder, string titlePath)
        {
            // The negative bottom margin pulls the input box 10 units up, tight under its caption.
            parent.Children.Add(new Label
            {
                Text = caption,
                Margin = new Thickness(0, 0, 0, -10),
                FontSize = 14
            });

            var entry = new Entry
            {
                VerticalOptions = LayoutOptions.Center,
                FontSize = 14,
                Placeholder = placeholder,
                PlaceholderColor = Color.Gray,
                TextColor = Color.Black,
                FontFamily = "proximanova-regular",
                BackgroundColor = Color.Transparent
            };
            entry.SetBinding(Entry.TextProperty, titlePath, BindingMode.TwoWay);

            var inputLayout = new SfTextInputLayout
            {
                ContainerBackgroundColor = Color.FromRgb(243, 243, 243),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                ReserveSpaceForAssistiveLabels = false,
                ShowCharCount = false,
                ShowHelperText = false,
                ContainerType = ContainerType.Filled,
                UnfocusedStrokeWidth = 0,
                FocusedColor = GetResource<Color>("OriginalPrimary"),
                InputView = entry
            };
            Grid.SetColumn(inputLayout, 0);
            parent.Children.Add(inputLayout);
        }

        /// <summary>
        /// Wraps body in a scrollable white card centred on a tinted full-screen backdrop. The
        /// bound isVisiblePath property shows or hides the whole overlay.
        /// </summary>
        private ContentView CreateOverlay(string isVisiblePath, StackLayout body)
        {
            var overlay = new ContentView
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(10, 0),
                BackgroundColor = Color.FromRgba(255, 240, 233, 242),
                Content = new Frame
                {
                    BackgroundColor = Color.White,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    Margin = new Thickness(20),
                    Padding = new Thickness(20),
                    CornerRadius = 10,
                    Content = new StackLayout
                    {
                        Children = { new ScrollView { Content = body } }
                    }
                }
            };
            overlay.SetBinding(VisualElement.IsVisibleProperty, isVisiblePath);
            // With all proportional flags, the rectangle (0, 0, 1, 1) means zero x/y offsets and
            // 100% of the parent's width and height, so the overlay covers the whole root.
            AbsoluteLayout.SetLayoutBounds(overlay, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(overlay, AbsoluteLayoutFlags.All);
            return overlay;
        }

        /// <summary>
        /// Looks up the page's own Resources first and falls back to the application dictionary. A
        /// key missing from both fails at the indexer, and a value of the wrong type fails at the
        /// cast.
        /// </summary>
        private T GetResource<T>(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return (T)value;
            }
            return (T)Application.Current.Resources[key];
        }
    }

}
