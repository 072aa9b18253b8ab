/*
 * Draws a single vertical line in the app's PrimaryBlue resource colour on a SkiaSharp canvas.
 */
using System.Drawing;
using System.Windows;
using Microsoft.AppCenter.Crashes;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Color = Xamarin.Forms.Color;

namespace CalKj.Core.Pages
{
    [XamlCompilation(XamlCompilationOptions.Skip)]
    public partial class BodyInfoPage : BasePage
    {
        public BodyInfoPage()
        {
            InitializeComponent();
        }

        void HeartRate_OnPainting(object sender, SKPaintSurfaceEventArgs e)
        {
            Color color = (Color)App.Current.Resources["PrimaryBlue"];
            var canvas = e.Surface.Canvas;
            // Clearing to transparent first stops earlier paints from showing through when the
            // surface is redrawn.
            canvas.Clear(SkiaSharp.SKColors.Transparent);
            using var paint = new SkiaSharp.SKPaint
            {
                IsAntialias = true,
                Style = SkiaSharp.SKPaintStyle.Stroke,
                Color = color.ToSKColor(),
                StrokeWidth = 2f
            };

            // Info.Width is an int, so Width / 2 is integer division: a 101-pixel-wide surface
            // puts the top-to-bottom line at x = 50.
            canvas.DrawLine(e.Info.Width / 2, 0f, e.Info.Width / 2, e.Info.Height, paint);
        }
    }
}
