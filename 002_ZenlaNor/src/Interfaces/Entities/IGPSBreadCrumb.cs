using ZenlaNor.Models.Entities;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using static ZenlaNor.Models.Entities.GPSBreadCrumb;

namespace ZenlaNor.Interfaces.Entities
{
    /// <summary>
    /// GPS breadcrumb upload and lookup calls.
    /// </summary>
    public interface IGPSBreadCrumb
    {
        /// <summary>
        /// Uploads a batch of breadcrumbs and returns the server's response.
        /// </summary>
        Task<GPSBreadCrumbResponse> SaveGPSBreadCrumbsAsync(GPSBreadCrumbs gpsBreadCrumbs);

        /// <summary>
        /// Get GPS BreadCrumbs List
        /// </summary>
        /// <param name="accountID"></param>
        /// <param name="accountKey"></param>
        /// <param name="employeeID"></param>
        /// <param name="requesterIsAdminOrManager"></param>
        /// <param name="punchLogFID"></param>
        /// <param name="fromDate"></param>
        /// <param name="thruDate"></param>
        /// <param name="breadCrumbCount"></param>
        /// <returns></returns>
        Task<List<GPSBreadCrumb>> GetGPSBreadCrumbs(long accountID, string accountKey, long employeeID, bool requesterIsAdminOrManager,
            long punchLogFID, DateTime fromDate, DateTime thruDate, long breadCrumbCount);

        /// <summary>
        /// Saves GPS BreadCrumb (LastUpdatedGpsBC)
        /// </summary>
        /// <param name="lastUpdatedGpsBC"></param>
        /// <returns></returns>
        Task<GPSBreadCrumbResponse> SaveGpsBcLastUpdatedAsync(LastUpdatedGpsBC lastUpdatedGpsBC, string accountKey);
    }
}
