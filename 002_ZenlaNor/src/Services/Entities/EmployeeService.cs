/*
 * Wraps the employee endpoints of the remote API and registers itself with DependencyService as
 * the IEmployee implementation. The constructor gets the config fetcher from DependencyService and
 * starts Initialize, which looks up each endpoint's relative path by key and stores it in a field.
 * The private path properties add BaseUrl in front of those fields each time they are read. Each
 * request method posts an anonymous object that carries Global.DeviceInfoJson and unwraps an
 * APIResponse from the reply. The request methods never throw: a failed call, a false Success flag
 * or a caught exception ends as null or false, and exceptions are reported to App Center Crashes.
 */
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using ZenlaNor.Api;
using ZenlaNor.Helpers;
using ZenlaNor.Interfaces;
using ZenlaNor.Models.Entities;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

[assembly: Xamarin.Forms.Dependency(typeof(ZenlaNor.Services.Entities.EmployeeService))]

namespace ZenlaNor.Services.Entities
{
    /// <summary>
    /// BaseApi supplies BaseUrl, GetClient and the raw-content helpers GetValueFromResponseSuccess
    /// and GetValuefromResponse that every method below relies on.
    /// </summary>
    public class EmployeeService : BaseApi, IEmployee
    {

        /// <summary>
        /// Resolved once in the constructor and read only by GetConfigAsync.
        /// </summary>
        private readonly IConfigFetcher _configFetcher;

        /// <summary>
        /// Relative endpoint paths as the config fetcher returns them. Each stays null until its
        /// own GetAsync call in GetConfigAsync completes, and the fields are assigned one after
        /// another in the order listed there.
        /// </summary>
        private string _getAllEmployeesPath;
        private string _getEmployeeByIdPath;
        private string _saveEmployeePath;
        private string _getEmployeeByNumber;
        private string _checkEmployeeNumberPath;
        private string _checkEmployeeEmailPath;
        private string _setEmployeeActivePath;
        private string _setEmployeeInactivePath;

        /// <summary>
        /// Computed on every read rather than cached, so each request uses the current BaseUrl and
        /// field. If a field is still null, string concatenation treats it as empty and the
        /// property yields BaseUrl alone.
        /// </summary>
        private string GetAllEmployeesPath => BaseUrl + _getAllEmployeesPath;
        private string GetEmployeeByIdPath => BaseUrl + _getEmployeeByIdPath;
        private string SaveEmployeePath => BaseUrl + _saveEmployeePath;
        private string CheckEmployeeEmailPath => BaseUrl + _checkEmployeeEmailPath;
        private string CheckEmployeeNumberPath => BaseUrl + _checkEmployeeNumberPath;
        private string GetEmployeeByNumberPath => BaseUrl + _getEmployeeByNumber;
        private string SetEmployeeActivePath => BaseUrl + _setEmployeeActivePath;
        private string SetEmployeeInactivePath => BaseUrl + _setEmployeeInactivePath;
        /// <summary>
        /// Initialize is started without await, so the constructor returns before any path is known
        /// and the fields fill in as the fetches finish. Code that needs the paths set can await
        /// Initialize itself.
        /// </summary>
        public EmployeeService()
        {
            _configFetcher = DependencyService.Get<IConfigFetcher>();
            Initialize();
        }


        /// <summary>
        /// Public so callers can await the configuration load. Every call repeats all eight fetches
        /// and overwrites the fields.
        /// </summary>
        public async Task Initialize()
        {
            await GetConfigAsync();
        }


        /// <summary>
        /// The fetches are awaited one at a time in a fixed order, so a slow lookup delays every
        /// field after it. If a GetAsync call throws, the later fields keep their previous values
        /// and the exception surfaces through the Task that Initialize returns.
        /// </summary>
        private async Task GetConfigAsync()
        {
            _getAllEmployeesPath = await _configFetcher.GetAsync("GetAllEmployees");
            _getEmployeeByIdPath = await _configFetcher.GetAsync("GetEmployeeById");
            _saveEmployeePath = await _configFetcher.GetAsync("SaveEmployee");
            _getEmployeeByNumber = await _configFetcher.GetAsync("GetEmployeeByNumber");
            _checkEmployeeNumberPath = await _configFetcher.GetAsync("CheckEmployeeNumberExists");
            _checkEmployeeEmailPath = await _configFetcher.GetAsync("CheckEmployeeEmailExists");
            _setEmployeeActivePath = await _configFetcher.GetAsync("SetEmployeeActive");
            _setEmployeeInactivePath = await _configFetcher.GetAsync("SetEmployeeInActive");
        }

        /// <summary>
        /// Posts the account credentials, the manager scope and both flags, and returns the
        /// Employees payload. The method returns null when the call is not a remote success, when
        /// Success is false, or after a caught exception, so null alone does not tell a failure
        /// apart from a missing payload.
        /// </summary>
        public async Task<Employees> GetAllEmployeesAsync(long accountID,
                                                          string accountKey,
                                                          long managerID,
                                                          bool showDeleted,
                                                          bool isRequestFromDashboard)
        {
            try
            {
                // The property names of the anonymous object are the keys the client serializes
                // into the request body, so renaming one changes what the server receives.
                // DeviceInfo comes from Global on every call.
                var response = await GetClient().PostAsync<APIResponse<Employees>>(GetAllEmployeesPath,
                                                                                    new
                                                                                    {
                                                                                        AccountID = accountID,
                                                                                        AccountKey = accountKey,
                                                                                        ManagerID = managerID,
                                                                                        ShowDeleted = showDeleted,
                                                                                        DeviceInfo = Global.DeviceInfoJson,
                                                                                        IsRequestFromDashboard = isRequestFromDashboard
                                                                                    });

                // When IsRemoteSuccess is false, the body is not inspected at all and the method
                // returns null.
                if (response.IsRemoteSuccess)
                {
                    // With a deserialized Value, the envelope's Success flag decides: true returns
                    // Data as it is, which may itself be null, and false returns null.
                    if (response.Value != null)
                    {
                        return response.Value.Success ? response.Value.Data : null;
                    }
                    // When Value is null, the raw Content goes to the BaseApi helper
                    // GetValueFromResponseSuccess, and its result chooses between
                    // response.Value.Data and null.
                    return GetValueFromResponseSuccess(response.Content) ? response.Value.Data : null;
                }
                return null;

            }
            catch (Exception ex)
            {
                // Any exception from the client call or from reading the response is reported to
                // App Center and swallowed. Control then falls through to the final return null.
                Crashes.TrackError(ex);
            }
            return null;
        }

        /// <summary>
        /// Fetches one employee by ID. The current user's email, role and support ID are sent
        /// alongside the account scope and the manager ID. The null cases are the same as in
        /// GetAllEmployeesAsync.
        /// </summary>
        public async Task<Employee> GetEmployeeByIdAsync(long accountID,
                                                          string accountKey,
                                                          long managerID,
                                                          long employeeID,
                                                          string currentUserEmailAddress,
                                                          SELLATIXRole currentUserRole,
                                                          long currentUserSupportId)
        {
            try
            {
                // CurrentUserRole is sent as the SELLATIXRole value, in whatever form the client's JSON
                // serializer gives enums.
                var response = await GetClient().PostAsync<APIResponse<Employee>>(GetEmployeeByIdPath,
                                                                                  new
                                                                                  {
                                                                                      CurrentUserEmailAddress = currentUserEmailAddress,
                                                                                      CurrentUserRole = currentUserRole,
                                                                                      CurrentUserSupportID = currentUserSupportId,
                                                                                      AccountID = accountID,
                                                                                      AccountKey = accountKey,
                                                                                      ManagerID = managerID,
                                                                                      EmployeeID = employeeID,
                                                                                      DeviceInfo = Global.DeviceInfoJson
                                                                                  });

                if (response.IsRemoteSuccess)
                {
                    if (response.Value != null)
                    {
                        return response.Value.Success ? response.Value.Data : null;
                    }
                    return GetValueFromResponseSuccess(response.Content) ? response.Value.Data : null;
                }
                return null;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            return null;
        }

        /// <summary>
        /// Asks the server whether an email address is already in use. The employee ID is passed as
        /// a string, unlike the long IDs in the other methods. A false result covers both a "no"
        /// from the server and any failure, including a caught exception.
        /// </summary>
        public async Task<bool> CheckEmployeeEmailExist(string employeeid, string employeeEmail)
        {

            try
            {
                var response = await GetClient().PostAsync<APIResponse<bool>>(CheckEmployeeEmailPath, new
                {
                    DeviceInfo = Global.DeviceInfoJson,
                    EmployeeID = employeeid,
                    EmployeeEmail = employeeEmail
                });

                if (response.IsRemoteSuccess)
                {
                    if (response.Value != null)
                    {
                        // Success ? Data : Success works out to Success && Data. Success true with
                        // Data true gives true, Success true with Data false gives false, and
                        // Success false gives false whatever Data holds.
                        return response.Value.Success ? response.Value.Data : response.Value.Success;
                    }
                    // Without a deserialized Value, the raw Content is read twice through BaseApi
                    // helpers. The first read gets the success flag, and only if that is true does
                    // GetValuefromResponse supply the boolean answer.
                    var success = GetValueFromResponseSuccess(response.Content);
                    return success ? GetValuefromResponse(response.Content) : success;
                }
                return false;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                // The catch block returns false itself, so this method needs no return statement
                // after the try.
                return false;
            }
        }

        /// <summary>
        /// Follows the same flow as CheckEmployeeEmailExist. The difference is that the account ID
        /// is sent together with the employee number and the employee ID, both of which are
        /// strings.
        /// </summary>
        public async Task<bool> CheckEmployeeNumberExist(long accountId, string employeeid, string employeenumber)
        {

            try
            {
                var response = await GetClient().PostAsync<APIResponse<bool>>(CheckEmployeeNumberPath, new
                {
                    EmployeeNumber = employeenumber,
                    EmployeeID = employeeid,
                    AccountId = accountId,
                    DeviceInfo = Global.DeviceInfoJson
                });

                if (response.IsRemoteSuccess)
                {
                    if (response.Value != null)
                    {
                        // Same reduction as in the email check: the result is true only when both
                        // Success and Data are true.
                        return response.Value.Success ? response.Value.Data : response.Value.Success;
                    }
                    var success = GetValueFromResponseSuccess(response.Content);
                    return success ? GetValuefromResponse(response.Content) : success;
                }
                return false;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                return false;
            }
        }

        /// <summary>
        /// The full save. Besides identity and invite fields, it sends pay rates, overtime and
        /// break settings, mobile and GPS rules, the four PTO blocks with their override flags, the
        /// AllowPersonalEdit flag and the unlinking data. RequesterEmailAddress is read from
        /// SettingHelper.SessionData when the call is made; if SessionData is null, the resulting
        /// exception is caught and the method returns false.
        /// </summary>
        public async Task<bool> SaveEmployeeAsync(long accountId,
                                                  string accountKey,
                                                  Employee item,
                                                  long employeeID,
                                                  long managerID,
                                                  long additionalAdminID,
                                                  string userName,
                                                  bool shouldSendEmailInvite,
                                                  bool shouldSendTextInvite,
                                                  bool allowPersonalEdit,
                                                  bool isUnlinking,
                                                  string unlinkingFromUsername)
        {
            try
            {
                // Values taken from item go out under fld-prefixed keys, while request context
                // uses plain keys. The employeeID parameter and item.EmployeeID are both sent, as
                // EmployeeID and fldEmployeeID, so the two can differ. fldMobileZipCode is always
                // sent as true, whatever item holds.
                var response = await GetClient().PostAsync<APIResponse<bool>>(SaveEmployeePath, new
                {
                    AccountID = accountId,
                    AccountKey = accountKey,
                    EmployeeID = employeeID,
                    ManagerID = managerID,
                    AdditionalAdminID = additionalAdminID,
                    UserName = userName,
                    fldEmployeeID = item.EmployeeID,
                    fldEmployeenumber = item.EmployeeNumber,
                    fldEmployeeLastName = item.LastName,
                    fldEmployeeFirstName = item.FirstName,
                    fldEmailAddress = item.EmailAddress,
                    fldPassword = item.Password,
                    fldLocalGMT = item.LocalGMT,
                    fldEmployeeDepartmentTransfering = item.EmployeeDepartmentTransfering,
                    fldAllowJobSelection = item.AllowJobSelection,
                    fldDefaultDepartmentID = item.DefaultDepartmentID,
                    fldManagerPID = item.ManagerID,
                    fldMobilePhoneNumber = item.MobilePhoneNumber,
                    fldMobileZipCode = true,
                    fldMobilePunchRule = item.MobilePunchRule,
                    fldGPSTracking = item.GPSTracking,
                    fldPunchNotes = item.PunchNotes,
                    fldOvertime1After = item.EmployeeOvertime1After,
                    fldEmployeeAutoDeductBreak = item.EmployeeAutoDeductBreak,
                    fldEmployeeBreakDuration = item.EmployeeBreakDuration,
                    fldOverrideJobCosting = item.OverrideJobCosting,
                    fldOverrideAdditionalOptions = item.OverrideAdditionalOptions,
                    fldOverrideMobileRules = item.OverrideMobileRules,
                    fldOverridePunchMessages = item.OverridePunchMessages,
                    fldOverrideOvertimeAndBreaks = item.OverrideOvertimeAndBreaks,
                    ShouldSendEmailInvite = shouldSendEmailInvite,
                    ShouldSendTextInvite = shouldSendTextInvite,
                    DeviceInfo = Global.DeviceInfoJson,
                    AllowPersonalEdit = allowPersonalEdit,
                    RequesterEmailAddress = SettingHelper.SessionData.Email,
                    IsUnlinking = isUnlinking,
                    UnlinkingFromUsername = unlinkingFromUsername,

                    fldVacationMode = item.VacationMode,
                    fldVacationValue = item.VacationValue,
                    fldVacationStartDate = item.VacationStartDate,
                    fldVacationEndDate = item.VacationEndDate,
                    fldVacationStartHours = item.VacationStartHours,
                    fldVacationMaxHoursPerYear = item.VacationMaxHoursPerYear,

                    fldHolidayMode = item.HolidayMode,
                    fldHolidayValue = item.HolidayValue,
                    fldHolidayStartDate = item.HolidayStartDate,
                    fldHolidayEndDate = item.HolidayEndDate,
                    fldHolidayStartHours = item.HolidayStartHours,
                    fldHolidayMaxHoursPerYear = item.HolidayMaxHoursPerYear,

                    fldSickMode = item.SickMode,
                    fldSickValue = item.SickValue,
                    fldSickStartDate = item.SickStartDate,
                    fldSickEndDate = item.SickEndDate,
                    fldSickStartHours = item.SickStartHours,
                    fldSickMaxHoursPerYear = item.SickMaxHoursPerYear,

                    fldPersonalMode = item.PersonalMode,
                    fldPersonalValue = item.PersonalValue,
                    fldPersonalStartDate = item.PersonalStartDate,
                    fldPersonalEndDate = item.PersonalEndDate,
                    fldPersonalStartHours = item.PersonalStartHours,
                    fldPersonalMaxHoursPerYear = item.PersonalMaxHoursPerYear,

                    fldOverrideVacationPTO = item.OverrideVacationPTO,
                    fldOverrideHolidayPTO = item.OverrideHolidayPTO,
                    fldOverrideSickPTO = item.OverrideSickPTO,
                    fldOverridePersonalPTO = item.OverridePersonalPTO,


                    fldRegularPayRate = item.RegularPayRate,
                    fldOvertime1PayRate = item.Overtime1PayRate,
                    fldOvertime2PayRate = item.Overtime2PayRate,
                    fldOvertime3PayRate = item.Overtime3PayRate,
                    fldVacationPayRate = item.VacationPayRate,
                    fldHolidayPayRate = item.HolidayPayRate,
                    fldSickPayRate = item.SickPayRate,
                    fldPersonalPayRate = item.PersonalPayRate,
                });

                // When Value is present, Success false gives false and Success true gives Data,
                // the same reduction used in the existence checks.
                if (response.IsRemoteSuccess)
                {
                    if (response.Value != null)
                    {
                        return response.Value.Success ? response.Value.Data : response.Value.Success;
                    }
                    // In the Content fallback only the success flag is read and Data is never
                    // consulted, so a successful body returns true.
                    return GetValueFromResponseSuccess(response.Content);
                }
                // A call that is not a remote success returns false with no further reading of the
                // response.
                return false;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                return false;
            }
        }
        /// <summary>
        /// The short save overload. It sends only identity, contact, manager, department,
        /// job-selection and invite fields plus the requester email, with none of the pay, PTO,
        /// mobile-rule, personal-edit or unlinking keys. Its results follow the same rules as the
        /// full overload.
        /// </summary>
        public async Task<bool> SaveEmployeeAsync(long accountId,
                                                  string accountKey,
                                                  Employee item,
                                                  long employeeID,
                                                  long managerID,
                                                  long additionalAdminID,
                                                  string userName,
                                                  bool shouldSendEmailInvite,
                                                  bool shouldSendTextInvite)
        {
            try
            {
                // This overload uses the same SaveEmployee path and the same plain and fld key
                // naming as the full overload, so both share one server endpoint.
                var response = await GetClient().PostAsync<APIResponse<bool>>(SaveEmployeePath, new
                {
                    AccountID = accountId,
                    AccountKey = accountKey,
                    EmployeeID = employeeID,
                    ManagerID = managerID,
                    AdditionalAdminID = additionalAdminID,
                    UserName = userName,
                    fldEmployeeID = item.EmployeeID,
                    fldEmployeenumber = item.EmployeeNumber,
                    fldEmployeeLastName = item.LastName,
                    fldEmployeeFirstName = item.FirstName,
                    fldEmailAddress = item.EmailAddress,
                    fldPassword = item.Password,
                    fldLocalGMT = item.LocalGMT,
                    fldManagerPID = item.ManagerID,
                    fldMobilePhoneNumber = item.MobilePhoneNumber,
                    fldDefaultDepartmentID = item.DefaultDepartmentID,
                    fldEmployeeDepartmentTransfering = item.EmployeeDepartmentTransfering,
                    fldAllowJobSelection = item.AllowJobSelection,
                    ShouldSendEmailInvite = shouldSendEmailInvite,
                    ShouldSendTextInvite = shouldSendTextInvite,
                    DeviceInfo = Global.DeviceInfoJson,
                    RequesterEmailAddress = SettingHelper.SessionData.Email
                });

                if (response.IsRemoteSuccess)
                {
                    if (response.Value != null)
                    {
                        return response.Value.Success ? response.Value.Data : response.Value.Success;
                    }
                    return GetValueFromResponseSuccess(response.Content);
                }
                return false;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                return false;
            }
        }

        /// <summary>
        /// Posts to the same SaveEmployee path as the two overloads, with NewEmployeeFromInvite
        /// always set to true. Unlike those overloads, it sends no RequesterEmailAddress, so it
        /// does not read SettingHelper.SessionData.
        /// </summary>
        public async Task<bool> SaveNewEmployeeFromInviteAsync(long accountId,
                                                  string accountKey,
                                                  Employee item,
                                                  long employeeID,
                                                  long managerID,
                                                  long additionalAdminID,
                                                  string userName,
                                                  bool shouldSendEmailInvite,
                                                  bool shouldSendTextInvite,
                                                  AccountInviteInfo accountInviteInfo)
        {
            try
            {
                // accountInviteInfo is serialized by Newtonsoft on its own, so the server receives
                // it as a JSON string inside the body rather than as a nested object. A null
                // accountInviteInfo serializes to the text null.
                var response = await GetClient().PostAsync<APIResponse<bool>>(SaveEmployeePath, new
                {
                    AccountID = accountId,
                    AccountKey = accountKey,
                    EmployeeID = employeeID,
                    ManagerID = managerID,
                    AdditionalAdminID = additionalAdminID,
                    UserName = userName,
                    fldEmployeeID = item.EmployeeID,
                    fldEmployeenumber = item.EmployeeNumber,
                    fldEmployeeLastName = item.LastName,
                    fldEmployeeFirstName = item.FirstName,
                    fldEmailAddress = item.EmailAddress,
                    fldPassword = item.Password,
                    fldLocalGMT = item.LocalGMT,
                    fldManagerPID = item.ManagerID,
                    fldMobilePhoneNumber = item.MobilePhoneNumber,
                    fldDefaultDepartmentID = item.DefaultDepartmentID,
                    fldEmployeeDepartmentTransfering = item.EmployeeDepartmentTransfering,
                    fldAllowJobSelection = item.AllowJobSelection,
                    ShouldSendEmailInvite = shouldSendEmailInvite,
                    ShouldSendTextInvite = shouldSendTextInvite,
                    DeviceInfo = Global.DeviceInfoJson,
                    NewEmployeeFromInvite = true,
                    AccountInviteInfoJSON = JsonConvert.SerializeObject(accountInviteInfo)
                });

                if (response.IsRemoteSuccess)
                {
                    if (response.Value != null)
                    {
                        return response.Value.Success ? response.Value.Data : response.Value.Success;
                    }
                    // In the Content fallback the success flag alone is the result, as in the save
                    // overloads.
                    return GetValueFromResponseSuccess(response.Content);
                }
                return false;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                return false;
            }
        }

        /// <summary>
        /// Looks up an employee by account and employee number. The number is passed as a string,
        /// so a value such as "007" is sent with its leading zeros. The null cases match
        /// GetEmployeeByIdAsync.
        /// </summary>
        public async Task<Employee> GetEmployeeByNumber(long accountId, string accountKey, string employeenumber)
        {
            try
            {
                var response = await GetClient().PostAsync<APIResponse<Employee>>(GetEmployeeByNumberPath,
                                                                                  new
                                                                                  {
                                                                                      AccountID = accountId,
                                                                                      AccountKey = accountKey,
                                                                                      EmployeeNumber = employeenumber,
                                                                                      DeviceInfo = Global.DeviceInfoJson
                                                                                  });

                if (response.IsRemoteSuccess)
                {
                    if (response.Value != null)
                    {
                        // Success true returns the Employee from Data, and Success false returns
                        // null.
                        return response.Value.Success ? response.Value.Data : null;
                    }
                    return GetValueFromResponseSuccess(response.Content) ? response.Value.Data : null;
                }
                return null;

            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            return null;

        }

        /// <summary>
        /// Asks the server to set an employee active and returns the Employee the server sends
        /// back, or null. The employee name, manager ID, additional admin ID and user name are sent
        /// along with the employee ID.
        /// </summary>
        public async Task<Employee> SetEmployeeActiveAsync(long accountID,
                                                           string accountKey,
                                                           long employeeId,
                                                           string employeeName,
                                                           long managerID,
                                                           long additionalAdminID,
                                                           string userName)
        {
            try
            {
                var response = await GetClient().PostAsync<APIResponse<Employee>>(SetEmployeeActivePath,
                                                                                  new
                                                                                  {
                                                                                      AccountID = accountID,
                                                                                      AccountKey = accountKey,
                                                                                      EmployeeID = employeeId,
                                                                                      ManagerID = managerID,
                                                                                      AdditionalAdminID = additionalAdminID,
                                                                                      UserName = userName,
                                                                                      EmployeeName = employeeName,
                                                                                      DeviceInfo = Global.DeviceInfoJson
                                                                                  });

                // A null return covers a failed call, a false Success flag and a caught exception
                // alike, so it does not show whether the state changed on the server.
                if (response.IsRemoteSuccess)
                {
                    if (response.Value != null)
                    {
                        return response.Value.Success ? response.Value.Data : null;
                    }
                    return GetValueFromResponseSuccess(response.Content) ? response.Value.Data : null;
                }
                return null;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            // Reached only after a caught exception, because every path inside the try returns.
            return null;

        }

        /// <summary>
        /// Builds the same body as SetEmployeeActiveAsync and differs only in posting to the
        /// SetEmployeeInactive path. It returns the Employee from Data, or null in the same cases.
        /// </summary>
        public async Task<Employee> SetEmployeeInactiveAsync(long accountID,
                                                           string accountKey,
                                                           long employeeId,
                                                           string employeeName,
                                                           long managerID,
                                                           long additionalAdminID,
                                                           string userName)
        {
            try
            {
                var response = await GetClient().PostAsync<APIResponse<Employee>>(SetEmployeeInactivePath,
                                                                                  new
                                                                                  {
                                                                                      AccountID = accountID,
                                                                                      AccountKey = accountKey,
                                                                                      EmployeeID = employeeId,
                                                                                      ManagerID = managerID,
                                                                                      AdditionalAdminID = additionalAdminID,
                                                                                      UserName = userName,
                                                                                      EmployeeName = employeeName,
                                                                                      DeviceInfo = Global.DeviceInfoJson
                                                                                  });

                if (response.IsRemoteSuccess)
                {
                    if (response.Value != null)
                    {
                        return response.Value.Success ? response.Value.Data : null;
                    }
                    return GetValueFromResponseSuccess(response.Content) ? response.Value.Data : null;
                }
                return null;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            // Reached only after a caught exception, because every path inside the try returns.
            return null;

        }

    }
}
