/*
 * Checks that Escape on the splash screen ends its message loop, by running the form on its own
 * STA thread and raising the protected key handler once the form is shown.
 */
using System;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace prj3DFilesBrowser.Tests
{
    public class SplashScreenTests
    {
        [Fact]
        public void EscapeOnTheSplashEndsTheProgram()
        {
            // Run as Program.Main runs it, on a thread of its own; Escape comes once it is shown
            Thread splashThread = new Thread(() =>
            {
                SplashScreenForm splash = new SplashScreenForm();
                splash.Shown += delegate
                {
                    // OnKeyDown is protected, so reflection calls it as a real Escape key press
                    // would.
                    typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance)
                                   .Invoke(splash, new object[] { new KeyEventArgs(Keys.Escape) });
                };
                Application.Run(splash);
            });
            // As a background thread, a splash that never closes cannot keep the test process
            // alive.
            splashThread.IsBackground = true;
            splashThread.SetApartmentState(ApartmentState.STA);
            splashThread.Start();

            // Join returns false if Application.Run has not returned within 30 seconds.
            Assert.True(splashThread.Join(TimeSpan.FromSeconds(30)), "Application.Run did not return");
        }
    }
}
