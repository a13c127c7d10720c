/*
 * Declares asynchronous department operations for one account: list all, fetch one by ID, save a
 * name and code, and delete. Each call takes the account ID and account key together.
 */
using ZenlaNor.Models.Entities;
using System.Threading.Tasks;

namespace ZenlaNor.Interfaces
{
    public interface IDepartment
    {
        Task<Departments> GetAllDepartmentsAsync(long accountID, string accountKey);
        Task<Department> GetDepartmentByIdAsync(long accountID, string accountKey, long departmentID);
        Task<bool> SaveDepartmentAsync(long accountId, string accountKey, long departmentID, string departmentName, string departmentCode);
        Task<bool> DeleteDepartmentAsync(long accountId, string accountKey, long departmentId);

    }
}
