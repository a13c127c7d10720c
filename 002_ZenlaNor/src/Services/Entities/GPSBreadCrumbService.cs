/*
 * Uploads and reads an employee's GPS breadcrumb trails and the last-updated marker for them
 * through the remote API, registered with DependencyService as IGPSBreadCrumb. The constructor
 * starts an Initialize that is not awaited and fetches three endpoint paths by key, one after
 * another. The public path properties add BaseUrl in front of those paths each time they are read,
 * and a property read before its fetch completes is BaseUrl alone. Each call posts an anonymous
 * object with DeviceInfo and unwraps an APIResponse. It returns the payload only for a remote
 * success whose Success flag is true, and null otherwise or after a caught exception that is
 * reported to App Center.
 */
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using ZenlaNor.Api;
using ZenlaNor.Helpers;
using ZenlaNor.Interfaces;
using ZenlaNor.Interfaces.Entities;
using ZenlaNor.Models.Entities;
using static ZenlaNor.Models.Entities.GPSBreadCrumb;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;

[assembly: Xamarin.Forms.Dependency(typeof(ZenlaNor.Services.Entities.GPSBreadCrumbService))]

namespace ZenlaNor.Services.Entities
{
    public class GPSBreadCrumbService : BaseApi, IGPSBreadCrumb
    {
        private readonly IConfigFetcher _configFetcher;

        private string _saveGpsBreadCrumbsPath;
        private string _getGpsBreadCrumbsPath;
        private string _saveGpsBcLastUpdatedPath;

        /// <summary>
        /// Unlike the path properties in EmployeeService, these are public, so other code can read
        /// the full URLs.
        /// </summary>
        public string SaveGPSBreadCrumbsPath => BaseUrl + _saveGpsBreadCrumbsPath;
        public string GetGPSBreadCrumbsPath => BaseUrl + _getGpsBreadCrumbsPath;
        public string SaveGpsBcLastUpdatedPath => BaseUrl + _saveGpsBcLastUpdatedPath;

        public GPSBreadCrumbService()
        {
            _configFetcher = DependencyService.Get<IConfigFetcher>();
            Initialize();
        }

        public async Task Initialize()
        {
            await GetConfigAsync();
        }

        private async Task GetConfigAsync()
        {
            _saveGpsBreadCrumbsPath = await _configFetcher.GetAsync("SaveGPSBreadCrumbs");
            _getGpsBreadCrumbsPath = await _configFetcher.GetAsync("GetGPSBreadCrumbs");
            _saveGpsBcLastUpdatedPath = await _configFetcher.GetAsync("SaveGpsBcLastUpdated");
        }

        /// <summary>
        /// Sends a whole batch of breadcrumbs for one punch log. The breadcrumb list is serialized
        /// by Newtonsoft into the GPSBreadCrumbsJSON string rather than nested in the body, and
        /// AdminOrManager is always sent as true. A null GPSBreadCrumbList serializes to the text
        /// null, and a null gpsBreadCrumbs throws inside the try and ends as null.
        /// </summary>
        public async Task<GPSBreadCrumbResponse> SaveGPSBreadCrumbsAsync(GPSBreadCrumbs gpsBreadCrumbs)
        {
            try
            {
                var response = await GetClient().PostAsync<APIResponse<GPSBreadCrumbResponse>>(SaveGPSBreadCrumbsPath, new
                {
                    AccountID = gpsBreadCrumbs.AccountID,
                    AccountKey = gpsBreadCrumbs.AccountKey,
                    EmployeeID = gpsBreadCrumbs.EmployeeID,
                    PunchLogFID = gpsBreadCrumbs.PunchLogFID,
                    AdminOrManager = true,
                    GPSBreadCrumbsJSON = JsonConvert.SerializeObject(gpsBreadCrumbs.GPSBreadCrumbList),
                    DeviceInfo = Global.DeviceInfoJson
                });

                if (response.IsRemoteSuccess)
                {
                    if (response.Value != null)
                    {
                        return response.Value.Success ? response.Value.Data : null;
                    }
                    return GetValueFromResponseSuccess(response.Content) ? response.Value.Data : null;
                }
                return null;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            return null;
        }

        /// <summary>
        /// Reads breadcrumbs filtered by employee, punch log and the fromDate to thruDate range,
        /// with breadCrumbCount sent as given. Here requesterIsAdminOrManager comes from the
        /// caller, whereas the save call fixes it to true. The dates go out in whatever form the
        /// client's serializer gives DateTime, with no conversion in this method.
        /// </summary>
        public async Task<List<GPSBreadCrumb>> GetGPSBreadCrumbs(long accountID,
                                                          string accountKey,
                                                          long employeeID,
                                                          bool requesterIsAdminOrManager,
                                                          long punchLogFID,
                                                          DateTime fromDate,
                                                          DateTime thruDate,
                                                          long breadCrumbCount)
        {
            try
            {
                var response = await GetClient().PostAsync<APIResponse<List<GPSBreadCrumb>>>(GetGPSBreadCrumbsPath,
                                                                                  new
                                                                                  {
                                                                                      AccountID = accountID,
                                                                                      AccountKey = accountKey,
                                                                                      EmployeeID = employeeID,
                                                                                      RequesterIsAdminOrManager = requesterIsAdminOrManager,
                                                                                      PunchLogFID = punchLogFID,
                                                                                      FromDate = fromDate,
                                                                                      ThruDate = thruDate,
                                                                                      BreadCrumbCount = breadCrumbCount,
                                                                                      DeviceInfo = Global.DeviceInfoJson
                                                                                  });

                if (response.IsRemoteSuccess)
                {
                    if (response.Value != null)
                    {
                        // Success true returns the list from Data, which may itself be null, and
                        // Success false returns null.
                        return response.Value.Success ? response.Value.Data : null;
                    }
                    return GetValueFromResponseSuccess(response.Content) ? response.Value.Data : null;
                }
                return null;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            return null;
        }

        /// <summary>
        /// Saves the last-updated time for an employee's breadcrumbs. The account key comes from
        /// the accountKey parameter, not from lastUpdatedGpsBC. IdFromRemoteDb is sent under the
        /// key idFromRemoteDB, which starts with a lower-case letter unlike the other keys.
        /// </summary>
        public async Task<GPSBreadCrumbResponse> SaveGpsBcLastUpdatedAsync(LastUpdatedGpsBC lastUpdatedGpsBC, string accountKey)
        {
            try
            {
                var response = await GetClient().PostAsync<APIResponse<GPSBreadCrumbResponse>>(SaveGpsBcLastUpdatedPath, new
                {
                    AccountID = lastUpdatedGpsBC.AccountID,
                    AccountKey = accountKey,
                    EmployeeID = lastUpdatedGpsBC.EmployeeID,
                    idFromRemoteDB = lastUpdatedGpsBC.IdFromRemoteDb,
                    LastUpdatedDateTime = lastUpdatedGpsBC.LastUpdatedDateTime,
                    DeviceInfo = Global.DeviceInfoJson
                });

                if (response.IsRemoteSuccess)
                {
                    if (response.Value != null)
                    {
                        return response.Value.Success ? response.Value.Data : null;
                    }
                    return GetValueFromResponseSuccess(response.Content) ? response.Value.Data : null;
                }
                return null;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            // Reached only after a caught exception, because every path inside the try returns.
            return null;
        }
    }
}
