using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using ZenlaNor.Api;
using ZenlaNor.Helpers;
using ZenlaNor.Interfaces;
using ZenlaNor.Interfaces.Entities;
using ZenlaNor.Models.Entities;

[assembly: Xamarin.Forms.Dependency(typeof(ZenlaNor.Services.Entities.PunchMapService))]

namespace ZenlaNor.Services.Entities
{
    /// <summary>
    /// Punch locations and the punch map against the app's server.
    /// </summary>
    public class PunchMapService : BaseApi, IPunchMap
    {
        private readonly IConfigFetcher _configFetcher;
        private string _getPunchLocationPath;
        private string _getPunchMapLocationListPath;
        private string _saveLocationPath;
        private string _deleteLocationPath;

        private string GetPunchLocationPath => BaseUrl + _getPunchLocationPath;
        private string GetPunchMapLocationListPath => BaseUrl + _getPunchMapLocationListPath;
        private string SaveLocationPath => BaseUrl + _saveLocationPath;
        private string DeleteLocationPath => BaseUrl + _deleteLocationPath;

        public PunchMapService()
        {
            _configFetcher = DependencyService.Get<IConfigFetcher>();
            // Not awaited, as in the other services: a call made before the paths arrive goes to
            // BaseUrl alone and is refused.
            Initialize();
        }

        public async Task Initialize()
        {
            await GetConfigAsync();
        }

        private async Task GetConfigAsync()
        {
            _getPunchLocationPath = await _configFetcher.GetAsync("GetPunchLocation", false);
            _getPunchMapLocationListPath = await _configFetcher.GetAsync("GetPunchMapLocationList", false);
            _saveLocationPath = await _configFetcher.GetAsync("SaveLocation", false);
            _deleteLocationPath = await _configFetcher.GetAsync("DeleteLocation", false);
        }

        public async Task<PunchMaps> GetPunchLocation(long accountId, string accountKey)
        {
            return await PostForDataAsync<PunchMaps>(GetPunchLocationPath, () => new { AccountID = accountId, AccountKey = accountKey, DeviceInfo = Global.DeviceInfoJson });
        }

        /// <summary>
        /// Dates are MM/dd/yyyy; a time card entry or punch log ID narrows the points to it.
        /// </summary>
        public async Task<PunchMaps> GetPunchMapLocationList(long accountId, string accountKey, long managerID, long employeeID, string fromDate, string thruDate, long timecardentryID, long punchlogID)
        {
            return await PostForDataAsync<PunchMaps>(GetPunchMapLocationListPath, () => new { AccountID = accountId, AccountKey = accountKey, ManagerID = managerID, EmployeeID = employeeID, FromDate = fromDate, ThruDate = thruDate, TimeCardEntryID = timecardentryID, PunchLogID = punchlogID, DeviceInfo = Global.DeviceInfoJson });
        }

        public async Task<bool> SaveLocation(long accountId, string accountKey, PunchMap location)
        {
            return await PostForBoolAsync(SaveLocationPath, () => new { AccountID = accountId, AccountKey = accountKey, Location = location, DeviceInfo = Global.DeviceInfoJson });
        }

        /// <summary>
        /// The location is archived. The reply says whether it was and why not, which the page shows.
        /// </summary>
        public async Task<ArchiveLocationResponse> DeleteLocation(long accountId, string accountKey, string locationID)
        {
            try
            {
                var response = await GetClient().PostAsync<APIResponse<ArchiveLocationResponse>>(DeleteLocationPath, new { AccountID = accountId, AccountKey = accountKey, LocationID = locationID, DeviceInfo = Global.DeviceInfoJson });

                if (response.IsRemoteSuccess)
                {
                    if (response.Value != null)
                    {
                        return response.Value.Data ?? new ArchiveLocationResponse { Success = response.Value.Success, Message = response.Value.Success ? response.Value.Message : GetRefusalMessage(response.Value) };
                    }
                    // The body did not bind to its type, so there is no data to return.
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            return null;
        }
    }
}
