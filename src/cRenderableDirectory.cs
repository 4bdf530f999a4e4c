/*
 * Builds a folder's card by painting its label into a bitmap at the non-hires texture size and
 * passing that bitmap, with the default document size, to the file-system card base. The label is
 * drawn white and bold, centred both ways, on a steel-blue fill.
 */
using System.Drawing;

namespace prj3DFilesBrowser
{
    /// <summary>
    /// A folder's card: its label written on a plain texture of the default document size.
    /// </summary>
    internal class cRenderableDirectory : cRenderableFileSystemObject
    {
        public cRenderableDirectory(float x, float y, float z, string name, string label, string path)
            : base(x, y, z, name, label, path,
                   DrawLabel(label),
                   new SizeF(Program.DEFAULT_DOCUMENT_WIDTH, Program.DEFAULT_DOCUMENT_HEIGHT))
        {
        }

        /// <summary>
        /// Static because it runs in the base-constructor call, before the instance exists; the
        /// bitmap it returns is handed on and not disposed here.
        /// </summary>
        private static Bitmap DrawLabel(string label)
        {
            Bitmap bitmap = new Bitmap(Program.DEFAULT_TEXTURE_WIDTH * Program.RESOLUTION_MULTIPLIER_WHEN_NOT_HIRES,
                                       Program.DEFAULT_TEXTURE_HEIGHT * Program.RESOLUTION_MULTIPLIER_WHEN_NOT_HIRES);
            using (Graphics graphics = Graphics.FromImage(bitmap))
            using (Font font = new Font(FontFamily.GenericSansSerif, 20, FontStyle.Bold, GraphicsUnit.Pixel))
            using (StringFormat format = new StringFormat())
            {
                format.Alignment = StringAlignment.Center;
                format.LineAlignment = StringAlignment.Center;
                graphics.Clear(Color.SteelBlue);
                // A label too wide for one line wraps within the rectangle, as the format sets no
                // NoWrap flag; the font stays 20 pixels tall whatever the texture multiplier.
                graphics.DrawString(label, font, Brushes.White, new RectangleF(0, 0, bitmap.Width, bitmap.Height), format);
            }
            return bitmap;
        }
    }
}
