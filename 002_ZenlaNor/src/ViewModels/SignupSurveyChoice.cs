using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace ZenlaNor.ViewModels
{
    /// <summary>
    /// One answer chip of the sign-up questions. The pages restyle it when it is picked, so every property notifies.
    /// </summary>
    public class SignupSurveyChoice : INotifyPropertyChanged
    {
        private bool _isSelected;
        private Color _backgroundColor = Color.White;
        private Color _textColor = Color.Default;
        private Color _chipBorderColor = Color.LightGray;
        private Thickness _chipCornerRadius;
        private string _imageSource;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Text { get; set; }

        /// <summary>The value sent to the server for this answer.</summary>
        public string BackendValue { get; set; }

        /// <summary>Which question the answer belongs to.</summary>
        public string QuestionIdentifier { get; set; }

        public string SelectedImage { get; set; }

        public string UnSelectedImage { get; set; }

        public bool IsSelected { get => _isSelected; set => Set(ref _isSelected, value); }

        public Color BackgroundColor { get => _backgroundColor; set => Set(ref _backgroundColor, value); }

        public Color TextColor { get => _textColor; set => Set(ref _textColor, value); }

        public Color ChipBorderColor { get => _chipBorderColor; set => Set(ref _chipBorderColor, value); }

        public Thickness ChipCornerRadius { get => _chipCornerRadius; set => Set(ref _chipCornerRadius, value); }

        public string ImageSource { get => _imageSource; set => Set(ref _imageSource, value); }

        private void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
