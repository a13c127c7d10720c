/*
 * Lets the user identify themselves by scanning a QR code or by phoning a number. Tapping the scan
 * area checks or requests camera permission. If permission is granted, it builds a new scanner
 * view inside barcodeScannerGrid and shows the scanner container through the view model. A scan
 * result turns the border and instructions green and stops scanning. It then hands the scanned
 * text to the view model to look up account information. Every handler reaches the view model by
 * casting Content.BindingContext to WhoAreYouViewModel, and the handlers share the current scanner
 * through BarcodeScannerView.
 */
using ZenlaNor.ViewModels;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using ZXing.Mobile;
using Xamarin.Forms.Xaml;
using ZXing.Net.Mobile.Forms;
using ZXing;
using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter.Analytics;
using Xamarin.Essentials;

namespace ZenlaNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WhoAreYouPage
    {

        /// <summary>
        /// Null until camera permission is first granted, then replaced by a fresh instance on each
        /// granted tap.
        /// </summary>
        public ZXingScannerView BarcodeScannerView { get; set; }

        public WhoAreYouPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true stops the default back navigation, so the view model's back command
            // decides what happens instead.
            Device.BeginInvokeOnMainThread(async () =>
            {
                var vm = (WhoAreYouViewModel)Content.BindingContext;
                await vm.BackCommandAssetCommand();
            });

            return true;
        }

        /// <summary>
        /// Raised by the scanner, so every label and border change is queued onto the main thread.
        /// </summary>
        void barcodeScanner_OnScanResult(Result result)
        {
            try
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    var vm = (WhoAreYouViewModel)Content.BindingContext;

                    scannerBorder.BorderColor = Color.FromHex("#24b353");
                    barcodeInstructions.Text = "Success!";
                    barcodeInstructions.TextColor = Color.FromHex("#24b353");
                    // Scanning stops before the lookup so that further frames do not raise more
                    // results while the account is being fetched.
                    BarcodeScannerView.IsScanning = false;

                    // The scanned text is stored on the view model before the lookup is awaited.
                    vm.QRCodeGUID = result.Text;
                    await vm.GetAccountInfoFromQRCode();
                });
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        void PhoneClicked(System.Object sender, System.EventArgs e)
        {
            Analytics.TrackEvent("Phone Clicked (on Login page)");
            // The dial request is started but not awaited.
            Xamarin.Essentials.Launcher.OpenAsync(new Uri("tel:5555550100"));
        }
        void TapGestureRecognizer_Tapped(System.Object sender, System.EventArgs e)
        {
            try
            {
                Device.InvokeOnMainThreadAsync(async () =>
                {
                    var viewModel = (WhoAreYouViewModel)Content.BindingContext;
                    var status = await Permissions.CheckStatusAsync<Permissions.Camera>();

                    // On iOS a denied status is not requested again, so the status stays Denied
                    // and the Granted check below also fails.
                    if (status == PermissionStatus.Denied && DeviceInfo.Platform == DevicePlatform.iOS)
                    {
                        // Prompt the user to turn on in settings
                        // On iOS once a permission has been denied it may not be requested again from the application
                        await Application.Current.MainPage.DisplayAlert("", "Please go to settings and grant camera permission to ZenlaNor.", "Ok");
                    }
                    else
                    {
                        // Shows the system prompt where it is allowed, and the check below uses
                        // the status the prompt returns.
                        status = await Permissions.RequestAsync<Permissions.Camera>();
                    }

                    if (status == PermissionStatus.Granted)
                    {
                        // Removing the old view and detaching its handler stops repeated taps from
                        // stacking scanners in the grid or firing one result several times.
                        if (BarcodeScannerView != null)
                        {
                            barcodeScannerGrid.Children.Remove(BarcodeScannerView);
                            BarcodeScannerView.OnScanResult -= barcodeScanner_OnScanResult;
                        }

                        BarcodeScannerView = new ZXingScannerView();
                        BarcodeScannerView.OnScanResult += barcodeScanner_OnScanResult;
                        // Restricts decoding to QR codes only, with TryHarder and native scanning
                        // turned on.
                        BarcodeScannerView.Options = new MobileBarcodeScanningOptions()
                        {
                            PossibleFormats = new List<BarcodeFormat>()
                                {
                                    BarcodeFormat.QR_CODE
                                },
                            TryHarder = true,
                            UseNativeScanning = true
                        };

                        barcodeScannerGrid.Children.Add(BarcodeScannerView);

                        scannerBorder.BorderColor = Color.FromHex("#ff621a");
                        barcodeInstructions.Text = "Scan Barcode provided by your admin or manager.";
                        barcodeInstructions.TextColor = Color.Black;
                        // Scanning starts only after the view is in the grid and its options are
                        // set.
                        BarcodeScannerView.IsScanning = true;

                        viewModel.IsBarcodeScannerContainerVisible = true;
                    }
                    else
                    {
                        // Prompt the user to turn on in settings
                        // On iOS once a permission has been denied it may not be requested again from the application
                        await Application.Current.MainPage.DisplayAlert("", "Please go to settings and grant camera permission to ZenlaNor.", "Ok");
                    }

                });
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        void CancelButton_Clicked(System.Object sender, System.EventArgs e)
        {
            var vm = (WhoAreYouViewModel)Content.BindingContext;
            // Hiding the container and stopping the scan together keeps the camera from running
            // while the container is hidden.
            vm.IsBarcodeScannerContainerVisible = false;
            BarcodeScannerView.IsScanning = false;
        }
    }
}
