/*
 * Keeps a local SQLite copy of a GPS point under its own auto-incremented Id. It mirrors
 * GPSBreadCrumb's readings but has no LastUpdatedDateTime or GPSBreadCrumbID, so those values are
 * lost when a breadcrumb is copied in. A copy can be built from raw values or straight from a
 * GPSBreadCrumb.
 */
using System;
using SQLite;

namespace ZenlaNor.Models.Entities
{
    public class GpsBcLocalCopy
    {
        [PrimaryKey, AutoIncrement]
        public long Id { get; set; }
        public DateTime LocalDateTime { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public long PunchLogFID { get; set; }
        public long AccountID { get; set; }
        public long EmployeeID { get; set; }
        public double Accuracy { get; set; }
        public double Bearing { get; set; }
        public double Speed { get; set; }
        public double Altitude { get; set; }
        public double DurationSinceLast { get; set; }
        public double DistanceSinceLast { get; set; }
        public string Note { get; set; }

        public GpsBcLocalCopy()
        {

        }

        /// <summary>
        /// Latitude and longitude are required. A missing time becomes the current UTC time, and
        /// the other numbers default to 0.
        /// </summary>
        public GpsBcLocalCopy(double latitude, double longitude, DateTime? localDateTime = default, long punchLogFID = default, long accountID = default, long employeeID = default, double accuracy = default, double bearing = default, double speed = default, double altitude = default, double durationSinceLast = default, double distanceSinceLast = default, string note = "")
        {
            Latitude = latitude;
            Longitude = longitude;
            LocalDateTime = localDateTime ?? DateTime.UtcNow;
            PunchLogFID = punchLogFID;
            AccountID = accountID;
            EmployeeID = employeeID;
            Accuracy = accuracy;
            Bearing = bearing;
            Speed = speed;
            Altitude = altitude;
            DurationSinceLast = durationSinceLast;
            DistanceSinceLast = distanceSinceLast;
            Note = note;
        }

        /// <summary>
        /// Copies each reading, including LocalDateTime exactly as stored, with no fallback to the
        /// current time. The breadcrumb's Id is not copied, so this row gets its own key. The
        /// breadcrumb must not be null.
        /// </summary>
        public GpsBcLocalCopy(GPSBreadCrumb gpsBreadCrumb)
        {
            Latitude = gpsBreadCrumb.Latitude;
            Longitude = gpsBreadCrumb.Longitude;
            LocalDateTime = gpsBreadCrumb.LocalDateTime;
            PunchLogFID = gpsBreadCrumb.PunchLogFID;
            AccountID = gpsBreadCrumb.AccountID;
            EmployeeID = gpsBreadCrumb.EmployeeID;
            Accuracy = gpsBreadCrumb.Accuracy;
            Bearing = gpsBreadCrumb.Bearing;
            Speed = gpsBreadCrumb.Speed;
            Altitude = gpsBreadCrumb.Altitude;
            DurationSinceLast = gpsBreadCrumb.DurationSinceLast;
            DistanceSinceLast = gpsBreadCrumb.DistanceSinceLast;
            Note = gpsBreadCrumb.Note;
        }
    }
}
