/*
 * One GPS point stored in SQLite under an auto-incremented local Id. It carries position, timing,
 * motion and accuracy readings, the distance and duration since the previous point, and links to a
 * punch log, account and employee. The nested GPSBreadCrumbResponse holds a reply with
 * LastGPSBreadCrumbID plus message and error text.
 */
using System;
using SQLite;

namespace ZenlaNor.Models.Entities
{
    public class GPSBreadCrumb
    {
        [PrimaryKey, AutoIncrement]
        public long Id { get; set; }
        public DateTime LocalDateTime { get; set; }
        public DateTime LastUpdatedDateTime { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public long PunchLogFID { get; set; }
        public long GPSBreadCrumbID { get; set; }
        public long AccountID { get; set; }
        public long EmployeeID { get; set; }
        public double Accuracy { get; set; }
        public double Bearing { get; set; }
        public double Speed { get; set; }
        public double Altitude { get; set; }
        public double DurationSinceLast { get; set; }
        public double DistanceSinceLast { get; set; }
        public string Note { get; set; }

        public GPSBreadCrumb()
        {
        }

        /// <summary>
        /// Only latitude and longitude are required. Missing timestamps become the current UTC
        /// time, and the other numbers default to 0. GPSBreadCrumbID is not set here and stays 0,
        /// and Id is left at 0.
        /// </summary>
        public GPSBreadCrumb(double latitude, double longitude, DateTime? localDateTime = default, DateTime? lastUpdatedDateTime = default, long punchLogFID = default, long accountID = default, long employeeID = default, double accuracy = default, double bearing = default, double speed = default, double altitude = default, double durationSinceLast = default, double distanceSinceLast = default, string note = "")
        {
            Latitude = latitude;
            Longitude = longitude;
            LocalDateTime = localDateTime ?? DateTime.UtcNow;
            LastUpdatedDateTime = lastUpdatedDateTime ?? DateTime.UtcNow;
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
        /// Here AccountID and EmployeeID arrive as strings, while LastGPSBreadCrumbID is numeric.
        /// </summary>
        public class GPSBreadCrumbResponse
        {
            public string AccountID { get; set; }
            public string EmployeeID { get; set; }
            public long LastGPSBreadCrumbID { get; set; }
            public string Message { get; set; }
            public string ErrorMessage { get; set; }
        }
    }
}
