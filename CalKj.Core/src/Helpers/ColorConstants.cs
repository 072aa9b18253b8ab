/*
 * Shared static colours: a light green given by hue, saturation and lightness, and one red at two
 * alpha levels, 180 and 100.
 */
using Xamarin.Forms;

namespace CalKj.Core.Helpers
{
    public static class ColorConstants
    {
        public static Color PaleGreen = Color.FromHsla(100/360f, .75, 0.82f, 1.0);

        public static Color PaleRed = Color.FromRgba(255, 40, 40, 180);
        public static Color PaleRedDisabled = Color.FromRgba(255, 40, 40, 100);
    }
}
