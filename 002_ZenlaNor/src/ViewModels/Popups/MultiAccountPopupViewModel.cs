/*
 * Backs a popup that lists the user's accounts for selection. The constructor copies the supplied
 * accounts into the bound observable collection. Choosing a row stores that account's id in
 * SettingHelper, runs the caller's callback and closes all popups, while cancelling only closes
 * them.
 */
namespace ZenlaNor.ViewModels.Popups
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Threading.Tasks;
    using ZenlaNor.Helpers;
    using ZenlaNor.Views;
    using Rg.Plugins.Popup.Services;
    using Syncfusion.ListView.XForms;
    using Xamarin.Essentials;
    using Xamarin.Forms;

    public class MultiAccountPopupViewModel : BaseViewModel
    {
        /// <summary>
        /// Lazily created and cached, so every binding receives the same command instance.
        /// </summary>
        Command _cancelCommand;

        public Command CancelCommand
        {
            get
            {
                return _cancelCommand ??
                    (_cancelCommand = new Command(async () =>
                    {
                        await Cancel();
                    }));
            }
        }

        Command _accountSelectedCommand;

        public Command AccountSelectedCommand
        {
            get
            {
                return _accountSelectedCommand ??
                    (_accountSelectedCommand = new Command(async (obj) =>
                    {
                        await AccountSelected(obj);
                    }));
            }
        }

        public Action SetFunction { get; set; }

        ObservableCollection<MultiAccountItem> _userAccounts = new ObservableCollection<MultiAccountItem>();
        public ObservableCollection<MultiAccountItem> UserAccounts
        {
            get => _userAccounts;
            set
            {
                _userAccounts = value;
                OnPropertyChanged("UserAccounts");
            }
        }

        /// <summary>
        /// Starting height for the account list; nothing here changes it, so it stays 300 unless
        /// set from outside.
        /// </summary>
        decimal _accountListViewHeight = 300;
        public decimal AccountListViewHeight
        {
            get => _accountListViewHeight;
            set
            {
                _accountListViewHeight = value;
                OnPropertyChanged("AccountListViewHeight");
            }
        }

        public MultiAccountPopupViewModel(List<MultiAccountItem> userAccounts, Action setFunction) : base(null)
        {
            SetFunction = setFunction;

            // Items are added one by one into the existing collection rather than replacing it,
            // keeping the bound instance; a null list throws in the foreach.
            UserAccounts.Clear();
            foreach (var userAccount in userAccounts)
            {
                UserAccounts.Add(userAccount);
            }
        }

        public async Task Cancel()
        {
            // Popping is skipped when no popup is open.
            if (PopupNavigation.Instance.PopupStack.Count > 0)
            {
                await PopupNavigation.Instance.PopAllAsync();
            }
        }

        public async Task AccountSelected(object obj)
        {
            // The parameter must be the SfListView with a MultiAccountItem selected; anything else
            // fails the cast, and no selection throws on AccountId. The id is stored before the
            // callback, so the callback sees the new selection.
            SettingHelper.SelectedAccountId = ((ZenlaNor.Helpers.MultiAccountItem)((SfListView)obj).SelectedItem).AccountId.ToString();
            SetFunction?.Invoke();
            if (PopupNavigation.Instance.PopupStack.Count > 0)
            {
                await PopupNavigation.Instance.PopAllAsync();
            }
        }
    }
}
