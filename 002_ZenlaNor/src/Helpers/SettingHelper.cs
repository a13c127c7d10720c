/*
 * Persists app preferences and two file-backed objects across launches. Simple values go through
 * the Plugin.Settings key-value store: each static property pairs a fixed string key with a
 * default from SettingConstant, reading with GetValueOrDefault and writing with AddOrUpdateValue,
 * so nothing needs initializing before first use. List and object values are turned into JSON text
 * with Newtonsoft.Json before storage and parsed again on each read. SessionData and StateData
 * instead live in files reached through the IDirectory dependency service and are cached in static
 * fields after the first successful load, so later reads return the same in-memory instance until
 * a new value is assigned.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using ZenlaNor.Constants;
using ZenlaNor.Interfaces;
using ZenlaNor.Models.Entities;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using Xamarin.Forms;
namespace ZenlaNor.Helpers
{
    /// <summary>
    /// All members are static, so every caller in the process shares the same settings store and
    /// the same cached SessionData and StateData instances.
    /// </summary>
    public static class SettingHelper
    {     

        /// <summary>
        /// Returns CrossSettings.Current on each access instead of holding it in a field; every
        /// property below goes through this accessor, so all keys live in one settings store.
        /// </summary>
        static ISettings AppSettings
        {
            get
            {
                return Plugin.Settings.CrossSettings.Current;
            }
        }

        #region Setting Constants

        /// <summary>
        /// Pattern for the properties below: get returns the stored value for the key, or the
        /// SettingConstant default when the key has never been written; the default is not written
        /// back, so changing a default constant affects every install that has not yet set the key.
        /// The getter and setter each spell out the key literal, so both must stay identical;
        /// renaming a key orphans values already saved under the old name, and reads fall back to
        /// the default.
        /// </summary>
        public static string UserName
        {
            get => AppSettings.GetValueOrDefault("username_key", SettingConstant.USERNAME_DEFAULT);
            set => AppSettings.AddOrUpdateValue("username_key", value);
        }
        public static string RateUsTimeDuration
        {
            get => AppSettings.GetValueOrDefault("rateus_key", SettingConstant.RATEUSTIMEDURATION_DEFAULT);
            set => AppSettings.AddOrUpdateValue("rateus_key", value);
        }
        /// <summary>
        /// Stored as text rather than bool, like several flag-style properties here; the helper
        /// does no parsing, so whatever string is assigned is returned unchanged and readers must
        /// compare against the exact text that writers use.
        /// </summary>
        public static string ManualTimeCardEntry
        {
            get => AppSettings.GetValueOrDefault("manualtimecard_key", SettingConstant.MANUALTIMECARDENTRY_DEFAULT);
            set => AppSettings.AddOrUpdateValue("manualtimecard_key", value);
        }
        /// <summary>
        /// Key is "manager_emp_permission" without the "_key" suffix most other keys carry; keys
        /// are matched exactly, so the literal must stay as written to keep reading existing
        /// values.
        /// </summary>
        public static string ManagerEmployeePermission
        {
            get => AppSettings.GetValueOrDefault("manager_emp_permission", SettingConstant.MANAGEREMPLOYEEPERMISSION_DEFAULT);
            set => AppSettings.AddOrUpdateValue("manager_emp_permission", value);
        }
        public static string ManagerTimeCardPermission
        {
            get => AppSettings.GetValueOrDefault("manager_timecard_permission", SettingConstant.MANAGERTIMECARDPERMISSION_DEFAULT);
            set => AppSettings.AddOrUpdateValue("manager_timecard_permission", value);
        }
        public static string RememberMe
        {
            get => AppSettings.GetValueOrDefault("remember_key", SettingConstant.REMEMBERME_DEFAULT);
            set => AppSettings.AddOrUpdateValue("remember_key", value);
        }
        public static string RememberEmail
        {
            get => AppSettings.GetValueOrDefault("remember_email_key", SettingConstant.REMEMBERME_EMAIL_DEFAULT);
            set => AppSettings.AddOrUpdateValue("remember_email_key", value);
        }

        /// <summary>
        /// RateUsTimeFlag and RateUsTimeDuration are independent keys; this helper enforces no
        /// relation between them.
        /// </summary>
        public static string RateUsTimeFlag
        {
            get => AppSettings.GetValueOrDefault("rate_us_flag", SettingConstant.RATEUSTIMEDURATIONFLAG_DEFAULT);
            set => AppSettings.AddOrUpdateValue("rate_us_flag", value);
        }

        /// <summary>
        /// Kept as a string, so any numeric use means parsing the text, changing it and assigning
        /// the new text back; the store holds no number for this key.
        /// </summary>
        public static string AppSubsetCounter
        {
            get => AppSettings.GetValueOrDefault("app_subset_key", SettingConstant.APPSUBSETCOUNTER_DEFAULT);
            set => AppSettings.AddOrUpdateValue("app_subset_key", value);
        }

        public static string AppSubsetFlag
        {
            get => AppSettings.GetValueOrDefault("app_subset_flag", SettingConstant.APPSUBSETFLAG_DEFAULT);
            set => AppSettings.AddOrUpdateValue("app_subset_flag", value);
        }

        /// <summary>
        /// Reading these values does not clear them; each stays as written until something assigns
        /// a new value.
        /// </summary>
        public static string RefreshTimeCard
        {
            get => AppSettings.GetValueOrDefault("refreshtimecard_key", SettingConstant.REFRESHTIMECARD_DEFAULT);
            set => AppSettings.AddOrUpdateValue("refreshtimecard_key", value);
        }

        public static string RefreshTimeCardId
        {
            get => AppSettings.GetValueOrDefault("refreshtimecardid_key", SettingConstant.REFRESHTIMECARDID_DEFAULT);
            set => AppSettings.AddOrUpdateValue("refreshtimecardid_key", value);
        }

        public static string RefreshListItem
        {
            get => AppSettings.GetValueOrDefault("refreshmanagelist_key", SettingConstant.REFRESHMANAGELIST_DEFAULT);
            set => AppSettings.AddOrUpdateValue("refreshmanagelist_key", value);
        }

        /// <summary>
        /// Each timecard title label sits under its own key; an unset key yields its own
        /// SettingConstant default and never falls back to another title.
        /// </summary>
        public static string TimecardTitleTipAmount
        {
            get => AppSettings.GetValueOrDefault("timecard_title_tip_amount_key", SettingConstant.TIMECARDTITLETIPAMOUNT_DEFAULT);
            set => AppSettings.AddOrUpdateValue("timecard_title_tip_amount_key", value);
        }

        public static string TimecardTitleBonusAmount
        {
            get => AppSettings.GetValueOrDefault("timecard_title_bonus_amount_key", SettingConstant.TIMECARDTITLEBONUSAMOUNT_DEFAULT);
            set => AppSettings.AddOrUpdateValue("timecard_title_bonus_amount_key", value);
        }

        public static string TimecardTitleCommissionAmount
        {
            get => AppSettings.GetValueOrDefault("timecard_title_commission_amount_key", SettingConstant.TIMECARDTITLECOMMISSIONAMOUNT_DEFAULT);
            set => AppSettings.AddOrUpdateValue("timecard_title_commission_amount_key", value);
        }

        public static string TimecardTitleUnitsOfWorkAmount
        {
            get => AppSettings.GetValueOrDefault("timecard_title_unitsofwork_amount_key", SettingConstant.TIMECARDTITLEUNITSOFWORKAMOUNT_DEFAULT);
            set => AppSettings.AddOrUpdateValue("timecard_title_unitsofwork_amount_key", value);
        }

        public static string TimecardTitleTotalHours
        {
            get => AppSettings.GetValueOrDefault("timecard_title_total_hours_key", SettingConstant.TIMECARDTITLETOTALHOURS_DEFAULT);
            set => AppSettings.AddOrUpdateValue("timecard_title_total_hours_key", value);
        }

        public static string TimecardTitleRegularHours
        {
            get => AppSettings.GetValueOrDefault("timecard_title_regular_hours_key", SettingConstant.TIMECARDTITLEREGULARHOURS_DEFAULT);
            set => AppSettings.AddOrUpdateValue("timecard_title_regular_hours_key", value);
        }

        public static string TimecardTitlePersonal
        {
            get => AppSettings.GetValueOrDefault("timecard_title_personal_key", SettingConstant.TIMECARDTITLEPERSONAL_DEFAULT);
            set => AppSettings.AddOrUpdateValue("timecard_title_personal_key", value);
        }

        /// <summary>
        /// OT1 to OT3 map to keys ending "overtime1_key" to "overtime3_key"; the property names and
        /// key spellings differ, so trace stored data by the key literal.
        /// </summary>
        public static string TimecardTitleOT1
        {
            get => AppSettings.GetValueOrDefault("timecard_title_overtime1_key", SettingConstant.TIMECARDTITLEOVERTIME1_DEFAULT);
            set => AppSettings.AddOrUpdateValue("timecard_title_overtime1_key", value);
        }

        public static string TimecardTitleOT2
        {
            get => AppSettings.GetValueOrDefault("timecard_title_overtime2_key", SettingConstant.TIMECARDTITLEOVERTIME2_DEFAULT);
            set => AppSettings.AddOrUpdateValue("timecard_title_overtime2_key", value);
        }

        public static string TimecardTitleOT3
        {
            get => AppSettings.GetValueOrDefault("timecard_title_overtime3_key", SettingConstant.TIMECARDTITLEOVERTIME3_DEFAULT);
            set => AppSettings.AddOrUpdateValue("timecard_title_overtime3_key", value);
        }

        public static string TimecardTitleVacation
        {
            get => AppSettings.GetValueOrDefault("timecard_title_vacation_key", SettingConstant.TIMECARDTITLEVACATION_DEFAULT);
            set => AppSettings.AddOrUpdateValue("timecard_title_vacation_key", value);
        }

        public static string TimecardTitleHoliday
        {
            get => AppSettings.GetValueOrDefault("timecard_title_holiday_key", SettingConstant.TIMECARDTITLEHOLIDAY_DEFAULT);
            set => AppSettings.AddOrUpdateValue("timecard_title_holiday_key", value);
        }

        public static string TimecardTitleSick
        {
            get => AppSettings.GetValueOrDefault("timecard_title_sick_key", SettingConstant.TIMECARDTITLESICK_DEFAULT);
            set => AppSettings.AddOrUpdateValue("timecard_title_sick_key", value);
        }

        /// <summary>
        /// Bool-typed: GetValueOrDefault and AddOrUpdateValue resolve to their bool overloads
        /// because both the default constant and the value are bool, so this key holds a boolean
        /// rather than text.
        /// </summary>
        public static bool OneTimeRefresh
        {
            get => AppSettings.GetValueOrDefault("onetimerefresh_key", SettingConstant.ONETIMEREFRESH_DEFAULT);
            set => AppSettings.AddOrUpdateValue("onetimerefresh_key", value);
        }

        /// <summary>
        /// Persists across restarts like the other settings, keeping its last written value until
        /// assigned again.
        /// </summary>
        public static bool IsLogout
        {
            get => AppSettings.GetValueOrDefault("logout_key", SettingConstant.ISLOGOUT_KEY_DEFAULT);
            set => AppSettings.AddOrUpdateValue("logout_key", value);
        }

        /// <summary>
        /// The default comes from SettingConstant.PERM_KEY_DEFAULT, whose name does not follow the
        /// pattern of the other default constants; check that constant when changing this default.
        /// </summary>
        public static bool RequestedLocationPermission
        {
            get => AppSettings.GetValueOrDefault("requested_location_permission_key", SettingConstant.PERM_KEY_DEFAULT);
            set => AppSettings.AddOrUpdateValue("requested_location_permission_key", value);
        }

        /// <summary>
        /// The GPS tracking values are strings; the helper performs no number parsing or range
        /// check, so any numeric range is enforced by whoever reads them.
        /// </summary>
        public static string GpsTrackingUploadFrequency
        {
            get => AppSettings.GetValueOrDefault("gps_tracking_upload_frequency_key", SettingConstant.GPSTRACKINGUPLOADFREQUENCY_DEFAULT);
            set => AppSettings.AddOrUpdateValue("gps_tracking_upload_frequency_key", value);
        }

        public static string GpsTrackingMinDistance
        {
            get => AppSettings.GetValueOrDefault("gps_tracking_min_distance_key", SettingConstant.GPSTRACKINGMINDISTANCE_DEFAULT);
            set => AppSettings.AddOrUpdateValue("gps_tracking_min_distance_key", value);
        }

        public static string GpsTrackingLastUpdated
        {
            get => AppSettings.GetValueOrDefault("gps_tracking_last_updated_key", SettingConstant.GPSTRACKINGLASTUPDATED_DEFAULT);
            set => AppSettings.AddOrUpdateValue("gps_tracking_last_updated_key", value);
        }

        public static string GpsTrackingAutoStopFilter
        {
            get => AppSettings.GetValueOrDefault("gps_tracking_auto_stop_filter_key", SettingConstant.GPSTRACKINGAUTOSTOPFILTER_DEFAULT);
            // value is already a string, so ToString() returns the same text and the stored value
            // matches what the other setters store; a null value throws NullReferenceException
            // here before anything is written, whereas the other setters hand null directly to
            // AddOrUpdateValue.
            set => AppSettings.AddOrUpdateValue("gps_tracking_auto_stop_filter_key", value.ToString());
        }

        public static string GpsTrackingMinAccuracy
        {
            get => AppSettings.GetValueOrDefault("gps_tracking_min_accuracy_key", SettingConstant.GPSTRACKINGMINACCURACY_DEFAULT);
            set => AppSettings.AddOrUpdateValue("gps_tracking_min_accuracy_key", value);
        }

        public static string GpsTracking
        {
            get => AppSettings.GetValueOrDefault("gps_tracking_key", SettingConstant.GPSTRACKING_DEFAULT);
            set => AppSettings.AddOrUpdateValue("gps_tracking_key", value);
        }

        public static string PushToken
        {
            get => AppSettings.GetValueOrDefault("push_token_key", SettingConstant.PUSHTOKEN_DEFAULT);
            set => AppSettings.AddOrUpdateValue("push_token_key", value);
        }

        public static string PushRegistrationId
        {
            get => AppSettings.GetValueOrDefault("push_registration_id_key", SettingConstant.PUSHREGISTRATIONID_DEFAULT);
            set => AppSettings.AddOrUpdateValue("push_registration_id_key", value);
        }

        public static string TimeCardApproval
        {
            get => AppSettings.GetValueOrDefault("timecard_approval_key", SettingConstant.TIMECARDAPPROVAL_DEFAULT);
            set => AppSettings.AddOrUpdateValue("timecard_approval_key", value);
        }

        /// <summary>
        /// Bool-typed, unlike TimeCardApproval just above, which is a string; the two are
        /// independent keys with separate defaults.
        /// </summary>
        public static bool EmployeeTimeCardApproval
        {
            get => AppSettings.GetValueOrDefault("employee_timecard_approval_key", SettingConstant.EMPLOYEETIMECARDAPPROVAL_DEFAULT);
            set => AppSettings.AddOrUpdateValue("employee_timecard_approval_key", value);
        }

        public static bool EmployeeTimeCardApprovalRequireTyping
        {
            get => AppSettings.GetValueOrDefault("employee_timecard_approval_require_typing_key", SettingConstant.EMPLOYEETIMECARDAPPROVALREQUIRETYPING_DEFAULT);
            set => AppSettings.AddOrUpdateValue("employee_timecard_approval_require_typing_key", value);
        }

        /// <summary>
        /// The interval is stored as text; conversion to a number or time span happens outside this
        /// helper.
        /// </summary>
        public static string GPSPunchStatusRecheckInterval
        {
            get => AppSettings.GetValueOrDefault("gps_punch_status_recheck_interval_key", SettingConstant.GPSPUNCHSTATUSRECHECKINTERVAL_DEFAULT);
            set => AppSettings.AddOrUpdateValue("gps_punch_status_recheck_interval_key", value);
        }

        public static string EmployeeTimeCardApprovalMessage
        {
            get => AppSettings.GetValueOrDefault("employee_timecard_approval_message_key", SettingConstant.EMPLOYEETIMECARDAPPROVALMESSAGE_DEFAULT);
            set => AppSettings.AddOrUpdateValue("employee_timecard_approval_message_key", value);
        }

        /// <summary>
        /// Int-typed: the int overloads store and return a number, with the SettingConstant default
        /// when unset; what each number means is decided by the code that reads it.
        /// </summary>
        public static int PhotoAttachmentRule
        {
            get => AppSettings.GetValueOrDefault("photo_attachment_rule_key", SettingConstant.PHOTOATTACHMENTRULE_DEFAULT);
            set => AppSettings.AddOrUpdateValue("photo_attachment_rule_key", value);
        }

        /// <summary>
        /// Bucket names are stored as plain strings and returned exactly as written; nothing here
        /// checks them against the storage service.
        /// </summary>
        public static string AwsS3BucketName
        {
            get => AppSettings.GetValueOrDefault("aws_s3_bucket_name_key", SettingConstant.AWSS3BUCKETNAME_DEFAULT);
            set => AppSettings.AddOrUpdateValue("aws_s3_bucket_name_key", value);
        }

        public static string AwsS3ThumbNailBucketName
        {
            get => AppSettings.GetValueOrDefault("aws_s3_thumbnail_bucket_name_key", SettingConstant.AWSS3THUMBNAILBUCKETNAME_DEFAULT);
            set => AppSettings.AddOrUpdateValue("aws_s3_thumbnail_bucket_name_key", value);
        }

        public static string MobileStatusLoggingEnabled
        {
            get => AppSettings.GetValueOrDefault("mobile_status_logging_enabled_key", SettingConstant.MOBILESTATUSLOGGINGENABLED_DEFAULT);
            set => AppSettings.AddOrUpdateValue("mobile_status_logging_enabled_key", value);
        }

        /// <summary>
        /// The employee offset and daylight-saving flag are stored separately from the
        /// account-level pair below, so employee and account time settings can hold different
        /// values.
        /// </summary>
        public static string EmployeeLocalGMT
        {
            get => AppSettings.GetValueOrDefault("employee_local_gmt_key", SettingConstant.EMPLOYEELOCALGMT_DEFAULT);
            set => AppSettings.AddOrUpdateValue("employee_local_gmt_key", value);
        }

        public static string EmployeeAutoAdjustDaylightSaving
        {
            get => AppSettings.GetValueOrDefault("employee_auto_adjust_daylight_saving_key", SettingConstant.EMPLOYEEAUTOADJUSTDAYLIGHTSAVING_DEFAULT);
            set => AppSettings.AddOrUpdateValue("employee_auto_adjust_daylight_saving_key", value);
        }

        /// <summary>
        /// This key and the next lack the "_key" suffix; keep the literals as written so existing
        /// values keep loading.
        /// </summary>
        public static string AccountLocalUTCOffset
        {
            get => AppSettings.GetValueOrDefault("account_local_utc_offset", SettingConstant.ACCOUNTLOCALUTCOFFSET_DEFAULT);
            set => AppSettings.AddOrUpdateValue("account_local_utc_offset", value);
        }
        
        public static string AccountAutoAdjustDaylightSaving
        {
            get => AppSettings.GetValueOrDefault("account_auto_adjust_daylight_saving", SettingConstant.ACCOUNTAUTOADJUSTDAYLIGHTSAVING_DEFAULT);
            set => AppSettings.AddOrUpdateValue("account_auto_adjust_daylight_saving", value);
        }

        public static string ProfilePicUrl
        {
            get => AppSettings.GetValueOrDefault("profile_pic_url_key", SettingConstant.PROFILEPICURL_DEFAULT);
            set => AppSettings.AddOrUpdateValue("profile_pic_url_key", value);
        }

        public static string AwsS3CustomerLogosBucketName
        {
            get => AppSettings.GetValueOrDefault("aws_s3_customer_logos_bucket_name_key", SettingConstant.AWSS3CUSTOMERLOGOSBUCKETNAME_DEFAULT);
            set => AppSettings.AddOrUpdateValue("aws_s3_customer_logos_bucket_name_key", value);
        }

        public static string AwsS3TeamProfilePicsBucketName
        {
            get => AppSettings.GetValueOrDefault("aws_s3_team_profile_pics_bucket_name_key", SettingConstant.AWSS3TEAMPROFILEPICSBUCKETNAME_DEFAULT);
            set => AppSettings.AddOrUpdateValue("aws_s3_team_profile_pics_bucket_name_key", value);
        }

        public static string AwsS3CMSImagesBucketName
        {
            get => AppSettings.GetValueOrDefault("aws_s3_cms_images_bucket_name_key", SettingConstant.AWSS3CMSIMAGESBUCKETNAME_DEFAULT);
            set => AppSettings.AddOrUpdateValue("aws_s3_cms_images_bucket_name_key", value);
        }

        public static string AccountDisplayID
        {
            get => AppSettings.GetValueOrDefault("account_display_id_key", SettingConstant.ACCOUNTDISPLAYID_DEFAULT);
            set => AppSettings.AddOrUpdateValue("account_display_id_key", value);
        }

        public static string CustomerBannerMessage
        {
            get => AppSettings.GetValueOrDefault("customer_banner_message_key", SettingConstant.CUSTOMERBANNERMESSAGE_DEFAULT);
            set => AppSettings.AddOrUpdateValue("customer_banner_message_key", value);
        }

        public static string CustomerBannerURL
        {
            get => AppSettings.GetValueOrDefault("customer_banner_url_key", SettingConstant.CUSTOMERBANNERURL_DEFAULT);
            set => AppSettings.AddOrUpdateValue("customer_banner_url_key", value);
        }

        /// <summary>
        /// Kept as text, so comparing it with another date requires parsing by the reader.
        /// </summary>
        public static string CustomerBannerModifiedDate
        {
            get => AppSettings.GetValueOrDefault("customer_banner_modified_date_key", SettingConstant.CUSTOMERBANNERMODIFIEDDATE_DEFAULT);
            set => AppSettings.AddOrUpdateValue("customer_banner_modified_date_key", value);
        }

        public static string IsCustomerBannerHideable
        {
            get => AppSettings.GetValueOrDefault("is_customer_banner_hideable_key", SettingConstant.ISCUSTOMERBANNERHIDEABLE_DEFAULT);
            set => AppSettings.AddOrUpdateValue("is_customer_banner_hideable_key", value);
        }

        public static string ChatHubUrl
        {
            get => AppSettings.GetValueOrDefault("chat_hub_url_key", SettingConstant.CHATHUBURL_DEFAULT);
            set => AppSettings.AddOrUpdateValue("chat_hub_url_key", value);
        }

        public static string PunchSiteSchedule
        {
            get => AppSettings.GetValueOrDefault("punch_site_schedule_key", SettingConstant.PUNCHSITESCHEDULE_DEFAULT);
            set => AppSettings.AddOrUpdateValue("punch_site_schedule_key", value);
        }

        /// <summary>
        /// The key literal "local_data_cache_expiration_key" lacks the "dash" in the property name;
        /// the key, not the property name, decides where the value lives.
        /// </summary>
        public static string LocalDashDataCacheExpiration
        {
            get => AppSettings.GetValueOrDefault("local_data_cache_expiration_key", SettingConstant.LOCALDASHDATACACHEEXPIRATION_DEFAULT);
            set => AppSettings.AddOrUpdateValue("local_data_cache_expiration_key", value);
        }

        public static string RealTimeUpdatesMaxFrequency
        {
            get => AppSettings.GetValueOrDefault("realtime_updates_max_frequency_key", SettingConstant.REALTIMEUPDATESMAXFREQUENCY_DEFAULT);
            set => AppSettings.AddOrUpdateValue("realtime_updates_max_frequency_key", value);
        }

        public static string IsNPSSurveyEnabled
        {
            get => AppSettings.GetValueOrDefault("is_nps_survey_enabled_key", SettingConstant.ISNPSSURVEYENABLED_DEFAULT);
            set => AppSettings.AddOrUpdateValue("is_nps_survey_enabled_key", value);
        }

        public static string DidUserAlreadyTakeNPSSurvey
        {
            get => AppSettings.GetValueOrDefault("did_user_already_take_nps_survey_key", SettingConstant.DIDUSERALREADYTAKENPSSURVEY_DEFAULT);
            set => AppSettings.AddOrUpdateValue("did_user_already_take_nps_survey_key", value);
        }

        public static string NPSSurveyPopupSkipped
        {
            get => AppSettings.GetValueOrDefault("nps_survey_popup_skipped_key", SettingConstant.NPSSURVEYPOPUPSKIPPED_DEFAULT);
            set => AppSettings.AddOrUpdateValue("nps_survey_popup_skipped_key", value);
        }

        public static string ForceAppUpdateStatus
        {
            get => AppSettings.GetValueOrDefault("force_app_update_status_key", SettingConstant.FORCEAPPUPDATESTATUS_DEFAULT);
            set => AppSettings.AddOrUpdateValue("force_app_update_status_key", value);
        }

        public static string AppUpdateDescription
        {
            get => AppSettings.GetValueOrDefault("app_update_description_key", SettingConstant.APPUPDATEDESCRIPTION_DEFAULT);
            set => AppSettings.AddOrUpdateValue("app_update_description_key", value);
        }

        public static string AppUpdateTitle
        {
            get => AppSettings.GetValueOrDefault("app_update_title_key", SettingConstant.APPUPDATETITLE_DEFAULT);
            set => AppSettings.AddOrUpdateValue("app_update_title_key", value);
        }

        public static string SelectedAccountId
        {
            get => AppSettings.GetValueOrDefault("selected_account_id_key", SettingConstant.SELECTEDACCOUNTID_DEFAULT);
            set => AppSettings.AddOrUpdateValue("selected_account_id_key", value);
        }

        /// <summary>
        /// Key "user_access_code_expire_key" is shorter than the property name and differs from the
        /// next key's pattern; both literals must stay as written.
        /// </summary>
        public static string UserAccessCodeExpireMinutes
        {
            get => AppSettings.GetValueOrDefault("user_access_code_expire_key", SettingConstant.USERACCESSCODEEXPIREMINUTES_DEFAULT);
            set => AppSettings.AddOrUpdateValue("user_access_code_expire_key", value);
        }

        public static string UserAccessCodeRequestExpireMinutes
        {
            get => AppSettings.GetValueOrDefault("user_access_code_request_expire_minutes_key", SettingConstant.USERACCESSCODEREQUESTEXPIREMINUTES_DEFAULT);
            set => AppSettings.AddOrUpdateValue("user_access_code_request_expire_minutes_key", value);
        }

        /// <summary>
        /// The key literal mentions "summary" and the default constant is
        /// ISUSERCONSOLIDATIONSUMMARYHIDDEN_DEFAULT, while the property name mentions neither;
        /// match by key literal when tracing.
        /// </summary>
        public static string IsUserConsolidationHidden
        {
            get => AppSettings.GetValueOrDefault("is_user_consolidation_summary_key", SettingConstant.ISUSERCONSOLIDATIONSUMMARYHIDDEN_DEFAULT);
            set => AppSettings.AddOrUpdateValue("is_user_consolidation_summary_key", value);
        }

        public static string UserHasLoggedIn
        {
            get => AppSettings.GetValueOrDefault("user_has_logged_in_key", SettingConstant.USERHASLOGGEDIN_DEFAULT);
            set => AppSettings.AddOrUpdateValue("user_has_logged_in_key", value);
        }

        /// <summary>
        /// Stored in preferences and separate from the SessionData file below; setting SessionData
        /// to null does not clear this key.
        /// </summary>
        public static string SessionDateTime
        {
            get => AppSettings.GetValueOrDefault("session_datetime_key", SettingConstant.SESSIONDATETIME_DEFAULT);
            set => AppSettings.AddOrUpdateValue("session_datetime_key", value);
        }

        public static string SignupToken
        {
            get => AppSettings.GetValueOrDefault("signup_token_key", SettingConstant.SIGNUPTOKEN_DEFAULT);
            set => AppSettings.AddOrUpdateValue("signup_token_key", value);
        }

        public static string RegistrationEmail
        {
            get => AppSettings.GetValueOrDefault("registration_email_key", SettingConstant.REGISTRATION_EMAIL_DEFAULT);
            set => AppSettings.AddOrUpdateValue("registration_email_key", value);
        }

        public static string RegistrationPassword
        {
            get => AppSettings.GetValueOrDefault("registration_password_key", SettingConstant.REGISTRATION_PASSWORD_DEFAULT);
            set => AppSettings.AddOrUpdateValue("registration_password_key", value);
        }

        public static string CurrentLanguage
        {
            get => AppSettings.GetValueOrDefault("current_language_key", SettingConstant.CURRENT_LANGUAGE_DEFAULT);
            set => AppSettings.AddOrUpdateValue("current_language_key", value);
        }

        /// <summary>
        /// IsPayrollEnabled and AccountHasPayroll are separate bool keys; this helper does not
        /// derive one from the other.
        /// </summary>
        public static bool IsPayrollEnabled
        {
            get => AppSettings.GetValueOrDefault("is_payroll_enabled_key", SettingConstant.IS_PAYROLL_ENABLED_DEFAULT);
            set => AppSettings.AddOrUpdateValue("is_payroll_enabled_key", value);
        }

        public static bool AccountHasPayroll
        {
            get => AppSettings.GetValueOrDefault("account_has_payroll_key", SettingConstant.ACCOUNT_HAS_PAYROLL_DEFAULT);
            set => AppSettings.AddOrUpdateValue("account_has_payroll_key", value);
        }

        /// <summary>
        /// Same get/set pattern as the others; only the brace placement differs.
        /// </summary>
        public static bool ShouldShowFreeAccountUpgradeDialog {
            get => AppSettings.GetValueOrDefault("should_show_free_account_upgrade_dialog_key", SettingConstant.SHOULD_SHOW_FREE_ACCOUNT_UPGRADE_DIALOG_DEFAULT);
            set => AppSettings.AddOrUpdateValue("should_show_free_account_upgrade_dialog_key", value);
        }

        public static string FreeAccountUpgradeDescription {
            get => AppSettings.GetValueOrDefault("free_account_upgrade_description_key", SettingConstant.FREE_ACCOUNT_UPGRADE_DESCRIPTION_DEFAULT);
            set => AppSettings.AddOrUpdateValue("free_account_upgrade_description_key", value);
        }

        public static string FreeAccountUpgradeNote
        {
            get => AppSettings.GetValueOrDefault("free_account_upgrade_note_key", SettingConstant.FREE_ACCOUNT_UPGRADE_NOTE_DEFAULT);
            set => AppSettings.AddOrUpdateValue("free_account_upgrade_note_key", value);
        }

        public static bool IsFreeAccountUpgradeDialogSkippable
        {
            get => AppSettings.GetValueOrDefault("is_free_account_upgrade_dialog_skippable_key", SettingConstant.IS_FREE_ACCOUNT_UPGRADE_DIALOG_SKIPPABLE_DEFAULT);
            set => AppSettings.AddOrUpdateValue("is_free_account_upgrade_dialog_skippable_key", value);
        }

        /// <summary>
        /// Each get parses the stored JSON into a new list, so edits to a returned list are lost
        /// unless the whole list is assigned back through the setter. Assigning null stores the
        /// JSON text "null", which parses back to null. Stored text or a default that Json.NET
        /// cannot read makes every get throw.
        /// </summary>
        public static List<AccountAuthData> AccountAuthData
        {
            get => JsonConvert.DeserializeObject<List<AccountAuthData>>(AppSettings.GetValueOrDefault("accountauthdata_key", SettingConstant.ACCOUNTAUTHDATA_DEFAULT));
            set => AppSettings.AddOrUpdateValue("accountauthdata_key", JsonConvert.SerializeObject(value));
        }

        public static BannerElements BannerElements
        {
            get
            {
                // Unlike AccountAuthData, the text is checked for null or empty first, so an empty
                // stored value or empty default returns null without calling the parser.
                var _bannerElements = AppSettings.GetValueOrDefault("banner_elements_key", SettingConstant.BANNER_ELEMENTS_DEFAULT);
                if (!string.IsNullOrEmpty(_bannerElements))
                {
                    // Builds a new BannerElements on every get, so changes to a returned object
                    // are not stored until it is assigned back.
                    return JsonConvert.DeserializeObject<BannerElements>(_bannerElements);
                }

                return null;
            }

            set
            {
                // Null serializes to the text "null", which is not empty; a later get passes it to
                // DeserializeObject, which returns null, so assigning null still reads back as
                // null.
                var _bannerElementsString = JsonConvert.SerializeObject(value);
                AppSettings.AddOrUpdateValue("banner_elements_key", _bannerElementsString);
            }
        }

        /// <summary>
        /// File name read and written by SessionData, relative to whatever location IDirectory
        /// uses.
        /// </summary>
        static readonly string _sessionFile = "SELLATIXSession.dat";
        /// <summary>
        /// In-memory copy of the session file; null means either not loaded yet or no file found,
        /// so the getter retries the file on each get while it stays null.
        /// </summary>
        static SessionData _sessionData = null;
        /// <summary>
        /// File name for StateData, separate from the session file so each object can be written or
        /// deleted on its own.
        /// </summary>
        static readonly string _stateFile = "SELLATIXState.dat";
        /// <summary>
        /// Cached StateData, with the same meaning of null as _sessionData.
        /// </summary>
        static StateData _stateData = null;

        /// <summary>
        /// Lazily loaded: the first get that finds the file parses it once, and later gets return
        /// that same instance, so changes to its members are seen by every caller at once but reach
        /// the file only when an object is assigned through the setter. Changes made to the file by
        /// other code after loading are not picked up.
        /// </summary>
        public static SessionData SessionData
        {
            get
            {
                if (_sessionData == null)
                {
                    // Needs an IDirectory implementation registered with DependencyService. A null
                    // result from ReadFile means no stored session, and the cache stays null.
                    var sessionJson = DependencyService.Get<IDirectory>().ReadFile(_sessionFile);
                    if (sessionJson != null)
                    {
                        // If the file holds the text "null", DeserializeObject returns null and
                        // the next get reads the file again.
                        _sessionData = JsonConvert.DeserializeObject<SessionData>(sessionJson);
                    }
                }

                return _sessionData;
            }

            // The file is written or deleted first and the cache updated after, so if the file
            // operation throws, the cache keeps its previous value.
            set
            {

                var directory = DependencyService.Get<IDirectory>();
                if (value == null)
                {
                    // Deleting on null means the next get finds no file and returns null instead
                    // of a stale object.
                    directory.DeleteFile(_sessionFile);
                }
                else
                {
                    // The whole object is serialized, so a partial change still means assigning
                    // the full object to store it.
                    directory.WriteFile(_sessionFile, JsonConvert.SerializeObject(value));
                }

                // Caches the same reference that was passed in, so later edits to that object show
                // up in reads but not in the file until it is assigned again.
                _sessionData = value;
            }
        }

        /// <summary>
        /// Same lazy-load and write-through scheme as SessionData, using _stateFile and _stateData;
        /// the two objects are stored and cleared independently.
        /// </summary>
        public static StateData StateData
        {
            get
            {
                if (_stateData == null)
                {
                    // Needs the same IDirectory registration; a null read leaves _stateData null,
                    // so the file is tried again on the next get.
                    var sessionJson = DependencyService.Get<IDirectory>().ReadFile(_stateFile);
                    if (sessionJson != null)
                    {
                        _stateData = JsonConvert.DeserializeObject<StateData>(sessionJson);
                    }
                }

                return _stateData;
            }

            set
            {

                var directory = DependencyService.Get<IDirectory>();
                // Null deletes the state file; any other value is serialized to JSON and written,
                // and only after that succeeds is the cache replaced.
                if (value == null)
                {
                    directory.DeleteFile(_stateFile);
                }
                else
                {
                    directory.WriteFile(_stateFile, JsonConvert.SerializeObject(value));
                }

                _stateData = value;
            }
        }


        #endregion

    }
}
