/*
 * Holds compile-time defaults for stored settings, one per key, most of them text even where the
 * value reads as a flag or a number, and a few typed as bool or int. Because each value is const,
 * it is copied into every assembly that uses it when that assembly is built, so a changed default
 * reaches another assembly only after that assembly is rebuilt. Nothing here reads or writes a
 * setting.
 */
namespace ZenlaNor.Constants
{
    /// <summary>
    /// Defaults returned by SettingHelper when a key has never been written. Each constant has the
    /// type of the SettingHelper property that reads it.
    /// </summary>
    public static class SettingConstant
    {
        /// <summary>
        /// The text defaults start here; a caller that needs a number or a flag from one of them
        /// has to parse the string it gets back.
        /// </summary>
        public const string USERNAME_DEFAULT = "";
        public const string RATEUSTIMEDURATION_DEFAULT = "";
        /// <summary>
        /// "Off" is a word, not boolean text, so bool.TryParse fails on it; this value and the two
        /// permission defaults below only make sense to a reader that compares the text.
        /// </summary>
        public const string MANUALTIMECARDENTRY_DEFAULT = "Off";
        public const string MANAGEREMPLOYEEPERMISSION_DEFAULT = "Off";
        public const string MANAGERTIMECARDPERMISSION_DEFAULT = "Off";
        public const string REMEMBERME_DEFAULT = "";
        public const string REMEMBERME_EMAIL_DEFAULT = "";
        public const string RATEUSTIMEDURATIONFLAG_DEFAULT = "";
        public const string APPSUBSETCOUNTER_DEFAULT = "";
        public const string APPSUBSETFLAG_DEFAULT = "";
        /// <summary>
        /// "False" here and "false" at the two daylight-saving defaults differ only in case;
        /// bool.Parse accepts both, while an ordinal string comparison treats them as different.
        /// </summary>
        public const string REFRESHTIMECARD_DEFAULT = "False";
        public const string REFRESHTIMECARDID_DEFAULT = "";
        public const string REFRESHMANAGELIST_DEFAULT = "False";
        public const string TIMECARDTITLETIPAMOUNT_DEFAULT = "";
        public const string TIMECARDTITLEBONUSAMOUNT_DEFAULT = "";
        public const string TIMECARDTITLECOMMISSIONAMOUNT_DEFAULT = "";
        public const string TIMECARDTITLEUNITSOFWORKAMOUNT_DEFAULT = "";
        public const string TIMECARDTITLETOTALHOURS_DEFAULT = "";
        public const string TIMECARDTITLEREGULARHOURS_DEFAULT = "";
        public const string TIMECARDTITLEPERSONAL_DEFAULT = "";
        public const string TIMECARDTITLEOVERTIME1_DEFAULT = "";
        public const string TIMECARDTITLEOVERTIME2_DEFAULT = "";
        public const string TIMECARDTITLEOVERTIME3_DEFAULT = "";
        public const string TIMECARDTITLEVACATION_DEFAULT = "";
        public const string TIMECARDTITLEHOLIDAY_DEFAULT = "";
        public const string TIMECARDTITLESICK_DEFAULT = "";
        /// <summary>
        /// The first defaults typed as bool, here false, which need no parsing.
        /// </summary>
        public const bool ONETIMEREFRESH_DEFAULT = false;
        public const bool ISLOGOUT_KEY_DEFAULT = false;
        public const bool PERM_KEY_DEFAULT = false;
        public const string GPSTRACKINGUPLOADFREQUENCY_DEFAULT = "";
        public const string GPSTRACKINGMINDISTANCE_DEFAULT = "";
        public const string GPSTRACKINGLASTUPDATED_DEFAULT = "";
        public const string GPSTRACKINGAUTOSTOPFILTER_DEFAULT = "";
        public const string GPSTRACKINGMINACCURACY_DEFAULT = "";
        public const string GPSTRACKING_DEFAULT = "";
        public const string PUSHTOKEN_DEFAULT = "";
        public const string PUSHREGISTRATIONID_DEFAULT = "";
        public const string TIMECARDAPPROVAL_DEFAULT = "";
        public const bool EMPLOYEETIMECARDAPPROVAL_DEFAULT = false;
        public const bool EMPLOYEETIMECARDAPPROVALREQUIRETYPING_DEFAULT = false;
        public const string GPSPUNCHSTATUSRECHECKINTERVAL_DEFAULT = "";
        public const string EMPLOYEETIMECARDAPPROVALMESSAGE_DEFAULT = "";
        /// <summary>
        /// The only int default here, zero.
        /// </summary>
        public const int PHOTOATTACHMENTRULE_DEFAULT = 0;
        public const string AWSS3BUCKETNAME_DEFAULT = "";
        public const string AWSS3THUMBNAILBUCKETNAME_DEFAULT = "";
        public const string MOBILESTATUSLOGGINGENABLED_DEFAULT = "";
        /// <summary>
        /// These offsets are kept as the text "0", so a reader parses them into a number; any new
        /// default here has to stay text that parses the same way.
        /// </summary>
        public const string EMPLOYEELOCALGMT_DEFAULT = "0";
        public const string EMPLOYEEAUTOADJUSTDAYLIGHTSAVING_DEFAULT = "false";
        public const string ACCOUNTLOCALUTCOFFSET_DEFAULT = "0";
        public const string ACCOUNTAUTOADJUSTDAYLIGHTSAVING_DEFAULT = "false";
        public const string PROFILEPICURL_DEFAULT = "";
        public const string AWSS3CUSTOMERLOGOSBUCKETNAME_DEFAULT = "";
        public const string AWSS3TEAMPROFILEPICSBUCKETNAME_DEFAULT = "";
        public const string AWSS3CMSIMAGESBUCKETNAME_DEFAULT = "";
        public const string ACCOUNTDISPLAYID_DEFAULT = "";
        public const string CUSTOMERBANNERMESSAGE_DEFAULT = "";
        public const string CUSTOMERBANNERURL_DEFAULT = "";
        public const string CUSTOMERBANNERMODIFIEDDATE_DEFAULT = "";
        public const string ISCUSTOMERBANNERHIDEABLE_DEFAULT = "";
        public const string CHATHUBURL_DEFAULT = "";
        public const string PUNCHSITESCHEDULE_DEFAULT = "";
        public const string LOCALDASHDATACACHEEXPIRATION_DEFAULT = "";
        public const string REALTIMEUPDATESMAXFREQUENCY_DEFAULT = "";
        public const string ISNPSSURVEYENABLED_DEFAULT = "";
        public const string DIDUSERALREADYTAKENPSSURVEY_DEFAULT = "";
        public const string NPSSURVEYPOPUPSKIPPED_DEFAULT = "";
        public const string FORCEAPPUPDATESTATUS_DEFAULT = "";
        public const string APPUPDATEDESCRIPTION_DEFAULT = "";
        public const string APPUPDATETITLE_DEFAULT = "";
        public const string SELECTEDACCOUNTID_DEFAULT = "";
        /// <summary>
        /// Both expiry defaults are ten minutes written as text: int.Parse("10") gives 10.
        /// </summary>
        public const string USERACCESSCODEEXPIREMINUTES_DEFAULT = "10";
        public const string USERACCESSCODEREQUESTEXPIREMINUTES_DEFAULT = "10";
        public const string ISUSERCONSOLIDATIONSUMMARYHIDDEN_DEFAULT = "";
        public const string USERHASLOGGEDIN_DEFAULT = "False";
        public const string SESSIONDATETIME_DEFAULT = "";
        public const string SIGNUPTOKEN_DEFAULT = "";
        public const string REGISTRATION_EMAIL_DEFAULT = "";
        public const string REGISTRATION_PASSWORD_DEFAULT = "";
        /// <summary>
        /// The default language is "en", the two-letter code for English.
        /// </summary>
        public const string CURRENT_LANGUAGE_DEFAULT = "en";
        /// <summary>
        /// The payroll pair and the two upgrade-dialog flags at 870 and 873 are bool constants, all
        /// false; the upgrade description and note between them stay text.
        /// </summary>
        public const bool IS_PAYROLL_ENABLED_DEFAULT = false;
        public const bool ACCOUNT_HAS_PAYROLL_DEFAULT = false;
        public const bool SHOULD_SHOW_FREE_ACCOUNT_UPGRADE_DIALOG_DEFAULT = false;
        public const string FREE_ACCOUNT_UPGRADE_DESCRIPTION_DEFAULT = "";
        public const string FREE_ACCOUNT_UPGRADE_NOTE_DEFAULT = "";
        public const bool IS_FREE_ACCOUNT_UPGRADE_DIALOG_SKIPPABLE_DEFAULT = false;
        public const string ACCOUNTAUTHDATA_DEFAULT = "";
        public const string BANNER_ELEMENTS_DEFAULT = "";
    }
}
