// Stand-in for the ZXing.Net.Mobile package (not served here): only the members the app calls. The core types
// (Result, BarcodeFormat, EncodingOptions) are the served ZXing.Net package's.
// The camera is the device's, so what it "sees" is a setting of the stand-in: MobileBarcodeScanner.ScanResultText
// in code, or the environment variable ZENLANOR_SCAN_RESULT (read at first use). Scan returns a Result with that
// text, in the first format the options allow (QR_CODE if none); with no text set the user cancelled: null.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ZXing;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanner
    {
        /// <summary>The text of the code in front of the camera; null means the user cancels the scan.</summary>
        public static string ScanResultText { get; set; } = Environment.GetEnvironmentVariable("ZENLANOR_SCAN_RESULT") is string text && text.Length > 0 ? text : null;

        public string FlashButtonText { get; set; }

        public string TopText { get; set; }

        public Task<Result> Scan(MobileBarcodeScanningOptions options)
        {
            return Task.FromResult(CreateResult(options));
        }

        internal static Result CreateResult(MobileBarcodeScanningOptions options)
        {
            var text = ScanResultText;
            if (text == null)
                return null;
            var format = options?.PossibleFormats?.FirstOrDefault() ?? BarcodeFormat.QR_CODE;
            return new Result(text, System.Text.Encoding.UTF8.GetBytes(text), null, format);
        }
    }

    public class MobileBarcodeScanningOptions
    {
        public List<BarcodeFormat> PossibleFormats { get; set; } = new List<BarcodeFormat>();

        public bool? TryHarder { get; set; }

        public bool UseNativeScanning { get; set; }
    }
}
