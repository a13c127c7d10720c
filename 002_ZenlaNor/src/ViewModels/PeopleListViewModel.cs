using ZenlaNor.Helpers;
using ZenlaNor.Views;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace ZenlaNor.ViewModels
{
    /// <summary>
    /// What the administrator and manager lists share: the load, the search by name and opening the
    /// settings screen for adding or editing. Each role gives its service call and settings screen,
    /// and shows the list and the selection under its own names (AdministratorList,
    /// AdministratorSelectedItem...).
    /// </summary>
    /// <typeparam name="TPerson">A listed person (Administrator...).</typeparam>
    /// <typeparam name="TResult">What the service returns for the whole list (Administrators...).</typeparam>
    public abstract class PeopleListViewModel<TPerson, TResult> : BaseViewModel where TPerson : class where TResult : class
    {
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

        public List<TPerson> StoreEmployees = new List<TPerson>();

        #region 'Properties'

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

        /// <summary>
        /// The shown list (AdministratorList...).
        /// </summary>
        protected abstract List<TPerson> People { get; set; }
        #endregion

        #region Role
        /// <summary>
        /// Reads the whole list from the role's service; null when the call failed.
        /// </summary>
        protected abstract Task<TResult> GetAllPeopleAsync(long userId, string accountkey);

        /// <summary>
        /// The people in what <see cref="GetAllPeopleAsync"/> returned.
        /// </summary>
        protected abstract List<TPerson> ListOf(TResult result);

        /// <summary>
        /// The name the search matches (AdministratorName...).
        /// </summary>
        protected abstract string NameOf(TPerson person);

        /// <summary>
        /// Opens the settings screen for the person, or for a new one when it is null.
        /// </summary>
        protected abstract void PushSettingsPage(TPerson person);
        #endregion

        #region CTOR
        protected PeopleListViewModel()
        {
            IsLoading = false;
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
                // Passing null opens the settings screen in add mode; a selected person
                // opens it for editing.
                PushSettingsPage(null);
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
        protected async Task LoadPeopleAsync()
        {
            if (App.IsConnected)
            {
                await GetPeopleAsync();
            }
            else
            {
                await App.ShowNetworkConnectionAlert();
            }
        }
        private async Task GetPeopleAsync()
        {
            // Assumes AccountAuthData has at least one entry. The account ID is converted to long
            // before being sent with the account key.
            var userId = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
            var accountkey = SettingHelper.AccountAuthData[0].fldAccountKey;
            IsLoading = true;
            var result = await GetAllPeopleAsync(userId, accountkey);
            IsLoading = false;
            // A null result keeps the previously loaded lists, so the screen shows stale data
            // rather than clearing.
            if (result != null)
            {
                People = ListOf(result);
                // Both names point at the same list instance. Filtering always reads
                // StoreEmployees and assigns a new list, so the full set is never reduced by a
                // search.
                StoreEmployees = ListOf(result);
            }
        }
        public void TextChangedAction(string textSearch)
        {
            IsLoading = true;
            if (string.IsNullOrEmpty(textSearch)) { 
            // Not awaited, so an empty box triggers a reload from the server while this method
            // continues and clears IsLoading at once.
            LoadPeopleAsync(); }
            else
            {
                if (textSearch.Length <= 0)
                {
                    LoadPeopleAsync();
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
            List<TPerson> jobs = new List<TPerson>();
            Task.Run(() =>
            {
                foreach (var item in StoreEmployees)
                {
                    // The match is case-insensitive on any part of the name, so "ann" matches
                    // "Joanne".
                    if (NameOf(item).ToLower().Contains(textStr.ToLower()))
                    {
                        jobs.Add(item);
                    }
                }
                // The list is rebuilt on a pool thread and assigned from there, so the property
                // change is raised off the UI thread. Each keystroke starts its own task, and the
                // last one to finish decides what is shown.
                People = new List<TPerson>(jobs);
            });
        }
        protected void ListviewItemSelected(TPerson value)
        {
            if (value != null)
            {
                PushSettingsPage(value);
            }
        }

    }
}
