/*
 * Declares async local storage for GPS breadcrumbs and their local copies. It also covers log and
 * mobile status entries, a last-updated breadcrumb marker, and breadcrumb settings with update and
 * reset.
 */
using ZenlaNor.Models.Entities;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZenlaNor.Interfaces
{
    public interface IGPSBreadCrumbRepository
    {
        Task SaveGPSBreadCrumbAsync(GPSBreadCrumb gpsBreadCrumb);
        Task SaveGpsBcLocalCopyAsync(GpsBcLocalCopy gpsBreadCrumb);
        Task SaveLocalLogEntryAsync(LocalLogEntry localLogEntry);
        Task SaveLocalStatusLogEntryAsync(MobileStatusLog mobileStatusLog);
        Task<List<GPSBreadCrumb>> GetGPSBreadCrumbsAsync();
        Task<LastUpdatedGpsBC> GetLastUpdatedGpsBCAsync();
        Task<List<GpsBcLocalCopy>> GetGpsBcLocalCopyAsync();
        Task<List<LocalLogEntry>> GetLocalLogEntriesAsync();
        Task<List<MobileStatusLog>> GetMobileStatusLogEntriesAsync();
        /// <summary>
        /// The generic argument, not a parameter, chooses which entity type is affected.
        /// </summary>
        Task TruncateTableAsync<T>();
        Task<GPSBreadCrumbSettings> GetGPSBreadCrumbSettingsAsync();
        Task UpdateGPSBreadCrumbSettingsAsync(GPSBreadCrumbSettings gpsBreadCrumbsettings);
        Task ResetGPSBreadcrumbSettingsAsync();
        Task InsertOrReplaceLastUpdatedGpsBc(LastUpdatedGpsBC lastUpdatedGpsBc);
        /// <summary>
        /// This call is also generic by entity type. The range is given as a minimum and a maximum
        /// breadcrumb ID.
        /// </summary>
        Task DeleteRange<T>(long minBreadCrumbId, long maxBreadCrumbId);
    }
}
