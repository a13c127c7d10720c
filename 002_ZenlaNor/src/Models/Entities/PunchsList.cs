/*
 * Holds one punch log row for an employee. It has punch-in and punch-out times, the job and notes,
 * and the IP address used for each side. It also stores the coordinates and accuracy of each side
 * as strings, so they must be parsed before any distance or map use.
 */
namespace ZenlaNor.Models.Entities
{
    public class PunchsList
    {
        public string AccountID { get; set; }
        public string PunchLogID { get; set; }
        public string TimeCardEntryID { get; set; }
        public string EmployeeID { get; set; }
        public string EmployeeName { get; set; }
        public string EmployeePunchInTime { get; set; }
        public string EmployeePunchOutTime { get; set; }
        public string SelectedJob { get; set; }
        public string PunchNotes { get; set; }
        public string PunchLogInIPAddress { get; set; }
        public string PunchLogOutIPAddress { get; set; }
        public string InLongitude { get; set; }
        public string InLatitude { get; set; }
        public string InAccuracy { get; set; }
        public string OutLongitude { get; set; }
        public string OutLatitude { get; set; }
        public string OutAccuracy { get; set; }
    }
}
