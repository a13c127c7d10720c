/*
 * Declares one async load of Schedules filtered by department, admin, manager, employee and
 * location IDs and a start and end date string.
 */
using ZenlaNor.Models.Entities;
using System.Threading.Tasks;

namespace ZenlaNor.Interfaces.Entities
{
    public interface ISchedule
    {
        Task<Schedules> GetAllScheduleAsync(long accountID, string accountKey, long departmentID, long adminID, long managerID, long employeeID, long locationID,
            string startDateTime, string endDateTime, bool loadEmployeeList);
    }
}
