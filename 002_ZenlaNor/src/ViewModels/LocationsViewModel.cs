/*
 * Backs the screen that lists punch locations and opens the add and edit page. GetLocationsAsync
 * loads the account's locations through the map service, refills LocationList in place and sizes
 * the scroll view to the number of rows. Picking a row writes LocationSelectedItem, whose setter
 * opens the edit page and then clears the selection. The add command opens the same page with a
 * null location.
 */
using ZenlaNor.Helpers;
using ZenlaNor.Interfaces;
using ZenlaNor.Models.Entities;
using ZenlaNor.Services.Entities;
using ZenlaNor.Views;

using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

using Xamarin.Forms;

namespace ZenlaNor.ViewModels
{
    public class LocationsViewModel : BaseViewModel
    {
        private readonly ZenlaNor.Interfaces.Entities.IPunchMap _mapService;

        /// <summary>
        /// Cleared and refilled rather than replaced, so views bound to this instance receive the
        /// changes.
        /// </summary>
        private ObservableCollection<PunchMap> _locationList = new ObservableCollection<PunchMap>();
        /// <summary>
        /// Initial height until the first successful load recomputes it.
        /// </summary>
        private double _scrollViewHeight = 200;
        private Command addLocationCommand;
        private Command _backCommand;

        public Command AddLocationCommand 
        {
            get
            {
                return addLocationCommand ?? (addLocationCommand = new Command(() => AddNewLocation()));
            }
        }

        public Command BackCommand
        {
            get
            {
                return _backCommand ?? (_backCommand = new Command(async () => await BackCommandAssetCommand()));
            }
        }




        public ObservableCollection<PunchMap> LocationList
        {
            get { return _locationList; } 
            set
            {
                _locationList = value;
                OnPropertyChanged("LocationList");
            }
        }

        public double ScrollViewHeight
        {
            get { return _scrollViewHeight; }
            set
            {
                _scrollViewHeight = value;
                OnPropertyChanged("ScrollViewHeight");
            }
        }

        private PunchMap _locationSelectedItem;
        /// <summary>
        /// The setter starts SelectLocation without awaiting it, then clears the field before
        /// raising the change. The view is therefore told there is no selection, and the same row
        /// can be tapped again.
        /// </summary>
        public PunchMap LocationSelectedItem
        {
            get { return _locationSelectedItem; }
            set
            {
                _locationSelectedItem = value;
                SelectLocation(value);
                _locationSelectedItem = null;
                OnPropertyChanged("LocationSelectedItem");
            }
        }

        public LocationsViewModel()
        {
            _mapService = DependencyService.Get<ZenlaNor.Interfaces.Entities.IPunchMap>();
        }


        #region -- Command Methods --
        public override async Task<bool> BackCommandAssetCommand()
        {
            await Application.Current.MainPage.Navigation.PopModalAsync();
            return true;
        }

        public void AddNewLocation()
        {
            App.PushModalPage(new LocationEditPage(null), null, true);
        }

        /// <summary>
        /// Requires a connection. A null location does nothing, and push failures go through the
        /// crash alert flow.
        /// </summary>
        public async Task SelectLocation(PunchMap location)
        {
            if (App.IsConnected == false)
            {
                await App.ShowNetworkConnectionAlert();
                return;
            }

            try
            {
                if (location != null)
                {
                    App.PushModalPage(new LocationEditPage(location), null, true);
                }
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                if (await App.ShowCrashAlert() == true)
                {
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                }
                else
                {
                    App.PushModalPage(new ContactUsPage(), new ContactUsViewModel(), true);
                }
            }
        }
        #endregion


        #region -- Public Helpers --
        public async Task GetLocationsAsync()
        {
            // Reads credentials outside the try, so AccountAuthData must hold at least one entry.
            long accountId = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
            string accountKey = SettingHelper.AccountAuthData[0].fldAccountKey;

            try
            {
                IsLoading = true;

                PunchMaps mapsResult = await _mapService.GetPunchLocation(accountId, accountKey);
                // A null result leaves the previous list and height unchanged.
                if (mapsResult != null)
                {
                    LocationList.Clear();
                    foreach (PunchMap punchMap in mapsResult.LocationList)
                    {
                        LocationList.Add(punchMap);
                    }

                    // For example, three locations give 3 * 50 + 50 = 200, and an empty list gives
                    // 50.
                    ScrollViewHeight = (LocationList.Count * 50) + 50;
                }
            }
            catch (Exception ex)
            {
                // Errors are only reported, with no alert. IsLoading is still cleared in finally.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
            finally
            {
                IsLoading = false;
            }
        }
        #endregion
    }
}
