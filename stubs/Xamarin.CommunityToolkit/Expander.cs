// Stand-in for Xamarin.CommunityToolkit's Expander (package not served here): only the members the app calls.
// Header and Content sit in one StackLayout inside the Expander, so both have the Expander as logical
// ancestor (RelativeSource FindAncestor works from them). A tap on the header toggles IsExpanded, and
// IsExpanded shows or hides the Content.
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.UI.Views
{
    [ContentProperty(nameof(Content))]
    public class Expander : ContentView
    {
        public static readonly BindableProperty HeaderProperty =
            BindableProperty.Create(nameof(Header), typeof(View), typeof(Expander), null,
                propertyChanged: (b, o, n) => ((Expander)b).OnHeaderChanged((View)o, (View)n));

        public static new readonly BindableProperty ContentProperty =
            BindableProperty.Create(nameof(Content), typeof(View), typeof(Expander), null,
                propertyChanged: (b, o, n) => ((Expander)b).OnContentChanged((View)o, (View)n));

        public static readonly BindableProperty IsExpandedProperty =
            BindableProperty.Create(nameof(IsExpanded), typeof(bool), typeof(Expander), false, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((Expander)b).UpdateContentVisibility());

        readonly StackLayout _layout;
        readonly TapGestureRecognizer _headerTap;

        public Expander()
        {
            _layout = new StackLayout { Spacing = 0 };
            _headerTap = new TapGestureRecognizer();
            _headerTap.Tapped += (s, e) =>
            {
                if (IsEnabled)
                    IsExpanded = !IsExpanded;
            };
            base.Content = _layout;
        }

        public View Header
        {
            get => (View)GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        public new View Content
        {
            get => (View)GetValue(ContentProperty);
            set => SetValue(ContentProperty, value);
        }

        public bool IsExpanded
        {
            get => (bool)GetValue(IsExpandedProperty);
            set => SetValue(IsExpandedProperty, value);
        }

        void OnHeaderChanged(View oldHeader, View newHeader)
        {
            if (oldHeader != null)
            {
                oldHeader.GestureRecognizers.Remove(_headerTap);
                _layout.Children.Remove(oldHeader);
            }
            if (newHeader != null)
            {
                newHeader.GestureRecognizers.Add(_headerTap);
                _layout.Children.Insert(0, newHeader);
            }
        }

        void OnContentChanged(View oldContent, View newContent)
        {
            if (oldContent != null)
                _layout.Children.Remove(oldContent);
            if (newContent != null)
            {
                _layout.Children.Add(newContent);
                UpdateContentVisibility();
            }
        }

        /// <summary>
        /// Content shows or hides at once in this stub; the toolkit's Expander animates the
        /// content's height over ExpandAnimationLength.
        /// </summary>
        void UpdateContentVisibility()
        {
            var content = Content;
            if (content != null)
                content.IsVisible = IsExpanded;
        }
    }
}
