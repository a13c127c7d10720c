/*
 * Describes one user in a conversation. Two values are derived on each read: Initials from
 * UserName, and Role from whichever ID is positive. IsActive notifies bound views on every set,
 * even when the value does not change.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace ZenlaNor.Models.Entities
{
    public class ConversationUser : BindableObject
    {
        private bool _isActive;
        public long? Id { get; set; }
        public string UniqueUserID { get; set; }
        public string UserName { get; set; } = "";
        public long? AccountID { get; set; }
        public long? AdministratorID { get; set; }
        public long? ManagerID { get; set; }
        public long? EmployeeID { get; set; }
        public int RepliesSinceLastRead { get; set; }
        public long ConversationID { get; set; }
        /// <summary>
        /// Defaults to the UTC time at which the object is built, not to null.
        /// </summary>
        public DateTime? LastReadDate { get; set; } = DateTime.UtcNow;
        public string ConnectionId { get; set; }
        public string Initials => ParseInitialsFromUserName();
        public string Role => DetermineUserRole();
        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                _isActive = value;
                OnPropertyChanged(nameof(IsActive));
            }
        }

        /// <summary>
        /// Takes the first word character after each word boundary, so "ab cd-ef" gives "ace". An
        /// empty or whitespace name gives an empty string.
        /// </summary>
        private string ParseInitialsFromUserName()
        {
            if (!string.IsNullOrWhiteSpace(UserName))
            {
                return string.Join("", Regex.Matches(UserName, @"\b(\w{1})").OfType<Match>().Select(match => match.Groups[1].Value));
            }
            return "";
        }

        /// <summary>
        /// Checks in a fixed order, and the first positive ID wins: AccountID or AdministratorID
        /// give "Administrator", then ManagerID, then EmployeeID. A null ID compares as false, and
        /// a user with no positive ID gives "Unknown".
        /// </summary>
        private string DetermineUserRole()
        {
            if (AccountID > 0)
            {
                return "Administrator";
            }
            if (AdministratorID > 0)
            {
                return "Administrator";
            }
            if (ManagerID > 0)
            {
                return "Manager";
            }
            if (EmployeeID > 0)
            {
                return "Employee";
            }
            return "Unknown";
        }
    }
}
