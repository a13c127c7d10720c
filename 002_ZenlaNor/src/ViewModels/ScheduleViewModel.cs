/*
 * Drives a schedule screen that lets a user view published schedules for an employee and a pay
 * period. The constructor reads the role of the first stored account and the schedule mode passed
 * in, decides whether the employee picker is open, then starts one fetch with a fixed date pair
 * that fills the employee list, the pay-period ranges and the first range's from and thru dates.
 * Choosing an employee or a period in a modal drop-down stores the choice and, once an employee ID
 * is set, refetches through GetScheduleAsyncByEmployeeIDAndRange, which splits the period label on
 * " thru ". Each fetch goes through the ISchedule service and raises IsLoading, and any failure is
 * tracked before the user picks between closing the modal and a contact page.
 */
using ZenlaNor.Enums;
using ZenlaNor.Helpers;
using ZenlaNor.Interfaces;
using ZenlaNor.Interfaces.Entities;
using ZenlaNor.Models.Entities;
using ZenlaNor.Views;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using static Microsoft.AppCenter.Crashes.Crashes;

namespace ZenlaNor.ViewModels
{
    public class ScheduleViewModel : BaseViewModel
    {
        /// <summary>
        /// Both services are resolved once from DependencyService in the constructor and reused by
        /// every fetch and browser launch.
        /// </summary>
        readonly ISchedule _scheduleService;
        private readonly ISignOnShortcutService _signOnShortcutService;
        private Command _backCommand;
        private List<ListItem> _employee;
        private List<ListItem> _scheduleRangeList;
        private List<Schedule> _scheduleList;
        private Command _employeeCommand;
        private string _employeeName;
        private string _monthName;
        private string _selectedPayPeriodID;
        private Color _boxcolor;
        /// <summary>
        /// Backs IsAccesible, which is set only in the constructor from the role and the schedule
        /// mode.
        /// </summary>
        private bool _iSAccesible;
        /// <summary>
        /// Backs IsDateRange, which is true when a response carried no pay-period ranges and false
        /// when it carried at least one.
        /// </summary>
        private bool _isDateRange;
        private string _selectedFromDate;
        private string _selectedThruDate;
        /// <summary>
        /// Stays null until Personal mode seeds it for an employee or a choice is made in the
        /// employee picker, and both pickers refetch only when it is non-null.
        /// </summary>
        private string _selectedEmployeeID;
        private Command _periodListCommand;
        /// <summary>
        /// Holds the mode string, which is compared with AppFeatureStatus names and with the
        /// literal "All Employees".
        /// </summary>
        private string _punchSiteSchedule;

        private Command _launchInBrowserCommand;
        private bool _isLaunchInBrowserLinksVisible = false;

        public ScheduleViewModel(string punchSiteSchedule) : base()
        {
            _scheduleService = DependencyService.Get<ISchedule>();
            _signOnShortcutService = DependencyService.Get<ISignOnShortcutService>();
            PunchSiteSchedule = punchSiteSchedule;
            // Reads entry 0 of AccountAuthData, so at least one entry must exist, and roles are
            // matched by substring against lower-cased enum names, so one role string can match
            // several names.
            var userRole = SettingHelper.AccountAuthData[0].UserRole;

            // Admin or manager is tested first, so the employee branch below is reached only when
            // the role names neither of them.
            if (userRole.Contains(UserRoles.Admin.ToString().ToLower()) || userRole.Contains(UserRoles.Manager.ToString().ToLower()))
            {
            
                IsAccesible = true;
                IsLaunchInBrowserLinksVisible = true;
            }
            else if(userRole.Contains(UserRoles.Employee.ToString().ToLower()))
            {
                if (!userRole.Contains(UserRoles.Manager.ToString().ToLower()) && !userRole.Contains(UserRoles.Admin.ToString().ToLower()))
                {
                    // A plain employee in Personal mode is held to their own schedule, with the
                    // picker closed and SelectedEmployeeID set to their own PID so that period
                    // changes refetch for them. For example, a role of "employee" with mode
                    // "Personal" gives IsAccesible false and the user's own ID.
                    if (punchSiteSchedule == AppFeatureStatus.Personal.ToString())
                    {
                        IsAccesible = false;
                        SelectedEmployeeID = SettingHelper.AccountAuthData[0].fldEmployeePID.ToString();
                    }
                    else if (punchSiteSchedule == AppFeatureStatus.Off.ToString())
                    {
                        // In Off mode no employee ID is set, so a later period choice only clears
                        // IsLoading and fetches nothing.
                        IsAccesible = false;
                        
                    }
                    else
                    {
                  
                        // Any other mode, such as "All Employees", leaves the picker open to a
                        // plain employee.
                        IsAccesible = true;
                    }
                }
                else { IsAccesible = true; }
            }
            else { IsAccesible = true; }

            // The call is not awaited, so the constructor returns while the first fetch runs, and
            // that fetch catches its own errors.
            LoadScheduleAsync();
        }

        /// <summary>
        /// Reruns the initial load, which resets the range, the dates and the month name, but
        /// leaves SelectedEmployeeID as it is.
        /// </summary>
        public async Task RefreshPage()
        {
            await LoadScheduleAsync();
        }

        private async Task EmployeeCommandAssetCommandAsync()
        {
            try
            {
                var userRole = SettingHelper.AccountAuthData[0].UserRole;

                // The picker opens in "All Employees" mode even when Employee is still null, and
                // for an admin or manager only once the employee list has loaded; in any other
                // case the command does nothing.
                if (PunchSiteSchedule == "All Employees" ||
                    ((userRole.Contains(UserRoles.Manager.ToString().ToLower()) ||
                    userRole.Contains(UserRoles.Admin.ToString().ToLower())) && Employee != null))
                {
                    // The callback runs when the user makes a choice, so it raises IsLoading on
                    // its own, and the fetch it starts clears the flag again.
                    App.PushModalPage(new DropDownMenu(), new DropDownMenuViewModel(Employee, DropDownTypes.Employee, SelectedEmployeeID, EmployeeName, false, (value) =>
                    {
                        IsLoading = true;
                        EmployeeName = value.DisplayValue;
                        SelectedEmployeeID = value.ID;
                     
                        if (SelectedEmployeeID != null)
                        {
                            // Reuses the current period label, so the new employee's schedule is
                            // fetched for the same range, and the task is not awaited.
                            GetScheduleAsyncByEmployeeIDAndRange(SelectedPayPeriodID);
                        }

                    }), true, false);
                }
            }
            catch (Exception e)
            {
                // Any failure is reported first, and then the crash alert lets the user either
                // close the top modal or open the contact page.
                TrackError(e);
                var isAlertOk = await App.ShowCrashAlert();
                if (isAlertOk)
                {
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                }
                else
                {
                    App.PushModalPage(new ContactUsPage(), new ContactUsViewModel());
                }
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Created on first access and cached in the field, so bindings always receive the same
        /// instance.
        /// </summary>
        public Command BackCommand
        {
            get
            {
                return _backCommand ??
                 (_backCommand = new Command
                     (async () =>
                     {
                         await BackCommandAssetCommand();
                     }
                     ));
            }
        }


        public Command PeriodListCommand
        {
            get
            {
                return _periodListCommand ??
                 (_periodListCommand = new Command
                     (async () =>
                     {
                         await PeriodCommandAssetCommand();
                     }
                     ));
            }
        }
        public Command EmployeeCommand
        {
            get
            {
                return _employeeCommand ??
                 (_employeeCommand = new Command
                     (async () =>
                     {
                         await EmployeeCommandAssetCommandAsync();
                     }
                     ));
            }
        }

        /// <summary>
        /// The parameter must be a LaunchEventKey, because the Command&lt;LaunchEventKey&gt; is
        /// stored in a Command field.
        /// </summary>
        public Command LaunchInBrowserCommand
        {
            get
            {
                return _launchInBrowserCommand ??
                    (_launchInBrowserCommand = new Command<LaunchEventKey>
                        (async (LaunchEventKey launchEventKey) =>
                        {
                            await LaunchInBrowser(launchEventKey);
                        }
                        ));
            }
        }

        /// <summary>
        /// Set to true in the constructor only for admin or manager roles.
        /// </summary>
        public bool IsLaunchInBrowserLinksVisible
        {
            get => _isLaunchInBrowserLinksVisible;
            set
            {
                _isLaunchInBrowserLinksVisible = value;
                OnPropertyChanged(nameof(IsLaunchInBrowserLinksVisible));
            }
        }

        public List<Schedule> ScheduleList
        {
            get => _scheduleList;
            set
            {
                _scheduleList = value;
                OnPropertyChanged(nameof(ScheduleList));
            }
        }
        public List<ListItem> Employee
        {
            get => _employee;
            set
            {
                _employee = value;
                OnPropertyChanged(nameof(Employee));
            }
        }
        public List<ListItem> ScheduleRangeList
        {
            get => _scheduleRangeList;
            set
            {
                _scheduleRangeList = value;
                OnPropertyChanged(nameof(ScheduleRangeList));
            }
        }
        public string EmployeeName
        {
            get => _employeeName;
            set
            {
                _employeeName = value;
                OnPropertyChanged(nameof(EmployeeName));
            }
        }
        public string MonthName
        {
            get => _monthName;
            set
            {
                _monthName = value;
                OnPropertyChanged(nameof(MonthName));
            }
        }
        public string SelectedPayPeriodID
        {
            get => _selectedPayPeriodID;
            set
            {
                _selectedPayPeriodID = value;
                OnPropertyChanged(nameof(SelectedPayPeriodID));
            }
        }
        public Color Boxcolor
        {
            get => _boxcolor;
            set
            {
                _boxcolor = value;
                OnPropertyChanged(nameof(Boxcolor));
            }
        }
        public bool IsAccesible
        {
            get => _iSAccesible;
            set
            {
                _iSAccesible = value;
                OnPropertyChanged(nameof(IsAccesible));
            }
        }
        public bool IsDateRange
        {
            get => _isDateRange;
            set
            {
                _isDateRange = value;
                OnPropertyChanged(nameof(IsDateRange));
            }
        }
        public string SelectedEmployeeID
        {
            get => _selectedEmployeeID;
            set
            {
                _selectedEmployeeID = value;
                OnPropertyChanged(nameof(SelectedEmployeeID));
            }
        }
        public string SelectedFromDate
        {
            get => _selectedFromDate;
            set
            {
                _selectedFromDate = value;
                OnPropertyChanged(nameof(SelectedFromDate));
            }
        }
        public string SelectedThruDate
        {
            get => _selectedThruDate;
            set
            {
                _selectedThruDate = value;
                OnPropertyChanged(nameof(SelectedThruDate));
            }
        }

        public string PunchSiteSchedule
        {
            get => _punchSiteSchedule;
            set
            {
                _punchSiteSchedule = value;
                OnPropertyChanged(nameof(PunchSiteSchedule));
            }
        }

        /// <summary>
        /// When offline, only an alert is shown and every bound property keeps its current value.
        /// </summary>
        public async Task LoadScheduleAsync()
        {
            if (App.IsConnected)
            {
                await GetScheduleAsync();
            }
            else
            {
                await App.ShowNetworkConnectionAlert();
            }
        }

        private async Task GetScheduleAsync()
        {
            try
            {
                // Convert.ToInt64 throws on non-numeric text, which the catch below handles, while
                // the employee PID goes through TryConvert with a default of 0, so accounts with
                // no employee PID still load.
                var accountPID = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
                var AccKey = SettingHelper.AccountAuthData[0].fldAccountKey;
                var fldAdminPID = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAdminPID);
                var ManagerPID = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldManagerPID);
                var employeePID = TryConvert.ToInt64(SettingHelper.AccountAuthData[0].fldEmployeePID, 0);
                var userRole = SettingHelper.AccountAuthData[0].UserRole;

                if (userRole.Contains(UserRoles.Admin.ToString().ToLower()) || userRole.Contains(UserRoles.Manager.ToString().ToLower()))
                {
                    // Admins and managers start with a placeholder until they pick an employee.
                    EmployeeName = "Please Select";
                }
                IsLoading = true;
                // Zeros and one fixed date string for both from and thru make up the initial
                // request, and the ranges used afterwards are read from its response.
                var scheduleList = await _scheduleService.GetAllScheduleAsync(accountPID, AccKey, 0, fldAdminPID, ManagerPID, employeePID, 0, "1/1/1900", "1/1/1900", true);
                IsLoading = false;

                if (scheduleList != null)
                {
                    // Only the Personal branch assigns ScheduleList from this response, while the
                    // other branch leaves it for the employee fetch.
                    if (PunchSiteSchedule == AppFeatureStatus.Personal.ToString())
                    {
                        if (scheduleList != null)
                        {
                            if (userRole.Contains(UserRoles.Admin.ToString().ToLower()) || userRole.Contains(UserRoles.Manager.ToString().ToLower()))
                            {
                                // Only admins and managers receive the employee list for the
                                // picker in Personal mode.
                                Employee = scheduleList.EmployeeList;
                            }
                            // For a pure employee, the month name comes from the first schedule,
                            // or the no-schedules text when the condition fails.
                            if (userRole.Contains(UserRoles.Employee.ToString().ToLower()))
                            {
                                if (!userRole.Contains(UserRoles.Admin.ToString().ToLower()))
                                {
                                    if (!userRole.Contains(UserRoles.Manager.ToString().ToLower()))
                                    {
                                        if (ScheduleList != null && scheduleList.ScheduleList.Count > 0)
                                        {
                                            MonthName = scheduleList.ScheduleList[0].MonthName;
                                        }
                                        else
                                        {
                                            MonthName = "NO PUBLISHED SCHEDULES";
                                        }
                                    }
                                }
                            }

                            // The first range becomes the selected period, and its label gives the
                            // from and thru dates.
                            if (scheduleList.ScheduleRangeList != null && scheduleList.ScheduleRangeList.Count > 0)
                            {
                                SelectedPayPeriodID = scheduleList.ScheduleRangeList[0].DisplayValue;
                                // For example, a label "X thru Y" splits into "X" and "Y", which
                                // become SelectedFromDate and SelectedThruDate.
                                var payPeriods = SelectedPayPeriodID.Split(new[] { " thru " }, StringSplitOptions.None);
                                // A label without exactly one " thru " (such as "X thru Y thru Z",
                                // which yields three parts) returns early, so ScheduleRangeList,
                                // ScheduleList and IsDateRange are not updated, although
                                // SelectedPayPeriodID already holds the label.
                                if (payPeriods.Length != 2) return;
                                SelectedFromDate = payPeriods[0];
                                SelectedThruDate = payPeriods[1];
                                ScheduleRangeList = scheduleList.ScheduleRangeList;
                                ScheduleList = scheduleList.ScheduleList;
                                IsDateRange = false;
                            }
                            else
                            {
                                
                                IsDateRange = true;
                            }

                        }
                    }
                    else {
                        // Outside Personal mode the employee list is always assigned and the name
                        // is reset to the placeholder, whatever the role.
                        if (scheduleList != null)
                        {
                            Employee = scheduleList.EmployeeList;
                            EmployeeName = "Please Select";

                            // Same range handling as the Personal branch, except that ScheduleList
                            // is not assigned here.
                            if (scheduleList.ScheduleRangeList != null && scheduleList.ScheduleRangeList.Count != 0)
                            {
                                SelectedPayPeriodID = scheduleList.ScheduleRangeList[0].DisplayValue;
                                var payPeriods = SelectedPayPeriodID.Split(new[] { " thru " }, StringSplitOptions.None);
                                if (payPeriods.Length != 2) return;
                                SelectedFromDate = payPeriods[0];
                                SelectedThruDate = payPeriods[1];
                                ScheduleRangeList = scheduleList.ScheduleRangeList;
                                
                                IsDateRange = false;
                            }
                            else
                            {
                                IsDateRange = true;
                                
                            }

                        }
                    }
                    // This runs for both branches, so the month name can be refreshed from the
                    // first schedule of the response.
                    if (ScheduleList != null && scheduleList.ScheduleList.Count > 0)
                    {
                        MonthName = scheduleList.ScheduleList[0].MonthName;
                    }
                }
            }
            catch (Exception e)
            {
                TrackError(e);
                var isAlertOk = await App.ShowCrashAlert();
                if (isAlertOk)
                {
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                }
                else
                {
                    App.PushModalPage(new ContactUsPage(), new ContactUsViewModel());
                }
            }
            finally
            {
                IsLoading = false;
            }

        }

        /// <summary>
        /// Opens only after a load has filled ScheduleRangeList, and otherwise does nothing.
        /// </summary>
        private async Task PeriodCommandAssetCommand()
        {
            try
            {
                if (ScheduleRangeList != null)
                {
                    // The current label is passed both as the selected value and as the display
                    // text.
                    App.PushModalPage(new DropDownMenu(), new DropDownMenuViewModel(ScheduleRangeList, DropDownTypes.ScheduleFromThru, SelectedPayPeriodID, SelectedPayPeriodID, false, (value) =>
                    {
                        IsLoading = true;
                        SelectedPayPeriodID = value.DisplayValue;
                        // Without an employee ID no fetch will clear the loading flag, so the else
                        // branch clears it here.
                        if (SelectedEmployeeID != null)
                        {
                            GetScheduleAsyncByEmployeeIDAndRange(SelectedPayPeriodID);
                        }
                        else
                        {
                            IsLoading = false;
                        }
                    }), true, false);
                }
            }
            catch (Exception e)
            {
                TrackError(e);
                var isAlertOk = await App.ShowCrashAlert();
                if (isAlertOk)
                {
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                }
                else
                {
                    App.PushModalPage(new ContactUsPage(), new ContactUsViewModel());
                }
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// The offline check runs before the try block, so its alert is not covered by the crash
        /// handling.
        /// </summary>
        public async Task GetScheduleAsyncByEmployeeIDAndRange(string fromThruDate)
        {
            if (!App.IsConnected)
            {
                await App.ShowNetworkConnectionAlert();
                return;
            }
            try
            {

                // A blank label returns before any request is made, and the finally block still
                // clears IsLoading.
                if (string.IsNullOrWhiteSpace(fromThruDate))
                {
                    return;
                }
                var accountPID = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
                var AccKey = SettingHelper.AccountAuthData[0].fldAccountKey;
                var fldAdminPID = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAdminPID);
                var ManagerPID = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldManagerPID);
                // Convert.ToInt64 turns a null SelectedEmployeeID into 0 and throws on non-numeric
                // text, which is caught below.
                var employeePID = Convert.ToInt64(SelectedEmployeeID);

                // Same split as the initial load: a label that does not yield exactly two parts
                // returns before the request and leaves the dates unchanged.
                var payPeriods = fromThruDate.Split(new[] { " thru " }, StringSplitOptions.None);
                if (payPeriods.Length != 2) return;
                SelectedFromDate = payPeriods[0];
                SelectedThruDate = payPeriods[1];
                IsLoading = true;
                // The same call as the initial load, but with the selected employee and the split
                // dates in place of the fixed ones.
                var scheduleList = await _scheduleService.GetAllScheduleAsync(accountPID, AccKey, 0, fldAdminPID, ManagerPID, employeePID, 0, SelectedFromDate, SelectedThruDate, true);
                IsLoading = false;
                if (scheduleList != null)
                {
                  
                    // Each successful response replaces both the employee list and the schedule
                    // list.
                    Employee = scheduleList.EmployeeList;
                    ScheduleList = scheduleList.ScheduleList;
                    if (ScheduleList != null && scheduleList.ScheduleList.Count > 0)
                    {
                        MonthName = scheduleList.ScheduleList[0].MonthName;
                    }
                    else
                    {
                        // A null or empty schedule list shows the no-schedules text instead of a
                        // month name.
                        MonthName = "NO PUBLISHED SCHEDULES";
                    }

                    // This tests the range list and its count from the new response.
                    // If the response's range list is empty, IsDateRange is set to true.
                    if (scheduleList.ScheduleRangeList != null && scheduleList.ScheduleRangeList.Count > 0)
                    {
                        IsDateRange = false;
                    }
                    else
                    {
                        IsDateRange = true;
                    }
                }
            }
            catch (Exception e)
            {
                TrackError(e);
                var isAlertOk = await App.ShowCrashAlert();
                if (isAlertOk)
                {
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                }
                else
                {
                    App.PushModalPage(new ContactUsPage(), new ContactUsViewModel());
                }
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Sends "RefreshDashboard" with this view model as sender before popping the modal, so
        /// that subscribers can reload, and always returns true.
        /// </summary>
        public override async Task<bool> BackCommandAssetCommand()
        {
            MessagingCenter.Send(this, "RefreshDashboard", "RefreshDashboard");
            await Application.Current.MainPage.Navigation.PopModalAsync();
            return true;
        }

        /// <summary>
        /// Unlike the schedule fetches, failures here are only tracked, with no crash alert or
        /// navigation.
        /// </summary>
        private async Task LaunchInBrowser(LaunchEventKey launchEventKey)
        {
            try
            {
                // Offline, only the alert is shown and the service is not called.
                if (!App.IsConnected)
                {
                    await App.ShowNetworkConnectionAlert();
                    return;
                }

                await _signOnShortcutService.LaunchInBrowser(launchEventKey);
            }
            catch (Exception e)
            {
                TrackError(e);
            }
        }
    }
}
