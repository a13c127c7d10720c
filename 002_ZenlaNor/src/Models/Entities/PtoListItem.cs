/*
 * Models PTO requests for a list UI. Each PtoListItem holds one request with its dates, status,
 * approver, hours, notes and per-day details. GroupListDataPto collects items into named groups
 * for a grouped view. IsFirstItemInGroup is a flag stored on each item.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ZenlaNor.Helpers;
using Xamarin.Forms;

namespace ZenlaNor.Models.Entities
{
    public class PtoListItem
    {
        public string PTORequestID { get; set; }
        public string AccountID { get; set; }
        public Boolean IsFirstItemInGroup { get; set; }
        public string EmployeeID { get; set; }
        public string EmployeeName { get; set; }
        public string FromDate { get; set; }
        public string ThruDate { get; set; }

        /// <summary>
        /// Computed on every read by joining the two date strings; "A" and "B" give "A Thru B". A
        /// null date is treated as an empty string in the join.
        /// </summary>
        public string RequestDate => FromDate + " Thru " + ThruDate;

        public string Status { get; set; }
        public Color StatusColor { get; set; }

        public string ApprovedDeniedDate { get; set; }
        public string StatusIcon { get; set; }
        public string ApprovedDeniedBy { get; set; }
        public string HoursPerDay { get; set; }
        public string CalculatedTotalHours { get; set; }
        public string TimeOffSummary { get; set; }
        public string PTOType { get; set; }
        public string PTOTypeLabel { get; set; }
        public string PTOTypes { get; set; }
        public string NoteToManager { get; set; }
        public string NoteToEmployee { get; set; }
        /// <summary>
        /// For example, a PTOType of "X" gives "X Request For:".
        /// </summary>
        public string RequestFor => PTOType + " Request For:";
        public List<PtoRequestDetailListItem> PTORequestDetail { get; set; }
    }

    /// <summary>
    /// As an ObservableCollection, it raises change notifications when items are added or removed.
    /// LongName and ShortName are the group's header texts.
    /// </summary>
    public class GroupListDataPto : ObservableCollection<PtoListItem>
    {
        public string LongName { get; set; }
        public string ShortName { get; set; }
    }
}
