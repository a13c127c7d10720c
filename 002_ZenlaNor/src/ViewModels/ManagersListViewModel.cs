using ZenlaNor.Helpers;
using ZenlaNor.Interfaces;
using ZenlaNor.Models.Entities;
using ZenlaNor.Views;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace ZenlaNor.ViewModels
{
    public class ManagersListViewModel : BaseViewModel
    {
        #region private variables
        private readonly IManager _managerService;
        #endregion


        #region Commands
        public ICommand EntryChanged { get; set; }

        private Command _backCommand;
        public Command BackCommand
        {
            get
            {
                return _backCommand ?? (_backCommand = new Command(async () =>
                {
                    await BackCommandAssetCommand();
                }));
            }
        }
        private Command _addCommand;
        public Command AddCommand
        {
            get
            {
                return _addCommand ?? (_addCommand = new Command(async () =>
                {
                    await AddCommandAssetCommand();
                }));
            }
        }
        #endregion

        public List<Manager> StoreEmployees = new List<Manager>();

        #region 'Properties'

        private List<Manager> _managerList;
        public List<Manager> ManagerList
        {
            get
            {
                return _managerList;
            }
            set
            {
                _managerList = value;
                OnPropertyChanged("ManagerList");
            }
        }

        private bool _noData;

        public bool NoData
        {
            get
            {
                return _noData;
            }
            set
            {
                _noData = value;
                OnPropertyChanged("NoData");
            }
        }
        #endregion

        #region Selection Changed
        private Manager _managerSelectedItem;
        public Manager ManagerSelectedItem
        {
            get
            {
                return _managerSelectedItem;
            }

            set
            {
                _managerSelectedItem = value;
                // A null value, including the one echoed back by the binding after the reset
                // below, opens nothing.
                ManagerListviewItemSelected(value);
                // Cleared after the push so the bound list shows no lasting selection, and so
                // tapping the same row again arrives as a new value and reopens the settings
                // screen.
                _managerSelectedItem = null;
                OnPropertyChanged("ManagerSelectedItem");
            }
        }
        #endregion

        #region CTOR
        public ManagersListViewModel()
        {
            IsLoading = false;
            _managerService = DependencyService.Get<IManager>();
            EntryChanged = new Command<string>(TextChangedAction);
        }
        #endregion


        #region Command Actions
        private async Task AddCommandAssetCommand()
        {
            if (!App.IsConnected)
            {
                await App.ShowNetworkConnectionAlert();
                return;
            }
            try
            {
                // Passing null opens the settings screen in add mode; a selected manager
                // opens it for editing.
                App.PushModalPage(new ManagerSettingPage(), new ManagerSettingViewModel(null, null), true, true);
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                IsLoading = false;
                // Depending on the user's answer to the crash alert, either the top modal page is
                // closed or the contact screen is opened.
                if (await App.ShowCrashAlert()) await App.Current.MainPage.Navigation.PopModalAsync();
                else App.PushModalPage(new ContactUsPage(), new ContactUsViewModel(), true, true);
            }
            finally
            {
                IsLoading = false;
            }
        }
        #endregion
        public async Task LoadManagersAsync()
        {
            if (App.IsConnected)
            {
                await GetManagersAsync();
            }
            else
            {
                await App.ShowNetworkConnectionAlert();
            }
        }
        private async Task GetManagersAsync()
        {
            // Assumes AccountAuthData has at least one entry. The account ID is converted to long
            // before being sent with the account key.
            var userId = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
            var accountkey = SettingHelper.AccountAuthData[0].fldAccountKey;
            IsLoading = true;
            var result = await _managerService.GetAllManagersAsync(userId, accountkey);
            IsLoading = false;
            // A null result keeps the previously loaded lists, so the screen shows stale data
            // rather than clearing.
            if (result != null)
            {
                ManagerList = result.ManagerList;
                // Both names point at the same list instance. Filtering always reads
                // StoreEmployees and assigns a new list, so the full set is never reduced by a
                // search.
                StoreEmployees = result.ManagerList;
            }
        }
        public void TextChangedAction(string textSearch)
        {
            IsLoading = true;
            if (string.IsNullOrEmpty(textSearch)) { 
            // Not awaited, so an empty box triggers a reload from the server while this method
            // continues and clears IsLoading at once.
            LoadManagersAsync(); }
            else
            {
                if (textSearch.Length <= 0)
                {
                    LoadManagersAsync();
                }
                else
                {
                    FilterCollection(textSearch);
                }
            }
            IsLoading = false;
        }
        private void FilterCollection(string textStr)
        {
            List<Manager> jobs = new List<Manager>();
            Task.Run(() =>
            {
                foreach (var item in StoreEmployees)
                {
                    // The match is case-insensitive on any part of the name, so "ann" matches
                    // "Joanne".
                    if (item.ManagerName.ToLower().Contains(textStr.ToLower()))
                    {
                        jobs.Add(item);
                    }
                }
                // The list is rebuilt on a pool thread and assigned from there, so the property
                // change is raised off the UI thread. Each keystroke starts its own task, and the
                // last one to finish decides what is shown.
                ManagerList = new List<Manager>(jobs);
            });
        }
        private void ManagerListviewItemSelected(Manager value)
        {
            if (value != null)
            {
                App.PushModalPage(new ManagerSettingPage(), new ManagerSettingViewModel(value, value.ManagerID), true, true);
            }
        }

    }
}
