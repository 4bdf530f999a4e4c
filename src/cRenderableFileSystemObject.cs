using System.Drawing;

namespace prj3DFilesBrowser
{
    /// <summary>
    /// A card standing for a file or a folder. Path + Name is its full path.
    /// </summary>
    internal class cRenderableFileSystemObject : cRenderableFlatImageWithReflection
    {
        private string _name;
        private string _label;
        private string _path;

        public cRenderableFileSystemObject(float x, float y, float z, string name, string label, string path, Bitmap bitmap, SizeF documentSize)
            : base(x, y, z, bitmap, documentSize)
        {
            _name = name;
            _label = label;
            _path = path;
        }

        public string Name { get { return _name; } }
        public string Label { get { return _label; } }
        public string Path { get { return _path; } }
    }
}
