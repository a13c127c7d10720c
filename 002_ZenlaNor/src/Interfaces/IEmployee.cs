/*
 * Declares asynchronous employee operations for an account: listing by manager, fetching one,
 * saving, checking whether a number or email already exists, looking up by number, and switching
 * active status. Most calls take the account ID and account key together. The two existence checks
 * take the employee ID as a string. The email check takes no account at all.
 */
using System.Threading.Tasks;
using ZenlaNor.Models.Entities;

namespace ZenlaNor.Interfaces
{
    public interface IEmployee
    {
        Task<Employees> GetAllEmployeesAsync(long accountID, string accountKey, long managerID, bool showDeleted = false, bool isRequestFromDashboard = false);
        Task<Employee> GetEmployeeByIdAsync(long accountID, string accountKey, long managerID, long employeeID, string currentUserEmailAddress, SELLATIXRole currentUserRole, long currentUserSupportId);
        /// <summary>
        /// This longer save overload takes every parameter of the shorter one. It adds a
        /// personal-edit permission flag and unlinking from a named user.
        /// </summary>
        Task<bool> SaveEmployeeAsync(long accountId, string accountKey, Employee item, long employeeID, long managerID, long additionalAdminID, string userName, bool shouldSendEmailInvite, bool shouldSendTextInvite, bool allowPersonalEdit, bool isUnlinking, string unlinkingFromUsername);
        Task<bool> SaveEmployeeAsync(long accountId, string accountKey, Employee item, long employeeID, long managerID, long additionalAdminID, string userName, bool shouldSendEmailInvite, bool shouldSendTextInvite);
        /// <summary>
        /// Invite-based creation takes the same parameters as the shorter save overload, plus the
        /// AccountInviteInfo.
        /// </summary>
        Task<bool> SaveNewEmployeeFromInviteAsync(long accountId, string accountKey, Employee item, long employeeID, long managerID, long additionalAdminID, string userName, bool shouldSendEmailInvite, bool shouldSendTextInvite, AccountInviteInfo accountInviteInfo);
        Task<bool> CheckEmployeeNumberExist(long accountId, string employeeid, string employeenumber);
        Task<bool> CheckEmployeeEmailExist(string employeeid, string employeeEmail);
        Task<Employee> GetEmployeeByNumber(long accountId, string accountKey, string employeenumber);
        Task<Employee> SetEmployeeActiveAsync(long accountID, string accountKey, long employeeId, string employeeName, long managerID, long additionalAdminID, string userName);
        Task<Employee> SetEmployeeInactiveAsync(long accountID, string accountKey, long employeeId, string employeeName, long managerID, long additionalAdminID, string userName);
    }
}
