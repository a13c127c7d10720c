using System;
using System.Collections.Generic;
using System.Threading.Tasks;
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
            return await PostForBoolAsync(SaveCustomerSurveyAnswersPath, () => new { AccountID = accountId, AccountKey = accountKey, Answers = answers, DeviceInfo = Global.DeviceInfoJson });
        }
    }
}
