/*
 * Sends the time-clock calls to the app's server: punch in and out, check-in, punch status, the
 * location check, punch cards and the who's-in list. Each call posts one JSON body carrying the
 * account ID and key, its own fields and Global.DeviceInfoJson to a path that IConfigFetcher
 * supplies. The three punch actions post through GetClient directly and read the APIResponse
 * wrapper themselves, so a refused punch still returns a PunchResponse with its reason. The other
 * calls go through BaseApi's PostForDataAsync or PostForBoolAsync. The constructor starts
 * Initialize, which fetches the paths one after another, and each path property adds its path to
 * BaseUrl on every use.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using ZenlaNor.Api;
using ZenlaNor.Helpers;
using ZenlaNor.Interfaces;
using ZenlaNor.Interfaces.Entities;
using ZenlaNor.Models.Entities;

[assembly: Xamarin.Forms.Dependency(typeof(ZenlaNor.Services.Entities.PunchService))]

namespace ZenlaNor.Services.Entities
{
    /// <summary>
    /// Punch in/out, check-in, punch status and punch cards against the app's server.
    /// </summary>
    public class PunchService : BaseApi, IPunch
    {
        /// <summary>
        /// Resolved once, from DependencyService, at construction; only GetConfigAsync uses it.
        /// </summary>
        private readonly IConfigFetcher _configFetcher;
        /// <summary>
        /// Each field holds a relative path read from config, and stays null until GetConfigAsync
        /// reaches its key.
        /// </summary>
        private string _punchInPath;
        private string _punchOutPath;
        private string _checkInPath;
        private string _getPunchStatusPath;
        private string _getValidateEmployeePunchLocationPath;
        private string _getPunchCardPath;
        private string _savePunchCardPath;
        private string _deletePunchCardPath;
        private string _getWhosInPath;

        /// <summary>
        /// Computed on every access rather than cached, so a path that arrives after construction
        /// is used by the very next call without rebuilding the service.
        /// </summary>
        private string PunchInPath => BaseUrl + _punchInPath;
        private string PunchOutPath => BaseUrl + _punchOutPath;
        private string CheckInPath => BaseUrl + _checkInPath;
        private string GetPunchStatusPath => BaseUrl + _getPunchStatusPath;
        private string GetValidateEmployeePunchLocationPath => BaseUrl + _getValidateEmployeePunchLocationPath;
        private string GetPunchCardPath => BaseUrl + _getPunchCardPath;
        private string SavePunchCardPath => BaseUrl + _savePunchCardPath;
        private string DeletePunchCardPath => BaseUrl + _deletePunchCardPath;
        private string GetWhosInPath => BaseUrl + _getWhosInPath;

        public PunchService()
        {
            _configFetcher = DependencyService.Get<IConfigFetcher>();
            // Not awaited, as in the other services: a call made before the paths arrive goes to
            // BaseUrl alone and is refused.
            Initialize();
        }

        /// <summary>
        /// Public so that a caller can await it and know the paths are loaded. Calling it again
        /// fetches every path anew and overwrites the fields.
        /// </summary>
        public async Task Initialize()
        {
            await GetConfigAsync();
        }

        /// <summary>
        /// The lookups run in a fixed sequence. If one GetAsync throws, the lookups after it never
        /// run and their paths stay unset.
        /// </summary>
        private async Task GetConfigAsync()
        {
            _punchInPath = await _configFetcher.GetAsync("PunchIn", false);
            _punchOutPath = await _configFetcher.GetAsync("PunchOut", false);
            _checkInPath = await _configFetcher.GetAsync("CheckIn", false);
            _getPunchStatusPath = await _configFetcher.GetAsync("GetPunchStatus", false);
            _getValidateEmployeePunchLocationPath = await _configFetcher.GetAsync("GetValidateEmployeePunchLocation", false);
            _getPunchCardPath = await _configFetcher.GetAsync("GetPunchCard", false);
            _savePunchCardPath = await _configFetcher.GetAsync("SavePunchCard", false);
            _deletePunchCardPath = await _configFetcher.GetAsync("DeletePunchCard", false);
            _getWhosInPath = await _configFetcher.GetAsync("GetWhosIn", false);
        }

        /// <summary>
        /// A refused punch comes back with the server's reason in ErrorMessage, which the caller shows;
        /// null when the call itself failed.
        /// </summary>
        public async Task<PunchResponse> PunchInAsync(long accountId, string accountKey, long employeeID, string department, string job, string punchNote, double latitude,
            double longitude, long gpsAccuracy, int platform, long customerID, long projectID, long taskID, string punchTimeOverride, decimal unitsOfWorkAmount, bool isJobSwitching)
        {
            // The call ends in one of five ways. An exception is reported and the method returns
            // null. A failed HTTP call returns null. A body that did not bind returns null. An
            // accepted punch returns Data. A refusal returns RefusedPunch's result.
            try
            {
                // Posting through GetClient, rather than PostForDataAsync, keeps the APIResponse
                // wrapper available here, with its Success flag, its Data and the details
                // GetRefusalMessage reads.
                var response = await GetClient().PostAsync<APIResponse<PunchResponse>>(PunchInPath, new
                {
                    AccountID = accountId, AccountKey = accountKey, EmployeeID = employeeID, Department = department, Job = job, PunchNote = punchNote,
                    Latitude = latitude, Longitude = longitude, GpsAccuracy = gpsAccuracy, Platform = platform, CustomerID = customerID, ProjectID = projectID, TaskID = taskID,
                    PunchTimeOverride = punchTimeOverride, UnitsOfWorkAmount = unitsOfWorkAmount, IsJobSwitching = isJobSwitching, DeviceInfo = Global.DeviceInfoJson
                });

                // False when the request itself failed at the remote level; nothing is read from
                // the body then.
                if (response.IsRemoteSuccess)
                {
                    if (response.Value != null)
                    {
                        // An accepted punch whose Data is null also returns null, which the caller
                        // cannot tell apart from a failed call. A refusal never returns null.
                        return response.Value.Success ? response.Value.Data : RefusedPunch(response.Value);
                    }
                    // The body did not bind to its type, so there is no data to return.
                }
            }
            catch (Exception ex)
            {
                // Reported to App Center Crashes and swallowed; the caller only sees the null
                // below.
                Crashes.TrackError(ex);
            }
            return null;
        }

        /// <summary>
        /// Unlike PunchInAsync, the body has no customer, project, task or job-switch fields, and
        /// it adds tip, bonus and commission amounts. The result is handled by the same rules as
        /// PunchInAsync.
        /// </summary>
        public async Task<PunchResponse> PunchOutAsync(long accountId, string accountKey, long employeeID, string department, string job, string punchNote, double latitude,
            double longitude, long gpsAccuracy, int platform, string punchTimeOverride, decimal tipAmount, decimal bonusAmount, decimal commissionAmount, decimal unitsOfWorkAmount)
        {
            try
            {
                var response = await GetClient().PostAsync<APIResponse<PunchResponse>>(PunchOutPath, new
                {
                    AccountID = accountId, AccountKey = accountKey, EmployeeID = employeeID, Department = department, Job = job, PunchNote = punchNote,
                    Latitude = latitude, Longitude = longitude, GpsAccuracy = gpsAccuracy, Platform = platform, PunchTimeOverride = punchTimeOverride,
                    TipAmount = tipAmount, BonusAmount = bonusAmount, CommissionAmount = commissionAmount, UnitsOfWorkAmount = unitsOfWorkAmount, DeviceInfo = Global.DeviceInfoJson
                });

                if (response.IsRemoteSuccess)
                {
                    if (response.Value != null)
                    {
                        // The same split as in PunchInAsync: Data on success, or a PunchResponse
                        // that carries the reason on refusal.
                        return response.Value.Success ? response.Value.Data : RefusedPunch(response.Value);
                    }
                    // The body did not bind to its type, so there is no data to return.
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            return null;
        }

        /// <summary>
        /// Sends the punch-in location and job fields without a time override or amounts. A refused
        /// check-in also comes back with its reason.
        /// </summary>
        public async Task<PunchResponse> CheckIn(long accountId, string accountKey, long employeeId, string department, string job, string punchNote,
            double latitude, double longitude, long gpsAccuracy, int platform, long customerId, long projectId, long taskId)
        {
            try
            {
                var response = await GetClient().PostAsync<APIResponse<PunchResponse>>(CheckInPath, new
                {
                    AccountID = accountId, AccountKey = accountKey, EmployeeID = employeeId, Department = department, Job = job, PunchNote = punchNote,
                    Latitude = latitude, Longitude = longitude, GpsAccuracy = gpsAccuracy, Platform = platform, CustomerID = customerId, ProjectID = projectId, TaskID = taskId, DeviceInfo = Global.DeviceInfoJson
                });

                if (response.IsRemoteSuccess)
                {
                    if (response.Value != null)
                    {
                        return response.Value.Success ? response.Value.Data : RefusedPunch(response.Value);
                    }
                    // The body did not bind to its type, so there is no data to return.
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            return null;
        }

        public async Task<Punch> GetPunchStatusAsync(long accountId, string accountKey, long employeeId, bool isRequestFromDashboard)
        {
            // IsRequestFromDashboard is passed through as given. What comes back on failure
            // depends on PostForDataAsync.
            return await PostForDataAsync<Punch>(GetPunchStatusPath, () => new { AccountID = accountId, AccountKey = accountKey, EmployeeID = employeeId, IsRequestFromDashboard = isRequestFromDashboard, DeviceInfo = Global.DeviceInfoJson });
        }

        public async Task<EmployeePunchInRule> GetValidateEmployeePunchLocation(long accountId, string accountKey, long employeeId, bool enableEmails, bool sendLocationViolationEmail, string gpsLocationDescription)
        {
            // Both e-mail flags and the location description go to the server unchanged; the
            // client makes no rule decision of its own.
            return await PostForDataAsync<EmployeePunchInRule>(GetValidateEmployeePunchLocationPath, () => new { AccountID = accountId, AccountKey = accountKey, EmployeeID = employeeId, EnableEmails = enableEmails, SendLocationViolationEmail = sendLocationViolationEmail, GpsLocationDescription = gpsLocationDescription, DeviceInfo = Global.DeviceInfoJson });
        }

        public async Task<PunchCard> GetPunchCardAsync(long accountId, string accountKey, long adminId, long managerId, long employeeId, long punchLogId)
        {
            // Admin, manager and employee IDs are all sent as given, together with the punch log
            // to load.
            return await PostForDataAsync<PunchCard>(GetPunchCardPath, () => new { AccountID = accountId, AccountKey = accountKey, AdminID = adminId, ManagerID = managerId, EmployeeID = employeeId, PunchLogID = punchLogId, DeviceInfo = Global.DeviceInfoJson });
        }

        public async Task<PunchCard> SavePunchCardAsync(long accountId, string accountKey, long adminId, long managerId, long signedOnEmployeeID, long punchLogId, long timeCardEntryID, long employeeId, string employeePunchInTime, string employeePunchOutTime, string selectedDepartment, string selectedJob, string punchNotes, string punchLogInIPAddress, string punchLogOutIPAddress, string inLongitude, string inLatitude, string outLongitude, string outLatitude, long inAccuracy, long outAccuracy, string punchOverrideHours, long customerid, long projectid, long taskid, string selectedCustomer, string selectedProject, string selectedTask, decimal tipAmount, decimal bonusAmount, decimal commissionAmount, decimal unitsOfWorkAmount, AttachmentLogInfo attachmentLogInfo)
        {
            // Each parameter becomes one body field; for example customerid is sent as CustomerID.
            // Here coordinates are strings and in/out times are text, whereas the punch calls send
            // doubles. AttachmentLogInfo travels inside the same body.
            return await PostForDataAsync<PunchCard>(SavePunchCardPath, () => new
            {
                AccountID = accountId, AccountKey = accountKey, AdminID = adminId, ManagerID = managerId, SignedOnEmployeeID = signedOnEmployeeID,
                PunchLogID = punchLogId, TimeCardEntryID = timeCardEntryID, EmployeeID = employeeId,
                EmployeePunchInTime = employeePunchInTime, EmployeePunchOutTime = employeePunchOutTime,
                SelectedDepartment = selectedDepartment, SelectedJob = selectedJob, PunchNotes = punchNotes,
                PunchLogInIPAddress = punchLogInIPAddress, PunchLogOutIPAddress = punchLogOutIPAddress,
                InLongitude = inLongitude, InLatitude = inLatitude, OutLongitude = outLongitude, OutLatitude = outLatitude,
                InAccuracy = inAccuracy, OutAccuracy = outAccuracy, PunchOverrideHours = punchOverrideHours,
                CustomerID = customerid, ProjectID = projectid, TaskID = taskid,
                SelectedCustomer = selectedCustomer, SelectedProject = selectedProject, SelectedTask = selectedTask,
                TipAmount = tipAmount, BonusAmount = bonusAmount, CommissionAmount = commissionAmount, UnitsOfWorkAmount = unitsOfWorkAmount,
                AttachmentLogInfo = attachmentLogInfo, DeviceInfo = Global.DeviceInfoJson
            });
        }

        public async Task<bool> DeletePunchCardAsync(long accountId, string accountKey, long punchLogId, long timeCardEntryID, DateTime timeCardEntryDate, long employeeID, string userName, string userRole)
        {
            // TimeCardEntryDate is sent as a DateTime, so its text form follows the client's
            // serializer settings. UserName and UserRole travel with the delete request.
            return await PostForBoolAsync(DeletePunchCardPath, () => new { AccountID = accountId, AccountKey = accountKey, PunchLogID = punchLogId, TimeCardEntryID = timeCardEntryID, TimeCardEntryDate = timeCardEntryDate, EmployeeID = employeeID, UserName = userName, UserRole = userRole, DeviceInfo = Global.DeviceInfoJson });
        }

        /// <summary>
        /// A manager ID of 0 asks for every employee (administrator view).
        /// </summary>
        public async Task<List<WhosInItem>> GetWhosInList(long accountId, string accountKey, long managerId, bool isRequestFromDashboard)
        {
            // The dashboard flag is passed through in the same way as in GetPunchStatusAsync.
            return await PostForDataAsync<List<WhosInItem>>(GetWhosInPath, () => new { AccountID = accountId, AccountKey = accountKey, ManagerID = managerId, IsRequestFromDashboard = isRequestFromDashboard, DeviceInfo = Global.DeviceInfoJson });
        }

        /// <summary>
        /// A refused punch keeps the server's reason; a refusal without one still reads as an error.
        /// </summary>
        private static PunchResponse RefusedPunch(APIResponse<PunchResponse> value)
        {
            // Any Data that the refusal carried is kept, so fields other than the message still
            // reach the caller. With no Data, an empty PunchResponse is made so that the result is
            // never null.
            PunchResponse punchResponse = value.Data ?? new PunchResponse();
            // The server's own reason wins. An ErrorMessage that is already set is kept, and only
            // a null or empty one is filled from GetRefusalMessage.
            if (string.IsNullOrEmpty(punchResponse.ErrorMessage))
            {
                punchResponse.ErrorMessage = GetRefusalMessage(value);
            }
            return punchResponse;
        }
    }
}
