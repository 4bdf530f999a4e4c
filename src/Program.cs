/*
 * Holds program-wide settings as public static fields that other code can read or change at run
 * time, then starts the Windows Forms message loop on a splash screen form.
 */
using System;
using System.Windows.Forms;

namespace prj3DFilesBrowser
{
    static class Program
    {
        public static int MAX_DELAY_IN_SEARCHING = 500;
        public static int DELAY_WHEN_ZOOMING = 100;
        public static int DELAY_REQUIRED_TO_CHANGE_HIERARCHY = 800;

        public static float ANGLE_OF_VIEW = 70.0f;

        public static float ORIGIN_OF_SCROLL = 0.78f;
        public static float SCROLL_RANGE_MUTLIPLIER = 1.0f;

        public static bool bAntiAliasing = false;

        public static string[] sSupportedFileTypes = new string[] { "*.jpg", "*.bmp", "*.gif" };

        public static float DEFAULT_DOCUMENT_WIDTH = 1.0f;
        /// <summary>
        /// Width 1.0 to height 0.75 is a 4:3 shape, the same ratio as the 64 by 48 default texture.
        /// </summary>
        public static float DEFAULT_DOCUMENT_HEIGHT = 0.75f;

        public static int DEFAULT_TEXTURE_WIDTH = 64;
        public static int DEFAULT_TEXTURE_HEIGHT = 48;

        public static int RESOLUTION_MULTIPLIER_WHEN_NOT_HIRES = 4;
        public static int RESOLUTION_MULTIPLIER_WHEN_HIRES = 12;

        public static Object MainRenderLock = new Object();
        
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            // This must run before any window is created, or Windows Forms throws.
            Application.SetCompatibleTextRenderingDefault(false);
            // Blocks until the splash form closes.
            Application.Run(new SplashScreenForm());
        }
    }
}
