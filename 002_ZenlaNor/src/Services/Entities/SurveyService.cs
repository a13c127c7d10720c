/*
 * Reads an employee's surveys from the app's server and sends survey answers back to it. Like the
 * other services, it registers with DependencyService and resolves an IConfigFetcher in its
 * constructor. It then starts fetching its two endpoint paths without waiting. Each call joins
 * BaseUrl with a fetched path and posts an anonymous body, with Global.DeviceInfoJson added,
 * through the BaseApi helpers.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using ZenlaNor.Api;
using ZenlaNor.Helpers;
using ZenlaNor.Interfaces;
using ZenlaNor.Interfaces.Entities;
using ZenlaNor.Models.Entities;

[assembly: Xamarin.Forms.Dependency(typeof(ZenlaNor.Services.Entities.SurveyService))]

namespace ZenlaNor.Services.Entities
{
    /// <summary>
    /// Employee surveys and their answers on the app's server.
    /// </summary>
    public class SurveyService : BaseApi, ISurvey
    {
        private readonly IConfigFetcher _configFetcher;
        private string _getSurveysForAccountPath;
        private string _saveSurveyAnswersPath;

        private string GetSurveysForAccountPath => BaseUrl + _getSurveysForAccountPath;
        /// <summary>
        /// Evaluated on each call, so it reflects the path once the fetch has finished.
        /// </summary>
        private string SaveSurveyAnswersPath => BaseUrl + _saveSurveyAnswersPath;

        public SurveyService()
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
            // The list path is fetched before the answers path; if the first fetch throws, the
            // second is never assigned.
            _getSurveysForAccountPath = await _configFetcher.GetAsync("GetSurveysForAccount", false);
            _saveSurveyAnswersPath = await _configFetcher.GetAsync("SaveSurveyAnswers", false);
        }

        public async Task<List<Survey>> GetSurveysForAccount(long accountId, string accountKey, long employeeId, DateTime currentDateTime)
        {
            // currentDateTime goes into the body as the DateTime given; no conversion happens
            // here.
            return await PostForDataAsync<List<Survey>>(GetSurveysForAccountPath, () => new { AccountID = accountId, AccountKey = accountKey, EmployeeID = employeeId, CurrentDateTime = currentDateTime, DeviceInfo = Global.DeviceInfoJson });
        }

        public async Task<bool> SaveSurveyAnswersAsync(long accountID, string accountKey, List<SurveyAnswer> surveyAnswers)
        {
            // The answer list is sent as given; a null or empty list is not filtered here.
            return await PostForBoolAsync(SaveSurveyAnswersPath, () => new { AccountID = accountID, AccountKey = accountKey, SurveyAnswers = surveyAnswers, DeviceInfo = Global.DeviceInfoJson });
        }
    }
}
