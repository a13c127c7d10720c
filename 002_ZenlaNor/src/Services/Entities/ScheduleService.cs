using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using ZenlaNor.Api;
using ZenlaNor.Helpers;
using ZenlaNor.Interfaces;
using ZenlaNor.Interfaces.Entities;
using ZenlaNor.Models.Entities;

[assembly: Xamarin.Forms.Dependency(typeof(ZenlaNor.Services.Entities.ScheduleService))]

namespace ZenlaNor.Services.Entities
{
    /// <summary>
    /// Schedules (shifts per employee and period) from the app's server.
    /// </summary>
    public class ScheduleService : BaseApi, ISchedule
    {
        private readonly IConfigFetcher _configFetcher;
        private string _getAllSchedulePath;

        private string GetAllSchedulePath => BaseUrl + _getAllSchedulePath;

        public ScheduleService()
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
            _getAllSchedulePath = await _configFetcher.GetAsync("GetAllSchedule", false);
        }

        /// <summary>
        /// "1/1/1900" as the range asks for the current schedule period.
        /// </summary>
        public async Task<Schedules> GetAllScheduleAsync(long accountID, string accountKey, long departmentID, long adminID, long managerID, long employeeID, long locationID,
            string startDateTime, string endDateTime, bool loadEmployeeList)
        {
            return await PostForDataAsync<Schedules>(GetAllSchedulePath, () => new
            {
                AccountID = accountID, AccountKey = accountKey, DepartmentID = departmentID, AdminID = adminID, ManagerID = managerID, EmployeeID = employeeID, LocationID = locationID,
                StartDateTime = startDateTime, EndDateTime = endDateTime, LoadEmployeeList = loadEmployeeList, DeviceInfo = Global.DeviceInfoJson
            });
        }
    }
}
