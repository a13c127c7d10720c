/*
 * Holds the display data of one More-page tile. Only NotificationText and
 * IsNotificationTextVisible raise PropertyChanged, so a change to any other property after binding
 * does not update the tile.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace ZenlaNor.ViewModels.More
{
    /// <summary>
    /// A tile of the More page; PageTitle says which page the tile opens.
    /// </summary>
    public class MoreMenuItem : INotifyPropertyChanged
    {
        private string _notificationText;
        private bool _isNotificationTextVisible;

        public event PropertyChangedEventHandler PropertyChanged;

        public string PageTitle { get; set; }

        public string ItemImageSource { get; set; }

        public string ItemTitleLine1 { get; set; }

        public string ItemTitleLine2 { get; set; }

        public bool IsItemTitleLine2Visible { get; set; }

        public Color BackgroundColor { get; set; }

        public string NotificationText { get => _notificationText; set => Set(ref _notificationText, value); }

        public bool IsNotificationTextVisible { get => _isNotificationTextVisible; set => Set(ref _isNotificationTextVisible, value); }

        /// <summary>
        /// Raises the change even when the value is the same; CallerMemberName fills in the calling
        /// property's name.
        /// </summary>
        private void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
