// Stand-in for SkiaSharp.Views.Forms' SKCanvasView: a view whose PaintSurface handlers draw on a
// real SkiaSharp raster surface; the device paints it at its size with Paint.
using System;
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
    public class SKCanvasView : View
    {
        public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;

        public SKBitmap Paint(int width, int height)
        {
            var info = new SKImageInfo(width, height);
            var bitmap = new SKBitmap(info);
            using (var surface = SKSurface.Create(info, bitmap.GetPixels(), bitmap.RowBytes))
            {
                PaintSurface?.Invoke(this, new SKPaintSurfaceEventArgs(surface, info));
                surface.Canvas.Flush();
            }
            return bitmap;
        }
    }

    public class SKPaintSurfaceEventArgs : EventArgs
    {
        public SKPaintSurfaceEventArgs(SKSurface surface, SKImageInfo info)
        {
            Surface = surface;
            Info = info;
        }

        public SKSurface Surface { get; }
        public SKImageInfo Info { get; }
    }

    public static class Extensions
    {
        public static SKColor ToSKColor(this Color color)
            => new SKColor((byte)(color.R * 255), (byte)(color.G * 255), (byte)(color.B * 255), (byte)(color.A * 255));
    }
}
