/*
 * A view model for viewing, editing, saving and deleting one administrator record, built on
 * PersonSettingViewModel. The constructor hands OpenRecord a flag for whether an administrator was
 * passed, and a loader that fetches the full record through the IAdministrator service taken from
 * DependencyService. Base-class hooks supply the role names, the edited role and the record ID,
 * while the save and delete overrides pass form values and the ID to the same service. A separate
 * command validates the form and sends an email invitation. IsLoading is toggled around each
 * service call.
 */
using ZenlaNor.Enums;
using ZenlaNor.Helpers;
using ZenlaNor.Interfaces;
using ZenlaNor.Models.Entities;
using ZenlaNor.ViewModels;
using Plugin.Connectivity.Abstractions;
using Rg.Plugins.Popup.Services;
using RulesEngine.Base;
using RulesEngine.Rules;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenlaNor.ViewModels
{
    public class AdministratorSettingViewModel : PersonSettingViewModel
    {
        private readonly IAdministrator _administratorService;
        private Command _sendEmailCommand;
        private string _administratorID;
        private bool _isAdministratorEdit;

        /// <summary>
        /// The command is created on first access and then reused, so every binding gets the same
        /// instance.
        /// </summary>
        public Command SendEmailCommand => _sendEmailCommand ?? (_sendEmailCommand = new Command(async () => await SendEmailCommandAssetCommand()));

        public string AdministratorID
        {
            get { return _administratorID; }
            set { _administratorID = value; OnPropertyChanged("AdministratorID"); }
        }

        public bool IsAdministratorEdit
        {
            get { return _isAdministratorEdit; }
            set { _isAdministratorEdit = value; OnPropertyChanged("IsAdministratorEdit"); }
        }

        /// <summary>
        /// IsEdited maps straight onto IsAdministratorEdit, so setting either raises the
        /// IsAdministratorEdit change notification.
        /// </summary>
        public override bool IsEdited
        {
            get { return IsAdministratorEdit; }
            set { IsAdministratorEdit = value; }
        }

        protected override string RoleName => "Administrator";

        protected override string InviteRole => "Admin";

        protected override SELLATIXRole EditedRole => SELLATIXRole.Administrator;

        protected override string EditedRecordID => AdministratorID;

        public AdministratorSettingViewModel(Administrator _administrator)
        {
            _administratorService = DependencyService.Get<IAdministrator>();
            // The loader lambda is only built here, and whether it runs is up to OpenRecord; a
            // null administrator passes false as the flag.
            OpenRecord(_administrator != null, () => GetAdminAsync(_administrator));
        }

        private async Task GetAdminAsync(Administrator _administrator)
        {
            try
            {
                // Reads the first entry of AccountAuthData; an empty list throws, and the catch
                // below reports the exception.
                long accountPID = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
                string accountKey = SettingHelper.AccountAuthData[0].fldAccountKey;

                // administrator info
                string accessingUserEmailAddress = SettingHelper.SessionData.Email;
                var (accessingUserRole, accessingUserPID) = GetAccessingUser(accountPID);

                // A missing or non-numeric ID falls back to 0 through TryConvert, so the lookup
                // still runs.
                long administratorID = TryConvert.ToInt64(_administrator.AdministratorID, 0);
                IsLoading = true;
                var result = await _administratorService.GetAdministratorByIdAsync(accountPID, accountKey, administratorID, accessingUserEmailAddress, accessingUserRole, accessingUserPID);
                IsLoading = false;
                if (result != null)
                {
                    ShowPersonalFields(result.EmailAddress, result.FirstName, result.LastName, result.Password, result.MobilePhone);
                    AdministratorID = result.AdministratorID;

                    ShowPersonalEditAccess(result.AllowPersonalEdit, result.EmailAddress);

                    if (!string.IsNullOrWhiteSpace(result.EmailAddress))
                    {
                        IsEditingSelf = result.EmailAddress?.Trim().ToLower() == SettingHelper.SessionData.Email?.Trim().ToLower() ? true : false;
                    }

                    ShowOtherRoles(result.OtherRoles);
                }
            }
            catch (Exception ex)
            {
                await ReportCrashAsync(ex);
            }
            finally
            {
                // Clearing IsLoading in finally keeps the busy state from staying on when the
                // service call throws.
                IsLoading = false;
            }
        }

        protected override async Task<bool> SaveRecordAsync(long accountPID, string accountKey)
        {
            // A null ID is stored back into the property as "0" before conversion, so the save
            // call always receives a number.
            if (AdministratorID == null)
            {
                AdministratorID = "0";
            }

            var administratorID = Convert.ToInt64(AdministratorID);
            IsLoading = true;
            return await _administratorService.SaveAdministratorByIdAsync(accountPID, accountKey, administratorID, FirstName.Value, LastName.Value, Email.Value, Password.Value, MobilePhoneNumber.Value, IsSendEmailInviteChecked, IsSendTextInviteChecked, IsPersonalFieldsEnabled, IsUnlinking, OldEmailAddress);
        }

        protected override async Task<bool> DeleteRecordAsync(long accountPID, string accountKey)
        {
            // Unlike save, a null or non-numeric ID is sent as -1 here instead of 0.
            return await _administratorService.DeleteAdministratorByIdAsync(accountPID, accountKey, TryConvert.ToInt64(AdministratorID, -1));
        }

        private async Task SendEmailCommandAssetCommand()
        {
            try
            {
                //If validation sucess
                if (Validate())
                {
                    await SendEmailAsync();
                }
                else
                {
                    // When validation fails, the _errors entries are joined one per line into a
                    // single alert and no email is sent.
                    await Application.Current.MainPage.DisplayAlert("", $"{string.Join("\n", _errors)}", "Ok");
                }
            }
            catch (Exception ex)
            {
                await ReportCrashAsync(ex);
            }
            finally
            {
                // Resets IsLoading even when validation or sending throws partway.
                IsLoading = false;
            }
        }

        private async Task SendEmailAsync()
        {
            long accountPID = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
            string accountKey = SettingHelper.AccountAuthData[0].fldAccountKey;
            IsLoading = true;
            var result = await _administratorService.SendEmailAdministratorAsync(accountPID, accountKey, FirstName.Value, Email.Value, MobilePhoneNumber.Value, "Invitation", "Invitation for Admininstrator");
            IsLoading = false;
            // IsSaveEnabled is set to true whether or not sending succeeded; only a successful
            // send shows a confirmation alert.
            if (result)
            {
                IsSaveEnabled = true;
                await Application.Current.MainPage.DisplayAlert("", "Email invitation sent successfully.", "Ok");
            }
            else
            {
                IsSaveEnabled = true;
            }
        }

    }
}
