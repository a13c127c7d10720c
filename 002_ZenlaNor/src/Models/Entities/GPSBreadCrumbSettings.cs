/*
 * Holds tracking and upload thresholds as one SQLite row, with defaults such as MinDistance 280
 * and GpsTracking "Off". This code does not fix the units of these values.
 */
using SQLite;

namespace ZenlaNor.Models.Entities
{
    public class GPSBreadCrumbSettings
    {
        [PrimaryKey, AutoIncrement]
        public long Id { get; set; }
        public double MinTime { get; set; }
        public double MinDistance { get; set; } = 280;
        public double UploadFrequency { get; set; } = 30;
        public double GpsTrackingUploadFrequency { get; set; } = 30;
        public double GpsTrackingMinDistance { get; set; } = 200;
        public double GpsTrackingLastUpdated { get; set; } = 15;
        public double GpsTrackingAutoStopFilter { get; set; } = 9;
        public int GpsTrackingMinAccuracy { get; set; } = 100;
        public string GpsTracking { get; set; } = "Off";

        public GPSBreadCrumbSettings()
        {

        }

        /// <summary>
        /// The parameter defaults repeat the property initializers, so named arguments change only
        /// the values given: new GPSBreadCrumbSettings(minTime: 5) keeps MinDistance at 280 and
        /// UploadFrequency at 30. A call with no arguments binds to the parameterless constructor,
        /// which relies on the initializers alone, so both paths must keep the same defaults.
        /// </summary>
        public GPSBreadCrumbSettings(double minTime = 0, double minDistance = 280, double uploadFrequency = 30, double gpsTrackingUploadFrequency = 30, double gpsTrackingMinDistance = 200, double gpsTrackingLastUpdated = 15, double gpsTrackingAutoStopFilter = 9, int gpsTrackingMinAccuracy = 100, string gpsTracking = "Off")
        {
            MinTime = minTime;
            MinDistance = minDistance;
            UploadFrequency = uploadFrequency;
            GpsTrackingUploadFrequency = gpsTrackingUploadFrequency;
            GpsTrackingMinDistance = gpsTrackingMinDistance;
            GpsTrackingLastUpdated = gpsTrackingLastUpdated;
            GpsTrackingAutoStopFilter = gpsTrackingAutoStopFilter;
            GpsTrackingMinAccuracy = gpsTrackingMinAccuracy;
            GpsTracking = gpsTracking;
        }
    }
}
