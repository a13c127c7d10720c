/*
 * Edits one punch of a time card entry, or adds hours or a punch, and saves it with its in and out
 * photos through the punch and attachment services. The constructor fills the dates, times and
 * note from the punch log or from the given date. While it does this, IsLoading stops
 * OnTimesChanged from marking the page edited. The in and out moments are built from separate date
 * and time values, and MultiDay decides whether the end date counts. Photos removed by the user
 * are collected in _deletedAttachments. After the punch saves, the photos that exist on the server
 * are deleted and refresh flags are set through SettingHelper.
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
using ZenlaNor.Interfaces;
using ZenlaNor.Interfaces.Entities;
using ZenlaNor.Models.Entities;
using ZenlaNor.Views;
using ZenlaNor.Views.Popups;
using Xamarin.Forms;

namespace ZenlaNor.ViewModels
{
    /// <summary>
    /// Adds or edits one punch (in and out time, note, photos) of a time card entry, or adds hours
    /// for the signed-in employee when opened on its own from the More page.
    /// </summary>
    public class EditPunchHoursViewModel : BaseViewModel
    {
        private readonly IPunch _punchService;
        private readonly string _prevTimeCardEntryID;
        /// <summary>
        /// This holds removed photos until save, so the save can report how many were deleted and
        /// then delete the ones that were stored on the server.
        /// </summary>
        private readonly List<Attachment> _deletedAttachments = new List<Attachment>();
        private DateTime _startDate;
        private DateTime _endDate;
        private DateTime _startTime;
        private DateTime _endTime;
        private bool _multiDay;
        private string _duration;
        private string _punchInNote;
        private bool _isPunchHoursEdit;
        private string _employeeName;

        public EditPunchHoursViewModel(PunchLogList punchLog, string prevTimeCardEntryID, string employeeName, string employeeID, DateTime date,
            bool isReadOnlyAccess, bool isAddHours, bool isStandalone, bool isCheckIn = false) : base(null)
        {
            _punchService = DependencyService.Get<IPunch>();
            var authData = SettingHelper.AccountAuthData[0];
            PunchLogData = punchLog;
            // The punch's own entry ID takes priority over the one the caller passed.
            _prevTimeCardEntryID = punchLog?.TimeCardEntryID ?? prevTimeCardEntryID;
            // The employee is taken from the punch first, then from the argument, and last from
            // the signed-in account.
            EmployeeID = punchLog?.EmployeeID ?? employeeID ?? authData.fldEmployeePID.ToString();
            EmployeeName = punchLog?.EmployeeName ?? employeeName;
            IsReadOnlyAccess = isReadOnlyAccess;
            // A standalone page always runs in add-hours mode.
            IsAddHours = isAddHours || isStandalone;
            IsStandalone = isStandalone;
            IsCheckIn = isCheckIn;

            // With IsLoading true, each setter below returns early in OnTimesChanged, so opening
            // the page does not count as an edit. The duration is then computed once, after all
            // four values exist.
            IsLoading = true;
            // default(DateTime) marks a missing or unreadable time, and the checks below test for
            // that value.
            var punchIn = TryConvert.ToDateTime(punchLog?.EmployeePunchInTime, default(DateTime));
            var punchOut = TryConvert.ToDateTime(punchLog?.EmployeePunchOutTime, default(DateTime));
            StartDate = punchIn == default(DateTime) ? date.Date : punchIn.Date;
            // A new punch starts on the chosen date at the current clock time. For example, with
            // picked date D at 14:30, StartTime becomes D 14:30.
            StartTime = punchIn == default(DateTime) ? date.Date.Add(DateTime.Now.TimeOfDay) : punchIn;
            // If there is no out time, the end equals the start, so the duration starts at zero.
            EndTime = punchOut == default(DateTime) ? StartTime : punchOut;
            EndDate = punchOut == default(DateTime) ? StartDate : punchOut.Date;
            // MultiDay is true only when the stored out date falls on another day than the in
            // date.
            MultiDay = EndDate.Date != StartDate.Date;
            PunchInNote = punchLog?.PunchNotes;
            UpdateDuration();
            IsLoading = false;
            // This runs without being awaited, and its own catch reports any failure.
            LoadAttachmentsAsync();
            // The name is fetched only when neither the punch nor the caller supplied one.
            if (EmployeeName == null)
                LoadEmployeeNameAsync();
        }

        public PunchLogList PunchLogData { get; }
        public string EmployeeID { get; }
        /// <summary>
        /// The setter raises a change because the name can arrive later from LoadEmployeeNameAsync.
        /// </summary>
        public string EmployeeName { get => _employeeName; private set { _employeeName = value; OnPropertyChanged(); } }
        public bool IsReadOnlyAccess { get; }
        public bool IsEditable => !IsReadOnlyAccess;
        public bool IsAddHours { get; }
        public bool IsStandalone { get; }
        public bool IsCheckIn { get; }
        /// <summary>
        /// Delete is offered only for an existing punch and only with write access.
        /// </summary>
        public bool IsDeleteVisible => PunchLogData != null && !IsReadOnlyAccess;
        /// <summary>
        /// For example, with no punch and IsAddHours the title is "Add Hours", and for an existing
        /// punch with IsCheckIn it is "Check In".
        /// </summary>
        public string PageTitle => PunchLogData == null ? (IsAddHours ? "Add Hours" : "Add Punch") : IsCheckIn ? "Check In" : "Edit Punch";
        public ObservableCollection<Attachment> PunchInAttachments { get; } = new ObservableCollection<Attachment>();
        public ObservableCollection<Attachment> PunchOutAttachments { get; } = new ObservableCollection<Attachment>();

        public DateTime StartDate { get => _startDate; set { _startDate = value; OnPropertyChanged(); OnTimesChanged(); } }
        public DateTime EndDate { get => _endDate; set { _endDate = value; OnPropertyChanged(); OnTimesChanged(); } }
        public DateTime StartTime { get => _startTime; set { _startTime = value; OnPropertyChanged(); OnPropertyChanged(nameof(StartTimeOfDay)); OnTimesChanged(); } }
        public DateTime EndTime { get => _endTime; set { _endTime = value; OnPropertyChanged(); OnPropertyChanged(nameof(EndTimeOfDay)); OnTimesChanged(); } }
        /// <summary>
        /// Setting a time of day rebuilds StartTime on StartDate's date, so a time picker never
        /// moves the date.
        /// </summary>
        public TimeSpan StartTimeOfDay { get => StartTime.TimeOfDay; set => StartTime = StartDate.Date.Add(value); }
        /// <summary>
        /// This rebuilds EndTime on EndDate's date in the same way.
        /// </summary>
        public TimeSpan EndTimeOfDay { get => EndTime.TimeOfDay; set => EndTime = EndDate.Date.Add(value); }
        public bool MultiDay { get => _multiDay; set { _multiDay = value; OnPropertyChanged(); } }
        public string Duration { get => _duration; set { _duration = value; OnPropertyChanged(); } }
        public string PunchInNote { get => _punchInNote; set { _punchInNote = value; OnPropertyChanged(); } }
        public bool IsPunchHoursEdit { get => _isPunchHoursEdit; set { _isPunchHoursEdit = value; OnPropertyChanged(); } }

        private Command _backCommand;
        /// <summary>
        /// Each command is created on first access and then cached.
        /// </summary>
        public Command BackCommand => _backCommand ?? (_backCommand = new Command(async () => await BackCommandAssetCommand()));
        private Command _saveCommand;
        public Command SaveCommand => _saveCommand ?? (_saveCommand = new Command(async () => await SaveAsync()));
        private Command _deleteCommand;
        public Command DeleteCommand => _deleteCommand ?? (_deleteCommand = new Command(async () => await DeleteAsync()));
        private Command _noteCommand;
        public Command NoteCommand => _noteCommand ?? (_noteCommand = new Command(() => App.PushModalPage(new PTONotePage(), new PtoNoteViewModel(PunchInNote, "AddHoursNote"))));

        public override async Task<bool> BackCommandAssetCommand()
        {
            // The discard prompt appears only when there are unsaved edits, and "No" returns false
            // so the page stays open.
            if (IsPunchHoursEdit && !await Application.Current.MainPage.DisplayAlert("", "Discard your changes?", "Yes", "No"))
                return false;
            return await base.BackCommandAssetCommand();
        }

        /// <summary>
        /// Any date or time change after loading marks the page edited and updates the duration.
        /// </summary>
        private void OnTimesChanged()
        {
            if (IsLoading)
                return;
            IsPunchHoursEdit = true;
            UpdateDuration();
        }

        private DateTime PunchInDateTime => StartDate.Date.Add(StartTime.TimeOfDay);

        /// <summary>
        /// Without MultiDay, EndDate is ignored. For example, in at D 22:00 and out at 06:00 gives
        /// out D 06:00, which is before the in time, so the save is rejected. With MultiDay and
        /// EndDate D+1, the same times give 8 hours.
        /// </summary>
        private DateTime PunchOutDateTime => (MultiDay ? EndDate.Date : StartDate.Date).Add(EndTime.TimeOfDay);

        private void UpdateDuration()
        {
            Duration = DateUtil.GetTimeDifferenceString(PunchInDateTime, PunchOutDateTime);
        }

        /// <summary>
        /// The signed-in employee's own name, as the punch screen shows it.
        /// </summary>
        private async Task LoadEmployeeNameAsync()
        {
            try
            {
                var authData = SettingHelper.AccountAuthData[0];
                // An employee ID that cannot be read is sent as 0.
                var punch = await _punchService.GetPunchStatusAsync(Convert.ToInt64(authData.fldAccountPID), authData.fldAccountKey, TryConvert.ToInt64(EmployeeID, 0), false);
                EmployeeName = punch?.EmployeeName;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        private async Task LoadAttachmentsAsync()
        {
            if (PunchLogData == null)
                return;
            try
            {
                var authData = SettingHelper.AccountAuthData[0];
                // The two categories are fetched in turn. PunchOut results go to the out list and
                // everything else goes to the in list.
                foreach (var category in new[] { AttachmentCategoryType.PunchIn, AttachmentCategoryType.PunchOut })
                {
                    // A null result is treated as an empty list.
                    var attachments = await DependencyService.Get<IAttachment>().GetAttachments(Convert.ToInt64(authData.fldAccountPID), authData.fldAccountKey,
                        category, TryConvert.ToInt64(PunchLogData.PunchLogID, 0)) ?? new List<Attachment>();
                    foreach (var attachment in attachments)
                    {
                        (category == AttachmentCategoryType.PunchOut ? PunchOutAttachments : PunchInAttachments).Add(attachment);
                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        public async Task PhotoClickedCommandAssetCommandAsync(object parameter)
        {
            if (parameter is Attachment attachment)
            {
                // Any attachment that is not in the out list is shown from the in list. The
                // callback marks the page edited when the popup reports a change.
                var attachments = PunchOutAttachments.Contains(attachment) ? PunchOutAttachments : PunchInAttachments;
                await PopupNavigation.Instance.PushAsync(new PhotoViewerPopup(attachments, attachment, _deletedAttachments, IsReadOnlyAccess, () => IsPunchHoursEdit = true));
            }
        }

        public void RemoveItemCommandAssetCommand(object parameter)
        {
            if (parameter is Attachment attachment && !IsReadOnlyAccess)
            {
                // The single | makes both Remove calls run, so the photo is removed from whichever
                // list holds it.
                if (PunchInAttachments.Remove(attachment) | PunchOutAttachments.Remove(attachment))
                {
                    _deletedAttachments.Add(attachment);
                    IsPunchHoursEdit = true;
                }
            }
        }

        private async Task SaveAsync()
        {
            if (IsReadOnlyAccess)
                return;
            // The times are checked before connectivity, so an invalid range is reported even when
            // offline.
            if (PunchOutDateTime < PunchInDateTime)
            {
                await Application.Current.MainPage.DisplayAlert("", "The out time must be after the in time.", "OK");
                return;
            }
            if (!App.IsConnected)
            {
                await App.ShowNetworkConnectionAlert();
                return;
            }

            try
            {
                IsLoading = true;
                var authData = SettingHelper.AccountAuthData[0];
                // A new punch uses an empty PunchLogList, so its log ID goes out as 0 and its
                // location and note fields use their defaults.
                var punchLog = PunchLogData ?? new PunchLogList();
                // Unsaved photos have AttachmentPID 0 and count as added. Deleted photos are split
                // by category, and anything that is not PunchOut counts as an in photo. For
                // example, two new in photos and one removed out photo give AddedInCount 2 and
                // DeletedOutCount 1.
                var attachmentLog = new AttachmentLogInfo
                {
                    AddedInCount = PunchInAttachments.Count(a => a.AttachmentPID == 0),
                    AddedOutCount = PunchOutAttachments.Count(a => a.AttachmentPID == 0),
                    DeletedInCount = _deletedAttachments.Count(a => a.CategoryType != AttachmentCategoryType.PunchOut),
                    DeletedOutCount = _deletedAttachments.Count(a => a.CategoryType == AttachmentCategoryType.PunchOut)
                };
                // Times are sent in 12-hour "MM/dd/yyyy hh:mm tt" form. Coordinates use the
                // invariant culture so the decimal separator is always a dot.
                var saved = await _punchService.SavePunchCardAsync(Convert.ToInt64(authData.fldAccountPID), authData.fldAccountKey, authData.fldAdminPID, authData.fldManagerPID,
                    authData.fldEmployeePID, TryConvert.ToInt64(punchLog.PunchLogID, 0), TryConvert.ToInt64(_prevTimeCardEntryID, 0), TryConvert.ToInt64(EmployeeID, 0),
                    PunchInDateTime.ToString("MM/dd/yyyy hh:mm tt"), PunchOutDateTime.ToString("MM/dd/yyyy hh:mm tt"), punchLog.SelectedDepartment ?? "", punchLog.SelectedJob ?? "",
                    PunchInNote ?? "", punchLog.PunchInIPAddress ?? "", punchLog.PunchOutIPAddress ?? "", punchLog.InLongitude.ToString(CultureInfo.InvariantCulture), punchLog.InLatitude.ToString(CultureInfo.InvariantCulture),
                    punchLog.OutLongitude.ToString(CultureInfo.InvariantCulture), punchLog.OutLatitude.ToString(CultureInfo.InvariantCulture), TryConvert.ToInt64(punchLog.InAccuracy, 0), TryConvert.ToInt64(punchLog.OutAccuracy, 0),
                    punchLog.PunchOverrideHours ?? "", 0, 0, 0, "", "", "", 0, 0, 0, 0, attachmentLog);
                // On a null result the page stays open with its edits kept, and the finally block
                // clears IsLoading.
                if (saved == null)
                {
                    await App.ShowCrashAlert();
                    return;
                }

                // Only photos with a server ID are deleted there. Removed photos that were never
                // uploaded are simply dropped.
                if (_deletedAttachments.Count > 0)
                {
                    await DependencyService.Get<IAttachment>().DeleteAttachmentsAsync(Convert.ToInt64(authData.fldAccountPID), authData.fldAccountKey,
                        _deletedAttachments.Where(a => a.AttachmentPID != 0).Select(a => a.AttachmentPID).ToList());
                }

                // Clearing the flag leaves the page in a saved state. The base back call below
                // then skips the discard prompt.
                IsPunchHoursEdit = false;
                SettingHelper.RefreshTimeCard = "True";
                // A standalone save belongs to no open card, so it leaves no entry for one to load.
                SettingHelper.RefreshTimeCardId = IsStandalone ? "" : saved.TimeCardEntryID ?? "";
                DependencyService.Get<ICustomToast>()?.ShortAlert("Saved successfully.");
                await base.BackCommandAssetCommand();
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

        private async Task DeleteAsync()
        {
            // A new punch has nothing to delete.
            if (PunchLogData == null || IsReadOnlyAccess)
                return;
            if (!await Application.Current.MainPage.DisplayAlert("", "Delete this punch?", "Yes", "No"))
                return;

            try
            {
                IsLoading = true;
                var authData = SettingHelper.AccountAuthData[0];
                var deleted = await _punchService.DeletePunchCardAsync(Convert.ToInt64(authData.fldAccountPID), authData.fldAccountKey, TryConvert.ToInt64(PunchLogData.PunchLogID, 0),
                    TryConvert.ToInt64(_prevTimeCardEntryID, 0), StartDate, TryConvert.ToInt64(EmployeeID, 0), authData.UserName, authData.UserRole);
                // If the delete fails, the page stays open with no message.
                if (deleted)
                {
                    SettingHelper.RefreshTimeCard = "True";
                    IsPunchHoursEdit = false;
                    await base.BackCommandAssetCommand();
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
    }
}
