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

[assembly: Xamarin.Forms.Dependency(typeof(ZenlaNor.Services.Entities.CustomerSurveyService))]

namespace ZenlaNor.Services.Entities
{
    /// <summary>
    /// Saves customer survey answers on the app's server.
    /// </summary>
    public class CustomerSurveyService : BaseApi, ICustomerSurvey
    {
        private readonly IConfigFetcher _configFetcher;
        private string _saveCustomerSurveyAnswersPath;

        private string SaveCustomerSurveyAnswersPath => BaseUrl + _saveCustomerSurveyAnswersPath;

        public CustomerSurveyService()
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
            _saveCustomerSurveyAnswersPath = await _configFetcher.GetAsync("SaveCustomerSurveyAnswers", false);
        }

        public async Task<bool> SaveCustomerSurveyAnswersAsync(long accountId, string accountKey, List<CustomerSurveyAnswer> answers)
        {
            try
            {
                var response = await GetClient().PostAsync<APIResponse<bool>>(SaveCustomerSurveyAnswersPath, new { AccountID = accountId, AccountKey = accountKey, Answers = answers, DeviceInfo = Global.DeviceInfoJson });

                if (response.IsRemoteSuccess)
                {
                    if (response.Value != null)
                    {
                        return response.Value.Success ? response.Value.Data : response.Value.Success;
                    }
                    var success = GetValueFromResponseSuccess(response.Content);
                    return success ? GetValuefromResponse(response.Content) : success;
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            return false;
        }
    }
}
