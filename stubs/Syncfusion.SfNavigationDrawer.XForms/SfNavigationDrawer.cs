// Stand-in for the Syncfusion.SfNavigationDrawer.XForms package (not served here): only the members the app calls.
// The main view is always shown; the drawer (header, content and footer, DrawerWidth wide, at the left
// edge, over the main view) is shown while IsOpen is true. Nothing is animated.
using Xamarin.Forms;

namespace Syncfusion.SfNavigationDrawer.XForms
{
    /// <summary>
    /// Only Left exists here, and the Position property is never read, so the drawer always sits at
    /// the left edge. Syncfusion's enum also has Right, Top and Bottom, and the control places the
    /// drawer on that edge.
    /// </summary>
    public enum Position
    {
        Left
    }

    public class SfNavigationDrawer : Xamarin.Forms.ContentView
    {
        public static readonly BindableProperty IsOpenProperty =
            BindableProperty.Create(nameof(IsOpen), typeof(bool), typeof(SfNavigationDrawer), false,
                propertyChanged: (b, o, n) => ((SfNavigationDrawer)b)._drawer.IsVisible = (bool)n);

        public static readonly BindableProperty PositionProperty =
            BindableProperty.Create(nameof(Position), typeof(Position), typeof(SfNavigationDrawer), Position.Left);

        public static readonly BindableProperty DrawerWidthProperty =
            BindableProperty.Create(nameof(DrawerWidth), typeof(double), typeof(SfNavigationDrawer), 200d,
                propertyChanged: (b, o, n) => ((SfNavigationDrawer)b)._drawer.WidthRequest = (double)n);

        /// <summary>
        /// Duration is only stored. IsOpen shows or hides the drawer at once, while the library
        /// slides it in and out over this many milliseconds.
        /// </summary>
        public static readonly BindableProperty DurationProperty =
            BindableProperty.Create(nameof(Duration), typeof(double), typeof(SfNavigationDrawer), 400d);

        public static readonly BindableProperty DrawerHeaderHeightProperty =
            BindableProperty.Create(nameof(DrawerHeaderHeight), typeof(double), typeof(SfNavigationDrawer), 100d,
                propertyChanged: (b, o, n) => ((SfNavigationDrawer)b)._drawer.RowDefinitions[0].Height = new GridLength((double)n));

        public static readonly BindableProperty DrawerFooterHeightProperty =
            BindableProperty.Create(nameof(DrawerFooterHeight), typeof(double), typeof(SfNavigationDrawer), 0d,
                propertyChanged: (b, o, n) => ((SfNavigationDrawer)b)._drawer.RowDefinitions[2].Height = new GridLength((double)n));

        /// <summary>
        /// EnableSwipeGesture is only stored. No swipe is recognized here, so only a change of
        /// IsOpen opens or closes the drawer, unlike the library, where a swipe from the edge does
        /// this when the property is true.
        /// </summary>
        public static readonly BindableProperty EnableSwipeGestureProperty =
            BindableProperty.Create(nameof(EnableSwipeGesture), typeof(bool), typeof(SfNavigationDrawer), true);

        public static readonly BindableProperty ContentViewProperty =
            BindableProperty.Create(nameof(ContentView), typeof(View), typeof(SfNavigationDrawer), null,
                propertyChanged: (b, o, n) => ((SfNavigationDrawer)b)._mainHost.Content = (View)n);

        public static readonly BindableProperty DrawerHeaderViewProperty =
            BindableProperty.Create(nameof(DrawerHeaderView), typeof(View), typeof(SfNavigationDrawer), null,
                propertyChanged: (b, o, n) => ((SfNavigationDrawer)b)._headerHost.Content = (View)n);

        public static readonly BindableProperty DrawerContentViewProperty =
            BindableProperty.Create(nameof(DrawerContentView), typeof(View), typeof(SfNavigationDrawer), null,
                propertyChanged: (b, o, n) => ((SfNavigationDrawer)b)._contentHost.Content = (View)n);

        public static readonly BindableProperty DrawerFooterViewProperty =
            BindableProperty.Create(nameof(DrawerFooterView), typeof(View), typeof(SfNavigationDrawer), null,
                propertyChanged: (b, o, n) => ((SfNavigationDrawer)b)._footerHost.Content = (View)n);

        private readonly Xamarin.Forms.ContentView _mainHost = new Xamarin.Forms.ContentView();
        private readonly Xamarin.Forms.ContentView _headerHost = new Xamarin.Forms.ContentView();
        private readonly Xamarin.Forms.ContentView _contentHost = new Xamarin.Forms.ContentView();
        private readonly Xamarin.Forms.ContentView _footerHost = new Xamarin.Forms.ContentView();
        private readonly Grid _drawer;

        public SfNavigationDrawer()
        {
            _drawer = new Grid
            {
                RowSpacing = 0,
                HorizontalOptions = LayoutOptions.Start,
                WidthRequest = DrawerWidth,
                IsVisible = IsOpen,
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(DrawerHeaderHeight) },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = new GridLength(DrawerFooterHeight) }
                }
            };
            Grid.SetRow(_headerHost, 0);
            Grid.SetRow(_contentHost, 1);
            Grid.SetRow(_footerHost, 2);
            _drawer.Children.Add(_headerHost);
            _drawer.Children.Add(_contentHost);
            _drawer.Children.Add(_footerHost);

            var root = new Grid();
            root.Children.Add(_mainHost);
            root.Children.Add(_drawer);
            Content = root;
        }

        public bool IsOpen
        {
            get => (bool)GetValue(IsOpenProperty);
            set => SetValue(IsOpenProperty, value);
        }

        public Position Position
        {
            get => (Position)GetValue(PositionProperty);
            set => SetValue(PositionProperty, value);
        }

        public double DrawerWidth
        {
            get => (double)GetValue(DrawerWidthProperty);
            set => SetValue(DrawerWidthProperty, value);
        }

        public double Duration
        {
            get => (double)GetValue(DurationProperty);
            set => SetValue(DurationProperty, value);
        }

        public double DrawerHeaderHeight
        {
            get => (double)GetValue(DrawerHeaderHeightProperty);
            set => SetValue(DrawerHeaderHeightProperty, value);
        }

        public double DrawerFooterHeight
        {
            get => (double)GetValue(DrawerFooterHeightProperty);
            set => SetValue(DrawerFooterHeightProperty, value);
        }

        public bool EnableSwipeGesture
        {
            get => (bool)GetValue(EnableSwipeGestureProperty);
            set => SetValue(EnableSwipeGestureProperty, value);
        }

        public View ContentView
        {
            get => (View)GetValue(ContentViewProperty);
            set => SetValue(ContentViewProperty, value);
        }

        public View DrawerHeaderView
        {
            get => (View)GetValue(DrawerHeaderViewProperty);
            set => SetValue(DrawerHeaderViewProperty, value);
        }

        public View DrawerContentView
        {
            get => (View)GetValue(DrawerContentViewProperty);
            set => SetValue(DrawerContentViewProperty, value);
        }

        public View DrawerFooterView
        {
            get => (View)GetValue(DrawerFooterViewProperty);
            set => SetValue(DrawerFooterViewProperty, value);
        }
    }
}
