/*
 * Reads an image file to get its pixel size or a resized thumbnail. Both methods open the file,
 * decode it with Image.FromStream, and turn a decode failure into an Exception that names the path
 * and keeps the original as its inner exception. The stream is closed before that exception is
 * thrown.
 */
using System;
using System.Drawing;
using System.IO;

namespace StaticFunctions
{
    public static class cStaticFunctions
    {
        //-----------------------------------------------
        // GetImageSize(string imagePath)
        //
        public static Size GetImageSize(string imagePath)
        {
            FileStream fileStream = File.OpenRead(imagePath);

            Image fullSizeImage;
            try
            {
                // The false arguments turn off embedded colour management and full validation of
                // the image data.
                fullSizeImage = Image.FromStream(fileStream, false, false);
            }
            catch (Exception e)
            {
                fileStream.Close();
                throw new Exception("Unable to display the picture located at the following location:\n\n" + imagePath + "\n\nThe file may be corrupted, or the extension may be wrong.", e);
            }

            // The size is copied out before Dispose, because the width and height cannot be read
            // from a disposed Image.
            Size retVal = new Size(fullSizeImage.Width, fullSizeImage.Height);
            fullSizeImage.Dispose();

            fileStream.Close();

            return retVal;
        }

        //-----------------------------------------------
        // GetThumbnailImage(string imagePath, int thumbWidth, int thumbHeight)
        //
        public static Bitmap GetThumbnailImage(string imagePath, int thumbWidth, int thumbHeight)
        {
            FileStream fileStream = File.OpenRead(imagePath);

            Image fullSizeImage;
            try
            {
                fullSizeImage = Image.FromStream(fileStream, false, false);
            }
            catch (Exception e)
            {
                fileStream.Close();
                throw new Exception("Unable to display the picture located at the following location:\n\n" + imagePath + "\n\nThe file may be corrupted, or the extension may be wrong.", e);
            }

            Image.GetThumbnailImageAbort callback = new Image.GetThumbnailImageAbort(ThumbnailCallback);

            // The width and height are used as given, so a 4000x3000 source asked for as 100x100
            // comes out stretched.
            Bitmap retVal = (Bitmap)fullSizeImage.GetThumbnailImage(thumbWidth, thumbHeight, callback, IntPtr.Zero);

            fullSizeImage.Dispose();
            fileStream.Close();


            return retVal;
        }


        // This callback function is required to call GetThumbnailImage
        private static bool ThumbnailCallback()
        {
            // Returning false tells GetThumbnailImage not to stop early.
            return false;
        }
    }
}
