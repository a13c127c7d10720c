/*
 * Backs the PTO dashboard, which loads per-type PTO summaries for one employee and, for admins and
 * managers, an employee picker and a dashboard summary. The constructor derives the manager view
 * from the first auth entry's role text and starts LoadPTOAsync without awaiting it. A manager's
 * first load also asks for the employee list. After that, picking an employee reloads through the
 * SelectedEmployee setter, and _isEmployeeListLoaded keeps that setter from reloading while the
 * list is first being filled. Tapping a PTO type, "view all" and "add" each open a modal page for
 * the current employee, who is the selected one or else the signed-in user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using ZenlaNor.Enums;
using ZenlaNor.Helpers;
using ZenlaNor.Interfaces;
using ZenlaNor.Models.Entities;
using ZenlaNor.Views;
using Xamarin.Forms;

namespace ZenlaNor.ViewModels
{
    /// <summary>
    /// PTO tab: the hours accrued, used and remaining per PTO type for one employee, and who is off.
    /// </summary>
    public class PtoDashboardViewModel : BaseViewModel
    {
        private readonly IPto _ptoService;
        private List<Pto> _ptoSummaryList;
        private List<ListItem> _employeeList;
        private ListItem _selectedEmployee;
        private Pto _selectedPto;
        private PTODashboardSummary _dashboardSummary;
        /// <summary>
        /// False until a load has finished choosing an employee; it gates both the setter's reload
        /// and the request for the employee list.
        /// </summary>
        private bool _isEmployeeListLoaded;

        private Command _backCommand;
        public Command BackCommand => _backCommand ?? (_backCommand = new Command(async () => await BackCommandAssetCommand()));
        private Command _addPTOCommand;
        public Command AddPTOCommand => _addPTOCommand ?? (_addPTOCommand = new Command(AddPTO));
        private Command _viewAllRequestsCommand;
        /// <summary>
        /// A null type opens the requests of every PTO type.
        /// </summary>
        public Command ViewAllRequestsCommand => _viewAllRequestsCommand ?? (_viewAllRequestsCommand = new Command(() => OpenRequests(null)));

        public bool IsMainTabItem { get; }
        public bool IsManagerView { get; }

        public List<Pto> PTOSummaryList { get => _ptoSummaryList; set { _ptoSummaryList = value; OnPropertyChanged(); } }
        public List<ListItem> EmployeeList { get => _employeeList; set { _employeeList = value; OnPropertyChanged(); } }
        public PTODashboardSummary DashboardSummary { get => _dashboardSummary; set { _dashboardSummary = value; OnPropertyChanged(); } }

        public ListItem SelectedEmployee
        {
            get => _selectedEmployee;
            set
            {
                // Setting the same item again neither raises a change nor reloads.
                if (_selectedEmployee == value)
                    return;
                _selectedEmployee = value;
                OnPropertyChanged();
                if (value != null && _isEmployeeListLoaded)
                {
                    // Not awaited; LoadPTOAsync shows the network alert itself and catches its own
                    // errors.
                    LoadPTOAsync();
                }
            }
        }

        /// <summary>
        /// Tapping a PTO type opens that type's requests.
        /// </summary>
        public Pto SelectedPto
        {
            get => _selectedPto;
            set
            {
                // The selection is cleared right after the page opens, so tapping the same type
                // again sets a non-null value and opens it again; the second notification lets the
                // list drop its highlight.
                _selectedPto = value;
                OnPropertyChanged();
                if (value != null)
                {
                    OpenRequests(value);
                    _selectedPto = null;
                    OnPropertyChanged();
                }
            }
        }

        public PtoDashboardViewModel(bool isMainTabItem) : base(null)
        {
            IsMainTabItem = isMainTabItem;
            _ptoService = DependencyService.Get<IPto>();
            var role = SettingHelper.AccountAuthData[0].UserRole;
            // Roles match by substring against the lower-cased enum names, so any role text
            // containing "admin" or "manager" gets the manager view.
            IsManagerView = role.Contains(UserRoles.Admin.ToString().ToLower()) || role.Contains(UserRoles.Manager.ToString().ToLower());
            LoadPTOAsync();
        }

        /// <summary>
        /// With no employee selected, this falls back to the signed-in user's own employee ID and
        /// user name.
        /// </summary>
        private string CurrentEmployeeId => SelectedEmployee?.ID ?? SettingHelper.AccountAuthData[0].fldEmployeePID.ToString();

        private string CurrentEmployeeName => SelectedEmployee?.DisplayValue ?? SettingHelper.AccountAuthData[0].UserName;

        public async Task LoadPTOAsync()
        {
            if (!App.IsConnected)
            {
                await App.ShowNetworkConnectionAlert();
                return;
            }

            try
            {
                var authData = SettingHelper.AccountAuthData[0];
                long accountId = Convert.ToInt64(authData.fldAccountPID);
                // Admins send 0 as the manager ID; everyone else sends their own fldManagerPID.
                long managerId = authData.UserRole.Contains(UserRoles.Admin.ToString().ToLower()) ? 0 : authData.fldManagerPID;

                IsLoading = true;
                // The employee list is requested only on a manager's first load; an employee ID
                // that does not parse is sent as 0.
                var ptos = await _ptoService.GetAllPTO(accountId, authData.fldAccountKey, managerId, TryConvert.ToInt64(CurrentEmployeeId, 0), IsManagerView && !_isEmployeeListLoaded, IsMainTabItem);
                if (ptos != null)
                {
                    // Example: the list arrives without the requested ID. The flag is set true
                    // before SelectedEmployee is assigned, so the setter starts a new load for the
                    // first employee and this load returns without using its balances. When the ID
                    // is found, the flag stays false, the setter does not reload, and the balances
                    // below are shown.
                    if (!_isEmployeeListLoaded && ptos.EmployeeList != null && ptos.EmployeeList.Count > 0)
                    {
                        EmployeeList = ptos.EmployeeList;
                        var requested = ptos.EmployeeList.FirstOrDefault(x => x.ID == ptos.EmployeeID);
                        // A user who is not an employee starts on the first employee of the list, so the
                        // balances are read again for that employee.
                        _isEmployeeListLoaded = requested == null;
                        SelectedEmployee = requested ?? ptos.EmployeeList.First();
                        if (requested == null)
                            return;
                    }
                    _isEmployeeListLoaded = true;
                    // A missing summary list is shown as an empty one.
                    PTOSummaryList = ptos.PTOSummaryList ?? new List<Pto>();
                }

                // Reached only when this load shows its balances; a load that handed over to the
                // setter leaves the summary to that new load.
                if (IsManagerView)
                {
                    DashboardSummary = await _ptoService.GetPTODashboardSummary(accountId, authData.fldAccountKey, managerId, IsMainTabItem);
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            finally
            {
                // Runs on every path through the try, including the early return above.
                IsLoading = false;
            }
        }

        private void OpenRequests(Pto pto)
        {
            // The request list takes at most six months at a time: three before and three after today.
            var today = DateTime.Today;
            // The range runs from 90 days before today to 90 days after, in MM/dd/yyyy; the final
            // argument is true only when no PTO type was given.
            App.PushModalPage(new PTORequestPage(), new PtoRequestViewModel(pto, CurrentEmployeeId, CurrentEmployeeName, "",
                today.AddDays(-90).ToString("MM/dd/yyyy"), today.AddDays(90).ToString("MM/dd/yyyy"), pto == null));
        }

        private void AddPTO()
        {
            // A null PTO opens the edit page for a new request for the current employee.
            App.PushModalPage(new PTOEditPage(), new PtoEditViewModel(null, CurrentEmployeeId));
        }
    }
}
