/*
 * Models the "who's in" list. WhosInResult holds the items for an account. Each WhosInItem keeps
 * the raw punch status and date strings, and derives its color, icon, short title and display
 * times on each read. The time strings go through TryConvert, with DateTime.MinValue passed as the
 * fallback.
 */
using System;
using System.Collections.Generic;
using ZenlaNor.Helpers;
using Xamarin.Forms;

namespace ZenlaNor.Models.Entities
{
    public class WhosInResult
    {
        public string AccountID { get; set; }

        public List<WhosInItem> WhosInList { get; set; }
    }

    public class WhosInItem
    {
        public string AccountID { get; set; }

        public string EmployeeID { get; set; }

        public string EmployeeName { get; set; }

        public string Department { get; set; }

        public string PunchStatus { get; set; }

        public string FirstPunchInDateTime { get; set; }

        public string LastPunchInDateTime { get; set; }

        public Color PunchColor => CommonData.GetPunchColor(PunchStatus);

        public string PunchIcon => CommonData.GetPunchIcon(PunchStatus);

        /// <summary>
        /// Matches regardless of case, so "InPriorDay" also gives "IPD"; any other status is shown
        /// as is. PunchStatus must be non-null, because ToLower is called on it directly.
        /// </summary>
        public string PunchStatusTitle => PunchStatus.ToLower() == "inpriorday" ? "IPD" : PunchStatus;

        /// <summary>
        /// If parsing yields DateTime.MinValue, an empty string is returned instead of a time.
        /// Otherwise "h:mm tt" formats 14:05 as "2:05 PM", and the AM/PM text follows the current
        /// culture.
        /// </summary>
        public string FirstTimeString
        {
            get
            {
                DateTime firstTime = TryConvert.ToDateTime(FirstPunchInDateTime, DateTime.MinValue);
                return firstTime == DateTime.MinValue? "": firstTime.ToString("h:mm tt");
            }
        }
        /// <summary>
        /// Works the same way as FirstTimeString, but reads LastPunchInDateTime.
        /// </summary>
        public string LastTimeString
        {
            get
            {
                DateTime lastTime = TryConvert.ToDateTime(LastPunchInDateTime, DateTime.MinValue);
                return lastTime == DateTime.MinValue ? "" : lastTime.ToString("h:mm tt");
            }
        }
    }

}
