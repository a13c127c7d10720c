/*
 * Drives the punch map screen without drawing it. Loading a location set only publishes the
 * employee, the date and the IsFromPunchMap flag on MessagingCenter under "EmplyeePunchMap";
 * whatever subscribes to that message does the rest. The last employee and date sent are kept so
 * RefreshPage can resend them and the filter modal opens with them. A _filterOpen flag stops the
 * filter from being pushed twice until FilterClosed resets it, and IsLoading is cleared on fixed
 * timing, not by the subscriber.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using ZenlaNor.Helpers;
using ZenlaNor.Models.Entities;
using ZenlaNor.Views;
using ZenlaNor.Views.Custom;
using Xamarin.Forms;

namespace ZenlaNor.ViewModels
{
    public class PunchMapViewModel : BaseViewModel
    {
        private Command _backCommand;
        private Command _filterCommand;
        private Command _showMyLocationCommand;
        private bool _showFilterButton = false;

        public Command BackCommand =>
            _backCommand ?? (_backCommand = new Command(async () => { await BackCommandAssetCommand(); }));

        /// <summary>
        /// Clears the static PunchMapScreenPage.ContinueTimer flag so it is already false when the
        /// base back navigation runs.
        /// </summary>
        public override Task<bool> BackCommandAssetCommand()
        {
            PunchMapScreenPage.ContinueTimer = false;
            return base.BackCommandAssetCommand();

        }

        public Command ShowMyLocationCommand =>
            _showMyLocationCommand ?? (_showMyLocationCommand = new Command(async()=> { 
                await ShowMyLocationCommandAssetCommand(); 
            }));

        /// <summary>
        /// Always opens the filter with isFromDashboardTabItem false. Hosts that show the map
        /// inside a dashboard tab must call FilterCommandAssetCommand(true) themselves, so that on
        /// close the filter looks for the map inside the dashboard.
        /// </summary>
        public Command FilterCommand =>
            _filterCommand ?? (_filterCommand = new Command(async () => { await FilterCommandAssetCommand(false); }));

        public bool ShowFilterButton
        {
            get => _showFilterButton;
            set
            {
                _showFilterButton = value;
                OnPropertyChanged(nameof(ShowFilterButton));
            }
        }

        private List<PunchsList> _punchMapList;
        public List<PunchsList> PunchMapList
        {
            get => _punchMapList;
            set
            {
                _punchMapList = value;
                OnPropertyChanged(nameof(PunchMapList));
            }
        }
        private List<PunchMap> _locationList;
        public List<PunchMap> LocationList
        {
            get => _locationList;
            set
            {
                _locationList = value;
                OnPropertyChanged(nameof(LocationList));
            }
        }
        private string _currantGPSAccuracy;
        public string CurrantGPSAccuracy
        {
            get => _currantGPSAccuracy;
            set
            {
                _currantGPSAccuracy = value;
                OnPropertyChanged(nameof(CurrantGPSAccuracy));
            }
        }
        private string _latLong;
        public string LatLong
        {
            get => _latLong;
            set
            {
                _latLong = value;
                OnPropertyChanged(nameof(LatLong));
            }
        }
        private bool _showButtonDisplay;
        public bool ShowButtonDisplay
        {
            get => _showButtonDisplay;
            set
            {
                _showButtonDisplay = value;
                OnPropertyChanged(nameof(ShowButtonDisplay));
            }
        }
        private bool _latLongDisplay;
        public bool LatLongDisplay
        {
            get => _latLongDisplay;
            set
            {
                _latLongDisplay = value;
                OnPropertyChanged(nameof(LatLongDisplay));
            }
        }
        private bool _isNavBarVisible;
        public bool IsNavBarVisible
        {
            get => _isNavBarVisible;
            set
            {
                _isNavBarVisible = value;
                OnPropertyChanged(nameof(IsNavBarVisible));
            }
        }

        /// <summary>
        /// isMainTabItem hides the nav bar. The load is started without being awaited, so when
        /// online IsLoading stays true until GetLocationAsync's fixed delay ends.
        /// </summary>
        public PunchMapViewModel(string empID = null, string filterDate = null, bool isMainTabItem = false, bool showFilterButton = true)
        {
            IsNavBarVisible = !isMainTabItem;
            IsLoading = true;
            CurrantGPSAccuracy = "";
            LatLong = "";
            ShowButtonDisplay = true;
            LatLongDisplay = false;
            ShowFilterButton = showFilterButton;
            LoadLocationAsync(empID, filterDate);
        }

        public async Task RefreshPage()
        {
            await LoadLocationAsync(SelectedEmpId, SelectedStartEndDate);
        }

        /// <summary>
        /// Stores the selection only when online. After an offline attempt, RefreshPage and the
        /// filter keep the last values that were actually sent.
        /// </summary>
        public async Task LoadLocationAsync(string empID, string startenddate)
        {
            if (App.IsConnected)
            {
                SelectedEmpId = empID;
                SelectedStartEndDate = startenddate;
                await GetLocationAsync(empID, startenddate);
            }
            else
            {
                IsLoading = false;
                await App.ShowNetworkConnectionAlert();
            }
        }

        string _selectedEmpId;
        public string SelectedEmpId
        {
            get { return _selectedEmpId; }
            set { _selectedEmpId = value; }
        }

        string _selectedStartEndDate;
        public string SelectedStartEndDate
        {
            get { return _selectedStartEndDate; }
            set { _selectedStartEndDate = value; }
        }

        /// <summary>
        /// MessagingCenter.Send runs subscribers synchronously, so an exception they throw surfaces
        /// here and is discarded. IsLoading is cleared only after a fixed 5000 ms wait, whether the
        /// subscriber finished sooner or failed.
        /// </summary>
        private async Task GetLocationAsync(string employeeid, string startenddates)
        {
            try
            {
                var param = new EmployeePunchMapRefreshParameters
                {
                    EmployeeId = employeeid,
                    IsFromPunchMap = true,
                    StartEndDates = startenddates
                };

                // The message key must match the subscriber's key character for character,
                // spelling included.
                MessagingCenter.Send(this, "EmplyeePunchMap", param);
            }
            catch
            {

            }
            finally
            {
                await Task.Delay(5000);
                IsLoading = false;
            }
        }

        /// <summary>
        /// Publishes "NotifyMsgLocation" only when Location.CheckAvailable(true, true) returns
        /// true. Because Send runs the subscribers before returning, IsLoading is true only while
        /// they handle the message. The finally block clears it even when the check fails or
        /// throws.
        /// </summary>
        private async Task ShowMyLocationCommandAssetCommand()
        {

            try
            {
                if (await Location.CheckAvailable(true, true))
                {
                    IsLoading = true;
                    MessagingCenter.Send(this, "NotifyMsgLocation", "From PunchMapViewModel");
            }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                var response = await App.ShowCrashAlert();
                if (response)
                    await App.Current.MainPage.Navigation.PopModalAsync();
                else
                    App.PushModalPage(new ContactUsPage(), new ContactUsViewModel());
            }
            finally
            {
                IsLoading = false;
            }
        }

        private bool _filterOpen = false;

        /// <summary>
        /// Must be called when the filter modal closes; until then FilterCommandAssetCommand
        /// ignores every request.
        /// </summary>
        public void FilterClosed()
        {
            _filterOpen = false;
        }

        /// <summary>
        /// The flag is set before the push and reset in the catch, so a failed push does not block
        /// later opens. The filter receives the last employee and date sent to the map.
        /// </summary>
        public async Task FilterCommandAssetCommand(bool isFromDashboardTabItem)
        {

            try
            {
                if (!_filterOpen)
                {
                    _filterOpen = true;
                    App.PushModalPage(new PunchMapFilterPage(), new PunchMapFilterViewModel(SelectedEmpId, SelectedStartEndDate,isFromDashboardTabItem));
                }
            }
            catch (Exception ex)
            {
                _filterOpen = false;
                Crashes.TrackError(ex);
                var response = await App.ShowCrashAlert();
                if (response)
                    await App.Current.MainPage.Navigation.PopModalAsync();
                else
                    App.PushModalPage(new ContactUsPage(), new ContactUsViewModel());
            }
            finally
            {
                IsLoading = false;
            }
        }
    }
}
