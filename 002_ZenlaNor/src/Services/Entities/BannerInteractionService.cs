/*
 * Records a user's interaction with a banner by posting it to a configured API endpoint. The
 * constructor loads the endpoint fragment from IConfigFetcher through Initialize.
 * BannerInteractionPath joins that fragment to BaseUrl each time a save is made.
 * SaveInteractionAsync reads the first cached account auth record and picks manager, employee and
 * originator IDs from its roles. It posts them with the banner data and device info. Any failure,
 * including an exception, yields false rather than a throw.
 */
using ZenlaNor.Api;
using ZenlaNor.Enums;
using static SELLATIX.Base.Enums;
using ZenlaNor.Helpers;
using ZenlaNor.Interfaces;
using ZenlaNor.Interfaces.Entities;
using Microsoft.AppCenter.Crashes;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

[assembly: Xamarin.Forms.Dependency(typeof(ZenlaNor.Services.Entities.BannerInteractionService))]

namespace ZenlaNor.Services.Entities
{
    /// <summary>
    /// Registered with Xamarin.Forms DependencyService by the assembly attribute above, so callers
    /// can resolve it through IBannerInteraction.
    /// </summary>
    public class BannerInteractionService : BaseApi, IBannerInteraction
    {
        #region Readonly 
        private readonly IConfigFetcher _configFetcher;
        #endregion
        #region variables
        /// <summary>
        /// Relative endpoint fragment from config; it stays null until the fetch in Initialize
        /// completes.
        /// </summary>
        private string _bannerInteractionPath;

        #endregion
        #region Property
        private string BannerInteractionPath
        {
            // Rebuilt on every read, so a later change to BaseUrl or the fragment is picked up by
            // the next save.
            get { return $"{BaseUrl}{_bannerInteractionPath}"; }
        }
        #endregion
        #region constructor
        public BannerInteractionService()
        {
            _configFetcher = DependencyService.Get<IConfigFetcher>();
            Initialize();
        }
        #endregion
        public async Task Initialize()
        {
            // SaveInteractionAsync relies on this value being set before it posts, because
            // BannerInteractionPath reads it directly.
            _bannerInteractionPath = await _configFetcher.GetAsync("BannerInteraction", false);
        }
        /// <summary>
        /// Save banner interaction through the api
        /// </summary>
        /// <param name="bannerId">bannerId</param>
        /// <param name="interactionType">Interaction Type</param>
        /// <param name="url">url</param>
        /// <returns>bool if saved data</returns>
        public async Task<bool> SaveInteractionAsync(long bannerId, InteractionType interactionType, string url)
        {
            try
            {
                // All IDs come from element 0 of the cached auth data, so that list must hold at
                // least one entry.
                long accountPid = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
                string accountKey = SettingHelper.AccountAuthData[0].fldAccountKey;
                long additionalAdminId = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAdditionalAdminPID);
                long originator = 0;
                long managerPid;
                long employeePid;
                // Role checks are substring matches against the lowercased enum names, so a role
                // string holding both admin and employee takes the inner branch.
                if (SettingHelper.AccountAuthData[0].UserRole.Contains(UserRoles.Admin.ToString().ToLower()))
                {
                    if (SettingHelper.AccountAuthData[0].UserRole.Contains(UserRoles.Employee.ToString().ToLower()))
                    {
                        managerPid = Convert.ToInt64(
                            SettingHelper.AccountAuthData[0].fldManagerPID);
                        employeePid = Convert.ToInt64(
                            SettingHelper.AccountAuthData[0].fldEmployeePID);
                    }
                    else
                    {
                        // Admins without the employee role send zero for both IDs; for example,
                        // role "admin" gives ManagerPId 0 and EmployeePId 0.
                        managerPid = 0;
                        employeePid = 0;
                    }
                }
                else
                {
                    managerPid = Convert.ToInt64(
                        SettingHelper.AccountAuthData[0].fldManagerPID);
                    employeePid = Convert.ToInt64(
                        SettingHelper.AccountAuthData[0].fldEmployeePID);
                }

                // Originator is the account PID only for an admin whose additional admin PID is 0
                // or negative; every other user sends 0.
                if (SettingHelper.AccountAuthData[0].UserRole.Contains(UserRoles.Admin.ToString().ToLower()) && additionalAdminId <= 0)
                {
                    originator = accountPid;
                }
                var serviceData = new
                {
                    AccountPId = accountPid.ToString(),
                    AccountKey = accountKey,
                    Originator = originator,
                    AdditionalPId = additionalAdminId,
                    ManagerPId = managerPid,
                    EmployeePId = employeePid,
                    BannerId = bannerId,
                    InteractionType = interactionType.ToString(),
                    Url = url,
                    DeviceInfo = Global.DeviceInfoJson
                };
                var response = await GetClient().PostAsync<APIResponse<bool>>(BannerInteractionPath, serviceData);
                // Both the remote success flag and the payload's own Success must be true; a null
                // payload counts as a failure.
                if (response.IsRemoteSuccess == true)
                {
                    if (response.Value != null && response.Value.Success == true)
                    {
                        return true;
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                // Errors such as missing auth data or IDs that cannot be converted are reported to
                // App Center and turned into false.
                Crashes.TrackError(ex);
                return false;
            }
        }
    }
}
