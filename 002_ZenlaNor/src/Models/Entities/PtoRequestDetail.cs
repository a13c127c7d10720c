using System.ComponentModel;

namespace ZenlaNor.Models.Entities
{
    /// <summary>
    /// One day of a time-off request as edited and saved; unlike PtoRequestDetailListItem it
    /// carries the row's cancel-button state.
    /// </summary>
    public class PtoRequestDetail : INotifyPropertyChanged
    {
        private bool _isVisibleCancelButton;

        public event PropertyChangedEventHandler PropertyChanged;

        public string AccountID { get; set; }

        public string PTORequestDetailID { get; set; }

        public string PTORequestID { get; set; }

        public string RequestDate { get; set; }

        public string RequestDayOfWeek { get; set; }

        public string HoursPerDay { get; set; }

        public string TimeCardEntryID { get; set; }

        /// <summary>
        /// Set after the rows are shown, so it notifies the row template.
        /// </summary>
        public bool IsVisibleCancelButton
        {
            get => _isVisibleCancelButton;
            set
            {
                _isVisibleCancelButton = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsVisibleCancelButton)));
            }
        }
    }
}
