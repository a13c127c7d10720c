/*
 * Backs a popup that lists the users merged by user consolidation. The constructor copies the
 * supplied list into a bindable collection and keeps a callback. Each command closes all open
 * popups by its own route. Cancel asks for confirmation, hides the summary in settings and writes
 * an event log entry. Skip only sets a flag on App. Selecting a user opens a manager or employee
 * settings page and then runs the callback.
 */
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using ZenlaNor.Helpers;
using ZenlaNor.Interfaces.Entities;
using ZenlaNor.Models;
using ZenlaNor.Models.Entities;
using ZenlaNor.Views;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ZenlaNor.ViewModels.Popups
{
    public class UserConsolidationReportViewModel : BaseViewModel
    {
        private readonly IEventLog _eventLogService;
        private ObservableCollection<UserSummaryMergedUser> _userSummaryMergedUsers = new ObservableCollection<UserSummaryMergedUser>();
        private decimal _userListViewHeight = 300;

        public Command CancelCommand => _cancelCommand ?? (_cancelCommand = new Command(async () => await Cancel()));
        private Command _cancelCommand;

        public Command SkipCommand => _skipCommand ?? (_skipCommand = new Command(async () => await Skip()));
        private Command _skipCommand;

        public Command UserSelectedCommand => _userSelectedCommand ?? (_userSelectedCommand = new Command(async (obj) => await UserSelected(obj)));
        private Command _userSelectedCommand;

        /// <summary>
        /// Opens the help page through the Xamarin.Essentials Launcher. Any exception from the
        /// launch is swallowed, so a failure shows no message and leaves the popup as it was.
        /// </summary>
        public Command LearnMoreCommand => _learnMoreCommand ?? (_learnMoreCommand = new Command(async () =>
        {
            try
            {
                await Launcher.OpenAsync(new Uri("https://www.zenlanor.example/Help/userconsolidationsummary.aspx"));
            }
            catch (Exception)
            {
            }
        }));
        private Command _learnMoreCommand;

        /// <summary>
        /// The caller supplies this callback, and only UserSelected invokes it.
        /// </summary>
        public Action SetFunction { get; set; }

        public ObservableCollection<UserSummaryMergedUser> UserSummaryMergedUsers
        {
            get => _userSummaryMergedUsers;
            set
            {
                _userSummaryMergedUsers = value;
                OnPropertyChanged();
            }
        }

        public decimal UserListViewHeight
        {
            get => _userListViewHeight;
            set
            {
                _userListViewHeight = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The collection is cleared and then filled in list order. A null list makes the foreach
        /// throw.
        /// </summary>
        public UserConsolidationReportViewModel(List<UserSummaryMergedUser> mergedUsers, Action setFunction) : base(null)
        {
            _eventLogService = DependencyService.Get<IEventLog>();
            SetFunction = setFunction;
            UserSummaryMergedUsers.Clear();

            foreach (var item in mergedUsers)
            {
                UserSummaryMergedUsers.Add(item);
            }
        }

        public async Task Cancel()
        {
            var answer = await Application.Current.MainPage.DisplayAlert("", "Are you sure you want to permanently dismiss?", "Yes", "Cancel");

            if (!answer)
                return;

            // This is set before the log write, so the summary stays hidden even if saving the
            // event log below throws.
            SettingHelper.IsUserConsolidationHidden = "True";

            // All identity fields come from the first AccountAuthData entry. Convert.ToInt64 turns
            // a null PID into 0 and throws on non-numeric text.
            var accountPid = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
            var employeePid = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldEmployeePID);
            var managerPid = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldManagerPID);
            var adminPid = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAdditionalAdminPID);
            var userName = SettingHelper.AccountAuthData[0].UserName;
            var userRole = SettingHelper.AccountAuthData[0].UserRole;
            var accountKey = SettingHelper.AccountAuthData[0].fldAccountKey;

            await _eventLogService.SaveEventLogAsync(new EventLog
            {
                AccountID = accountPid,
                AccountKey = accountKey,
                EmployeePID = employeePid,
                ManagerPID = managerPid,
                AdditionalAdminPID = adminPid,
                UserName = userName,
                UserRole = userRole,
                DeviceDateTime = DateTime.UtcNow,
                LogTablesList = "EventLog",
                Title = "Dismissed UC Summary - Mobile App",
                Body = $"{userName} dissmissed the user consolidation summary.",
            });

            // PopAllAsync runs only when a popup is open, and passing false turns off the closing
            // animation.
            if (PopupNavigation.Instance.PopupStack.Count > 0)
            {
                await PopupNavigation.Instance.PopAllAsync(false);
            }
        }

        public async Task Skip()
        {
            // Unlike Cancel, nothing is persisted or logged here. Only the static flag on App
            // records the skip.
            App.UserConsolidationSummarySkipped = true;

            if (PopupNavigation.Instance.PopupStack.Count > 0)
            {
                await PopupNavigation.Instance.PopAllAsync(false);
            }
        }

        public async Task UserSelected(object obj)
        {
            // The bound item must be a UserRoleItem, because any other type makes this cast throw.
            var item = (UserRoleItem)obj;
            switch (item.SELLATIXRole)
            {
                case SELLATIXRole.Manager:
                    // The manager page is pushed with the synchronous helper and is not awaited,
                    // while the employee page is awaited. Both receive SupportFid as a string.
                    App.PushModalPage(new ManagerSettingPage(), new ManagerSettingViewModel(null, item.SupportFid.ToString()), true);
                    break;
                case SELLATIXRole.Employee:
                    await App.PushModalPageAsync(new EmployeeSettingsPage(), new EmployeeSettingsViewModel(item.SupportFid.ToString(), 0));

                    break;
                // Owners and administrators open no page, but the popups still close and the
                // callback still runs.
                case SELLATIXRole.Owner:
                    break;
                case SELLATIXRole.Administrator:
                    break;
            }
            if (PopupNavigation.Instance.PopupStack.Count > 0)
            {
                await PopupNavigation.Instance.PopAllAsync(false);
            }

            // The callback runs last, after any page push and popup close.
            SetFunction?.Invoke();
        }
    }
}
