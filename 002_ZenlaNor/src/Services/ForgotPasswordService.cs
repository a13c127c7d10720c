using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using ZenlaNor.Api;
using ZenlaNor.Helpers;
using ZenlaNor.Interfaces;

[assembly: Xamarin.Forms.Dependency(typeof(ZenlaNor.Services.ForgotPasswordService))]

namespace ZenlaNor.Services
{
    /// <summary>
    /// Asks the app's server to e-mail a password reset link.
    /// </summary>
    public class ForgotPasswordService : BaseApi, IFogotPassword
    {
        private readonly IConfigFetcher _configFetcher;
        private string _forgotPasswordPath;

        private string ForgotPasswordPath => BaseUrl + _forgotPasswordPath;

        public ForgotPasswordService()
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
            _forgotPasswordPath = await _configFetcher.GetAsync("ForgotPassword", false);
        }

        /// <summary>
        /// The reply is shown to the user as it is, so a refusal gives the server's reason and a failed
        /// call a plain error text rather than null.
        /// </summary>
        public async Task<string> ForgotPasswordAsync(string email)
        {
            try
            {
                var response = await GetClient().PostAsync<APIResponse<string>>(ForgotPasswordPath, new { Email = email, DeviceInfo = Global.DeviceInfoJson });

                if (response.IsRemoteSuccess)
                {
                    if (response.Value != null)
                    {
                        return response.Value.Success ? response.Value.Data : GetRefusalMessage(response.Value);
                    }
                    return "An error occurred.";
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            return "An error occurred.";
        }
    }
}
