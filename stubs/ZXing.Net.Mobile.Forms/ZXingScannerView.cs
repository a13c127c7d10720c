// Stand-in for the ZXing.Net.Mobile.Forms package (not served here): only the members the app calls.
// When IsScanning turns true the view "scans" what MobileBarcodeScanner.ScanResultText (ZENLANOR_SCAN_RESULT) names and
// raises OnScanResult with it once, from a worker thread as the camera's frame callback does; with no text set
// nothing is ever found and the event stays silent (the user cancels from the page).
using System.Threading.Tasks;
using Xamarin.Forms;
using ZXing.Mobile;

namespace ZXing.Net.Mobile.Forms
{
    public delegate void ScanResultDelegate(Result result);

    public class ZXingScannerView : View
    {
        public static readonly BindableProperty IsScanningProperty =
            BindableProperty.Create(nameof(IsScanning), typeof(bool), typeof(ZXingScannerView), false,
                propertyChanged: (b, o, n) => ((ZXingScannerView)b).OnIsScanningChanged((bool)n));

        public event ScanResultDelegate OnScanResult;

        public bool IsScanning
        {
            get => (bool)GetValue(IsScanningProperty);
            set => SetValue(IsScanningProperty, value);
        }

        public MobileBarcodeScanningOptions Options { get; set; }

        void OnIsScanningChanged(bool scanning)
        {
            if (!scanning)
                return;
            var result = MobileBarcodeScanner.CreateResult(Options);
            if (result == null)
                return;
            Task.Run(() =>
            {
                if (IsScanning)
                    OnScanResult?.Invoke(result);
            });
        }
    }
}
