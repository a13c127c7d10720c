/*
 * Codes for tracking, network and device states, numbered explicitly from 1, so zero, the default,
 * matches no member; existing numbers should stay unchanged if values are stored or sent.
 */
namespace ZenlaNor.Enums
{
    public enum MobileStatus
    {
        TrackingStarted_PunchedIn = 1,
        TrackingStopped_PunchedOut = 2,
        PunchedIn_NotTracking_PermissionDenied = 3,
        AutoStart_PunchedIn_Accepted = 4,
        AutoStart_PunchedIn_Denied = 5,
        AutoStop_PunchedOut = 6,
        NetworkUnavailable = 7,
        NetworkAvailable = 8,
        GPSProviderUnavailable = 9,
        GPSProviderAvailable = 10,

        // Tracking stop reasons
        TrackingStopped_PermissionDenied = 11,
        TrackingStopped_AppClosed = 12,
        TrackingStopped_DeviceShutdown = 13,
        TrackingStopped_ServiceKilled = 14,
        TrackingStopped_Unknown = 15,

        TrackingResumed_PermissionGranted = 16,

        // Network status
        ConstrainedInternet= 17,
        LocalInternetOnly= 18,
        InternetUnknown = 19,

        LowMemory = 20,
        /// <summary>
        /// With no explicit value, this member takes the next number after LowMemory and equals 21.
        /// </summary>
        AutoStop_ForgotPunchOut
    }
}
