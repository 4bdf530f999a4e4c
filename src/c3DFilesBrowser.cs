using System;
using System.Windows.Forms;
using Microsoft.DirectX;
using System.Drawing;
using System.Threading;

namespace prj3DFilesBrowser
{
    // Program core: it calculates scene rarrangement and handles keyboard and mouse events.
    public class c3DFilesBrowser
    {
        // Constants representing the position of camera
        private const float CAMERA_X_SHIFT_NORMAL      = +1.0f;    // Move to the right when unzoomed
        /// <summary>
        /// The NORMAL shifts are multiplied by the zoom factor in updateCameraPositionUnzoomed. The
        /// IN_FRONT shifts are added unscaled in updateCameraPositionZoomed. Both swap axes: a
        /// document's Z becomes the camera's Y and its Y becomes the camera's Z.
        /// </summary>
        private const float CAMERA_Y_SHIFT_NORMAL      = +1.0f;    // Move to rise when unzoomed
        private const float CAMERA_Z_SHIFT_NORMAL      = -0.7f;    // Move to backward when unzoomed
        private const float CAMERA_X_SHIFT_IN_FRONT    = +0.0f;    // Doesn't move to the right when zoomed
        private const float CAMERA_Y_SHIFT_IN_FRONT    = +0.0f;    // Doesn't move to rise when zoomed
        private const float CAMERA_Z_SHIFT_IN_FRONT    = -0.8f;    // Move to backward when zoomed

        // Constants representing the shifts the camera position and the point it is centered on
        private const float ZOOM_FACTOR_INV            = 10.0f;    // Used to slow down movements
        /// <summary>
        /// This caps the unzoomed zoom factor 1 + (children + 1) / 10. The cap of 2 is reached at 9
        /// children. In zoomed mode it also scales the lift, which is at most 0.5 * 2 * 2 = 2.
        /// </summary>
        private const float MAX_ZOOM_FACTOR_INV        =  2.0f;    // Used to avoid some objects being too far away
        private const float SHIFT_FACTOR_CAMERA        =  3.0f;    // Used to slow down downward camera movement
        private const float SHIFT_FACTOR_TARGET        =  1.0f;    // Used to slow down downward camera target movement

        // Constants representing the distance between the viewport and items being displayed
        private const float DISTANCE_TO_DESKTOP_OBJECT = -0.65f;   // Distance between viewport and desktop screenshot rectangle
        /// <summary>
        /// quitApplicationThread polls until the renderer's remaining distance is at most this
        /// value, then exits.
        /// </summary>
        private const float TOLERANCE_FOR_QUITTING_APPLICATION = 0.05f; // Distance at which the application quit after last scroll

        // Contains all datas to display
        private cThreadSafeList<cRenderable>                _threadSafeListOfObjects;
        // Tree containing the folders and their files
        private cTreeOfRenderableFileSystemObjects          _fileSystemTree;
        // Rectangle displaying a full-resolution-picture
        private cRenderableImageFile                        _hiresPicture;
        // Rectangle containing a desktop screenshot
        private cRenderableDesktopScreenShot                _desktopScreenShot;
        // Renders the scene in 3D
        private cRenderer                                   _renderer;

        // Used for detecting when the application has unloaded
        private bool              _unloaded = false;

        // Used for performing events only when D3D is ready to
        private object            _preventClickLock = new object();
        /// <summary>
        /// Raised while a background thread expands a node or loads a picture, and cleared by that
        /// thread. QuitApplication also raises it and never clears it.
        /// </summary>
        private bool              _preventClick = false;
        private object            _preventMouseMoveLock = new object();
        /// <summary>
        /// Raised only by QuitApplication and never cleared, so the camera glide to the desktop is
        /// not overridden by mouse moves.
        /// </summary>
        private bool              _preventMouseMove = false;
        private object            _expandingLock = new object();
        /// <summary>
        /// True from before the expansion thread starts until it finishes.
        /// updateCameraPositionThread polls it to know when to stop.
        /// </summary>
        private bool              _expanding = false;

        // Node about to be expanded or entering display-mode
        private cTreeOfRenderableFileSystemObjects _nodeToConsider;

        // Node being expanded, used to detect when changing hiearchy
        private object                             _lastParentLock = new object();
        /// <summary>
        /// Parent of the node hovered on the last mouse move. It is null when nothing was hovered.
        /// </summary>
        private cTreeOfRenderableFileSystemObjects _lastParent;

        // Node whose children are being displayed
        private cTreeOfRenderableFileSystemObjects _parentNodeForViewport;

        // Used to detect when full-resolution-image is displayed
        private object _viewingAFileLock = new object();
        /// <summary>
        /// These two fields are written together under _viewingAFileLock so that readers see a
        /// matching pair.
        /// </summary>
        private bool   _viewingAFile;
        private cTreeOfRenderableFileSystemObjects _fileBeingViewed;

        /// <summary>
        /// Blocks until the form is closed and OnFormClosed sets _unloaded.
        /// </summary>
        public void Start()
        {
            /////////////////////////////////////////////////////////////
            // Setting up the scene
            /////////////////////////////////////////////////////////////

            _threadSafeListOfObjects = new cThreadSafeList<cRenderable>();

            // Add a rectangle containing a desktop screenshot
            _desktopScreenShot = new cRenderableDesktopScreenShot();
            // The screenshot must exist before the camera positions below are computed, because
            // both read its DocumentSize.
            _threadSafeListOfObjects.Add(_desktopScreenShot);

            // Calculate positions of camera
            Vector3 cameraPositionInFrontOfDesktopScreenShot = CalculateCameraPositionInFrontOfDesktopScreenShot();
            Vector3 cameraTargetInFrontOfDesktopScreenShot   = CalculateCameraTargetInFrontOfDesktopScreenShot();

            // Add the tree containing folders and files
            _fileSystemTree = new cTreeOfRenderableFileSystemObjects(@"",
                                                                     "Click here to quit",
                                                                     null,
                                                                     cTreeOfRenderableFileSystemObjects.DocumentTypeEnum.Directory,
                                                                     _threadSafeListOfObjects,
                                                                     true);
            // The root created above has no parent. OnMouseClick treats a click on a node without
            // a parent as a request to quit.
            _fileSystemTree.AddChild(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory),
                                     "Desktop", 
                                     cTreeOfRenderableFileSystemObjects.DocumentTypeEnum.Directory);
            _fileSystemTree.AddChild(Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                                     "My Documents", 
                                     cTreeOfRenderableFileSystemObjects.DocumentTypeEnum.Directory);
            _fileSystemTree.AddChild(@"", 
                                     "My Computer",
                                     cTreeOfRenderableFileSystemObjects.DocumentTypeEnum.Directory);
            // Unzoomed framing scales the camera shifts by 1 + (children + 1) / 10, capped at 2.
            // The root's three children give 1 + 4 / 10 = 1.4.
            _parentNodeForViewport = _fileSystemTree;

            // Tell the renderer to play with this scene
            _renderer = new cRenderer(_threadSafeListOfObjects,
                                      cameraPositionInFrontOfDesktopScreenShot,
                                      cameraTargetInFrontOfDesktopScreenShot);

            // Bind events handlers
            _renderer.Form.MouseClick += new MouseEventHandler(OnMouseClick);
            _renderer.Form.FormClosed += new FormClosedEventHandler(OnFormClosed);
            // Under Mono, Application.Exit disposes the form without raising FormClosed.
            _renderer.Form.Disposed   += delegate { _unloaded = true; };
            _renderer.Form.MouseMove  += new MouseEventHandler(OnMouseMove);
            _renderer.Form.MouseDoubleClick += new MouseEventHandler(OnMouseDoubleClick);
            _renderer.Form.KeyDown    += new KeyEventHandler(OnKeyDown);

            /////////////////////////////////////////////////////////////
            // Animating the scene
            /////////////////////////////////////////////////////////////

            // Calculate position of camera when desktop screenshot begin displayed
            updateCameraPositionUnzoomed(calculateScrollPositionFromMouseCoordinates(Control.MousePosition), _parentNodeForViewport);

            // Effectively starting rendering
            _renderer.Start();

            // Keeping refreshing events if application not unloaded
            while (!_unloaded)
            {
                // This loop ends only after OnFormClosed sets _unloaded. Each pass handles pending
                // window messages, then sleeps for a second.
                Application.DoEvents();
                Thread.Sleep(1000);
            }
        } // Start

        ///////////////////////////////////////////////////////////////////
        // Events handlers 
        ///////////////////////////////////////////////////////////////////
        
        private void OnMouseClick(object sender, MouseEventArgs e) 
        {
            bool                               preventClick;
            cTreeOfRenderableFileSystemObjects pickedNode;
            bool                               viewingAFile;
            cTreeOfRenderableFileSystemObjects fileBeingViewed;

            // Check if click is possible at the time
            lock (_preventClickLock)
            {
                // Shared flags are copied under their lock and then used from the local copy.
                preventClick = _preventClick;
            }

            // If possible...
            if (!preventClick)
            {
                // ... find the node the user click on...
                pickedNode = pickNode(Control.MousePosition, _renderer.Device, _renderer.DeviceLock);

                // ... if something was actually picked...
                if (pickedNode != null)
                {
                    // ... if this node is the root, quit the application...
                    if (pickedNode.Parent == null)
                    {
                        // Only the root has a null Parent.
                        QuitApplication();
                    }
                    // ... else if it isn't the root...
                    else
                    {
                        // ... check if full-resolution-display-mode is active...
                        lock (_viewingAFileLock)
                        {
                            // Both values are read in one lock so that they belong to the same
                            // viewing state.
                            viewingAFile   = _viewingAFile;
                            fileBeingViewed = _fileBeingViewed;
                        }

                        // ... if it's a directory ...
                        if (pickedNode.DocumentType == cTreeOfRenderableFileSystemObjects.DocumentTypeEnum.Directory)
                        {
                            // ... if full-resolution-display-mode isn't active...
                            if (!viewingAFile)
                            {
                                // ... Prevent another click from being honored....
                                lock (_preventClickLock)
                                {
                                    // Cleared by expandNodeThread once expansion is done, so a
                                    // second click cannot start an overlapping expansion.
                                    _preventClick = true;
                                }

                                // .. Make the mouse cursor look like a hourglass...
                                _renderer.Hourglass = true;

                                // ... Asked to expand selected node...
                                _nodeToConsider  = pickedNode;
                                // The viewport switches before expansion, so the camera thread
                                // frames the new node while its children are being added.
                                _parentNodeForViewport = pickedNode;

                                // ... spawn a thread that will expand the selected node...
                                lock (_expandingLock)
                                {
                                    // Set before either thread starts, so
                                    // updateCameraPositionThread sees true on its first check and
                                    // does not return at once.
                                    _expanding = true;
                                }
                                Thread threadExpandNode = new Thread(new ThreadStart(expandNodeThread));
                                // Background threads do not keep the process alive after
                                // Application.Exit.
                                threadExpandNode.IsBackground = true;
                                threadExpandNode.Start();

                                // ... Also spawn a thread that will reposition the camera when the node is expanded
                                Thread threadUpdateCameraPosition = new Thread(new ThreadStart(updateCameraPositionThread));
                                threadUpdateCameraPosition.IsBackground = true;
                                // This thread reframes every 100 ms as the child count grows
                                // during expansion.
                                threadUpdateCameraPosition.Start();  
                            }
                            // ... else if...
                            else
                            {
                                // ... quit full-resolution-display-mode
                                quitViewFileMode();
                            }
                        }
                        // ... else if it's a file that is not being displayed... 
                        else if (!viewingAFile || (fileBeingViewed != pickedNode))
                        {
                            // ... enter full-resolution-display-mode
                            enterViewFileMode(pickedNode);
                        }
                        // ... else if it's a file that is being displayed... 
                        else
                        {
                            // ... quit full-resolution-display-mode
                            quitViewFileMode();
                        }
                    }
                }
                // ... else if nothing was actually picked...
                else
                {
                    // ... quit full-resolution-display-mode.
                    quitViewFileMode();

                    // ... Check if user clicked on the desktop screeshot...
                    if (_desktopScreenShot.checkIntersection(Control.MousePosition.X, 
                                                             Control.MousePosition.Y, 
                                                             _renderer.Device, 
                                                             _renderer.DeviceLock))
                    //  ... if yes...
                    {
                        // ... Quit application.
                        QuitApplication();
                    }
                }
            }
        } // OnMouseClick

        // Calculates which of the hyperlinks stored in the tree is associated with what is below the mouse cursor
        private cTreeOfRenderableFileSystemObjects pickNode(Point                 pixelCoordinates, 
                                                            Microsoft.DirectX.Direct3D.Device device,
                                                            Object                deviceLock)
        {
            // The deepest hit wins; among hits at the same depth, the highest NumberAmongBrothers
            // wins. For example, hits at depth 1 #3 and depth 2 #0 give depth 2 #0. resultDepth
            // starts at -1 so any depth beats it. The result is null when nothing visible is hit.
            cTreeOfRenderableFileSystemObjects result = null;
            cTreeOfRenderableFileSystemObjects hyperlinkInfo;
            int resultNumberAmongBrothers = -1;
            int resultDepth               = -1;

            // Iterate over document objects
            foreach (cRenderable renderable in _threadSafeListOfObjects.SyncGetItems())
            {
                // Apply only to documenr object...
                if ((renderable is cRenderableFileSystemObject) && (renderable.Visible) &&
                    //... that are seen ...
                    renderable.checkIntersection(pixelCoordinates.X, pixelCoordinates.Y, device, deviceLock))
                    // ... under the specified coordinates
                {
                    // A hit renderable that is not found in the tree is ignored.
                    hyperlinkInfo = _fileSystemTree.findDocument((cRenderableFileSystemObject)renderable);

                    if (hyperlinkInfo != null)
                    {
                        if (hyperlinkInfo.HierarchyDepth > resultDepth)
                        {
                            resultDepth               = hyperlinkInfo.HierarchyDepth;
                            resultNumberAmongBrothers = hyperlinkInfo.NumberAmongBrothers;
                            result                    = hyperlinkInfo;
                        }
                        else if ((hyperlinkInfo.HierarchyDepth == resultDepth) && (hyperlinkInfo.NumberAmongBrothers > resultNumberAmongBrothers))
                        {
                            resultDepth               = hyperlinkInfo.HierarchyDepth;
                            resultNumberAmongBrothers = hyperlinkInfo.NumberAmongBrothers;
                            result                    = hyperlinkInfo;
                        }
                    }
                }
            }

            return result;
        } // pickNode

        /// <summary>
        /// Ends the message loop in Start.
        /// </summary>
        private void OnFormClosed(object sender, FormClosedEventArgs e)
        {
            // Signal that application has unloaded
            _unloaded = true;
        } // OnFormClosed

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            bool                               viewingAFile;
            cTreeOfRenderableFileSystemObjects lastParent;
            bool                               preventClick;
            bool                               preventMouseMove;
            cTreeOfRenderableFileSystemObjects pickedNode;            
            
            // Check if full-resolution-display-mode is active
            lock (_viewingAFileLock)
            {
                viewingAFile  = _viewingAFile;
            }

            // Get node underneath last known file
            lock (_lastParentLock)
            {
                lastParent = _lastParent;
            }

            // Check if single-clicks are accepted
            lock (_preventClickLock)
            {
                preventClick = _preventClick;
            }

            // Check if mouse moves are accepted
            lock (_preventMouseMoveLock)
            {
                preventMouseMove = _preventMouseMove;
            }

            // If mouse moves are accepted...
            if (!preventMouseMove)
            {
                // ... if full-resolution-display-mode is active...                
                if (viewingAFile)
                {
                    // ... Adjust camera position according to cursor position at zoom level
                    if (!preventClick)
                    {
                        // The pointer's height is a fraction of the form, 0 at the top. Only the
                        // upper half lifts the camera. At 0.25, deltaHeight is 0.25 and the camera
                        // rises 0.25 * 2 * 2 = 1.0. From 0.5 downward the lift is 0.
                        updateCameraPositionZoomed((float)Control.MousePosition.Y / _renderer.Form.Height, _fileBeingViewed);
                    } 
                }
                // ... if full-resolution-display-mode is not active...   
                else
                {
                    // Only if single clicks are accepted...
                    if (!preventClick)
                    {
                        // ... pick a node where cursor is positioned...
                        pickedNode = pickNode(Control.MousePosition, _renderer.Device, _renderer.DeviceLock);

                        // ... if node is valid...
                        if (pickedNode != null)
                        {
                            // ... save it...
                            lock (_lastParentLock)
                            {
                                // Updated on every move. The comparison below uses the value
                                // captured before this update.
                                _lastParent = pickedNode.Parent;
                            }

                            // ... if mouse is hovering a new root, 
                            if ((lastParent != pickedNode.Parent) &&
                                //... and this new root is not the root displayed...                                                      
                                (_parentNodeForViewport != pickedNode.Parent))
                            {
                                // ... then start a thread that wait a few moment and check 
                                // ... if cursor is still hovering the same new root, if yes...
                                Thread threadChangeHierarchy = new Thread(new ThreadStart(changeHierarchyThread));
                                threadChangeHierarchy.IsBackground = true;
                                threadChangeHierarchy.Start();                               
                            }
                        }
                        // ... if node is not valid, erase saved root node
                        else
                        {
                            lock (_lastParentLock)
                            {
                                // A pending changeHierarchyThread that reads null here does
                                // nothing.
                                _lastParent = null;
                            }

                        }
                    }
                
                    // Adjust camera position according to cursor position at unzoomed level
                    updateCameraPositionUnzoomed(calculateScrollPositionFromMouseCoordinates(Control.MousePosition), _parentNodeForViewport);
                }
            }
        } // OnMouseMove

        private void OnMouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Not used
        } // OnMouseDoubleClick

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            // Escape takes the same path as clicking the root.
            if (e.KeyCode == Keys.Escape)
            // Handle Escape key
            {
                QuitApplication();
            }
        } // OnKeyDown

        ///////////////////////////////////////////////////////////////////
        // Camera Position calculation 
        ///////////////////////////////////////////////////////////////////
        private void updateCameraPositionZoomed(float verticalPositionPercentage, cTreeOfRenderableFileSystemObjects zoomedNode)
        {
            // If camera should be positioned in front of a node...
            if (zoomedNode != null)
            {
                // Calculate the additional height to shift the camera position and the centeredon point
                float deltaHeight = Math.Max(0.5f, (1 - verticalPositionPercentage)) - 0.5f;

                // Calculate camera position injecting calculated extra height shift
                _renderer.CameraPosition = new Vector3(CAMERA_X_SHIFT_IN_FRONT + zoomedNode.Document.X,
                                                       CAMERA_Y_SHIFT_IN_FRONT + zoomedNode.Document.Z + deltaHeight * MAX_ZOOM_FACTOR_INV * 2,
                                                       CAMERA_Z_SHIFT_IN_FRONT + zoomedNode.Document.Y);
                // Calculate the target the camera is centered on injecting calculated extra height shift  
                _renderer.CameraTarget   = new Vector3(zoomedNode.Document.X,
                                                       zoomedNode.Document.Z,
                                                       zoomedNode.Document.Y);
            }
        } // updateCameraPositionZoomed

        // Position the camera for viewing the children of the given node in the folder tree
        private void updateCameraPositionUnzoomed(float horizontalPositionPercentage, cTreeOfRenderableFileSystemObjects parentNode)
        {
            // If camera should be positioned to look at children of a node the mouse currently hovers...
            if (parentNode != null)
            {
                // Calculate camera zoom to ensure items are always visible and same size
                float cameraDeltaZoom = Math.Min(MAX_ZOOM_FACTOR_INV, 1 + (1 + parentNode.Children.Count) / ZOOM_FACTOR_INV);

                // Calculate camera position injecting calculated zoom
                _renderer.CameraPosition = new Vector3(CAMERA_X_SHIFT_NORMAL * cameraDeltaZoom + parentNode.Document.X + parentNode.DistanceBetweenLevelsOfHierarchy,
                                                       CAMERA_Y_SHIFT_NORMAL * cameraDeltaZoom + parentNode.Document.Z,
                                                       CAMERA_Z_SHIFT_NORMAL * cameraDeltaZoom + parentNode.Document.Y + parentNode.Children.Count * parentNode.DistanceBetweenBrothers * (1 - horizontalPositionPercentage) + parentNode.DistanceBetweenBrothers * SHIFT_FACTOR_CAMERA);

                   // Calculate the target the camera is centered on injecting calculated zoom
                _renderer.CameraTarget = new Vector3(parentNode.Document.X + parentNode.DistanceBetweenLevelsOfHierarchy,
                                                     parentNode.Document.Z,
                                                     parentNode.Document.Y + parentNode.Children.Count * parentNode.DistanceBetweenBrothers * (1 - horizontalPositionPercentage) + parentNode.DistanceBetweenBrothers * 0.0f);
            }
        } // updateCameraPositionUnzoomed
        ///////////////////////////////////////////////////////////////////
        // Secondary tasks
        ///////////////////////////////////////////////////////////////////
        private void expandNodeThread()
        {
            // Launch expansion of folders
            _nodeToConsider.Expand();
            // Move back the camera
            updateCameraPositionUnzoomed(calculateScrollPositionFromMouseCoordinates(Control.MousePosition), _parentNodeForViewport);

            // Stop overriding mouse cursor
            _renderer.Hourglass = false;

            // Signal end of thread
            lock (_expandingLock) {
                // _expanding is cleared before clicks are re-enabled.
                _expanding = false;
            }

            // Allow single clicks only when done
            lock (_preventClickLock)
            {
                // Clicks come back last, after expansion and the hourglass are done.
                _preventClick = false;
            }
            
        } // expandNodeThread

        private void updateCameraPositionThread()
        {
            bool threadRunning = true;

            while (threadRunning)
            {
                // Check if other thread finished its job
                lock (_expandingLock)
                {
                    // The update below still runs once after _expanding is read as false, so the
                    // last framing reflects the fully expanded node.
                    threadRunning = _expanding;
                }

                // Adjust camera position according to the new condition of the tree
                updateCameraPositionUnzoomed(calculateScrollPositionFromMouseCoordinates(Control.MousePosition), _parentNodeForViewport);

                // Sleep for a check on parent thread
                Thread.Sleep(100);
            }
        } // updateCameraPositionThread
        /// <summary>
        /// Waits for the camera glide to the desktop framing to come within tolerance before
        /// exiting, checking every 100 ms.
        /// </summary>
        private void quitApplicationThread()
        {
            // Wait until application stopping its running when single click occurs
            while (_renderer.DistanceToDestination > TOLERANCE_FOR_QUITTING_APPLICATION)
            {
                // Do nothing and check the condition in a while...
                Thread.Sleep(100);
            }

            // Effectively stop the application
            Application.Exit();
        } // quitApplicationThread

        // Exit full-resolution-display-mode
        void quitViewFileMode()
        {
            cTreeOfRenderableFileSystemObjects fileBeingViewed;
            cTreeOfRenderableFileSystemObjects brother;
            cTreeOfRenderableFileSystemObjects[] arrayOfChildren;
            int i;

            // Make other items visible again
            lock (_viewingAFileLock)
            {
                fileBeingViewed = _fileBeingViewed;
            }

            if (_fileBeingViewed != null)
            {
                // This makes every brother of the viewed file visible, including those hidden by
                // enterViewFileModeThread.
                arrayOfChildren = fileBeingViewed.Parent.Children.SyncGetItems();
                for (i = arrayOfChildren.Length - 1; i >= 0; i--)
                {
                    brother = arrayOfChildren[i];
                    brother.Document.Visible = true;
                }
            }

            // Delete the full-resolution image
            if (_hiresPicture != null)
            {
                // Releasing Direct3d resources
                _threadSafeListOfObjects.Remove(_hiresPicture);
                _hiresPicture = null;
            }

            lock (_viewingAFileLock)
            {
                // Cleared last, so OnMouseMove returns to unzoomed framing only after the picture
                // is gone.
                _viewingAFile = false;
                _fileBeingViewed = null;
            }
        } // quitViewFileMode

        // Begin full-resolution-display-mode
        void enterViewFileMode(cTreeOfRenderableFileSystemObjects node)
        {
            lock (_preventClickLock)
            {
                // Clicks stay blocked until enterViewFileModeThread finishes.
                _preventClick = true;
            }

            _renderer.Hourglass = true;
            // Both background threads read _nodeToConsider. _preventClick is raised before each
            // thread starts, so a new click does not replace the node mid-task.
            _nodeToConsider = node;
            Thread threadEnterViewFileMode = new Thread(new ThreadStart(enterViewFileModeThread));
            threadEnterViewFileMode.IsBackground = true;
            threadEnterViewFileMode.Start();                
        } // enterViewFileMode

        private void enterViewFileModeThread()
        {
            cTreeOfRenderableFileSystemObjects brother;
            cTreeOfRenderableFileSystemObjects[] arrayOfChildren;
            int i;

            // Make other items invisible
            if ((_nodeToConsider.Parent != null) && (_nodeToConsider.Parent.Children != null))
            {
                arrayOfChildren = _nodeToConsider.Parent.Children.SyncGetItems();

                // Iterating in reverse (to meet with the iteration in the rendering process)
                for (i = arrayOfChildren.Length - 1; i >= 0; i--)
                {
                    brother = arrayOfChildren[i];
                    // The loop breaks on reaching the chosen node, so only brothers after it in
                    // the list are hidden and earlier ones stay visible.
                    if (brother == _nodeToConsider)
                    {
                        break;
                    }
                    brother.Document.Visible = false;
                }
            }

            // Release resources used by old full-resolution image
            if (_hiresPicture != null)
            {
                // Releasing Direct3d resources
                _threadSafeListOfObjects.Remove(_hiresPicture);
                _hiresPicture = null;
            }

            //...to free resources allocated to old full-resolution image
            Thread.Sleep(Program.DELAY_WHEN_ZOOMING);

            // Load the full-resolution image from hard disk,...
            _hiresPicture = new cRenderableImageFile(_nodeToConsider.Document.X,
                                                     _nodeToConsider.Document.Y - 0.001f,
                                                     0,
                                                     _nodeToConsider.Document.Name,
                                                     _nodeToConsider.Document.Label,
                                                     _nodeToConsider.Document.Path,
                                                     true);

            // ... allocate resources...
            lock (Program.MainRenderLock)
            {
                _threadSafeListOfObjects.Add(_hiresPicture);
            }

            //...to add resoures to Direct3D...
            Thread.Sleep(Program.DELAY_WHEN_ZOOMING);

            // Adjust camera position according to cursor position at zoom level
            Point p = Control.MousePosition;
            // The camera is placed before _viewingAFile is set below, so mouse moves cannot frame
            // the picture before it has been added.
            updateCameraPositionZoomed((float)p.Y / _renderer.Form.Height, _nodeToConsider);

            _renderer.Hourglass = false;

            // Full screen mode is active
            lock (_viewingAFileLock)
            {
                // Set only once the picture is in the list, so OnMouseMove switches to zoomed
                // framing only then.
                _viewingAFile = true;
                _fileBeingViewed = _nodeToConsider;
            }

            // Allow single clicks again
            lock (_preventClickLock)
            {
                _preventClick = false;
            }
        } // enterViewFileModeThread

        // Change hiearchy level the mouse is currently hovering
        private void changeHierarchyThread()
        {
            // The viewport moves to a new parent only if the pointer still hovers a node of that
            // parent after DELAY_REQUIRED_TO_CHANGE_HIERARCHY, and no click-blocking task is
            // running.
            bool preventClick;
            cTreeOfRenderableFileSystemObjects pickedNode, lastParent;

            lock (_lastParentLock)
            {
                lastParent = _lastParent;
            }

            // Check if single-clicks are accepted
            lock (_preventClickLock)
            {
                preventClick = _preventClick;
            }

            // If single clicks are accepted... 
            if (!preventClick && (lastParent != null))
            {
                // ... wait a few moment...
                Thread.Sleep(Program.DELAY_REQUIRED_TO_CHANGE_HIERARCHY);

                // ... check if cursor is still hovering a new root...
                lock (_lastParentLock)
                {
                    lastParent = _lastParent;
                }

                // Check if single-clicks are accepted
                lock (_preventClickLock)
                {
                    preventClick = _preventClick;
                }

                // Checked again after the wait, because an expansion or picture load may have
                // started meanwhile, or the pointer may have left.
                if (!preventClick && (lastParent != null))
                {
                    // ... pick a node where cursor is positioned...
                    pickedNode = pickNode(Control.MousePosition, _renderer.Device, _renderer.DeviceLock);

                    // ... if node is valid...
                    if ((pickedNode != null) && 
                        (_parentNodeForViewport != pickedNode.Parent) && 
                        (lastParent == pickedNode.Parent))
                    {
                        // ... save it...
                        lock (_lastParentLock)
                        {
                            _lastParent = pickedNode.Parent;
                        }
                        _parentNodeForViewport = pickedNode.Parent;

                        // ... Adjust camera position according to cursor position at unzoomed level
                        updateCameraPositionUnzoomed(calculateScrollPositionFromMouseCoordinates(Control.MousePosition), _parentNodeForViewport);
                    }
                }
            } 
        } // changeHierarchyThread

        // Transform coordinates of mouse cursor into irizontal position of camera's viewport
        private float calculateScrollPositionFromMouseCoordinates(Point mousePosition)
        {
            // Normalizing mouse coordinates ...
            float horizontalPosition = (float)mousePosition.X / _renderer.Form.Width;
            // Both coordinates become fractions of the form, 0 at the left or top and 1 at the
            // right or bottom.
            float verticalPosition   = (float)mousePosition.Y / _renderer.Form.Height;
            // ... transforming angle of view degrees into radiants
            float viewAngleRadiants  = Program.ANGLE_OF_VIEW * (float)Math.PI / 180;

            // The scroll value is x * SCROLL_RANGE_MUTLIPLIER * cos(angle) - y * sin(angle) +
            // ORIGIN_OF_SCROLL. updateCameraPositionUnzoomed uses (1 - value) of the row length. A
            // value of 0 puts the camera Count * DistanceBetweenBrothers along the row, and a
            // value of 1 puts it level with the parent.
            return horizontalPosition * Program.SCROLL_RANGE_MUTLIPLIER * (float)Math.Cos(viewAngleRadiants) - 
                     verticalPosition * (float)Math.Sin(viewAngleRadiants) + 
                     Program.ORIGIN_OF_SCROLL;
        } // calculateScrollPositionFromMouseCoordinates
        
        private void QuitApplication()
        {
            bool preventClick;
            Thread threadQuitApplication;

            // Check if single-clicks are accepted
            lock (_preventClickLock)
            {
                // If a task already blocks clicks, including a quit in progress, the application
                // exits at once without the glide.
                preventClick = _preventClick;
            }

            // If single clicks are rejected... 
            if (preventClick)
            {
                // ... quit immediately
                Application.Exit();
            }
            else
            {
                // Preventing single clicks, mouse moves and and mouse motions
                lock (_preventClickLock)
                {
                    _preventClick     = true;
                }
                lock (_preventMouseMoveLock)
                {
                    // Without this, OnMouseMove would pull the camera away from the desktop
                    // framing during the glide.
                    _preventMouseMove = true;
                }

                // Moving camera position with a smooth motion
                _renderer.CameraPosition = CalculateCameraPositionInFrontOfDesktopScreenShot();
                // These are the startup positions, so the view glides back to the desktop
                // screenshot.
                _renderer.CameraTarget = CalculateCameraTargetInFrontOfDesktopScreenShot();
                
                threadQuitApplication = new Thread(new ThreadStart(quitApplicationThread));
                threadQuitApplication.IsBackground = true;
                threadQuitApplication.Start();                
            }
        } // QuitApplication

        private Vector3 CalculateCameraPositionInFrontOfDesktopScreenShot()
        {
            // This centres on the screenshot. If it is 0.4 narrower than DEFAULT_DOCUMENT_WIDTH,
            // deltaX is 0.2. The camera position and target share deltaX, so the camera looks
            // straight along Z.
            float deltaX = (Program.DEFAULT_DOCUMENT_WIDTH - _desktopScreenShot.DocumentSize.Width) / 2;
            return new Vector3(deltaX, +0.0f, DISTANCE_TO_DESKTOP_OBJECT);
        } // CalculateCameraPositionInFrontOfDesktopScreenShot

        private Vector3 CalculateCameraTargetInFrontOfDesktopScreenShot()
        {
            float deltaX = (Program.DEFAULT_DOCUMENT_WIDTH - _desktopScreenShot.DocumentSize.Width) / 2;
            return new Vector3(deltaX, +0.0f, +0.0f);
        } // CalculateCameraTargetInFrontOfDesktopScreenShot
    } // c3DFilesBrowser
} // 3D Files Browser
