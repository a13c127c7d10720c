/*
 * Punch screen view model for an employee chosen on the group punch screen. The id comes from the
 * looked-up Employee and the done callback is kept in the base class. The employee is then loaded,
 * duration updates start on the thread pool and surveys are checked. Base map refreshes are
 * rebroadcast under "EmplyeePunchMap".
 */
using ZenlaNor.Enums;
using ZenlaNor.Helpers;
using ZenlaNor.Models.Entities;
using ZenlaNor.Views;
using Xamarin.Forms.Internals;
using System;
using ZenlaNor.Views.Custom;
using Xamarin.Forms;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using Microsoft.AppCenter.Crashes;
using ZenlaNor.Views.Popups;

using ZenlaNor.Interfaces.Entities;

namespace ZenlaNor.ViewModels
{
    [Preserve(AllMembers = true)]
    public class PunchScreenViewModel : PunchScreenViewModelBase
    {
        public PunchScreenViewModel(Employee employee, Action doneAction)
            : base(false, true)
        {
            CurrentEmployeeId = employee.EmployeeID;
            _doneAction = doneAction;
            // Unlike the signed-in user's screen, no begin-time task starts and the survey check
            // has no role condition.
            LoadEmployeeAsync();
            Task.Run(UpdateDurationTask);
            CheckForAccountSurveys();
        }

        protected override EmployeePunchMapRefreshParameters UpdateMapLocation(string startEndDates, bool skipRefresh)
        {
            var mapRefreshParameters = base.UpdateMapLocation(startEndDates, skipRefresh);

            if (mapRefreshParameters != null)
            {
                MessagingCenter.Send(this, "EmplyeePunchMap", mapRefreshParameters);
            }

            return mapRefreshParameters;
        }

    }
}
