/*
 * Declares the async time card contract: summary lists and dashboard totals over from and thru
 * date strings, single entry reads and saves, email data and sending, deletion, and saving or
 * removing approvals for several employees over a date range. Most members take the account ID and
 * key first; SaveTimeCardAsync and SendEmailTimeCard take a single request object instead.
 */
using ZenlaNor.Models.Entities;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZenlaNor.Interfaces.Entities
{
    public interface ITimeCard
    {
        /// <summary>
        /// logEvent and isRequestFromDashboard are optional and both default to false.
        /// </summary>
        Task<TimeCard> GetTimeSummaryList(long accountID, string accountKey, string fromDate, string thruDate, long adminid, long managerid, long employeeid, bool logEvent = false, bool isRequestFromDashboard = false);

        Task<TimecardHoursWorkedTotals> GetTimecardTotalsForDashboard(long accountID, string accountKey, string fromDate, string thruDate, long adminid, long managerid, long employeeid);

        Task<TimeCardEntry> GetTimeCardEntry(long accountID, string accountKey, long timeCardEntryID, long managerID, long employeeID);

        Task<TimeCardEntry> SaveTimeCardAsync(TimeCardSaveRequest timeCardReq);

        Task<EmailData> GetTimeCardEmailData(long accountID, string accountKey);

        /// <summary>
        /// User whole time card info to process emailing a time card
        /// </summary>
        /// <param name="emailTimeCard"></param>
        /// <returns></returns>
        Task<bool> SendEmailTimeCard(EmailTimeCard emailTimeCard);

        /// <summary>
        /// Delete Time Card from Backend
        /// </summary>
        /// <param name="accountId"></param>
        /// <param name="accountKey"></param>
        /// <param name="timeCardId"></param>
        /// <returns></returns>
        Task<bool> DeleteTimeCardAsync(long accountId, string accountKey, long timeCardId);

        /// <summary>
        /// Approval dates are DateTime values, unlike the string ranges of the summary methods;
        /// DeleteTimeCardApprovals takes the same employee list and range plus the approver role.
        /// </summary>
        Task<bool> SaveTimeCardApprovals(long accountId, string accountKey, List<long> employeeIds, DateTime StartDate, DateTime EndDate, string ApprovedBy, DateTime ApprovedDate, string ApprovedByRole, string UserTyped);

        Task<bool> DeleteTimeCardApprovals(long accountId, string accountKey, List<long> employeeIds, DateTime StartDate, DateTime EndDate, string ApprovedByRole);
    }
}
