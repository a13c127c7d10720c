/*
 * Declares async job operations for an account: list all, fetch by ID, save with name and code,
 * and delete. Each call takes the account ID and account key, and delete also takes the job name.
 */
using ZenlaNor.Models.Entities;
using System.Threading.Tasks;

namespace ZenlaNor.Interfaces
{
    public interface IJob
    {
        Task<Jobs> GetAllJobsAsync(long accountID, string accountKey);
        Task<Job> GetJobsByIdAsync(long accountID, string accountKey, long JobsID);
        Task<bool> SaveJobsAsync(long accountId, string accountKey, long jobsID, string jobName, string jobCode);
        Task<bool> DeleteJobsAsync(long accountId, string accountKey, long jobId, string jobName);
    }
}
