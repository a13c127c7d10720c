/*
 * Represents one selectable NPS rating chip. Its colours and corner setting raise change
 * notifications, so a bound view restyles the chip when they change.
 */
namespace ZenlaNor.ViewModels.Popups
{
    using Xamarin.Forms;

    public class NPSChoice : BindableObject
    {
        /// <summary>
        /// Plain auto-property with no change notification, so a later change to Rating does not
        /// refresh bindings.
        /// </summary>
        public string Rating { get; set; }

        /// <summary>
        /// White background by default, until the chip is restyled.
        /// </summary>
        Color _nPSCategoryColor = Xamarin.Forms.Color.White;
        public Color NPSCategoryColor 
        { 
            get => _nPSCategoryColor;
            set
            {
                _nPSCategoryColor = value;
                OnPropertyChanged("NPSCategoryColor");
            }
        }

        /// <summary>
        /// Read from the running application's resources when the object is built, so an instance
        /// needs Application.Current with an OriginalPrimary colour entry; otherwise construction
        /// fails.
        /// </summary>
        Color _textColor = (Color)Xamarin.Forms.Application.Current.Resources["OriginalPrimary"];
        public Color TextColor 
        { 
            get => _textColor;
            set
            {
                _textColor = value;
                OnPropertyChanged("TextColor");
            }
        }

        Color _chipBorderColor = (Color)Xamarin.Forms.Application.Current.Resources["OriginalPrimary"];
        public Color ChipBorderColor 
        { 
            get => _chipBorderColor;
            set
            {
                _chipBorderColor = value;
                OnPropertyChanged("ChipBorderColor");
            }
        }

        /// <summary>
        /// A Thickness, so it starts at zero on all four sides until set.
        /// </summary>
        Thickness _chipCornerRadius;
        public Thickness ChipCornerRadius 
        { 
            get => _chipCornerRadius;
            set
            {
                _chipCornerRadius = value;
                OnPropertyChanged("ChipCornerRadius");
            }
        }
    }
}
