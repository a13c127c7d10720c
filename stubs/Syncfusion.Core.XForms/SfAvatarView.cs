// Stand-in for SfAvatarView of the Syncfusion.Core.XForms package (not served here): only the members the app calls.
// A view that holds what it would show (a picture or the initials of a name); nothing is drawn.
// Its ImageSource shares the view's BindingContext, so a bound image address resolves as in an Image.
using Xamarin.Forms;

namespace Syncfusion.XForms.AvatarView
{
    /// <summary>
    /// Syncfusion's ContentType has more kinds, AvatarCharacter and GroupView among them; this stub
    /// keeps only the three here.
    /// </summary>
    public enum ContentType
    {
        Default,
        Initials,
        Custom
    }

    /// <summary>
    /// Syncfusion's InitialsType also has SingleCharacter; this stub keeps only DoubleCharacter.
    /// </summary>
    public enum InitialsType
    {
        DoubleCharacter
    }

    public class SfAvatarView : View
    {
        public static readonly BindableProperty ContentTypeProperty =
            BindableProperty.Create(nameof(ContentType), typeof(ContentType), typeof(SfAvatarView), ContentType.Default);

        public static readonly BindableProperty AvatarNameProperty =
            BindableProperty.Create(nameof(AvatarName), typeof(string), typeof(SfAvatarView), null);

        public static readonly BindableProperty InitialsTypeProperty =
            BindableProperty.Create(nameof(InitialsType), typeof(InitialsType), typeof(SfAvatarView), InitialsType.DoubleCharacter);

        public static readonly BindableProperty InitialsColorProperty =
            BindableProperty.Create(nameof(InitialsColor), typeof(Color), typeof(SfAvatarView), Color.Default);

        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(SfAvatarView), Color.Default);

        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.Create(nameof(CornerRadius), typeof(Thickness), typeof(SfAvatarView), default(Thickness));

        public static readonly BindableProperty FontFamilyProperty =
            BindableProperty.Create(nameof(FontFamily), typeof(string), typeof(SfAvatarView), null);

        public static readonly BindableProperty FontSizeProperty =
            BindableProperty.Create(nameof(FontSize), typeof(double), typeof(SfAvatarView), 14d);

        public static readonly BindableProperty ImageSourceProperty =
            BindableProperty.Create(nameof(ImageSource), typeof(ImageSource), typeof(SfAvatarView), null,
                propertyChanged: (b, o, n) =>
                {
                    if (n is ImageSource source)
                        SetInheritedBindingContext(source, ((SfAvatarView)b).BindingContext);
                });

        public ContentType ContentType
        {
            get => (ContentType)GetValue(ContentTypeProperty);
            set => SetValue(ContentTypeProperty, value);
        }

        public string AvatarName
        {
            get => (string)GetValue(AvatarNameProperty);
            set => SetValue(AvatarNameProperty, value);
        }

        public InitialsType InitialsType
        {
            get => (InitialsType)GetValue(InitialsTypeProperty);
            set => SetValue(InitialsTypeProperty, value);
        }

        public Color InitialsColor
        {
            get => (Color)GetValue(InitialsColorProperty);
            set => SetValue(InitialsColorProperty, value);
        }

        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }

        public Thickness CornerRadius
        {
            get => (Thickness)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        public string FontFamily
        {
            get => (string)GetValue(FontFamilyProperty);
            set => SetValue(FontFamilyProperty, value);
        }

        public double FontSize
        {
            get => (double)GetValue(FontSizeProperty);
            set => SetValue(FontSizeProperty, value);
        }

        public ImageSource ImageSource
        {
            get => (ImageSource)GetValue(ImageSourceProperty);
            set => SetValue(ImageSourceProperty, value);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (ImageSource != null)
                SetInheritedBindingContext(ImageSource, BindingContext);
        }
    }
}
