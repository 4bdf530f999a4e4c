/*
 * Grabs the primary screen once, on demand, by copying its pixels through GDI+ into a new bitmap
 * that the caller then owns.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace StaticFunctions
{
    public static class ScreenCapture
    {
        /// <summary>
        /// A 24bpp picture of the primary screen.
        /// </summary>
        public static Image CaptureScreen()
        {
            Rectangle bounds = Screen.PrimaryScreen.Bounds;
            Bitmap screenshot = new Bitmap(bounds.Width, bounds.Height, PixelFormat.Format24bppRgb);
            // Only the drawing surface is released here; the bitmap outlives it and leaves with
            // the caller.
            using (Graphics graphics = Graphics.FromImage(screenshot))
                graphics.CopyFromScreen(bounds.Location, Point.Empty, bounds.Size);
            return screenshot;
        }
    }
}
