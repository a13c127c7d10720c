/*
 * Backs a popup that tells a free-account user to upgrade. The constructor reads its text and its
 * switches from SettingHelper once and does not read them again. Two commands open a browser page
 * through ISignOnShortcutService after a connectivity check, and the skip command closes all
 * popups. Bound properties raise a change event only when their value actually changes.
 */
using ZenlaNor.Enums;
using ZenlaNor.Helpers;
using ZenlaNor.Interfaces;
using Microsoft.AppCenter.Crashes;
using Rg.Plugins.Popup.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ZenlaNor.ViewModels.Popups
{
    public class FreeAccountUpgradePopupViewModel : BaseViewModel
    {
        #region -- Public helpers --
        /// <summary>
        /// Closes every open popup through ClosePopup.
        /// </summary>
        public Command SkipCommand => _skipCommand ?? (_skipCommand = new Command(async () => await ClosePopup()));

        /// <summary>
        /// When offline, this shows the network alert and stops; otherwise it opens the
        /// close-account page, and any error is reported to App Center and not passed on.
        /// </summary>
        public Command CloseAccountCommand => _closeAccountCommand ?? (_closeAccountCommand = new Command(async () => 
        {
            try
            {
                if (!App.IsConnected)
                {
                    await App.ShowNetworkConnectionAlert();
                    return;
                }

                await _signOnShortcutService.LaunchInBrowser(LaunchEventKey.CloseAccount);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }));

        /// <summary>
        /// Uses the same offline check and error handling as CloseAccountCommand, but opens the
        /// billing update page.
        /// </summary>
        public Command UpdateBillingCommand => _updateBillingCommand ?? (_updateBillingCommand = new Command(async () => 
        {
            try
            {
                if (!App.IsConnected)
                {
                    await App.ShowNetworkConnectionAlert();
                    return;
                }

                await _signOnShortcutService.LaunchInBrowser(LaunchEventKey.UpdateBillingInfo);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }));

        public string FreeAccountUpgradeDescription
        {
            get => _freeAccountUpgradeDescription;
            // Skips OnPropertyChanged when the value is unchanged; the other bound setters below
            // work the same way.
            set
            {
                if (_freeAccountUpgradeDescription != value)
                {
                    _freeAccountUpgradeDescription = value;
                    OnPropertyChanged(nameof(FreeAccountUpgradeDescription));
                }
            }
        }

        public string FreeAccountUpgradeNote
        {
            get => _freeAccountUpgradeNote; 
            set
            {
                if (_freeAccountUpgradeNote != value)
                {
                    _freeAccountUpgradeNote = value;
                    OnPropertyChanged(nameof(FreeAccountUpgradeNote));
                }
            }
        }

        public bool IsSkipEnabled
        {
            get => _isSkipEnabled;
            set
            {
                if (_isSkipEnabled != value)
                {
                    _isSkipEnabled = value;
                    OnPropertyChanged(nameof(IsSkipEnabled));
                }
            }
        }

        public bool IsNoteVisible
        {
            get => _isNoteVisible;
            set
            {
                if (_isNoteVisible != value)
                {
                    _isNoteVisible = value;
                    OnPropertyChanged(nameof(IsNoteVisible));
                }
            }
        }

        public bool IsActionButtonsVisible
        {
            get => _isActionButtonsVisible;
            set
            {
                if (_isActionButtonsVisible != value)
                {
                    _isActionButtonsVisible = value;
                    OnPropertyChanged(nameof(IsActionButtonsVisible));
                }
            }
        }

        #endregion

        #region -- Private helpers --

        /// <summary>
        /// Resolved from DependencyService in the constructor, and used only by the two browser
        /// commands.
        /// </summary>
        readonly ISignOnShortcutService _signOnShortcutService;

        private Command _skipCommand;

        private Command _closeAccountCommand;

        private Command _updateBillingCommand;

        private string _freeAccountUpgradeDescription;

        private string _freeAccountUpgradeNote;

        private bool _isSkipEnabled;

        private bool _isNoteVisible;

        private bool _isActionButtonsVisible;
        #endregion

        #region -- Contructor --

        public FreeAccountUpgradePopupViewModel() : base(null)
        {
            _signOnShortcutService = DependencyService.Get<ISignOnShortcutService>();
            FreeAccountUpgradeDescription = SettingHelper.FreeAccountUpgradeDescription;
            FreeAccountUpgradeNote = SettingHelper.FreeAccountUpgradeNote;
            // Hidden when the note is null, empty or only whitespace, so a note of "  " leaves
            // IsNoteVisible false.
            IsNoteVisible = !string.IsNullOrWhiteSpace(SettingHelper.FreeAccountUpgradeNote);
            IsSkipEnabled = SettingHelper.IsFreeAccountUpgradeDialogSkippable;
            // Reads the first account entry, so AccountAuthData must hold at least one item. The
            // check is case-sensitive: the enum name "Admin" becomes "admin", so a role string of
            // "admin,user" matches but "Admin" does not.
            if (SettingHelper.AccountAuthData[0].UserRole.Contains(UserRoles.Admin.ToString().ToLower()))
            {
                // Never set to false here, so non-admins keep the default false and the action
                // buttons stay hidden.
                IsActionButtonsVisible = true;
            }
        }

        #endregion

        #region -- Public  Helpers --

        public async Task ClosePopup()
        {
            // PopAllAsync is called only when at least one popup is open.
            if (PopupNavigation.Instance.PopupStack.Count > 0)
            {
                await PopupNavigation.Instance.PopAllAsync(false);
            }
        }
        #endregion
    }
}
