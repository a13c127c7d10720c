/*
 * Drives the timecard summary screen for a date range. It loads summaries from the timecard
 * service, groups the rows by employee with a subtotal footer after each group, and fills the
 * period's grand totals. The constructor sets the permission flags once, from the stored role and
 * the manual-entry feature setting. The ids sent with the request depend on which role names the
 * role string contains and on IsFromViewMyTimecards, which narrows the query to the signed-in
 * employee. Selecting a non-footer row opens the edit page, the add command opens it blank or
 * preset for the current employee, and both the share and details commands open the email page
 * with FromDate and ThruDate.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using ZenlaNor.Enums;
using ZenlaNor.Helpers;
using ZenlaNor.Interfaces.Entities;
using ZenlaNor.Models.Entities;
using ZenlaNor.Views;
using Xamarin.Forms;

namespace ZenlaNor.ViewModels
{
    public class TimeCardDetailViewModel : BaseViewModel
    {
        private readonly ITimeCard _timecardService;
        private Command _backCommand;
        private Command _shareCommand;
        private Command _addCommand;
        private Command _detailsCommand;

        private bool _noData;

        private List<ListItem> _payPeriodList;
        private string _payPeriodName;
        /// <summary>
        /// Public although it backs SelectedPayPeriodID; writing it directly raises no change
        /// notification.
        /// </summary>
        public string _selectedPayPeriodID;
        private string _selectedFromDate;
        private string _selectedThruDate;
        private List<TimeCardItem> _timeCardSummaryList;
        private TimeCardItem _timeCardSelectedItem;
        private ObservableCollection<GroupListData> _groupListDataList;
        private string _oTHours;
        private string _regularHours;
        private string _otherHours;
        private string _totalHours;
        private string _todayDate;

        /// <summary>
        /// Both permission flags start true, and the constructor resets them from the role.
        /// </summary>
        private bool _isAllow = true;
        private bool _isAllowPlus = true;

        public Command BackCommand => _backCommand ?? (_backCommand = new Command(async () => await BackCommandAssetCommand()));

        public Command ShareCommand => _shareCommand ?? (_shareCommand = new Command(async () => await ShareCommandAssetCommand()));

        public Command AddCommand => _addCommand ?? (_addCommand = new Command(async () => await AddCommandAssetCommand()));


        /// <summary>
        /// Runs the same handler as ShareCommand, so it also opens the email page.
        /// </summary>
        public Command DetailsCommand => _detailsCommand ?? (_detailsCommand = new Command(async () => await ShareCommandAssetCommand()));

        public bool NoData
        {
            get { return _noData; }
            set
            {
                _noData = value;
                OnPropertyChanged("NoData");
            }
        }

        public List<ListItem> PayPeriodList
        {
            get { return _payPeriodList; }
            set
            {
                // Change is raised only for a different list reference; mutating the same list
                // raises nothing.
                if (_payPeriodList != value)
                {
                    _payPeriodList = value;
                    OnPropertyChanged("PayPeriodList");
                }
            }
        }

        public List<TimeCardItem> TimeCardSummaryList
        {
            get { return _timeCardSummaryList; }
            set
            {
                if (_timeCardSummaryList != value)
                {
                    _timeCardSummaryList = value;
                    OnPropertyChanged("TimeCardSummaryList");

                }
            }
        }

        public ObservableCollection<GroupListData> GroupListDataList
        {
            get { return _groupListDataList; }
            set
            {
                if (_groupListDataList != value)
                {
                    _groupListDataList = value;
                    OnPropertyChanged("GroupListDataList");

                }
            }
        }

        public string SelectedPayPeriodID
		{
			get { return _selectedPayPeriodID; }
			set
			{
				_selectedPayPeriodID = value;
				OnPropertyChanged("SelectedPayPeriodID");
			}
		}
        public string SelectedFromDate
        {
            get { return _selectedFromDate; }
            set
            {
                _selectedFromDate = value;
                OnPropertyChanged("SelectedFromDate");
            }
        }

        public string SelectedThruDate
        {
            get { return _selectedThruDate; }
            set
            {
                _selectedThruDate = value;
                OnPropertyChanged("SelectedThruDate");
            }
        }
        
        public string RegularHours
        {
            get { return _regularHours; }
            set
            {
                _regularHours = value;
                OnPropertyChanged("RegularHours");
            }
        }

        public TimeCardItem TimeCardSelectedItem
        {
            get { return _timeCardSelectedItem; }
            set
            {
                // Opens the edit page for the row, then clears the backing field. The getter
                // therefore returns null after any set, and the binding is told so.
                _timeCardSelectedItem = value;
                TimeCardListviewItemSelected(value);
                _timeCardSelectedItem = null;
                OnPropertyChanged("TimeCardSelectedItem");
            }
        }
        
        public string OTHours
        {
            get { return _oTHours; }
            set
            {
                _oTHours = value;
                OnPropertyChanged("OTHours");
            }
        }
        
        public string OtherHours
        {
            get { return _otherHours; }
            set
            {
                _otherHours = value;
                OnPropertyChanged("OtherHours");
            }
        }
        
        public string TotalHours
        {
            get { return _totalHours; }
            set
            {
                _totalHours = value;
                OnPropertyChanged("TotalHours");
            }
        }

        public string PayPeriodName
        {
            get { return _payPeriodName; }
            set
            {
                _payPeriodName = value;
                OnPropertyChanged("PayPeriodName");
            }
        }

        public string TodayDate
        {
            get { return _todayDate; }
            set
            {
                _todayDate = value;
                OnPropertyChanged("TodayDate");
            }
        }

        /// <summary>
        /// Set only by the constructor and passed on to the email page. Unlike SelectedFromDate and
        /// SelectedThruDate, they are not updated from the service's current period.
        /// </summary>
        public string FromDate { get; set; }
        public string ThruDate { get; set; }

        public bool IsAllowPlus
        {
            get { return _isAllowPlus; }
            set
            {
                _isAllowPlus = value;
                OnPropertyChanged("IsAllowPlus");
            }
        }

        public bool IsAllow
        {
            get { return _isAllow; }
            set
            {
                _isAllow = value;
                OnPropertyChanged("IsAllow");
            }
        }

        /// <summary>
        /// When true, the summary query is narrowed to the signed-in employee, and the edit page is
        /// given the same flag.
        /// </summary>
        public bool IsFromViewMyTimecards { get; set; }

        /// <summary>
        /// The role is tested by substring against the lowercased enum name. The stored role text
        /// is compared as it is, so only a lowercase match counts, and a role containing "admin"
        /// anywhere gets both flags.
        /// </summary>
        public TimeCardDetailViewModel(string strFromDate, string strThruDate, bool isFromViewMyTimecards) : base(null)
        {
            if (SettingHelper.AccountAuthData[0].UserRole.Contains(UserRoles.Admin.ToString().ToLower()))
            {
                IsAllow = true;
                IsAllowPlus = true;
            }
            else
            {
                IsAllow = false;
                // A non-admin gets the add button only when the manual-entry setting equals the
                // name of AppFeatureStatus.On; IsAllow stays false either way.
                if(SettingHelper.ManualTimeCardEntry == AppFeatureStatus.On.ToString())
                    IsAllowPlus = true;
                else
                    IsAllowPlus = false;
            }

            // TodayDate stays unset when either date is null; for example, "A" and "B" give "A
            // thru B".
            if (strFromDate != null && strThruDate != null)
            {
                FromDate = strFromDate;
                ThruDate = strThruDate;
                TodayDate = String.Format("{0} thru {1}", strFromDate, strThruDate);
            }
            
            IsFromViewMyTimecards = isFromViewMyTimecards;
            _timecardService = DependencyService.Get<ITimeCard>();
            // Not awaited, so the constructor returns before the summaries arrive.
            LoadTimeCardSummaryAsync(strFromDate, strThruDate);
        }

        /// <summary>
        /// Public, so it can be called again to reload the same or another range.
        /// </summary>
        public async Task LoadTimeCardSummaryAsync(string fromDate, string thruDate)
        {
            if (App.IsConnected)
            {
                await GetTimeCardSummaryAsync(fromDate, thruDate);
            }
            else
            {
                await App.ShowNetworkConnectionAlert();
            }
        }

        private void TimeCardListviewItemSelected(TimeCardItem value)
        {
            // Footer rows carry only a subtotal, so taps on them are ignored.
            if (value!= null && !value.IsFooter)
            {
                App.PushModalPage(new TimeCardEditPage(), new TimeCardEditViewModel(value, null, null, IsFromViewMyTimecards), true, true);
            }
        }
        private async Task GetTimeCardSummaryAsync(string fromDate, string thruDate)
        {
            try
            {
                // All ids come from the first stored account entry.
                var accountPid = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
                var accountKey = SettingHelper.AccountAuthData[0].fldAccountKey;
                var adminPID = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAdminPID);
                var managerPID = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldManagerPID);
                var employeePID = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldEmployeePID);
                var role = SettingHelper.AccountAuthData[0].UserRole;

                // The employee id is sent as 0 whenever the role contains two of employee, admin
                // and manager. For example, "employee,manager" drops the employee filter, while a
                // role holding only one of the three keeps its stored id.
                if (role.Contains(UserRoles.Employee.ToString().ToLower()))
                {
                    if (role.Contains(UserRoles.Admin.ToString().ToLower()))
                    {
                        employeePID = 0;
                    }
                }
                if (role.Contains(UserRoles.Employee.ToString().ToLower()))
                {
                    if (role.Contains(UserRoles.Manager.ToString().ToLower()))
                    {
                        employeePID = 0;
                    }
                }
                if (role.Contains(UserRoles.Admin.ToString().ToLower()))
                {
                    if (role.Contains(UserRoles.Manager.ToString().ToLower()))
                    {
                        employeePID = 0;
                    }
                }

                // Overrides the role result: the manager filter is dropped and the signed-in
                // employee's own id is restored, so only that person's cards come back.
                if(IsFromViewMyTimecards)
                {
                    managerPID = 0;
                    employeePID = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldEmployeePID);
                }


                // Assigned to GroupListDataList at the end even when the service returns null, so
                // a null response shows an empty grouped list.
                var newList = new
        ObservableCollection<GroupListData>();
                IsLoading = true;
                var timecard = await _timecardService.GetTimeSummaryList(accountPid, accountKey, fromDate, thruDate, adminPID, managerPID, employeePID);
                IsLoading = false;

                if (timecard != null)
                {
                    PayPeriodList = timecard.PayPeriodList;
                    // The service's current period drives both the picker selection and the header
                    // name.
                    SelectedPayPeriodID = timecard.CurrentWorkPeriod;
                    PayPeriodName = timecard.CurrentWorkPeriod;
                    // The period text must read "A thru B". Any other shape returns early, which
                    // skips the grouping and leaves GroupListDataList as it was, while finally
                    // still clears IsLoading.
                    var selectedDates = SelectedPayPeriodID.Split(new string[] { " thru " }, StringSplitOptions.None);
                    if (selectedDates.Length != 2)
                        return;
                    SelectedFromDate = selectedDates[0];
                    SelectedThruDate = selectedDates[1];
                    TimeCardSummaryList = timecard.TimeCardSummaryList;

                    foreach (var items in TimeCardSummaryList.GroupBy(e => e.EmployeeID).ToList())
                    {
                        var sumHours = items.Sum(x => TryConvert.ToDouble(x.RegularHours, 0)).ToString(CultureInfo.InvariantCulture);

                        var sumOTHours = items.Sum(x => TryConvert.ToDouble(x.OverTime1Hours, 0) +
                                         TryConvert.ToDouble(x.OverTime2Hours, 0) +
                                         TryConvert.ToDouble(x.OverTime3Hours, 0)).ToString(CultureInfo.InvariantCulture);
                        
                         // Other hours combine vacation, personal, holiday and sick; the overtime
                         // sum above adds the three overtime fields.
                         var sumOtherHours = items.Sum(x =>TryConvert.ToDouble(x.VacationHours, 0) +
                                                           TryConvert.ToDouble(x.Personalhours, 0)+
                                                           TryConvert.ToDouble(x.HolidayHours, 0)+
                                                           TryConvert.ToDouble(x.SickHours, 0)).ToString(CultureInfo.InvariantCulture);
                        
                        var sumTotalHours = items.Sum(x => TryConvert.ToDouble(x.TotalHours, 0)).ToString(CultureInfo.InvariantCulture);

                        // Counted down in the loop below so the footer is added right after the
                        // group's last row.
                        var count = items.Count();

                        var groupListData = new GroupListData()
                        {
                            ShortName = "",
                        };

                        foreach (var item in items.Select(e => e).ToList())
                        {
                            count--;
                            // Every row overwrites the group title with its name; the rows share
                            // an EmployeeID, so the last row's name stands.
                            groupListData.LongName = item.EmployeeName;
                            // Per row, OverTimeSum gets the three overtime fields and OTSum gets
                            // vacation, sick, personal and holiday, as the fields are named.
                            item.OverTimeSum = (item.OverTime1Hours + item.OverTime2Hours + item.OverTime3Hours);
                            item.OTSum = (item.VacationHours + item.SickHours + item.Personalhours + item.HolidayHours);
                            groupListData.Add(item);
                            if (count == 0)
                            {
                                var footerItem = new TimeCardItem();
                                footerItem.IsFooter = true;

                                // For example, regular hours 8 and 7.5 sum to 15.5 and show as
                                // "Reg: 15.50"; each of the four parts is formatted to two
                                // decimals.
                                footerItem.SubTotal = "Reg: " + FormatHours(TryConvert.ToSingle(sumHours, 0)) + " OT: " + FormatHours(TryConvert.ToSingle(sumOTHours, 0)) + " Other: " + FormatHours(TryConvert.ToSingle(sumOtherHours, 0)) + " Total: " + FormatHours(TryConvert.ToSingle(sumTotalHours, 0));
                             
                                groupListData.Add(footerItem);
                            }

                        }

                        {
                            newList.Add(groupListData);
                        }
                    }
                    // Only the first grand-total entry is read. With no entries, the four header
                    // totals keep their earlier values.
                    if (timecard.TimeCardGrandTotalList != null && timecard.TimeCardGrandTotalList.Count > 0)
                    {
                        float sumOverHours = (timecard.TimeCardGrandTotalList[0].VacationHours + 
                                                            timecard.TimeCardGrandTotalList[0].SickHours + 
                                                            timecard.TimeCardGrandTotalList[0].Personalhours+
                                                            timecard.TimeCardGrandTotalList[0].HolidayHours);
                        OtherHours = FormatHours(sumOverHours);
                        float sumOTHours = (timecard.TimeCardGrandTotalList[0].OverTime1Hours + timecard.TimeCardGrandTotalList[0].OverTime2Hours + timecard.TimeCardGrandTotalList[0].OverTime3Hours);
                        OTHours = FormatHours(sumOTHours);
                        TotalHours = FormatHours(timecard.TimeCardGrandTotalList[0].TotalHours);
                        RegularHours = FormatHours(timecard.TimeCardGrandTotalList[0].RegularHours);
                    }
                }

                // Replaces the grouped source in one assignment, so the view gets a single change
                // notification.
                GroupListDataList = newList;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                var displayResponse = await App.ShowCrashAlert();
                if(displayResponse)
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                else
                    App.PushModalPage(new ContactUsPage(), new ContactUsViewModel());
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Checked at entry, so taps while it is true do nothing; it is set only after the edit
        /// page has been pushed.
        /// </summary>
        public bool IsAdding { get; set; }
        private async Task AddCommandAssetCommand()
        {
            if (IsAdding)
                return;

            if (!App.IsConnected)
            {
                await App.ShowNetworkConnectionAlert();
                return;
            }
            try
            {
                var role = SettingHelper.AccountAuthData[0].UserRole.ToLower();

                // Here the role is lowercased before the substring test. Admins and managers open
                // a blank edit page; everyone else gets one preset with their own employee id and
                // user name.
                if (role.Contains(UserRoles.Admin.ToString().ToLower()) ||
                    role.Contains(UserRoles.Manager.ToString().ToLower()))
                {
                    App.PushModalPage(new TimeCardEditPage(), new TimeCardEditViewModel(null, null, null, IsFromViewMyTimecards), true, true);
                }
                else
                {
                    App.PushModalPage(new TimeCardEditPage(), new TimeCardEditViewModel(null,SettingHelper.AccountAuthData[0].fldEmployeePID.ToString(), SettingHelper.AccountAuthData[0].UserName, IsFromViewMyTimecards), true, true);
                }
                IsAdding = true;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                var displayResponse = await App.ShowCrashAlert();
                if(displayResponse)
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                else
                    App.PushModalPage(new ContactUsPage(), new ContactUsViewModel());
            }
            finally
            {
                IsLoading = false;
            }
        }

        private async Task ShareCommandAssetCommand()
        {
            if (!App.IsConnected)
            {
                await App.ShowNetworkConnectionAlert();
                return;
            }
            try
            {
                // Passes the constructor's FromDate and ThruDate, not the period read back from
                // the service.
                App.PushModalPage(new EmailTimeCardPage(), new EmailTimeCardViewModel(FromDate, ThruDate), true, true);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                var displayResponse = await App.ShowCrashAlert();
                if(displayResponse)
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                else
                    App.PushModalPage(new ContactUsPage(), new ContactUsViewModel());
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Formats with two decimal places in the current culture; for example, a float of 7.5
        /// becomes "7.50".
        /// </summary>
        private string FormatHours(object value)
        {
            return String.Format("{0:0.00}", value);
        }
    }
}
