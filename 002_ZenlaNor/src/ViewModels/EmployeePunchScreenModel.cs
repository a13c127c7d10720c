/*
 * Punch screen view model for the signed-in user. The employee id comes from the first stored
 * account auth entry, then the employee is loaded and background duration and begin-time updates
 * start on the thread pool. Surveys are checked only when the role text contains the lowercase
 * employee role name.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using ZenlaNor.Enums;
using ZenlaNor.Helpers;
using ZenlaNor.Interfaces;
using ZenlaNor.Interfaces.Entities;
using ZenlaNor.Views;
using ZenlaNor.Views.Custom;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ZenlaNor.ViewModels
{
    [Preserve(AllMembers = true)]
    public class EmployeePunchScreenModel : PunchScreenViewModelBase
    {
        public EmployeePunchScreenModel(bool isCheckIn)
            : base(isCheckIn, false)
        {
            CurrentEmployeeId = SettingHelper.AccountAuthData[0].fldEmployeePID.ToString();

            LoadEmployeeAsync();

            Task.Run(UpdateDurationTask);
            Task.Run(UpdateBeginTimeTask);

            if (SettingHelper.AccountAuthData[0].UserRole.Contains(UserRoles.Employee.ToString().ToLower()))
            {
                CheckForAccountSurveys();
            }
        }
        protected override EmployeePunchMapRefreshParameters UpdateMapLocation(string startEndDates, bool skipRefresh)
        {
            var mapRefreshParameters = base.UpdateMapLocation(startEndDates, skipRefresh);

            // A null result from the base class sends no message. A non-null one is also broadcast
            // under the "EmplyeePunchMap" key, with this model as sender.
            if (mapRefreshParameters != null)
            {
                MessagingCenter.Send(this, "EmplyeePunchMap", mapRefreshParameters);
            }

            return mapRefreshParameters;
        }
    }
}
