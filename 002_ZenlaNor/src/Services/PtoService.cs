/*
 * Builds paid-time-off requests and posts them through BaseApi to six paths read from
 * configuration. The constructor resolves the config fetcher and starts fetching the suffixes
 * without waiting. Each public call joins BaseUrl with its suffix when it runs and hands
 * PostForDataAsync a factory for an anonymous body. That body holds the account ID and key,
 * whichever manager and employee IDs the call needs, and Global.DeviceInfoJson. Every call here
 * returns data, none a plain bool.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using ZenlaNor.Api;
using ZenlaNor.Helpers;
using ZenlaNor.Interfaces;
using ZenlaNor.Models.Entities;

[assembly: Xamarin.Forms.Dependency(typeof(ZenlaNor.Services.PtoService))]

namespace ZenlaNor.Services
{
    /// <summary>
    /// Paid-time-off balances, requests and the dashboard summary against the app's server.
    /// </summary>
    public class PtoService : BaseApi, IPto
    {
        private readonly IConfigFetcher _configFetcher;
        /// <summary>
        /// Suffixes from the config fetcher under the key matching each name; each stays null until
        /// GetConfigAsync reaches that key.
        /// </summary>
        private string _getAllPTOPath;
        private string _getPTORequestListPath;
        private string _getPTORequestPath;
        private string _getPTODetailListUsingDatesPath;
        private string _savePTORequestPath;
        private string _getPTODashboardSummaryPath;

        /// <summary>
        /// Read afresh on each call and joined with no separator, so BaseUrl "B/" and suffix
        /// "GetAllPTO" give "B/GetAllPTO".
        /// </summary>
        private string GetAllPTOPath => BaseUrl + _getAllPTOPath;
        private string GetPTORequestListPath => BaseUrl + _getPTORequestListPath;
        private string GetPTORequestPath => BaseUrl + _getPTORequestPath;
        private string GetPTODetailListUsingDatesPath => BaseUrl + _getPTODetailListUsingDatesPath;
        private string SavePTORequestPath => BaseUrl + _savePTORequestPath;
        private string GetPTODashboardSummaryPath => BaseUrl + _getPTODashboardSummaryPath;

        public PtoService()
        {
            // Assigned before Initialize starts, since GetConfigAsync uses it at once.
            _configFetcher = DependencyService.Get<IConfigFetcher>();
            // Not awaited, as in the other services: a call made before the paths arrive goes to
            // BaseUrl alone and is refused.
            Initialize();
        }

        public async Task Initialize()
        {
            await GetConfigAsync();
        }

        private async Task GetConfigAsync()
        {
            // Sequential awaits: the six keys arrive in this order, and a failure in one leaves
            // every later suffix unset.
            _getAllPTOPath = await _configFetcher.GetAsync("GetAllPTO", false);
            _getPTORequestListPath = await _configFetcher.GetAsync("GetPTORequestList", false);
            _getPTORequestPath = await _configFetcher.GetAsync("GetPTORequest", false);
            _getPTODetailListUsingDatesPath = await _configFetcher.GetAsync("GetPTODetailListUsingDates", false);
            _savePTORequestPath = await _configFetcher.GetAsync("SavePTORequest", false);
            _getPTODashboardSummaryPath = await _configFetcher.GetAsync("GetPTODashboardSummary", false);
        }

        public async Task<Ptos> GetAllPTO(long accountID, string accountKey, long managerId, long employeeId, bool loademployeeList, bool isRequestFromDashboard)
        {
            // Both flags go to the server unchanged; nothing here branches on them.
            return await PostForDataAsync<Ptos>(GetAllPTOPath, () => new { AccountID = accountID, AccountKey = accountKey, ManagerID = managerId, EmployeeID = employeeId, LoadEmployeeList = loademployeeList, IsRequestFromDashboard = isRequestFromDashboard, DeviceInfo = Global.DeviceInfoJson });
        }

        public async Task<PtoRequest> GetPTORequestList(long accountID, string accountKey, long managerId, long employeeId, string ptotype, string ptostatus, string ptostartdate, string ptoenddate, bool isRequestFromDashboard)
        {
            // Type, status and both dates go as strings exactly as the caller formatted them; they
            // are not parsed or checked here.
            return await PostForDataAsync<PtoRequest>(GetPTORequestListPath, () => new { AccountID = accountID, AccountKey = accountKey, ManagerID = managerId, EmployeeID = employeeId, PTOType = ptotype, PTOStatus = ptostatus, PTOStartDate = ptostartdate, PTOEndDate = ptoenddate, IsRequestFromDashboard = isRequestFromDashboard, DeviceInfo = Global.DeviceInfoJson });
        }

        /// <summary>
        /// A request ID of 0 asks for a new request.
        /// </summary>
        public async Task<PtoRequestIndividual> GetPTORequest(long accountID, string accountKey, long ptoRequestID, long managerId, long employeeId)
        {
            return await PostForDataAsync<PtoRequestIndividual>(GetPTORequestPath, () => new { AccountID = accountID, AccountKey = accountKey, PTORequestID = ptoRequestID, ManagerID = managerId, EmployeeID = employeeId, DeviceInfo = Global.DeviceInfoJson });
        }

        public async Task<PtoRequestIndividual> GetPTODetailListUsingDates(long accountID, string accountKey, long ptoRequestID, string startDate, string endDate, float hoursPerDay)
        {
            // The only call here with no manager or employee ID. The request ID, the date range
            // and hoursPerDay are all it sends, and hoursPerDay is a float sent as HoursPerDay.
            return await PostForDataAsync<PtoRequestIndividual>(GetPTODetailListUsingDatesPath, () => new { AccountID = accountID, AccountKey = accountKey, PTORequestID = ptoRequestID, StartDate = startDate, EndDate = endDate, HoursPerDay = hoursPerDay, DeviceInfo = Global.DeviceInfoJson });
        }

        /// <summary>
        /// Returns the saved request (its PTORequestID and EmployeeID are used to reload it); null on failure.
        /// </summary>
        public async Task<PtoRequestIndividual> SavePTORequest(long accountID, string accountKey, long ptoRequestID, long administrator, long managerId, long employeeId, string pTOType, string status, string requestdate, string fromdate, string thrudate, string notetomanager, string notetoemployee, float hoursperday, string approveddeniedby, string approvedenieddate, List<PtoRequestDetail> ptorequestdetail, bool notifyEmployee)
        {
            // The administrator value is sent under Administrator, not the AdministratorID used in
            // the messaging bodies. All dates, including ApprovedDeniedDate, go as
            // caller-formatted strings, and the detail list and the NotifyEmployee flag travel in
            // the same body.
            return await PostForDataAsync<PtoRequestIndividual>(SavePTORequestPath, () => new
            {
                AccountID = accountID, AccountKey = accountKey, PTORequestID = ptoRequestID, Administrator = administrator, ManagerID = managerId, EmployeeID = employeeId,
                PTOType = pTOType, Status = status, RequestDate = requestdate, FromDate = fromdate, ThruDate = thrudate,
                NoteToManager = notetomanager, NoteToEmployee = notetoemployee, HoursPerDay = hoursperday,
                ApprovedDeniedBy = approveddeniedby, ApprovedDeniedDate = approvedenieddate, PTORequestDetail = ptorequestdetail,
                NotifyEmployee = notifyEmployee, DeviceInfo = Global.DeviceInfoJson
            });
        }

        public async Task<PTODashboardSummary> GetPTODashboardSummary(long accountID, string accountKey, long managerId, bool isRequestFromDashboard)
        {
            // Scoped by manager only; no employee ID is sent.
            return await PostForDataAsync<PTODashboardSummary>(GetPTODashboardSummaryPath, () => new { AccountID = accountID, AccountKey = accountKey, ManagerID = managerId, IsRequestFromDashboard = isRequestFromDashboard, DeviceInfo = Global.DeviceInfoJson });
        }
    }
}
