// Stand-in for SfTextInputLayout of the Syncfusion.Core.XForms package (not served here): only the members the app calls.
// A layout whose direct children are the leading view and the input view (so an Entry's Parent is the
// layout itself), laid out side by side; the container, colours and assistive labels are held, not drawn.
using Xamarin.Forms;

namespace Syncfusion.XForms.TextInputLayout
{
    /// <summary>
    /// Syncfusion's ContainerType also has Outlined and None; this stub keeps only Filled.
    /// </summary>
    public enum ContainerType
    {
        Filled
    }

    /// <summary>
    /// Syncfusion's ViewPosition also has Outside; this stub keeps only Inside.
    /// </summary>
    public enum ViewPosition
    {
        Inside
    }

    [ContentProperty(nameof(InputView))]
    public class SfTextInputLayout : Layout<View>
    {
        public static readonly BindableProperty InputViewProperty =
            BindableProperty.Create(nameof(InputView), typeof(View), typeof(SfTextInputLayout), null,
                propertyChanged: (b, o, n) => ((SfTextInputLayout)b).ReplaceChild((View)o, (View)n));

        public static readonly BindableProperty LeadingViewProperty =
            BindableProperty.Create(nameof(LeadingView), typeof(View), typeof(SfTextInputLayout), null,
                propertyChanged: (b, o, n) => ((SfTextInputLayout)b).ReplaceChild((View)o, (View)n));

        public static readonly BindableProperty LeadingViewPositionProperty =
            BindableProperty.Create(nameof(LeadingViewPosition), typeof(ViewPosition), typeof(SfTextInputLayout), ViewPosition.Inside);

        public static readonly BindableProperty ContainerTypeProperty =
            BindableProperty.Create(nameof(ContainerType), typeof(ContainerType), typeof(SfTextInputLayout), ContainerType.Filled);

        public static readonly BindableProperty ContainerBackgroundColorProperty =
            BindableProperty.Create(nameof(ContainerBackgroundColor), typeof(Color), typeof(SfTextInputLayout), Color.Default);

        public static readonly BindableProperty FocusedColorProperty =
            BindableProperty.Create(nameof(FocusedColor), typeof(Color), typeof(SfTextInputLayout), Color.Default);

        public static readonly BindableProperty UnfocusedColorProperty =
            BindableProperty.Create(nameof(UnfocusedColor), typeof(Color), typeof(SfTextInputLayout), Color.Default);

        public static readonly BindableProperty ErrorColorProperty =
            BindableProperty.Create(nameof(ErrorColor), typeof(Color), typeof(SfTextInputLayout), Color.Red);

        public static readonly BindableProperty UnfocusedStrokeWidthProperty =
            BindableProperty.Create(nameof(UnfocusedStrokeWidth), typeof(double), typeof(SfTextInputLayout), 1d);

        public static readonly BindableProperty HasErrorProperty =
            BindableProperty.Create(nameof(HasError), typeof(bool), typeof(SfTextInputLayout), false);

        public static readonly BindableProperty HelperTextProperty =
            BindableProperty.Create(nameof(HelperText), typeof(string), typeof(SfTextInputLayout), null);

        public static readonly BindableProperty ShowCharCountProperty =
            BindableProperty.Create(nameof(ShowCharCount), typeof(bool), typeof(SfTextInputLayout), false);

        public static readonly BindableProperty ShowHelperTextProperty =
            BindableProperty.Create(nameof(ShowHelperText), typeof(bool), typeof(SfTextInputLayout), true);

        public static readonly BindableProperty ReserveSpaceForAssistiveLabelsProperty =
            BindableProperty.Create(nameof(ReserveSpaceForAssistiveLabels), typeof(bool), typeof(SfTextInputLayout), true);

        /// <summary>
        /// This stub only stores the flag and adds no icon, unlike Syncfusion's layout, which shows
        /// an icon that reveals or hides the password text.
        /// </summary>
        public static readonly BindableProperty EnablePasswordVisibilityToggleProperty =
            BindableProperty.Create(nameof(EnablePasswordVisibilityToggle), typeof(bool), typeof(SfTextInputLayout), false);

        public View InputView
        {
            get => (View)GetValue(InputViewProperty);
            set => SetValue(InputViewProperty, value);
        }

        public View LeadingView
        {
            get => (View)GetValue(LeadingViewProperty);
            set => SetValue(LeadingViewProperty, value);
        }

        public ViewPosition LeadingViewPosition
        {
            get => (ViewPosition)GetValue(LeadingViewPositionProperty);
            set => SetValue(LeadingViewPositionProperty, value);
        }

        public ContainerType ContainerType
        {
            get => (ContainerType)GetValue(ContainerTypeProperty);
            set => SetValue(ContainerTypeProperty, value);
        }

        public Color ContainerBackgroundColor
        {
            get => (Color)GetValue(ContainerBackgroundColorProperty);
            set => SetValue(ContainerBackgroundColorProperty, value);
        }

        public Color FocusedColor
        {
            get => (Color)GetValue(FocusedColorProperty);
            set => SetValue(FocusedColorProperty, value);
        }

        public Color UnfocusedColor
        {
            get => (Color)GetValue(UnfocusedColorProperty);
            set => SetValue(UnfocusedColorProperty, value);
        }

        public Color ErrorColor
        {
            get => (Color)GetValue(ErrorColorProperty);
            set => SetValue(ErrorColorProperty, value);
        }

        public double UnfocusedStrokeWidth
        {
            get => (double)GetValue(UnfocusedStrokeWidthProperty);
            set => SetValue(UnfocusedStrokeWidthProperty, value);
        }

        public bool HasError
        {
            get => (bool)GetValue(HasErrorProperty);
            set => SetValue(HasErrorProperty, value);
        }

        public string HelperText
        {
            get => (string)GetValue(HelperTextProperty);
            set => SetValue(HelperTextProperty, value);
        }

        public bool ShowCharCount
        {
            get => (bool)GetValue(ShowCharCountProperty);
            set => SetValue(ShowCharCountProperty, value);
        }

        public bool ShowHelperText
        {
            get => (bool)GetValue(ShowHelperTextProperty);
            set => SetValue(ShowHelperTextProperty, value);
        }

        public bool ReserveSpaceForAssistiveLabels
        {
            get => (bool)GetValue(ReserveSpaceForAssistiveLabelsProperty);
            set => SetValue(ReserveSpaceForAssistiveLabelsProperty, value);
        }

        public bool EnablePasswordVisibilityToggle
        {
            get => (bool)GetValue(EnablePasswordVisibilityToggleProperty);
            set => SetValue(EnablePasswordVisibilityToggleProperty, value);
        }

        private void ReplaceChild(View oldView, View newView)
        {
            if (oldView != null)
                Children.Remove(oldView);
            if (newView == null)
                return;
            // The leading view always comes first, the input view after it.
            if (newView == LeadingView)
                Children.Insert(0, newView);
            else
                Children.Add(newView);
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            double width = Padding.HorizontalThickness, height = 0, minWidth = width, minHeight = 0;
            foreach (var child in Children)
            {
                if (!child.IsVisible)
                    continue;
                var request = child.Measure(widthConstraint, heightConstraint, MeasureFlags.IncludeMargins);
                width += request.Request.Width;
                minWidth += request.Minimum.Width;
                height = System.Math.Max(height, request.Request.Height);
                minHeight = System.Math.Max(minHeight, request.Minimum.Height);
            }
            height += Padding.VerticalThickness;
            minHeight += Padding.VerticalThickness;
            return new SizeRequest(new Size(width, height), new Size(minWidth, minHeight));
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            var left = x;
            var leading = LeadingView;
            if (leading != null && leading.IsVisible)
            {
                var leadingWidth = System.Math.Min(width, leading.Measure(width, height, MeasureFlags.IncludeMargins).Request.Width);
                LayoutChildIntoBoundingRegion(leading, new Rectangle(left, y, leadingWidth, height));
                left += leadingWidth;
            }
            var input = InputView;
            if (input != null && input.IsVisible)
                LayoutChildIntoBoundingRegion(input, new Rectangle(left, y, System.Math.Max(0, x + width - left), height));
        }
    }
}
