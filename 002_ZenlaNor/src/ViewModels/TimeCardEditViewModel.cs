/*
 * Backs the screen for creating or editing one time card entry. When given an existing item, the
 * constructor starts an unawaited load from the time card service. That load fills the string hour
 * and amount fields, the punch list and a set of Prev* copies of what was loaded. Setting any of
 * the eight hour fields calls UpdateTotalHours, which writes TotalHours. The TotalHours setter
 * then calls UpdateStrikeOutFont to mark punches as overridden or not. CancelFlag and _skipUpdate
 * decide whether setters raise notifications and whether totals are recomputed. Save sends both
 * the Prev* values and the current values in one request; Cancel copies the Prev* values back.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Threading.Tasks;
using ZenlaNor.Enums;
using ZenlaNor.Helpers;
using ZenlaNor.Interfaces.Entities;
using Xamarin.Forms;
using System.Linq;
using ZenlaNor.Services;
using ZenlaNor.Interfaces;
using ZenlaNor.Models.Entities;
using ZenlaNor.Views;
using RulesEngine.Base;
using RulesEngine.Rules;
using Microsoft.AppCenter.Crashes;

namespace ZenlaNor.ViewModels
{
    /// <summary>
    /// Inherits IsLoading, OnPropertyChanged and the virtual BackCommandAssetCommand from
    /// BaseViewModel. All UI state is exposed as bindable properties, and every action runs through
    /// a lazily created Command.
    /// </summary>
    public class TimeCardEditViewModel : BaseViewModel
    {
        #region Public Command
        /// <summary>
        /// Each command is built on first read and cached in its backing field, so the view always
        /// binds to the same Command instance. The async lambda means Execute returns before the
        /// save finishes.
        /// </summary>
        public Command SaveCommand =>
            _saveCommand ?? (_saveCommand = new Command(async () => await SaveCommandAssetCommandAsync()));

        public Command DeleteCommand =>
            _deleteCommand ?? (_deleteCommand = new Command(async () => await DeleteCommandAssetCommandAsync()));

        public Command TimeCardNoteCommand =>
            _timeCardNoteCommand ?? (_timeCardNoteCommand = new Command(async () => await TimeCardNoteCommandAssetCommandAsync()));

        public Command BackCommand => _backCommand
                                        ?? (_backCommand = new Command(async () => await BackCommandAssetCommand()));

        /// <summary>
        /// Clear is bound directly to a synchronous method, so it completes before Execute returns,
        /// unlike the async commands around it.
        /// </summary>
        public Command ClearCommand =>
            _clearCommand ?? (_clearCommand = new Command(ClearCommandAssetCommandAsync));

        public Command ViewMapCommand =>
            _viewMapCommand ?? (_viewMapCommand = new Command(async () => await ViewMapCommandAssetCommandAsync()));

        public Command CancelCommand =>
            _cancelCommand ?? (_cancelCommand = new Command(async () => await CancelCommandAssetCommandAsync()));

        public Command AddPunchCommand =>
            _addPunchCommand ?? (_addPunchCommand = new Command(async () => await AddPunchCommandAssetCommandAsync()));

        public Command AddHoursCommand =>
            _addHoursCommand ?? (_addHoursCommand = new Command(async () => await AddHoursCommandAssetCommandAsync()));

        /// <summary>
        /// Set by the view. ClearCommandAssetCommandAsync invokes it through a null-conditional
        /// call, so leaving it unset is harmless.
        /// </summary>
        public Action ScrollToBottom { get; set; }
        #endregion

        #region Public Properties
        public ValidatableObject<string> EmployeeName
        {
            get => _employeeName;
            set
            {
                _employeeName = value;
                OnPropertyChanged(nameof(EmployeeName));
            }
        }

        /// <summary>
        /// Starts true, so the override label is hidden until a load or UpdateStrikeOutFont finds
        /// that the total overrides the punches.
        /// </summary>
        private bool _hideOverrideLabel = true;

        /// <summary>
        /// The four computed properties below have no setters of their own, so this setter raises
        /// change notifications for them whenever the label state changes.
        /// </summary>
        public bool HideOverrideLabel
        {
            get => _hideOverrideLabel;
            set
            {
                _hideOverrideLabel = value;
                OnPropertyChanged(nameof(HideOverrideLabel));
                OnPropertyChanged(nameof(OverrideLabelColor));
                OnPropertyChanged(nameof(OverrideButtonOpacity));
                OnPropertyChanged(nameof(OverrideButtonEnabled));
                OnPropertyChanged(nameof(AllOverrideDecoration));
            }
        }

        public TextDecorations AllOverrideDecoration
        {
            // Strikes through the override text whenever the override label is shown, meaning the
            // punch hours are superseded by the entered total.
            get => HideOverrideLabel ? TextDecorations.None : TextDecorations.Strikethrough;
        }

        public Color OverrideLabelColor
        {
            get => HideOverrideLabel ? Color.Transparent : Color.Red;
        }

        public double OverrideButtonOpacity
        {
            // Opacity is 0 only when the label is hidden and no override data exists. For example,
            // HideOverrideLabel true with OverridesContainData false gives 0; any other
            // combination gives 1.
            get => HideOverrideLabel && !OverridesContainData ? 0 : 1;             
        }

        public bool OverrideButtonEnabled
        { 
            // Same visibility rule as the opacity, additionally gated by IsSaveEnabled. The
            // IsSaveEnabled setter does not raise a notification for this property.
            get => IsSaveEnabled && (HideOverrideLabel && !OverridesContainData ? false : true);
        }

        private bool _overridesContainData;
        /// <summary>
        /// Used when the entry has no punches. It is set true when TotalHours parses to a value of
        /// at least 0, so the override button stays visible and usable.
        /// </summary>
        public bool OverridesContainData
        {
            get { return _overridesContainData; }
            set
            {
                _overridesContainData = value;
                OnPropertyChanged(nameof(OverridesContainData));
                OnPropertyChanged(nameof(OverrideButtonOpacity));
                OnPropertyChanged(nameof(OverrideButtonEnabled));
            }
        }

        private bool _isEnabled;

        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                _isEnabled = value;
                OnPropertyChanged(nameof(IsEnabled));
            }
        }

        private bool _isTimeCardEdit;

        /// <summary>
        /// Turning edit mode on while the user has write access also sets IsUpdateRecord. Turning
        /// it off leaves IsUpdateRecord unchanged.
        /// </summary>
        public bool IsTimeCardEdit
        {
            get => _isTimeCardEdit;
            set
            {
                _isTimeCardEdit = value;
                OnPropertyChanged(nameof(IsTimeCardEdit));
                if (_isTimeCardEdit && IsReadOnlyAccess == false)
                {
                    IsUpdateRecord = true;
                }
            }
        }

        private string _showArrow;

        /// <summary>
        /// Holds an icon glyph string when the employee must be picked from the drop-down, and is
        /// empty when the employee is fixed.
        /// </summary>
        public string ShowArrow
        {
            get => _showArrow;
            set
            {
                _showArrow = value;
                OnPropertyChanged(nameof(ShowArrow));
            }
        }

        public bool IsAddPunchEnabled
        {
            get => _isAddPunchEnabled;
            set
            {
                _isAddPunchEnabled = value;
                OnPropertyChanged(nameof(IsAddPunchEnabled));
            }
        }

        /// <summary>
        /// Defaults to read-only until a permission check or an entry load grants write access.
        /// </summary>
        private bool _isReadOnlyAccess = true;

        public bool IsReadOnlyAccess 
        {
            get => _isReadOnlyAccess;
            set
            {
                _isReadOnlyAccess = value;
                OnPropertyChanged(nameof(IsReadOnlyAccess));
                OnPropertyChanged(nameof(ShowDeleteButton));
            }
        }

        /// <summary>
        /// True for existing entries. The constructor clears it for new ones, since the map uses
        /// the loaded employee and date.
        /// </summary>
        private bool _showViewMapButton = true;

        public bool ShowViewMapButton
        {
            get => _showViewMapButton;
            set
            {
                _showViewMapButton = value;
                OnPropertyChanged(nameof(ShowViewMapButton));
            }
        }

        private bool _isUpdateRecord;

        public bool IsUpdateRecord
        {
            get => _isUpdateRecord;
            set
            {
                _isUpdateRecord = value;
                OnPropertyChanged(nameof(IsUpdateRecord));
            }
        }

        private bool _isSaveEnabled;

        public bool IsSaveEnabled
        {
            get => _isSaveEnabled;
            set
            {
                _isSaveEnabled = value;
                OnPropertyChanged(nameof(IsSaveEnabled));
            }
        }

        private bool _isEditMode;

        public bool IsEditMode
        {
            get => _isEditMode;
            set
            {
                _isEditMode = value;
                OnPropertyChanged(nameof(IsEditMode));
                OnPropertyChanged(nameof(ShowDeleteButton));
            }
        }

        /// <summary>
        /// The delete button appears only for an existing entry that the user may modify.
        /// </summary>
        public bool ShowDeleteButton => IsEditMode && !IsReadOnlyAccess ? true : false;

        public DateTime Date
        {
            get => _date;
            set
            {
                _date = value;
                OnPropertyChanged(nameof(Date));
            }
        }

        /// <summary>
        /// The reference check stops reassignment of the same collection from raising a
        /// notification. Elsewhere the collection is refilled in place with Clear and Add rather
        /// than replaced.
        /// </summary>
        public ObservableCollection<PunchLogList> PunchLogList
        {
            get => _punchLogList;
            set
            {
                if (_punchLogList == value) return;

                _punchLogList = value;
                OnPropertyChanged(nameof(PunchLogList));
            }
        }
        /// <summary>
        /// Built from the service's punch list, so it holds the same item objects as PunchLogList.
        /// Setting IsOverridden on an item here also changes the row shown in PunchLogList.
        /// </summary>
        public ObservableCollection<PunchLogList> PunchLogListOriginal
        {
            get => _punchLogListOriginal;
            set
            {
                if (_punchLogListOriginal == value) return;

                _punchLogListOriginal = value;
                OnPropertyChanged(nameof(PunchLogListOriginal));
            }
        }

        private PunchLogList _selectedItem;
        /// <summary>
        /// Selection is used as a tap event. The value is forwarded to ListviewItemSelected and
        /// then reset to null, so the list shows no selection and the same row can be tapped again.
        /// </summary>
        public PunchLogList SelectedItem
        {
            get => _selectedItem;
            set
            {
                _selectedItem = value;
                ListviewItemSelected(value);
                _selectedItem = null;
                OnPropertyChanged("SelectedItem");
            }
        }

        /// <summary>
        /// Shows the summed punch hours, formatted as "Total: {0:0.00} Hours" once an entry is
        /// loaded.
        /// </summary>
        private string _hoursSubtotal = "Total: 0.00 Hours";

        public string HoursSubtotal
        {
            get => _hoursSubtotal;
            set
            {
                if (_hoursSubtotal != value)
                {
                    _hoursSubtotal = value;
                    OnPropertyChanged(nameof(HoursSubtotal));
                }
            }
        }

        public string OverrideHours
        {
            get => _overrideHours;
            set
            {
                _overrideHours = value;
                OnPropertyChanged(nameof(OverrideHours));
            }
        }

        /// <summary>
        /// Numeric input is normalised through FormatHours, so "7.5" is stored as "7.50" and a
        /// parsed 0 becomes "". An empty value is stored silently unless CancelFlag is true. A
        /// non-empty value, or any value while CancelFlag is true, is stored, re-runs
        /// UpdateStrikeOutFont and notifies the view. A positive number runs UpdateStrikeOutFont
        /// twice.
        /// </summary>
        public string TotalHours
        {
            get => _totalHours;
            set
            {
                // With CancelFlag false, clearing the field stores the empty value without a
                // notification, so the entry keeps showing what was typed.
                if(string.IsNullOrEmpty(value) && CancelFlag == false)
                {
                    _totalHours = TryConvert.TryParseFloat(value, out float temp) ? FormatHours(temp) : value;
                }

                if(TryConvert.TryParseFloat(value, out float result) && result > 0f)
                {
                    UpdateStrikeOutFont();
                }

                if (CancelFlag == true || !string.IsNullOrEmpty(value))
                {
                    _totalHours = TryConvert.TryParseFloat(value, out float temp) ? FormatHours(temp) : value;
                    UpdateStrikeOutFont();
                    OnPropertyChanged(nameof(TotalHours));
                }
            }
        }

        /// <summary>
        /// Each of the eight hour setters recalculates the total before deciding whether to notify.
        /// UpdateTotalHours leaves CancelFlag true, so the condition below passes whenever that
        /// call was not skipped through _skipUpdate.
        /// </summary>
        public string RegularHours
        {
            get => _regularHours;
            set
            {
                _regularHours = value;
                UpdateTotalHours();
                if (CancelFlag == true || !string.IsNullOrEmpty(value))
                {
                    OnPropertyChanged(nameof(RegularHours));
                }
            }
        }

        /// <summary>
        /// Same pattern as RegularHours. This value feeds the total and is loaded and restored with
        /// FormatHoursREGAndOT1, so a zero shows as "0.00".
        /// </summary>
        public string OverTimeFirst
        {
            get => _overTimeFirst;
            set
            {
                _overTimeFirst = value;
                UpdateTotalHours();
                if (CancelFlag == true || !string.IsNullOrEmpty(value))
                {
                    OnPropertyChanged(nameof(OverTimeFirst));
                }
            }
        }

        /// <summary>
        /// Same pattern as RegularHours. This value feeds the total, and a zero loads as "".
        /// </summary>
        public string OverTimeTwo
        {
            get => _overTimeTwo;
            set
            {
                _overTimeTwo = value;
                UpdateTotalHours();
                if (CancelFlag == true || !string.IsNullOrEmpty(value))
                {
                    OnPropertyChanged(nameof(OverTimeTwo));
                }
            }
        }

        /// <summary>
        /// Same pattern as RegularHours. This value feeds the total, and a zero loads as "".
        /// </summary>
        public string OverTimeThird
        {
            get => _overTimeThird;
            set
            {
                _overTimeThird = value;
                UpdateTotalHours();
                if (CancelFlag == true || !string.IsNullOrEmpty(value))
                {
                    OnPropertyChanged(nameof(OverTimeThird));
                }
            }
        }

        private double _punchListHeight;

        /// <summary>
        /// Set only by SetPunchListHeight, from the current row count.
        /// </summary>
        public double PunchListHeight
        {
            get => _punchListHeight;
            set
            {
                _punchListHeight = value;
                OnPropertyChanged(nameof(PunchListHeight));
            }
        }

        /// <summary>
        /// Same pattern as RegularHours. This value is one of the eight summands in
        /// UpdateTotalHours.
        /// </summary>
        public string Personal
        {
            get => _personal;
            set
            {
                _personal = value;
                UpdateTotalHours();
                if (CancelFlag == true || !string.IsNullOrEmpty(value))
                {
                    OnPropertyChanged(nameof(Personal));
                }
            }
        }

        /// <summary>
        /// Same pattern as RegularHours. This value is one of the eight summands in
        /// UpdateTotalHours.
        /// </summary>
        public string Vacation
        {
            get => _vacation;
            set
            {
                _vacation = value;
                UpdateTotalHours();
                if (CancelFlag == true || !string.IsNullOrEmpty(value))
                {
                    OnPropertyChanged(nameof(Vacation));
                }
            }
        }

        /// <summary>
        /// Same pattern as RegularHours. This value is one of the eight summands in
        /// UpdateTotalHours.
        /// </summary>
        public string Holiday
        {
            get => _holiday;
            set
            {
                _holiday = value;
                UpdateTotalHours();
                if (CancelFlag == true || !string.IsNullOrEmpty(value))
                {
                    OnPropertyChanged(nameof(Holiday));
                }
            }
        }

        /// <summary>
        /// Money fields do not call UpdateTotalHours, so tip, bonus and commission never affect
        /// TotalHours. They are only notified when non-empty or while CancelFlag is true.
        /// </summary>
        public string TipAmount
        {
            get => _tipAmount;
            set
            {
                _tipAmount = value;
                if (CancelFlag == true || !string.IsNullOrEmpty(value))
                {
                    OnPropertyChanged(nameof(TipAmount));
                }
            }
        }

        /// <summary>
        /// Same notification rule as TipAmount. It is excluded from the hour total.
        /// </summary>
        public string BonusAmount
        {
            get => _bonusAmount;
            set
            {
                _bonusAmount = value;
                if (CancelFlag == true || !string.IsNullOrEmpty(value))
                {
                    OnPropertyChanged(nameof(BonusAmount));
                }
            }
        }

        /// <summary>
        /// Same notification rule as TipAmount. It is excluded from the hour total.
        /// </summary>
        public string CommissionAmount
        {
            get => _commissionAmount;
            set
            {
                _commissionAmount = value;
                if (CancelFlag == true || !string.IsNullOrEmpty(value))
                {
                    OnPropertyChanged(nameof(CommissionAmount));
                }
            }
        }

        #region Dynamic Titles

        /// <summary>
        /// The titles below are labels read once from SettingHelper in the constructor. Each setter
        /// notifies only when the text actually changes.
        /// </summary>
        public string TimecardTitleTipAmount
        {
            get => _timecardTitleTipAmount;
            set
            {
                if (_timecardTitleTipAmount != value)
                {
                    _timecardTitleTipAmount = value;
                    OnPropertyChanged(nameof(TimecardTitleTipAmount));
                }
            }
        }

        public string TimecardTitleBonusAmount
        {
            get => _timecardTitleBonusAmount;
            set
            {
                if (_timecardTitleBonusAmount != value)
                {
                    _timecardTitleBonusAmount = value;
                    OnPropertyChanged(nameof(TimecardTitleBonusAmount));
                }
            }
        }

        public string TimecardTitleCommissionAmount
        {
            get => _timecardTitleCommissionAmount;
            set
            {
                if (_timecardTitleCommissionAmount != value)
                {
                    _timecardTitleCommissionAmount = value;
                    OnPropertyChanged(nameof(TimecardTitleCommissionAmount));
                }
            }
        }

        public string TimecardTitleTotalHours
        {
            get => _timecardTitleTotalHours;
            set
            {
                if (_timecardTitleTotalHours != value)
                {
                    _timecardTitleTotalHours = value;
                    OnPropertyChanged(nameof(TimecardTitleTotalHours));
                }
            }
        }

        public string TimecardTitleRegularHours
        {
            get => _timecardTitleRegularHours;
            set
            {
                if (_timecardTitleRegularHours != value)
                {
                    _timecardTitleRegularHours = value;
                    OnPropertyChanged(nameof(TimecardTitleRegularHours));
                }
            }
        }

        public string TimecardTitlePersonal
        {
            get => _timecardTitlePersonal;
            set
            {
                if (_timecardTitlePersonal != value)
                {
                    _timecardTitlePersonal = value;
                    OnPropertyChanged(nameof(TimecardTitlePersonal));
                }
            }
        }

        public string TimecardTitleOT1
        {
            get => _timecardTitleOT1;
            set
            {
                if (_timecardTitleOT1 != value)
                {
                    _timecardTitleOT1 = value;
                    OnPropertyChanged(nameof(TimecardTitleOT1));
                }
            }
        }

        public string TimecardTitleOT2
        {
            get => _timecardTitleOT2;
            set
            {
                if (_timecardTitleOT2 != value)
                {
                    _timecardTitleOT2 = value;
                    OnPropertyChanged(nameof(TimecardTitleOT2));
                }
            }
        }

        public string TimecardTitleOT3
        {
            get => _timecardTitleOT3;
            set
            {
                if (_timecardTitleOT3 != value)
                {
                    _timecardTitleOT3 = value;
                    OnPropertyChanged(nameof(TimecardTitleOT3));
                }
            }
        }

        public string TimecardTitleVacation
        {
            get => _timecardTitleVacation;
            set
            {
                if (_timecardTitleVacation != value)
                {
                    _timecardTitleVacation = value;
                    OnPropertyChanged(nameof(TimecardTitleVacation));
                }
            }
        }

        public string TimecardTitleHoliday
        {
            get => _timecardTitleHoliday;
            set
            {
                if (_timecardTitleHoliday != value)
                {
                    _timecardTitleHoliday = value;
                    OnPropertyChanged(nameof(TimecardTitleHoliday));
                }
            }
        }

        public string TimecardTitleSick
        {
            get => _timecardTitleSick;
            set
            {
                if (_timecardTitleSick != value)
                {
                    _timecardTitleSick = value;
                    OnPropertyChanged(nameof(TimecardTitleSick));
                }
            }
        }

        #endregion

        /// <summary>
        /// Same pattern as RegularHours. This value is one of the eight summands in
        /// UpdateTotalHours.
        /// </summary>
        public string Sick
        {
            get => _sick;
            set
            {
                _sick = value;
                UpdateTotalHours();
                if (CancelFlag == true || !string.IsNullOrEmpty(value))
                {
                    OnPropertyChanged(nameof(Sick));
                }
            }
        }

        /// <summary>
        /// Edited through the note page opened by TimeCardNoteCommand. Save sends it with null
        /// turned into "".
        /// </summary>
        public string Note
        {
            get => _note;
            set
            {
                _note = value;
                OnPropertyChanged(nameof(Note));
            }
        }

        #region Previous Items Editted

        /// <summary>
        /// Holds "0" for a new entry and the loaded ID for an existing one. Save converts it to the
        /// request's TimeCardEntryID, and delete parses it with a -1 fallback.
        /// </summary>
        public string PrevTimeCardEntryID
        {
            get => _prevTimeCardEntryID;
            set
            {
                _prevTimeCardEntryID = value;
                OnPropertyChanged(nameof(PrevTimeCardEntryID));
            }
        }

        /// <summary>
        /// Loaded employee ID. The map page uses it, and save sends "0" when it is null.
        /// </summary>
        public string PrevEmployeeID
        {
            get => _prevEmployeeID;
            set
            {
                _prevEmployeeID = value;
                OnPropertyChanged(nameof(PrevEmployeeID));
            }
        }

        /// <summary>
        /// Loaded date text in "MM/dd/yyyy" form. Cancel uses it to restore Date, and the map page
        /// also receives it.
        /// </summary>
        public string PrevEntryDate
        {
            get => _prevEntryDate;
            set
            {
                _prevEntryDate = value;
                OnPropertyChanged(nameof(PrevEntryDate));
            }
        }

        /// <summary>
        /// The Prev* hour values are stored through FormatHours when loaded, so a zero becomes "",
        /// including regular and first overtime.
        /// </summary>
        public string PrevTotalHours
        {
            get => _prevTotalHours;
            set
            {
                _prevTotalHours = value;
                OnPropertyChanged(nameof(PrevTotalHours));
            }
        }

        public string PrevRegularHours
        {
            get => _prevRegularHours;
            set
            {
                _prevRegularHours = value;
                OnPropertyChanged(nameof(PrevRegularHours));
            }
        }

        public string PrevOverTimeFirst
        {
            get => _prevOverTimeFirst;
            set
            {
                _prevOverTimeFirst = value;
                OnPropertyChanged(nameof(PrevOverTimeFirst));
            }
        }

        public string PrevOverTimeTwo
        {
            get => _prevOverTimeTwo;
            set
            {
                _prevOverTimeTwo = value;
                OnPropertyChanged(nameof(PrevOverTimeTwo));
            }
        }

        public string PrevOverTimeThird
        {
            get => _prevOverTimeThird;
            set
            {
                _prevOverTimeThird = value;
                OnPropertyChanged(nameof(PrevOverTimeThird));
            }
        }

        public string PrevPersonal
        {
            get => _prevPersonal;
            set
            {
                _prevPersonal = value;
                OnPropertyChanged(nameof(PrevPersonal));
            }
        }

        public string PrevVacation
        {
            get => _prevVacation;
            set
            {
                _prevVacation = value;
                OnPropertyChanged(nameof(PrevVacation));
            }
        }

        public string PrevHoliday
        {
            get => _prevHoliday;
            set
            {
                _prevHoliday = value;
                OnPropertyChanged(nameof(PrevHoliday));
            }
        }

        /// <summary>
        /// The Prev* amounts are copied from the displayed amount properties after loading, not
        /// reformatted.
        /// </summary>
        public string PrevTipAmount
        {
            get => _prevTipAmount;
            set
            {
                _prevTipAmount = value;
                OnPropertyChanged(nameof(PrevTipAmount));
            }
        }

        public string PrevBonusAmount
        {
            get => _prevBonusAmount;
            set
            {
                _prevBonusAmount = value;
                OnPropertyChanged(nameof(PrevBonusAmount));
            }
        }

        public string PrevCommissionAmount
        {
            get => _prevCommissionAmount;
            set
            {
                _prevCommissionAmount = value;
                OnPropertyChanged(nameof(PrevCommissionAmount));
            }
        }

        public string PrevSick
        {
            get => _prevSick;
            set
            {
                _prevSick = value;
                OnPropertyChanged(nameof(PrevSick));
            }
        }

        /// <summary>
        /// Cancel restores Note from this value, using "" when it is null or empty.
        /// </summary>
        public string PrevNote
        {
            get => _prevNote;
            set
            {
                _prevNote = value;
                OnPropertyChanged(nameof(PrevNote));
            }
        }

        #endregion

        /// <summary>
        /// When true, setters raise change notifications even for empty values, and TotalHours
        /// stores an empty value. The constructor, cancel and clear set it around bulk assignments.
        /// UpdateTotalHours sets it true and does not reset it.
        /// </summary>
        public bool CancelFlag = false;
#pragma warning disable CA2227 // Collection properties should be read only
        /// <summary>
        /// Opens the employee picker. The handler acts only for admin or manager roles and only
        /// after the employee list has been loaded.
        /// </summary>
        public Command EmployeeCommand =>
            _employeeCommand ?? (_employeeCommand = new Command(EmployeeCommandAssetCommandAsync));

        /// <summary>
        /// Filled by GetEmployeesAsync. The change notification fires when the empty list is
        /// assigned, and the items are added afterwards. The picker reads the list when the command
        /// runs.
        /// </summary>
        public List<ListItem> Employee
        {
            get => _employee;
            set
            {
                _employee = value;
                OnPropertyChanged(nameof(Employee));
            }
        }
#pragma warning restore CA2227 // Collection properties should be read only

        /// <summary>
        /// Sent as both SignedOnEmployeeID and EmployeeID on save through Convert.ToInt64.
        /// </summary>
        public string SelectedEmployeeID
        {
            get => _selectedEmployeeID;
            set
            {
                _selectedEmployeeID = value;
                OnPropertyChanged(nameof(SelectedEmployeeID));
            }
        }

        /// <summary>
        /// Starts true and is turned off in the finally block of each load, two seconds after the
        /// load ends.
        /// </summary>
        private bool _isProgress = true;

        public bool IsProgress
        {
            get => _isProgress;
            set
            {
                _isProgress = value;
                OnPropertyChanged(nameof(IsProgress));
            }
        }

        private bool _isCancelClicked;

        /// <summary>
        /// Set true at the end of Cancel so the view can react once the restore is done.
        /// </summary>
        public bool IsCancelClicked
        {
            get => _isCancelClicked;
            set
            {
                _isCancelClicked = value;
                OnPropertyChanged(nameof(IsCancelClicked));
            }
        }

        /// <summary>
        /// Pass the item to be edited by this view/viewmodel
        /// </summary>
        public TimeCardItem TimeCard { get; set; }

        /// <summary>
        /// Uses the generic Command, so the command parameter is the View to focus.
        /// </summary>
        public Command FocusCommand =>
            _focusCommand ?? (_focusCommand = new Command<View>(FocusCommandAssetCommandAsync));
        #endregion

        /// <summary>
        /// When true, both loads send a manager ID of 0 instead of the signed-in manager's ID.
        /// </summary>
        public bool IsFromViewMyTimecards {get; set; }

        #region Sevices
        /// <summary>
        /// Both services are resolved through DependencyService in the constructor.
        /// </summary>
        private readonly ITimeCard _timecardService;
        private readonly IEmployee _employeeService;
        #endregion

        #region Command

#pragma warning disable IDE0069 // Disposable fields should be disposed
        private Command _employeeCommand;
        private Command _backCommand;
        private Command _cancelCommand;
        private Command _saveCommand;
        private Command _deleteCommand;
        private Command _timeCardNoteCommand;
        private Command _clearCommand;
        private Command _addPunchCommand;
        private Command _addHoursCommand;
        private Command _focusCommand;
        private Command _viewMapCommand;
#pragma warning restore IDE0069 // Disposable fields should be disposed
        #endregion

        #region Private Members

#pragma warning disable CA1051 // Do not declare visible instance fields
        /// <summary>
        /// Rebuilt on each Validate call. It holds the first message of every failing entry and is
        /// joined with newlines in the save alert.
        /// </summary>
        private readonly List<string> _errors = new List<string>();
#pragma warning restore CA1051 // Do not declare visible instance fields

#pragma warning disable CA1051 // Do not declare visible instance fields
        /// <summary>
        /// AddValidations registers only the employee name here, so validation checks only that an
        /// employee is chosen.
        /// </summary>
        private readonly List<ValidatableObject<string>> _validatableEntries = new List<ValidatableObject<string>>();
#pragma warning restore CA1051 // Do not declare visible instance fields
        private ValidatableObject<string> _employeeName;
        private DateTime _date;
        private string _overrideHours;
        private string _totalHours;
        private string _regularHours;
        private string _overTimeFirst;
        private string _overTimeTwo;
        private string _overTimeThird;
        private string _personal;
        private string _vacation;
        private string _sick;
        private string _holiday;
        private string _tipAmount;
        private string _bonusAmount;
        private string _commissionAmount;
        private ObservableCollection<PunchLogList> _punchLogList;
        private ObservableCollection<PunchLogList> _punchLogListOriginal;
        private string _prevTimeCardEntryID;
        private string _prevEmployeeID;
        private string _prevEntryDate;
        private string _prevTotalHours;
        private string _prevRegularHours;
        private string _prevOverTimeFirst;
        private string _prevOverTimeTwo;
        private string _prevOverTimeThird;
        private string _prevPersonal;
        private string _prevVacation;
        private string _prevHoliday;
        private string _prevTipAmount;
        private string _prevBonusAmount;
        private string _prevCommissionAmount;
        private string _prevSick;
        private string _prevNote;
        private string _note;

        private List<ListItem> _employee;
        private string _selectedEmployeeID;
        private bool _isAddPunchEnabled;
        /// <summary>
        /// True when the entered total overrides existing punches. Save uses it to default blank
        /// regular and first overtime hours to "0.00".
        /// </summary>
        private bool _containsOverrides;
        /// <summary>
        /// While true, UpdateTotalHours returns at once. This lets a load or clear assign many hour
        /// fields and then compute the total a single time.
        /// </summary>
        private bool _skipUpdate;

        #region Dynamic Title Strings
        private string _timecardTitleTipAmount;
        private string _timecardTitleBonusAmount;
        private string _timecardTitleCommissionAmount;
        private string _timecardTitleTotalHours;
        private string _timecardTitleRegularHours;
        private string _timecardTitlePersonal;
        private string _timecardTitleOT1;
        private string _timecardTitleOT2;
        private string _timecardTitleOT3;
        private string _timecardTitleVacation;
        private string _timecardTitleHoliday;
        private string _timecardTitleSick;
        #endregion

        /// <summary>
        /// Debounce state for punch-row taps. A tap within two seconds of the previous tap, counted
        /// even if that tap was ignored, does not open the editor.
        /// </summary>
        private DateTime lastTapTimestamp;
        private DateTime now;
        readonly TimeSpan minTapInterval = new TimeSpan(0, 0, 2);
        #endregion

        #region Constructor

        #pragma warning disable CS0618 // Type or member is obsolete
        /// <summary>
        /// A non-null item means edit mode, and a null item means a new entry. Neither branch
        /// awaits its async load, so the constructor returns before service data arrives, and
        /// properties fill in when the load completes.
        /// </summary>
        public TimeCardEditViewModel(TimeCardItem timeCardItem, string selectedEmpId, string selectedEmpName, bool isFromViewMyTimecards)
        #pragma warning restore CS0618 // Type or member is obsolete
        {
            _timecardService = DependencyService.Get<ITimeCard>();
            _employeeService = DependencyService.Get<IEmployee>();
            _employeeName = new ValidatableObject<string>();
            PunchLogList = new ObservableCollection<PunchLogList>();

            TimecardTitleTipAmount = SettingHelper.TimecardTitleTipAmount;
            TimecardTitleBonusAmount = SettingHelper.TimecardTitleBonusAmount;
            TimecardTitleCommissionAmount = SettingHelper.TimecardTitleCommissionAmount;
            TimecardTitleTotalHours = SettingHelper.TimecardTitleTotalHours;
            TimecardTitleRegularHours = SettingHelper.TimecardTitleRegularHours;
            TimecardTitlePersonal = SettingHelper.TimecardTitlePersonal;
            TimecardTitleOT1 = SettingHelper.TimecardTitleOT1;
            TimecardTitleOT2 = SettingHelper.TimecardTitleOT2;
            TimecardTitleOT3 = SettingHelper.TimecardTitleOT3;
            TimecardTitleVacation = SettingHelper.TimecardTitleVacation;
            TimecardTitleHoliday = SettingHelper.TimecardTitleHoliday;
            TimecardTitleSick = SettingHelper.TimecardTitleSick;

            IsFromViewMyTimecards = isFromViewMyTimecards;

            IsSaveEnabled = true;

            if (timeCardItem != null)
            {
                IsEditMode = true;
                ShowViewMapButton = true;
                ShowArrow = "";
                TimeCard = timeCardItem;
                // Not awaited. The entry's fields, permissions and punches are applied when the
                // service call returns.
                LoadTimeCardAsync(timeCardItem);
            }
            else
            {
                ShowViewMapButton = false;
                // Not awaited. A new entry still needs a permission lookup to decide read-only
                // access, since there is no entry to read it from.
                LoadTimeCardPermissionAsync();
                 
                PrevTimeCardEntryID = "0";
                // With CancelFlag true, each empty assignment below still raises its notification.
                // Each hour setter also recalculates the total, because _skipUpdate is false here.
                CancelFlag = true;
                RegularHours = "";
                OverTimeFirst = "";
                OverTimeTwo = "";
                OverTimeThird = "";
                Personal = "";
                Sick = "";
                Holiday = "";
                TipAmount = "";
                BonusAmount = "";
                CommissionAmount = "";
                Vacation = "";
                TotalHours = "";
                // Reset after the empty defaults, so later user edits that clear a field do not
                // notify.
                CancelFlag = false;
                Date = DateTime.Now;

                // A name passed in fixes the employee and hides the arrow. Otherwise the employee
                // list is loaded for the picker and the picker is enabled through IsEnabled.
                if (!string.IsNullOrWhiteSpace(selectedEmpName))
                {
                    ShowArrow = "";
                    EmployeeName.Value = selectedEmpName;
                    SelectedEmployeeID = selectedEmpId;
                }
                else
                {                   
                    ShowArrow = "\uF125";
                    LoadDropDownItemAsync();
                    IsEnabled = true;
                }
            }

            // Runs after both branches, so the employee name rule exists before any Save.
            AddValidations();
        }

        #endregion

        #region Private Methods
#pragma warning disable CA1801 // Review unused parameters
        /// <summary>
        /// Validates every entry instead of stopping at the first failure, so the save alert can
        /// list all messages. The result is true only if every entry reports IsValid after
        /// validation.
        /// </summary>
        public bool Validate()
#pragma warning restore CA1801 // Review unused parameters
        {
            _errors.Clear();

            foreach (var entry in _validatableEntries)
            {
                if (!entry.Validate())
                {
                    _errors.Add(entry.Errors.FirstOrDefault());
                }
            }

            return !_validatableEntries.Any(a => !a.IsValid);
        }

        /// <summary>
        /// Add validation for employee entry here.
        /// </summary>
        private void AddValidations()
        {
            _employeeName.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "Please select Employee." });

            _validatableEntries.Add(_employeeName);
        }

        /// <summary>
        /// Loads the picker list only when online; otherwise it shows the network alert and leaves
        /// Employee null, which makes the picker command do nothing.
        /// </summary>
        private async Task LoadDropDownItemAsync()
        {
            if (App.IsConnected)
            {
                await GetEmployeesAsync();
            }
            else
            {
                await App.ShowNetworkConnectionAlert();
            }
        }

        private async Task LoadTimeCardPermissionAsync()
        {
            if (App.IsConnected)
            {
                await GetTimeCardPermissionAsync();
            }
            else
            {
                await App.ShowNetworkConnectionAlert();
            }
        }

        /// <summary>
        /// Requests entry 0 only to read the permission that comes back with it. There is no catch
        /// here, so a failure passes to the caller after the finally block runs.
        /// </summary>
        private async Task GetTimeCardPermissionAsync()
        {
            try
            {
                long accountId = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
                string accountKey = SettingHelper.AccountAuthData[0].fldAccountKey;

                long managerId = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldManagerPID);
                long timeCardEntryId = 0;
                long employeeIdInteger = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldEmployeePID);
                IsLoading = true;

                if (IsFromViewMyTimecards)
                {
                    managerId = 0;
                }

                TimeCardEntry timeCardEntryItem = await _timecardService.GetTimeCardEntry(accountId,
                                                                                                    accountKey,
                                                                                                    timeCardEntryId,
                                                                                                    managerId,
                                                                                                    employeeIdInteger);
                
                if (timeCardEntryItem != null)
                {
                    // Any role string containing the lowercase admin role name grants write access
                    // regardless of the entry's permission text.
                    if (SettingHelper.AccountAuthData[0].UserRole.Contains(UserRoles.Admin.ToString().ToLower()))
                    {
                        IsReadOnlyAccess = false;
                    }
                    else
                    {

                        if (!string.IsNullOrEmpty(timeCardEntryItem.TimeCardPermission))
                        {
                            // Only a permission string containing "Full" grants edits. Any other
                            // text, or an empty value, leaves the screen read-only. A null entry
                            // keeps the default read-only state.
                            if (timeCardEntryItem.TimeCardPermission.Contains("Full"))
                            {
                                IsReadOnlyAccess = false;
                            }
                            else
                            {
                                IsReadOnlyAccess = true;
                            }
                        }
                        else
                        {
                            IsReadOnlyAccess = true;
                        }

                    }
                }
            }
            finally
            {
                // The progress overlay stays for two more seconds after the call finishes, whether
                // it succeeded or not.
                await Task.Delay(2000);
                IsProgress = false;
                IsLoading = false;
            }
        }

        private async Task GetEmployeesAsync()
        {
            string userrole = SettingHelper.AccountAuthData[0].UserRole;
            long accountId = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
            string accountKey = SettingHelper.AccountAuthData[0].fldAccountKey;
            // Admins request with manager ID 0. Other roles request with their own manager ID, so
            // the list is scoped to that manager.
            long managerId = userrole.Contains(UserRoles.Admin.ToString().ToLower()) ? 0 :Convert.ToInt64(SettingHelper.AccountAuthData[0].fldManagerPID);
            Employees employeeItem = await _employeeService.GetAllEmployeesAsync(accountId, accountKey, managerId, false, false);

            if (employeeItem != null)
            {
                // Each employee becomes a ListItem with the employee ID as ID and the name as
                // DisplayValue, which is what the picker callback writes back.
                Employee = new List<ListItem>();
                foreach (Employee item in employeeItem.EmployeeList)
                {
                    ListItem list = new ListItem();
                    list.ID = item.EmployeeID;
                    list.DisplayValue = item.EmployeeName;
                    Employee.Add(list);
                }
            }
        }

        /// <summary>
        /// Public entry point for loading an existing entry. It shows the network alert instead of
        /// loading when offline.
        /// </summary>
        public async Task LoadTimeCardAsync(TimeCardItem timeCardItem)
        {
            if (App.IsConnected)
            {
                await GetTimeCardAsync(timeCardItem);
            }
            else
            {
                await App.ShowNetworkConnectionAlert();
            }
        }

        /// <summary>
        /// Fills every field from one service call, works out read-only access the same way as the
        /// permission lookup, sets override state from the punches and the total, and then saves
        /// Prev* copies for cancel and save.
        /// </summary>
        private async Task GetTimeCardAsync(TimeCardItem timeCardItem)
        {
            try
            {
                long accountId = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
                string accountKey = SettingHelper.AccountAuthData[0].fldAccountKey;

                long managerId = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldManagerPID);
                long timeCardEntryId = Convert.ToInt64(timeCardItem.TimeCardEntryID);
                long employeeIdInteger = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldEmployeePID);
                IsLoading = true;

                if (IsFromViewMyTimecards)
                {
                    managerId = 0;
                }

                TimeCardEntry timeCardEntryItem = await _timecardService.GetTimeCardEntry(accountId,
                                                                                                   accountKey,
                                                                                                   timeCardEntryId,
                                                                                                   managerId,
                                                                                                   employeeIdInteger);


                if (timeCardEntryItem != null)
                {

                     EmployeeName.Value = timeCardEntryItem.EmployeeName;

                     SelectedEmployeeID = timeCardEntryItem.EmployeeID;

                    if (SettingHelper.AccountAuthData[0].UserRole.Contains(UserRoles.Admin.ToString().ToLower()))
                    {
                        IsReadOnlyAccess = false;
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(timeCardEntryItem.TimeCardPermission))
                        {
                            if (timeCardEntryItem.TimeCardPermission.Contains("Full"))
                            {
                                IsReadOnlyAccess = false;
                            }
                            else
                            {
                                IsReadOnlyAccess = true;
                            }
                        }
                        else
                        {
                            IsReadOnlyAccess = true;
                        }
                    }

                    // The date is parsed with the fixed "MM/dd/yyyy" pattern in en-US. A missing
                    // or unparseable value falls back to the current time.
                    if (timeCardEntryItem.TimeCardEntryDate == null || timeCardEntryItem.TimeCardEntryDate == "")
                    {
                        Date = DateTime.Now;
                    }
                    else
                    {

                        if (DateTime.TryParseExact(timeCardEntryItem.TimeCardEntryDate, "MM/dd/yyyy",
                                                    new CultureInfo("en-US"), DateTimeStyles.None, out DateTime tempDateTime))
                        {
                            Date = tempDateTime;
                        }
                        else
                        {
                            Date = DateTime.Now;
                        }

                    }
                    // Suppresses total recalculation while the fields are assigned one by one.
                    // Empty values become "", numbers are reformatted, and other text passes
                    // through unchanged.
                    _skipUpdate = true;
                    bool str = string.IsNullOrEmpty(timeCardEntryItem.OverTime1Hours);
                    // Regular and first overtime hours use FormatHoursREGAndOT1, so a stored zero
                    // shows "0.00". The other hour fields use FormatHours, where zero shows as
                    // blank.
                    OverTimeFirst = str ? "" : TryConvert.TryParseFloat(timeCardEntryItem.OverTime1Hours, out float temp) ? FormatHoursREGAndOT1(temp) : timeCardEntryItem.OverTime1Hours;
                    str = string.IsNullOrEmpty(timeCardEntryItem.OverTime2Hours);
                    OverTimeTwo = str ? "" : TryConvert.TryParseFloat(timeCardEntryItem.OverTime2Hours, out temp) ? FormatHours(temp) : timeCardEntryItem.OverTime2Hours;
                    str = string.IsNullOrEmpty(timeCardEntryItem.OverTime3Hours);
                    OverTimeThird = str ? "" : TryConvert.TryParseFloat(timeCardEntryItem.OverTime3Hours, out temp) ? FormatHours(temp) : timeCardEntryItem.OverTime3Hours;
                    str = string.IsNullOrEmpty(timeCardEntryItem.TotalHours);
                    // This assignment goes through the TotalHours setter, but the UpdateTotalHours
                    // call below overwrites it with the sum of the component fields.
                    TotalHours = str ? "" : TryConvert.TryParseFloat(timeCardEntryItem.TotalHours, out temp) ? FormatHours(temp) : timeCardEntryItem.TotalHours;
                    str = string.IsNullOrEmpty(timeCardEntryItem.RegularHours);
                    RegularHours = str ? "" : TryConvert.TryParseFloat(timeCardEntryItem.RegularHours, out temp) ? FormatHoursREGAndOT1(temp) : timeCardEntryItem.RegularHours;
                    str = string.IsNullOrEmpty(timeCardEntryItem.Personalhours);
                    Personal = str ? "" : TryConvert.TryParseFloat(timeCardEntryItem.Personalhours, out temp) ? FormatHours(temp) : timeCardEntryItem.Personalhours;
                    str = string.IsNullOrEmpty(timeCardEntryItem.HolidayHours);
                    Holiday = str ? "" : TryConvert.TryParseFloat(timeCardEntryItem.HolidayHours, out temp) ? FormatHours(temp) : timeCardEntryItem.HolidayHours;
                    str = string.IsNullOrEmpty(timeCardEntryItem.VacationHours);
                    Vacation = str ? "" : TryConvert.TryParseFloat(timeCardEntryItem.VacationHours, out temp) ? FormatHours(temp) : timeCardEntryItem.VacationHours;
                    str = string.IsNullOrEmpty(timeCardEntryItem.SickHours);
                    Sick = str ? "" : TryConvert.TryParseFloat(timeCardEntryItem.SickHours, out temp) ? FormatHours(temp) : timeCardEntryItem.SickHours;
                    TipAmount = timeCardEntryItem.TipAmount;
                    BonusAmount = timeCardEntryItem.BonusAmount;
                    CommissionAmount = timeCardEntryItem.CommissionAmount;

                    _skipUpdate = false;
                    // Recalculates TotalHours from the eight loaded hour fields. For example,
                    // regular "8.00" and first overtime "1.50" with the others at zero give
                    // "9.50".
                    UpdateTotalHours();

                    // This local tracks whether the override label stays hidden. It starts true,
                    // is cleared when punches are overridden, and is finally written to
                    // HideOverrideLabel.
                    bool holiday = true;

                    _containsOverrides = false;
                    if (timeCardEntryItem.PunchLogList != null)
                    {
                        // The bound collection is refilled in place so the view keeps the same
                        // instance. The original snapshot gets its own collection holding the same
                        // item objects.
                        PunchLogList.Clear();
                        foreach (var item in timeCardEntryItem.PunchLogList)
                        {
                            PunchLogList.Add(item);
                        }
                        SetPunchListHeight();

                        PunchLogListOriginal = new ObservableCollection<PunchLogList>(timeCardEntryItem.PunchLogList);

                    }

                    // The subtotal sums punch hours regardless of overrides. For example, punches
                    // of 3.25 and 4.50 hours give "Total: 7.75 Hours".
                    double hours = PunchLogList.Sum(p => p.Hours);
                    HoursSubtotal = string.Format("Total: {0:0.00} Hours", hours);

                    if (PunchLogList != null && PunchLogList.Count != 0)
                    {
                        bool isOverridden = false;

                        // With punches present, a total that parses to at least 0 marks every
                        // punch as overridden and shows the override label.
                        if (TryConvert.TryParseFloat(TotalHours, out float value) && value >= 0 )
                        {
                            isOverridden = true;
                            holiday = false;
                            _containsOverrides = true;
                        }
                        foreach (var item in PunchLogList)
                        {
                            item.IsOverridden = isOverridden;
                        }
                    }
                    else
                    {
                        // Without punches, the total only decides OverridesContainData, which
                        // keeps the override button visible.
                        if(TryConvert.TryParseFloat(TotalHours, out float result) && result >= 0)
                        {
                            OverridesContainData = true;
                        }
                        else
                        {
                            OverridesContainData = false;
                        }
                    }

                    HideOverrideLabel = holiday;

                    PrevTimeCardEntryID = timeCardEntryItem.TimeCardEntryID;
                    PrevEmployeeID = timeCardEntryItem.EmployeeID;
                    PrevEntryDate = timeCardEntryItem.TimeCardEntryDate;
                    // Prev* values go through FormatHours only, so a zero is kept as "" here even
                    // for regular and first overtime.
                    PrevTotalHours = TryConvert.TryParseFloat(timeCardEntryItem.TotalHours, out temp) ? FormatHours(temp) : timeCardEntryItem.TotalHours;
                    PrevRegularHours = TryConvert.TryParseFloat(timeCardEntryItem.RegularHours, out temp) ? FormatHours(temp) : timeCardEntryItem.RegularHours;
                    PrevOverTimeFirst = TryConvert.TryParseFloat(timeCardEntryItem.OverTime1Hours, out temp) ? FormatHours(temp) : timeCardEntryItem.OverTime1Hours;
                    PrevOverTimeTwo = TryConvert.TryParseFloat(timeCardEntryItem.OverTime2Hours, out temp) ? FormatHours(temp) : timeCardEntryItem.OverTime2Hours;
                    PrevOverTimeThird = TryConvert.TryParseFloat(timeCardEntryItem.OverTime3Hours, out temp) ? FormatHours(temp) : timeCardEntryItem.OverTime3Hours;
                    PrevVacation = TryConvert.TryParseFloat(timeCardEntryItem.VacationHours, out temp) ? FormatHours(temp) : timeCardEntryItem.VacationHours;
                    PrevHoliday = TryConvert.TryParseFloat(timeCardEntryItem.HolidayHours, out temp) ? FormatHours(temp) : timeCardEntryItem.HolidayHours;
                    PrevSick = TryConvert.TryParseFloat(timeCardEntryItem.SickHours, out temp) ? FormatHours(temp) : timeCardEntryItem.SickHours;
                    PrevPersonal = TryConvert.TryParseFloat(timeCardEntryItem.Personalhours, out temp) ? FormatHours(temp) : timeCardEntryItem.Personalhours;
                    PrevTipAmount = TipAmount;
                    PrevBonusAmount = BonusAmount;
                    PrevCommissionAmount = CommissionAmount;
                    PrevNote = timeCardEntryItem.Note;
                    Note = timeCardEntryItem.Note;
                    // Locks the employee picker, because an existing entry's employee is not
                    // changed here.
                    IsEnabled = false;                    
                }
            }
            catch (Exception ex)
            {
                // Failures are reported to App Center. The crash alert's answer decides whether to
                // close this modal or open the contact page.
                Crashes.TrackError(ex);
                if (await App.ShowCrashAlert())
                {
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                }
                else
                {
                    App.PushModalPage(new ContactUsPage(), new ContactUsViewModel(), true, true);
                }
            }
            finally
            {
                // Same two-second hold on the progress overlay as the permission lookup.
                await Task.Delay(2000);
                IsProgress = false;
                IsLoading = false;
            }
        }

        private void SetPunchListHeight()
        {
            // Each row is counted as 55 units plus 10 of padding; for example, 3 punches give 175.
            PunchListHeight = PunchLogList.Count * 55 + 10;
        }

        /// <summary>
        /// Restores the displayed fields from the Prev* copies. Each hour setter recalculates the
        /// total from the restored values, so PrevTotalHours itself is not put back.
        /// </summary>
        private async Task CancelCommandAssetCommandAsync()
        {
            // Set so that restored empty values still notify the view. UpdateTotalHours also sets
            // it, and it is cleared below after the delay.
            CancelFlag = true;

            // A Prev value that was stored as "" for zero restores as "", even for regular and
            // first overtime.
            RegularHours = string.IsNullOrEmpty(PrevRegularHours) ? "" : TryConvert.TryParseFloat(PrevRegularHours, out float temp) ? FormatHoursREGAndOT1(temp) : PrevRegularHours;
            OverTimeFirst = string.IsNullOrEmpty(PrevOverTimeFirst) ? "" : TryConvert.TryParseFloat(PrevOverTimeFirst, out temp) ? FormatHoursREGAndOT1(temp) : PrevOverTimeFirst;
            OverTimeTwo = string.IsNullOrEmpty(PrevOverTimeTwo) ? "" : TryConvert.TryParseFloat(PrevOverTimeTwo, out temp) ? FormatHours(temp) : PrevOverTimeTwo;
            OverTimeThird = string.IsNullOrEmpty(PrevOverTimeThird) ? "" : TryConvert.TryParseFloat(PrevOverTimeThird, out temp) ? FormatHours(temp) : PrevOverTimeThird;
            Personal = string.IsNullOrEmpty(PrevPersonal) ? "" : TryConvert.TryParseFloat(PrevPersonal, out temp) ? FormatHours(temp) : PrevPersonal;
            Sick = string.IsNullOrEmpty(PrevSick) ? "" : TryConvert.TryParseFloat(PrevSick, out temp) ? FormatHours(temp) : PrevSick;
            Holiday = string.IsNullOrEmpty(PrevHoliday) ? "" : TryConvert.TryParseFloat(PrevHoliday, out temp) ? FormatHours(temp) : PrevHoliday;
            Vacation = string.IsNullOrEmpty(PrevVacation) ? "" : TryConvert.TryParseFloat(PrevVacation, out temp) ? FormatHours(temp) : PrevVacation;
            TipAmount = PrevTipAmount;
            BonusAmount = PrevBonusAmount;
            CommissionAmount = PrevCommissionAmount;

            Note = string.IsNullOrEmpty(PrevNote) ? "" : PrevNote;

            if (!string.IsNullOrEmpty(PrevEntryDate))
            {
                // Uses TryConvert with a default DateTime fallback. Date is left unchanged when no
                // previous date was loaded.
                Date = TryConvert.ToDateTime(PrevEntryDate, default(DateTime));
            }

            await Task.Delay(1000);

            CancelFlag = false;

            // Clearing edit mode means the back command closes the page without asking about
            // unsaved changes.
            IsTimeCardEdit = false;

            IsCancelClicked = true;
        }

        private async Task TimeCardNoteCommandAssetCommandAsync()
        {
            try
            {
                // The note page receives the current Note and the "TimeCardEntry" context string.
                App.PushModalPage(new PTONotePage(), new PtoNoteViewModel(Note, "TimeCardEntry"), true, false);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                if (await App.ShowCrashAlert())
                {
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                }
                else
                {
                    App.PushModalPage(new ContactUsPage(), new ContactUsViewModel(), true, true);
                }
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Returns true when the modal was closed and false when the user kept editing. Only edit
        /// mode triggers the discard confirmation.
        /// </summary>
        public async override Task<bool> BackCommandAssetCommand()
        {
            if (IsTimeCardEdit)
            {
                bool isDiscardChanges = await Application.Current.MainPage.DisplayAlert("", "Your changes have not been saved. Are you sure you want to discard them?", "Ok", "Cancel");
                if (isDiscardChanges)
                {
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                await Application.Current.MainPage.Navigation.PopModalAsync();
                return true;
            }

        }

        private async Task ViewMapCommandAssetCommandAsync()
        {
            if (!App.IsConnected)
            {
                await App.ShowNetworkConnectionAlert();
                return;
            }

            try
            {
                // The map is keyed by the loaded employee and date (the Prev* values), not by
                // unsaved edits.
                App.PushModalPage(new PunchMapScreenPage(), new PunchMapViewModel(PrevEmployeeID, PrevEntryDate, false, false), true, true);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                if (await App.ShowCrashAlert())
                {
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                }
                else
                {
                    App.PushModalPage(new ContactUsPage(), new ContactUsViewModel(), true, true);
                }
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Empties the eight hour fields but not the money fields or the note. It then recomputes
        /// the total once, restores the punch list with no overrides, and resets the override UI.
        /// </summary>
        private void ClearCommandAssetCommandAsync()
        {
            try
            {
                // Suppresses the eight per-field recalculations, and CancelFlag makes each empty
                // value notify the view.
                _skipUpdate = true;
                IsLoading = true;
                CancelFlag = true;
                RegularHours = "";
                OverTimeFirst = "";
                OverTimeTwo = "";
                OverTimeThird = "";
                Personal = "";
                Sick = "";
                Holiday = "";
                Vacation = "";
                TotalHours = "";
                CancelFlag = false;

                // Overrides are removed from the original items first, so the rows added back
                // below show as normal punches.
                if (PunchLogListOriginal != null)
                {
                    foreach (var item in PunchLogListOriginal)
                    {
                        item.IsOverridden = false;
                    }
                }

                _skipUpdate = false;
                // With every hour field cleared, the recomputed total goes through the TotalHours
                // setter and its UpdateStrikeOutFont logic.
                UpdateTotalHours();

                PunchLogList.Clear();

                if (PunchLogListOriginal != null)
                {
                    foreach (var item in PunchLogListOriginal)
                    {
                        PunchLogList.Add(item);
                    }
                }

                SetPunchListHeight();
                HideOverrideLabel = true;
                OverridesContainData = false;

                _containsOverrides = false;

                ScrollToBottom?.Invoke();

                IsLoading = false;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Turns off Save while it runs, so repeated taps cannot start a second save, and turns it
        /// back on at the end in every case. SettingHelper.OneTimeRefresh is set before anything is
        /// checked.
        /// </summary>
        private async Task SaveCommandAssetCommandAsync()
        {
            SettingHelper.OneTimeRefresh = true;
            IsSaveEnabled = false;

            if (App.IsConnected)
            {
                // Validation errors are reported together. The date check only runs after the
                // employee check passes.
                if (!Validate())
                {
                    await Application.Current.MainPage.DisplayAlert("", $"{"Looks like you missed one or more required fields."}\n\n"
                        + string.Join("\n", _errors), "Ok");
                }
                else if (string.IsNullOrWhiteSpace(ToStringExtensions.ToStringN(Date)))
                {
                    await Application.Current.MainPage.DisplayAlert("", $"{"Looks like you missed one or more required fields."} \n \n" +
                          " Entry date is required", "Ok");
                }
                else
                {

                    // Passing true makes a successful save close the page and refresh the detail
                    // list, instead of staying open with the new ID.
                    await SaveTimeCardAsync(true);

                }
            }
            else
            {
                await App.ShowNetworkConnectionAlert();
            }

            IsSaveEnabled = true;
        }

        /// <summary>
        /// Builds one request with the loaded Prev* values beside the current values, sends it, and
        /// then either closes the page or stores the returned entry ID for later saves.
        /// </summary>
        private async Task SaveTimeCardAsync(bool IsShowSaveDialog)
        {
            try
            {
                IsLoading = true;

                TimeCardSaveRequest request = new TimeCardSaveRequest
                {
                    AccountID = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID),
                    AccountKey = SettingHelper.AccountAuthData[0].fldAccountKey,
                    DeviceInfo = Global.DeviceInfo,
                    AdminID = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAdminPID),
                    ManagerID = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldManagerPID),
                    SignedOnEmployeeID = Convert.ToInt64(SelectedEmployeeID),
                    PrevTimeCardEntryID = PrevTimeCardEntryID,

                    PrevEmployeeID = PrevEmployeeID ?? "0",
                    PrevEntryDate = PrevEntryDate ?? "",
                    PrevTotalHours = !TryConvert.TryParseFloat(PrevTotalHours, out float value) ? $"{PrevTotalHours ?? ""}" :  FormatHours(value),

                    PrevRegularHours =  !TryConvert.TryParseFloat(PrevRegularHours, out value) ? $"{PrevRegularHours ?? ""}" : FormatHours(value),
                    PrevOverTime1Hours =  !TryConvert.TryParseFloat(PrevOverTimeFirst, out value) ? $"{PrevOverTimeFirst ?? ""}" : FormatHours(value),
                    PrevOverTime2Hours =  !TryConvert.TryParseFloat(PrevOverTimeTwo, out value) ? $"{PrevOverTimeTwo ?? ""}" : FormatHours(value),
                    PrevOverTime3Hours =  !TryConvert.TryParseFloat(PrevOverTimeThird, out value) ? $"{PrevOverTimeThird ?? ""}" : FormatHours(value),
                    PrevVacationHours =  !TryConvert.TryParseFloat(PrevVacation, out value) ? $"{PrevVacation ?? ""}" : FormatHours(value),
                    PrevHolidayHours =  !TryConvert.TryParseFloat(PrevHoliday, out value) ? $"{PrevHoliday ?? ""}" : FormatHours(value),
                    PrevSickHours =  !TryConvert.TryParseFloat(PrevSick, out value) ? $"{PrevSick ?? ""}" : FormatHours(value),
                    PrevPersonalHours =  !TryConvert.TryParseFloat(PrevPersonal, out value) ? $"{PrevPersonal ?? ""}" : FormatHours(value),
                    PrevNote = $"{PrevNote ?? ""}",

                    PrevTipAmount = !float.TryParse(PrevTipAmount, out float temp) ? "" : $"{float.Parse(PrevTipAmount)}",
                    PrevBonusAmount = !float.TryParse(PrevBonusAmount, out temp) ? "" : $"{float.Parse(PrevBonusAmount)}",
                    PrevCommissionAmount = !float.TryParse(PrevCommissionAmount, out temp) ? "" : $"{float.Parse(PrevCommissionAmount)}",

                    TimeCardEntryID = Convert.ToInt64(PrevTimeCardEntryID),
                    EmployeeID = Convert.ToInt64(SelectedEmployeeID),
                    EntryDate = $"{Date.ToString(CultureInfo.InvariantCulture)}",
                    TotalHours = !TryConvert.TryParseFloat(TotalHours, out value) ? $"{TotalHours ?? ""}" : FormatHours(value),
                    RegularHours = !TryConvert.TryParseFloat(RegularHours, out value) ? $"{RegularHours ?? ""}" : FormatHours(value),
                    OverTime1Hours = !TryConvert.TryParseFloat(OverTimeFirst, out value) ? $"{OverTimeFirst ?? ""}" : FormatHours(value),
                    OverTime2Hours = !TryConvert.TryParseFloat(OverTimeTwo, out value) ? $"{OverTimeTwo ?? ""}" : FormatHours(value),
                    OverTime3Hours = !TryConvert.TryParseFloat(OverTimeThird, out value) ? $"{OverTimeThird ?? ""}" : FormatHours(value),
                    VacationHours = !TryConvert.TryParseFloat(Vacation, out value) ? $"{Vacation ?? ""}" : FormatHours(value),
                    HolidayHours = !TryConvert.TryParseFloat(Holiday, out value) ? $"{Holiday ?? ""}" : FormatHours(value),
                    TipAmount = !float.TryParse(TipAmount, out temp) ? "" : $"{float.Parse(TipAmount)}",
                    BonusAmount = !float.TryParse(BonusAmount, out temp) ? "" : $"{float.Parse(BonusAmount)}",
                    CommissionAmount = !float.TryParse(CommissionAmount, out temp) ? "" : $"{float.Parse(CommissionAmount)}",
                    SickHours = !TryConvert.TryParseFloat(Sick, out value) ? $"{Sick ?? ""}" : FormatHours(value),
                    PersonalHours = !TryConvert.TryParseFloat(Personal, out value) ? $"{Personal ?? ""}" : FormatHours(value),
                    Note = $"{Note ?? ""}",
                };

                // When the total overrides the punches, or there are no punches, blank regular and
                // first overtime hours are sent as an explicit "0.00". This is needed because
                // FormatHours turned zeros into "".
                if (_containsOverrides || PunchLogList.Count == 0)
                {
                    if (string.IsNullOrWhiteSpace(request.RegularHours))
                    {
                        request.RegularHours = "0.00";
                    }

                    if (string.IsNullOrWhiteSpace(request.OverTime1Hours))
                    {
                        request.OverTime1Hours = "0.00";
                    }
                }


                IsLoading = true;
                //Save Timecard
                TimeCardEntry timeCardEntryItem = await _timecardService.SaveTimeCardAsync(request);
                IsLoading = false;
                // A null result only turns Save back on and shows no message.
                if (timeCardEntryItem != null)
                {
                    if (IsShowSaveDialog)
                    {
                        SettingHelper.RefreshListItem = "True";
                        DependencyService.Get<ICustomToast>().ShortAlert("Saved successfully.");
                        await Application.Current.MainPage.Navigation.PopModalAsync();
                        // After closing this modal, the detail page is refreshed directly if it is
                        // now the current page.
                        TimeCardDetailPage page = App.GetCurrentPage(Application.Current.MainPage) as TimeCardDetailPage;
                        if (page != null)
                        {
                            page.RefreshList();
                        }
                    }
                    else
                    {
                        // In the no-dialog path the returned ID is kept in both TimeCard and
                        // PrevTimeCardEntryID, so the next save updates this entry instead of
                        // creating another one.
                        if (TimeCard == null)
                        {
                            TimeCard = new TimeCardItem();
                        }
                        TimeCard.TimeCardEntryID = timeCardEntryItem.TimeCardEntryID;
                        PrevTimeCardEntryID = timeCardEntryItem.TimeCardEntryID;
                        IsSaveEnabled = true;

                    }

                }
                else
                {
                    IsSaveEnabled = true;
                }
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                if (await App.ShowCrashAlert())
                {
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                }
                else
                {
                    App.PushModalPage(new ContactUsPage(), new ContactUsViewModel(), true, true);
                }
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Asks for confirmation, then deletes by the loaded entry ID, using -1 when it does not
        /// parse. On success it closes the page and refreshes the detail page; on failure it shows
        /// an alert.
        /// </summary>
        private async Task DeleteCommandAssetCommandAsync()
        {
            try
            {
                if (App.IsConnected)
                {
                    if (await Application.Current.MainPage.DisplayAlert("", "Are you sure you want to delete this record?", "Delete", "Cancel"))
                    {
                        IsSaveEnabled = false;
                        long accountId = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
                        string accountKey = SettingHelper.AccountAuthData[0].fldAccountKey;

                        IsLoading = true;
                        if (await _timecardService.DeleteTimeCardAsync(accountId, accountKey, TryConvert.ToInt64(PrevTimeCardEntryID, -1L)))
                        {
                            SettingHelper.RefreshListItem = "True";
                            DependencyService.Get<ICustomToast>().ShortAlert("Deleted successfully.");
                            await Application.Current.MainPage.Navigation.PopModalAsync();

                            TimeCardDetailPage page = App.GetCurrentPage(Application.Current.MainPage) as TimeCardDetailPage;
                            if (page != null)
                            {
                                page.RefreshList();
                            }
                        }
                        else
                        {
                            await Application.Current.MainPage.DisplayAlert("", "Unable to delete this item.", "Ok");
                        }
                    }
                }
                else
                {
                    await App.ShowNetworkConnectionAlert();
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);

                IsLoading = false;
                if (await App.ShowCrashAlert())
                {
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                }
                else
                {
                    App.PushModalPage(new ContactUsPage(), new ContactUsViewModel(), true, true);
                }
            }
            finally
            {
                // Runs after success, failure or an exception, so Save is always turned back on.
                IsSaveEnabled = true;
                IsLoading = false;
            }
        }

        /// <summary>
        /// Opens the punch editor for the tapped row, passing the row's employee, the current date,
        /// the read-only flag and whether the punch is a check-in.
        /// </summary>
        private void ListviewItemSelected(PunchLogList value)
        {
            try
            {
                now = DateTime.Now;

                // lastTapTimestamp starts at DateTime.MinValue, so the first tap always passes. A
                // tap less than two seconds after the previous one is ignored.
                if(value != null && !(now - lastTapTimestamp < minTapInterval))
                {
                    App.PushModalPage(new EditPunchHoursPage(), new EditPunchHoursViewModel(value, null, null, value.EmployeeID, Date, IsReadOnlyAccess, false, false, value.PunchRecordType == PunchType.CheckIn), true, true);
                }
            }
            finally
            {
                // Recorded even for ignored taps, so a steady series of quick taps keeps being
                // ignored.
                lastTapTimestamp = now;
            }
        }

        /// <summary>
        /// Requires an employee name and a formatted date. If either is missing it shows an alert
        /// and re-enables the controls. Otherwise it opens the punch editor for a new record on
        /// this entry.
        /// </summary>
        private async Task AddHoursCommandAssetCommandAsync()
        {
            if (!App.IsConnected)
            {
                await App.ShowNetworkConnectionAlert();
                return;
            }

            IsLoading = true;
            IsAddPunchEnabled = false;
            if (string.IsNullOrWhiteSpace(EmployeeName.Value))
            {
                await Application.Current.MainPage.DisplayAlert("", $"{"Looks like you missed one or more required fields."} \n \n" +
                          " Employee name is required", "Ok");
                IsSaveEnabled = true;
                IsLoading = false;
                IsAddPunchEnabled = true;

            }
            else if (string.IsNullOrWhiteSpace(ToStringExtensions.ToStringN(Date)))
            {
                await Application.Current.MainPage.DisplayAlert("", $"{"Looks like you missed one or more required fields."} \n \n" +
                          " Entry date is required", "Ok");
                IsSaveEnabled = true;
                IsLoading = false;
                IsAddPunchEnabled = true;

            }
            else
            {
                IsAddPunchEnabled = false;

                // Same call as AddPunch except that the seventh argument is true here and false
                // there.
                App.PushModalPage(new EditPunchHoursPage(), new EditPunchHoursViewModel(null, PrevTimeCardEntryID, EmployeeName.Value, SelectedEmployeeID, Date, IsReadOnlyAccess, true, false, false), true, true);
            }
        }

        /// <summary>
        /// Same checks and flag handling as AddHours. It opens the same editor with the seventh
        /// argument false.
        /// </summary>
        private async Task AddPunchCommandAssetCommandAsync()
        {
            if (!App.IsConnected)
            {
                await App.ShowNetworkConnectionAlert();
                return;
            }

            IsLoading = true;
            IsAddPunchEnabled = false;
            if (string.IsNullOrWhiteSpace(EmployeeName.Value))
            {
                await Application.Current.MainPage.DisplayAlert("", $"{"Looks like you missed one or more required fields."} \n \n" +
                          " Employee name is required", "Ok");
                IsSaveEnabled = true;
                IsLoading = false;
                IsAddPunchEnabled = true;

            }
            else if (string.IsNullOrWhiteSpace(ToStringExtensions.ToStringN(Date)))
            {
                await Application.Current.MainPage.DisplayAlert("", $"{"Looks like you missed one or more required fields."} \n \n" +
                          " Entry date is required", "Ok");
                IsSaveEnabled = true;
                IsLoading = false;
                IsAddPunchEnabled = true;

            }
            else
            {
                IsAddPunchEnabled = false;
                                
                App.PushModalPage(new EditPunchHoursPage(), new EditPunchHoursViewModel(null, PrevTimeCardEntryID, EmployeeName.Value, SelectedEmployeeID, Date, IsReadOnlyAccess, false, false, false), true, true);
            }
        }

        /// <summary>
        /// Works out override state from TotalHours. With punches, a positive total marks every
        /// punch overridden and shows the label, while a total of 0 or below unmarks them. Without
        /// punches, a total of at least 0 only sets OverridesContainData. Read-only users always
        /// get the label hidden.
        /// </summary>
        private void UpdateStrikeOutFont()
        {
            if (TotalHours != "")
            {
                if (TotalHours != null)
                {
                    if (PunchLogListOriginal != null)
                    {
                        if (PunchLogList != null && PunchLogList.Count != 0)
                        {
                            if (TryConvert.TryParseFloat(TotalHours, out float value))
                            {
                                if (value > 0)
                                {
                                    foreach (var item in PunchLogListOriginal)
                                    {
                                        item.IsOverridden = true;
                                    }

                                    // Re-adding the same item objects raises collection-change
                                    // notifications, so the list rebinds its rows with the changed
                                    // IsOverridden flags. The height is then reset for the same
                                    // row count.
                                    PunchLogList.Clear();
                                    foreach (var item in PunchLogListOriginal)
                                    {
                                        PunchLogList.Add(item);
                                    }
                                    SetPunchListHeight();

                                    HideOverrideLabel = false;
                                    _containsOverrides = true;
                                }
                                else
                                {
                                    foreach (var item in PunchLogListOriginal)
                                    {
                                        item.IsOverridden = false;
                                    }

                                    PunchLogList.Clear();
                                    foreach (var item in PunchLogListOriginal)
                                    {
                                        PunchLogList.Add(item);
                                    }
                                    SetPunchListHeight();

                                    HideOverrideLabel = true;
                                    _containsOverrides = false;
                                }
                            }
                        }
                        else
                        {
                            if(TryConvert.TryParseFloat(TotalHours, out float result) && result >= 0)
                            {
                                OverridesContainData = true;
                            }
                            else
                            {
                                OverridesContainData = false;
                            }
                        }

                        // Checked after the override decision, so read-only users never see the
                        // override label, even when punches were just marked overridden.
                        if (IsReadOnlyAccess)
                        {
                            HideOverrideLabel = true;
                            _containsOverrides = false;

                        }
                    }
                    else
                    {

                        // The punch snapshot is null before an entry load (for example during a
                        // new entry), so only override data presence can be tracked here.
                        if (IsReadOnlyAccess)
                        {
                            HideOverrideLabel = true;
                            _containsOverrides = false;

                        }
                        else
                        {
                            if (TryConvert.TryParseFloat(TotalHours, out float result) && result >= 0)
                            {
                                OverridesContainData = true;
                            }
                            else
                            {
                                OverridesContainData = false;
                            }
                        }
                    }
                }
            }
            else
            {
                // An empty total removes all overrides, but only when punches exist; otherwise
                // nothing changes.
                if (PunchLogListOriginal != null)
                {
                    if (PunchLogList != null && PunchLogList.Count != 0)
                    {
                        foreach (var item in PunchLogListOriginal)
                        {
                            item.IsOverridden = false;
                        }

                        PunchLogList.Clear();
                        foreach (var item in PunchLogListOriginal)
                        {
                            PunchLogList.Add(item);
                        }
                        SetPunchListHeight();

                        HideOverrideLabel = true;
                        _containsOverrides = false;

                    }
                }
            }

        }

        /// <summary>
        /// Only roles whose string contains the lowercase admin or manager role name can open the
        /// picker. The callback writes the chosen display name and ID back into EmployeeName and
        /// SelectedEmployeeID.
        /// </summary>
        private void EmployeeCommandAssetCommandAsync()
        {
            string userrole = SettingHelper.AccountAuthData[0].UserRole;
            
            if (userrole.Contains(UserRoles.Admin.ToString().ToLower()) || userrole.Contains(UserRoles.Manager.ToString().ToLower()))
            {
                if (Employee != null)
                {
                    App.PushModalPage(new DropDownMenu(), new DropDownMenuViewModel(Employee, DropDownTypes.Employee, SelectedEmployeeID, EmployeeName.Value, false, (ListItem value) =>
                    {
                        EmployeeName.Value = value.DisplayValue;
                        SelectedEmployeeID = value.ID;


                    }), true, false);
                }
            }
        }

        private void FocusCommandAssetCommandAsync(View view)
        {
            view.Focus();
        }

        /// <summary>
        /// An exact zero becomes "" so unused hour fields display blank; everything else gets two
        /// decimals in invariant culture. For example, 7.5 gives "7.50", and 0.004 gives "0.00"
        /// rather than "".
        /// </summary>
        private string FormatHours(double value)
        {
            if (value == 0.0f)
                return "";
           
            return string.Format(CultureInfo.InvariantCulture, "{0:0.00}", value);
        }

        /// <summary>
        /// Gives the same output as formatting with "{0:0.00}" directly: zero becomes "0.00", so
        /// regular and first overtime always show a number.
        /// </summary>
        private string FormatHoursREGAndOT1(double value)
        {
            if (value == 0.0f)
                return "0.00";

            return string.Format(CultureInfo.InvariantCulture, "{0:0.00}", value);
        }

        /// <summary>
        /// Sums the eight hour fields (not the money fields) into TotalHours. For example, 8
        /// regular and 1.5 first overtime with the rest at zero give 9.5, written as "9.50". A zero
        /// sum is written as "".
        /// </summary>
        private void UpdateTotalHours()
        {
            if (_skipUpdate)
                return;

            // Left true after the call, so the TotalHours setter below stores and notifies even an
            // empty total, and the calling setters notify as well.
            CancelFlag = true;

            double regularHours = TryConvert.ToDouble(RegularHours);
            double sick = TryConvert.ToDouble(Sick);
            double personal = TryConvert.ToDouble(Personal);

            double overTime1 = TryConvert.ToDouble(OverTimeFirst);
            double overTime2 = TryConvert.ToDouble(OverTimeTwo);
            double overTime3 = TryConvert.ToDouble(OverTimeThird);

            double vacation = TryConvert.ToDouble(Vacation);
            double holiday = TryConvert.ToDouble(Holiday);

            TotalHours = FormatHours(regularHours + overTime1 + overTime2 + overTime3 + personal + sick + vacation + holiday);
        }
        #endregion
    }        
}
