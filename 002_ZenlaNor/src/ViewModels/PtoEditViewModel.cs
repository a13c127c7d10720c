/*
 * Backs the screen for viewing, creating, editing and deciding a single PTO request. It loads the
 * request from the IPto service and sets visibility and enabled flags from the user's role and the
 * request's status. When the date range changes, it asks the service to rebuild the per-day detail
 * rows. TotalHours is recomputed from the rows' HoursPerDay strings. The request, approve, deny,
 * pending and undo commands all pass a target status to SavePTOAsync, which validates the input,
 * posts the request and reads it back through GetPTORequestAsyncReload. IsLoading is raised during
 * the first load so that the date setters and the hours-per-day handler do not start fetches or
 * rewrite rows while fields are being filled.
 */
using ZenlaNor.Enums;
using ZenlaNor.Helpers;
using ZenlaNor.Models.Entities;
using ZenlaNor.RulesEngine.Rules;
using ZenlaNor.ViewModels.Core;
using ZenlaNor.Views;
using RulesEngine.Base;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using ZenlaNor.Interfaces;
using Xamarin.CommunityToolkit.ObjectModel;

using Microsoft.AppCenter.Crashes;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using ZenlaNor.Services;

namespace ZenlaNor.ViewModels
{
    /// <summary>
    /// One instance is built per screen, either from a list item or from an employee ID. The
    /// constructor starts loading at once, and afterwards the instance keeps the rows and flags
    /// that the bound view reads.
    /// </summary>
    public class PtoEditViewModel : BaseViewModel
    {

        #region Private variables.

        /// <summary>
        /// Resolved once in the constructor. It is used for the first load, for date-range fetches,
        /// for the save and for the reload after a save.
        /// </summary>
        private readonly IPto _ptoService;
        private bool _isEditPtoRequest;
        private bool _isNewPtoRequest;
        private bool _isUndoRequest;
        private string _employeeName;
        private string _dateRequestOn;
        private string _status;
        private string _pTOType;
        private string _pTOTypeMain;
        private bool _isFieldEnable;
        private bool _isQuestionIconVisible;
        private string _newValue;
        private DateTime _thruDate;
        private string _noteToManager;
        private string _noteToEmployee;
        private string _approvedDeniedDate;
        private Color _statusColor;
        private string _statusIcon;
        private string _ptoRequestID;
        private string _employeeid;
        private string _approveDeniedBy;
        private string _dateFormatwithDay;
        private string _requestPTO;
        private Command _backCommand;
        private Command _approveCommand;
        private Command _pendingCommand;
        private Command _deniedCommand;
        private Command _ptoTypeListCommand;
        private double _totalHours;
        private DateTime _fromDate;
        private bool _isApprovedDenied;
        private Command _requestPtoCommand;
        private Command _undoCommand;
        private Command _noteToManagerCommand;
        private Command _noteToEmployeeCommand;
        /// <summary>
        /// Holds the first message of each entry that failed during the last Validate call.
        /// SavePTOAsync joins these messages with newlines for its alert.
        /// </summary>
        private readonly List<string> _errors = new List<string>();
        /// <summary>
        /// Every entry that Validate checks. AddValidations registers the hours-per-day entry here,
        /// and that is the only entry added in this class.
        /// </summary>
        private readonly List<ValidatableObject<string>> _validatableEntries = new List<ValidatableObject<string>>();
        /// <summary>
        /// Value typed into the hours-per-day field. The handler attached in the constructor copies
        /// each change to every detail row.
        /// </summary>
        private ValidatableObject<string> _hoursPerDay = new ValidatableObject<string>();
        private bool _isNoteToEmpVisible;
        private Thickness _statusMargin;
        private int height;
        private Command _clearHoursCommand;
        /// <summary>
        /// Per-day rows of the request. Methods refill this collection with ReplaceRange instead of
        /// assigning a new one, so the same instance, and anything bound to it, sees each change.
        /// </summary>
        private ObservableRangeCollection<PtoRequestDetail> _ptorequestdetail;
        private List<PtoTypeList> _pTOTypeList;
        /// <summary>
        /// Marks unsaved changes. While it is set, BackCommandAssetCommand asks before discarding.
        /// The reload after a save clears it.
        /// </summary>
        private bool _isPTOEdit;
        private bool _isNoteToManagerEnabled;
        private bool _isNotifyEmployeeChecked;
        private bool _isNotifyEmployeeVisible;
        #endregion


        #region Commands.
        /// <summary>
        /// Each command is created the first time it is read and then cached in its field, so every
        /// later read returns the same instance.
        /// </summary>
        public Command NoteToManagerCommand => _noteToManagerCommand ?? (_noteToManagerCommand = new Command(async () => await NoteToManagerCommandAssetCommand()));
        public Command NoteToEmployeeCommand => _noteToEmployeeCommand ?? (_noteToEmployeeCommand = new Command(async () => await NoteToEmployeeCommandAssetCommand()));
        public Command UndoCommand => _undoCommand ?? (_undoCommand = new Command(async () => await UndoPtoCommandAssetCommand()));
        public Command PTOTypeListCommand => _ptoTypeListCommand ?? (_ptoTypeListCommand = new Command(async () => await PTOCommandAssetCommand()));
        public Command RequestPtoCommand => _requestPtoCommand ?? (_requestPtoCommand = new Command(async () => await RequestPtoCommandAssetCommand()));
        public Command BackCommand => _backCommand ?? (_backCommand = new Command(async () => await BackCommandAssetCommand()));
        public Command ApproveCommand => _approveCommand ?? (_approveCommand = new Command(async () => await ApproveCommandAssetCommand()));
        public Command DeniedCommand => _deniedCommand ?? (_deniedCommand = new Command(async () => await DeniedCommandAssetCommand()));
        public Command PendingCommand => _pendingCommand ?? (_pendingCommand = new Command(async () => await PendingCommandAssetCommand()));
        /// <summary>
        /// The command parameter is turned into a string row ID. A null parameter passes null,
        /// which matches any row whose PTORequestDetailID is also null.
        /// </summary>
        public Command ClearHoursCommand => _clearHoursCommand ?? (_clearHoursCommand = new Command((object id) => ClearHoursAssetCommand(id?.ToString())));
        #endregion

        #region Properties.
        /// <summary>
        /// Height for the rows area, derived from the row count. It is 45 per row plus 30 after the
        /// first load or a date fetch, and 40 per row plus 30 after a save reload.
        /// </summary>
        public int Height
        {
            get => height;
            set
            {
                height = value;
                OnPropertyChanged(nameof(Height));
            }
        }

        public bool IsApprovedDenied
        {
            get => _isApprovedDenied;
            set
            {
                _isApprovedDenied = value;
                OnPropertyChanged(nameof(IsApprovedDenied));
            }
        }

        public bool IsNoteToEmpVisible
        {
            get => _isNoteToEmpVisible;
            set
            {
                _isNoteToEmpVisible = value;
                OnPropertyChanged(nameof(IsNoteToEmpVisible));
            }
        }

        public string RequestPTO
        {
            get => _requestPTO;
            set
            {
                _requestPTO = value;
                OnPropertyChanged(nameof(RequestPTO));
            }
        }
        public string EmployeeName
        {
            get => _employeeName;
            set
            {
                _employeeName = value;
                OnPropertyChanged(nameof(EmployeeName));
            }
        }
        public bool IsUndoRequest
        {
            get => _isUndoRequest;
            set
            {
                _isUndoRequest = value;
                OnPropertyChanged(nameof(IsUndoRequest));
            }
        }
        public bool IsNewPtoRequest
        {
            get => _isNewPtoRequest;
            set
            {
                _isNewPtoRequest = value;
                OnPropertyChanged(nameof(IsNewPtoRequest));
            }
        }
        public bool IsQuestionIconVisible
        {
            get => _isQuestionIconVisible;
            set
            {
                _isQuestionIconVisible = value;
                OnPropertyChanged(nameof(IsQuestionIconVisible));
            }
        }
        public bool IsFieldEnable
        {
            get => _isFieldEnable;
            set
            {
                _isFieldEnable = value;
                OnPropertyChanged(nameof(IsFieldEnable));
            }
        }

        public bool IsNoteToManagerEnabled
        {
            get => _isNoteToManagerEnabled;
            set
            {
                _isNoteToManagerEnabled = value;
                OnPropertyChanged(nameof(IsNoteToManagerEnabled));
            }
        }

        public bool IsEditPtoRequest
        {
            get => _isEditPtoRequest;
            set
            {
                _isEditPtoRequest = value;
                OnPropertyChanged(nameof(IsEditPtoRequest));
            }
        }
        public bool IsPTOEdit
        {
            get => _isPTOEdit;
            set
            {
                _isPTOEdit = value;
                OnPropertyChanged(nameof(IsPTOEdit));
            }
        }
        public string RequestDate
        {
            get => _dateRequestOn;
            set
            {
                _dateRequestOn = value;
                OnPropertyChanged(nameof(RequestDate));
            }
        }
        /// <summary>
        /// Any assignment recomputes TotalHours from the current rows; the string itself never
        /// enters the sum. The constructor assigns "0.0" while the row list is still empty, so
        /// TotalHours starts at 0.
        /// </summary>
        public string NewValue
        {
            get => _newValue;
            set
            {
                _newValue = value;

                PTORequestDetailChanged();
                OnPropertyChanged(nameof(NewValue));
            }
        }
        /// <summary>
        /// Sum of the rows' HoursPerDay. SavePTOAsync refuses to save when it is zero or less, and
        /// it sends the value cast to float.
        /// </summary>
        public double TotalHours
        {
            get => _totalHours;
            set
            {
                _totalHours = value;
                OnPropertyChanged(nameof(TotalHours));
            }
        }
        public Color StatusColor
        {
            get => _statusColor;
            set
            {
                _statusColor = value;
                OnPropertyChanged(nameof(StatusColor));
            }
        }
        /// <summary>
        /// Keeps FromDate no later than ThruDate. When the new start falls after the current end,
        /// ThruDate is moved up to it and the ThruDate setter starts the row fetch. Otherwise the
        /// fetch starts here, unless the date is unset or a load is running.
        /// </summary>
        public DateTime FromDate
        {
            get => _fromDate;
            set
            {
                if (_fromDate != value)
                {
                    _fromDate = value;

                    // For example, with ThruDate on 3/5, a new FromDate of 3/8 first moves
                    // ThruDate to 3/8.
                    if (ThruDate < _fromDate)
                    {
                        ThruDate = _fromDate;
                    }
                    else if (_fromDate != DateTime.MinValue && !IsLoading)
                    {
                        // The returned task is not awaited, so the setter returns before the rows
                        // arrive. Errors are handled inside the fetch method itself.
                        GetPTODetailListUsingDatesAsync();
                    }
                    OnPropertyChanged(nameof(FromDate));
                }
            }
        }

        /// <summary>
        /// Starts a row fetch for the new end date, unless the date is unset or a load is running,
        /// and then pulls FromDate back if it is now later.
        /// </summary>
        public DateTime ThruDate
        {
            get => _thruDate;
            set
            {
                if (_thruDate != value)
                {
                    _thruDate = value;

                    if (_thruDate != DateTime.MinValue && !IsLoading)
                    {
                        GetPTODetailListUsingDatesAsync();
                    }

                    // For example, with FromDate on 3/8, a new ThruDate of 3/6 starts one fetch
                    // and then sets FromDate to 3/6. That setter finds ThruDate not earlier than
                    // the start, so it starts a second fetch.
                    if (FromDate > _thruDate)
                    {
                        FromDate = _thruDate;
                    }

                    OnPropertyChanged(nameof(ThruDate));
                }
            }
        }
        /// <summary>
        /// Status text received from the service. GetPTODetailListUsingDatesAsync compares it with
        /// Approved and Denied to decide whether rows show a cancel button.
        /// </summary>
        public string Status
        {
            get => _status;
            set
            {
                _status = value;
                OnPropertyChanged(nameof(Status));
            }
        }
        /// <summary>
        /// Label shown to the user, or one of the placeholders "Please Select" and "PTO NOT
        /// CONFIGURED". SavePTOAsync sends PTOTypeMain, not this label.
        /// </summary>
        public string PTOType
        {
            get => _pTOType;
            set
            {
                _pTOType = value;
                OnPropertyChanged(nameof(PTOType));
            }
        }
        /// <summary>
        /// Type value paired with the PTOType label. This is the value passed to SavePTORequest.
        /// </summary>
        public string PTOTypeMain
        {
            get => _pTOTypeMain;
            set
            {
                _pTOTypeMain = value;
                OnPropertyChanged(nameof(PTOTypeMain));
            }
        }

        public string NoteToManager
        {
            get => _noteToManager;
            set
            {
                _noteToManager = value;
                OnPropertyChanged(nameof(NoteToManager));
            }
        }
        public string StatusIcon
        {
            get => _statusIcon;
            set
            {
                _statusIcon = value;
                OnPropertyChanged(nameof(StatusIcon));
            }
        }

        public string NoteToEmployee
        {
            get => _noteToEmployee;
            set
            {
                _noteToEmployee = value;
                OnPropertyChanged(nameof(NoteToEmployee));
            }
        }
        public string ApprovedDeniedDate
        {
            get => _approvedDeniedDate;
            set
            {
                _approvedDeniedDate = value;
                OnPropertyChanged(nameof(ApprovedDeniedDate));
            }
        }

        public string Employeeid
        {
            get => _employeeid;
            set
            {
                _employeeid = value;
                OnPropertyChanged(nameof(Employeeid));
            }
        }

        /// <summary>
        /// The change handler and the _validatableEntries list were both attached to the object
        /// created with the field. An object assigned through this setter is attached to neither of
        /// them.
        /// </summary>
        public ValidatableObject<string> HoursPerDay
        {
            get => _hoursPerDay;
            set
            {
                _hoursPerDay = value;
                OnPropertyChanged(nameof(HoursPerDay));
            }
        }
        /// <summary>
        /// Request ID held as text, and "0" for a new request. It is converted with Convert.ToInt64
        /// for fetching and saving, and it is overwritten with the ID the service returns.
        /// </summary>
        public string PTORequestID
        {
            get => _ptoRequestID;
            set
            {
                _ptoRequestID = value;
                OnPropertyChanged(nameof(PTORequestID));
            }
        }

        public string ApproveDeniedBy
        {
            get => _approveDeniedBy;
            set
            {
                _approveDeniedBy = value;
                OnPropertyChanged(nameof(ApproveDeniedBy));
            }

        }
        public string DateFormatwithDay
        {
            get => _dateFormatwithDay;
            set
            {
                _dateFormatwithDay = value;
                OnPropertyChanged(nameof(DateFormatwithDay));
            }
        }
        /// <summary>
        /// Callers in this class keep the instance made in the constructor and change only its
        /// contents.
        /// </summary>
        public ObservableRangeCollection<PtoRequestDetail> PTOrequestdetail
        {
            get => _ptorequestdetail;
            set
            {
                _ptorequestdetail = value;
                OnPropertyChanged(nameof(PTOrequestdetail));
            }
        }
        public List<PtoTypeList> PTOTypeList
        {
            get => _pTOTypeList;
            set
            {
                _pTOTypeList = value;
                OnPropertyChanged(nameof(PTOTypeList));
            }
        }

        public Thickness StatusMargin
        {
            get => _statusMargin;
            set
            {
                _statusMargin = value;
                OnPropertyChanged(nameof(StatusMargin));
            }
        }
        /// <summary>
        /// Sent with the save as the notify flag. Loads for managers and admins set this and
        /// IsNotifyEmployeeVisible to true for every status except New.
        /// </summary>
        public bool IsNotifyEmployeeChecked
        {
            get => _isNotifyEmployeeChecked;
            set
            {
                _isNotifyEmployeeChecked = value;
                OnPropertyChanged(nameof(IsNotifyEmployeeChecked));
            }
        }
        public bool IsNotifyEmployeeVisible
        {
            get => _isNotifyEmployeeVisible;
            set
            {
                _isNotifyEmployeeVisible = value;
                OnPropertyChanged(nameof(IsNotifyEmployeeVisible));
            }
        }
        #endregion
        #region Constructors and Destructor.
        /// <summary>
        /// Returns an instance of PtoEditViewModel.
        /// </summary>
        /// <param name="ptoRequest"></param>
        /// <param name="empID"></param>
        public PtoEditViewModel(PtoListItem ptoRequest, string empID)
         : base(null)
        {
            // The service is resolved before anything else, because LoadPTOAsync at the end calls
            // into it.
            _ptoService = DependencyService.Get<IPto>();
            // Created before the load and the NewValue assignment, so that later ReplaceRange
            // calls and sums have a collection to work on.
            PTOrequestdetail = new ObservableRangeCollection<PtoRequestDetail>();
            AddValidations();
            // Attached after AddValidations, so the handler observes the same entry object that
            // Validate checks.
            _hoursPerDay.PropertyChanged += _hoursPerDay_PropertyChanged;
            NewValue = "0.0";
            // Not awaited, so the constructor returns while the request is still loading.
            // IsLoading is raised inside, just before the service call.
            LoadPTOAsync(ptoRequest, empID);
        }


        /// <summary>
        /// Reacts only to Value changes made outside a load. It copies the typed hours to every row
        /// and then, if the entry is invalid, sets IsValid back to true. TotalHours is not
        /// recomputed here; it follows NewValue or a date fetch.
        /// </summary>
        private void _hoursPerDay_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("Value") && !IsLoading)
            {
                var obj = sender as ValidatableObject<string>;

                UpdateDetailsWithHoursPerDay(obj.Value);

                if (!obj.IsValid)
                {
                    HoursPerDay.IsValid = true;
                }
            }
        }

        /// <summary>
        /// Attaches a range rule with MinValue 0 and MaxValue 24 to the hours-per-day entry, then
        /// registers the entry so that Validate checks it.
        /// </summary>
        private void AddValidations()
        {
            _hoursPerDay.Validations.Add(new FloatRangeRule<string>
            {
                ValidationMessage = "Hours per day must be between 0 and 24.",
                MinValue = 0,
                MaxValue = 24,
            });

            _validatableEntries.Add((_hoursPerDay));
        }

        /// <summary>
        /// To validate all entries
        /// </summary>
        /// <returns></returns>
        public bool Validate()
        {
            // Runs every entry's Validate and keeps only the first error of each failed entry. The
            // result is true only when no entry reports IsValid false afterwards.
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
        /// TO load PTO data
        /// </summary>
        /// <param name="ptoRequest"></param>
        /// <param name="empID"></param>
        /// <returns></returns>
        public async Task LoadPTOAsync(PtoListItem ptoRequest, string empID)
        {
            // When offline, only the network alert appears and no field is filled, so the screen
            // keeps the defaults set in the constructor.
            if (App.IsConnected)
            {
                await GetPTORequestAsync(ptoRequest, empID);
            }
            else
            {
                await App.ShowNetworkConnectionAlert();
            }
        }

        /// <summary>
        /// To fetch PTO request data
        /// </summary>
        /// <param name="ptoRequest"></param>
        /// <param name="empID"></param>
        /// <returns></returns>
        private async Task GetPTORequestAsync(PtoListItem ptoRequest, string empID)
        {
            // Any failure, including empty account data or a non-numeric empID, lands in the catch
            // below. The catch reports the error and then closes the screen or opens the contact
            // page.
            try
            {
                // Account credentials come from the first entry of SettingHelper.AccountAuthData.
                // Every service call in this class repeats this same lookup.
                long accountId = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
                string accountkey = SettingHelper.AccountAuthData[0].fldAccountKey;
                long ManagerId = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldManagerPID);
                long employeeId = 0;
                long ptrequestId = 0;
                string currentRole = SettingHelper.AccountAuthData[0].UserRole;
                // Roles are matched by a substring test against the lowercased enum name. A role
                // string containing "admin" therefore sends ManagerId 0.
                if (currentRole.Contains(UserRoles.Admin.ToString().ToLower()))
                {
                    ManagerId = 0;
                }

                // A null empID means an existing request opened from the list, keyed by the list
                // item's IDs, which fall back to 0 if they cannot be parsed. Otherwise a new
                // request starts for that employee with request ID 0.
                if (empID == null)
                {
                    employeeId = TryConvert.ToInt64(ptoRequest.EmployeeID, 0);
                    ptrequestId = TryConvert.ToInt64(ptoRequest.PTORequestID, 0);
                    PTORequestID = ptoRequest.PTORequestID;
                    Employeeid = ptoRequest.EmployeeID;
                    IsEditPtoRequest = true;
                    IsNewPtoRequest = false;

                }
                else
                {
                    employeeId = Convert.ToInt64(empID);
                    ptrequestId = 0;
                    IsEditPtoRequest = false;
                    IsNewPtoRequest = true;
                }

                // Raised before the call so that assigning FromDate and ThruDate below starts no
                // date-range fetch and the hours handler makes no row updates.
                IsLoading = true;
                PtoRequestIndividual ptoReqDetail = await _ptoService.GetPTORequest(accountId, accountkey,ptrequestId,ManagerId, employeeId);

                if (ptoReqDetail != null)
                {
                    // Managers and admins see the notify option for every status except New.
                    // Approved or Denied locks the fields and offers undo. New opens a blank
                    // request with the placeholder type. Any other status stays editable and shows
                    // the question icon.
                    if (currentRole.Contains(UserRoles.Manager.ToString().ToLower()) ||
                        currentRole.Contains(UserRoles.Admin.ToString().ToLower()))
                    {
                        if (ptoReqDetail.Status != RequestStatus.New.ToString())
                        {
                            IsNotifyEmployeeVisible = true;
                            IsNotifyEmployeeChecked = true;
                        }

                        if (ptoReqDetail.Status == RequestStatus.Approved.ToString() ||
                            ptoReqDetail.Status == RequestStatus.Denied.ToString())
                        {
                            IsUndoRequest = true;
                            IsEditPtoRequest = false;
                            IsNewPtoRequest = false;
                            IsQuestionIconVisible = false;
                            IsApprovedDenied = true;
                            IsFieldEnable = false;
                            IsNoteToManagerEnabled = false;
                            PTOType = ptoReqDetail.PTOTypeLabel;
                            PTOTypeMain = ptoReqDetail.PTOType;
                            IsNoteToEmpVisible = true;

                        }
                        else if (ptoReqDetail.Status == RequestStatus.New.ToString())
                        {
                            IsEditPtoRequest = false;
                            IsNewPtoRequest = true;
                            IsUndoRequest = false;
                            IsFieldEnable = true;
                            IsNoteToManagerEnabled = true;
                            IsApprovedDenied = false;
                            IsNoteToEmpVisible = true;
                            RequestPTO = "Request PTO";
                            PTOType = "Please Select";
                        }
                        else
                        {
                            IsNoteToEmpVisible = true;
                            IsNoteToManagerEnabled = true;
                            IsQuestionIconVisible = true;
                            IsUndoRequest = false;
                            IsEditPtoRequest = true;
                            IsNewPtoRequest = false;
                            IsFieldEnable = true;
                            IsApprovedDenied = false;
                            PTOType = ptoReqDetail.PTOTypeLabel;
                            PTOTypeMain = ptoReqDetail.PTOType;
                        }
                    }
                    else
                    {
                        // For an employee, New and Pending stay editable with the note-to-employee
                        // section hidden, and each gets its own button text. Any other status is
                        // read-only and shows the note from the manager.
                        if (ptoReqDetail.Status == RequestStatus.New.ToString())//if new
                        {
                            IsEditPtoRequest = false;
                            IsNewPtoRequest = true;
                            IsFieldEnable = true;
                            IsUndoRequest = false;
                            IsNoteToEmpVisible = false;
                            IsNoteToManagerEnabled = false;
                            RequestPTO = "Request PTO";
                            PTOType = "Please Select";
                        }
                        else if (ptoReqDetail.Status == RequestStatus.Pending.ToString())//if pending
                        {
                            IsEditPtoRequest = false;
                            IsNewPtoRequest = true;
                            IsFieldEnable = true;
                            IsNoteToEmpVisible = false;
                            IsNoteToManagerEnabled = false;
                            RequestPTO = "Update PTO";
                            PTOType = ptoReqDetail.PTOTypeLabel;
                            PTOTypeMain = ptoReqDetail.PTOType;
                        }
                        else //if other status
                        {
                            IsEditPtoRequest = false;
                            IsNewPtoRequest = false;
                            IsNoteToEmpVisible = true;
                            IsNoteToManagerEnabled = false;
                            IsFieldEnable = false;
                            PTOType = ptoReqDetail.PTOTypeLabel;
                        }
                    }

                    // IDs are filled in again from the inputs, with "0" for a new request, so that
                    // later fetches and saves have numeric text to convert.
                    if (empID == null)
                    {
                        Employeeid = ptoRequest.EmployeeID;
                        PTORequestID = ptoRequest.PTORequestID;
                    }
                    else
                    {
                        Employeeid = empID;
                        PTORequestID = "0";
                    }

                    RequestDate = ptoReqDetail.RequestDate;
                    Status = ptoReqDetail.Status;
                    EmployeeName = ptoReqDetail.EmployeeName;
                    // FromDate is set before ThruDate. While ThruDate is still MinValue, the
                    // FromDate setter first copies the start date into ThruDate, and the next
                    // assignment then replaces it.
                    FromDate = TryConvert.ToDateTime(ptoReqDetail.FromDate);
                    ApprovedDeniedDate = ptoReqDetail.ApprovedDeniedDate;
                    ThruDate = TryConvert.ToDateTime(ptoReqDetail.ThruDate);
                    NoteToManager = ptoReqDetail.NoteToManager;
                    NoteToEmployee = ptoReqDetail.NoteToEmployee;
                    ApproveDeniedBy = ptoReqDetail.ApprovedDeniedBy;

                    // The rows from the server replace the current contents of the existing
                    // collection.
                    PTOrequestdetail.ReplaceRange(ptoReqDetail.PTORequestDetail);
                        
                    if (PTOrequestdetail != null)
                    {
                        // Rows hide their cancel button when the request is Approved or Denied.
                        // DateFormatwithDay is overwritten on each pass, so it ends up holding the
                        // last row's weekday and date. Hours are added to TotalHours, which starts
                        // at 0 from the constructor; for example, rows of 8, 8 and 4 give 20.
                        foreach (var ptorequest in PTOrequestdetail)
                        {
                            if (ptoReqDetail.Status == RequestStatus.Approved.ToString() || ptoReqDetail.Status == RequestStatus.Denied.ToString())
                            {
                                ptorequest.IsVisibleCancelButton = false;
                            }
                            else
                            {
                                ptorequest.IsVisibleCancelButton = true;
                            }
                            string day = TryConvert.ToDateTime(ptorequest.RequestDate).ToStringN("dddd");
                            DateFormatwithDay = $"{day} {ptorequest.RequestDate}";
                            TotalHours = TotalHours + (TryConvert.ToSingle(ptorequest.HoursPerDay));
                        }

                    }

            
                    // This step sets PTOType only when the type list is empty. For a New request,
                    // the status block below sets PTOType again, to the first type's label or to
                    // "Please Select".
                    PTOTypeList = ptoReqDetail.PTOTypes;

                    if (PTOTypeList.Count == 0)
                    {
                        PTOType = "PTO NOT CONFIGURED";
                    }

                    // For example, 3 rows give 3 * 45 + 30 = 165.
                    Height = PTOrequestdetail.Count * 45 + 30;

                    // Status styling: Approved is green with the Approved icon, Denied is red with
                    // the Error icon, New is black with no icon and a negative left margin, and
                    // any other status is orange with the Pending icon and the question icon. Only
                    // New and the last case leave the fields enabled.
                    if (ptoReqDetail.Status == RequestStatus.Approved.ToString())
                    {
                        IsQuestionIconVisible = false;
                        StatusColor = (Color)Application.Current.Resources["Green"];
                        StatusIcon = "Approved";
                        IsFieldEnable = false;
                        StatusMargin = new Thickness(0, 10, 15, 0);
                    }
                    else if (ptoReqDetail.Status == RequestStatus.Denied.ToString())
                    {
                        IsQuestionIconVisible = false;
                        StatusColor = (Color)Application.Current.Resources["Red"];
                        StatusIcon = "Error";
                        IsFieldEnable = false;
                        StatusMargin = new Thickness(0, 10, 15, 0);
                    }
                    else if (ptoReqDetail.Status == RequestStatus.New.ToString())
                    {
                        IsQuestionIconVisible = false;
                        StatusColor = Color.FromHex("#000000");
                        StatusIcon = "";
                        IsFieldEnable = true;
                        StatusMargin = new Thickness(-35, 10, 15, 0);

                        // A New request starts on the first configured type, so that a save sends
                        // a real type value instead of the placeholder.
                        if (PTOTypeList != null && PTOTypeList.Count > 0)
                        {
                            PTOType = PTOTypeList[0].PTOTypeLabel;
                            PTOTypeMain = PTOTypeList[0].PTOType;
                        }
                        else
                        {
                            PTOType = "Please Select";
                        }
                    }
                    else
                    {
                        IsQuestionIconVisible = true;
                        StatusColor = Color.FromHex("#ffa826");
                        StatusIcon = "Pending";
                        IsFieldEnable = true;
                        StatusMargin = new Thickness(0, 10, 15, 0);
                    }
                }
                IsLoading = false;
            }
            catch (Exception ex)
            {
                // Reports the exception and then, depending on the result of App.ShowCrashAlert,
                // closes this modal or opens the contact page. The other handlers in this class
                // repeat the same pattern.
                Crashes.TrackError(ex);
                IsLoading = false;
                var isCrashOccurred = await App.ShowCrashAlert();
                if (isCrashOccurred)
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
        /// To fetch PTO data
        /// </summary>
        /// <returns></returns>
        private async Task GetPTODetailListUsingDatesAsync()
        {
            // Asks the service to rebuild the rows for the current date range and hours per day,
            // keeping the request's ID.
            try
            {
                long accountId = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
                string accountkey = SettingHelper.AccountAuthData[0].fldAccountKey;
                // Convert.ToInt64 returns 0 for a null string, so a request that has not been
                // saved yet sends 0.
                long ptRequestId = Convert.ToInt64(PTORequestID);

                string fromDate = FromDate.ToStringN("M/d/yyyy");
                string thruDate = ThruDate.ToStringN("M/d/yyyy");

                // An unset date formats to 1/1/0001 under M/d/yyyy. The fetch is skipped until
                // both ends of the range are set.
                if (fromDate == "1/1/0001" || thruDate == "1/1/0001")
                {
                    return;
                }
                // The hours typed in the entry go to the service together with the two dates.
                float hoursPerDay = TryConvert.ToSingle(HoursPerDay.Value);

                PtoRequestIndividual ptoReqDetail = await _ptoService.GetPTODetailListUsingDates(accountId, accountkey, ptRequestId, fromDate, thruDate, hoursPerDay);

                if (ptoReqDetail != null)
                {
                    // The returned ID replaces PTORequestID, and TotalHours is summed again from
                    // the new rows.
                    PTORequestID = ptoReqDetail.PTORequestID;
                    PTOrequestdetail.ReplaceRange(ptoReqDetail.PTORequestDetail);
                    PTORequestDetailChanged();

                    if (PTOrequestdetail != null)
                    {
                        // Rows are numbered 0, 1, 2 and so on in list order, replacing the IDs the
                        // service sent. ClearHoursCommand uses this number to find the row to
                        // zero.
                        int count = 0;
                        foreach (var ptorequest in PTOrequestdetail)
                        {

                            // The Status property is checked here because this response is read
                            // only for its rows and ID, not for its status.
                            if (Status == RequestStatus.Approved.ToString() || Status == RequestStatus.Denied.ToString())
                            {
                                ptorequest.IsVisibleCancelButton = false;
                            }
                            else
                            {
                                ptorequest.IsVisibleCancelButton = true;
                            }
                            string day = TryConvert.ToDateTime(ptorequest.RequestDate).ToStringN("dddd");
                            DateFormatwithDay = $"{day} {ptorequest.RequestDate}";
                            ptorequest.PTORequestDetailID = count.ToString();
                            ptorequest.HoursPerDay = ptorequest.HoursPerDay;
                            count++;

                        }


                    }

                    // For example, 4 rows give 4 * 45 + 30 = 210.
                    Height = PTOrequestdetail.Count * 45 + 30;

                }

            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                IsLoading = false;
                var isCrashOccurred = await App.ShowCrashAlert();
                if (isCrashOccurred)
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
        /// To BackCommandAssetCommand command
        /// </summary>
        /// <returns></returns>
        public override async Task<bool> BackCommandAssetCommand()
        {
            // When there are unsaved changes, the user must confirm leaving; Cancel returns false
            // and the screen stays open. Within this class, IsPTOEdit becomes true only after a
            // type pick or a cleared row.
            if (IsPTOEdit)
            {
                var result = await Application.Current.MainPage.DisplayAlert("", "Your changes have not been saved. Are you sure you want to discard them?", "Ok", "Cancel");

                if (result == true)
                {

                    await GoToBackViewAsync();
                    return true;
                }

                return false;
            }

            await GoToBackViewAsync();
            return true;
        }

        /// <summary>
        /// To unsubscribe popmodal page.
        /// </summary>
        /// <returns></returns>
        private async Task GoToBackViewAsync()
        {
            // Drops this instance's subscription to GOBackNotificationFromPTO before the modal is
            // popped.
            MessagingCenter.Unsubscribe<PtoEditViewModel, string>(this, "GOBackNotificationFromPTO");
            await Application.Current.MainPage.Navigation.PopModalAsync();

            //Refresh the lst
            var mainPage = App.GetCurrentPage(Application.Current.MainPage);
            // After the pop, the page now on top is checked. Only a PTORequestPage is told to
            // refresh its list, with "Dashboard".
            if (mainPage is PTORequestPage ptoRequestPage)
            {
                ptoRequestPage.RefreshList("Dashboard");
            }
        }

        /// <summary>
        /// To PTOCommandAssetCommand command.
        /// </summary>
        /// <returns></returns>
        private async Task PTOCommandAssetCommand()
        {
            try
            {
                // No picker opens while the type list is still null. The picker receives the
                // current label and a callback that stores the chosen label and value and marks
                // the screen as edited.
                if (PTOTypeList != null)
                {
                    App.PushModalPage(new DropDownPTOTypeList(), new DropDownPTOTypeListViewModel(PTOTypeList, DropDownTypes.PTOType, PTOType, value =>
                    {
                        PTOType = value.PTOTypeLabel;
                        PTOTypeMain = value.PTOType;
                        IsPTOEdit = true;
                    }),true,false);
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                IsLoading = false;
                var isCrashOccurred = await App.ShowCrashAlert();
                if (isCrashOccurred)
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
        /// To NoteToManagerCommand command.
        /// </summary>
        /// <returns></returns>
        private async Task NoteToManagerCommandAssetCommand()
        {
            try
            {
                // Opens the note page with the current manager note and the "manager" key. This
                // method reads nothing back from that page.
                App.PushModalPage(new PTONotePage(), new PtoNoteViewModel(NoteToManager, "manager"), true, false);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                IsLoading = false;
                var isCrashOccurred = await App.ShowCrashAlert();
                if (isCrashOccurred)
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
        /// To NoteToEmployeeCommand command.
        /// </summary>
        private async Task NoteToEmployeeCommandAssetCommand()
        {
            try
            {
                // Same as the manager note, but uses the note to the employee and the "employee"
                // key.
                App.PushModalPage(new PTONotePage(), new PtoNoteViewModel(NoteToEmployee, "employee"), true, false);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                IsLoading = false;
                var isCrashOccurred = await App.ShowCrashAlert();
                if (isCrashOccurred)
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
        /// To fetch undo status PTO command
        /// </summary>
        private async Task UndoPtoCommandAssetCommand()
        {
            // Undoing means saving the request back as Pending, after the user accepts the warning
            // about time cards. Cancel leaves the request unchanged.
            var result = await Application.Current.MainPage.DisplayAlert("Warning", $"Warning! If you unapproved this PTO request, you will have to manually delete the PTO hours from the time cards.", "Ok", "Cancel");

            if (result == true)
            {
                // The same date-order guard as the other save commands applies.
                if (ThruDate < FromDate)
                {
                    await Application.Current.MainPage.DisplayAlert("", "End time should be greater than start time.", "Ok");
                }
                else
                {
                    await SavePTOAsync(RequestStatus.Pending.ToString());
                }
            }
        }

        /// <summary>
        /// To fetch request PTO command
        /// </summary>
        /// <returns></returns>
        private async Task RequestPtoCommandAssetCommand()
        {
            // Each save command uses this guard: an end date earlier than the start date stops
            // with an alert before SavePTOAsync is called.
            if (ThruDate < FromDate)
            {
                await Application.Current.MainPage.DisplayAlert("", "End time should be greater than start time.", "Ok");
            }
            else
            {
                // Both a new request and an update are sent as Pending.
                await SavePTOAsync(RequestStatus.Pending.ToString());
            }
        }

        /// <summary>
        /// To fetch approve status command
        /// </summary>
        private async Task ApproveCommandAssetCommand()
        {
            if (ThruDate < FromDate)
            {
                await Application.Current.MainPage.DisplayAlert("", "End time should be greater than start time.", "Ok");
            }
            else
            {
                // Approval is the only path in this class that sends the Approved status.
                await SavePTOAsync(RequestStatus.Approved.ToString());
            }
        }

        /// <summary>
        /// To fetch denied status PTO command
        /// </summary>
        private async Task DeniedCommandAssetCommand()
        {
            if (ThruDate < FromDate)
            {
                await Application.Current.MainPage.DisplayAlert("", "End time should be greater than start time.", "Ok");
            }
            else
            {
                // Denial sends the Denied status. SavePTOAsync then stamps today's date as the
                // decision date.
                await SavePTOAsync(RequestStatus.Denied.ToString());
            }
        }

        /// <summary>
        /// To fetch pending status PTO command
        /// </summary>
        /// <returns></returns>
        private async Task PendingCommandAssetCommand()
        {
            if (ThruDate < FromDate)
            {
                await Application.Current.MainPage.DisplayAlert("", "End time should be greater than start time.", "Ok");
            }
            else
            {
                // Sends Pending, the same status as a request or an undo.
                await SavePTOAsync(RequestStatus.Pending.ToString());
            }
        }

        /// <summary>
        /// To clear hours 
        /// </summary>
        /// <param name="id"></param>
        private void ClearHoursAssetCommand(string id)
        {
            // Zeroes the hours of the row with the given ID and marks the screen as edited. It
            // then refills the collection with the same rows so the list refreshes. Matching is
            // plain string equality against PTORequestDetailID. TotalHours is not recomputed here.
            var reqlist = new List<PtoRequestDetail>();
            foreach (var ptorequest in PTOrequestdetail)
            {
                if (ptorequest.PTORequestDetailID == id)
                {
                    IsPTOEdit = true;
                    ptorequest.HoursPerDay = "0";
                }

                reqlist.Add(ptorequest);

            }
            PTOrequestdetail.ReplaceRange(reqlist);
        }

        /// <summary>
        /// To save PTO
        /// </summary>
        /// <param name="updatedStatus"></param>
        /// <returns></returns>
        private async Task SavePTOAsync(string updatedStatus)
        {
            try
            {


                // The checks run in this order: connection, entry validation, rows present, total
                // above zero, each row within range. Only then come the service call and the
                // reload.
                if (App.IsConnected)
                {
                    // A failed entry blocks the save, and each entry's first message appears on
                    // its own line.
                    if (!Validate())
                    {
                        var errorString = string.Join("\n", _errors);
                        await Application.Current.MainPage.DisplayAlert("", errorString, "Ok");
                        return;
                    }

                    // With no rows, one date-range fetch is tried first. If the list is still
                    // empty after it, the save stops with a failure alert.
                    if (PTOrequestdetail == null || PTOrequestdetail.Count == 0)
                    {
                        await GetPTODetailListUsingDatesAsync();
                        if (PTOrequestdetail == null || PTOrequestdetail.Count == 0)
                        {
                            await Application.Current.MainPage.DisplayAlert("", "Save failed. Please try again later.", "Ok");
                            return;
                        }
                    }
                    // For example, two rows of "0" give a total of 0 and stop the save.
                    if (TotalHours <= 0)
                    {
                        await Application.Current.MainPage.DisplayAlert("", "Total Hours requested must be greater than '0'.", "Ok");
                        return;
                    }
                    foreach (var ptorequestDetail in PTOrequestdetail)
                    {
                        // Each row must parse as a number between 0 and 24. A row holding "25"
                        // stops the whole save.
                        if (!TryConvert.TryParseFloat(ptorequestDetail.HoursPerDay, out var hours) || hours < 0 || hours > 24)
                        {
                            await Application.Current.MainPage.DisplayAlert("", "Hours per day must be between 0 and 24.", "Ok");
                            return;
                        }
                    }

                    long accountId = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
                    string accountkey = SettingHelper.AccountAuthData[0].fldAccountKey;
                    long adminID = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAdminPID);
                    long managerId = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldManagerPID);
                    long ptorequestID = Convert.ToInt64(PTORequestID);
                    long employeeid = Convert.ToInt64(Employeeid);
                    string requestedBy = SettingHelper.AccountAuthData[0].UserName;
                    float totalHours = (float)TotalHours;

                    // Null text fields are replaced with empty strings before being sent. The
                    // replacements also appear in the bound properties.
                    if (NoteToEmployee == null)
                    {
                        NoteToEmployee = "";
                    }

                    if (NoteToManager == null)
                    {
                        NoteToManager = "";
                    }

                    if (ApprovedDeniedDate == null)
                    {
                        ApprovedDeniedDate = "";
                    }

                    if (PTOType == null)
                    {
                        PTOType = "";
                    }
                    // The "Please Select" placeholder is cleared, although the service receives
                    // PTOTypeMain rather than PTOType.
                    if (PTOType == "Please Select")
                    {
                        PTOType = "";
                    }

                    if (PTOTypeMain == null)
                    {
                        PTOTypeMain = "";
                    }
                    string currentRole = SettingHelper.AccountAuthData[0].UserRole;
                    // As in the load, an admin role sends managerId 0.
                    if (currentRole.Contains(UserRoles.Admin.ToString().ToLower()))
                    {
                        managerId = 0;
                    }
                    // Approving or denying stamps today's date as ApprovedDeniedDate and locks the
                    // fields before the call. Other statuses unlock them. After a successful save,
                    // the reload sets these flags again from the server's status.
                    if (updatedStatus == RequestStatus.Approved.ToString() || updatedStatus == RequestStatus.Denied.ToString())
                    {
                        ApprovedDeniedDate = DateTime.Today.ToStringN("M/d/yyyy");

                        IsApprovedDenied = true;

                        IsFieldEnable = false;
                    }
                    else
                    {
                        IsFieldEnable = true;
                        IsApprovedDenied = false;
                    }

                    if (PTOrequestdetail != null)
                    {
                        foreach (var requestdetail in PTOrequestdetail)
                        {
                            // Decimal commas are turned into points, so "7,5" is sent as "7.5".
                            // Null values stay null.
                            requestdetail.HoursPerDay = requestdetail.HoursPerDay?.Replace(',', '.');

                        }
                    }

                    string fromDate = FromDate.ToStringN("M/d/yyyy");
                    string thruDate = ThruDate.ToStringN("M/d/yyyy");
                    // RefreshListItem is set to "True" before the call, whatever the save's
                    // outcome.
                    SettingHelper.RefreshListItem = "True";

                    IsLoading = true;
                    // The rows are passed as a new list built from the collection, together with
                    // the flags, notes and dates prepared above.
                    var ptoSaveResult = await _ptoService.SavePTORequest(accountId, accountkey
                        , ptorequestID, adminID, managerId, employeeid
                        , PTOTypeMain, updatedStatus, RequestDate, fromDate, thruDate, NoteToManager
                        , NoteToEmployee, totalHours, requestedBy, ApprovedDeniedDate, PTOrequestdetail.ToList(),
                        IsNotifyEmployeeChecked);
                    IsLoading = false;

                    // A null result leaves the screen as it is. Otherwise the request is read back
                    // by the IDs the service returns, which for a new request include its assigned
                    // ID.
                    if (ptoSaveResult != null)
                    {
                        string ptoRequestID = ptoSaveResult.PTORequestID;
                        string empID = ptoSaveResult.EmployeeID;
                        // The reload has no catch of its own, so its exceptions reach the catch of
                        // this method.
                        await GetPTORequestAsyncReload(ptoRequestID, empID);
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
                var isCrashOccurred = await App.ShowCrashAlert();
                if (isCrashOccurred)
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
        /// To PTORequestDetailChanged
        /// </summary>
        public void PTORequestDetailChanged()
        {
            if (PTOrequestdetail != null)
            {
                TotalHours = PTOrequestdetail.Sum(p => TryConvert.ToDouble(p.HoursPerDay));
            }
        }

        /// <summary>
        /// To fetch PTO saved data
        /// </summary>
        /// <param name="ptoRequestID"></param>
        /// <param name="empID"></param>
        private async Task GetPTORequestAsyncReload(string ptoRequestID, string empID)
        {
                // Called only after a successful save. IsLoading is false at this point, so
                // assigning FromDate or ThruDate values that differ from the current ones starts
                // date-range fetches through their setters.
                long accountId = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
                string accountkey = SettingHelper.AccountAuthData[0].fldAccountKey;
                long ManagerId = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldManagerPID);

                long employeeId = 0;
                long ptrequestId = 0;

                employeeId = TryConvert.ToInt64(empID, 0);
                ptrequestId = TryConvert.ToInt64(ptoRequestID, 0);

                string currentrole = SettingHelper.AccountAuthData[0].UserRole;
                if (currentrole.Contains(UserRoles.Admin.ToString().ToLower()))
                {
                    ManagerId = 0;
                }

                PtoRequestIndividual ptoReqDetail = await _ptoService.GetPTORequest(accountId, accountkey, ptrequestId, ManagerId, employeeId);
                if (ptoReqDetail != null)
                {
                    // For managers and admins, Approved or Denied locks the fields and offers
                    // undo. Every other status stays editable with the question icon.
                    if (currentrole.Contains(UserRoles.Admin.ToString().ToLower()) || currentrole.Contains(UserRoles.Manager.ToString().ToLower()))
                    {
                        if (ptoReqDetail.Status != RequestStatus.New.ToString())
                        {
                            IsNotifyEmployeeVisible = true;
                            IsNotifyEmployeeChecked = true;
                        }

                        if (ptoReqDetail.Status == RequestStatus.Approved.ToString() || ptoReqDetail.Status == RequestStatus.Denied.ToString())
                        {
                            IsUndoRequest = true;
                            IsQuestionIconVisible = false;
                            IsEditPtoRequest = false;
                            IsFieldEnable = false;
                            IsNewPtoRequest = false;
                        }
                        else
                        {
                            IsQuestionIconVisible = true;
                            IsUndoRequest = false;
                            IsFieldEnable = true;
                            IsEditPtoRequest = true;
                            IsNewPtoRequest = false;
                        }

                    }
                    else
                    {
                        // For an employee, Approved or Denied locks the screen and offers undo.
                        // New reopens as a fresh request. Pending is locked, with the button text
                        // "Update PTO".
                        if (ptoReqDetail.Status == RequestStatus.Approved.ToString() || ptoReqDetail.Status == RequestStatus.Denied.ToString())
                        {
                            IsUndoRequest = true;
                            IsEditPtoRequest = false;
                            IsFieldEnable = false;
                            IsNewPtoRequest = false;

                        }
                        if (ptoReqDetail.Status == RequestStatus.New.ToString())//if new
                        {
                            IsEditPtoRequest = false;
                            IsNewPtoRequest = true;
                            IsFieldEnable = true;
                            RequestPTO = "Request PTO";
                        }
                        else if (ptoReqDetail.Status == RequestStatus.Pending.ToString()) //if pending
                        {
                            IsFieldEnable = false;
                            IsEditPtoRequest = false;
                            IsNewPtoRequest = false;
                            RequestPTO = "Update PTO";
                        }
                    }

                    // The IDs returned by the save replace the current ones, so a new request now
                    // carries its real ID.
                    Employeeid = empID;
                    PTORequestID = ptoRequestID;
                    RequestDate = ptoReqDetail.RequestDate;
                    Status = ptoReqDetail.Status;
                    EmployeeName = ptoReqDetail.EmployeeName;
                    PTOType = ptoReqDetail.PTOTypeLabel;
                    PTOTypeMain = ptoReqDetail.PTOType;
                    FromDate = TryConvert.ToDateTime(ptoReqDetail.FromDate);
                    ThruDate = TryConvert.ToDateTime(ptoReqDetail.ThruDate);
                    ApprovedDeniedDate = ptoReqDetail.ApprovedDeniedDate;
                    NoteToManager = ptoReqDetail.NoteToManager;
                    NoteToEmployee = ptoReqDetail.NoteToEmployee;
                    ApproveDeniedBy = ptoReqDetail.ApprovedDeniedBy;

                    // Unlike the first load, TotalHours is not added up again here.
                    PTOrequestdetail.ReplaceRange(ptoReqDetail.PTORequestDetail);
                    if (PTOrequestdetail != null)
                    {
                        foreach (var ptorequest in PTOrequestdetail)
                        {
                            if (ptoReqDetail.Status == RequestStatus.Approved.ToString() || ptoReqDetail.Status == RequestStatus.Denied.ToString())
                            {
                                ptorequest.IsVisibleCancelButton = false;
                            }
                            else
                            {
                                ptorequest.IsVisibleCancelButton = true;
                            }
                            string day = TryConvert.ToDateTime(ptorequest.RequestDate).ToStringN("dddd");
                            DateFormatwithDay = $"{day} {ptorequest.RequestDate}";
                        }
                    }
                    PTOTypeList = ptoReqDetail.PTOTypes;
                    // Uses 40 per row here instead of 45; for example, 3 rows give 150.
                    Height = PTOrequestdetail.Count * 40 + 30;

                    // Uses the same styling as the first load, and also shows an alert after an
                    // approval or a denial.
                    if (ptoReqDetail.Status == RequestStatus.Approved.ToString())
                    {
                        IsQuestionIconVisible = false;
                        StatusColor = (Color)Application.Current.Resources["Green"];
                        StatusIcon = "Approved";
                        IsFieldEnable = false;
                        StatusMargin = new Thickness(0, 10, 15, 0);
                        await Application.Current.MainPage.DisplayAlert("", "PTO request is now approved and timecard has been created for employee.", "Ok");
                    }
                    else if (ptoReqDetail.Status == RequestStatus.Denied.ToString())
                    {
                        IsQuestionIconVisible = false;
                        StatusColor = (Color)Application.Current.Resources["Red"];
                        StatusIcon = "Error";
                        IsFieldEnable = false;
                        StatusMargin = new Thickness(0, 10, 15, 0);
                        await Application.Current.MainPage.DisplayAlert("", "PTO request has been denied.", "Ok");
                    }
                    else if (ptoReqDetail.Status == RequestStatus.New.ToString())
                    {
                        IsQuestionIconVisible = false;
                        StatusColor = Color.FromHex("#000000");
                        StatusIcon = "";
                        IsFieldEnable = true;
                        StatusMargin = new Thickness(-35, 10, 15, 0);
                    }
                    else
                    {
                        IsQuestionIconVisible = true;
                        StatusColor = Color.FromHex("#ffa826");
                        StatusIcon = "Pending";
                        IsFieldEnable = true;
                        StatusMargin = new Thickness(0, 10, 15, 0);
                    }
                    // The saved state becomes the new baseline, so leaving the screen no longer
                    // asks to discard changes.
                    IsPTOEdit = false;
                    // Only a role that names employee and neither admin nor manager gets the
                    // submitted message. Its callback tells listeners of GOBackNotificationFromPTO
                    // to go to "Dashboard" and then closes this modal. The text is passed in
                    // ShowMessage's title position, with an empty message.
                    if (currentrole.Contains(UserRoles.Employee.ToString().ToLower()) &&
                        !currentrole.Contains(UserRoles.Admin.ToString().ToLower()) &&
                        !currentrole.Contains(UserRoles.Manager.ToString().ToLower()))
                    {
                        await ShowMessage("", "PTO has been submitted for review", "Ok",
                            async () =>
                            {
                                MessagingCenter.Send<PtoEditViewModel, string>(this, "GOBackNotificationFromPTO", "Dashboard");
                                await Application.Current.MainPage.Navigation.PopModalAsync();
                            });
                    }
                    // After half a second, IsPTOEdit is cleared once more.
                    await Task.Delay(500);
                    IsPTOEdit = false;
                }
        }

        /// <summary>
        /// To Open popup with the given message
        /// </summary>
        /// <param name="message">Message to the displayed</param>
        /// <param name="title">Title to be shown on message</param>
        /// <param name="buttonText">Button text to be displayed on message instead of close</param>
        /// <param name="afterHideCallback">callback called after hide</param>
        /// <returns></returns>
        public async Task ShowMessage(string message, string title, string buttonText, Action afterHideCallback)
        {
            // Title and message are passed to DisplayAlert in the reverse of the order in which
            // the parameters are listed.
            await Application.Current.MainPage.DisplayAlert(title, message, buttonText);

            // The callback runs after the alert closes. An async lambda passed as an Action is not
            // awaited, so ShowMessage returns before the callback's work is done.
            afterHideCallback?.Invoke();
        }

        /// <summary>
        /// To update details with given HoursPerDay.
        /// </summary>
        /// <param name="Hours"></param>
        public void UpdateDetailsWithHoursPerDay(string Hours)
        {

            // Null or empty text leaves the rows unchanged. Otherwise every row gets the same
            // hours string; for example, "7.5" on three rows sets each to "7.5". ReplaceRange with
            // the same objects then refreshes the list.
            if (PTOrequestdetail != null && Hours != null && Hours.Length > 0)
            {
                var list = PTOrequestdetail.Select
                (c =>
                {
                    c.HoursPerDay = Hours;
                    return c;
                }).ToList();

                PTOrequestdetail.ReplaceRange(list);
            }
        }
        #endregion


    }
}
