/*
 * Declares async saves of one MobileStatusLog or a MobileStatusLogs batch, both returning a
 * MobileStatusLogResponse.
 */
using ZenlaNor.Models.Entities;
using System.Threading.Tasks;

namespace ZenlaNor.Interfaces.Entities
{
    public interface IStatusLogger
    {
        Task<MobileStatusLogResponse> SaveStatusListAsync(MobileStatusLogs mobileStatusLogs);

        Task<MobileStatusLogResponse> SaveStatusAsync(MobileStatusLog mobileStatusLog);
    }
}
