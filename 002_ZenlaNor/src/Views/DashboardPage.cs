/*
 * Builds the dashboard page's whole visual tree in code and makes a left-side navigation drawer
 * the page's content. The drawer's main area is a two-row grid. The top row is a bar whose three
 * columns each hold overlapping controls, and bound visibility flags pick which control shows. The
 * bottom row is a tab view with its headers at the bottom, whose items and selected index come
 * from the binding context. The drawer panel gets a profile header with a role band, a menu list
 * with an optional beta badge, and an about footer. Almost every value and action is a string-path
 * binding against the inherited BindingContext, so a misspelled path does not throw and just
 * leaves the property at its default.
 */
using Xamarin.Forms;

namespace ZenlaNor.Views
{
    public partial class DashboardPage : DashboardPageXaml
    {
        /// <summary>
        /// Creates, configures and parents every control from the outside in, then assigns the
        /// finished drawer to Content as the last step. The drawer, the main grid, the top-bar
        /// controls, the tab view and the menu list are stored in fields, so the rest of the class
        /// can reach them. Every other control exists only as a local here. Calling this again
        /// would replace each of those fields with a fresh control and build a new tree.
        /// </summary>
        private void InitializeComponent ()
        {
            // Application.Current must already exist with its resources loaded. Each lookup below
            // indexes this dictionary and then casts the result. A missing key throws while the
            // page is being built, and a value of the wrong type throws InvalidCastException, for
            // example NavBarHeight stored as a double instead of a GridLength.
            var appResources = global::Xamarin.Forms.Application.Current.Resources;

            // The controls kept in fields are all created up front, so later steps can wire them
            // into one another regardless of order. mainNavView is created alongside them but
            // stays a local.
            this.navigationDrawer = new global::Syncfusion.SfNavigationDrawer.XForms.SfNavigationDrawer();
            this.mainContentView = new global::Xamarin.Forms.Grid();
            this.flyoutButton = new global::Syncfusion.XForms.BadgeView.SfBadgeView();
            this.avatarView = new global::Syncfusion.XForms.AvatarView.SfAvatarView();
            this.backButton = new global::Xamarin.Forms.ImageButton();
            this.headerLabel = new global::Xamarin.Forms.Label();
            this.mainNavActionItems = new global::Xamarin.Forms.StackLayout();
            this.dashTabView = new global::Syncfusion.XForms.TabView.SfTabView();
            this.flyoutMenuView = new global::Syncfusion.ListView.XForms.SfListView();
            var mainNavView = new global::Xamarin.Forms.Grid();

            // Hides the back arrow that a hosting NavigationPage would draw in its own bar. The
            // page supplies its own backButton in the top bar instead, and that button runs
            // BackButtonCommand.
            SetValue(NavigationPage.HasBackButtonProperty, false);
            this.navigationDrawer.BackgroundColor = global::Xamarin.Forms.Color.White;
            // The drawer panel is 325 units wide and slides in from the Left position set below,
            // taking the time given by Duration. The fixed header height (175) and footer height
            // (70) leave the rest of the panel's height to the content view.
            this.navigationDrawer.DrawerWidth = 325F;
            // Lets the view model open or close the drawer through NavigationDrawerIsOpen. No Mode
            // is given, so the IsOpen property's default binding mode decides whether opening the
            // drawer by swipe is written back to the view model.
            this.navigationDrawer.SetBinding(global::Syncfusion.SfNavigationDrawer.XForms.SfNavigationDrawer.IsOpenProperty, new global::Xamarin.Forms.Binding {Path="NavigationDrawerIsOpen"});
            this.navigationDrawer.Position = global::Syncfusion.SfNavigationDrawer.XForms.Position.Left;
            this.navigationDrawer.Duration = 300F;
            this.navigationDrawer.DrawerHeaderHeight = 175F;
            this.navigationDrawer.EnableSwipeGesture = true;
            this.navigationDrawer.DrawerFooterHeight = 70F;
            this.mainContentView.BackgroundColor = global::Xamarin.Forms.Color.White;
            // Row 0 sizes to the top bar, whose own single row is NavBarHeight tall, and row 1
            // takes all remaining height for the tab view. For a 640-tall page with a NavBarHeight
            // of 56, the tab view's row gets 584.
            this.mainContentView.RowDefinitions.Add(new global::Xamarin.Forms.RowDefinition {Height = (GridLength)new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("auto")});
            this.mainContentView.RowDefinitions.Add(new global::Xamarin.Forms.RowDefinition());

            mainNavView.BackgroundColor = global::Xamarin.Forms.Color.White;
            // Row 0 is already the default, so this call only makes the placement explicit.
            global::Xamarin.Forms.Grid.SetRow(mainNavView, 0);
            mainNavView.RowDefinitions.Add(new RowDefinition { Height = (GridLength)appResources["NavBarHeight"] });
            // The star widths split the bar 1:2:1, so a 360-wide screen gives columns of 90, 180
            // and 90. Column 0 stacks the avatar button and the back button, column 1 the title
            // and the logo, and column 2 the chat button and the action items. In each pair, one
            // control sits on top of the other in the same cell.
            mainNavView.ColumnDefinitions.Add(new global::Xamarin.Forms.ColumnDefinition {Width = (GridLength)new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("*")});
            mainNavView.ColumnDefinitions.Add(new global::Xamarin.Forms.ColumnDefinition {Width = (GridLength)new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("2*")});
            mainNavView.ColumnDefinitions.Add(new global::Xamarin.Forms.ColumnDefinition {Width = (GridLength)new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("*")});

            // The badge text is the role letter from BadgeRoleLetter, and its colour comes from
            // UserRoleBadgeBgColor on the settings below. This control and backButton share column
            // 0, so their two bound visibility flags decide which one is seen. If both flags are
            // true, the two controls overlap.
            this.flyoutButton.SetBinding(global::Syncfusion.XForms.BadgeView.SfBadgeView.BadgeTextProperty, new global::Xamarin.Forms.Binding {Path="BadgeRoleLetter"});
            this.flyoutButton.SetValue(Grid.ColumnProperty, 0);
            this.flyoutButton.SetBinding(global::Xamarin.Forms.VisualElement.IsVisibleProperty, new global::Xamarin.Forms.Binding {Path="FlyoutButtonIsVisible"});
            this.flyoutButton.Padding = new global::Xamarin.Forms.Thickness(10, 5, 5, 5);
            this.avatarView.SetBinding(global::Syncfusion.XForms.AvatarView.SfAvatarView.ContentTypeProperty, new global::Xamarin.Forms.Binding {Path="AvatarContentType"});
            // DoubleCharacter draws two initials taken from AvatarName, which is fed by
            // UserInitials. AvatarContentType chooses between those initials and the bound image.
            // A 50 by 50 size with a radius of 25 on every corner, half the side, makes the avatar
            // a circle.
            this.avatarView.InitialsType = global::Syncfusion.XForms.AvatarView.InitialsType.DoubleCharacter;
            this.avatarView.SetBinding(global::Syncfusion.XForms.AvatarView.SfAvatarView.AvatarNameProperty, new global::Xamarin.Forms.Binding {Path="UserInitials"});
            this.avatarView.FontFamily = "proximanova-bold";
            this.avatarView.BackgroundColor = (global::Xamarin.Forms.Color)appResources["OriginalPrimary"];
            this.avatarView.InitialsColor = global::Xamarin.Forms.Color.White;
            this.avatarView.VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center;
            this.avatarView.BorderColor = global::Xamarin.Forms.Color.White;
            this.avatarView.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.Start;
            this.avatarView.HeightRequest = 50;
            this.avatarView.CornerRadius = new global::Xamarin.Forms.Thickness(25, 25, 25, 25);
            this.avatarView.WidthRequest = 50;
            // The tap recognizer sits on the avatar itself, so tapping the avatar runs
            // FlyoutMenuButtonTappedCommand from the binding context.
            var gestureRecognizer = new TapGestureRecognizer();
            gestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new global::Xamarin.Forms.Binding {Path="FlyoutMenuButtonTappedCommand"});
            this.avatarView.GestureRecognizers.Add(gestureRecognizer);
            // The image address binds to ProfilePicUrl. With caching disabled, the picture is
            // fetched again instead of being served from the image cache, so a new photo stored
            // under the same URL is not masked by an older copy.
            var source = new UriImageSource();
            source.SetBinding(UriImageSource.UriProperty, new global::Xamarin.Forms.Binding {Path="ProfilePicUrl"});
            source.CachingEnabled = false;
            this.avatarView.ImageSource = source;
            // The avatar becomes the badge view's content, so the role-letter badge is drawn over
            // the avatar.
            this.flyoutButton.Content = this.avatarView;
            var flyoutBadgeSetting = new global::Syncfusion.XForms.BadgeView.BadgeSetting();
            flyoutBadgeSetting.BadgeType = global::Syncfusion.XForms.BadgeView.BadgeType.None;
            flyoutBadgeSetting.Stroke = global::Xamarin.Forms.Color.White;
            flyoutBadgeSetting.StrokeWidth = 2D;
            flyoutBadgeSetting.SetBinding(global::Syncfusion.XForms.BadgeView.BadgeSetting.BackgroundColorProperty, new global::Xamarin.Forms.Binding {Path="UserRoleBadgeBgColor"});
            // PointTypeConverter parses "-5,-10" into Point(-5, -10). That offset moves the badge
            // -5 on x and -10 on y from its TopLeft anchor, and it appears with a scale animation.
            flyoutBadgeSetting.Offset = (Point)new global::Xamarin.Forms.PointTypeConverter().ConvertFromInvariantString("-5,-10");
            flyoutBadgeSetting.TextColor = global::Xamarin.Forms.Color.White;
            flyoutBadgeSetting.BadgePosition = global::Syncfusion.XForms.BadgeView.BadgePosition.TopLeft;
            flyoutBadgeSetting.BadgeAnimation = global::Syncfusion.XForms.BadgeView.BadgeAnimation.Scale;
            this.flyoutButton.BadgeSettings = flyoutBadgeSetting;
            mainNavView.Children.Add(this.flyoutButton);

            // Added after the avatar button in the same cell, so if both visibility flags were
            // true this button would draw on top.
            this.backButton.SetValue(Grid.ColumnProperty, 0);
            this.backButton.SetBinding(global::Xamarin.Forms.VisualElement.IsVisibleProperty, new global::Xamarin.Forms.Binding {Path="BackButtonIsVisible"});
            // ImageSourceConverter turns the string into a file image source, which each platform
            // resolves from its bundled images.
            this.backButton.Source = (ImageSource)new global::Xamarin.Forms.ImageSourceConverter().ConvertFromInvariantString("Back_080808.png");
            this.backButton.VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center;
            this.backButton.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.Start;
            this.backButton.Padding = new global::Xamarin.Forms.Thickness(10, 5, 5, 5);
            this.backButton.HeightRequest = 50;
            this.backButton.WidthRequest = 50;
            this.backButton.BackgroundColor = global::Xamarin.Forms.Color.Transparent;
            this.backButton.SetBinding(global::Xamarin.Forms.ImageButton.CommandProperty, new global::Xamarin.Forms.Binding {Path="BackButtonCommand"});
            mainNavView.Children.Add(this.backButton);

            // The title and the logo below both sit centred in column 1. IsMainHeaderTextVisible
            // and IsMainHeaderIconVisible decide which of the two appears.
            this.headerLabel.SetValue(Grid.ColumnProperty, 1);
            this.headerLabel.SetBinding(global::Xamarin.Forms.VisualElement.IsVisibleProperty, new global::Xamarin.Forms.Binding {Path="IsMainHeaderTextVisible"});
            this.headerLabel.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.Center;
            this.headerLabel.VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center;
            this.headerLabel.HorizontalTextAlignment = (TextAlignment)new global::Xamarin.Forms.TextAlignmentConverter().ConvertFromInvariantString("Center");
            this.headerLabel.VerticalTextAlignment = (TextAlignment)new global::Xamarin.Forms.TextAlignmentConverter().ConvertFromInvariantString("Center");
            this.headerLabel.SetBinding(global::Xamarin.Forms.Label.TextProperty, new global::Xamarin.Forms.Binding {Path="MainNavHeaderTitle"});
            // "Large" is a named size, which FontSizeConverter resolves to the platform's large
            // font size rather than a fixed number.
            this.headerLabel.FontSize = (double)new global::Xamarin.Forms.FontSizeConverter().ConvertFromInvariantString("Large");
            this.headerLabel.BackgroundColor = global::Xamarin.Forms.Color.Transparent;
            this.headerLabel.FontFamily = "proximanova-bold";
            this.headerLabel.TextColor = global::Xamarin.Forms.Color.Black;
            mainNavView.Children.Add(this.headerLabel);

            var mainNavHeaderIcon = new global::Xamarin.Forms.Image();
            mainNavHeaderIcon.Source = (ImageSource)new global::Xamarin.Forms.ImageSourceConverter().ConvertFromInvariantString("sellatix_logo_circle");
            mainNavHeaderIcon.SetValue(Grid.ColumnProperty, 1);
            mainNavHeaderIcon.SetBinding(global::Xamarin.Forms.VisualElement.IsVisibleProperty, new global::Xamarin.Forms.Binding {Path="IsMainHeaderIconVisible"});
            mainNavHeaderIcon.VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center;
            mainNavHeaderIcon.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.Center;
            mainNavHeaderIcon.HeightRequest = 50;
            mainNavHeaderIcon.WidthRequest = 50;
            mainNavView.Children.Add(mainNavHeaderIcon);

            // The chat button is wrapped in a badge view that shows ChatBadgeText at its
            // bottom-left. The right padding of 20 matches the right padding of
            // mainNavActionItems, so whichever of the two is visible in column 2 keeps the same
            // distance from the screen edge.
            var chatBadgeView = new global::Syncfusion.XForms.BadgeView.SfBadgeView();
            var chatButton = new global::Xamarin.Forms.ImageButton();
            chatBadgeView.SetBinding(global::Syncfusion.XForms.BadgeView.SfBadgeView.BadgeTextProperty, new global::Xamarin.Forms.Binding {Path="ChatBadgeText"});
            chatBadgeView.Padding = new global::Xamarin.Forms.Thickness(0, 0, 20, 0);
            chatBadgeView.VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center;
            chatBadgeView.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.End;
            chatBadgeView.SetValue(Grid.ColumnProperty, 2);
            chatBadgeView.SetBinding(global::Xamarin.Forms.VisualElement.IsVisibleProperty, new global::Xamarin.Forms.Binding {Path="ChatButtonIsVisible"});
            chatButton.Source = (ImageSource)new global::Xamarin.Forms.ImageSourceConverter().ConvertFromInvariantString("chat_icon");
            chatButton.BackgroundColor = global::Xamarin.Forms.Color.Transparent;
            chatButton.SetBinding(global::Xamarin.Forms.ImageButton.CommandProperty, new global::Xamarin.Forms.Binding {Path="ChatButtonClickedCommand"});
            // IsEnabled is bound separately from visibility, so the button can stay on screen
            // while IsChatButtonEnabled is false and taps do nothing.
            chatButton.SetBinding(global::Xamarin.Forms.VisualElement.IsEnabledProperty, new global::Xamarin.Forms.Binding {Path="IsChatButtonEnabled"});
            chatButton.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.End;
            chatButton.VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center;
            chatButton.HeightRequest = 40;
            chatButton.WidthRequest = 40;
            chatBadgeView.Content = chatButton;
            var chatBadgeSetting = new global::Syncfusion.XForms.BadgeView.BadgeSetting();
            chatBadgeSetting.BadgeType = global::Syncfusion.XForms.BadgeView.BadgeType.Light;
            // Parsed into Point(-5, 10), which shifts the Light-style badge from its BottomLeft
            // anchor. BadgeAnimation None makes count changes appear without animation.
            chatBadgeSetting.Offset = (Point)new global::Xamarin.Forms.PointTypeConverter().ConvertFromInvariantString("-5,10");
            chatBadgeSetting.BadgePosition = global::Syncfusion.XForms.BadgeView.BadgePosition.BottomLeft;
            chatBadgeSetting.BadgeAnimation = global::Syncfusion.XForms.BadgeView.BadgeAnimation.None;
            chatBadgeView.BadgeSettings = chatBadgeSetting;
            mainNavView.Children.Add(chatBadgeView);

            // A right-aligned horizontal row with 20 between items. It shares column 2 with the
            // chat badge view, and MainNavActionItemsIsVisible decides which of the two shows.
            // This method adds no children to it, and because it is a field, the rest of the class
            // can fill it.
            this.mainNavActionItems.Orientation = global::Xamarin.Forms.StackOrientation.Horizontal;
            this.mainNavActionItems.Padding = new global::Xamarin.Forms.Thickness(0, 0, 20, 0);
            this.mainNavActionItems.Spacing = 20D;
            this.mainNavActionItems.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.End;
            this.mainNavActionItems.VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center;
            this.mainNavActionItems.SetValue(Grid.ColumnProperty, 2);
            this.mainNavActionItems.SetBinding(global::Xamarin.Forms.VisualElement.IsVisibleProperty, new global::Xamarin.Forms.Binding {Path="MainNavActionItemsIsVisible"});
            mainNavView.Children.Add(this.mainNavActionItems);
            this.mainContentView.Children.Add(mainNavView);

            this.dashTabView.BackgroundColor = global::Xamarin.Forms.Color.White;
            // Headers sit at the bottom, and at most five are visible at once. With
            // OverflowMode.Scroll, extra items make the header strip scroll rather than shrink.
            // For example, with seven DashboardItems, five headers show and the last two are
            // reached by scrolling.
            this.dashTabView.TabHeaderPosition = global::Syncfusion.XForms.TabView.TabHeaderPosition.Bottom;
            this.dashTabView.SetValue(Grid.RowProperty, 1);
            this.dashTabView.VisibleHeaderCount = 5;
            // Two handlers are attached directly to the tab view, in addition to the command
            // behavior below. SelectionChanging is raised before the selection changes, ahead of
            // the SelectionChanged event that the behavior forwards.
            this.dashTabView.SelectionChanging += this.dashTabView_SelectionChanging;
            this.dashTabView.TabItemTapped += this.dashTabView_TabItemTapped;
            this.dashTabView.DisplayMode = global::Syncfusion.XForms.TabView.TabDisplayMode.ImageWithText;
            this.dashTabView.TabHeight = 70;
            this.dashTabView.OverflowMode = global::Syncfusion.XForms.TabView.OverflowMode.Scroll;
            this.dashTabView.HeightRequest = 70;
            // With content swiping off, the tab changes only through a header tap or through
            // SelectedTabIndex being set. The ripple effect on header taps is also turned off.
            this.dashTabView.EnableSwiping = false;
            this.dashTabView.EnableRippleAnimation = false;
            // The TwoWay binding writes a tapped header's index back to SelectedTabIndex. It also
            // lets the view model switch tabs by setting that property. The set of tabs is
            // whatever collection DashboardItems exposes.
            this.dashTabView.SetBinding(global::Syncfusion.XForms.TabView.SfTabView.SelectedIndexProperty, new global::Xamarin.Forms.Binding {Path="SelectedTabIndex", Mode=global::Xamarin.Forms.BindingMode.TwoWay});
            this.dashTabView.SetBinding(global::Syncfusion.XForms.TabView.SfTabView.ItemsProperty, new global::Xamarin.Forms.Binding {Path="DashboardItems"});
            // The selected header is marked by a 5-thick bar in OriginalPrimary along its top
            // edge.
            var selectionIndicatorSettings = new global::Syncfusion.XForms.TabView.SelectionIndicatorSettings();
            selectionIndicatorSettings.Color = (global::Xamarin.Forms.Color)appResources["OriginalPrimary"];
            selectionIndicatorSettings.Position = global::Syncfusion.XForms.TabView.SelectionIndicatorPosition.Top;
            selectionIndicatorSettings.StrokeThickness = 5D;
            this.dashTabView.SelectionIndicatorSettings = selectionIndicatorSettings;
            // The behavior attaches to SelectionChanged by name and runs
            // DashTabViewSelectionChangedCommand. Because CommandParameter is set, the command
            // receives the tab view itself instead of the event arguments, so it can read the
            // control's current state.
            var eventToCommandBehavior = new global::Xamarin.CommunityToolkit.Behaviors.EventToCommandBehavior {EventName = "SelectionChanged"};
            eventToCommandBehavior.SetBinding(global::Xamarin.CommunityToolkit.Behaviors.EventToCommandBehavior.CommandProperty, new global::Xamarin.Forms.Binding {Path="DashTabViewSelectionChangedCommand"});
            eventToCommandBehavior.CommandParameter = this.dashTabView;
            this.dashTabView.Behaviors.Add(eventToCommandBehavior);
            this.mainContentView.Children.Add(this.dashTabView);
            // The finished main grid becomes the drawer's main area. The steps that follow build
            // the drawer panel's header, content and footer.
            this.navigationDrawer.ContentView = this.mainContentView;

            // Row 0 takes the remaining space and row 1 sizes to the 70-tall role band. Within the
            // 175 header height, that leaves about 105 for the profile row.
            var drawerHeaderView = new Grid
            {
                BackgroundColor = Color.White,
                Margin = new Thickness(0,0,0,0),
                Padding = new Thickness(0, 0, 0, 0),
                VerticalOptions = LayoutOptions.Center,
            };
            drawerHeaderView.RowDefinitions.Add(new RowDefinition {Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*")});
            drawerHeaderView.RowDefinitions.Add(new RowDefinition {Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("auto")});

            // Two nearly identical profile rows share grid row 0. This one, with an add-icon badge
            // on the avatar, shows when ShouldShowProfilePicEdit is true. profileLayout below
            // binds the same flag through the boolInverter converter.
            var profilePicEditLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
            };
            profilePicEditLayout.SetBinding(IsVisibleProperty, new Binding {Path = "ShouldShowProfilePicEdit"});
            Grid.SetRow(profilePicEditLayout, 0);
            var profilePicEditBadge = new global::Syncfusion.XForms.BadgeView.SfBadgeView
            {
                Padding = new Thickness(20, 15, 10, 15),
            };
            Grid.SetColumn(profilePicEditBadge, 0);
            // The recognizer sits on the badge view, so a tap anywhere in it, padding included,
            // runs EditProfilePicCommand.
            var editProfilePicGesture = new TapGestureRecognizer();
            editProfilePicGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding {Path = "EditProfilePicCommand"});
            profilePicEditBadge.GestureRecognizers.Add(editProfilePicGesture);
            // Uses the same three bindings as the top-bar avatar, but at 66 by 66 with a radius of
            // 33 to keep it circular. It gets its own UriImageSource bound to ProfilePicUrl.
            var editAvatarView = new global::Syncfusion.XForms.AvatarView.SfAvatarView
            {
                InitialsType = global::Syncfusion.XForms.AvatarView.InitialsType.DoubleCharacter,
                BackgroundColor = (Color)appResources["OriginalPrimary"],
                InitialsColor = Color.White,
                BorderColor = Color.White,
                FontSize = (double) new FontSizeConverter().ConvertFromInvariantString("Large"),
                FontFamily = "proximanova-bold",
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                HeightRequest = 66,
                CornerRadius = new Thickness(33, 33, 33, 33),
                WidthRequest = 66,
            };
            editAvatarView.SetBinding(global::Syncfusion.XForms.AvatarView.SfAvatarView.ContentTypeProperty, new Binding {Path = "AvatarContentType"});
            editAvatarView.SetBinding(global::Syncfusion.XForms.AvatarView.SfAvatarView.AvatarNameProperty, new Binding {Path = "UserInitials"});
            var editAvatarSource = new UriImageSource {CachingEnabled = false};
            editAvatarSource.SetBinding(UriImageSource.UriProperty, new Binding {Path = "ProfilePicUrl"});
            editAvatarView.ImageSource = editAvatarSource;
            profilePicEditBadge.Content = editAvatarView;
            // BadgeIcon.Add draws an add symbol instead of text. The badge is anchored TopLeft
            // with an offset of (-10, -15) and uses the primary colour with a white 2-wide stroke.
            profilePicEditBadge.BadgeSettings = new global::Syncfusion.XForms.BadgeView.BadgeSetting
            {
                BadgeType = global::Syncfusion.XForms.BadgeView.BadgeType.None,
                BadgeIcon = global::Syncfusion.XForms.BadgeView.BadgeIcon.Add,
                Stroke = Color.White,
                BackgroundColor = (Color)appResources["OriginalPrimary"],
                FontSize = (double) new FontSizeConverter().ConvertFromInvariantString("10"),
                StrokeWidth = 2,
                Offset = (Point)new PointTypeConverter().ConvertFromInvariantString("-10,-15"),
                TextColor = Color.White,
                BadgePosition = global::Syncfusion.XForms.BadgeView.BadgePosition.TopLeft,
                BadgeAnimation = global::Syncfusion.XForms.BadgeView.BadgeAnimation.Scale
            };
            profilePicEditLayout.Children.Add(profilePicEditBadge);
            // Spacing is 0, so the 2-unit bottom padding on the name label is the only gap between
            // the bold DisplayUserName line and the grey CompanyName line.
            var editUserInfoLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                Spacing = 0,
            };
            var editDisplayNameLabel = new Label
            {
                FontSize = (double) new FontSizeConverter().ConvertFromInvariantString("14"),
                FontFamily = "proximanova-bold",
                Padding = new Thickness(0, 0, 0, 2),
                TextColor = Color.Black,
            };
            editDisplayNameLabel.SetBinding(Label.TextProperty, new Binding {Path = "DisplayUserName"});
            editUserInfoLayout.Children.Add(editDisplayNameLabel);
            var editCompanyNameLabel = new Label
            {
                FontFamily = "proximanova-regular",
                FontSize = (double) new FontSizeConverter().ConvertFromInvariantString("14"),
                TextColor = Color.Gray,
            };
            editCompanyNameLabel.SetBinding(Label.TextProperty, new Binding {Path = "CompanyName"});
            editUserInfoLayout.Children.Add(editCompanyNameLabel);
            profilePicEditLayout.Children.Add(editUserInfoLayout);
            drawerHeaderView.Children.Add(profilePicEditLayout);

            // The variant without editing, placed in the same grid cell. Its avatar sits in a
            // plain StackLayout with the same padding, so it has no badge and no tap command. The
            // name and company labels repeat here.
            var profileLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
            };
            Grid.SetRow(profileLayout, 0);
            Grid.SetColumn(profileLayout, 0);
            // The converter is fetched from app resources by key. A missing "boolInverter" entry
            // throws here, just like the other resource lookups.
            profileLayout.SetBinding(IsVisibleProperty, new Binding {Path = "ShouldShowProfilePicEdit", Converter = (IValueConverter)appResources["boolInverter"]});
            var profileAvatarLayout = new StackLayout
            {
                Padding = new Thickness(20, 15, 10, 15),
            };
            var profileAvatarView = new global::Syncfusion.XForms.AvatarView.SfAvatarView
            {
                InitialsType = global::Syncfusion.XForms.AvatarView.InitialsType.DoubleCharacter,
                BackgroundColor = (Color)appResources["OriginalPrimary"],
                InitialsColor = Color.White,
                BorderColor = Color.White,
                FontSize = (double) new FontSizeConverter().ConvertFromInvariantString("Large"),
                FontFamily = "proximanova-bold",
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                HeightRequest = 66,
                CornerRadius = new Thickness(33, 33, 33, 33),
                WidthRequest = 66,
            };
            profileAvatarView.SetBinding(global::Syncfusion.XForms.AvatarView.SfAvatarView.ContentTypeProperty, new Binding {Path = "AvatarContentType"});
            profileAvatarView.SetBinding(global::Syncfusion.XForms.AvatarView.SfAvatarView.AvatarNameProperty, new Binding {Path = "UserInitials"});
            var profileAvatarSource = new UriImageSource {CachingEnabled = false};
            profileAvatarSource.SetBinding(UriImageSource.UriProperty, new Binding {Path = "ProfilePicUrl"});
            profileAvatarView.ImageSource = profileAvatarSource;
            profileAvatarLayout.Children.Add(profileAvatarView);
            profileLayout.Children.Add(profileAvatarLayout);
            var userInfoLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                Spacing = 0,
            };
            var displayNameLabel = new Label
            {
                FontSize = (double) new FontSizeConverter().ConvertFromInvariantString("14"),
                FontFamily = "proximanova-bold",
                Padding = new Thickness(0, 0, 0, 2),
                TextColor = Color.Black,
            };
            displayNameLabel.SetBinding(Label.TextProperty, new Binding {Path = "DisplayUserName"});
            userInfoLayout.Children.Add(displayNameLabel);
            var companyNameLabel = new Label
            {
                FontFamily = "proximanova-regular",
                FontSize = (double) new FontSizeConverter().ConvertFromInvariantString("14"),
                TextColor = Color.Gray,
            };
            companyNameLabel.SetBinding(Label.TextProperty, new Binding {Path = "CompanyName"});
            userInfoLayout.Children.Add(companyNameLabel);
            profileLayout.Children.Add(userInfoLayout);
            drawerHeaderView.Children.Add(profileLayout);

            // A 70-tall band filling row 1 with an OriginalPrimary background and 25 of left
            // padding. CenterAndExpand on the inner stack centres one or two white lines
            // vertically: RoleSummary always, and AccountPIN only while IsAccountPINVisible is
            // true.
            var roleLayout = new StackLayout
            {
                HeightRequest = 70,
                Spacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = (Color)appResources["OriginalPrimary"],
                Padding = new Thickness(25,0,0,0),
            };
            Grid.SetRow(roleLayout, 1);
            var roleInfoLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Spacing = 0,
            };
            var roleSummaryLabel = new Label
            {
                HorizontalTextAlignment = (TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString("Start"),
                HorizontalOptions = LayoutOptions.Start,
                FontSize = (double) new FontSizeConverter().ConvertFromInvariantString("14"),
                FontFamily = "proximanova-bold",
                TextColor = Color.White,
            };
            roleSummaryLabel.SetBinding(Label.TextProperty, new Binding {Path = "RoleSummary"});
            roleInfoLayout.Children.Add(roleSummaryLabel);
            var accountPinLabel = new Label
            {
                HorizontalTextAlignment = (TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString("Start"),
                HorizontalOptions = LayoutOptions.Start,
                FontSize = (double) new FontSizeConverter().ConvertFromInvariantString("14"),
                FontFamily = "proximanova-bold",
                TextColor = Color.White,
            };
            accountPinLabel.SetBinding(Label.TextProperty, new Binding {Path = "AccountPIN"});
            accountPinLabel.SetBinding(IsVisibleProperty, new Binding {Path = "IsAccountPINVisible"});
            roleInfoLayout.Children.Add(accountPinLabel);
            roleLayout.Children.Add(roleInfoLayout);
            drawerHeaderView.Children.Add(roleLayout);
            this.navigationDrawer.DrawerHeaderView = drawerHeaderView;

            // The menu list and the beta badge stack vertically in the drawer's content area,
            // between the header and the footer.
            var drawerContentView = new StackLayout
            {
                BackgroundColor = Color.White,
            };
            // FlyoutMenuItems supplies the rows, each drawn by the template from
            // CreateFlyoutMenuItemTemplate. The list passes itself as the parameter of
            // FlyoutMenuSelectionChangedCommand. A white selection background with SelectionMode
            // None means rows show no selection highlight.
            this.flyoutMenuView.SetBinding(global::Syncfusion.ListView.XForms.SfListView.ItemsSourceProperty, new global::Xamarin.Forms.Binding {Path="FlyoutMenuItems"});
            this.flyoutMenuView.VerticalOptions = global::Xamarin.Forms.LayoutOptions.Start;
            this.flyoutMenuView.BackgroundColor = global::Xamarin.Forms.Color.White;
            this.flyoutMenuView.ItemSpacing = new global::Xamarin.Forms.Thickness {Bottom=3D, Left=3D, Right=3D, Top=3D};
            this.flyoutMenuView.SetBinding(global::Syncfusion.ListView.XForms.SfListView.SelectionChangedCommandProperty, new global::Xamarin.Forms.Binding {Path="FlyoutMenuSelectionChangedCommand"});
            this.flyoutMenuView.SelectionChangedCommandParameter = this.flyoutMenuView;
            this.flyoutMenuView.SelectionBackgroundColor = global::Xamarin.Forms.Color.White;
            this.flyoutMenuView.SelectionMode = global::Syncfusion.ListView.XForms.SelectionMode.None;
            this.flyoutMenuView.Padding = new global::Xamarin.Forms.Thickness(25,20,0,0);
            this.flyoutMenuView.ItemTemplate = CreateFlyoutMenuItemTemplate();
            drawerContentView.Children.Add(this.flyoutMenuView);
            // Shown only while IsBeta is true. The badge view has no content, so only its fixed
            // text badge is drawn, on the colour from the "Red" resource.
            var betaLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.Start,
                BackgroundColor = Color.White,
                Padding = new Thickness(25, 20, 0, 0),
            };
            betaLayout.SetBinding(IsVisibleProperty, new Binding {Path = "IsBeta"});
            betaLayout.Children.Add(new global::Syncfusion.XForms.BadgeView.SfBadgeView
            {
                BadgeText = "BETA",
                BackgroundColor = Color.White,
                BadgeSettings = new global::Syncfusion.XForms.BadgeView.BadgeSetting
                {
                    TextColor = Color.White,
                    BadgeType = global::Syncfusion.XForms.BadgeView.BadgeType.None,
                    BackgroundColor = (Color)appResources["Red"]
                }
            });
            drawerContentView.Children.Add(betaLayout);
            this.navigationDrawer.DrawerContentView = drawerContentView;

            // The drawer footer is a static label that runs AboutUsCommand when tapped. Both the
            // vertical options and the text alignment are End, which keeps the text at the bottom
            // of the 70-tall footer, inside 20 of padding.
            var aboutLabel = new Label
            {
                VerticalOptions = LayoutOptions.End,
                VerticalTextAlignment = (TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString("End"),
                Text = "About ZenlaNor",
                TextColor = (Color)appResources["OriginalPrimary"],
                FontSize = (double) new FontSizeConverter().ConvertFromInvariantString("14"),
                Padding = new Thickness(20),
                BackgroundColor = Color.White,
            };
            var aboutUsGesture = new TapGestureRecognizer();
            aboutUsGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding {Path = "AboutUsCommand"});
            aboutLabel.GestureRecognizers.Add(aboutUsGesture);
            this.navigationDrawer.DrawerFooterView = aboutLabel;
            // Assigning the drawer as Content is what puts the whole tree built above on screen.
            // Until this line runs, the page shows nothing.
            this.Content = this.navigationDrawer;
        }
    }
}
