/*
 * Backs the modal punch-map filter. The constructor seeds the date and employee from the caller's
 * values, enables the employee picker by role, and starts loading both the employee list and a
 * one-day punch count. Picking an employee in the drop-down updates SelectedEmployeeID and
 * EmployeeName. Apply and Back both pop the modal and tell the punch map page underneath that the
 * filter closed; Apply also hands it the chosen employee and date for a refresh. Every role
 * decision reads the first entry of SettingHelper.AccountAuthData and tests whether its UserRole
 * contains the lowercased Admin or Manager enum name.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using ZenlaNor.Enums;
using ZenlaNor.Helpers;
using ZenlaNor.Interfaces;
using ZenlaNor.Interfaces.Entities;
using ZenlaNor.Models.Entities;
using ZenlaNor.Views;
using ZenlaNor.Views.Custom;
using Xamarin.Forms;

namespace ZenlaNor.ViewModels
{
    public class PunchMapFilterViewModel : BaseViewModel
    {
        private readonly IEmployee _employeeService = DependencyService.Get<IEmployee>();
        private readonly IPunchMap _punchMapService = DependencyService.Get<IPunchMap>();
        private Command _backCommand;
        private Command _applyFilterCommand;
        private Command _employeeCommand;
        /// <summary>
        /// Items shown by the employee drop-down, rebuilt on each load as one ID/DisplayValue pair
        /// per employee, with a leading "All" entry whose ID is "0" for admins and managers.
        /// </summary>
        private List<ListItem> _employee;
        private List<ListItem> _employeesList;
        private string _employeeName;
        private bool _employeePickerEnabled;
        private int _punchCount;
        /// <summary>
        /// Label shown next to PunchCount; it switches to the singular form when exactly one punch
        /// is found.
        /// </summary>
        private string _punchesFoundText = "Punches Found";
        /// <summary>
        /// Employee ID held as a string; the loads treat null as "0", which means everyone for
        /// admins and managers and the user's own punches for anyone else.
        /// </summary>
        private string _selectedEmployeeID;
        private DateTime _date;

        public Command BackCommand =>
            _backCommand ?? (_backCommand =
                new Command(async () => { await BackCommandAssetCommand(); }));

        public Command EmployeeCommand =>
            _employeeCommand ?? (_employeeCommand =
                new Command(async () => { await EmployeeCommandAssetCommandAsync(); }));

        public Command ApplyFilterCommand =>
            _applyFilterCommand ?? (_applyFilterCommand =
                new Command(async (object button) =>
                    { await ApplyFilterCommandAssetCommandAsync(button); }));

        public int PunchCount
        {
            get => _punchCount;
            set
            {
                _punchCount = value;
                OnPropertyChanged(nameof(PunchCount));
            }
        }

        public string PunchesFoundText
        {
            get => _punchesFoundText;
            set
            {
                _punchesFoundText = value;
                OnPropertyChanged(nameof(PunchesFoundText));
            }
        }

        public bool EmployeePickerEnabled
        {
            get => _employeePickerEnabled;
            set
            {
                _employeePickerEnabled = value;
                OnPropertyChanged(nameof(EmployeePickerEnabled));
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

        public string SelectedEmployeeID
        {
            get
            {
                return _selectedEmployeeID;
            }
            set
            {
                _selectedEmployeeID = value;
                OnPropertyChanged(nameof(SelectedEmployeeID));
            }
        }

        public List<ListItem> EmployeesList
        {
            get => _employeesList;
            set
            {
                _employeesList = value;
                OnPropertyChanged(nameof(EmployeesList));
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

        public DateTime Date
        {
            get => _date;
            set
            {
                _date = value;
                OnPropertyChanged(nameof(Date));
            }
        }

        public bool IsFromDashboardTabItem { get; set; }

        /// <summary>
        /// An empty startEndDate falls back to the current date, and an empty empId leaves
        /// SelectedEmployeeID null.
        /// </summary>
        public PunchMapFilterViewModel(string empId, string startEndDate, bool isFromDashboardTabItem)
        {
            IsFromDashboardTabItem = isFromDashboardTabItem;
            Date = !string.IsNullOrEmpty(startEndDate) ? TryConvert.ToDateTime(startEndDate) : DateTime.Now;
            if (!string.IsNullOrEmpty(empId))
            {
                SelectedEmployeeID = empId;
            }
            EmployeePickerEnabled = true;
            // The picker stays enabled only for roles containing "manager" or "admin"; other users
            // see it disabled and, per GetAvailableEmployeesAsync, only their own record.
            var role = SettingHelper.AccountAuthData[0].UserRole;
            if (!role.Contains(UserRoles.Manager.ToString().ToLower()) &&
                !role.Contains(UserRoles.Admin.ToString().ToLower()))
            {
                EmployeePickerEnabled = false;
            }

            // Neither load is awaited: the constructor does not wait for them, they run side by
            // side, and an exception in either is not observed here.
            _ = LoadEmployeesAsync();
            _ = UpdatePunchesFoundTextAsync();
        }

        /// <summary>
        /// Loads only when online. Offline it shows the network alert and leaves Employee as it
        /// was; on first open that is null, which keeps EmployeeCommand from opening the picker.
        /// </summary>
        public async Task LoadEmployeesAsync()
        {
            if (App.IsConnected)
            {
                await GetAvailableEmployeesAsync();
            }
            else
            {
                await App.ShowNetworkConnectionAlert();
            }
        }

        /// <summary>
        /// Back closes without applying: the page underneath still gets FilterClosed, so the filter
        /// can be opened again, but no RefreshMap.
        /// </summary>
        public override async Task<bool> BackCommandAssetCommand()
        {
            await CloseFilterView(false);
            return true;
        }

        /// <summary>
        /// The command parameter must be the tapped Button. It is disabled while the filter closes
        /// so repeated taps cannot pop the modal twice, and it is re-enabled afterwards.
        /// </summary>
        private async Task ApplyFilterCommandAssetCommandAsync(object button)
        {
            var applyButton = (Button)button;
            applyButton.IsEnabled = false;
            await CloseFilterView(true);
            applyButton.IsEnabled = true;
        }

        /// <summary>
        /// The modal is popped first, so the page lookup runs with the filter already off the
        /// navigation stack. From a dashboard tab, the map page is the dashboard view model's
        /// CurrentPage; otherwise it is the current page itself. If the page is not a
        /// PunchMapScreenPage, currentPage is null and both calls are skipped.
        /// </summary>
        private async Task CloseFilterView(bool applyFilters)
        {
            await App.Current.MainPage.Navigation.PopModalAsync();
            if (IsFromDashboardTabItem)
            {
                var dashboardPage = (DashboardViewModel)(App.GetCurrentPage(Application.Current.MainPage) as DashboardPage).Content.BindingContext;
                var currentPage = dashboardPage.CurrentPage as PunchMapScreenPage;
                currentPage?.FilterClosed();
                // The date is sent as invariant-culture text so its format does not depend on the
                // device locale.
                if (applyFilters)
                {
                    var param = new EmployeePunchMapRefreshParameters
                    {
                        EmployeeId = SelectedEmployeeID,
                        IsFromPunchMap = true,
                        StartEndDates = Date.ToString(CultureInfo.InvariantCulture)
                    };
                    currentPage?.RefreshMap(param);
                }
            }
            else
            {
                var currentPage = App.GetCurrentPage(Application.Current.MainPage) as PunchMapScreenPage;
                currentPage?.FilterClosed();
                if (applyFilters)
                {
                    var param = new EmployeePunchMapRefreshParameters
                    {
                        EmployeeId = SelectedEmployeeID,
                        IsFromPunchMap = true,
                        StartEndDates = Date.ToString(CultureInfo.InvariantCulture)
                    };
                    currentPage?.RefreshMap(param);
                }
            }
        }

        /// <summary>
        /// Re-checks the role at tap time and does nothing until the employee list exists. The
        /// drop-down gets the list with the current ID and name, and its callback writes the user's
        /// pick back into this view model.
        /// </summary>
        private async Task EmployeeCommandAssetCommandAsync()
        {
            try
            {
                var role = SettingHelper.AccountAuthData[0].UserRole;
                if (role.Contains(UserRoles.Admin.ToString().ToLower()) ||
                    role.Contains(UserRoles.Manager.ToString().ToLower()))
                {
                    if (Employee != null)
                    {
                        App.PushModalPage(
                            new DropDownMenu(),
                            new DropDownMenuViewModel(
                                Employee,
                                DropDownTypes.Employee,
                                SelectedEmployeeID,
                                EmployeeName,
                                false, (value) =>
                                {
                                    // The ID first: the name's TextChanged recounts the punches for the selected ID.
                                    SelectedEmployeeID = value.ID;
                                    EmployeeName = value.DisplayValue;
                                }),
                            true,
                            false);
                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                var response = await App.ShowCrashAlert();
                if (response)
                    await App.Current.MainPage.Navigation.PopModalAsync();
                else
                    App.PushModalPage(new ContactUsPage(), new ContactUsViewModel());
            }
        }

        /// <summary>
        /// Chooses the lookup scope from the role. An admin clears both managerId and employeeId
        /// and gets every employee in the account. A manager clears employeeId and gets the
        /// employees under their manager PID. Anyone else is looked up singly by their employee
        /// PID. Example: a manager with fldManagerPID 12 calls GetAllEmployeesAsync with managerId
        /// 12, gets an "All" row first and, with no prior selection, ends with SelectedEmployeeID
        /// "0" and EmployeeName "All".
        /// </summary>
        private async Task GetAvailableEmployeesAsync()
        {
            // Rows are later added to this same instance with Add, which raises no PropertyChanged
            // for Employee.
            Employee = new List<ListItem>();
            long managerId = SettingHelper.AccountAuthData[0].fldManagerPID;
            long employeeId = SettingHelper.AccountAuthData[0].fldEmployeePID;
            long accountID = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
            string accountKey = SettingHelper.AccountAuthData[0].fldAccountKey;
            string role = SettingHelper.AccountAuthData[0].UserRole;
            long additionalAdminID = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAdditionalAdminPID);
            string sessionEmail = SettingHelper.SessionData.Email;

            // Role and admin id passed to the single-employee lookup. An admin with an
            // additional-admin PID acts as Administrator under that PID, any other admin as Owner
            // under the account PID, and a manager as Manager under the manager PID.
            SELLATIXRole SELLATIXRole = SELLATIXRole.Owner;
            long adminId = 0;

            if (SettingHelper.AccountAuthData[0].UserRole.Contains(UserRoles.Admin.ToString().ToLower()))
            {
                if (additionalAdminID > 0)
                {
                    adminId = additionalAdminID;
                    SELLATIXRole = SELLATIXRole.Administrator;
                }
                else
                {
                    adminId = accountID;
                    SELLATIXRole = SELLATIXRole.Owner;
                }
            }
            else if (SettingHelper.AccountAuthData[0].UserRole.Contains(UserRoles.Manager.ToString().ToLower()))
            {
                adminId = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldManagerPID);
                SELLATIXRole = SELLATIXRole.Manager;
            }

            if (role.Contains(UserRoles.Admin.ToString().ToLower()))//administrator
            {
                managerId = 0;
                employeeId = 0; //retrieve all employee's 
            }
            else
            if(role.Contains(UserRoles.Manager.ToString().ToLower()))//Manager
            {
                employeeId = 0; //retrieve all employee's for selected manager
            }

            // With no selection the match target is "0", which selects the "All" row for admins
            // and managers.
            string selectId = SelectedEmployeeID ?? "0";

            var availableEmployees = new List<Models.Entities.Employee>();
            if (employeeId == 0)
            {
                Employees employeesData = await _employeeService.GetAllEmployeesAsync(accountID, accountKey, managerId);
                if (employeesData != null)
                {
                    availableEmployees.AddRange(employeesData.EmployeeList);
                }
            }
            else
            {
                // Reached only when employeeId is still non-zero, which means a user with neither
                // role. selectId is forced to that employee's ID, so their single entry becomes
                // the selection whatever ID was passed in.
                Models.Entities.Employee employeedata = await _employeeService.GetEmployeeByIdAsync(accountID,accountKey,0, employeeId, sessionEmail, SELLATIXRole, adminId);
                availableEmployees.Add(employeedata);
                selectId = employeeId.ToString();
            }

            if (role.Contains(UserRoles.Admin.ToString().ToLower()) ||
                role.Contains(UserRoles.Manager.ToString().ToLower()))
            {
                // The added "All" row uses ID "0", which UpdatePunchesFoundTextAsync passes on as
                // employee 0 for admins and managers.
                availableEmployees.Insert(0, new Models.Entities.Employee() { EmployeeID = "0", EmployeeName = "All" });
            }
            
            foreach (var employee in availableEmployees)
            {
                var item = new ListItem
                {
                    ID = employee.EmployeeID,
                    DisplayValue = employee.EmployeeName
                };
                
                Employee.Add(item);

                if (employee.EmployeeID == selectId)
                {
                    SelectedEmployeeID = employee.EmployeeID;
                    // When EmployeeName is null, the label falls back to "LastName, FirstName".
                    EmployeeName = employee.EmployeeName ?? $"{employee.LastName}, {employee.FirstName}";
                }
            }
        }

        /// <summary>
        /// Counts the punches for one calendar day, with the filter Date used as both start and
        /// end. Admins query with managerId 0 and managers with their own manager PID. For other
        /// users an ID of "0" is replaced by their own employee PID. Example: an employee with PID
        /// 42 and no selection queries empId 42 under their manager PID.
        /// </summary>
        public async Task UpdatePunchesFoundTextAsync()
        {
            string id = SelectedEmployeeID ?? "0";
            long accountId = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
            string accountKey = SettingHelper.AccountAuthData[0].fldAccountKey;
            // Convert.ToInt64 throws FormatException when the ID is not numeric.
            long empId = Convert.ToInt64(id);
            long managerId;
            managerId = managerId = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldManagerPID);

            string role = SettingHelper.AccountAuthData[0].UserRole;
            if (role.Contains(UserRoles.Admin.ToString().ToLower()))
            {
                managerId = 0;
            }
            else if(! role.Contains(UserRoles.Manager.ToString().ToLower()) && id == "0")
            {
                empId = SettingHelper.AccountAuthData[0].fldEmployeePID;
            }

            string startDate = Date.ToStringN("MM/dd/yyyy");
            string endDate = startDate;

            PunchMaps getPunchMapDetails =
                await _punchMapService.GetPunchMapLocationList(
                    accountId,
                    accountKey,
                    managerId,
                    empId,
                    startDate,
                    endDate);

            // A null result leaves the previous count and label in place.
            if (getPunchMapDetails != null)
            {
                PunchCount = getPunchMapDetails.PunchList.Count;
                PunchesFoundText = PunchCount == 1 ? "Punch Found" : "Punches Found";
            }
        }
    }
}
