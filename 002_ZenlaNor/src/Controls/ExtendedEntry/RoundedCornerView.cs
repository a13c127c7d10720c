/*
 * Declares a ContentView with bindable border thickness, colour and corner radius. Nothing here
 * draws them, so they take effect only through whatever renders the view. ExtendedEntryBase
 * changes BorderColor to show validation state.
 */
using Xamarin.Forms;

namespace Plugin.Controls.ExtendedEntry.ExtendedControls
{
    /// <summary>
    /// A content view drawn inside a rounded border; the entries of the app sit in one.
    /// </summary>
    public class RoundedCornerView : ContentView
    {
        /// <summary>
        /// The defaults are thickness 1, radius 5 and a light grey colour, and an entry shows these
        /// until its state changes.
        /// </summary>
        public static readonly BindableProperty BorderThicknessProperty =
            BindableProperty.Create(nameof(BorderThickness), typeof(float), typeof(RoundedCornerView), 1f);

        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(RoundedCornerView), Color.LightGray);

        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.Create(nameof(CornerRadius), typeof(float), typeof(RoundedCornerView), 5f);

        public float BorderThickness
        {
            get => (float)GetValue(BorderThicknessProperty);
            set => SetValue(BorderThicknessProperty, value);
        }

        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }

        public float CornerRadius
        {
            get => (float)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }
    }
}
