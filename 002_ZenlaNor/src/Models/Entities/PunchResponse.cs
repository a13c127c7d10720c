/*
 * Holds the server's reply to a punch. It carries the resulting status and time, message and error
 * text, whether the punch was a job switch, and the IDs of the in and out punch logs.
 */
namespace ZenlaNor.Models.Entities
{
    public class PunchResponse
    {
        public string AccountID { get; set; }

        public string EmployeeID { get; set; }

        public string PunchStatus { get; set; }

        public string PunchTime { get; set; }

        public string Message { get; set; }

        public string ErrorMessage { get; set; }

        public bool IsJobSwitchResult { get; set; }

        /// <summary>
        /// These log IDs are numeric longs, while the other IDs in this class are strings.
        /// </summary>
        public long PunchInPunchLogId { get; set; }
        public long PunchOutPunchLogId { get; set; }
    }
}
