/*
 * A flyout menu entry that starts with Color.Default. Only TextColor raises a change event, on
 * every set, so bound views follow color changes but not later edits to the other properties.
 */
using Xamarin.Forms;

namespace ZenlaNor.Models.Entities
{
    public class FlyoutMenuItem : BindableObject
    {
        private Color _textColor = Color.Default;

        public string Name { get; set; }
        public string DisplayTitle { get; set; }
        public string ImageSource { get; set; }
        public Color TextColor
        {
            get { return _textColor; }
            set
            {
                _textColor = value;
                OnPropertyChanged(nameof(TextColor));
            }
        }
        public bool IsNew { get; set; }
    }
}
