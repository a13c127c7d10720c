/*
 * Holds the app's fixed display texts, message and resource keys, date and time format strings,
 * culture codes and one integer constant as compile-time constants in a single static class, so
 * every screen reads the same wording from one place. Because these are const fields, their values
 * are copied into each referencing assembly at compile time, so a changed value takes effect
 * elsewhere only after those assemblies are rebuilt. Some values are sentences for the user and
 * others are identifiers whose exact spelling and case matter wherever strings are compared.
 * Several pairs share a value or differ only in case.
 */
namespace ZenlaNor.Constants
{
    /// <summary>
    /// Static, so it can't be instantiated or derived from; it holds no state, and callers read its
    /// members as Global.NAME.
    /// </summary>
    public static class Global
    {
        public const string STATUS_SUCCESS = "Success";
        /// <summary>
        /// The title and the message differ only by the message's trailing period, so they are
        /// distinct when compared as strings.
        /// </summary>
        public const string SAVE_FAILED_TITLE = "Save failed";
        public const string SAVE_FAILED_MESSAGE = "Save failed.";
        public const string ERROR_MESSAGE = "Error";
        public const string SAVE_SUCCESS_SETTINGS = "Settings saved";
        public const string TRY_AGAIN = "Error";
        /// <summary>
        /// The labels from here down to TEXT_GO_BACK are short words or phrases with no closing
        /// punctuation, unlike the sentence-style messages elsewhere in this class.
        /// </summary>
        public const string TEXT_YES = "Yes";
        public const string TEXT_NO = "No";
        public const string TEXT_CANCEL = "Cancel";
        public const string TEXT_REPORT_ISSUE = "Report Issue";
        public const string TEXT_OK = "Ok";
        public const string TEXT_DELETE = "Delete";
        public const string TEXT_ACTIVATE = "Activate";
        public const string TEXT_DEACTIVATE = "Deactivate";
        /// <summary>
        /// The only label written fully in capitals, so an ordinal comparison against Retry or
        /// retry will not match it.
        /// </summary>
        public const string TEXT_RETRY = "RETRY";
        public const string TEXT_ALLEMP = "All Employees";
        public const string TEXT_GO_BACK= "Go Back";
        /// <summary>
        /// These two match what bool.ToString returns, and bool.Parse accepts them, so a bool can
        /// round-trip through them as text.
        /// </summary>
        public const string TEXT_TRUE = "True";
        public const string TEXT_FALSE = "False";
        public const string TEXT_ON = "On";
        /// <summary>
        /// Lower-case, and it differs from TEXT_OFF_CAPS only in case, so the two are unequal under
        /// an ordinal comparison; use the one whose case the comparing code expects.
        /// </summary>
        public const string TEXT_OFF = "off";
        public const string TEXT_OFF_CAPS = "Off";
        public const string TEXT_PLEASE_SELECT = "Please Select";
        public const string TEXT_LOADING = "Loading...";
        public const string TEXT_GENERIC_ERROR = "An error occurred.";
        public const string TEXT_CRASHLYTICS_ERROR = "An error occurred. Please try again later.";
        public const string TEXT_IMPORTANT="Warning";
        /// <summary>
        /// Lower-case, unlike the UserRoles member names, so comparing it with
        /// UserRoles.Employee.ToString() matches only when case is ignored; TEXT_MANAGER behaves
        /// the same way against UserRoles.Manager.
        /// </summary>
        public const string TEXT_EMPLOYEE = "employee";
        /// <summary>
        /// Differs from TIME_CARD_NOTE in both spelling and case, so the two are separate values,
        /// while TEXT_ADDHOURS_NOTE equals ADD_HOURS_NOTE only under a case-insensitive comparison.
        /// </summary>
        public const string TEXT_TIMECARD_NOTE = "TimeCardEntry";
        public const string TEXT_ADDHOURS_NOTE = "AddHoursNote";
        public const string TEXT_MANAGER = "manager";
        public const string TEXT_SAVE_FAILED = "Save failed. Please try again later.";
        /// <summary>
        /// Held as text rather than as a DateTime; its day and month are the same number, so
        /// parsing it under a month-first or a day-first culture gives the same result.
        /// </summary>
        public const string TEXT_DATE = "1/1/1900";
        /// <summary>
        /// The three prompts from here are worded as yes-or-no questions.
        /// </summary>
        public const string TEXT_DISCARD = "Your changes have not been saved. Are you sure you want to discard them?";
        public const string TEXT_UNSAVED_BACK = "Your unsaved changes will be lost if you go back. Are you sure?";
        public const string TEXT_UNSAVED_JOIN_USING_QRCODE = "If you go back, you will have to rescan a QR Code provided by an admin or manager to join using QR Code again. Continue?";
        /// <summary>
        /// APP_VALIDATION and APP_VALIDATION_TITLE form a message and title pair.
        /// </summary>
        public const string APP_VALIDATION = "Looks like you missed one or more required fields.";
        public const string APP_VALIDATION_TITLE = "Oops";
        public const string LOCATION_DENIED = "Unable to obtain GPS location. Please go to your device's location settings and ensure permission is granted to ZenlaNor.";
        /// <summary>
        /// Differs from LOCATION_DENIED by asking the user to click here, so its wording fits only
        /// where the text itself responds to a tap.
        /// </summary>
        public const string LOCATION_DENIED_WARN = "Unable to obtain GPS location. To record GPS, click here and ensure permission is granted to ZenlaNor in your device's location settings.";
        public const string LOCATION_DISABLED = "Unable to obtain GPS location. Please enable location services in your device settings.";
        public const string LOCATION_REQUEST = "ZenlaNor needs access to location for this operation.";
        public const string LOCATION_ERROR = "An error occurred while obtaining GPS location.";
        /// <summary>
        /// The 30-character limit exists here only as wording; the constant enforces nothing, so
        /// the text has to change together with whatever length check uses it. The same holds for
        /// every other length, range and minimum stated in the messages of this class.
        /// </summary>
        public const string DEPARTMENT_LENGTH_VALIDATION = "Department name should not exceed 30 characters.";
        public const string DEPARTMENT_WARNING = "Modifying a Department name can affect your timecard reporting filters. If this Department name is currently showing up on a timecard, you may need to edit those timecards to reflect the new Department name.";
        public const string JOB_REQUIRED = "Job name is required";
        public const string JOB_LENGTH_VALIDATION = "Job name should not exceed 30 characters.";
        public const string JOB_WARNING = "Modifying a Job name can affect your timecard reporting filters. If this Job name is currently showing up on a timecard, you may need to edit those timecards to reflect the new Job name.";
        public const string FIRST_NAME_LENGTH_VALIDATION = "First name should not exceed 30 characters.";
        public const string LAST_NAME_LENGTH_VALIDATION = "Last name should not exceed 30 characters.";
        public const string EmpNumberError = "Employee number already in use.";
        public const string VALID_EMAIL_ERROR = "Valid email address required.";
        /// <summary>
        /// Same text as TEXT_EMPLOYEE_SELECT, so the two compare equal.
        /// </summary>
        public const string EMPLOYEE_LIST_VALIDATION = "Please select an employee from the list.";
        public const string SAVE_SUCCESS = "Saved successfully.";
        public const string ARCHIVED_SUCCESS = "Archived successfully.";
        public const string DELETE_SUCCESS = "Deleted successfully.";
        public const string DELETE_FAILURE = "Unable to delete this item.";
        public const string ACTIVATE_SUCCESS = "Activated successfully.";
        public const string ACTIVATE_FAILURE = "Unable to activate this employee.";
        public const string DEACTIVATE_SUCCESS = "Deactivated successfully.";
        public const string DEACTIVATE_FAILURE = "Unable to deactivate this employee.";
        /// <summary>
        /// The delete, activate and deactivate prompts pair with the success and failure messages
        /// above for the same three actions.
        /// </summary>
        public const string DELETE_PROMPT = "Are you sure you want to delete this record?";
        public const string ACTIVATE_PROMPT = "Are you sure you want to activate this employee?";
        public const string DEACTIVATE_PROMPT = "Are you sure you want to deactivate this employee?";
        public const string EMAIL_SEND_SUCCESS = "Email sent successfully.";
        public const string EmailIDError = "Email/username already in use.";
        public const string SAVE_ERROR = "Unable to save information. If this problem persists, please contact SELLATIX support.";
        public const string PUNCH_SAVE_MSG = "Punch entry saved.";
        public const string USER_NAME_INVALID = "Username or password is invalid.";
        public const string EMAIL_REQUIRED = "Email is required.";
        public const string EMAIL_USERNAME_REQUIRED = "Email address or user name is required.";
        public const string PASSWORD_REQUIRED = "Password is required.";
        public const string COMPANY_REQUIRED = "Company name is required.";
        public const string CONTACT_NAME_REQUIRED = "Name is required.";
        /// <summary>
        /// The minimum of 4 characters is stated here as text only.
        /// </summary>
        public const string PASSWORD_MIN_LENGTH_REQUIRED = "Password must be at least 4 characters.";
        public const string CONTACT_EMPLOYER = "Please contact your employer to obtain your ZenlaNor information.";
        public const string SIGNON_SUCCESS = "Your company profile was successfully created. You can now add your employees or go online to view advanced company settings.";
        public const string EMAIL_EXIST = "The email address provided is already in use.";
        public const string EMAIL_USERNAME_EXIST = "The email address or user name provided is already in use.";
        public const string TIMEZONE_REQUIRED = "Please select timezone.";
        public const string EMPLOYEE_COUNT_REQUIRED = "Please select how many employees.";
        public const string PAYROLL_PROVIDER_REQUIRED = "Please select your payroll provider.";
        public const string HEAR_ABOUT_SELLATIX_REQUIRED = "Please tell us where you heard about ZenlaNor.";
        public const string INDUSTRY_REQUIRED = "Please tell us what industry you are in.";
        public const string WORK_TYPE_REQUIRED = "Please tell us how your employees work.";
        public const string PHONE_INVALID = "Phone number is invalid.";
        /// <summary>
        /// A .NET custom date format: MM and dd give a two-digit month and day with leading zeros,
        /// yyyy a four-digit year, and each / is replaced by the current culture's date separator
        /// when formatting.
        /// </summary>
        public const string DATE_FORMAT = "MM/dd/yyyy";
        /// <summary>
        /// hh is a 12-hour clock padded to two digits and tt the culture's AM/PM designator, so
        /// 9:05 in the morning formats as 09:05 AM under en-US; under a culture with an empty
        /// designator tt adds nothing.
        /// </summary>
        public const string TIME_FORMAT = "hh:mm tt";
        /// <summary>
        /// Uses a single h, so the hour is not padded: the same morning time gives 9:05 AM here but
        /// 09:05 AM through TIME_FORMAT, and the two time parts will not compare equal as strings.
        /// </summary>
        public const string DATE_TIME_FORMAT = "MM/dd/yyyy h:mm tt";
        public const string FEATURE_RESTRICTED = "Due to your account status, usage of this feature is disabled.";
        /// <summary>
        /// FIRST_PAY_PERIOD and the three TEXT_ constants after it are help sentences for the
        /// pay-period, rounding and week settings.
        /// </summary>
        public const string FIRST_PAY_PERIOD = "Specifies the start day for the first work period of the month.";
        public const string TEXT_PUNCH_ROUNDING = "Specifies how minutes will be rounded during punch in/out operations.";
        public const string TEXT_PAY_PERIOD_START_DATE = "Specifies the initial start date when the first work period will begin.";
        public const string TEXT_START_DATE_WEEK = "Specifies the first day of the business week.";
        public const string TEXT_FIRST_DAY_SECOND_PERIOD = "Specifies the start day for the second work period of the month.";
        public const string TEXT_CONTACT_SUCCESS = "Your request has been submitted. Our support team will reach out to you as soon as possible.";
        public const string TEXT_RATE_US = "Rate Us";
        public const string TEXT_RATE_US_QUE = "Want to rate us?";
        public const string TEXT_NOTNOW = "Not Now";
        public const string TEXT_NAME_REQUIRED = "Name is required";
        public const string TEXT_PHONE_REQUIRED = "Phone is required";
        public const string TEXT_VALID_PHONE = "Please enter a valid phone number";
        public const string TEXT_SUBJECT_REQUIRED = "Subject is required";
        public const string TEXT_DESCRIPTION_REQUIRED = "Description is required";
        public const string TEXT_ISSUE_TYPE_REQUIRED = "Please tell us how we may assist you.";
        /// <summary>
        /// Same value as MSG_REFRESH, so either constant yields an equal string wherever the value
        /// is compared.
        /// </summary>
        public const string TEXT_REFRESH_DASHBOARD = "RefreshDashboard";
        public const string TEXT_CONFIRM_REQUEST = "Please Confirm";
        public const string TEXT_CONFIRM = "Confirm";
        /// <summary>
        /// Built by concatenating constant strings, which the compiler joins into one literal; each
        /// \n\n leaves a blank line between the three paragraphs.
        /// </summary>
        public const string TEXT_GROUP_PUNCH_CONFIRM = "Confirm entering kiosk mode.\n\n" +
             "Kiosk punching allows multiple employees to rapidly punch in and out using this device.\n\n" +
             "Your admin password will be required to exit kiosk mode.";
        public const string TEXT_PERMISSION = "Permission";
        public const string TEXT_ACCESS_REMOVED = "Oops! It looks like your access to this item has been removed. If you think this is a mistake or need assistance, please contact your manager.";
        public const string TEXT_LOGOUT_CONFIRM = "Sign out of the app?";
        public const string TEXT_SETTINGS_FAILURE = "Unable to fetch account settings. Please try logging in again.";
        public const string TEXT_END_TIME_VALIDATION = "End time should be greater than start time.";
        public const string TEXT_NO_OPEN_MULTI_DAY = "Multi-day punch entries must have an end time.";
        public const string TEXT_WORKED_HOURS_VALIDATION = "Worked Hours is required.";
        public const string TEXT_EMPLOYEE_VALIDATION = "Please select Employee.";
        public const string TEXT_EMAIL_WARNING = "Please specify at least one recipient email address.";
        public const string TEXT_EMAIL_SEND_ERROR = "There was a problem sending the timecards. Please try again later.";
        public const string TIME_CARD_NOTE = "timecardnote";
        public const string ADD_HOURS_NOTE = "addhoursnote";
        public const string TEXT_DEPARTMENT_REQUIRED = "Department is required";
        public const string TEXT_JOB_REQUIRED = "Job is required";
        public const string TEXT_PROJECT_REQUIRED = "Project is required";
        public const string TEXT_CUSTOMER_REQUIRED = "Customer is required";
        public const string TEXT_TASK_REQUIRED = "Task is required";
        public const string TEXT_PUNCH_ERROR = "Unable to punch in at this time. If the problem persists, please contact ZenlaNor support.";
        /// <summary>
        /// Each message with a _CHECK suffix below carries the same meaning as the one before it,
        /// worded for checking in instead of punching.
        /// </summary>
        public const string TEXT_MOBILE_PUNCH_DISABLE = "Mobile punching is disabled. Please contact your administrator for more information.";
        public const string TEXT_MOBILE_PUNCH_DISABLE_CHECK = "Mobile check in is disabled. Please contact your administrator for more information.";
        public const string TEXT_LOCATION_ERROR = "You are not in your assigned location. Punching is disabled.";
        public const string TEXT_LOCATION_ERROR_CHECK = "You are not in your assigned location. Checking in is disabled.";
        public const string TEXT_LOCATION_WARNING = "You are not in your assigned location. You may punch; however, your manager will be notified.";
        public const string TEXT_LOCATION_WARNING_CHECK = "You are not in your assigned location. You may check in; however, your manager will be notified.";
        public const string TEXT_LOCATION_FAIL = "Unable to obtain GPS location.";
        public const string TEXT_LOCATION_FAIL_ERROR = "Unable to obtain GPS location. Punching is disabled.";
        public const string TEXT_LOCATION_FAIL_ERROR_CHECK = "Unable to obtain GPS location. Checking in is disabled.";
        public const string TEXT_PASSWORD_ERROR = "Please enter password.";
        public const string TEXT_EMP_NUMBER_ERROR = "Employee number is required.";
        public const string TEXT_EMP_NUMBER_NOT_FOUND = "The employee number was not found.";
        public const string TEXT_PASSWORD_INVALID_ERROR = "The password you entered is not a valid admin password.";
        public const string TEXT_PUNCH_UNABLE = "Unable to punch at this time. If the problem persists, please contact ZenlaNor support.";
        public const string TEXT_CHECK_UNABLE = "Unable to check in at this time. If the problem persists, please contact ZenlaNor support.";
        /// <summary>
        /// Differs from DROP_NOTIFY_LOCATION only by its Punch suffix; the two are distinct under
        /// equality, though the shorter value is a prefix of the longer one.
        /// </summary>
        public const string DROP_NOTIFY_LOCATION_PUNCH = "NotifyMsgLocationPunch";
        public const string TEXT_NO_EMPLOYEES = "No employees found.";
        public const string TEXT_NO_TIME_SINGLE = "Enter a valid end time.";
        public const string TEXT_MUST_HAVE_EMPLOYEE_TO_ADD_HOURS = "You must have at least one employee to add hours.";
        public const string TEXT_MANAGER_EMAIL_ALREADY_EXIST = "Manager email is already used.";
        public const string FIRST_NAME_REQUIRED = "First name is required";
        public const string LAST_NAME_REQUIRED = "Last name is required";
        public const string TEXT_EMAIL_SENT = "Email invitation sent successfully.";
        public const string TEXT_INVITE_ADMIN = "Invitation for Admininstrator";
        public const string TEXT_INVITATION = "Invitation";
        public const string DEPT_REQUIRED = "Department name is required";
        public const string EMPLOYEE_NUMBER_REQUIRED = "Employee number is required";
        /// <summary>
        /// The bounds exist only in this text, like the length limits above.
        /// </summary>
        public const string PAYRATE_RANGE_VALIDATION_MESSAGE = "Pay Rate Must Be > 0 and < 9999.99";
        public const string TEXT_EMPLOYEE_SELECT = "Please select an employee from the list.";
        public const string TEXT_PTO_APPROVED = "PTO request is now approved and timecard has been created for employee.";
        public const string TEXT_PTO_DENIED = "PTO request has been denied.";
        /// <summary>
        /// Identifier values, not display text; the employee and manager variants differ only in
        /// their last word.
        /// </summary>
        public const string PTO_IN_NOTE_EMP = "PTONoteEmployee";
        public const string PTO_IN_NOTE_MAN = "PTONoteManager";
        public const string TEXT_PTO_TYPE_SELECT = "Please select PTO type from the list.";
        public const string TEXT_PTO_CONFIRMATION = "PTO has been submitted for review";
        public const string TEXT_PTO_UNDO = "Warning! If you unapproved this PTO request, you will have to manually delete the PTO hours from the time cards.";
        public const string TEXT_PTO_REQ = "Request PTO";
        public const string TEXT_PTO_UPDATE = "Update PTO";
        /// <summary>
        /// The 0 to 24 range here and the above-zero rule in the next message are wording only.
        /// </summary>
        public const string TEXT_HOURS_PER_DAY_RANGE = "Hours per day must be between 0 and 24.";
        public const string TEXT_HOURS_PTO_REQUIREMENT = "Total Hours requested must be greater than '0'.";
        public const string TEXT_PUNCH_MAP = "Punch Map";
        public const string TEXT_PUNCH_MAP_ERROR = "There was a problem loading the map. Please try again later.";
        /// <summary>
        /// The DROP_ values and EMPLOYEE_PUNCH_MAP are identifiers rather than display text;
        /// several contain spaces, so they have to be reproduced exactly, spaces and case included.
        /// </summary>
        public const string DROP_ITEM = "DropDown Item";
        public const string DROP_DASHBOARD = "DashboardItem";
        public const string DROP_PTO = "DropDown pto Item";
        public const string DROP_PUNCH_IN_NOTE = "PunchInNote";
        public const string DROP_ALL_PUNCH_MAP = "DataAllPunch";
        public const string DROP_BACK_PTO = "GOBackNotificationFromPTO";
        public const string DROP_NOTIFY_LOCATION = "NotifyMsgLocation";
        public const string DROP_PROJECT_COSTING_ITEM = "DropDown ProjectCosting Item";
        public const string EMPLOYEE_PUNCH_MAP= "EmplyeePunchMap";
        public const string TEXT_MORE = "More";
        public const string TEXT_LESS = "Less";
        public const string TEXT_DURATION_VALIDATION = "Enter valid hours value.";
        
        /// <summary>
        /// Equal to TEXT_REFRESH_DASHBOARD.
        /// </summary>
        public const string MSG_REFRESH = "RefreshDashboard";

        /// <summary>
        /// TEXT_SIGNUP_REASON_ABBR is a shortened title-case form of this question.
        /// </summary>
        public const string TEXT_SIGNUP_REASON = "What is the main problem you are trying to solve using ZenlaNor?";
        public const string TEXT_SIGNUP_REASON_ABBR = "What Is The Main Problem You Are Trying To Solve?";
        public const string TEXT_SIGNUP_REASON_TITLE = "Sign-Up Reason";
        public const string SIGNUP_REASON_LENGTH_VALIDATION = "Sign-up reason should not exceed 1000 characters.";
        public const string SIGNUP_REASON_REQUIRED = "Sign-up reason is required.";

        public const string CONVERSATION_SUBJECT_REQUIRED = "Subject is required.";
        public const string CONVERSATION_SUBJECT_LENGTH_VALIDATION = "Subject should not exceed 150 characters.";
        public const string CONVERSATION_SELECT_USERS_VALIDATION = "Please select at least one participant.";

        public const string TEXT_APP_SUBSET_TITLE = "More features at ZenlaNor.com!";
        public const string TEXT_APP_SUBSET_MESSAGE = "Visit our website at ZenlaNor.com for even more features.\n\nWe are constantly adding new features to our app to make it more useful!";
        public const string TEXT_GOTOSITE = "Go To Site";
        public const int GPS_BREADCRUMB_NOTIFICATION_ID = 10000;
        /// <summary>
        /// The channel id is an identifier string, while the name and description after it are
        /// display sentences; changing one does not affect the others.
        /// </summary>
        public const string NOTIFICATION_CHANNEL_ID= "SELLATIX_BREADCRUMBS_NOTIFICATION";
        public const string NOTIFICATION_CHANNEL_NAME = "ZenlaNor GPS Tracking";
        public const string NOTIFICATION_CHANNEL_DESCRIPTION = "ZenlaNor will notify you when GPS tracking is running.";
        public const string GPS_TRACKING_NOTIFICATION_TITLE = "Punched In";
        public const string GPS_TRACKING_NOTIFICATION_TEXT = "GPS tracking enabled";
        public const string LOCATION_TRACKING_NOT_STARTED = "Punched In, but unable to start GPS Tracking. Please go to your device's location settings and ensure permission is granted to ZenlaNor and re-open app.";

        public const string TEXT_UPGRADE_TITLE = "Thank you for using the free version of ZenlaNor";
        /// <summary>
        /// Both upgrade messages state the same two-employee limit and differ only in their last
        /// sentence: this one points to the website to upgrade, the next tells the reader to
        /// contact the administrator.
        /// </summary>
        public const string TEXT_UPGRADE_MESSAGE = "The free version allows adding up to 2 employees free of charge. To add additional employees, visit ZenlaNor.com to upgrade to the paid plan.";
        public const string TEXT_UPGRADE_MESSAGE_MANAGERS = "The free version allows adding up to 2 employees free of charge. To add additional employees, please contact the administrator to upgrade to the paid plan.";

        /// <summary>
        /// The four approval messages cover approve and un-approve, each for one item and for all
        /// items.
        /// </summary>
        public const string TEXT_APPROVED_SUCCESS= "Approved successfully.";
        public const string TEXT_UNAPPROVED_SUCCESS= "Un-Approved successfully.";
        public const string TEXT_APPROVED_ALL_SUCCESS= "Approved all successfully.";
        public const string TEXT_UNAPPROVED_ALL_SUCCESS= "Un-Approved all successfully.";

        public const string TEXT_DISCLOSURE_TITLE = "Use your location";
        public const string TEXT_DISCLOSURE_DESCRIPTION = "ZenlaNor provides an optional GPS location feature to record punch locations, confirm Geo Locations (jobs sites) and routes traveled (breadcrumbs). Your employer can view location information to best coordinate daily activities.";
        public const string TEXT_DISCLOSURE_EXPLANATION = "GPS Tracking will only be enabled while you are zenlanor.";

 
        public const string TEXT_DELETE_ATTACHMENT_CONFIRM = "This attachment has already been uploaded. Are you sure you want to delete it?";

        /// <summary>
        /// The extensions listed here are wording only; this constant does not filter any file.
        /// </summary>
        public const string TEXT_INVALID_FILE_TYPE = "One of more files rejected. Invalid file type. (Valid types include .jpg, .jpeg, .png, .gif, .svg, and .tiff)";

        // NPS Dialog
        public const string NPS_RATING_TEXT = "On a scale of 0 to 10, how likely are you to recommend ZenlaNor to a friend or colleague?";
        /// <summary>
        /// Follow-up question paired with NPS_RATING_TEXT; its own text marks the answer as
        /// optional.
        /// </summary>
        public const string NPS_FOLLOW_UP_QUESTION_TEXT = "Why did you choose the rating above? (optional)";

        // Dropdown option 3 items (More..)
        public const string MORE_PTO_OPTIONS_TITLE_TEXT = "More PTO options on browser";
        public const string VIEW_PTO_CALENDAR_ON_BROWSER_TEXT = "View PTO Calendar";
        public const string RENEW_PTO_ON_BROWSER_TEXT = "Renew PTO";
        public const string ADD_HOLIDAYS_ON_BROWSER_TEXT = "Add Holidays";
        public const string ENABLE_JOB_COSTING_ON_BROWSER_TEXT = "Enable Job & Costing on browser";
        public const string ADD_MILEAGE_MORE_ON_BROWSER_TEXT = "Add mileage & more on browser";
        public const string MORE_SCHEDULE_OPTIONS_TITLE_TEXT = "More Schedule options on browser";
        public const string CREATE_SHIFTS_ON_BROWSER_TEXT = "Create Shifts";
        public const string BUILD_SCHEDULE_ON_BROWSER_TEXT = "Build Schedule";
        public const string MORE_BREAKS_OPTIONS_ON_BROWSER_TEXT = "More breaks options on browser";
        public const string UPDATE_BILLING_INFO_ON_BROWSER_TEXT = "Update billing info on browser";
        public const string CREATE_EMPLOYEE_GROUPS_ON_BROWSER_TEXT = "Create employee groups on browser";

        // keys for localized strings
        public const string HAVE_AN_ACCOUNT = "HAVE_AN_ACCOUNT";
        /// <summary>
        /// Each key's value is the same as its constant name, so renaming a constant leaves the key
        /// unchanged, while editing a value breaks the match with any localized entry stored under
        /// the old key.
        /// </summary>
        public const string JOIN_AS_EMPLOYEE = "JOIN_AS_EMPLOYEE";
        public const string LOGIN = "LOGIN";
        public const string SETUP_MY_BUSINESS = "SETUP_MY_BUSINESS";
        public const string TOGGLE_LANGUAGE = "TOGGLE_LANGUAGE";
        public const string WELCOME = "WELCOME";
        public const string NEED_TO_KNOW_MORE = "NEED_TO_KNOW_MORE";
        public const string IM_AN_EMPLOYEE = "IM_AN_EMPLOYEE";
        public const string USE_ZENLANOR = "USE_ZENLANOR";
        public const string SETTING_UP_BUSINESS = "SETTING_UP_BUSINESS";
        public const string WANT_TO_USE_ZENLANOR = "WANT_TO_USE_ZENLANOR";
        public const string SETUP_NOW = "SETUP_NOW";
        public const string REQUEST_DEMO = "REQUEST_DEMO";

        // Supported cultures
        public const string ENGLISH = "en";
        /// <summary>
        /// Neutral culture names that CultureInfo accepts; a regional culture such as es-MX has the
        /// neutral es culture as its parent.
        /// </summary>
        public const string SPANISH = "es";

        // Partner names
        public const string PAYROLL_CUSTOMERS = "Payroll Customers";

        public const string PAYROLL_MANAGE_EMP_WEB = "Employees cannot be updated/edited here. Please visit our website to onboard and manage employees.";
    }
} 
