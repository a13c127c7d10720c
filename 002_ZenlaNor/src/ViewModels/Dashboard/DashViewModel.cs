/*
 * Loads the Dashboard tab's data: hour totals for every user, plus the who-is-in count and
 * time-off summary in manager view, or the user's own time-off list in employee view.
 * LoadDashboardData awaits the services one after another and applies the results only if
 * ShouldRunRefreshDashboardTask is still true, so the caller must set that flag first. Banner and
 * NPS state live in SettingHelper: dismissing the banner clears the stored copy, and a saved NPS
 * answer sets the already-taken flag, which hides the survey on the next load.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using ZenlaNor.Enums;
using ZenlaNor.Helpers;
using ZenlaNor.Interfaces;
using ZenlaNor.Interfaces.Entities;
using ZenlaNor.Models.Entities;
using ZenlaNor.ViewModels.Popups;
using Xamarin.Forms;

namespace ZenlaNor.ViewModels.Dashboard
{
    /// <summary>
    /// The Dashboard tab: pay-period hours, who is in, time off, the customer banner and the NPS question.
    /// </summary>
    public class DashViewModel : BaseViewModel
    {
        private readonly ITimeCard _timecardService;
        private readonly IPunch _punchService;
        private readonly IPto _ptoService;
        private TimecardHoursWorkedTotals _hoursWorkedTotals;
        private int _whosInCount;
        private List<Pto> _timeOffList;
        private PTODashboardSummary _ptoSummary;
        private BannerElements _bannerElements;
        private bool _isCustomerBannerVisible;
        private bool _isCustomerBannerHideable;
        private bool _isNPSSurveyVisible;
        private string _npsFeedback;

        private Command _hideCustomerBannerClickedCommand;
        /// <summary>
        /// Created on first read and then reused, so every binding gets the same instance.
        /// </summary>
        public Command HideCustomerBannerClickedCommand => _hideCustomerBannerClickedCommand ?? (_hideCustomerBannerClickedCommand = new Command(async () => await HideCustomerBannerAsync()));
        private Command _submitNPSCommand;
        public Command SubmitNPSCommand => _submitNPSCommand ?? (_submitNPSCommand = new Command(async () => await SubmitNPSAsync()));

        public TimecardHoursWorkedTotals HoursWorkedTotals { get => _hoursWorkedTotals; set { _hoursWorkedTotals = value; OnPropertyChanged(); } }
        public int WhosInCount { get => _whosInCount; set { _whosInCount = value; OnPropertyChanged(); } }
        public List<Pto> TimeOffList { get => _timeOffList; set { _timeOffList = value; OnPropertyChanged(); } }
        public PTODashboardSummary PTOSummary { get => _ptoSummary; set { _ptoSummary = value; OnPropertyChanged(); } }
        public BannerElements BannerElements { get => _bannerElements; set { _bannerElements = value; OnPropertyChanged(); } }
        public bool IsCustomerBannerVisible { get => _isCustomerBannerVisible; set { _isCustomerBannerVisible = value; OnPropertyChanged(); } }
        public bool IsCustomerBannerHideable { get => _isCustomerBannerHideable; set { _isCustomerBannerHideable = value; OnPropertyChanged(); } }
        public bool IsNPSSurveyVisible { get => _isNPSSurveyVisible; set { _isNPSSurveyVisible = value; OnPropertyChanged(); } }
        public string NPSFeedback { get => _npsFeedback; set { _npsFeedback = value; OnPropertyChanged(); } }
        /// <summary>
        /// Filled once in the constructor with eleven chips, rated "0" to "10".
        /// </summary>
        public ObservableCollection<NPSChoice> NPSChoices { get; } = new ObservableCollection<NPSChoice>();
        /// <summary>
        /// Fixed at construction from the role string. It is true for admins and managers and
        /// decides which services LoadDashboardData calls.
        /// </summary>
        public bool IsManagerView { get; }

        /// <summary>
        /// The 0-10 rating picked on the NPS chips.
        /// </summary>
        public string NPSScore { get; set; }

        /// <summary>
        /// True while the tab is shown; loads that finish while it is hidden are not applied.
        /// </summary>
        public bool ShouldRunRefreshDashboardTask { get; set; }

        /// <summary>
        /// Reads the first AccountAuthData entry, so login data must exist before this runs. Role
        /// matching is a case-sensitive substring test against the lowercased enum names. For
        /// example, a role of "manager" contains "manager" and gives manager view, while "Manager"
        /// would not match.
        /// </summary>
        public DashViewModel() : base(null)
        {
            _timecardService = DependencyService.Get<ITimeCard>();
            _punchService = DependencyService.Get<IPunch>();
            _ptoService = DependencyService.Get<IPto>();
            var role = SettingHelper.AccountAuthData[0].UserRole;
            IsManagerView = role.Contains(UserRoles.Admin.ToString().ToLower()) || role.Contains(UserRoles.Manager.ToString().ToLower());
            for (var rating = 0; rating <= 10; rating++)
            {
                NPSChoices.Add(new NPSChoice { Rating = rating.ToString(), ChipCornerRadius = new Thickness(20) });
            }
        }

        /// <summary>
        /// Does nothing when offline. IsLoading stays set for the whole fetch and is cleared in
        /// finally, whether the results are applied, dropped or an exception is caught.
        /// </summary>
        public async Task LoadDashboardData()
        {
            if (!App.IsConnected)
                return;

            try
            {
                IsLoading = true;
                var authData = SettingHelper.AccountAuthData[0];
                long accountId = Convert.ToInt64(authData.fldAccountPID);
                // Admins send 0 as the manager id and everyone else sends their own. Manager view
                // sends 0 as the employee id, and employee view sends the user's own id.
                long managerId = authData.UserRole.Contains(UserRoles.Admin.ToString().ToLower()) ? 0 : authData.fldManagerPID;
                long employeeId = IsManagerView ? 0 : authData.fldEmployeePID;

                var totals = await _timecardService.GetTimecardTotalsForDashboard(accountId, authData.fldAccountKey, null, null, authData.fldAdminPID, managerId, employeeId);
                // Each call awaits the previous one, and each view-dependent call leaves null for
                // the data that only the other view uses.
                List<WhosInItem> whosIn = IsManagerView ? await _punchService.GetWhosInList(accountId, authData.fldAccountKey, managerId, true) : null;
                PTODashboardSummary ptoSummary = IsManagerView ? await _ptoService.GetPTODashboardSummary(accountId, authData.fldAccountKey, managerId, true) : null;
                Ptos ptos = IsManagerView ? null : await _ptoService.GetAllPTO(accountId, authData.fldAccountKey, 0, authData.fldEmployeePID, false, true);

                // Checked after all the awaits. If the tab was hidden in the meantime, the fetched
                // data is discarded and the bound properties keep their old values.
                if (!ShouldRunRefreshDashboardTask)
                    return;

                HoursWorkedTotals = totals;
                // Counts entries whose status text differs from the OUT name. For example,
                // statuses IN, OUT and BREAK give 2, and no list (employee view) gives 0.
                WhosInCount = whosIn?.Count(x => x.PunchStatus != PunchStatusType.OUT.ToString()) ?? 0;
                PTOSummary = ptoSummary;
                // Manager view has no time-off list, so it binds an empty list rather than null.
                TimeOffList = ptos?.PTOSummaryList ?? new List<Pto>();
                // Both settings are compared case-insensitively, and a null setting fails its
                // check. For example, enabled "True" with taken unset shows the survey, while
                // taken "true" hides it.
                IsNPSSurveyVisible = SettingHelper.IsNPSSurveyEnabled?.ToLower() == "true" && SettingHelper.DidUserAlreadyTakeNPSSurvey?.ToLower() != "true";
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            finally
            {
                IsLoading = false;
            }
        }

        public void ConfigureCustomerBanner()
        {
            BannerElements = SettingHelper.BannerElements;
            IsCustomerBannerHideable = SettingHelper.IsCustomerBannerHideable?.ToLower() == "true";
            // Visible only when the stored banner has at least one element; a null banner or an
            // empty list hides it.
            IsCustomerBannerVisible = BannerElements?.Elements != null && BannerElements.Elements.Count > 0;
        }

        /// <summary>
        /// Hides the banner before any network call so the tap takes effect at once. It also clears
        /// the stored banner so later ConfigureCustomerBanner calls keep it hidden. The
        /// BannerElements property stays set, which is what supplies the banner id to the dismiss
        /// record.
        /// </summary>
        private async Task HideCustomerBannerAsync()
        {
            IsCustomerBannerVisible = false;
            SettingHelper.BannerElements = null;
            try
            {
                if (BannerElements != null)
                    await DependencyService.Get<IBannerInteraction>().SaveInteractionAsync(BannerElements.BannerPID, SELLATIX.Base.Enums.InteractionType.Dismiss, "");
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        private async Task SubmitNPSAsync()
        {
            // A chosen score is required; the feedback may be empty.
            if (string.IsNullOrEmpty(NPSScore))
                return;

            try
            {
                IsLoading = true;
                var authData = SettingHelper.AccountAuthData[0];
                var answers = new List<CustomerSurveyAnswer>
                {
                    NewAnswer(authData, "How likely are you to recommend ZenlaNor to a friend or colleague?", NPSScore),
                    NewAnswer(authData, "What is the main reason for your score?", NPSFeedback ?? "")
                };
                var saved = await DependencyService.Get<ICustomerSurvey>().SaveCustomerSurveyAnswersAsync(Convert.ToInt64(authData.fldAccountPID), authData.fldAccountKey, answers);
                // When the save returns false, the survey stays visible and nothing is shown, so
                // the user can submit again.
                if (saved)
                {
                    // Stored as "True", which the case-insensitive check in LoadDashboardData
                    // reads as taken.
                    SettingHelper.DidUserAlreadyTakeNPSSurvey = "True";
                    IsNPSSurveyVisible = false;
                    DependencyService.Get<ICustomToast>().ShortAlert("Thank you for your feedback.");
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Builds one answer row tagged "NPS" with the account's admin, manager and employee ids,
        /// the current UTC time and the running platform's name.
        /// </summary>
        private static CustomerSurveyAnswer NewAnswer(AccountAuthData authData, string question, string answer)
        {
            return new CustomerSurveyAnswer
            {
                Survey = "NPS",
                AccountId = Convert.ToInt64(authData.fldAccountPID),
                PrimaryAdminId = authData.fldAdminPID,
                AdditionalAdminId = authData.fldAdditionalAdminPID,
                ManagerId = authData.fldManagerPID,
                EmployeeId = authData.fldEmployeePID,
                AnswerDate = DateTime.UtcNow,
                Question = question,
                Answer = answer,
                Platform = Device.RuntimePlatform
            };
        }
    }
}
