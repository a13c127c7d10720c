/*
 * Shows one employee's time card summary for a date range, with row selection, add and share
 * actions. The constructor sets the two permission flags from the signed-in account's role and the
 * manual-entry setting, stores the employee and dates, and starts loading without awaiting it.
 * Loading fetches the summary from the ITimeCard service that DependencyService resolves, formats
 * the grand totals into the hour strings, derives per-row sums and appends one footer row. Row
 * selection, add and share each open a modal edit, add or email page with a new view model.
 * Failures are reported to Crashes before the user is alerted.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

using Microsoft.AppCenter.Crashes;

using ZenlaNor.Enums;
using ZenlaNor.Helpers;
using ZenlaNor.Interfaces.Entities;
using ZenlaNor.Models.Entities;

using Xamarin.Forms;

namespace ZenlaNor.ViewModels
{
    public partial class TimeCardRecordViewModel : BaseViewModel
    {
        #region Variables
        List<TimeCardItem> _timeCardItemList;
        readonly ITimeCard _timecardService;
        TimeCardItem _timeCardSelectedItem;
        string _otherHours, _totalHours, _oTHours, _regularHours, _employeeName;
        Command _backCommand, _shareCommand, _addCommand;
        string _selectedEmployeeID;
        /// <summary>
        /// Public fields holding the date range exactly as passed in; the share command forwards
        /// them unchanged.
        /// </summary>
        public string selectedFromDate, selectedThrDate;
        #endregion

        #region Properties
        /// <summary>
        /// Notifies only when a different list instance is assigned, so adding the footer row to
        /// the same instance raises no change from this setter.
        /// </summary>
        public List<TimeCardItem> TimeCardItemList { get { return _timeCardItemList; } set { if (_timeCardItemList != value) { _timeCardItemList = value; OnPropertyChanged(nameof(TimeCardItemList)); } } }

        /// <summary>
        /// Forwards the tapped item to TimeCardListviewItemSelected, then clears the backing field
        /// and notifies, so the bound selection always reads back as null after a tap.
        /// </summary>
        public TimeCardItem TimeCardSelectedItem { get { return _timeCardSelectedItem; } set { _timeCardSelectedItem = value; TimeCardListviewItemSelected(value); _timeCardSelectedItem = null; OnPropertyChanged(nameof(TimeCardSelectedItem)); } }

        public string RegularHours { get { return _regularHours; } set { _regularHours = value; OnPropertyChanged(nameof(RegularHours)); } }

        public string OTHours { get { return _oTHours; } set { _oTHours = value; OnPropertyChanged(nameof(OTHours)); } }

        public string OtherHours { get { return _otherHours; } set { _otherHours = value; OnPropertyChanged(nameof(OtherHours)); } }

        public string TotalHours { get { return _totalHours; } set { _totalHours = value; OnPropertyChanged(nameof(TotalHours)); } }

        public string EmployeeName { get { return _employeeName; } set { _employeeName = value; OnPropertyChanged(nameof(EmployeeName)); } }

        public string SelectedEmployeeID { get { return _selectedEmployeeID; } set { _selectedEmployeeID = value; OnPropertyChanged(nameof(SelectedEmployeeID)); } }

        /// <summary>
        /// Each command is created on first access and cached in its field, so bindings always get
        /// the same instance.
        /// </summary>
        public Command BackCommand => _backCommand ?? (_backCommand = new Command(async () => await BackCommandAssetCommand()));

        public Command ShareCommand => _shareCommand ?? (_shareCommand = new Command(async () => await ShareCommandAssetCommand()));

        public Command AddCommand => _addCommand ?? (_addCommand = new Command(async () => await AddCommandAssetCommand()));

        public bool IsAllowPlus
        {
            get { return _isAllowPlus; }
            set
            {
                _isAllowPlus = value;
                OnPropertyChanged(nameof(IsAllowPlus));
            }
        }
        public bool IsAllow
        {
            get { return _isAllow; }
            set
            {
                _isAllow = value;
                OnPropertyChanged(nameof(IsAllow));
            }
        }

        public bool IsFromViewMyTimecards { get; set; }
        /// <summary>
        /// Both flags start true; the constructor overwrites them according to the role.
        /// </summary>
        bool _isAllow = true,_isAllowPlus=true;
        #endregion


        #region ctor
        public TimeCardRecordViewModel(string employeeid, string fromDate, string thrDate,bool isFromViewMyTimecards) : base()
        {
            // Reads the first entry of AccountAuthData, so at least one must exist. Roles are
            // matched by substring against the lowercased enum name, so a role such as "manager"
            // matches and "Manager" does not. For example, a manager role with ManualTimeCardEntry
            // off gives IsAllow true and IsAllowPlus false.
            var role = SettingHelper.AccountAuthData[0].UserRole;
            if (role.Contains(UserRoles.Admin.ToString().ToLower()))
            {
                IsAllow = true;
                IsAllowPlus = true;
            }
            else
            {
                if (role.Contains(UserRoles.Manager.ToString().ToLower()))
                {
                    IsAllow = true;
                }
                else
                {
                    IsAllow = false;
                }
                // For non-admins IsAllowPlus depends only on the feature setting equalling the
                // text of AppFeatureStatus.On, not on the role.
                if (SettingHelper.ManualTimeCardEntry == AppFeatureStatus.On.ToString())
                {
                    IsAllowPlus = true;
                }  
                else
                {
                    IsAllowPlus = false;
                }
            }

            SelectedEmployeeID = employeeid;
            _timecardService = DependencyService.Get<ITimeCard>();
            selectedFromDate = fromDate;
            selectedThrDate = thrDate;
            IsFromViewMyTimecards = isFromViewMyTimecards;
            // Not awaited, so the constructor returns before the data arrives; the bound
            // properties update through change notifications, and GetTimeCardByPayPeriod catches
            // its own exceptions.
            LoadTimeCardSummaryAsync(employeeid, fromDate, thrDate);
        }
        #endregion

        public async Task LoadTimeCardSummaryAsync(string empId, string fromDate, string thrDate)
        {

            // When offline only the alert is shown and every summary property keeps its previous
            // value.
            if (App.IsConnected)
                await GetTimeCardByPayPeriod(empId, fromDate, thrDate);
            else
                await App.ShowNetworkConnectionAlert();
        }


        public async Task GetTimeCardByPayPeriod(string empId, string fromDate, string thrDate)
        {
            try
            {
                long companyPID = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
                string companyKey = SettingHelper.AccountAuthData[0].fldAccountKey;

                long adminID = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAdminPID);
                long managerId = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldManagerPID);
                // Convert.ToInt64 turns a null empId into 0 and throws FormatException on
                // non-numeric text, which the catch below handles.
                long employeeId = Convert.ToInt64(empId);

                // for self time card summary; for manager it should use its pid to show its subordinate.
                if (IsFromViewMyTimecards)
                {
                    managerId = 0;
                }
                // Also cleared in the finally block, so the indicator stops on both the success
                // and the exception path.
                IsLoading = true;

                TimeCard timeCard = await _timecardService.GetTimeSummaryList(companyPID, companyKey, fromDate, thrDate, adminID, managerId, employeeId, false, false);
                IsLoading = false;

                if (timeCard != null)
                {
                    if (timeCard.TimeCardGrandTotalList != null && timeCard.TimeCardGrandTotalList.Count > 0)
                    {
                        // Only the first grand-total entry is used. Other hours are vacation,
                        // sick, personal and holiday added together; for example 8 vacation plus 4
                        // holiday gives "12.00".
                        float otherHours = timeCard.TimeCardGrandTotalList[0].VacationHours + timeCard.TimeCardGrandTotalList[0].SickHours + timeCard.TimeCardGrandTotalList[0].Personalhours + timeCard.TimeCardGrandTotalList[0].HolidayHours;
                        OtherHours = FormatHours(otherHours);
                        float overtimeHours = timeCard.TimeCardGrandTotalList[0].OverTime1Hours + timeCard.TimeCardGrandTotalList[0].OverTime2Hours + timeCard.TimeCardGrandTotalList[0].OverTime3Hours;
                        OTHours = FormatHours(overtimeHours);
                        TotalHours = FormatHours(timeCard.TimeCardGrandTotalList[0].TotalHours);
                        RegularHours = FormatHours(timeCard.TimeCardGrandTotalList[0].RegularHours);
                    }

                    TimeCardItemList = timeCard.TimeCardSummaryList;
                    if (TimeCardItemList != null && TimeCardItemList.Count > 0)
                    {
                        EmployeeName = timeCard.TimeCardSummaryList[0].EmployeeName;
                        foreach (var item in TimeCardItemList)
                        {
                            // OverTimeSum adds the three overtime tiers, while OTSum holds the
                            // non-overtime leave hours, the same grouping as OtherHours.
                            item.OverTimeSum = item.OverTime1Hours + item.OverTime2Hours + item.OverTime3Hours;
                            item.OTSum = item.VacationHours + item.SickHours + item.Personalhours + item.HolidayHours;
                        }
                    }

                    if (TimeCardItemList != null)
                    {
                        // Counts down while iterating a copy, so only the last pass (i == 0) adds
                        // the footer, and the list is never modified while it is being enumerated.
                        // With three rows i runs 2, 1, 0 and one footer is appended; an empty list
                        // gets none.
                        var i = TimeCardItemList.Count;
                        foreach (var item in TimeCardItemList.Select(e => e).ToList())
                        {
                            i--;

                            if (i == 0)
                            {
                                // The subtotal re-parses the already formatted hour strings rather
                                // than the original floats. IsFooter keeps this row from opening
                                // the edit page.
                                var details = new TimeCardItem
                                {
                                    TimeCardEntryDate = DateTime.Now.ToString(CultureInfo.InvariantCulture),
                                    IsFooter = true,
                                    SubTotal = "Reg: " + FormatHours(TryConvert.ToSingle(RegularHours, .0f)) + " OT: " + FormatHours(TryConvert.ToSingle(OTHours, .0f)) +
                                                " Other: " + FormatHours(TryConvert.ToSingle(OtherHours, .0f)) + " Total: " + FormatHours(TryConvert.ToSingle(TotalHours, .0f))
                                };
                                TimeCardItemList.Add(details);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // If the crash alert returns true the current modal page is popped; otherwise the
                // contact page is pushed on top.
                Crashes.TrackError(ex);
                if (await App.ShowCrashAlert())
                {
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                    return;
                }
                App.PushModalPage(new Views.ContactUsPage(), new ContactUsViewModel());
            }
            finally
            {
                IsLoading = false;
            }
        }

        private void TimeCardListviewItemSelected(TimeCardItem value)
        {
            try
            {
                // Footer rows and nulls are ignored. An existing row opens the editor with no
                // employee id or name, since the item itself carries them.
                if (value != null && !value.IsFooter)
                {
                    App.PushModalPage(new Views.TimeCardEditPage(), new TimeCardEditViewModel(value, null, null, IsFromViewMyTimecards));
                }

            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                // The alert is not awaited, so the method returns while the alert is still
                // showing.
                Application.Current.MainPage.DisplayAlert("", "An error occurred. Please try again later.", "Ok");
            }
            finally
            {
                IsLoading = false;
            }
        }

        public bool IsAdding { get; set; }

        private async Task AddCommandAssetCommand()
        {
            // Set to true only after the add page is pushed, so further taps return early while
            // the flag stays true.
            if (IsAdding)
            {
                return;
            }

            if (!App.IsConnected)
            {
                await App.ShowNetworkConnectionAlert();
                return;
            }

            try
            {
                // Passing a null item puts the editor in new-entry mode for the current employee,
                // using the name taken from the first summary row.
                App.PushModalPage(new Views.TimeCardEditPage(), new TimeCardEditViewModel(null, SelectedEmployeeID,EmployeeName, IsFromViewMyTimecards));
                IsAdding = true;

            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                if (await App.ShowCrashAlert())
                {
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                    return;
                }
                App.PushModalPage(new Views.ContactUsPage(), new ContactUsViewModel());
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
                // Only the date range is passed on; the selected employee is not.
                App.PushModalPage(new Views.EmailTimeCardPage(), new EmailTimeCardViewModel(selectedFromDate, selectedThrDate));
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                if (await App.ShowCrashAlert())
                {
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                    return;
                }
                App.PushModalPage(new Views.ContactUsPage(), new ContactUsViewModel());
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Formats with two decimals in the current culture, for example 7.5f gives "7.50"; a null
        /// argument yields an empty string.
        /// </summary>
        string FormatHours(object value)
        {
            return string.Format("{0:0.00}", value);
        }
    }
}
