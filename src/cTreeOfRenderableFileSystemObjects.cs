using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using Direct3D = Microsoft.DirectX.Direct3D;
using StaticFunctions;

namespace prj3DFilesBrowser
{
    //----------------------------------------------
    // Class cThreadSafeList<type>
    // A simple way to make a list of a certain class thread-safe
    //----------------------------------------------
    class cThreadSafeList<type>
    {
        public delegate void ItemAddedEventHandler(type item);

        /// <summary>
        /// Raised on the thread that called Add.
        /// </summary>
        public event ItemAddedEventHandler ItemAdded;     // Event to notify about new item.

        private List<type> _list = new List<type>();
        protected object _listLock = new object();

        public void Add(type item)
        {
            lock (_listLock)
                _list.Add(item);

            // Raised after the lock is released, so handlers run without holding it, and another
            // thread may change the list first.
            OnItemAdded(item);
        }
        public void Remove(type item)
        {
            lock (_listLock)
                _list.Remove(item);
        }
        public void Clear()
        {
            lock (_listLock)
                _list.Clear();
        }
        public int Count
        {
            get
            {
                int retVal;

                lock (_listLock)
                    retVal = _list.Count;

                return retVal;
            }
        }
        /// <summary>
        /// Returns a copy taken under the lock, so callers such as Collapse can loop over it while
        /// the list is changed.
        /// </summary>
        public type[] SyncGetItems()
        {
            type[] retVal;

            lock (_listLock)
            {
                retVal = new type[_list.Count];
                for (int i = 0; i < _list.Count; i++)
                {
                    retVal[i] = _list[i];
                }
            }

            return retVal;
        }

        // Function to raise ItemAdded event
        protected virtual void OnItemAdded(type item)
        {
            // With no subscribers nothing is raised.
            if (ItemAdded != null)
                ItemAdded(item);
        }
    }

    //----------------------------------------------
    // Class cTreeOfRenderableFileSystemObjects
    // A tree of DirectX objects corresponding to the computer file tree.
    //----------------------------------------------
    class cTreeOfRenderableFileSystemObjects : IDisposable
    {
        public enum DocumentTypeEnum { File, Directory };

        private const float DISTANCE_BETWEEN_LEVELS_OF_HIERARCHY = 1.3F;      // Distance between the center
                                                                              // of a document and the center of its children.
        private const float DISTANCE_BETWEEN_BROTHERS = -0.3F;                // Distance between a document (to which belong
                                                                              // the tree) and one of the preceding sibling

        private const float MAX_NUMBER_OF_FOLDERS_TO_DISPLAY = 300f;
        private const float MAX_NUMBER_OF_FILES_TO_DISPLAY = 300f;


        private cRenderableFileSystemObject _document;
        private cThreadSafeList<cTreeOfRenderableFileSystemObjects> _children = new cThreadSafeList<cTreeOfRenderableFileSystemObjects>();
        private cTreeOfRenderableFileSystemObjects _parent;
        private DocumentTypeEnum _documentType;
        private int _hierarchyDepth;
        private int _numberAmongBrothers;
        private cThreadSafeList<cRenderable> _threadSafeListOfObjects;



        public cThreadSafeList<cTreeOfRenderableFileSystemObjects> Children { get { return _children; } set { _children = value; } }
        public cTreeOfRenderableFileSystemObjects Parent { get { return _parent; } set { _parent = value; } }
        public cRenderableFileSystemObject Document { get { return _document; } set { _document = value; } }
        public DocumentTypeEnum DocumentType { get { return _documentType; } }
        public float DistanceBetweenLevelsOfHierarchy { get { return DISTANCE_BETWEEN_LEVELS_OF_HIERARCHY; } }
        public float DistanceBetweenBrothers { get { return DISTANCE_BETWEEN_BROTHERS; } }
        public int HierarchyDepth { get { return _hierarchyDepth; } }
        public int NumberAmongBrothers { get { return _numberAmongBrothers; } }



        //--------------------------
        // Constructor
        //
        public cTreeOfRenderableFileSystemObjects(string name, string label, cTreeOfRenderableFileSystemObjects parent, DocumentTypeEnum documentType, cThreadSafeList<cRenderable> threadSafeListOfObjects, bool doNotDisplayOnScreen)
        {
            _threadSafeListOfObjects = threadSafeListOfObjects;

            // The child sits at parent X + 1.3, Y − 0.3 per sibling already present, and the same
            // Z. AddChild adds the node to Children only after this constructor, so Count here is
            // this node's index: the third child gets Y = parent Y − 0.6. A root sits at the
            // origin. Path is the parent's Path + Name with a trailing separator, so "C:\" +
            // "Photos" gives "C:\Photos\". A root, or a parent whose Path + Name is empty, gives
            // an empty Path.
            if (documentType == DocumentTypeEnum.Directory)
                _document = new cRenderableDirectory(parent == null ? 0 : parent.Document.X + DISTANCE_BETWEEN_LEVELS_OF_HIERARCHY,
                                                            parent == null ? 0 : parent.Document.Y + DISTANCE_BETWEEN_BROTHERS * parent.Children.Count,
                                                            parent == null ? 0 : parent.Document.Z,
                                                            name, label,
                                                            parent == null || parent.Document.Path + parent.Document.Name == "" ? "" :
                                                            addBackslashIfNecessary(parent.Document.Path + parent.Document.Name));
            else
                _document = new cRenderableImageFile(parent == null ? 0 : parent.Document.X + DISTANCE_BETWEEN_LEVELS_OF_HIERARCHY,
                                                                parent == null ? 0 : parent.Document.Y + DISTANCE_BETWEEN_BROTHERS * parent.Children.Count,
                                                                parent == null ? 0 : parent.Document.Z,
                                                                name,
                                                                "",
                                                                parent == null || parent.Document.Path + parent.Document.Name == "" ? "" :
                                                                addBackslashIfNecessary(parent.Document.Path + parent.Document.Name), false);

            _parent = parent;
            _documentType = documentType;

            _hierarchyDepth = (parent == null ? 0 : parent._hierarchyDepth + 1);
            // This is the same count as the Y offset above, taken before this node joins its
            // parent's Children.
            _numberAmongBrothers = (parent == null ? 0 : parent.Children.Count);

            // Hidden nodes never enter the render list, so the Remove in Dispose then finds
            // nothing.
            if ( ! doNotDisplayOnScreen )
                lock (Program.MainRenderLock)
                    threadSafeListOfObjects.Add(_document);
        }

        //--------------------------
        // AddChild
        //
        public void AddChild(string name, string label, DocumentTypeEnum type)
        {
            cTreeOfRenderableFileSystemObjects newDocument = new cTreeOfRenderableFileSystemObjects(name, label, this, type, _threadSafeListOfObjects, false);
            // The node is added after its constructor read Children.Count, which keeps indices 0,
            // 1, 2... in insertion order.
            _children.Add(newDocument);
        }

        //------------------------------------------
        // Dispose
        //
        public void Dispose()
        {
            // Children go first, so the whole subtree leaves the render list, not just this node.
            Collapse();

            _threadSafeListOfObjects.Remove(_document);
        }

        //------------------------------------------
        // addBackslashIfNecessary
        //
        private string addBackslashIfNecessary(string fileName)
        {
            // Drive names such as "C:\" (or "/" under Mono) already end with the platform's
            // separator, a backslash on Windows, and it is not doubled.
            if ( ! fileName.EndsWith(Path.DirectorySeparatorChar.ToString()) )
                return fileName + Path.DirectorySeparatorChar;
            return fileName;
        }

        //------------------------------------------
        // Expand
        //
        public void Expand()
        {
            // Collapse everyone else first
            if (Parent != null)
            {
                // This node is among the brothers, so any earlier expansion of it is cleared too,
                // and only one branch per level stays open.
                cTreeOfRenderableFileSystemObjects[] brothers = _parent.Children.SyncGetItems();
                foreach (cTreeOfRenderableFileSystemObjects brother in brothers)
                    brother.Collapse();
            }
            else
                this.Collapse();


            // Expand self
            if (DocumentType == DocumentTypeEnum.Directory)
            {
                if (_document.Path + _document.Name == "")
                {
                    // Empty path/name, this is supposed to be the root of the hierarchy. We will list the drives as first level of the hierarchy
                    DriveInfo[] driveList = DriveInfo.GetDrives();

                    // Drives are added last to first. Later children get a lower Y, so the last
                    // drive sits level with the parent and the first drive lowest.
                    for (int i = driveList.Length - 1; i >= 0; i--)
                    {
                        try
                       {
                            // A Name of "D:\" gives a label of the volume label followed by "
                            // (D:)".
                            AddChild(driveList[i].Name, driveList[i].VolumeLabel + " (" + driveList[i].Name.TrimEnd('\\') + ")", DocumentTypeEnum.Directory);
                        }
                        catch (System.IO.IOException)
                        {
                            // Do nothing
                            // This error might occur when accessing a CD drive that is empty for example
                        }
                    }
                }
                else
                {
                    // Add folders
                    string[] dirsNames;
                    try
                    {
                        dirsNames = System.IO.Directory.GetDirectories(_document.Path + _document.Name);
                    }
                    catch (Exception e)
                    {
                        MessageBox.Show(e.Message);
                        // Nothing is added on failure, so the node stays empty and no files are
                        // listed.
                        return;
                    }

                    // Only the last 300 entries are examined: 450 folders give indices 449 down to
                    // 150. The cap counts folders looked at, not folders shown. Each folder gets
                    // its own time budget, since DateTime.Now is taken per folder.
                    for (int i = dirsNames.Length - 1; i >= Math.Max(0, dirsNames.Length - MAX_NUMBER_OF_FOLDERS_TO_DISPLAY); i--)
                    {
                        // We add the folder only if the folder contains supported file types, or if one of its sub-folders does

                        if (doesFolderContainSupportedFileTypes(dirsNames[i], DateTime.Now))
                            AddChild(Path.GetFileName(dirsNames[i]), Path.GetFileName(dirsNames[i]), DocumentTypeEnum.Directory);
                    }

                    // Add files
                    foreach (string fileType in Program.sSupportedFileTypes)
                    {
                        // An exception here is not caught in this method, and the folders already
                        // added stay.
                        string[] filesNames = System.IO.Directory.GetFiles(_document.Path + _document.Name, fileType);
                        // The 300 cap applies per file type, so several types together can add
                        // more than 300 files.
                        for (int i = filesNames.Length - 1; i >= Math.Max(0, filesNames.Length - MAX_NUMBER_OF_FILES_TO_DISPLAY); i--)
                            AddChild(Path.GetFileName(filesNames[i]), Path.GetFileName(filesNames[i]), DocumentTypeEnum.File);
                    }
                }
            }

            // Finished!
        }

        //------------------------------------------
        // Collapse
        //
        public void Collapse()
        {
            // Collapse every children

            cTreeOfRenderableFileSystemObjects[] children = _children.SyncGetItems();

            foreach (cTreeOfRenderableFileSystemObjects child in children)
                child.Dispose();       // Dispose also removes it from the list of rendered objects

            _children.Clear();
        }

        //------------------------------------------
        // findDocument
        //
        public cTreeOfRenderableFileSystemObjects findDocument(cRenderableFileSystemObject document)
        {
            if (document == _document)
                return this;

            cTreeOfRenderableFileSystemObjects found;
            cTreeOfRenderableFileSystemObjects[] children = _children.SyncGetItems();

            // The search is depth-first and returns the first match, or null when the document is
            // not in this subtree.
            foreach (cTreeOfRenderableFileSystemObjects child in children)
            {
                found = child.findDocument(document);
                if (found != null)
                    return found;
            }

            return null;
        }

        //------------------------------------------
        // doesFolderContainSupportedFileTypes
        //
        private bool doesFolderContainSupportedFileTypes(string folderPath, DateTime timeOfSearchBeginning)
        {
            // If this function has already been running too long to answer this specific question, we return true
            if ((DateTime.Now - timeOfSearchBeginning).TotalMilliseconds > Program.MAX_DELAY_IN_SEARCHING)
                return true;


            // A folder that denies access, or that vanishes during the search, counts as having no
            // images, and other exceptions reach the caller.
            try
            {
                // Files of this folder are checked before recursing, and the search stops at the
                // first hit.
                foreach (string fileType in Program.sSupportedFileTypes)
                    if (System.IO.Directory.GetFiles(folderPath, fileType).Length > 0)
                        return true;

                // Subfolders share the starting time, so the whole search for one top folder is
                // bounded by Program.MAX_DELAY_IN_SEARCHING milliseconds. Past that it answers
                // true, so folders not fully searched are still shown.
                foreach (string folder in System.IO.Directory.GetDirectories(folderPath))
                    if (doesFolderContainSupportedFileTypes(folder, timeOfSearchBeginning))
                        return true;
            }
            catch (UnauthorizedAccessException)
            {
            }
            catch (DirectoryNotFoundException)
            {
            }


            return false;
        }
    }
}
