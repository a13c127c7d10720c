/*
 * Loads and shows the list of employees with their punch status, and opens either a
 * single-employee punch page or a map. GetWhosInData fetches the list for the signed-in manager
 * ID, or with manager ID 0 when the role names an admin. It then replaces ListData and sets the
 * status label and the prior-day notice. OnListViewItemSelected opens a SinglePunchViewModel for
 * the tapped employee and passes it a callback that reloads this list when that page closes.
 * RefreshPage just reruns the load.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using ZenlaNor.Enums;
using ZenlaNor.Helpers;
using ZenlaNor.Models.Entities;
using ZenlaNor.Interfaces.Entities;
using Xamarin.Forms;
using Syncfusion.ListView.XForms;
using ZenlaNor.Views;

namespace ZenlaNor.ViewModels
{
    public class WhosInViewModel : BaseViewModel
    {
        #region Commands Declarations        
        private Command _backCommand;
        private Command _viewMapCommand;
        #endregion Commands Declarations


        #region Commands Definition
        /// <summary> 
        /// Get the back button instance.
        /// </summary> 
        public Command BackCommand
        {
            get
            {
                return _backCommand ?? (_backCommand = new Command(async () => await BackCommandAssetCommand()));
            }
        }
        /// <summary> 
        /// Get the map button instance.
        /// </summary> 
        public Command ViewMapCommand
        {
            get
            {
                return _viewMapCommand ?? (_viewMapCommand = new Command(async () => await ViewMap()));
            }
        }
        #endregion Commands Definition


        #region Public Props
        private ObservableCollection<WhosInItem> _listData;
        public ObservableCollection<WhosInItem> ListData
        {
            get
            {
                return _listData;
            }
            set
            {
                if (_listData != value)
                {
                    _listData = value;
                    OnPropertyChanged(nameof(ListData));
                }
            }
        }

        private WhosInItem _selectedItem;
        public WhosInItem SelectedItem
        {
            get
            {
                return _selectedItem;
            }
            set
            {
                if (_selectedItem != value)
                {
                    _selectedItem = value;
                    OnPropertyChanged(nameof(SelectedItem));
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

        private bool _isNavBarVisible;
        public bool IsNavBarVisible
        {
            get { return _isNavBarVisible; }
            set
            {
                if (_isNavBarVisible != value)
                {
                    _isNavBarVisible = value;
                    OnPropertyChanged(nameof(this.IsNavBarVisible));
                }
            }
        }
        private bool _isINPRIORDAYLabelVisible;
        public bool IsINPRIORDAYLabelVisible
        {
            get { return _isINPRIORDAYLabelVisible; }
            set
            {
                if (_isINPRIORDAYLabelVisible != value)
                {
                    _isINPRIORDAYLabelVisible = value;
                    OnPropertyChanged(nameof(this.IsINPRIORDAYLabelVisible));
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
        #endregion Public Props


        #region Services
        private readonly IPunch _punchService;
        #endregion Services

        #region Constructor
        public WhosInViewModel(bool isMainTabItem = false) : base(null)
        {
            // When the view is used as a main tab item, its own navigation bar is hidden.
            this.IsNavBarVisible = !isMainTabItem;
            _punchService = DependencyService.Get<IPunch>();
        }
        #endregion Constructor
        
        #region Public Methods
        public async Task RefreshPage()
        {
            await GetWhosInData();
        }

        /// <summary>
        /// Each call first resets the label to "Loading..." so it shows while the request runs.
        /// </summary>
        public async Task GetWhosInData()
        {
            this.LabelText = "Loading...";
            this.ShowLabel = true;
            long apid = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
            string fldAccountKey = SettingHelper.AccountAuthData[0].fldAccountKey;
            long managerid = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldManagerPID);
            // The role string must contain the lower-case name of UserRoles.Admin; that check is
            // case-sensitive.
            if (SettingHelper.AccountAuthData[0].UserRole.Contains(UserRoles.Admin.ToString().ToLower()))
            {
                //ADMIN CAN VIEW ALL EMPLOYEES
                managerid = 0;
            }

            var resp = await _punchService.GetWhosInList(apid, fldAccountKey, managerid);
            
            if (resp != null)
            {
                // Each load replaces the whole collection rather than updating items, and
                // SelectedItem is left as it was.
                this.ListData = new ObservableCollection<WhosInItem>(resp);
                // An empty list shows "No employees found.", while any items hide the label.
                if (resp.Count == 0)
                {
                    this.LabelText = "No employees found.";
                    this.ShowLabel = true;
                }
                else
                {
                    this.LabelText = "";
                    this.ShowLabel = false;
                }

                // The notice shows when at least one employee's status equals "inpriorday",
                // ignoring case.
                IsINPRIORDAYLabelVisible = (resp.Any(punch =>
                {
                    if (punch.PunchStatus.ToLower() == "inpriorday")
                        return true;
                    return false;
                }));
            }
            else
            {
                // A null response shows an error and keeps the ListData from the previous load.
                this.LabelText = "An error occurred.";
                this.ShowLabel = true;
            }
        }
                
        public async Task ViewMap()
        {
            // When offline, a connection alert is shown and no page is pushed.
            if (!(App.IsConnected))
            {
                await App.ShowNetworkConnectionAlert();
                return;
            }
            try
            {
                await App.PushModalPageAsync(new PunchMapScreenPage(), new PunchMapViewModel(null, null, false, true));
            }
            catch (Exception ex)
            {
                // Failures while opening the map are reported to App Center Crashes and shown as a
                // retry message.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                await Application.Current.MainPage.DisplayAlert("", "There was a problem loading the map. Please try again later.", "Ok");
            }
        }

        /// <summary>
        /// This flag is true while a punch page is being pushed.
        /// </summary>
        private bool _navigating;

        /// <summary>
        /// The flag is set before the push and cleared after it completes, so taps during the push
        /// are ignored. item must be a WhosInItem, or the cast throws. The callback reloads the
        /// list when the punch page runs its done action, and that reload is not awaited.
        /// </summary>
        public async Task OnListViewItemSelected(object item)
        {
            if (!_navigating)
            {
                _navigating = true;
                await App.PushModalPageAsync(new SinglePunchPage(), new SinglePunchViewModel((WhosInItem)item, async () => await GetWhosInData()));
                _navigating = false;
            }
        }
        #endregion Public Methods
    }
}
