/*
 * Declares a location tracking service with GPS tuning values as settable doubles, account,
 * employee and punch log identifiers as settable properties, and start, stop and running-state
 * calls.
 */
namespace ZenlaNor.Interfaces
{
    public interface ILocationTrackingService
    {
        double GpsTrackingMinDistance { get; set; }
        double GpsTrackingMinTime { get; set; }
        double GpsTrackingUploadFrequency { get; set; }
        double GpsTrackingLastUpdated { get; set; }
        double GpsTrackingAutoStopFilter { get; set; }
        double GpsTrackingMinAccuracy { get; set; }
        double GPSPunchStatusRecheckInterval { get; set; }

        long EmployeeID { get; set; }
        long AccountID { get; set; }
        string AccountKey { get; set; }
        long PunchLogID { get; set; }

        void StartTracking();
        void StopTracking();

        bool IsLocationTrackingServiceRunning();
    }
}
