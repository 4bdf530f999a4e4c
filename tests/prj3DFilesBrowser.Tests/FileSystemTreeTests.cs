/*
 * Exercises the tree of renderable file-system nodes against real temporary folders. Each test
 * builds a hidden root for a folder, expands it through the Expand helper, and checks the
 * children's names, order, positions and the shared render list. Expansion runs on a worker task
 * with a time limit, so a blocking message fails the test instead of hanging it. Picture sizes,
 * nested folders, the drive list for an empty path and a folder whose contents change while it is
 * listed are each checked on their own.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace prj3DFilesBrowser.Tests
{
    public class FileSystemTreeTests
    {
        /// <summary>
        /// Every node built by Root adds its documents to this list. xUnit makes a new test-class
        /// instance per test, so each test starts with an empty list.
        /// </summary>
        private readonly cThreadSafeList<cRenderable> _renderList = new cThreadSafeList<cRenderable>();

        // A hidden root standing for the folder, as the browser's own root is hidden
        private cTreeOfRenderableFileSystemObjects Root(string folder)
        {
            return new cTreeOfRenderableFileSystemObjects(folder, "Root", null,
                cTreeOfRenderableFileSystemObjects.DocumentTypeEnum.Directory, _renderList, true);
        }

        // An error message would wait for a click: a hang fails the test instead
        private static cTreeOfRenderableFileSystemObjects[] Expand(cTreeOfRenderableFileSystemObjects node)
        {
            // Wait returns false if Expand has not finished after 60 seconds, and the assert then
            // fails with the given message.
            Assert.True(Task.Run(() => node.Expand()).Wait(TimeSpan.FromSeconds(60)), "Expand did not finish");
            return node.Children.SyncGetItems();
        }

        private static string[] Names(cTreeOfRenderableFileSystemObjects[] nodes)
        {
            return nodes.Select(node => node.Document.Name).ToArray();
        }

        [Fact]
        public void ExpandListsFoldersWithPicturesThenPicturesByTypeAndCollapseRemovesThem()
        {
            string folder = Pictures.NewFolder();
            Pictures.Write(Path.Combine(folder, "Holidays"), "beach.jpg", 40, 30);
            Directory.CreateDirectory(Path.Combine(folder, "Empty"));
            Pictures.Write(folder, "green.gif", 40, 30);
            Pictures.Write(folder, "blue.bmp", 40, 30);
            Pictures.Write(folder, "red.jpg", 40, 30);
            File.WriteAllText(Path.Combine(folder, "notes.txt"), "not a picture");
            cTreeOfRenderableFileSystemObjects root = Root(folder);

            cTreeOfRenderableFileSystemObjects[] children = Expand(root);

            // "Empty" and "notes.txt" are left out. The folder with a picture comes first, and the
            // pictures follow in jpg, bmp, gif order rather than by name.
            Assert.Equal(new[] { "Holidays", "red.jpg", "blue.bmp", "green.gif" }, Names(children));
            Assert.Equal(cTreeOfRenderableFileSystemObjects.DocumentTypeEnum.Directory, children[0].DocumentType);
            for (int i = 0; i < children.Length; i++)
            {
                // Children of the root sit at X 1.3, and their children at 2.6. Y steps down by
                // 0.3 per place, so the fourth child (i = 3) is at -0.9.
                Assert.Equal(1.3f, children[i].Document.X, 4);
                Assert.Equal(-0.3f * i, children[i].Document.Y, 4);
                Assert.Equal(0f, children[i].Document.Z);
                Assert.Equal(i, children[i].NumberAmongBrothers);
            }
            // Expanding adds each child's document to the shared render list, in the same order as
            // the children.
            Assert.Equal(children.Select(child => (cRenderable)child.Document), _renderList.SyncGetItems());

            cTreeOfRenderableFileSystemObjects[] grandChildren = Expand(children[0]);
            Assert.Equal(new[] { "beach.jpg" }, Names(grandChildren));
            Assert.Equal(2.6f, grandChildren[0].Document.X, 4);
            // Four documents from the first expansion plus beach.jpg from the second make five.
            Assert.Equal(5, _renderList.Count);

            // Collapsing the root also removes the grandchild's document, so the list ends up
            // empty rather than holding one.
            root.Collapse();
            Assert.Equal(0, root.Children.Count);
            Assert.Empty(_renderList.SyncGetItems());
        }

        [Fact]
        public void PictureCardsKeepThePictureProportionsWithinTheDefaultDocument()
        {
            // The trailing separator is needed because the image file's path is its folder string
            // followed by its name.
            string folder = Pictures.NewFolder() + Path.DirectorySeparatorChar;
            Pictures.Write(folder, "wide.jpg", 400, 100);
            Pictures.Write(folder, "tall.gif", 150, 300);

            cRenderableImageFile wide = new cRenderableImageFile(0, 0, 0, "wide.jpg", "", folder, false);
            cRenderableImageFile tall = new cRenderableImageFile(0, 0, 0, "tall.gif", "", folder, true);

            // A 400 by 100 picture has a ratio of 4, so a width of 1.0 gives a height of 0.25. A
            // 150 by 300 picture, capped at a height of 0.75, gets a width of 0.75 × 0.5 = 0.375.
            Assert.Equal(1.0f, wide.DocumentSize.Width, 4);
            Assert.Equal(0.25f, wide.DocumentSize.Height, 4);
            Assert.Equal(0.375f, tall.DocumentSize.Width, 4);
            Assert.Equal(0.75f, tall.DocumentSize.Height, 4);
        }

        [Fact]
        public void ExpandFollowsFoldersTwoLevelsDownToTheirPictures()
        {
            string folder = Pictures.NewFolder();
            string picture = Pictures.Write(Path.Combine(folder, "Outer", "Inner"), "deep.jpg", 40, 30);

            cTreeOfRenderableFileSystemObjects outer = Assert.Single(Expand(Root(folder)));
            cTreeOfRenderableFileSystemObjects inner = Assert.Single(Expand(outer));
            cTreeOfRenderableFileSystemObjects deep = Assert.Single(Expand(inner));

            Assert.Equal(new[] { "Outer", "Inner", "deep.jpg" }, Names(new[] { outer, inner, deep }));
            // A node's Document.Path ends with a separator, so joining it to Name gives back the
            // full file path.
            Assert.Equal(picture, deep.Document.Path + deep.Document.Name);
        }

        [Fact]
        public void ExpandingTheNodeWithoutPathListsEveryDrive()
        {
            DriveInfo[] drives = DriveInfo.GetDrives();

            cTreeOfRenderableFileSystemObjects[] children = Expand(Root(""));

            Assert.Equal(drives.Length, children.Length);
            // The drives come out in the reverse of DriveInfo.GetDrives order.
            Assert.Equal(drives.Reverse().Select(drive => drive.Name), children.Select(child => child.Document.Name));
            // A label ends with the drive name in brackets, without its backslash: "C:\" gives "
            // (C:)".
            Assert.All(children, child => Assert.EndsWith(" (" + child.Document.Name.TrimEnd('\\') + ")", child.Document.Label));
        }

        [Fact]
        public void AFolderThatVanishesDuringTheSearchIsLeftOut()
        {
            string folder = Pictures.NewFolder();
            Pictures.Write(Path.Combine(folder, "Holidays"), "beach.jpg", 40, 30);
            Pictures.Write(folder, "red.jpg", 40, 30);
            // The listing of a process's open files holds the listing's own folder, closed once listed
            Process.Start("ln", "-s /proc/self/fd " + Path.Combine(folder, "Vanishing")).WaitForExit();

            // The link's target changes between being seen and being listed, and that entry gets
            // no node, while the rest of the folder is still listed.
            Assert.Equal(new[] { "Holidays", "red.jpg" }, Names(Expand(Root(folder))));
        }
    }
}
