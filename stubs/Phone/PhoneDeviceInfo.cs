// Stands in for the Android device's screen as Xamarin.Forms sees it: a 1080 x 1920 phone at
// density 3, in portrait.
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Rendator.Phone
{
    /// <summary>
    /// The screen's size for Xamarin.Forms.
    /// </summary>
    public class PhoneDeviceInfo : DeviceInfo
    {
        public const int Width = 360;
        public const int Height = 640;

        public override Size PixelScreenSize => new Size(Width * ScalingFactor, Height * ScalingFactor);

        public override Size ScaledScreenSize => new Size(Width, Height);

        public override double ScalingFactor => 3;
    }
}
