/*
 * Code-behind for a page with two SkiaSharp canvases, each filled with a centred circle. One
 * circle is always PrimaryBlue. The other is coloured by MoreInfoPageModel's daily intake
 * percentage, shifting hue from 100 at 0% down to 0 at 100% and above.
 */
using System.Windows;
using CalKj.Core.Effects;
using CalKj.Core.PageModels;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalKj.Core.Pages
{
    [XamlCompilation(XamlCompilationOptions.Skip)]
    public partial class MoreInfoPage : BasePage
    {
        
        public MoreInfoPage()
        {
            InitializeComponent();
        }

        void DailyIntake_OnPainting(object sender, SKPaintSurfaceEventArgs e)
        {
            var viewModel = PageModelAs<MoreInfoPageModel>();
            var color = GetDailyIntakeColor(viewModel.DailyIntakePercentage);
            DrawFullCircle(e, color);
        }

        void Weight_OnPainting(object sender, SKPaintSurfaceEventArgs e)
        {
            var color = (Color)App.Current.Resources["PrimaryBlue"];
            DrawFullCircle(e, color.ToSKColor());
        }

        void DrawFullCircle(SKPaintSurfaceEventArgs e, SKColor color)
        {
            var canvas = e.Surface.Canvas;
            canvas.Clear(SkiaSharp.SKColors.Transparent);
            using var paint = new SKPaint
            {
                IsAntialias = true,
                Style = SKPaintStyle.Fill,
                Color =  color
            };
            
            // The radius is half the height, so on a surface wider than tall the circle touches
            // top and bottom. Integer division drops the half: a height of 51 gives a centre y and
            // radius of 25.
            canvas.DrawCircle(e.Info.Width / 2, e.Info.Height / 2, e.Info.Height / 2, paint);
        }

        SKColor GetDailyIntakeColor(double intakePercent)
        {
            // Hue falls as intake rises: 30% gives hue 70, 120% gives -20 clamped to 0, and -10%
            // gives 110 clamped to 100. Saturation 91 and value 90 stay fixed.
            var colorValue = (float)(100d - intakePercent);
            
            if (colorValue < 0)
            {
                colorValue = 0;
            }
            else if(colorValue > 100)
            {
                colorValue = 100;
            }
            
            return SKColor.FromHsv(colorValue, 91f, 90f);
        }
    }
}
