/*
 * Holds a single PTO request in full. Unlike PtoListItem, RequestDate is a plain stored string
 * rather than a computed value. PTOTypes uses PtoTypeList, whose SelectedValue marks the chosen
 * type, and PTORequestDetail uses PtoRequestDetail instead of PtoRequestDetailListItem.
 */
using System.Collections.Generic;

namespace ZenlaNor.Models.Entities
{
    public class PtoRequestIndividual
    {
        public string PTORequestID { get; set; }
        public string AccountID { get; set; }
        public bool IsFirstItemInGroup { get; set; }
        public string EmployeeID { get; set; }
        public string EmployeeName { get; set; }
        public string FromDate { get; set; }
        public string ThruDate { get; set; }
        public string RequestDate { get; set; }
        public string Status { get; set; }
        public string ApprovedDeniedDate { get; set; }

        public string ApprovedDeniedBy { get; set; }

        public string HoursPerDay { get; set; }

        public string CalculatedTotalHours { get; set; }

        public string TimeOffSummary { get; set; }

        public List<PtoTypeList> PTOTypes { get; set; }

        public string PTOTypeLabel { get; set; }

        public string PTOType { get; set; }

        public string NoteToManager { get; set; }

        public string NoteToEmployee { get; set; }

        public List<PtoRequestDetail> PTORequestDetail { get; set; }
    }
}
