/*
 * Loads a pay period's time summary from ITimeCard and turns its entries into one GroupData row
 * per employee, with regular, overtime, other and total hour sums. It also holds the pay-period
 * picker, the signed-in employee's approval state, and commands that open detail, edit, email and
 * approval pages. Choosing a period in the picker calls LoadTimeCardSummaryAsync. The load then
 * sets the picker itself, with _isPayPeriodChanging on, so that change does not start a second
 * load. The first AccountAuthData entry's role decides which actions show and whose entries are
 * asked for.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using Rg.Plugins.Popup.Services;
using ZenlaNor.Enums;
using ZenlaNor.Helpers;
using ZenlaNor.Interfaces.Entities;
using ZenlaNor.Models.Entities;
using ZenlaNor.Views;
using ZenlaNor.Views.Popups;
using Xamarin.Forms;

namespace ZenlaNor.ViewModels
{
    /// <summary>
    /// Timecards tab: one row of hour totals per employee for the selected pay period.
    /// </summary>
    public class TimeCardSummaryViewModel : BaseViewModel
    {
        private readonly ITimeCard _timecardService;
        private ObservableCollection<GroupData> _summaryList = new ObservableCollection<GroupData>();
        private List<ListItem> _payPeriodList;
        private string _selectedPayPeriodID;
        private GroupData _selectedSummaryItem;
        private bool _noData;
        /// <summary>
        /// True only while a load writes PayPeriodList and SelectedPayPeriodID, so the setter does
        /// not reload.
        /// </summary>
        private bool _isPayPeriodChanging;
        private bool _isPeriodApproved;

        private Command _backCommand;
        public Command BackCommand => _backCommand ?? (_backCommand = new Command(async () => await BackCommandAssetCommand()));
        private Command _emailTimecardCommand;
        public Command EmailTimecardCommand => _emailTimecardCommand ?? (_emailTimecardCommand = new Command(EmailTimecard));
        private Command _addTimeCardEntryCommand;
        public Command AddTimeCardEntryCommand => _addTimeCardEntryCommand ?? (_addTimeCardEntryCommand = new Command(AddTimeCardEntry));
        private Command _refreshCommand;
        /// <summary>
        /// Reloads the current period. Before the first good load both dates are null, which asks
        /// for the service's default period, as the constructor does.
        /// </summary>
        public Command RefreshCommand => _refreshCommand ?? (_refreshCommand = new Command(async () => await LoadTimeCardSummaryAsync(FromDate, ThruDate)));
        private Command _dailyDetailCommand;
        public Command DailyDetailCommand => _dailyDetailCommand ?? (_dailyDetailCommand = new Command(() => App.PushModalPage(new TimeCardDetailPage(), new TimeCardDetailViewModel(FromDate, ThruDate, false))));
        private Command _approveCommand;
        public Command ApproveCommand => _approveCommand ?? (_approveCommand = new Command(async () => await PopupNavigation.Instance.PushAsync(new TimeCardApprovalPopup(this))));
        private Command _undoApprovalCommand;
        public Command UndoApprovalCommand => _undoApprovalCommand ?? (_undoApprovalCommand = new Command(async () => await UndoApprovalAsync()));

        public ObservableCollection<GroupData> SummaryList { get => _summaryList; set { _summaryList = value; OnPropertyChanged(); } }
        /// <summary>
        /// SelectedPayPeriod is looked up in this list, so it is re-raised when the list changes.
        /// </summary>
        public List<ListItem> PayPeriodList { get => _payPeriodList; set { _payPeriodList = value; OnPropertyChanged(); OnPropertyChanged(nameof(SelectedPayPeriod)); } }

        /// <summary>
        /// The picker's item of SelectedPayPeriodID.
        /// </summary>
        public ListItem SelectedPayPeriod { get => PayPeriodList?.FirstOrDefault(x => x.ID == SelectedPayPeriodID); set { if (value != null) SelectedPayPeriodID = value.ID; } }
        public bool NoData { get => _noData; set { _noData = value; OnPropertyChanged(); } }
        public string FromDate { get; private set; }
        public string ThruDate { get; private set; }
        public bool IsAddTimeCardEntryVisible { get; }

        /// <summary>
        /// An employee approves their own time card when the account asks for it.
        /// </summary>
        public bool IsApprovalVisible { get; }
        public bool IsPeriodApproved { get => _isPeriodApproved; set { _isPeriodApproved = value; OnPropertyChanged(); } }
        public bool IsMainTabItem { get; }

        /// <summary>
        /// "from thru thru" id of the pay period; choosing another one reloads the totals.
        /// </summary>
        public string SelectedPayPeriodID
        {
            get => _selectedPayPeriodID;
            set
            {
                // Setting the same id again neither notifies nor reloads.
                if (_selectedPayPeriodID == value)
                    return;
                _selectedPayPeriodID = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(SelectedPayPeriod));
                // An id not of the form "A thru B" updates the picker but loads nothing. The load
                // is started without awaiting, so the setter returns before the data arrives.
                var dates = SplitPayPeriod(value);
                if (dates != null && !_isPayPeriodChanging)
                {
                    LoadTimeCardSummaryAsync(dates[0], dates[1]);
                }
            }
        }

        public GroupData SelectedSummaryItem
        {
            get => _selectedSummaryItem;
            set
            {
                _selectedSummaryItem = value;
                OnPropertyChanged();
                if (value != null)
                {
                    App.PushModalPage(new TimeCardRecordPage(), new TimeCardRecordViewModel(value.EmployeeID, FromDate, ThruDate, false));
                    // Clearing the selection after opening the record page lets the same row be
                    // tapped again.
                    _selectedSummaryItem = null;
                    OnPropertyChanged();
                }
            }
        }

        public TimeCardSummaryViewModel(bool isMainTabItem = false) : base(null)
        {
            IsMainTabItem = isMainTabItem;
            _timecardService = DependencyService.Get<ITimeCard>();
            var role = SettingHelper.AccountAuthData[0].UserRole;
            // The role check is a substring match on the lower-case role name. The add action
            // shows for admins, or when manual time card entry is On.
            IsAddTimeCardEntryVisible = role.Contains(UserRoles.Admin.ToString().ToLower()) || SettingHelper.ManualTimeCardEntry == AppFeatureStatus.On.ToString();
            // Approval shows only when the account setting is on and the user is neither an admin
            // nor a manager.
            IsApprovalVisible = SettingHelper.EmployeeTimeCardApproval && !role.Contains(UserRoles.Admin.ToString().ToLower()) && !role.Contains(UserRoles.Manager.ToString().ToLower());
            // Null dates let the service pick the period. Its CurrentWorkPeriod then becomes the
            // selected one.
            LoadTimeCardSummaryAsync(null, null);
        }

        public async Task LoadTimeCardSummaryAsync(string fromDate, string thruDate)
        {
            // Offline, the user gets an alert and the current rows stay as they are.
            if (!App.IsConnected)
            {
                await App.ShowNetworkConnectionAlert();
                return;
            }

            try
            {
                var authData = SettingHelper.AccountAuthData[0];
                var role = authData.UserRole;
                // Admins and managers send 0 as the employee id. Everyone else sends their own id.
                long employeeId = role.Contains(UserRoles.Admin.ToString().ToLower()) || role.Contains(UserRoles.Manager.ToString().ToLower()) ? 0 : authData.fldEmployeePID;

                IsLoading = true;
                var timecard = await _timecardService.GetTimeSummaryList(Convert.ToInt64(authData.fldAccountPID), authData.fldAccountKey, fromDate, thruDate,
                    authData.fldAdminPID, authData.fldManagerPID, employeeId, false, IsMainTabItem);
                IsLoading = false;

                // A null result keeps the earlier rows, dates and picker.
                if (timecard == null)
                    return;

                // Explicit dates rebuild the picker id. For "X" and "Y" that is "X thru Y", which
                // SplitPayPeriod turns back into ["X", "Y"]. Otherwise the server's
                // CurrentWorkPeriod is used. If it is not in that form the load stops before any
                // rows change.
                var period = fromDate != null && thruDate != null ? $"{fromDate} thru {thruDate}" : timecard.CurrentWorkPeriod;
                var dates = SplitPayPeriod(period);
                if (dates == null)
                    return;
                FromDate = dates[0];
                ThruDate = dates[1];

                // The guard wraps the picker update so the setter does not start another load.
                _isPayPeriodChanging = true;
                PayPeriodList = timecard.PayPeriodList;
                SelectedPayPeriodID = period;
                _isPayPeriodChanging = false;

                var approvals = timecard.TimeCardApprovals ?? new List<TimeCardApproval>();
                var list = new ObservableCollection<GroupData>();
                // A null entry list gives no groups, so NoData becomes true.
                foreach (var items in (timecard.TimeCardSummaryList ?? new List<TimeCardItem>()).GroupBy(x => x.EmployeeID))
                {
                    // Regular and total hours are strings parsed with a fallback of 0. So "8" and
                    // "7.5" give 15.5, and an unparsable value counts as 0. Overtime and leave
                    // hours are added as they are. A row is approved when any approval's
                    // EmployeeID, as a string, equals the group key.
                    var group = new GroupData
                    {
                        EmployeeID = items.Key,
                        LongName = items.First().EmployeeName,
                        EmaployeeName = items.First().EmployeeName,
                        RegularSum = items.Sum(x => TryConvert.ToSingle(x.RegularHours, 0)),
                        OverTimeSum = items.Sum(x => x.OverTime1Hours + x.OverTime2Hours + x.OverTime3Hours),
                        OtherSum = items.Sum(x => x.VacationHours + x.SickHours + x.Personalhours + x.HolidayHours),
                        TotalSum = items.Sum(x => TryConvert.ToSingle(x.TotalHours, 0)),
                        IsApproved = approvals.Any(a => a.EmployeeID.ToString() == items.Key)
                    };
                    // Each row also holds its own entries, so the list can show them under the
                    // employee.
                    foreach (var item in items)
                    {
                        group.Add(item);
                    }
                    list.Add(group);
                }
                SummaryList = list;
                NoData = list.Count == 0;
                // This flag covers only the signed-in employee's own approval, whichever rows are
                // shown.
                IsPeriodApproved = approvals.Any(a => a.EmployeeID == authData.fldEmployeePID);
            }
            catch (Exception ex)
            {
                IsLoading = false;
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Splits on the exact text " thru ". The result is kept only when there are exactly two
        /// parts. A null period, or one with a missing or extra " thru ", gives null.
        /// </summary>
        private static string[] SplitPayPeriod(string payPeriod)
        {
            var dates = payPeriod?.Split(new[] { " thru " }, StringSplitOptions.None);
            return dates?.Length == 2 ? dates : null;
        }

        private async Task UndoApprovalAsync()
        {
            try
            {
                var authData = SettingHelper.AccountAuthData[0];
                IsLoading = true;
                // Removes only the signed-in employee's approval for the shown period. The dates
                // are parsed with the invariant culture.
                var undone = await _timecardService.DeleteTimeCardApprovals(Convert.ToInt64(authData.fldAccountPID), authData.fldAccountKey, new List<long> { authData.fldEmployeePID },
                    DateTime.Parse(FromDate, CultureInfo.InvariantCulture), DateTime.Parse(ThruDate, CultureInfo.InvariantCulture), UserRoles.Employee.ToString());
                IsLoading = false;
                // On failure the user is told and the data stays. On success the same period is
                // reloaded, which refreshes the rows and IsPeriodApproved.
                if (!undone)
                {
                    await Application.Current.MainPage.DisplayAlert("", "The approval could not be undone. Please try again.", "Ok");
                    return;
                }
                await LoadTimeCardSummaryAsync(FromDate, ThruDate);
            }
            catch (Exception ex)
            {
                // Errors clear the busy state and are tracked, with no message to the user.
                IsLoading = false;
                Crashes.TrackError(ex);
            }
        }

        private void EmailTimecard()
        {
            App.PushModalPage(new EmailTimeCardPage(), new EmailTimeCardViewModel(FromDate, ThruDate));
        }

        private void AddTimeCardEntry()
        {
            var authData = SettingHelper.AccountAuthData[0];
            // Admins and managers open an empty entry. Others get their own id and user name
            // filled in.
            if (authData.UserRole.Contains(UserRoles.Admin.ToString().ToLower()) || authData.UserRole.Contains(UserRoles.Manager.ToString().ToLower()))
                App.PushModalPage(new TimeCardEditPage(), new TimeCardEditViewModel(null, null, null, false));
            else
                App.PushModalPage(new TimeCardEditPage(), new TimeCardEditViewModel(null, authData.fldEmployeePID.ToString(), authData.UserName, false));
        }
    }
}
