using System.Drawing;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using System.Windows.Forms;

namespace prj3DFilesBrowser
{
    /// <summary>
    /// A flat image at the origin showing a scaled-down capture of the screen.
    /// </summary>
    class cRenderableDesktopScreenShot : cRenderableFlatImageWithReflection
    {
        const int TEXTURE_WIDTH = 800;
        const int TEXTURE_HEIGHT = 600;
        const float DOCUMENT_HEIGHT = 0.75f;

        public cRenderableDesktopScreenShot()
            : base(0, 0, 0,
                                               GetLowResVersionOfDesktop(),
                                               CalculateDocumentSize())
        {
        }

        /// <summary>
        /// The whole screen is squeezed into a fixed 800x600 bitmap whatever its aspect ratio.
        /// CalculateDocumentSize restores the proportions on the quad.
        /// </summary>
        private static Bitmap GetLowResVersionOfDesktop()
        {

            Image image_bmpScreenshot = StaticFunctions.ScreenCapture.CaptureScreen();
            /// <summary>create a new 24bpp bitmap to fit the screenshot</summary>
            Bitmap bmp_thumbnail = new Bitmap(TEXTURE_WIDTH, TEXTURE_HEIGHT);

            /// <summary>copy this 24bpp screenshot to the thumbsize 24bpp bitmap
            /// using a graphics class, scaling the image in the process,
            /// which uses bilinear filtering by default.</summary>
            Graphics gfx_thumbnail = Graphics.FromImage(bmp_thumbnail);
            gfx_thumbnail.DrawImage(image_bmpScreenshot,
                //fit it into this rectangle
                new Rectangle(0, 0, TEXTURE_WIDTH, TEXTURE_HEIGHT),
                //use this portion of the src image
                new Rectangle(0, 0, image_bmpScreenshot.Width, image_bmpScreenshot.Height),
                //format of coordinates
                GraphicsUnit.Pixel);
            gfx_thumbnail.Dispose();
            image_bmpScreenshot.Dispose();

            return bmp_thumbnail;
        }
        /// <summary>
        /// Width is the document height times the primary monitor's aspect. For example, 1920x1080
        /// gives 0.75 * 1.778 ≈ 1.333 wide by 0.75 high. The float cast avoids integer division,
        /// which would give 1.
        /// </summary>
        private static SizeF CalculateDocumentSize()
        {
            return new SizeF(DOCUMENT_HEIGHT * ((float)SystemInformation.PrimaryMonitorSize.Width / SystemInformation.PrimaryMonitorSize.Height),
                DOCUMENT_HEIGHT);
        }
    }
}
