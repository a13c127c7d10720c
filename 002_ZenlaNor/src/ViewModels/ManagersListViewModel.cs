/*
 * Lists the account's managers by supplying the IManager list call, the list and name inside its
 * result, and the Manager settings page to the generic PeopleListViewModel, which does the
 * loading, the name search and the add command. ManagerList is where the base keeps the shown
 * list, and ManagerSelectedItem turns a tap into opening that manager's settings.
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
    public class ManagersListViewModel : PeopleListViewModel<Manager, Managers>
    {
        #region private variables
        private readonly IManager _managerService;
        #endregion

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

        /// <summary>
        /// Reading and writing People through ManagerList means each update from the base raises
        /// "ManagerList", the name the page binds to.
        /// </summary>
        protected override List<Manager> People
        {
            get { return ManagerList; }
            set { ManagerList = value; }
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
                // The tapped manager is handed to ListviewItemSelected, which opens settings only
                // for a non-null value. The field is then cleared, and the change raised with
                // null, so the list drops its highlight and the same row can be tapped again.
                _managerSelectedItem = value;
                ListviewItemSelected(value);
                _managerSelectedItem = null;
                OnPropertyChanged("ManagerSelectedItem");
            }
        }
        #endregion

        #region CTOR
        public ManagersListViewModel()
        {
            _managerService = DependencyService.Get<IManager>();
        }
        #endregion

        /// <summary>
        /// LoadPeopleAsync shows the network alert instead of loading when the device is offline.
        /// </summary>
        public async Task LoadManagersAsync()
        {
            await LoadPeopleAsync();
        }

        protected override Task<Managers> GetAllPeopleAsync(long userId, string accountkey)
        {
            return _managerService.GetAllManagersAsync(userId, accountkey);
        }

        protected override List<Manager> ListOf(Managers result)
        {
            return result.ManagerList;
        }

        protected override string NameOf(Manager person)
        {
            return person.ManagerName;
        }

        protected override void PushSettingsPage(Manager person)
        {
            // For the add command person is null, so the id is null too, and
            // ManagerSettingViewModel opens an empty form.
            App.PushModalPage(new ManagerSettingPage(), new ManagerSettingViewModel(person, person?.ManagerID), true, true);
        }

    }
}
