/*
 * Runs a Direct3D scene in a borderless maximized window on a background thread. Each frame it
 * draws every item of a shared thread-safe list and eases the camera toward a destination that
 * other threads set. cRenderer is a thin front: its constructor builds the private form, Start
 * launches one background thread that calls StartRenderEngine, and its properties forward to the
 * form. StartRenderEngine creates the device, initializes the items present at that moment, then
 * loops drawing, easing and pumping messages until the window is destroyed; items added later are
 * initialized through the list's ItemAdded event. All device use is serialized on one device lock
 * that is also handed to each item.
 */
using System;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace prj3DFilesBrowser
{
    class cRenderer
    {   
        /// <summary>
        /// Milliseconds each loop iteration sleeps while this form is not the active form, so a
        /// background window uses less CPU.
        /// </summary>
        private const int DURATION_OF_SLEEP_WHEN_INACTIVE = 50;
        private const float FIELD_OF_VIEW_MULTIPLIER = 800 / 600f;
        /// <summary>
        /// Geometry nearer than 0.2 or farther than 200 units from the camera is clipped. With the
        /// 16-bit depth buffer, the far/near ratio governs depth precision.
        /// </summary>
        private const float NEAR_PLANE_DISTANCE = 0.2f;
        private const float FAR_PLANE_DISTANCE = 200f;


        private class cRendererForm : Form
        {
            /// <summary>
            /// Per-millisecond retention factors: each frame the remaining camera gap is scaled by
            /// speed^elapsed. For example, with 0.995 and 16 ms, 0.995^16 ≈ 0.923, so about 7.7% of
            /// the gap is covered.
            /// </summary>
            private const float CAMERA_SPEED_INV = (float)0.995;
            /// <summary>
            /// Starting at 1.0 means 1^elapsed = 1, so the camera does not move at first. Speed
            /// then eases toward 0.995 at a rate set by 0.999: over 16 ms it closes 1 - 0.999^16 ≈
            /// 1.6% of that difference, so motion ramps up gently.
            /// </summary>
            private const float INITIAL_CAMERA_SPEED_INV = (float)1.0;
            private const float CAMERA_DECELERATION_INV = (float)0.999;
            private const int DEFAULT_FORM_HEIGHT = 600;
            private const int DEFAULT_FORM_WIDTH = 800;
            private const string FORM_TITLE = "3D Picture Browser";

            /// <summary>
            /// Always read through SyncGetItems snapshots, so items added from other threads during
            /// a frame do not disturb an iteration in progress.
            /// </summary>
            private cThreadSafeList<cRenderable> _threadSafeListOfObjects;

            private bool _paused;
            private bool _hourglass;
            /// <summary>
            /// Set once by the render thread after every initial item is initialized; read without
            /// a lock.
            /// </summary>
            private bool _deviceLoaded;
            /// <summary>
            /// Serializes every use of _device. The same object is given to each item and exposed
            /// through DeviceLock. Monitor locks are re-entrant, which lets SetupMatrices lock
            /// again inside Render.
            /// </summary>
            readonly private object _deviceLock = new object();
            private Device _device;
            /// <summary>
            /// Kept as a field because Reset after a lost device must reuse the same parameters.
            /// </summary>
            private PresentParameters presentParams = new PresentParameters();

            /// <summary>
            /// The final values are targets set from other threads under their own locks. The
            /// current values are the eased camera that the loop advances each frame; the current
            /// position is written under the position lock, so DistanceToDestination reads a pair.
            /// </summary>
            private Vector3 _finalCameraPosition;
            readonly private object _cameraPositionLock = new object();
            private Vector3 _finalCameraTarget;
            readonly private object _cameraTargetLock = new object();
            private Vector3 currentCameraPosition;
            private Vector3 currentCameraTarget;
            private float _currentCameraSpeed = INITIAL_CAMERA_SPEED_INV;
            /// <summary>
            /// Zero means no frame has been timed yet; the first timed frame only records a
            /// baseline.
            /// </summary>
            private int _lastTimerTick;

            readonly private object pauseLock = new object();
            readonly private object hourglassLock = new object();
            /// <summary>
            /// Render-thread copy of the cursor state last applied, so Cursor is assigned only when
            /// the requested state changes.
            /// </summary>
            private bool _currentlyHourglass;

            public cRendererForm(cThreadSafeList<cRenderable> threadSafeListOfObjects,
                Vector3 intialCameraPosition,
                Vector3 initialCameraTarget)
            {
                _threadSafeListOfObjects = threadSafeListOfObjects;
                // Subscribing here lets items added after the device exists get their resources
                // from the adding thread, under the device lock.
                _threadSafeListOfObjects.ItemAdded += new cThreadSafeList<cRenderable>.ItemAddedEventHandler(
                    _threadSafeListOfObjects_ItemAdded);
                this.Size = new Size(DEFAULT_FORM_WIDTH, DEFAULT_FORM_HEIGHT);
                this.FormBorderStyle = FormBorderStyle.None;
                this.StartPosition = FormStartPosition.CenterScreen;
                this.WindowState = FormWindowState.Maximized;
                this.Text = FORM_TITLE;
                this.MaximizeBox = false;

                this.BackgroundImage = StaticFunctions.ScreenCapture.CaptureScreen();

                // Current and destination values start equal, so the first frames show no camera
                // motion.
                currentCameraPosition = _finalCameraPosition = intialCameraPosition;
                currentCameraTarget = _finalCameraTarget = initialCameraTarget;
            }

            public bool Paused
            {
                get
                {
                    lock (pauseLock)
                    {
                        return _paused;
                    }
                }
                set
                {
                    lock (pauseLock)
                    {
                        _paused = value;
                    }
                }
            }
            public bool Hourglass
            {
                get
                {
                    lock (hourglassLock)
                    {
                        return _hourglass;
                    }
                }
                set
                {
                    lock (hourglassLock)
                    {
                        _hourglass = value;
                    }
                }
            }
            public bool DeviceLoaded
            {
                get
                {
                    return _deviceLoaded;
                }
            }
            public object DeviceLock
            {
                get
                {
                    return _deviceLock;
                }
            }
            public Device Device
            {
                get
                {
                    return _device;
                }
            }

            /// <summary>
            /// Gets or sets the destination, not where the camera is drawn now; the loop eases the
            /// drawn camera toward this value.
            /// </summary>
            public Vector3 CameraPosition
            {
                get
                {
                    lock (_cameraPositionLock)
                    {
                        return _finalCameraPosition;
                    }
                }
                set
                {
                    lock (_cameraPositionLock)
                    {
                        _finalCameraPosition = value;
                    }
                }
            }
            public Vector3 CameraTarget
            {
                get
                {
                    lock (_cameraTargetLock)
                    {
                        return _finalCameraTarget;
                    }
                }
                set
                {
                    lock (_cameraTargetLock)
                    {
                        _finalCameraTarget = value;
                    }
                }
            }
            /// <summary>
            /// Distance from the eased position to the destination. It shrinks by a fraction of
            /// itself each frame, so it approaches zero with no fixed arrival time.
            /// </summary>
            public double DistanceToDestination
            {
                get
                {
                    lock (_cameraPositionLock)
                    {
                        return CalculateDistanceBetweenVectors(currentCameraPosition, _finalCameraPosition);
                    }
                }
            }

            /// <summary>
            /// We need to do all of our DirectX stuff in the same thread
            /// that created our windows - in our case, this is our main thread (the thread
            /// that we launched).  So, we need to create a ThreadStart to pass
            /// to the second thread used to loop the 3D render.
            /// </summary>
            public void StartRenderEngine()
            {
                //device rendering parameters
                presentParams.Windowed = true;
                // Discard lets the driver drop back-buffer contents after Present; this is fine
                // because every frame clears the target fully.
                presentParams.SwapEffect = SwapEffect.Discard;
                // An automatic depth buffer is required because OnResetDevice enables z-buffering
                // and Render clears the ZBuffer each frame.
                presentParams.EnableAutoDepthStencil = true;
                presentParams.AutoDepthStencilFormat = DepthFormat.D16;
                int result, qualityLevels;
                // Multisampling is used only when the program flag is set and adapter 0 supports
                // NonMaskable windowed in the current display format. Quality is clamped to both 2
                // and the driver maximum: 4 levels give min(2, 3) = 2, and 1 level gives 0.
                if (Program.bAntiAliasing && Manager.CheckDeviceMultiSampleType(0, DeviceType.Hardware, Manager.Adapters[0].CurrentDisplayMode.Format, true, MultiSampleType.NonMaskable, out result, out qualityLevels))
                {
                    presentParams.MultiSample = MultiSampleType.NonMaskable;
                    presentParams.MultiSampleQuality = Math.Min(2, qualityLevels - 1);
                }


                // create our device
                lock (_deviceLock)
                {
                    // Hardware device on adapter 0 with this form as its window; vertex processing
                    // runs in software.
                    _device = new Device(0, DeviceType.Hardware, this, CreateFlags.SoftwareVertexProcessing, presentParams);

                    if (_device != null && !_device.Disposed)
                    {

                        //event handlers to setup the device in various contexts
                        _device.DeviceCreated += new EventHandler(OnCreateDevice);
                        _device.DeviceReset += new EventHandler(OnResetDevice);
                        _device.DeviceLost += new EventHandler(OnDeviceLost);
                        // The events fire only on later re-creation or reset, so calling the
                        // handlers directly does the first-time setup.
                        OnCreateDevice(_device, null);
                        OnResetDevice(_device, null);
                    }
                    else
                    {
                        //return because device is in a not yet (or a no longer) not available state
                        return;
                    }
                }

                // The lock is taken per item so other threads can reach the device between items.
                // If the device is disposed midway, the method returns without setting
                // _deviceLoaded.
                cRenderable[] renderableItemsSnapShot = _threadSafeListOfObjects.SyncGetItems();
                foreach (cRenderable renderableItem in renderableItemsSnapShot)
                {
                    lock (_deviceLock)
                    {
                        if (_device != null && !_device.Disposed)
                        {
                            renderableItem.Initialize(_device, _deviceLock);
                        }
                        else
                        {
                            //return because device is in a not yet (or a no longer) not available state
                            return;
                        }
                    }
                }
                // Becomes true only after every snapshot item has been initialized.
                _deviceLoaded = true;
                //show the screen
                if (!this.Visible)
                {
                    // Pumps messages once so the window appears before the loop starts.
                    this.Show();
                    Application.DoEvents();
                }
                // Runs until the window handle is destroyed; the thread then returns.
                while (this.Created)
                {
                    // Program.MainRenderLock is held for the whole iteration, including DoEvents,
                    // so other code taking it waits until an iteration ends.
                    lock (Program.MainRenderLock)
                    {
                        bool isPaused; lock(pauseLock) { isPaused = _paused; }
                        // Drawing and easing stop while paused, minimized or hidden, but messages
                        // are still pumped below so the window can be restored.
                        if (!isPaused && this.WindowState != FormWindowState.Minimized && this.Visible)
                        {
                            // update the scene
                            Render();

                            // The destinations are read once under their locks, so both
                            // adjustments use one consistent value this frame.
                            Vector3 newCameraPosition = this.CameraPosition;
                            Vector3 newCameraTarget = this.CameraTarget;

                            Vector3 cameraAdjustment;
                            Vector3 cameraTargetAdjustment;

                            if (_lastTimerTick != 0)
                            {
                                int intElapsedSinceLastRendered = Environment.TickCount - _lastTimerTick;
                                _lastTimerTick = Environment.TickCount;

                                // Because factors are raised to elapsed milliseconds, motion does
                                // not depend on frame rate. For example, current x = 0,
                                // destination x = 10, speed 0.995, 16 ms gives an adjustment of 10
                                // × (1 - 0.923) ≈ 0.77; the next frame covers 7.7% of the
                                // remaining 9.23.
                                _currentCameraSpeed += (CAMERA_SPEED_INV - _currentCameraSpeed) * (float)(1.0 - Math.Pow(CAMERA_DECELERATION_INV, intElapsedSinceLastRendered));
                                cameraAdjustment = (newCameraPosition - currentCameraPosition) * (float)(1.0 - Math.Pow(_currentCameraSpeed, intElapsedSinceLastRendered));
                                cameraTargetAdjustment = (newCameraTarget - currentCameraTarget) * (float)(1.0 - Math.Pow(_currentCameraSpeed, intElapsedSinceLastRendered));
                            }
                            else
                            {
                                // First timed frame: no movement, only the baseline tick is
                                // recorded.
                                cameraAdjustment = new Vector3(0, 0, 0);
                                cameraTargetAdjustment = new Vector3(0, 0, 0);
                                _lastTimerTick = Environment.TickCount;
                            }

                            // Written under the position lock so DistanceToDestination reads a
                            // whole vector; the target is read only on this thread.
                            lock (_cameraPositionLock) { currentCameraPosition = currentCameraPosition + cameraAdjustment; }
                            currentCameraTarget = currentCameraTarget + cameraTargetAdjustment;
                            bool isHourglass;
                            lock (hourglassLock) { isHourglass = _hourglass; }
                            if (isHourglass != _currentlyHourglass)
                            {
                                this.Cursor = (isHourglass ? Cursors.WaitCursor : Cursors.Default);
                                _currentlyHourglass = isHourglass;
                            }
                        }
                        if (Form.ActiveForm != this)
                        {
                            Thread.Sleep(DURATION_OF_SLEEP_WHEN_INACTIVE);
                        }
                        Application.DoEvents();
                    }
                }

            }
            public void OnCreateDevice(object sender, EventArgs e)
            {
                Device localDevice = (Device)sender;

                cRenderable[] renderableItemsSnapShot = _threadSafeListOfObjects.SyncGetItems();
                foreach (cRenderable renderableItem in renderableItemsSnapShot)
                {
                    lock (_deviceLock)
                    {
                        if (localDevice != null && !localDevice.Disposed)
                        {
                            renderableItem.OnCreateDevice(localDevice, _deviceLock);
                        }
                    }
                }

            }
            /// <summary>
            /// Render states are reapplied here because a Direct3D reset returns device state to
            /// defaults.
            /// </summary>
            public void OnResetDevice(object sender, EventArgs e)
            {
                lock (_deviceLock)
                {
                    Device localDevice = (Device)sender;

                    // Turn off culling, so we see the front and back of the triangle
                    localDevice.RenderState.CullMode = Cull.None;
                    // Turn off D3D lighting, since we are providing our own vertex colors
                    localDevice.RenderState.Lighting = false;
                    //do z buffering (not necessary with 2D)
                    localDevice.RenderState.ZBufferEnable = true;
                }
            }
            /// <summary>
            /// Tells each item to release its device resources; no device lock is taken here.
            /// </summary>
            public void OnDeviceLost(object sender, EventArgs e)
            {
                cRenderable[] renderableItemsSnapShot = _threadSafeListOfObjects.SyncGetItems();
                foreach (cRenderable renderableItem in renderableItemsSnapShot)
                {
                    renderableItem.DeviceNoLongerAvailable();
                }
            }

            /// <summary>
            /// Also used after a successful Reset. If the device does not exist yet, nothing
            /// happens here, and an item added before StartRenderEngine takes its snapshot is
            /// initialized from that snapshot instead.
            /// </summary>
            public void _threadSafeListOfObjects_ItemAdded(cRenderable item)
            {
                lock (_deviceLock)
                {
                    if (_device != null && !_device.Disposed)
                    {
                        item.Initialize(_device, _deviceLock);
                        item.OnCreateDevice(_device, _deviceLock);
                    }
                }
            }
            private void Render()
            {
                lock (_deviceLock)
                {
                    if (_device != null && !_device.Disposed)
                    {
                        // Clears colour to black and depth to 1.0, the farthest value, so any
                        // drawn geometry passes the depth test.
                        _device.Clear(ClearFlags.Target | ClearFlags.ZBuffer, Color.Black, 1.0f, 0);
                        _device.BeginScene();
                        SetupMatrices();

                        cRenderable[] renderableItemsSnapShot = _threadSafeListOfObjects.SyncGetItems();
                        foreach (cRenderable renderableItem in renderableItemsSnapShot)
                        {
                            renderableItem.DrawPrimitives(_device, _deviceLock);
                        }
                        _device.EndScene();
                        try
                        {
                            _device.Present();
                        }
                        catch (DeviceLostException)
                        {
                            // Present throws while the display is unavailable (workstation locked,
                            // display mode changed). Once the device can be reset, the items get
                            // their resources again, as at start.
                            int result;
                            // Reset happens only when the device reports DeviceNotReset. While it
                            // is still lost, nothing is done and the next frame's Present throws
                            // again, so recovery retries every frame.
                            if (!_device.CheckCooperativeLevel(out result) && result == (int)ResultCode.DeviceNotReset)
                            {
                                _device.Reset(presentParams);
                                foreach (cRenderable renderableItem in renderableItemsSnapShot)
                                {
                                    // Gives each item of this frame's snapshot its resources again
                                    // through the same path used for newly added items.
                                    _threadSafeListOfObjects_ItemAdded(renderableItem);
                                }
                            }
                        }
                    }
                }
            }
            private void SetupMatrices()
            {
                lock (_deviceLock)
                {
                    if (_device != null && !_device.Disposed)
                    {
                        // Left-handed view matrix with +Y as up, matching the left-handed
                        // projection below.
                        _device.Transform.View = Matrix.LookAtLH(
                            currentCameraPosition,
                            currentCameraTarget,
                            new Vector3(0, 1, 0));

                        Size clientSize = this.ClientSize;
                        // Recomputed every frame, so the projection follows the window's current
                        // client size.
                        float aspectRatio = (float)clientSize.Width / clientSize.Height;
                        // 60 degrees is π/3 ≈ 1.047 radians.
                        float fieldOfViewRadians = (float)(60.0 * Math.PI / 180.0);
                        _device.Transform.Projection = Matrix.PerspectiveFovLH(
                            fieldOfViewRadians,
                            aspectRatio,
                            NEAR_PLANE_DISTANCE,
                            FAR_PLANE_DISTANCE);
                    }
                }
            }

            /// <summary>
            /// Euclidean distance; for example, (0,0,0) to (3,4,0) gives √(9 + 16) = 5.
            /// </summary>
            private double CalculateDistanceBetweenVectors(Vector3 vector1, Vector3 vector2)
            {
                return Math.Sqrt(Math.Pow(vector1.X - vector2.X, 2) + Math.Pow(vector1.Y - vector2.Y, 2) + Math.Pow(vector1.Z - vector2.Z, 2));
            }
        }
        /// <summary>
        /// Checked and set without a lock; it makes later Start calls do nothing.
        /// </summary>
        private bool _wasRendererAlreadyStarted = false;

        private cThreadSafeList<cRenderable> _threadSafeListOfObjects;
        private cRendererForm _renderForm;

        public Form Form
        {
            get
            {
                return _renderForm;
            }
        }


        public cRenderer(cThreadSafeList<cRenderable> threadSafeListOfObjects, Vector3 intialCameraPosition, Vector3 initialCameraTarget)
        {
            _threadSafeListOfObjects = threadSafeListOfObjects;
            // The form is constructed on the caller's thread, while its device and loop run on the
            // thread Start creates.
            _renderForm = new cRendererForm(_threadSafeListOfObjects, intialCameraPosition, initialCameraTarget);
        }
        /// <summary>
        /// We need to do all of our DirectX stuff in the same thread
        /// that created our windows - in our case, this is our main thread (the thread
        /// that we launched).  So, we need to create a ThreadStart to pass
        /// to the second thread used to loop the 3D render.
        /// </summary>
        public void Start()
        {
            if (!_wasRendererAlreadyStarted)
            {
                _wasRendererAlreadyStarted = true;
                //setup a second thread to display the 3d scene
                Thread backgroundRenderLoopThread = new Thread(new ThreadStart(ThreadLauncher));
                // A background thread does not keep the process alive once the foreground threads
                // end.
                backgroundRenderLoopThread.IsBackground = true;
                backgroundRenderLoopThread.Start();
            }
        }
        private void ThreadLauncher()
        {
            _renderForm.StartRenderEngine();
        }
        /// <summary>
        /// These properties forward to the form, which applies its own locking.
        /// </summary>
        public bool Paused
        {
            get
            {
                return _renderForm.Paused;
            }
            set
            {
                _renderForm.Paused = value;
            }
        }
        public bool Hourglass
        {
            get
            {
                return _renderForm.Hourglass;
            }
            set
            {
                _renderForm.Hourglass = value;
            }
        }
        public bool DeviceLoaded
        {
            get
            {
                return _renderForm.DeviceLoaded;
            }
        }
        public object DeviceLock
        {
            get
            {
                return _renderForm.DeviceLock;
            }
        }
        public Device Device
        {
            get
            {
                return _renderForm.Device;
            }
        }
        public Vector3 CameraPosition
        {
            get
            {
                return this._renderForm.CameraPosition;
            }
            set
            {
                this._renderForm.CameraPosition = value;
            }
        }
        public Vector3 CameraTarget
        {
            get
            {
                return this._renderForm.CameraTarget;
            }
            set
            {
                this._renderForm.CameraTarget = value;
            }
        }
        public double DistanceToDestination
        {
            get
            {
                return _renderForm.DistanceToDestination;
            }
        }
    }
}
