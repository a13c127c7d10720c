/*
 * Loads PTO requests and shows them grouped by employee name, with an employee picker and an
 * optional date-range filter. The constructor stores the incoming filter values and starts
 * LoadPTOAsync. The date-filter command also goes through LoadPTOAsync, which checks connectivity
 * and then calls GetPTORequestAsync. That method builds service arguments from the first stored
 * account entry and validates the range when dates apply. It fetches through the IPto service,
 * then replaces the grouped collection, the hour total and each item's status color and icon.
 * Selecting an item opens an edit page and clears the selection at once.
 */
using ZenlaNor.Enums;
using ZenlaNor.Helpers;
using ZenlaNor.Interfaces;
using ZenlaNor.Models.Entities;
using ZenlaNor.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Microsoft.AppCenter.Crashes;
using System.Globalization;

namespace ZenlaNor.ViewModels
{
    public class PtoRequestViewModel : BaseViewModel
    {
        /// <summary>
        /// Resolved from DependencyService in the constructor; every load goes through it.
        /// </summary>
        private readonly IPto _ptoService;


        /// <summary>
        /// Starts as an empty collection so the list has a source before the first load; each load
        /// replaces it with a new collection.
        /// </summary>
        private ObservableCollection<GroupListDataPto> _groupListDataList = new ObservableCollection<GroupListDataPto>();

       

        /// <summary>
        /// Filled from the last service response; EmployeeCommand does nothing while this is still
        /// null, i.e. before a load has returned data.
        /// </summary>
        private List<ListItem> _employee;
        public List<ListItem> Employee
        {
            get => _employee;
            set
            {
                _employee = value;
                OnPropertyChanged("Employee");
            }
        }

        
        private Command _backCommand;
        public Command BackCommand
        {
            get { return _backCommand ?? (_backCommand = new Command(async () => await BackCommandAssetCommand())); }
        }
        public ObservableCollection<GroupListDataPto> GroupListDataList
        {
            get => _groupListDataList;
            set
            {
                if (_groupListDataList != value)
                {
                    _groupListDataList = value;
                    OnPropertyChanged("GroupListDataList");
                }
            }
        }
        private List<PtoTypeListItem> _ptoTypes;

        public List<PtoTypeListItem> PTOTypes
        {
            get => _ptoTypes;
            set
            {
                _ptoTypes = value;
                OnPropertyChanged("PTOTypes");
            }
        }
        private List<PtoListItem> _pTOList;
        public List<PtoListItem> PTOList
        {
            get => _pTOList;
            set
            {
                _pTOList = value;
                OnPropertyChanged("PTOList");
            }
        }

        private PtoListItem _pTORequestSelectedItem;
        /// <summary>
        /// SelectedItem Command
        /// </summary>
        public PtoListItem PTORequestSelectedItem
        {
            get
            {
                return _pTORequestSelectedItem;
            }
            set
            {
                // The tapped item is handed to PTOListviewItemSelected and the field is then reset
                // to null, so the list keeps no lasting selection and tapping the same row again
                // triggers it again.
                _pTORequestSelectedItem = value;
                PTOListviewItemSelected(value);
                _pTORequestSelectedItem = null;
                OnPropertyChanged("PTORequestSelectedItem");
            }
        }
        private Color _punchColor;
        public Color PunchColor
        {
            get => _punchColor;
            set
            {
                _punchColor = value;
                OnPropertyChanged("PunchColor");
            }
        }
        /// <summary>
        /// Starts as the constructor's employee ID and changes only through the picker callback;
        /// date-filter reloads use it, while EmployeeID keeps the value passed in.
        /// </summary>
        private string _selectedEmployeeID;
        public string SelectedEmployeeID
        {
            get => _selectedEmployeeID;
            set
            {
                _selectedEmployeeID = value;
                OnPropertyChanged("SelectedEmployeeID");
            }
        }

        private Command _employeeCommand;
        public Command EmployeeCommand
        {
            get { return _employeeCommand ?? (_employeeCommand = new Command(async () => await EmployeeCommandAssetCommandAsync())); }
        }

        private Command _applyDateFilterCommand;
        public Command ApplyDateFilterCommand
        {
            get
            {
                return _applyDateFilterCommand ?? (_applyDateFilterCommand = new Command(async () => await ApplyDateFilterCommandAsync()));
            }
        }
        private string _totalHours;
        public string TotalHours
        {
            get => _totalHours;
            set
            {
                _totalHours = value;
                OnPropertyChanged("TotalHours");
            }
        }
        private string _employeeName;
        public string EmployeeName
        {
            get => _employeeName;
            set
            {
                _employeeName = value;
                OnPropertyChanged("EmployeeName");
            }
        }
        private string _status;
        public string Status
        {
            get => _status;
            set
            {
                _status = value;
                OnPropertyChanged("Status");
            }
        }

        private Pto _PTOObject;

        public Pto PTOObject
        {
            get => _PTOObject;
            set
            {
                _PTOObject = value;
                OnPropertyChanged("PTOObject");
            }
        }

        private string _employeeId;
        public string EmployeeID
        {
            get => _employeeId;
            set
            {
                _employeeId = value;
                OnPropertyChanged("EmployeeID");
            }
        }
       
        private bool _isDateFiltersVisible;
        public bool IsDateFiltersVisible
        {
            get => _isDateFiltersVisible;
            set
            {
                _isDateFiltersVisible = value;
                OnPropertyChanged("IsDateFiltersVisible");
            }
        }

        private DateTime _startDate;
        public DateTime StartDate
        {
            get => _startDate;
            set
            {
                _startDate = value;
                OnPropertyChanged("StartDate");
            }
        }

        private DateTime _endDate;
        public DateTime EndDate
        {
            get => _endDate;
            set
            {
                _endDate = value;
                OnPropertyChanged("EndDate");
            }
        }
        public PtoRequestViewModel(Pto pto, string employeeID, string employeeName, string status, string startDate, string endDate, bool isFromDashboard)
        {
            _ptoService = DependencyService.Get<IPto>();
            PTOObject = pto;
            Status = status;
            EmployeeID = employeeID;
            EmployeeName = employeeName;
            SelectedEmployeeID = employeeID;
            // Only dashboard mode parses the date strings and shows the filters; otherwise
            // StartDate and EndDate keep DateTime's default value.
            if (isFromDashboard)
            {
                StartDate = TryConvert.ToDateTime(startDate);
                EndDate = TryConvert.ToDateTime(endDate);
                IsDateFiltersVisible = true;
            }
            else
            {
                IsDateFiltersVisible = false;
            }
            // The load starts without being awaited, so the constructor returns before data
            // arrives and the list fills in when the service responds.
            LoadPTOAsync(pto, employeeID, status,isFromDashboard);
        }

        public async Task LoadPTOAsync(Pto pto, string employeeID, string status, bool isFromDashboard)
        {
            // When offline, only the network alert is shown and the current list is left as it is.
            if (App.IsConnected)
            {
                await GetPTORequestAsync(pto, employeeID, status, isFromDashboard);
            }
            else
            {
                await App.ShowNetworkConnectionAlert();
            }
        }

        /// <summary>
        /// get PTO requests for selected dates
        /// </summary>
        private async Task ApplyDateFilterCommandAsync()
        {
            try
            {
                // Always passes true, so the date range and the picker's current employee are
                // applied on every filter reload.
                await LoadPTOAsync(PTOObject,SelectedEmployeeID,Status,true);
            }
            catch(Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        private async Task EmployeeCommandAssetCommandAsync()
        {
            try
            {
                // The picker receives the current selection and a callback; the callback only
                // updates the name and ID, and the list is not reloaded until the date filter is
                // applied.
                if(Employee!=null)
                App.PushModalPage(new DropDownMenu(), new DropDownMenuViewModel(Employee, DropDownTypes.Employee, SelectedEmployeeID, EmployeeName, false, (value) =>
                {
                    EmployeeName = value.DisplayValue;
                    SelectedEmployeeID = value.ID;
                }), true, false);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                IsLoading = false;
                if (await App.ShowCrashAlert())
                {
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                    return;
                }
                App.PushModalPage(new ContactUsPage(), new ContactUsViewModel());
            }

            finally
            {
                IsLoading = false;
            }
        }
        
        private async Task GetPTORequestAsync(Pto pto, string employeeID, string status, bool IsFromDashboard)
        {
            // A null status is sent to the service as an empty string.
            status = status ?? "";
            try
            {
                

                // Credentials come from the first entry of the stored account data. An empty list,
                // or an employee ID Convert.ToInt64 cannot parse, throws into the catch below; a
                // null ID converts to 0.
                Int64 AccountPID = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
                string AccountKey = SettingHelper.AccountAuthData[0].fldAccountKey;
                Int64 EmployeePID = Convert.ToInt64(employeeID);
                Int64 ManagerPID;
                // Substring test on the lowercased Admin role name: admins send a manager PID of
                // 0, all other users send their stored manager PID.
                if (SettingHelper.AccountAuthData[0].UserRole.Contains(UserRoles.Admin.ToString().ToLower()))
                {
                    ManagerPID = 0;
                }
                else
                {
                    ManagerPID = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldManagerPID);
                }
                
                PtoRequest pToRequest = null;
                // DateTime.ToString() always yields text, so this branch is chosen by
                // IsFromDashboard alone.
                if (IsFromDashboard && !string.IsNullOrWhiteSpace(StartDate.ToString()) && !string.IsNullOrWhiteSpace(EndDate.ToString()))
                {
                    // Validation failures return before IsLoading is set and before the list is
                    // touched, so the previous results stay on screen.
                    if (EndDate < StartDate)
                    {
                        await Application.Current.MainPage.DisplayAlert("", "End time should be greater than start time.", "Ok");
                        return;
                    }

                    // The check is strictly greater than 180 days. For example, Jan 1 to Jul 1 of
                    // a non-leap year is 181 days and is rejected, while a span of exactly 180
                    // days passes.
                    if (Math.Abs((EndDate - StartDate).TotalDays) > 180)
                    {
                        await Application.Current.MainPage.DisplayAlert("", "Please limit date range to 6 month max at a time.", "Ok");
                        return;
                    }
                    
                    IsLoading = true;
                    // Dates are sent in the current culture's DateTime.ToString() format; the PTO
                    // type comes from pto when one was passed, otherwise it is empty.
                    pToRequest = await _ptoService.GetPTORequestList(AccountPID, AccountKey, ManagerPID, EmployeePID, pto !=null ? pto.PTOType: "", status, StartDate.ToString(), EndDate.ToString(), false);
                    
                }
                else
                {
                    IsLoading = true;
                    // Outside dashboard mode, the range comes from the PTO object's own start and
                    // end strings.
                    pToRequest = await _ptoService.GetPTORequestList(AccountPID, AccountKey, ManagerPID, EmployeePID, pto != null ? pto.PTOType : "", status, pto != null ? pto.PTOStartDate : "", pto != null ? pto.PTOEndDate : "",false);
                }

                IsLoading = false;
                var dataList = new ObservableCollection<GroupListDataPto>();
                // A null response still replaces the list with an empty collection, but Employee,
                // PTOTypes and TotalHours keep their previous values.
                if (pToRequest != null)
                {
                    Employee = pToRequest.EmployeeList;
                    PTOTypes = pToRequest.PTOTypes;
                    PTOList = pToRequest.PTOList;
                    // GroupBy keeps the order in which names first appear, and keeps item order
                    // within each group.
                    var ptoListItemGroup = PTOList.GroupBy(e => e.EmployeeName).ToList();
                    // Entries with null or empty hours are skipped and the rest go through
                    // TryConvert.ToDecimal; e.g. values converting to 8 and 4.5 plus one empty
                    // entry give "12.5", written with a dot because of InvariantCulture.
                    decimal totalWorkHoursTotal =
                        PTOList.Where(c => !string.IsNullOrEmpty(c.CalculatedTotalHours)).Sum(x => TryConvert.ToDecimal(x.CalculatedTotalHours));

                    TotalHours = totalWorkHoursTotal.ToString(CultureInfo.InvariantCulture);
                    foreach (var data in ptoListItemGroup)
                    {
                        // Each group is headed by the employee name, with an empty short name.
                        var punchListData = new GroupListDataPto
                        {
                            LongName = data.Key,
                            ShortName ="",
                        };
                        foreach (var item in data.Select(e => e).ToList())
                        {
                            punchListData.Add(item);    // adding punch data to list
                        }

                        dataList.Add(punchListData);    // adding punchlist data to group
                    }
                    // This runs after grouping, but the groups hold the same PtoListItem objects,
                    // so the colors and icons set here show up in the grouped list.
                    foreach (PtoListItem ptoListItem in pToRequest.PTOList)
                    {
                        // Status text must equal the enum name exactly; anything else falls
                        // through to the grey color and the Q icon.
                        if (ptoListItem.Status == RequestStatus.Approved.ToString())
                        {
                            ptoListItem.StatusColor = Color.FromHex("#5cd3b2");
                            ptoListItem.StatusIcon = "Approved.png";
                        }
                        else if (ptoListItem.Status == RequestStatus.Denied.ToString())
                        {
                            ptoListItem.StatusColor = Color.Red;
                            ptoListItem.StatusIcon = "Error.png";
                        }
                        else if (ptoListItem.Status == RequestStatus.Pending.ToString())
                        {
                            ptoListItem.StatusColor = Color.FromHex("#ffb26d");
                            ptoListItem.StatusIcon = "Pending.png";
                        }
                        else
                        {
                            ptoListItem.StatusColor = Color.FromHex("#565658");
                            ptoListItem.StatusIcon = "Q.png";
                        }
                    }
                }
                // The old collection is emptied before the new one is assigned; since dataList is
                // a new instance, the setter's inequality check passes and PropertyChanged fires.
                GroupListDataList.Clear();
                GroupListDataList = dataList;
                
            }
            catch (Exception ex)
            {
                // Load failures are reported, the spinner is cleared, and then the crash alert
                // decides between closing the modal and opening the contact page.
                Crashes.TrackError(ex);
                IsLoading = false;
                if (await App.ShowCrashAlert())
                {
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                    return;
                }
                App.PushModalPage(new ContactUsPage(), new ContactUsViewModel());
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// When Any PTO is selected open the PTO edit page
        /// </summary>
        /// <param name="value"></param>
        private void PTOListviewItemSelected(PtoListItem value)
        {
            try
            {
                // A null selection is ignored.
                if (value != null)
                {
                    App.PushModalPage(new PTOEditPage(), new PtoEditViewModel(value, null), true);
                }
                return;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                // Failures here show a generic alert, without awaiting it, rather than using the
                // crash-alert flow of the other methods.
                Application.Current.MainPage.DisplayAlert("", "An error occurred. Please try again later.", "Ok");
            }
            finally
            {
                IsLoading = false;
            }
        }
    }

}
