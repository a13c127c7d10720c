// Stand-in for Xamarin.Forms.Platform.Android's device info (Device.Info): the screen of a common phone,
// 1080 x 2400 pixels at 2.625 pixels per scaled unit, held upright.
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    sealed class AndroidDeviceInfo : DeviceInfo
    {
        const double Density = 2.625;
        static readonly Size _pixels = new Size(1080, 2400);

        public AndroidDeviceInfo()
        {
            CurrentOrientation = DeviceOrientation.Portrait;
        }

        public override Size PixelScreenSize => _pixels;

        public override Size ScaledScreenSize => new Size(_pixels.Width / Density, _pixels.Height / Density);

        public override double ScalingFactor => Density;
    }
}
