/*
 * Abstract base for the punch and check-in screens. It loads the employee's punch status through
 * IPunch, keeps a clock and a punched-in duration updating once a second, and sends a check-in,
 * punch in, punch out or job switch together with the device position. The Punch and PunchStatus
 * setters re-raise the derived visibility and text properties, so the job, department, costing and
 * extra-amount controls follow whatever was loaded. LoadEmployeeAsync is public, while the timer
 * loops and the survey check are protected for subclasses to start. The loops run until
 * BackCommandAssetCommand clears _isRunning. A successful punch saves any photos, resets the note
 * and amounts, updates GPS tracking on the employee's own screen, shows pending surveys after a
 * punch out, and on a kiosk goes back.
 */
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
        /// <summary>
        /// Invoked when the screen goes back; this class never assigns it.
        /// </summary>
        protected Action _doneAction;
        private readonly bool _isCheckIn;
        private readonly bool _isKiosk;
        /// <summary>
        /// Cleared when the screen goes back; both once-a-second loops stop at their next check.
        /// </summary>
        private bool _isRunning = true;
        /// <summary>
        /// Filled by CheckForAccountSurveys and handed over once, after a punch out.
        /// </summary>
        private List<Models.Entities.Survey> _pendingSurveys = new List<Models.Entities.Survey>();

        private Punch _punch;
        private string _employeeName;
        private string _punchStatus;
        /// <summary>
        /// Holds a value only while punched in; null leaves both the duration and the begin time
        /// empty.
        /// </summary>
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

        /// <summary>
        /// Parsed to 0 when it is not a number; when it is empty, no map parameters are built.
        /// </summary>
        public string CurrentEmployeeId { get; set; }

        /// <summary>
        /// False when the screen is a dashboard tab, which has its own top bar.
        /// </summary>
        public bool IsNavBarVisible { get; set; } = true;
        public bool IsCheckIn => _isCheckIn;
        public bool IsKiosk => _isKiosk;
        public string PageTitle => _isCheckIn ? "Check In" : "Punch";
        public Punch Punch
        {
            get => _punch;
            private set
            {
                _punch = value;
                OnPropertyChanged();
                var costing = _punch?.ProjectCosting;
                // The costing choices start from the items the server marked SelectedValue. The
                // backing fields are set directly, and their texts are raised in the loop below.
                _selectedCustomer = costing?.CustomerList?.FirstOrDefault(x => x.SelectedValue);
                _selectedProject = costing?.ProjectList?.FirstOrDefault(x => x.SelectedValue);
                _selectedTask = costing?.TaskList?.FirstOrDefault(x => x.SelectedValue);
                // Every property derived from Punch is raised, because none of them is stored.
                foreach (var name in new[] { nameof(IsJobSelectionVisible), nameof(IsJobSwitchVisible), nameof(IsCostingVisible), nameof(SelectedJobText), nameof(CustomerText), nameof(ProjectText), nameof(TaskText),
                    nameof(IsDepartmentSelectionVisible), nameof(SelectedDepartmentText),
                    nameof(IsTipVisible), nameof(IsBonusVisible), nameof(IsCommissionVisible), nameof(IsUnitsOfWorkVisible) })
                    OnPropertyChanged(name);
            }
        }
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
                // Job switching and the extra amounts also depend on the status, so they are
                // raised here too.
                foreach (var name in new[] { nameof(IsJobSwitchVisible), nameof(IsTipVisible), nameof(IsBonusVisible), nameof(IsCommissionVisible), nameof(IsUnitsOfWorkVisible) })
                    OnPropertyChanged(name);
            }
        }

        /// <summary>
        /// INPRIORDAY also counts as punched in, so a punch still open from an earlier day shows
        /// Punch Out and a running duration.
        /// </summary>
        public bool IsPunchedIn => PunchStatus == PunchStatusType.IN.ToString() || PunchStatus == PunchStatusType.INPRIORDAY.ToString();
        /// <summary>
        /// The check-in screen always shows Check In, whatever the punch status.
        /// </summary>
        public string PunchButtonText => _isCheckIn ? "Check In" : IsPunchedIn ? "Punch Out" : "Punch In";
        public string PunchStatusText => IsPunchedIn ? "You are punched in" : "You are punched out";

        private Command _punchCommand;
        public Command PunchCommand => _punchCommand ?? (_punchCommand = new Command(async () => await PunchAsync()));
        private Command _backCommand;
        public Command BackCommand => _backCommand ?? (_backCommand = new Command(async () => await BackCommandAssetCommand()));
        private Command _jobSwitchCommand;
        public Command JobSwitchCommand => _jobSwitchCommand ?? (_jobSwitchCommand = new Command(async () => await PunchAsync(true)));
        private Command _jobCommand;
        public Command JobCommand => _jobCommand ?? (_jobCommand = new Command(() =>
            PickListItem(Punch?.JobList, DropDownTypes.Job, Punch?.SelectedJob, value => Punch.SelectedJob = value, nameof(SelectedJobText))));
        private Command _departmentCommand;
        public Command DepartmentCommand => _departmentCommand ?? (_departmentCommand = new Command(() =>
            PickListItem(Punch?.DepartmentList, DropDownTypes.Department, Punch?.SelectedDepartment, value => Punch.SelectedDepartment = value, nameof(SelectedDepartmentText))));
        private Command _customerCommand;
        /// <summary>
        /// Choosing a customer clears the project and task, and choosing a project clears the task,
        /// so no lower choice is left under a parent that no longer holds it.
        /// </summary>
        public Command CustomerCommand => _customerCommand ?? (_customerCommand = new Command(() =>
            PickCostingItem(Punch?.ProjectCosting?.CustomerList, null, DropDownTypes.Customer, SelectedCustomer, item => { SelectedCustomer = item; SelectedProject = null; SelectedTask = null; })));
        private Command _projectCommand;
        public Command ProjectCommand => _projectCommand ?? (_projectCommand = new Command(() =>
            PickCostingItem(Punch?.ProjectCosting?.ProjectList, SelectedCustomer?.ID, DropDownTypes.Project, SelectedProject, item => { SelectedProject = item; SelectedTask = null; })));
        private Command _taskCommand;
        public Command TaskCommand => _taskCommand ?? (_taskCommand = new Command(() =>
            PickCostingItem(Punch?.ProjectCosting?.TaskList, SelectedProject?.ID, DropDownTypes.Task, SelectedTask, item => SelectedTask = item)));

        private ProjectCostingSubListItem _selectedCustomer;
        private ProjectCostingSubListItem _selectedProject;
        private ProjectCostingSubListItem _selectedTask;
        private string _tipAmount;
        private string _bonusAmount;
        private string _commissionAmount;
        private string _unitsOfWorkAmount;
        public ProjectCostingSubListItem SelectedCustomer { get => _selectedCustomer; set { _selectedCustomer = value; OnPropertyChanged(); OnPropertyChanged(nameof(CustomerText)); } }
        public ProjectCostingSubListItem SelectedProject { get => _selectedProject; set { _selectedProject = value; OnPropertyChanged(); OnPropertyChanged(nameof(ProjectText)); } }
        public ProjectCostingSubListItem SelectedTask { get => _selectedTask; set { _selectedTask = value; OnPropertyChanged(); OnPropertyChanged(nameof(TaskText)); } }
        public string CustomerText => $"{Punch?.ProjectCosting?.CustomerLabel ?? "Customer"}: {SelectedCustomer?.Name ?? "none"}";
        public string ProjectText => $"{Punch?.ProjectCosting?.ProjectLabel ?? "Project"}: {SelectedProject?.Name ?? "none"}";
        public string TaskText => $"{Punch?.ProjectCosting?.TaskLabel ?? "Task"}: {SelectedTask?.Name ?? "none"}";
        public string SelectedJobText => $"Job: {(string.IsNullOrEmpty(Punch?.SelectedJob) ? "none" : Punch.SelectedJob)}";
        public string SelectedDepartmentText => $"Department: {(string.IsNullOrEmpty(Punch?.SelectedDepartment) ? "none" : Punch.SelectedDepartment)}";
        public string TipAmount { get => _tipAmount; set { _tipAmount = value; OnPropertyChanged(); } }
        public string BonusAmount { get => _bonusAmount; set { _bonusAmount = value; OnPropertyChanged(); } }
        public string CommissionAmount { get => _commissionAmount; set { _commissionAmount = value; OnPropertyChanged(); } }
        public string UnitsOfWorkAmount { get => _unitsOfWorkAmount; set { _unitsOfWorkAmount = value; OnPropertyChanged(); } }
        /// <summary>
        /// The feature flags arrive as text and are compared upper-cased with AppFeatureStatus.On,
        /// so "on" in any case enables them and null counts as off.
        /// </summary>
        public bool IsJobSelectionVisible => !_isCheckIn && (Punch?.JobList?.Count ?? 0) > 0 && (Punch?.AllowJobSwitching ?? "").ToUpper() == AppFeatureStatus.On.ToString().ToUpper();
        /// <summary>
        /// Switching jobs is offered only while punched in.
        /// </summary>
        public bool IsJobSwitchVisible => IsJobSelectionVisible && IsPunchedIn;
        public bool IsDepartmentSelectionVisible => !_isCheckIn && (Punch?.DepartmentList?.Count ?? 0) > 0 && (Punch?.EmployeeDepartmentTransfering ?? "").ToUpper() == AppFeatureStatus.On.ToString().ToUpper();
        public bool IsCostingVisible => !_isCheckIn && (Punch?.AllowCustomerSelection ?? "").ToUpper() == AppFeatureStatus.On.ToString().ToUpper() && (Punch?.ProjectCosting?.CustomerList?.Count ?? 0) > 0;
        public bool IsTipVisible => IsPunchedIn && (Punch?.AllowEnteringTips ?? false);
        public bool IsBonusVisible => IsPunchedIn && (Punch?.AllowEnteringBonuses ?? false);
        public bool IsCommissionVisible => IsPunchedIn && (Punch?.AllowEnteringCommission ?? false);
        public bool IsUnitsOfWorkVisible => IsPunchedIn && (Punch?.AllowEnteringUnitsOfWork ?? false);

        /// <summary>
        /// Customer, project and task are picked one under the other: a project's parent is its customer,
        /// a task's its project.
        /// </summary>
        private void PickCostingItem(List<ProjectCostingSubListItem> items, string parentId, DropDownTypes type, ProjectCostingSubListItem selected, Action<ProjectCostingSubListItem> set)
        {
            // A null parent keeps every item. For example, customers are always passed a null
            // parent and all of them show; projects show only those whose ParentID equals the
            // chosen customer's ID, and every project when no customer is chosen.
            var choices = (items ?? new List<ProjectCostingSubListItem>()).Where(x => parentId == null || x.ParentID == parentId).ToList();
            // An item whose ID is int.MinValue as text stands for the "none" row and clears the
            // choice.
            App.PushModalPage(new Views.DropDownMultipleEntity(), new DropDownMultipleEntityViewModel(choices, type, selected?.ID ?? "", null, true,
                item => set(item.ID == int.MinValue.ToString() ? null : item)));
        }

        /// <summary>
        /// Job and department are picked by name from the punch's list; "none" clears the choice.
        /// </summary>
        private void PickListItem(List<ListItem> items, DropDownTypes type, string selected, Action<string> set, string textName)
        {
            // The item's display text, not its ID, is written to the Punch; the text property is
            // raised by name because Punch itself is not replaced.
            App.PushModalPage(new Views.DropDownMenu(), new DropDownMenuViewModel(items ?? new List<ListItem>(), type, null, selected, true, item =>
            {
                set(item.ID == int.MinValue.ToString() ? "" : item.DisplayValue);
                OnPropertyChanged(textName);
            }));
        }

        private readonly List<Attachment> _deletedAttachments = new List<Attachment>();
        public System.Collections.ObjectModel.ObservableCollection<Attachment> Attachments { get; } = new System.Collections.ObjectModel.ObservableCollection<Attachment>();
        /// <summary>
        /// Hidden on check-in and when the account's photo rule is Off.
        /// </summary>
        public bool IsPhotoAttachmentVisible => !_isCheckIn && SettingHelper.PhotoAttachmentRule != (int)PhotoAttachmentRule.Off;

        /// <summary>
        /// The account's settings have arrived (on a first login, after this screen was built).
        /// </summary>
        public void OnAppSettingsLoaded() => OnPropertyChanged(nameof(IsPhotoAttachmentVisible));

        private Command _addPhotoCommand;
        /// <summary>
        /// Photos taken while punched in are filed under punch out, and otherwise under punch in;
        /// the camera-only rule is passed on to the popup.
        /// </summary>
        public Command AddPhotoCommand => _addPhotoCommand ?? (_addPhotoCommand = new Command(async () =>
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new Views.Popups.AddAttachmentsPopup(Attachments, _deletedAttachments,
                IsPunchedIn ? AttachmentCategoryType.PunchOut : AttachmentCategoryType.PunchIn, 0, false, SettingHelper.PhotoAttachmentRule == (int)PhotoAttachmentRule.OnCameraOnly, null, false))));
        private Command _photoClickedCommand;
        public Command PhotoClickedCommand => _photoClickedCommand ?? (_photoClickedCommand = new Command<Attachment>(async attachment =>
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new Views.Popups.PhotoViewerPopup(Attachments, attachment, _deletedAttachments, false, null))));

        /// <summary>
        /// The photos taken for this punch are uploaded and stored with the punch log the server made.
        /// </summary>
        private async Task SaveAttachmentsAsync(long accountId, string accountKey, long punchLogId, AttachmentCategoryType categoryType)
        {
            // Nothing is saved without photos or without a positive punch log ID from the server.
            if (Attachments.Count == 0 || punchLogId <= 0)
                return;
            var amazonWebService = DependencyService.Get<IAmazonWebService>();
            foreach (var attachment in Attachments)
            {
                // Each photo is uploaded first, and its key, the punch log ID and the category are
                // written onto the attachment itself.
                attachment.AwsKey = await amazonWebService.UploadPhoto(attachment.LocalFilePath, attachment.FileName);
                attachment.RecordFID = punchLogId;
                attachment.CategoryType = categoryType;
            }
            // Only photos that received a key are saved. The list is cleared only when the save
            // reports success, so after a failure the photos are still attached at the next punch.
            if (await DependencyService.Get<IAttachment>().SaveAttachmentsAsync(accountId, accountKey, Attachments.Where(a => !string.IsNullOrEmpty(a.AwsKey)).ToList()))
                Attachments.Clear();
        }

        private Command _noteCommand;
        public Command NoteCommand => _noteCommand ?? (_noteCommand = new Command(async () => await OpenPunchNoteAsync()));

        /// <summary>
        /// The note page sends its text back under "PunchInNote"; it goes with the next punch.
        /// </summary>
        private async Task OpenPunchNoteAsync()
        {
            // Unsubscribing first keeps a second opening from adding a second handler, and the
            // handler unsubscribes itself, so only the first reply is taken.
            MessagingCenter.Unsubscribe<PunchinNoteViewModel, string>(this, Constants.Global.DROP_PUNCH_IN_NOTE);
            MessagingCenter.Subscribe<PunchinNoteViewModel, string>(this, Constants.Global.DROP_PUNCH_IN_NOTE, (sender, note) =>
            {
                MessagingCenter.Unsubscribe<PunchinNoteViewModel, string>(this, Constants.Global.DROP_PUNCH_IN_NOTE);
                PunchNote = note;
            });
            // The title follows the current status, and the page opens with the note typed so far.
            await App.PushModalPageAsync(new Views.PunchinNotePage(), new PunchinNoteViewModel(IsPunchedIn ? "Punch Out Note" : "Punch In Note", PunchNote ?? ""));
        }

        public override async Task<bool> BackCommandAssetCommand()
        {
            // Stops the timer loops before the screen is left.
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
                // The employee ID is sent as 0 when it does not parse.
                Punch = await _punchService.GetPunchStatusAsync(Convert.ToInt64(authData.fldAccountPID), authData.fldAccountKey, TryConvert.ToInt64(CurrentEmployeeId, 0), false);
                if (Punch != null)
                {
                    EmployeeName = Punch.EmployeeName;
                    PunchStatus = Punch.Punchstatus;
                    // The time is kept only while punched in and only when the server's text
                    // parses in the current culture; otherwise it is null.
                    _punchInTime = IsPunchedIn && DateTime.TryParse(Punch.EmployeePunchInTime, out var punchIn) ? punchIn : (DateTime?)null;
                    // Builds the map parameters for today only, written as "today thru today".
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
                // Example: punched in at 08:00:00 and now 17:30:05 shows 09:30:05. Hours are total
                // hours, so a shift longer than a day shows 26 and more. A zero or negative span
                // shows an empty text.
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
                // The property updates are posted to the main thread.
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
                // Without a survey service, the pending list stays as it was.
                if (surveyService == null)
                    return;
                var authData = SettingHelper.AccountAuthData[0];
                // A null result becomes an empty list, so the later Count check never meets null.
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
            // Returns null when asked to skip or when there is no employee ID.
            if (skipRefresh || string.IsNullOrEmpty(CurrentEmployeeId))
                return null;
            return new EmployeePunchMapRefreshParameters { EmployeeId = CurrentEmployeeId, IsFromPunchMap = false, StartEndDates = startEndDates };
        }

        private async Task PunchAsync(bool isJobSwitching = false)
        {
            if (!App.IsConnected)
            {
                await App.ShowNetworkConnectionAlert();
                return;
            }

            try
            {
                // The button stays disabled for the whole punch and is enabled again in finally.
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
                    // Waits up to 10 seconds; any failure leaves latitude, longitude and accuracy
                    // at 0.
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
                // The status before the call decides which call is made and, afterwards, which
                // punch log the photos go to.
                var wasPunchedIn = IsPunchedIn;
                PunchResponse response;
                // Check-in always calls CheckIn, and a punched-in employee who is not switching is
                // punched out with the amounts, each 0 when its text does not parse. Everything
                // else is a punch in with the costing IDs. Example: while punched in, the job
                // switch command calls PunchInAsync with the switch flag set, and the photos go to
                // the punch-in log.
                if (_isCheckIn)
                    response = await _punchService.CheckIn(accountId, authData.fldAccountKey, employeeId, department, job, PunchNote ?? "", latitude, longitude, accuracy, platform, 0, 0, 0);
                else if (wasPunchedIn && !isJobSwitching)
                    response = await _punchService.PunchOutAsync(accountId, authData.fldAccountKey, employeeId, department, job, PunchNote ?? "", latitude, longitude, accuracy, platform, "",
                        TryConvert.ToDecimal(TipAmount, 0), TryConvert.ToDecimal(BonusAmount, 0), TryConvert.ToDecimal(CommissionAmount, 0), TryConvert.ToDecimal(UnitsOfWorkAmount, 0));
                else
                    response = await _punchService.PunchInAsync(accountId, authData.fldAccountKey, employeeId, department, job, PunchNote ?? "", latitude, longitude, accuracy, platform,
                        TryConvert.ToInt64(SelectedCustomer?.ID, 0), TryConvert.ToInt64(SelectedProject?.ID, 0), TryConvert.ToInt64(SelectedTask?.ID, 0), "", 0, isJobSwitching);
                IsLoading = false;

                // A missing response or any error message counts as a failure; the status is
                // reloaded only when the server actually answered.
                if (response == null || !string.IsNullOrEmpty(response.ErrorMessage))
                {
                    await Application.Current.MainPage.DisplayAlert("", response?.ErrorMessage ?? "The punch could not be saved. Please try again.", "OK");
                    // A refusal may mean the status changed elsewhere: show it as the server has it.
                    if (response != null)
                        await LoadEmployeeAsync();
                    return;
                }

                if (wasPunchedIn && !isJobSwitching)
                    await SaveAttachmentsAsync(accountId, authData.fldAccountKey, response.PunchOutPunchLogId, AttachmentCategoryType.PunchOut);
                else
                    await SaveAttachmentsAsync(accountId, authData.fldAccountKey, response.PunchInPunchLogId, AttachmentCategoryType.PunchIn);
                PunchNote = "";
                TipAmount = BonusAmount = CommissionAmount = UnitsOfWorkAmount = "";
                // The new status comes from the server's response, not from the call that was
                // made.
                PunchStatus = response.PunchStatus;
                // The punch-in time comes from the response and falls back to now when it does not
                // parse; after a punch out it is cleared.
                _punchInTime = IsPunchedIn ? (DateTime.TryParse(response.PunchTime, out var punchTime) ? punchTime : DateTime.Now) : (DateTime?)null;
                // The toast prefers the server's message and otherwise shows the status text;
                // nothing is shown when no toast service is registered.
                DependencyService.Get<ICustomToast>()?.ShortAlert(string.IsNullOrEmpty(response.Message) ? PunchStatusText : response.Message);
                UpdateMapLocation(DateTime.Today.ToString("MM/dd/yyyy") + " thru " + DateTime.Today.ToString("MM/dd/yyyy"), false);
                // GPS tracking is updated only on the employee's own punch screen, not on check-in
                // or kiosk.
                if (!_isCheckIn && !_isKiosk)
                    await UpdateGPSTrackingAsync(accountId, authData.fldAccountKey, employeeId, response.PunchInPunchLogId);

                // Surveys are shown only on a change from punched in to punched out. The list is
                // replaced before the page opens, so the same surveys are not shown again.
                if (wasPunchedIn && !IsPunchedIn && _pendingSurveys.Count > 0)
                {
                    var surveys = _pendingSurveys;
                    _pendingSurveys = new List<Models.Entities.Survey>();
                    await App.PushModalPageAsync(new SurveyPage(), new SurveyViewModel(surveys, CurrentEmployeeId));
                }

                // The kiosk goes back after one successful punch, which also stops the loops and
                // runs _doneAction.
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

        /// <summary>
        /// GPS breadcrumbs follow the employee's own punches when the account's settings turn GPS
        /// tracking on: after a punch in the location disclosure asks first, and tracking starts
        /// only once "always" location is granted; a punch out stops it.
        /// </summary>
        private async Task UpdateGPSTrackingAsync(long accountId, string accountKey, long employeeId, long punchLogId)
        {
            // Without a tracking service, nothing is started or stopped.
            var trackingService = DependencyService.Get<ILocationTrackingService>();
            if (trackingService == null)
                return;
            // When not punched in, any running tracking is stopped.
            if (!IsPunchedIn)
            {
                if (trackingService.IsLocationTrackingServiceRunning())
                    trackingService.StopTracking();
                return;
            }
            // Tracking starts only when the GPS tracking setting is "on" in any case and the
            // location check passes.
            if (SettingHelper.GpsTracking?.ToUpper() != AppFeatureStatus.On.ToString().ToUpper() || !await Helpers.Location.CheckAvailableForTracking())
                return;

            // The popup fills this dictionary, and the callback reads its "HasAlwaysPermission"
            // entry only after the popup calls back.
            var locationPermissions = new Dictionary<string, bool>();
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new Views.Popups.LocationDisclosurePopup(() =>
            {
                if (!locationPermissions["HasAlwaysPermission"])
                    return;
                trackingService.AccountID = accountId;
                trackingService.AccountKey = accountKey;
                trackingService.EmployeeID = employeeId;
                // The punch log of the punch in, so the breadcrumbs are stored with that punch.
                trackingService.PunchLogID = punchLogId;
                // Each setting is text parsed with a default; for example, an empty or non-numeric
                // upload frequency gives 30, and an empty minimum distance gives 200.
                trackingService.GpsTrackingUploadFrequency = TryConvert.ToDouble(SettingHelper.GpsTrackingUploadFrequency, 30);
                trackingService.GpsTrackingMinDistance = TryConvert.ToDouble(SettingHelper.GpsTrackingMinDistance, 200);
                trackingService.GpsTrackingLastUpdated = TryConvert.ToDouble(SettingHelper.GpsTrackingLastUpdated, 15);
                trackingService.GpsTrackingAutoStopFilter = TryConvert.ToDouble(SettingHelper.GpsTrackingAutoStopFilter, 9);
                trackingService.GpsTrackingMinAccuracy = TryConvert.ToDouble(SettingHelper.GpsTrackingMinAccuracy, 100);
                trackingService.GPSPunchStatusRecheckInterval = TryConvert.ToDouble(SettingHelper.GPSPunchStatusRecheckInterval, 5);
                trackingService.StartTracking();
            }, locationPermissions));
        }
    }
}
