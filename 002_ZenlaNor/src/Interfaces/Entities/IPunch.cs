/*
 * Declares the async punch contract: punching in and out, checking in, reading punch status and
 * location rules, loading, saving and deleting punch cards, and listing who is in. Every member
 * takes the account ID and account key as its first two arguments and returns a Task to be
 * awaited.
 */
using ZenlaNor.Models.Entities;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZenlaNor.Interfaces.Entities
{
    public interface IPunch
    {
        /// <summary>
        /// The trailing unitsOfWorkAmount and isJobSwitching are optional and default to 0 and
        /// false, so callers may omit them; punchTimeOverride is a string, not a DateTime.
        /// </summary>
        Task<PunchResponse> PunchInAsync(long accountId, string accountKey, long employeeID, string department, string job, string punchNote, double latitude,
            double longitude, long gpsAccuracy, int platform, long customerID, long projectID, long taskID, string punchTimeOverride, decimal unitsOfWorkAmount = 0, bool isJobSwitching = false);

        /// <summary>
        /// Unlike PunchInAsync it takes no customer, project or task IDs; the tip, bonus,
        /// commission and units amounts all default to 0.
        /// </summary>
        Task<PunchResponse> PunchOutAsync(long accountId, string accountKey, long employeeID, string department, string job, string punchNote, double latitude,
            double longitude, long gpsAccuracy, int platform, string punchTimeOverride, decimal tipAmount = 0, decimal bonusAmount = 0, decimal commissionAmount = 0, decimal unitsOfWorkAmount = 0);


        /// <summary>
        /// Takes the same arguments as PunchInAsync up to taskId but has no time override or
        /// optional amounts.
        /// </summary>
        Task<PunchResponse> CheckIn(long accountId, string accountKey, long employeeId, string department, string job, string punchNote,

            double latitude, double longitude, long gpsAccuracy, int platform, long customerId, long projectId, long taskId);


        /// <summary>
        /// Employee View- For GPS rule and capture screen
        /// </summary>
        /// <param name="accountId"></param>
        /// <param name="accountKey"></param>
        /// <param name="employeeId"></param>
        /// <returns></returns>
        Task<Punch> GetPunchStatusAsync(long accountId, string accountKey, long employeeId, bool isRequestFromDashboard);

        /// <summary>
        /// After successful validate employee location greater than min distance will show GPS violation
        /// </summary>
        /// <param name="accountId"></param>
        /// <param name="accountKey"></param>
        /// <param name="employeeId"></param>
        /// <param name="enableEmails"></param>
        /// <param name="sendLocationViolationEmail"></param>
        /// <param name="gpsLocationDescription"></param>
        /// <returns></returns>
        Task<EmployeePunchInRule> GetValidateEmployeePunchLocation(long accountId, string accountKey, long employeeId, bool enableEmails, bool sendLocationViolationEmail, string gpsLocationDescription);

        Task<PunchCard> GetPunchCardAsync(long accountId, string accountKey, long adminId, long managerId, long employeeId, long punchLogId);

        /// <summary>
        /// The punch log and time card entry are addressed by punchLogId and timeCardEntryID;
        /// times, coordinates and override hours travel as strings, accuracies as longs and amounts
        /// as decimals.
        /// </summary>
        Task<PunchCard> SavePunchCardAsync(long accountId, string accountKey, long adminId, long managerId, long signedOnEmployeeID, long punchLogId, long timeCardEntryID, long employeeId, string employeePunchInTime, string employeePunchOutTime, string selectedDepartment, string selectedJob, string punchNotes, string punchLogInIPAddress, string punchLogOutIPAddress, string inLongitude, string inLatitude, string outLongitude, string outLatitude, long inAccuracy, long outAccuracy, string punchOverrideHours, long customerid, long projectid, long taskid, string selectedCustomer, string selectedProject, string selectedTask, decimal tipAmount, decimal bonusAmount, decimal commissionAmount, decimal unitsOfWorkAmount, AttachmentLogInfo attachmentLogInfo);

        Task<bool> DeletePunchCardAsync(long accountId, string accountKey, long punchLogId, long timeCardEntryID, System.DateTime timeCardEntryDate, long employeeID, string userName, string userRole);

        /// <summary>
        /// isRequestFromDashboard is optional and defaults to false.
        /// </summary>
        Task<List<WhosInItem>> GetWhosInList(long accountId, string accountKey, long managerId, bool isRequestFromDashboard = false);
    }
}
