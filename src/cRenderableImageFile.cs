using System;
using System.Drawing;
using System.Windows.Forms;
using StaticFunctions;

namespace prj3DFilesBrowser
{
    /// <summary>
    /// A picture's card. The picture is read from disk here, squeezed into a 4:3 texture, and the
    /// card keeps the picture's proportions within the default document size.
    /// </summary>
    internal class cRenderableImageFile : cRenderableFileSystemObject
    {
        public cRenderableImageFile(float x, float y, float z, string name, string label, string path, bool hires)
            : base(x, y, z, name, label, path,
                   LoadPicture(path + name, hires, out SizeF documentSize),
                   documentSize)
        {
        }

        /// <summary>
        /// A picture that cannot be read is reported in a message, and its card stays blank.
        /// </summary>
        private static Bitmap LoadPicture(string imagePath, bool hires, out SizeF documentSize)
        {
            int multiplier = hires ? Program.RESOLUTION_MULTIPLIER_WHEN_HIRES : Program.RESOLUTION_MULTIPLIER_WHEN_NOT_HIRES;
            int textureWidth = Program.DEFAULT_TEXTURE_WIDTH * multiplier;
            int textureHeight = Program.DEFAULT_TEXTURE_HEIGHT * multiplier;

            documentSize = new SizeF(Program.DEFAULT_DOCUMENT_WIDTH, Program.DEFAULT_DOCUMENT_HEIGHT);
            try
            {
                Size imageSize = cStaticFunctions.GetImageSize(imagePath);
                float scale = Math.Min(Program.DEFAULT_DOCUMENT_WIDTH / imageSize.Width,
                                       Program.DEFAULT_DOCUMENT_HEIGHT / imageSize.Height);
                documentSize = new SizeF(imageSize.Width * scale, imageSize.Height * scale);

                return cStaticFunctions.GetThumbnailImage(imagePath, textureWidth, textureHeight);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
                return new Bitmap(textureWidth, textureHeight);
            }
        }
    }
}
