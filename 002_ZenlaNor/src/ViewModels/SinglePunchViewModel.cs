/*
 * Shows one employee's punch state and lets the user punch them in or out at a chosen time from a
 * modal page. Initialize fetches the status for the employee given to the constructor and fills
 * the date, time, status, color and icon; when the employee is IN it also records the punch-in
 * time. DoPunch reads PunchedIn and Time and sends a punch-out or punch-in request. On success it
 * goes through BackCommandAssetCommand, which runs the caller's done action and then pops the
 * modal page. PunchedIn stays null until Initialize gets a response, so until then DoPunch does
 * nothing and the button reads "Punch...".
 */
using System;
using System.Threading.Tasks;
using ZenlaNor.Enums;
using ZenlaNor.Helpers;
using ZenlaNor.Interfaces.Entities;
using ZenlaNor.Models.Entities;
using Xamarin.Forms;

namespace ZenlaNor.ViewModels
{
    public class SinglePunchViewModel : BaseViewModel
    {
        #region Commands Declarations        
        private Command _backCommand;
        private Command _punchCommand;
        #endregion Commands Declarations


        #region Commands Definition
        /// <summary> 
        /// Get the back button instance.
        /// </summary> 
        public Command BackCommand
        {
            get
            {
                // The command is created on first access and cached, so later reads return the
                // same instance.
                return _backCommand ?? (_backCommand = new Command(async () => await BackCommandAssetCommand()));
            }
        }
        /// <summary> 
        /// Get the punch button instance.
        /// </summary> 
        public Command PunchCommand
        {
            get
            {
                return _punchCommand ?? (_punchCommand = new Command(async () => await DoPunch()));
            }
        }
        #endregion Commands Definition


        #region Public Props
        private string _employeeName;
        public string EmployeeName
        {
            get { return _employeeName; }
            set
            {
                if (_employeeName != value)
                {
                    _employeeName = value;
                    OnPropertyChanged(nameof(this.EmployeeName));
                }
            }
        }
        private bool _showLabel = true;
        public bool ShowLabel
        {
            get { return _showLabel; }
            set
            {
                if (_showLabel != value)
                {
                    _showLabel = value;
                    OnPropertyChanged(nameof(this.ShowLabel));
                }
            }
        }
        private string _labelText = "Loading...";
        public string LabelText
        {
            get { return _labelText; }
            set
            {
                if (_labelText != value)
                {
                    _labelText = value;
                    OnPropertyChanged(nameof(this.LabelText));
                }
            }
        }
        private string _date;
        public string Date
        {
            get { return _date; }
            set
            {
                if (_date != value)
                {
                    _date = value;
                    OnPropertyChanged(nameof(this.Date));
                }
            }
        }
        public DateTime? _time;
        public DateTime? Time
        {
            get { return _time; }
            set
            {
                if (_time != value)
                {
                    _time = value;
                    OnPropertyChanged(nameof(this.Time));
                }
            }
        }
        public bool? _punchedIn;
        public bool? PunchedIn
        {
            get { return _punchedIn; }
            set
            {
                if (_punchedIn != value)
                {
                    _punchedIn = value;
                    OnPropertyChanged(nameof(this.PunchedIn));
                    // PunchButtonText is computed from PunchedIn, so bindings to it have to be
                    // told to re-read whenever PunchedIn changes.
                    OnPropertyChanged(nameof(this.PunchButtonText));
                }
            }
        }
        public bool _punchButtonEnabled;
        public bool PunchButtonEnabled
        {
            get { return _punchButtonEnabled; }
            set
            {
                if (_punchButtonEnabled != value)
                {
                    _punchButtonEnabled = value;
                    OnPropertyChanged(nameof(this.PunchButtonEnabled));
                }
            }
        }
        public string PunchButtonText
        {
            // There are three cases: true gives "Punch Out", false gives "Punch In", and null (no
            // status loaded yet) gives "Punch...".
            get { return PunchedIn == true ? "Punch Out" : PunchedIn == false ? "Punch In" : "Punch..."; }
        }
        private string _punchStatus;
        public string PunchStatus
        {
            get { return _punchStatus; }
            set
            {
                if (_punchStatus != value)
                {
                    _punchStatus = value;
                    OnPropertyChanged(nameof(this.PunchStatus));
                }
            }
        }
        private string _punchIcon;
        public string PunchIcon
        {
            get { return _punchIcon; }
            set
            {
                if (_punchIcon != value)
                {
                    _punchIcon = value;
                    OnPropertyChanged(nameof(this.PunchIcon));
                }
            }
        }
        private Color _punchColor;
        public Color PunchColor
        {
            get { return _punchColor; }
            set
            {
                if (_punchColor != value)
                {
                    _punchColor = value;
                    OnPropertyChanged(nameof(this.PunchColor));
                }
            }
        }
        #endregion Public Props


        #region Private Props
        /// <summary>
        /// This is the server's punch-in time, set only when the status is IN and that time
        /// converts to a date. DoPunch uses it as a lower bound for the time it sends.
        /// </summary>
        private DateTime? _startTimeValidation;

        private readonly WhosInItem _employee;
        private readonly Action _doneAction;
        #endregion Private Props


        #region Services
        private readonly IPunch _punchService;
        #endregion Services


        #region Constructor
        /// <summary>
        /// employee must not be null, because its name is read at once. doneAction is optional and
        /// runs just before the modal page is popped.
        /// </summary>
        public SinglePunchViewModel(WhosInItem employee, Action doneAction = null) : base(null)
        {
            //Services
            _punchService = DependencyService.Get<IPunch>();

            //Set values
            _doneAction = doneAction;
            _employee = employee;
            EmployeeName = _employee.EmployeeName;
        }
        #endregion Constructor


        #region Init
        /// <summary>
        /// When the employee ID is empty, nothing is fetched and the "Loading..." label stays. A
        /// null response shows an error label and leaves PunchedIn null, so the punch button does
        /// nothing.
        /// </summary>
        protected override async Task Initialize()
        {
            // The account PID and key come from the first stored auth entry; DoPunch reads them
            // the same way.
            long apid = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
            string fldAccountKey = SettingHelper.AccountAuthData[0].fldAccountKey;
            var empid = _employee.EmployeeID;

            if (!string.IsNullOrEmpty(empid))
            {
                // The employee ID is converted with 0 passed as the default value.
                var resp = await _punchService.GetPunchStatusAsync(apid, fldAccountKey, empid.ToInt64(0), false);

                if (resp != null)
                {
                    var dt = resp.EmployeeLocalTimeUnRounded.ToDateTime(DateTime.MinValue);
                    // DateTime.MinValue is the fallback passed to ToDateTime, so a MinValue result
                    // is treated as no time and replaced by the device clock.
                    if (dt == DateTime.MinValue) dt = DateTime.Now;

                    Date = dt.ToString("M/d/yyyy");
                    Time = dt;
                    // Any status other than OUT counts as punched in, so the button then offers
                    // Punch Out.
                    PunchedIn = resp.Punchstatus != PunchStatusType.OUT.ToString();
                    PunchButtonEnabled = true;
                    PunchStatus = resp.Punchstatus;
                    PunchColor = CommonData.GetPunchColor(resp.Punchstatus);
                    PunchIcon = CommonData.GetPunchIcon(resp.Punchstatus);

                    //Validation
                    if (resp.Punchstatus == PunchStatusType.IN.ToString())
                    {
                        var st = resp.EmployeePunchInTime.ToDateTime(DateTime.MinValue);
                        if (st != DateTime.MinValue)
                        {
                            _startTimeValidation = st;
                        }
                    }

                    // The label is hidden once a response has filled the fields.
                    LabelText = "";
                    ShowLabel = false;
                }
                else
                {
                    LabelText = "An error occurred.";
                    ShowLabel = true;
                }
            }
        }
        #endregion Init


        #region Private Methods
        private async Task DoPunch()
        {
            // A null PunchedIn means no status has loaded, so the tap is ignored.
            if (PunchedIn != null)
            {
                if (Time == null)
                {
                    await Application.Current.MainPage.DisplayAlert("", "Enter a valid end time.", "Ok");
                    return;
                }

                // Only the time of day is sent. For example, 9:05 PM becomes "09:05 PM" and the
                // date part is dropped.
                string punchTime = Time.Value.ToString("hh:mm tt");
                if (_startTimeValidation != null)
                {
                    // The full date and time are compared, so a punch-in from an earlier day at
                    // 10:00 PM does not win over a chosen 9:00 AM.
                    if (_startTimeValidation.Value > Time.Value)
                    {
                        // If the employee punched in at 2:30 PM and 1:00 PM is chosen on the same
                        // day, "02:30 PM" is sent instead.
                        punchTime = _startTimeValidation.Value.ToString("hh:mm tt");
                    }
                }

                // The button is disabled while the request runs. The finally block re-enables it
                // on every exit, including the return inside catch.
                PunchButtonEnabled = false;
                IsLoading = true;
                try
                {
                    int origin = 3;
                    // iOS sends origin 2; every other platform sends 3.
                    if (Device.RuntimePlatform == "iOS") origin = 2;

                    long apid = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
                    string fldAccountKey = SettingHelper.AccountAuthData[0].fldAccountKey;
                    long empid = _employee.EmployeeID.ToInt64(0);

                    PunchResponse resp = null;

                    // PunchedIn true sends a punch-out and false sends a punch-in; null was
                    // excluded above.
                    if (PunchedIn == true)
                    {
                        // Empty strings and zeros fill the remaining parameters. Only the account,
                        // employee, origin and punch time carry values.
                        resp = await _punchService.PunchOutAsync(apid, fldAccountKey, empid, "", "", "", 0, 0, 0, origin, punchTime);
                    }
                    else
                    {
                        resp = await _punchService.PunchInAsync(apid, fldAccountKey, empid, "", "", "", 0, 0, 0, origin, 0, 0, 0, punchTime);
                    }

                    // The loading state is cleared before any alert is shown.
                    IsLoading = false;

                    if (resp != null)
                    {
                        // A server error message is shown and the page stays open, so the user can
                        // try again.
                        if (!string.IsNullOrEmpty(resp.ErrorMessage))
                        {
                            await Application.Current.MainPage.DisplayAlert("Error", resp.ErrorMessage, "Ok");
                        }
                        else
                        {
                            // Success closes the page through the back path, so the caller's done
                            // action runs.
                            await BackCommandAssetCommand();
                        }
                    }
                    else
                    {
                        await Application.Current.MainPage.DisplayAlert("Error", "An error occurred.", "Ok");
                    }
                }
                catch (Exception ex)
                {
                    // The exception is reported to App Center Crashes before the generic alert.
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                    await Application.Current.MainPage.DisplayAlert("Error", "An error occurred.", "Ok");
                    return;
                }
                finally
                {
                    IsLoading = false;
                    PunchButtonEnabled = true;
                }
            }
        }

        /// <summary>
        /// The done action is an Action, so it is invoked and not awaited before the modal page is
        /// popped. The method always returns true.
        /// </summary>
        public override async Task<bool> BackCommandAssetCommand()
        {
            _doneAction?.Invoke();
            await Application.Current.MainPage.Navigation.PopModalAsync(true);
            return true;
        }
        #endregion Private Methods
    }
}
