/*
 * Talks to the app's server about time cards: period summaries, dashboard totals, single entries,
 * saves, e-mail, deletion and approvals. It follows the same setup as the other services: the
 * constructor resolves an IConfigFetcher and starts fetching nine endpoint paths, and each call
 * joins BaseUrl with its path at call time. Most calls post through the BaseApi helpers. The entry
 * read and the save call GetClient().PostAsync themselves, so that a refusal by the server comes
 * back as a TimeCardEntry carrying an error message built by RefusedEntry. Their other failures,
 * including exceptions reported to App Center Crashes, give null.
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

[assembly: Xamarin.Forms.Dependency(typeof(ZenlaNor.Services.Entities.TimeCardService))]

namespace ZenlaNor.Services.Entities
{
    /// <summary>
    /// Time card reads, saves, e-mails and approvals against the app's server.
    /// </summary>
    public class TimeCardService : BaseApi, ITimeCard
    {
        private readonly IConfigFetcher _configFetcher;
        private string _getTimeSummaryListPath;
        private string _getTimecardTotalsForDashboardPath;
        private string _getTimeCardEntryPath;
        private string _saveTimeCardPath;
        private string _getTimeCardEmailDataPath;
        private string _sendEmailTimeCardPath;
        private string _deleteTimeCardPath;
        private string _saveTimeCardApprovalsPath;
        private string _deleteTimeCardApprovalsPath;

        /// <summary>
        /// Read at each call, so a path fetched after construction is used without anything being
        /// rebuilt.
        /// </summary>
        private string GetTimeSummaryListPath => BaseUrl + _getTimeSummaryListPath;
        private string GetTimecardTotalsForDashboardPath => BaseUrl + _getTimecardTotalsForDashboardPath;
        private string GetTimeCardEntryPath => BaseUrl + _getTimeCardEntryPath;
        private string SaveTimeCardPath => BaseUrl + _saveTimeCardPath;
        private string GetTimeCardEmailDataPath => BaseUrl + _getTimeCardEmailDataPath;
        private string SendEmailTimeCardPath => BaseUrl + _sendEmailTimeCardPath;
        private string DeleteTimeCardPath => BaseUrl + _deleteTimeCardPath;
        private string SaveTimeCardApprovalsPath => BaseUrl + _saveTimeCardApprovalsPath;
        private string DeleteTimeCardApprovalsPath => BaseUrl + _deleteTimeCardApprovalsPath;

        public TimeCardService()
        {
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
            // The nine fetches run in this order, one at a time; if one throws, every path after
            // it stays null.
            _getTimeSummaryListPath = await _configFetcher.GetAsync("GetTimeSummaryList", false);
            _getTimecardTotalsForDashboardPath = await _configFetcher.GetAsync("GetTimecardTotalsForDashboard", false);
            _getTimeCardEntryPath = await _configFetcher.GetAsync("GetTimeCardEntry", false);
            _saveTimeCardPath = await _configFetcher.GetAsync("SaveTimeCard", false);
            _getTimeCardEmailDataPath = await _configFetcher.GetAsync("GetTimeCardEmailData", false);
            _sendEmailTimeCardPath = await _configFetcher.GetAsync("SendEmailTimeCard", false);
            _deleteTimeCardPath = await _configFetcher.GetAsync("DeleteTimeCard", false);
            _saveTimeCardApprovalsPath = await _configFetcher.GetAsync("SaveTimeCardApprovals", false);
            _deleteTimeCardApprovalsPath = await _configFetcher.GetAsync("DeleteTimeCardApprovals", false);
        }

        /// <summary>
        /// Empty dates ask for the current pay period. Null on any failure.
        /// </summary>
        public async Task<TimeCard> GetTimeSummaryList(long accountID, string accountKey, string fromDate, string thruDate, long adminid, long managerid, long employeeid, bool logEvent, bool isRequestFromDashboard)
        {
            // LogEvent and IsRequestFromDashboard are passed straight through; this method does
            // not act on either flag itself.
            return await PostForDataAsync<TimeCard>(GetTimeSummaryListPath, () => new { AccountID = accountID, AccountKey = accountKey, FromDate = fromDate, ThruDate = thruDate, AdminID = adminid, ManagerID = managerid, EmployeeID = employeeid, LogEvent = logEvent, IsRequestFromDashboard = isRequestFromDashboard, DeviceInfo = Global.DeviceInfoJson });
        }

        public async Task<TimecardHoursWorkedTotals> GetTimecardTotalsForDashboard(long accountID, string accountKey, string fromDate, string thruDate, long adminid, long managerid, long employeeid)
        {
            // Takes the same range and user fields as the summary, without the two flags.
            return await PostForDataAsync<TimecardHoursWorkedTotals>(GetTimecardTotalsForDashboardPath, () => new { AccountID = accountID, AccountKey = accountKey, FromDate = fromDate, ThruDate = thruDate, AdminID = adminid, ManagerID = managerid, EmployeeID = employeeid, DeviceInfo = Global.DeviceInfoJson });
        }

        /// <summary>
        /// An entry ID of 0 asks for a new entry. A refusal comes back as an entry carrying the
        /// server's ErrorMessage; null on any other failure.
        /// </summary>
        public async Task<TimeCardEntry> GetTimeCardEntry(long accountID, string accountKey, long timeCardEntryID, long managerID, long employeeID)
        {
            // The try covers both the post and the checks, so an exception anywhere in them ends
            // in the null at the bottom.
            try
            {
                // Unlike the helper calls, the body is built here as a plain object before the
                // post, not handed over as a delegate.
                var response = await GetClient().PostAsync<APIResponse<TimeCardEntry>>(GetTimeCardEntryPath, new { AccountID = accountID, AccountKey = accountKey, TimeCardEntryID = timeCardEntryID, ManagerID = managerID, EmployeeID = employeeID, DeviceInfo = Global.DeviceInfoJson });

                // When this is false, nothing is returned inside the try and the method falls
                // through to null.
                if (response.IsRemoteSuccess)
                {
                    if (response.Value != null)
                    {
                        // Trace: Success true returns Data, which may itself be null; Success
                        // false returns RefusedEntry's entry, so the caller gets an object with
                        // ErrorMessage set instead of null.
                        return response.Value.Success ? response.Value.Data : RefusedEntry(response.Value);
                    }
                    // The body did not bind to its type, so there is no data to return.
                }
            }
            catch (Exception ex)
            {
                // Records the exception as a handled error in App Center; the method then returns
                // null instead of rethrowing.
                Crashes.TrackError(ex);
            }
            return null;
        }

        /// <summary>
        /// The request carries its own account, key and device info; it is sent as it is.
        /// </summary>
        public async Task<TimeCardEntry> SaveTimeCardAsync(TimeCardSaveRequest timeCardReq)
        {
            try
            {
                // The request object is the whole body; a null request is not checked here.
                var response = await GetClient().PostAsync<APIResponse<TimeCardEntry>>(SaveTimeCardPath, timeCardReq);

                if (response.IsRemoteSuccess)
                {
                    if (response.Value != null)
                    {
                        // Same outcome rules as GetTimeCardEntry: data on success, a refused entry
                        // on refusal, null otherwise.
                        return response.Value.Success ? response.Value.Data : RefusedEntry(response.Value);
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

        public async Task<EmailData> GetTimeCardEmailData(long accountID, string accountKey)
        {
            // Only the account and key are sent; the result type is EmailData.
            return await PostForDataAsync<EmailData>(GetTimeCardEmailDataPath, () => new { AccountID = accountID, AccountKey = accountKey, DeviceInfo = Global.DeviceInfoJson });
        }

        public async Task<bool> SendEmailTimeCard(EmailTimeCard emailTimeCard)
        {
            // The EmailTimeCard object is the whole body; nothing, not even DeviceInfo, is added
            // here.
            return await PostForBoolAsync(SendEmailTimeCardPath, () => emailTimeCard);
        }

        public async Task<bool> DeleteTimeCardAsync(long accountId, string accountKey, long timeCardId)
        {
            return await PostForBoolAsync(DeleteTimeCardPath, () => new { AccountID = accountId, AccountKey = accountKey, TimeCardID = timeCardId, DeviceInfo = Global.DeviceInfoJson });
        }

        public async Task<bool> SaveTimeCardApprovals(long accountId, string accountKey, List<long> employeeIds, DateTime StartDate, DateTime EndDate, string ApprovedBy, DateTime ApprovedDate, string ApprovedByRole, string UserTyped)
        {
            // StartDate, EndDate, ApprovedBy, ApprovedDate, ApprovedByRole and UserTyped use
            // projection initializers, so the parameter names become the body's field names;
            // renaming any of those parameters renames the field sent.
            return await PostForBoolAsync(SaveTimeCardApprovalsPath, () => new { AccountID = accountId, AccountKey = accountKey, EmployeeIDs = employeeIds, StartDate, EndDate, ApprovedBy, ApprovedDate, ApprovedByRole, UserTyped, DeviceInfo = Global.DeviceInfoJson });
        }

        public async Task<bool> DeleteTimeCardApprovals(long accountId, string accountKey, List<long> employeeIds, DateTime StartDate, DateTime EndDate, string ApprovedByRole)
        {
            // Same projection rule as the approval save: StartDate, EndDate and ApprovedByRole
            // take their field names from the parameters.
            return await PostForBoolAsync(DeleteTimeCardApprovalsPath, () => new { AccountID = accountId, AccountKey = accountKey, EmployeeIDs = employeeIds, StartDate, EndDate, ApprovedByRole, DeviceInfo = Global.DeviceInfoJson });
        }

        /// <summary>
        /// A refused read or save keeps the server's reason, which the time card pages show.
        /// </summary>
        private static TimeCardEntry RefusedEntry(APIResponse<TimeCardEntry> value)
        {
            // Example: a refusal with Data null yields a new entry whose ErrorMessage comes from
            // GetRefusalMessage. A refusal whose Data already has ErrorMessage set returns that
            // object unchanged. The returned entry is the same object as value.Data when Data is
            // present.
            TimeCardEntry entry = value.Data ?? new TimeCardEntry();
            // A message the server put on the entry itself takes precedence over the generic
            // refusal text.
            if (string.IsNullOrEmpty(entry.ErrorMessage))
            {
                entry.ErrorMessage = GetRefusalMessage(value);
            }
            return entry;
        }
    }
}
