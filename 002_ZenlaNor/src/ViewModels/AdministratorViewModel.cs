/*
 * Adapts a generic people-list view model to administrators. The base class's LoadPeopleAsync
 * drives loading, and this class supplies the parts it overrides: the service call that fetches
 * all administrators, how to pull the list out of the result, each person's display name, and
 * which settings page to open. The bound list and selection properties raise change notifications
 * for the view.
 */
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
    public class AdministratorViewModel : PeopleListViewModel<Administrator, Administrators>
    {
        #region private variables
        private readonly IAdministrator _administratorService;
        #endregion

        #region 'Properties'

        private List<Administrator> _administratorList;
        public List<Administrator> AdministratorList
        {
            get
            {
                return _administratorList;
            }
            set
            {
                _administratorList = value;
                OnPropertyChanged("AdministratorList");
            }
        }

        /// <summary>
        /// Routes the base class's list through AdministratorList, so any assignment the base makes
        /// also raises the AdministratorList change notification.
        /// </summary>
        protected override List<Administrator> People
        {
            get { return AdministratorList; }
            set { AdministratorList = value; }
        }
        #endregion

        #region Selection Changed
        private Administrator _administratorSelectedItem;
        public Administrator AdministratorSelectedItem
        {
            get
            {
                return _administratorSelectedItem;
            }

            // Hands the chosen item to ListviewItemSelected, then clears the field and notifies,
            // so the bound view reads null and shows no lingering selection after each pick.
            set
            {
                _administratorSelectedItem = value;
                ListviewItemSelected(value);
                _administratorSelectedItem = null;
                OnPropertyChanged("AdministratorSelectedItem");
            }
        }
        #endregion

        #region CTOR
        public AdministratorViewModel()
        {
            // Resolved once here from the Xamarin.Forms DependencyService, and every later fetch
            // reuses this instance.
            _administratorService = DependencyService.Get<IAdministrator>();
        }
        #endregion

        public async Task LoadAdminsAsync()
        {
            await LoadPeopleAsync();
        }

        protected override Task<Administrators> GetAllPeopleAsync(long userId, string accountkey)
        {
            return _administratorService.GetAllAdministratorAsync(userId, accountkey);
        }

        protected override List<Administrator> ListOf(Administrators result)
        {
            return result.AdministratorList;
        }

        protected override string NameOf(Administrator person)
        {
            return person.AdministratorName;
        }

        /// <summary>
        /// Opens a modal settings page whose view model wraps the chosen administrator.
        /// </summary>
        protected override void PushSettingsPage(Administrator person)
        {
            App.PushModalPage(new AdministratorSettingPage(), new AdministratorSettingViewModel(person), true, true);
        }

    }
}
