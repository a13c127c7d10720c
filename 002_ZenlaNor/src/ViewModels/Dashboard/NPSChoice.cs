using Xamarin.Forms;

namespace ZenlaNor.ViewModels.Popups
{
    /// <summary>
    /// One 0-10 chip of the NPS question; the page recolours the chip when it is picked.
    /// </summary>
    public class NPSChoice : BindableObject
    {
        private Color _npsCategoryColor = Color.White;
        private Color _textColor;

        public string Rating { get; set; }

        public Color NPSCategoryColor { get => _npsCategoryColor; set { _npsCategoryColor = value; OnPropertyChanged(); } }

        public Color TextColor { get => _textColor; set { _textColor = value; OnPropertyChanged(); } }

        public Color ChipBorderColor { get; set; }

        public Thickness ChipCornerRadius { get; set; } = new Thickness(20);
    }
}
