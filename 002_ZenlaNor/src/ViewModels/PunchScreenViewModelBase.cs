using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using Plugin.Geolocator;
using ZenlaNor.Enums;
using ZenlaNor.Helpers;
using ZenlaNor.Interfaces;
using ZenlaNor.Interfaces.Entities;
using ZenlaNor.Models.Entities;
using ZenlaNor.ViewModels.Survey;
using ZenlaNor.Views.Custom;
using ZenlaNor.Views.Survey;
using Xamarin.Forms;

namespace ZenlaNor.ViewModels
{
    /// <summary>
    /// The punch screen: the employee's punch status, the time punched in and the running duration,
    /// and punch in/out or check-in at the device's position. Used by the employee's own screen and by
    /// the kiosk (group punch), which closes the screen after one punch.
    /// </summary>
    public abstract class PunchScreenViewModelBase : BaseViewModel
    {
        protected readonly IPunch _punchService;
        protected Action _doneAction;
        private readonly bool _isCheckIn;
        private readonly bool _isKiosk;
        private bool _isRunning = true;
        private List<Models.Entities.Survey> _pendingSurveys = new List<Models.Entities.Survey>();

        private Punch _punch;
        private string _employeeName;
        private string _punchStatus;
        private DateTime? _punchInTime;
        private string _duration;
        private string _beginTime;
        private string _currentTime;
        private string _punchNote;
        private bool _isPunchButtonEnabled = true;

        protected PunchScreenViewModelBase(bool isCheckIn, bool isKiosk)
            : base(null)
        {
            _isCheckIn = isCheckIn;
            _isKiosk = isKiosk;
            _punchService = DependencyService.Get<IPunch>();
        }

        public string CurrentEmployeeId { get; set; }

        public bool IsCheckIn => _isCheckIn;
        public bool IsKiosk => _isKiosk;
        public string PageTitle => _isCheckIn ? "Check In" : "Punch";
        public Punch Punch { get => _punch; private set { _punch = value; OnPropertyChanged(); } }
        public string EmployeeName { get => _employeeName; set { _employeeName = value; OnPropertyChanged(); } }
        public string PunchNote { get => _punchNote; set { _punchNote = value; OnPropertyChanged(); } }
        public string Duration { get => _duration; set { _duration = value; OnPropertyChanged(); } }
        public string BeginTime { get => _beginTime; set { _beginTime = value; OnPropertyChanged(); } }
        public string CurrentTime { get => _currentTime; set { _currentTime = value; OnPropertyChanged(); } }
        public bool IsPunchButtonEnabled { get => _isPunchButtonEnabled; set { _isPunchButtonEnabled = value; OnPropertyChanged(); } }

        public string PunchStatus
        {
            get => _punchStatus;
            set
            {
                _punchStatus = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(IsPunchedIn));
                OnPropertyChanged(nameof(PunchButtonText));
                OnPropertyChanged(nameof(PunchStatusText));
            }
        }

        public bool IsPunchedIn => PunchStatus == PunchStatusType.IN.ToString() || PunchStatus == PunchStatusType.INPRIORDAY.ToString();
        public string PunchButtonText => _isCheckIn ? "Check In" : IsPunchedIn ? "Punch Out" : "Punch In";
        public string PunchStatusText => IsPunchedIn ? "You are punched in" : "You are punched out";

        private Command _punchCommand;
        public Command PunchCommand => _punchCommand ?? (_punchCommand = new Command(async () => await PunchAsync()));
        private Command _backCommand;
        public Command BackCommand => _backCommand ?? (_backCommand = new Command(async () => await BackCommandAssetCommand()));

        public override async Task<bool> BackCommandAssetCommand()
        {
            _isRunning = false;
            _doneAction?.Invoke();
            return await base.BackCommandAssetCommand();
        }

        /// <summary>
        /// Loads the employee's punch status and the time of the open punch.
        /// </summary>
        public async Task LoadEmployeeAsync()
        {
            try
            {
                IsLoading = true;
                var authData = SettingHelper.AccountAuthData[0];
                Punch = await _punchService.GetPunchStatusAsync(Convert.ToInt64(authData.fldAccountPID), authData.fldAccountKey, TryConvert.ToInt64(CurrentEmployeeId, 0), false);
                if (Punch != null)
                {
                    EmployeeName = Punch.EmployeeName;
                    PunchStatus = Punch.Punchstatus;
                    _punchInTime = IsPunchedIn && DateTime.TryParse(Punch.EmployeePunchInTime, out var punchIn) ? punchIn : (DateTime?)null;
                    UpdateMapLocation(DateTime.Today.ToString("MM/dd/yyyy") + " thru " + DateTime.Today.ToString("MM/dd/yyyy"), false);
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
        /// Updates the time worked since punching in, once a second while the screen is open.
        /// </summary>
        protected async Task UpdateDurationTask()
        {
            while (_isRunning)
            {
                var duration = _punchInTime.HasValue ? DateTime.Now - _punchInTime.Value : TimeSpan.Zero;
                Device.BeginInvokeOnMainThread(() => Duration = duration > TimeSpan.Zero ? $"{(int)duration.TotalHours:00}:{duration.Minutes:00}:{duration.Seconds:00}" : "");
                await Task.Delay(1000);
            }
        }

        /// <summary>
        /// Keeps the clock and the punch-in time shown on the screen current.
        /// </summary>
        protected async Task UpdateBeginTimeTask()
        {
            while (_isRunning)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    CurrentTime = DateTime.Now.ToString("h:mm:ss tt");
                    BeginTime = _punchInTime.HasValue ? _punchInTime.Value.ToString("h:mm tt") : "";
                });
                await Task.Delay(1000);
            }
        }

        /// <summary>
        /// Loads the surveys the employee must answer; they are shown after the next punch out.
        /// </summary>
        protected async Task CheckForAccountSurveys()
        {
            try
            {
                var surveyService = DependencyService.Get<ISurvey>();
                if (surveyService == null)
                    return;
                var authData = SettingHelper.AccountAuthData[0];
                _pendingSurveys = await surveyService.GetSurveysForAccount(Convert.ToInt64(authData.fldAccountPID), authData.fldAccountKey, TryConvert.ToInt64(CurrentEmployeeId, 0), DateTime.Now)
                                  ?? new List<Models.Entities.Survey>();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// The parameters for the employee's punch map of the given dates; subclasses send them to the map.
        /// </summary>
        protected virtual EmployeePunchMapRefreshParameters UpdateMapLocation(string startEndDates, bool skipRefresh)
        {
            if (skipRefresh || string.IsNullOrEmpty(CurrentEmployeeId))
                return null;
            return new EmployeePunchMapRefreshParameters { EmployeeId = CurrentEmployeeId, IsFromPunchMap = false, StartEndDates = startEndDates };
        }

        private async Task PunchAsync()
        {
            if (!App.IsConnected)
            {
                await App.ShowNetworkConnectionAlert();
                return;
            }

            try
            {
                IsPunchButtonEnabled = false;
                IsLoading = true;
                var authData = SettingHelper.AccountAuthData[0];
                long accountId = Convert.ToInt64(authData.fldAccountPID);
                long employeeId = TryConvert.ToInt64(CurrentEmployeeId, 0);
                int platform = Device.RuntimePlatform == Device.iOS ? 2 : 3;
                double latitude = 0, longitude = 0;
                long accuracy = 0;
                try
                {
                    var position = await CrossGeolocator.Current.GetPositionAsync(TimeSpan.FromSeconds(10));
                    latitude = position.Latitude;
                    longitude = position.Longitude;
                    accuracy = (long)position.Accuracy;
                }
                catch (Exception)
                {
                    // Punching without a position is allowed; the server applies the location rules.
                }

                var department = Punch?.SelectedDepartment ?? "";
                var job = Punch?.SelectedJob ?? "";
                var wasPunchedIn = IsPunchedIn;
                PunchResponse response;
                if (_isCheckIn)
                    response = await _punchService.CheckIn(accountId, authData.fldAccountKey, employeeId, department, job, PunchNote ?? "", latitude, longitude, accuracy, platform, 0, 0, 0);
                else if (wasPunchedIn)
                    response = await _punchService.PunchOutAsync(accountId, authData.fldAccountKey, employeeId, department, job, PunchNote ?? "", latitude, longitude, accuracy, platform, "");
                else
                    response = await _punchService.PunchInAsync(accountId, authData.fldAccountKey, employeeId, department, job, PunchNote ?? "", latitude, longitude, accuracy, platform, 0, 0, 0, "");
                IsLoading = false;

                if (response == null || !string.IsNullOrEmpty(response.ErrorMessage))
                {
                    await Application.Current.MainPage.DisplayAlert("", response?.ErrorMessage ?? "The punch could not be saved. Please try again.", "OK");
                    return;
                }

                PunchNote = "";
                PunchStatus = response.PunchStatus;
                _punchInTime = IsPunchedIn ? (DateTime.TryParse(response.PunchTime, out var punchTime) ? punchTime : DateTime.Now) : (DateTime?)null;
                DependencyService.Get<ICustomToast>()?.ShortAlert(string.IsNullOrEmpty(response.Message) ? PunchStatusText : response.Message);
                UpdateMapLocation(DateTime.Today.ToString("MM/dd/yyyy") + " thru " + DateTime.Today.ToString("MM/dd/yyyy"), false);

                if (wasPunchedIn && !IsPunchedIn && _pendingSurveys.Count > 0)
                {
                    var surveys = _pendingSurveys;
                    _pendingSurveys = new List<Models.Entities.Survey>();
                    await App.PushModalPageAsync(new SurveyPage(), new SurveyViewModel(surveys, CurrentEmployeeId));
                }

                if (_isKiosk)
                {
                    await BackCommandAssetCommand();
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                await App.ShowCrashAlert();
            }
            finally
            {
                IsLoading = false;
                IsPunchButtonEnabled = true;
            }
        }
    }
}
