/*
 * A selectable participant row for binding, with a role, an ID and a display name.
 */
using ZenlaNor.Enums;
using Xamarin.Forms;

namespace ZenlaNor.Models.Entities
{
    public class ConversationParticipant : BindableObject
    {
        private bool _isSelected;

        public UserRoles Role { get; set; }

        public string ID { get; set; }

        public bool IsPrimaryAdmin { get; set; }

        public string DisplayUserName { get; set; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // Notifies only on a real change, so setting the same value again raises no
                // PropertyChanged event.
                if (_isSelected != value)
                {
                    _isSelected = value;
                    OnPropertyChanged(nameof(IsSelected));
                }
            }
        }
    }
}
