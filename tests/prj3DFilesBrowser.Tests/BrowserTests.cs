using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// The browser uses the one screen and the one mouse pointer
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace prj3DFilesBrowser.Tests
{
    public class BrowserTests
    {
        private readonly c3DFilesBrowser _browser = new c3DFilesBrowser();
        private readonly Thread _browserThread;

        public BrowserTests()
        {
            _browserThread = new Thread(_browser.Start);
            _browserThread.Start();
            // The form is maximized once shown: the mouse maths takes it as the whole screen
            WaitFor(() => Renderer != null && Renderer.DeviceLoaded && Renderer.Form.Bounds == Screen.PrimaryScreen.Bounds);
        }

        private T Field<T>(string name)
        {
            return (T)typeof(c3DFilesBrowser).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_browser);
        }

        private object Call(string name, params object[] arguments)
        {
            return typeof(c3DFilesBrowser).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(_browser, arguments);
        }

        private cRenderer Renderer { get { return Field<cRenderer>("_renderer"); } }

        private static void WaitFor(Func<bool> condition)
        {
            DateTime timeLimit = DateTime.Now.AddSeconds(60);
            while (!condition())
            {
                Assert.True(DateTime.Now < timeLimit, "timed out");
                Thread.Sleep(50);
            }
        }

        // The pointer rests at the centre of the full-screen renderer, and the camera arrives
        private void PointAtCentreAndWait()
        {
            Cursor.Position = new Point(Renderer.Form.Width / 2, Renderer.Form.Height / 2);
            Call("OnMouseMove", null, null);
            WaitFor(() => !Field<bool>("_preventClick") && Renderer.DistanceToDestination < 0.001);
        }

        private void Click()
        {
            Call("OnMouseClick", null, null);
            Thread.Sleep(100);
            WaitFor(() => !Field<bool>("_preventClick"));
        }

        // A folder of six pictures is added to the first level, where it is the nearest card, and
        // clicked: the view frames its pictures
        private cTreeOfRenderableFileSystemObjects ExpandAFolderOfPictures()
        {
            string folder = Pictures.NewFolder();
            for (int i = 0; i < 6; i++)
                Pictures.Write(folder, "picture" + i + ".jpg", 400, 300);
            Field<cTreeOfRenderableFileSystemObjects>("_fileSystemTree").AddChild(folder, "Pictures",
                cTreeOfRenderableFileSystemObjects.DocumentTypeEnum.Directory);

            PointAtCentreAndWait();
            Click();
            cTreeOfRenderableFileSystemObjects folderInView = Field<cTreeOfRenderableFileSystemObjects>("_parentNodeForViewport");
            Assert.Equal("Pictures", folderInView.Document.Label);
            return folderInView;
        }

        private cTreeOfRenderableFileSystemObjects PickNode(Point pixel)
        {
            return (cTreeOfRenderableFileSystemObjects)Call("pickNode", pixel, Renderer.Device, Renderer.DeviceLock);
        }

        // A pixel where the pointer can rest with the condition holding. The camera follows the
        // pointer's scroll value alone, so it is framed, as the program frames it, for one scroll
        // value after another, and the pixels of that value are asked; the pointer does not move.
        private Point FindRestingPixel(Func<Point, bool> condition)
        {
            Size screen = Renderer.Form.ClientSize;
            Point[] pixels = (from y in Enumerable.Range(0, screen.Height / 4)
                              from x in Enumerable.Range(0, screen.Width)
                              select new Point(x, y * 4)).ToArray();
            float[] scrolls = pixels.Select(pixel => (float)Call("calculateScrollPositionFromMouseCoordinates", pixel)).ToArray();
            for (int y = 0; y < screen.Height; y += screen.Height / 8)
            {
                float scroll = (float)Call("calculateScrollPositionFromMouseCoordinates", new Point(screen.Width / 2, y));
                Call("updateCameraPositionUnzoomed", scroll, Field<cTreeOfRenderableFileSystemObjects>("_parentNodeForViewport"));
                WaitFor(() => Renderer.DistanceToDestination < 0.001);
                Point[] found = pixels.Where((pixel, i) => Math.Abs(scrolls[i] - scroll) < 0.0005f && condition(pixel)).ToArray();
                if (found.Length > 0)
                    return found[found.Length / 2];
            }
            Assert.Fail("no pixel found");
            return Point.Empty;
        }

        [Fact]
        public void StartBuildsTheSceneAndEscapeGlidesBackAndEnds()
        {
            cRenderable[] scene = Field<cThreadSafeList<cRenderable>>("_threadSafeListOfObjects").SyncGetItems();

            Assert.IsType<cRenderableDesktopScreenShot>(scene[0]);
            Assert.Equal(new[] { "Desktop", "My Documents", "My Computer" },
                         scene.Skip(1).Select(item => ((cRenderableDirectory)item).Label));

            Call("OnKeyDown", null, new KeyEventArgs(Keys.Escape));

            Assert.True(_browserThread.Join(TimeSpan.FromSeconds(30)), "Start did not return");
        }

        [Fact]
        public void AClickedPictureIsShownFullSizeUntilClickedAgain()
        {
            cThreadSafeList<cRenderable> scene = Field<cThreadSafeList<cRenderable>>("_threadSafeListOfObjects");
            ExpandAFolderOfPictures();

            // The picture under the pointer comes up at high resolution and the cards in front are hidden
            PointAtCentreAndWait();
            Click();
            WaitFor(() => Field<bool>("_viewingAFile"));
            cTreeOfRenderableFileSystemObjects viewed = Field<cTreeOfRenderableFileSystemObjects>("_fileBeingViewed");
            cTreeOfRenderableFileSystemObjects[] brothers = viewed.Parent.Children.SyncGetItems();
            Assert.Equal(6, brothers.Length);
            Assert.Contains(brothers, brother => !brother.Document.Visible);
            Assert.All(brothers, brother => Assert.Equal(brother.NumberAmongBrothers <= viewed.NumberAmongBrothers, brother.Document.Visible));
            cRenderableImageFile hires = Field<cRenderableImageFile>("_hiresPicture");
            Assert.Contains(hires, scene.SyncGetItems());
            Assert.Equal(viewed.Document.Path + viewed.Document.Name, hires.Path + hires.Name);

            // Picking, from the camera in front of the picture: its centre is hit, beside it is not
            WaitFor(() => Renderer.DistanceToDestination < 0.001);
            Size screen = Renderer.Form.ClientSize;
            Assert.True(viewed.Document.checkIntersection(screen.Width / 2, screen.Height / 2, Renderer.Device, Renderer.DeviceLock));
            Assert.False(viewed.Document.checkIntersection(screen.Width - 5, screen.Height / 2, Renderer.Device, Renderer.DeviceLock));
            Assert.False(viewed.Document.checkIntersection(screen.Width / 2, 5, Renderer.Device, Renderer.DeviceLock));

            // Clicking it again leaves the full-size view
            Click();
            Assert.False(Field<bool>("_viewingAFile"));
            Assert.All(brothers, brother => Assert.True(brother.Document.Visible));
            Assert.DoesNotContain(hires, scene.SyncGetItems());

            Renderer.Form.Invoke(new MethodInvoker(Renderer.Form.Close));
            Assert.True(_browserThread.Join(TimeSpan.FromSeconds(30)), "Start did not return");
        }

        [Fact]
        public void RestingOnAnEntryOfTheRootBringsTheRootBackInView()
        {
            cTreeOfRenderableFileSystemObjects root = Field<cTreeOfRenderableFileSystemObjects>("_fileSystemTree");
            cTreeOfRenderableFileSystemObjects pictures = ExpandAFolderOfPictures();
            // The pointer moves over the pictures before it rests on an entry of the root. It moves
            // again once the camera has arrived, because on the way the centre may still be over
            // an entry of the root
            PointAtCentreAndWait();
            Call("OnMouseMove", null, null);
            Assert.Same(pictures, Field<cTreeOfRenderableFileSystemObjects>("_lastParent"));

            Cursor.Position = FindRestingPixel(pixel => PickNode(pixel)?.Parent == root);
            Call("OnMouseMove", null, null);

            Assert.Same(pictures, Field<cTreeOfRenderableFileSystemObjects>("_parentNodeForViewport"));
            WaitFor(() => Field<cTreeOfRenderableFileSystemObjects>("_parentNodeForViewport") == root);

            Renderer.Form.Invoke(new MethodInvoker(Renderer.Form.Close));
            Assert.True(_browserThread.Join(TimeSpan.FromSeconds(30)), "Start did not return");
        }

        [Fact]
        public void AClickOnTheDesktopCaptureGlidesBackAndEnds()
        {
            cRenderableDesktopScreenShot desktop = Field<cRenderableDesktopScreenShot>("_desktopScreenShot");
            Cursor.Position = FindRestingPixel(pixel => PickNode(pixel) == null &&
                                                        desktop.checkIntersection(pixel.X, pixel.Y, Renderer.Device, Renderer.DeviceLock));

            Call("OnMouseClick", null, null);

            Assert.True(Field<bool>("_preventMouseMove"));
            Assert.True(_browserThread.Join(TimeSpan.FromSeconds(30)), "Start did not return");
        }
    }
}
