/*
 * Drives a two-step email verification popup. SendEmail asks the authentication service for an
 * access code for EmailAddress and stores it with an expiry in App.UserProfileEditPermission,
 * keyed by email. Verify later checks the typed code against that entry. On a match before expiry,
 * Verify marks the entry verified, runs the callback, grants timed edit permission in
 * App.VerifiedEmailEditPermission and closes all popups. The two steps share state only through
 * these static dictionaries and EmailAddress.
 */
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using ZenlaNor.Helpers;
using ZenlaNor.Interfaces;
using ZenlaNor.Interfaces.Entities;
using ZenlaNor.Models.Entities;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ZenlaNor.ViewModels.Popups
{
    public class VerifyEmailAccessPopupViewModel : BaseViewModel
    {
        private Command _cancelCommand;
        private Command _sendEmailCommand;
        private Command _verifyCommand;

        private readonly IAuthentication _authenticationService;
        private string _accessCode;
        private string _verifiyAccessText;
        private bool _isSentConfirmationVisible;

        public Command CancelCommand => _cancelCommand ?? (_cancelCommand = new Command(async () => await Cancel()));
        public Command SendEmailCommand => _sendEmailCommand ?? (_sendEmailCommand = new Command(async () => await SendEmail()));
        public Command VerifyCommand => _verifyCommand ?? (_verifyCommand = new Command(async () => await Verify()));
        public string AccessCode
        {
            get => _accessCode;
            set
            {
                _accessCode = value;
                OnPropertyChanged();
            }
        }
        public string VerifiyAccessText
        {
            get => _verifiyAccessText;
            set
            {
                _verifiyAccessText = value;
                OnPropertyChanged();
            }
        }
        public bool IsSentConfirmationVisible
        {
            get => _isSentConfirmationVisible;
            set
            {
                _isSentConfirmationVisible = value;
                OnPropertyChanged();
            }
        }
        public string EmailAddress { get; set; }
        public long AccountId { get; set; }
        public string AccountKey { get; set; }
        public Action SetFunction { get; set; }

        public VerifyEmailAccessPopupViewModel(long accountId, string accountKey, string emailAddress, Action setFunction) : base(null)
        {
            _authenticationService = DependencyService.Get<IAuthentication>();
            EmailAddress = emailAddress;
            AccountId = accountId;
            AccountKey = accountKey;
            SetFunction = setFunction;
            VerifiyAccessText = $"This will send a verification code to {emailAddress}. This code is required for security purposes.";
        }

        /// <summary>
        /// Closes the popups without running SetFunction.
        /// </summary>
        public async Task Cancel()
        {
            if (PopupNavigation.Instance.PopupStack.Count > 0)
            {
                await PopupNavigation.Instance.PopAllAsync(false);
            }
        }

        private async Task SendEmail()
        {
            try
            {
                // A blank address returns before any service call, and the finally block still
                // clears IsLoading.
                if (string.IsNullOrWhiteSpace(EmailAddress))
                    return;
                IsLoading = true;
                var result = await _authenticationService.SendEmailAddressAccessProofCode(AccountId, AccountKey, EmailAddress, false);
                // A null result or a blank code stores nothing, shows no alert and keeps the
                // confirmation hidden.
                if (result != null && !string.IsNullOrWhiteSpace(result.AccessCode))
                {

                    // The indexer replaces any earlier code for the same address, so only the
                    // latest code can verify. The expiry is UTC now plus the setting in minutes;
                    // for example, "10" gives now + 10 minutes. Int32.Parse throws on non-numeric
                    // text before anything is stored, and the catch reports that error.
                    App.UserProfileEditPermission[EmailAddress] = new UserAccessCodeInfo
                    {
                        UserAccessCode = result.AccessCode,
                        Expiration = DateTime.UtcNow.AddMinutes(Int32.Parse(SettingHelper.UserAccessCodeRequestExpireMinutes)),
                        Verified = false
                    };
                    IsSentConfirmationVisible = true;
                    await Application.Current.MainPage.DisplayAlert("Email sent!", $"Verification code will expire in {SettingHelper.UserAccessCodeRequestExpireMinutes} minutes.", "Ok");
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            finally
            {
                // This runs on every path, including the early return and exceptions, so the busy
                // indicator is always cleared.
                IsLoading = false;
            }
        }

        private async Task Verify()
        {
            try
            {
                if (string.IsNullOrWhiteSpace(AccessCode))
                {
                    await Application.Current.MainPage.DisplayAlert("", "Please enter valid code.", "Ok");
                    return;
                }

                // TryGetValue leaves the value null when no code was requested for this address,
                // and the check below reports that case.
                App.UserProfileEditPermission.TryGetValue(EmailAddress, out UserAccessCodeInfo accessCodeInfoValue);

                if (accessCodeInfoValue == null)
                {
                    await Application.Current.MainPage.DisplayAlert("", "Invalid or expired code.", "Ok");
                    return;
                }
                // Both conditions must hold. The expiry must be strictly later than now, and the
                // code must match exactly, since == compares strings ordinally and
                // case-sensitively.
                if (accessCodeInfoValue.Expiration > DateTime.UtcNow && accessCodeInfoValue.UserAccessCode == AccessCode)
                {
                    // The stored entry is updated in place, and the callback runs before the
                    // success alert and before the popups close.
                    accessCodeInfoValue.Verified = true;
                    SetFunction?.Invoke();

                    // Edit permission lasts for UserAccessCodeExpireMinutes. This setting is
                    // separate from the request expiry used when the code is sent.
                    App.VerifiedEmailEditPermission[EmailAddress] = DateTime.UtcNow.AddMinutes(Int32.Parse(SettingHelper.UserAccessCodeExpireMinutes));
                    await Application.Current.MainPage.DisplayAlert("", "Access Verified!", "Ok");
                    if (PopupNavigation.Instance.PopupStack.Count > 0)
                    {
                        await PopupNavigation.Instance.PopAllAsync(false);
                    }

                }
                else
                {
                    // An expired entry is removed, so a later Verify treats it as missing. A wrong
                    // code entered before expiry keeps the entry, which allows retries. Both
                    // branches show the same message.
                    if (accessCodeInfoValue.Expiration <= DateTime.UtcNow)
                    {
                        if (App.UserProfileEditPermission.ContainsKey(EmailAddress))
                        {
                            App.UserProfileEditPermission.Remove(EmailAddress);
                        }
                        await Application.Current.MainPage.DisplayAlert("", "Invalid or expired code.", "Ok");
                    }
                    else
                    {
                        await Application.Current.MainPage.DisplayAlert("", "Invalid or expired code.", "Ok");
                    }
                }


            }
            catch (Exception ex)
            {
                // Exceptions are only reported to App Center, and the popup stays open with no
                // message.
                Crashes.TrackError(ex);
            }
        }
    }
}
