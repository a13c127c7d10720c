// Stand-in for the Syncfusion.SfBadgeView.XForms package (not served here): only the members the app calls.
// A content view that shows its Content and holds the badge text and settings (the badge is not drawn).
// The settings share the view's BindingContext, so a bound badge colour resolves.
using Xamarin.Forms;

namespace Syncfusion.XForms.BadgeView
{
    /// <summary>
    /// Syncfusion's BadgeType has more styles, such as Primary, Success and Error; this stub keeps
    /// only None and Light.
    /// </summary>
    public enum BadgeType
    {
        None,
        Light
    }

    /// <summary>
    /// Syncfusion's BadgePosition also has TopRight and BottomRight; this stub keeps only these
    /// two.
    /// </summary>
    public enum BadgePosition
    {
        TopLeft,
        BottomLeft
    }

    public enum BadgeAnimation
    {
        None,
        Scale
    }

    /// <summary>
    /// Syncfusion's BadgeIcon has more icons, such as Delete, Dot and Busy; this stub keeps only
    /// None and Add.
    /// </summary>
    public enum BadgeIcon
    {
        None,
        Add
    }

    public class SfBadgeView : ContentView
    {
        public static readonly BindableProperty BadgeTextProperty =
            BindableProperty.Create(nameof(BadgeText), typeof(string), typeof(SfBadgeView), null);

        public static readonly BindableProperty BadgeSettingsProperty =
            BindableProperty.Create(nameof(BadgeSettings), typeof(BadgeSetting), typeof(SfBadgeView), null,
                propertyChanged: (b, o, n) =>
                {
                    if (n is BadgeSetting settings)
                        SetInheritedBindingContext(settings, ((SfBadgeView)b).BindingContext);
                });

        public string BadgeText
        {
            get => (string)GetValue(BadgeTextProperty);
            set => SetValue(BadgeTextProperty, value);
        }

        public BadgeSetting BadgeSettings
        {
            get => (BadgeSetting)GetValue(BadgeSettingsProperty);
            set => SetValue(BadgeSettingsProperty, value);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (BadgeSettings != null)
                SetInheritedBindingContext(BadgeSettings, BindingContext);
        }
    }

    public class BadgeSetting : BindableObject
    {
        public static readonly BindableProperty BackgroundColorProperty =
            BindableProperty.Create(nameof(BackgroundColor), typeof(Color), typeof(BadgeSetting), Color.Default);

        public static readonly BindableProperty BadgeTypeProperty =
            BindableProperty.Create(nameof(BadgeType), typeof(BadgeType), typeof(BadgeSetting), BadgeType.None);

        public static readonly BindableProperty StrokeProperty =
            BindableProperty.Create(nameof(Stroke), typeof(Color), typeof(BadgeSetting), Color.Default);

        public static readonly BindableProperty StrokeWidthProperty =
            BindableProperty.Create(nameof(StrokeWidth), typeof(double), typeof(BadgeSetting), 0d);

        public static readonly BindableProperty OffsetProperty =
            BindableProperty.Create(nameof(Offset), typeof(Point), typeof(BadgeSetting), default(Point));

        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(BadgeSetting), Color.Default);

        public static readonly BindableProperty FontSizeProperty =
            BindableProperty.Create(nameof(FontSize), typeof(double), typeof(BadgeSetting), 12d);

        public static readonly BindableProperty BadgePositionProperty =
            BindableProperty.Create(nameof(BadgePosition), typeof(BadgePosition), typeof(BadgeSetting), BadgePosition.TopLeft);

        public static readonly BindableProperty BadgeAnimationProperty =
            BindableProperty.Create(nameof(BadgeAnimation), typeof(BadgeAnimation), typeof(BadgeSetting), BadgeAnimation.None);

        public static readonly BindableProperty BadgeIconProperty =
            BindableProperty.Create(nameof(BadgeIcon), typeof(BadgeIcon), typeof(BadgeSetting), BadgeIcon.None);

        public Color BackgroundColor
        {
            get => (Color)GetValue(BackgroundColorProperty);
            set => SetValue(BackgroundColorProperty, value);
        }

        public BadgeType BadgeType
        {
            get => (BadgeType)GetValue(BadgeTypeProperty);
            set => SetValue(BadgeTypeProperty, value);
        }

        public Color Stroke
        {
            get => (Color)GetValue(StrokeProperty);
            set => SetValue(StrokeProperty, value);
        }

        public double StrokeWidth
        {
            get => (double)GetValue(StrokeWidthProperty);
            set => SetValue(StrokeWidthProperty, value);
        }

        public Point Offset
        {
            get => (Point)GetValue(OffsetProperty);
            set => SetValue(OffsetProperty, value);
        }

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        public double FontSize
        {
            get => (double)GetValue(FontSizeProperty);
            set => SetValue(FontSizeProperty, value);
        }

        public BadgePosition BadgePosition
        {
            get => (BadgePosition)GetValue(BadgePositionProperty);
            set => SetValue(BadgePositionProperty, value);
        }

        public BadgeAnimation BadgeAnimation
        {
            get => (BadgeAnimation)GetValue(BadgeAnimationProperty);
            set => SetValue(BadgeAnimationProperty, value);
        }

        public BadgeIcon BadgeIcon
        {
            get => (BadgeIcon)GetValue(BadgeIconProperty);
            set => SetValue(BadgeIconProperty, value);
        }
    }
}
