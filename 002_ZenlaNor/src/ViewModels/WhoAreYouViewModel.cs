/*
 * Drives the screen where a user says who they are: employees go to login, business owners go to
 * the benefits page, and invited users scan a QR code. ScanQRCode gets camera permission, scans,
 * and stores the text in QRCodeGUID before it calls GetAccountInfoFromQRCode. That method looks
 * the code up through IAuthentication and, on success, keeps the result in AccountInviteInfo,
 * builds the welcome text and swaps the visible panel. GoToNextPage then hands AccountInviteInfo
 * to the signup flow. The two visibility flags also decide whether the back button closes the
 * page.
 */
using ZenlaNor.Enums;
using ZenlaNor.Helpers;
using ZenlaNor.Interfaces;
using ZenlaNor.Models.Entities;
using ZenlaNor.Views;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using ZXing.Mobile;

namespace ZenlaNor.ViewModels
{
    public class WhoAreYouViewModel : BaseViewModel
    {
        /// <summary>
        /// Resolved in the constructor and used only for the QR invite lookup.
        /// </summary>
        readonly IAuthentication _authenticationService;

        #region Properties 

        Command _employeeCommand;
        public Command EmployeeCommand => _employeeCommand ?? (_employeeCommand = new Command(async () => await GoToLoginPage()));

        Command _businessOwnerCommand;
        public Command BusinessOwnerCommand => _businessOwnerCommand ?? (_businessOwnerCommand = new Command(async () => await GoToBenefitsPage()));

        Command _backCommand;
        public Command BackCommand => _backCommand ?? (_backCommand = new Command(async () => await BackCommandAssetCommand()));

        Command _nextCommand;
        public Command NextCommand => _nextCommand ?? (_nextCommand = new Command(async () => await GoToNextPage()));

        Command _scanQRCodeCommand;
        public Command ScanQRCodeCommand => _scanQRCodeCommand ?? (_scanQRCodeCommand = new Command(async () => await ScanQRCode()));

        string _inviteWelcomeDescription;
        public string InviteWelcomeDescription
        {
            get { return _inviteWelcomeDescription; }
            set
            {
                _inviteWelcomeDescription = value;
                OnPropertyChanged(nameof(InviteWelcomeDescription));
            }
        }

        string _qRCodeGUID;
        public string QRCodeGUID
        {
            get { return _qRCodeGUID; }
            set
            {
                _qRCodeGUID = value;
                OnPropertyChanged(nameof(QRCodeGUID));
            }
        }

        bool _isQRScanSuccessVisible;
        public bool IsQRScanSuccessVisible
        {
            get { return _isQRScanSuccessVisible; }
            set
            {
                _isQRScanSuccessVisible = value;
                OnPropertyChanged(nameof(IsQRScanSuccessVisible));
            }
        }

        bool _isBarcodeScannerContainerVisible;
        public bool IsBarcodeScannerContainerVisible
        {
            get { return _isBarcodeScannerContainerVisible; }
            set
            {
                _isBarcodeScannerContainerVisible = value;
                OnPropertyChanged(nameof(IsBarcodeScannerContainerVisible));
            }
        }

        /// <summary>
        /// Set only by a successful lookup and passed on by GoToNextPage; a failed lookup leaves
        /// any earlier value in place.
        /// </summary>
        public AccountInviteInfo AccountInviteInfo { get; set; }
        #endregion
        #region Constructor 

        public WhoAreYouViewModel() : base(null)
        {
            _authenticationService = DependencyService.Get<IAuthentication>();
        }
        #endregion

        #region Methods 
        /// <summary>
        /// Errors are recorded to App Center and swallowed, with no alert to the user.
        /// </summary>
        private async Task GoToLoginPage()
        {
            try
            {
                await App.PushModalPageAsync(new SignupLoginPage(false, true), new SignupLoginViewModel(true, false, true, false, null, false, ""), true);
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }

        private async Task GoToBenefitsPage()
        {
            try
            {
                await App.PushModalPageAsync(new BenefitsPage(), new BenefitsViewModel(), true);
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }

        private async Task GoToNextPage()
        {
            try
            {
                // The success panel is hidden before navigating, so it is no longer shown on this
                // page after the push.
                IsQRScanSuccessVisible = false;
                await App.PushModalPageAsync(new SignupLoginPage(false), new SignupLoginViewModel(false, isEmployeeJoining: true, accountInviteInfo: AccountInviteInfo), true);
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// All the work runs inside InvokeOnMainThreadAsync, because it shows permission alerts and
        /// the scanner UI.
        /// </summary>
        private async Task ScanQRCode()
        {
            try
            {
                await Device.InvokeOnMainThreadAsync(async () =>
                {
                    var status = await Permissions.CheckStatusAsync<Permissions.Camera>();
                    // On iOS, a denied permission is not requested again, and the user is told to
                    // use settings. On other platforms, or when the permission is not denied, the
                    // permission is requested.
                    if (status == PermissionStatus.Denied && DeviceInfo.Platform == DevicePlatform.iOS)
                    {
                        await Application.Current.MainPage.DisplayAlert("", "Please go to settings and grant camera permission to ZenlaNor.", "Ok");
                    }
                    else
                    {
                        status = await Permissions.RequestAsync<Permissions.Camera>();
                    }
                    if (status == PermissionStatus.Granted)
                    {
                        // The scanner is limited to QR codes, and its flash button text is
                        // blanked.
                        var scanner = new MobileBarcodeScanner();
                        scanner.FlashButtonText = "";
                        scanner.TopText = "Scan QR Code provided by your admin or manager.";
                        var options = new MobileBarcodeScanningOptions()
                        {
                            PossibleFormats = new System.Collections.Generic.List<ZXing.BarcodeFormat>()
                            {
                                ZXing.BarcodeFormat.QR_CODE
                            },
                        };
                        var result = await scanner.Scan(options);
                        // Vibrates after every scan attempt, including a cancelled one, because it
                        // runs before the result is checked.
                        Vibration.Vibrate(TimeSpan.FromMilliseconds(250));
                        // A null result or blank text ends the work here. Otherwise the loading
                        // flag stays on through the lookup and is cleared by the finally.
                        if (!string.IsNullOrWhiteSpace(result?.Text))
                        {
                            IsLoading = true;
                            QRCodeGUID = result.Text;
                            await GetAccountInfoFromQRCode();
                        }
                    }
                    else
                    {
                        await Application.Current.MainPage.DisplayAlert("", "Please go to settings and grant camera permission to ZenlaNor.", "Ok");
                        return;
                    }
                });
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Reads only QRCodeGUID, so that property must be set before the call. Errors are recorded
        /// to App Center and swallowed.
        /// </summary>
        public async Task GetAccountInfoFromQRCode()
        {
            try
            {
                await Device.InvokeOnMainThreadAsync(async () =>
                {
                    if (!string.IsNullOrWhiteSpace(QRCodeGUID))
                    {
                        // A null reply is treated as an invalid code.
                        var accountInviteInfo = await _authenticationService.GetAccountInfoFromQRCode(QRCodeGUID);
                        if (accountInviteInfo != null)
                        {
                            AccountInviteInfo = accountInviteInfo;
                            // For example, inviter 'X' and company 'Y' give 'You have been invited
                            // by X to join Y.'; a blank company name uses 'their organization'
                            // instead.
                            if (!string.IsNullOrWhiteSpace(AccountInviteInfo.CompanyName))
                            {
                                InviteWelcomeDescription = "You have been invited by " + AccountInviteInfo.InviterUserName + " to join " + AccountInviteInfo.CompanyName + ".";
                            }
                            else
                            {
                                InviteWelcomeDescription = "You have been invited by " + AccountInviteInfo.InviterUserName + " to join their organization.";
                            }
                            // Success shows the welcome panel and hides the scanner container, and
                            // both flags are read by BackCommandAssetCommand.
                            IsQRScanSuccessVisible = true;
                            IsBarcodeScannerContainerVisible = false;
                        }
                        else
                        {
                            // Any failed lookup hides the scanner container and leaves the success
                            // panel unchanged.
                            IsBarcodeScannerContainerVisible = false;
                            // Codes starting with "sellatix", in any case, get a message saying they
                            // may have expired. The length check guards Substring for codes
                            // shorter than 3 characters.
                            if (QRCodeGUID?.Length >= 3 && QRCodeGUID.Substring(0, 3).ToLower() == "sellatix")
                            {
                                await Application.Current.MainPage.DisplayAlert("", "QR Code is expired or invalid.", "Ok");
                            }
                            else
                            {
                                await Application.Current.MainPage.DisplayAlert("", "QR Code is invalid.", "Ok");
                            }
                        }
                    }
                    else
                    {
                        // Reached when QRCodeGUID is blank. It then cannot start with "sellatix", so
                        // the plain invalid message is always shown here.
                        IsBarcodeScannerContainerVisible = false;
                        if (QRCodeGUID?.Length >= 3 && QRCodeGUID.Substring(0, 3).ToLower() == "sellatix")
                        {
                            await Application.Current.MainPage.DisplayAlert("", "QR Code is expired or invalid.", "Ok");
                        }
                        else
                        {
                            await Application.Current.MainPage.DisplayAlert("", "QR Code is invalid.", "Ok");
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// While either panel is visible, the back press is absorbed: the method returns true
        /// without popping. Otherwise it closes the modal, and it returns false only if that
        /// throws.
        /// </summary>
        public override async Task<bool> BackCommandAssetCommand()
        {
            try
            {
                if(IsQRScanSuccessVisible || IsBarcodeScannerContainerVisible)
                {
                    return true;
                }
                await Application.Current.MainPage.Navigation.PopModalAsync();
                return true;
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                return false;
            }
        }
        #endregion
    }
}
