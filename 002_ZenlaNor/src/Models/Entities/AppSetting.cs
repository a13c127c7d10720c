/*
 * Holds one set of account-wide values as plain auto-properties with no logic. Most are text, a
 * few are true/false, PhotoAttachmentRule is a whole number, BannerElements is a nested object and
 * UserSummaryMergedUsers is a list. Because the class only carries values, any parsing, defaulting
 * or checking of them happens outside it.
 */
using System.Collections.Generic;

namespace ZenlaNor.Models.Entities
{
    /// <summary>
    /// The account's app settings from GetAppSettings. Each value is copied into the SettingHelper
    /// property of the same name; the feature flags are AppFeatureStatus names or "READ ONLY".
    /// </summary>
    public class AppSetting
    {
        /// <summary>
        /// The daylight-saving and offset values here, and EmployeeAutoAdjustDaylightSaving and
        /// EmployeeLocalGMT below, are text rather than bool or a time type. A reader must parse
        /// them and decide what null or an unexpected string means.
        /// </summary>
        public string AccountAutoAdjustDaylightSaving { get; set; }
        public string AccountDisplayID { get; set; }
        /// <summary>
        /// Unlike the text flags around it, this is a real bool, so a missing value reads as false
        /// rather than null.
        /// </summary>
        public bool AccountHasPayroll { get; set; }
        public string AccountLocalUTCOffset { get; set; }
        public string AppUpdateDescription { get; set; }
        public string AppUpdateTitle { get; set; }
        public string AwsS3BucketName { get; set; }
        public string AwsS3CMSImagesBucketName { get; set; }
        public string AwsS3CustomerLogosBucketName { get; set; }
        public string AwsS3TeamProfilePicsBucketName { get; set; }
        public string AwsS3ThumbNailBucketName { get; set; }
        /// <summary>
        /// A nested object that stays null when no value was assigned, so readers must check it
        /// before using its members.
        /// </summary>
        public BannerElements BannerElements { get; set; }
        public string ChatHubUrl { get; set; }
        public string CustomerBannerMessage { get; set; }
        public string CustomerBannerModifiedDate { get; set; }
        public string CustomerBannerURL { get; set; }
        public string DidUserAlreadyTakeNPSSurvey { get; set; }
        public string EmployeeAutoAdjustDaylightSaving { get; set; }
        public string EmployeeLocalGMT { get; set; }
        /// <summary>
        /// Approval appears twice: as this bool and as the text TimeCardApproval below. They are
        /// separate properties, and nothing in this class keeps them in step.
        /// </summary>
        public bool EmployeeTimeCardApproval { get; set; }
        public string EmployeeTimeCardApprovalMessage { get; set; }
        public bool EmployeeTimeCardApprovalRequireTyping { get; set; }
        public string ForceAppUpdateStatus { get; set; }
        public string FreeAccountUpgradeDescription { get; set; }
        public string FreeAccountUpgradeNote { get; set; }
        /// <summary>
        /// The interval, accuracy, distance and frequency values from here on are strings. Code
        /// that needs a number from them must parse the text, and an unset one is null rather than
        /// zero.
        /// </summary>
        public string GPSPunchStatusRecheckInterval { get; set; }
        public string GpsTracking { get; set; }
        public string GpsTrackingAutoStopFilter { get; set; }
        public string GpsTrackingLastUpdated { get; set; }
        public string GpsTrackingMinAccuracy { get; set; }
        public string GpsTrackingMinDistance { get; set; }
        public string GpsTrackingUploadFrequency { get; set; }
        public string IsCustomerBannerHideable { get; set; }
        public bool IsFreeAccountUpgradeDialogSkippable { get; set; }
        public string IsNPSSurveyEnabled { get; set; }
        public bool IsPayrollEnabled { get; set; }
        public string LocalDashDataCacheExpiration { get; set; }
        public string MobileStatusLoggingEnabled { get; set; }
        /// <summary>
        /// The only whole-number setting; it is 0 when never assigned.
        /// </summary>
        public int PhotoAttachmentRule { get; set; }
        public string ProfilePicUrl { get; set; }
        public string PunchSiteSchedule { get; set; }
        public string RealTimeUpdatesMaxFrequency { get; set; }
        public bool ShouldShowFreeAccountUpgradeDialog { get; set; }
        public string TimeCardApproval { get; set; }
        public string TimecardTitleBonusAmount { get; set; }
        public string TimecardTitleCommissionAmount { get; set; }
        public string TimecardTitleHoliday { get; set; }
        public string TimecardTitleOT1 { get; set; }
        public string TimecardTitleOT2 { get; set; }
        public string TimecardTitleOT3 { get; set; }
        public string TimecardTitlePersonal { get; set; }
        public string TimecardTitleRegularHours { get; set; }
        public string TimecardTitleSick { get; set; }
        public string TimecardTitleTipAmount { get; set; }
        public string TimecardTitleTotalHours { get; set; }
        public string TimecardTitleUnitsOfWorkAmount { get; set; }
        public string TimecardTitleVacation { get; set; }
        public string UserAccessCodeExpireMinutes { get; set; }
        public string UserAccessCodeRequestExpireMinutes { get; set; }

        /// <summary>
        /// The permission flags from here on are text, so they are compared as strings rather than
        /// treated as true/false. An unset one is null and matches no expected value.
        /// </summary>
        public string EmployeeAllowPunch { get; set; }
        public string EmployeeAllowCheckIn { get; set; }
        public string GroupPunchingEnabled { get; set; }
        public string PTOEnabled { get; set; }
        public string ManagerTimeCardPermission { get; set; }
        public string ManagerEmployeePermission { get; set; }
        public string EmployeeAllowManualTimeEntry { get; set; }
        public string EmployeeAllowChangingPassword { get; set; }

        /// <summary>
        /// Users merged because they share one e-mail address under different names (reported to administrators).
        /// </summary>
        public List<UserSummaryMergedUser> UserSummaryMergedUsers { get; set; }
    }
}
