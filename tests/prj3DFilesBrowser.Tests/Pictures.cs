/*
 * Creates the files the tests read. NewFolder makes a new empty folder under the temp path, and
 * Write saves a one-colour bitmap of the given size in the format its extension names, creating
 * the folder first if it is missing.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace prj3DFilesBrowser.Tests
{
    // A folder made for one test, and pictures written into it
    internal static class Pictures
    {
        public static string NewFolder()
        {
            // The "N" format gives 32 hex digits with no hyphens, so each test gets a folder of
            // its own.
            string folder = Path.Combine(Path.GetTempPath(), "prj3DFilesBrowser.Tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        public static string Write(string folder, string name, int width, int height)
        {
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, name);
            // Any extension other than .bmp or .gif, .jpg included, is saved as JPEG.
            ImageFormat format = name.EndsWith(".bmp") ? ImageFormat.Bmp : name.EndsWith(".gif") ? ImageFormat.Gif : ImageFormat.Jpeg;
            using (Bitmap bitmap = new Bitmap(width, height))
            {
                using (Graphics graphics = Graphics.FromImage(bitmap))
                    graphics.Clear(Color.Orange);
                bitmap.Save(path, format);
            }
            return path;
        }
    }
}
