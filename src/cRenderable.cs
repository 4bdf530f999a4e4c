using System;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace prj3DFilesBrowser
{
    /// <summary>
    /// Base of everything in the render list. The renderer calls Initialize and OnCreateDevice in
    /// either order; each hook behind them runs once, and the item is drawn once both have run.
    /// </summary>
    internal abstract class cRenderable
    {
        protected VertexBuffer _vertexBuffer;

        private bool _initialized;
        private bool _vertexBufferAllocated;
        private bool _visible = true;

        public bool Visible { get { return _visible; } set { _visible = value; } }

        public void Initialize(Device device, Object deviceLock)
        {
            if (!_initialized)
            {
                doInitialization(device, deviceLock);
                _initialized = true;
            }
        }

        public void OnCreateDevice(Device device, Object deviceLock)
        {
            if (!_vertexBufferAllocated)
            {
                doVertexBufferAllocation(device, deviceLock);
                _vertexBufferAllocated = true;
            }
        }

        public void DeviceNoLongerAvailable()
        {
            _initialized = false;
            _vertexBufferAllocated = false;
        }

        public void DrawPrimitives(Device device, Object deviceLock)
        {
            if (_initialized && _vertexBufferAllocated && _vertexBuffer != null && Visible)
            {
                doVertexBufferFilling();
                doPrimitivesDrawing(device, deviceLock);
            }
        }

        public abstract bool checkIntersection(int x, int y, Device device, Object deviceLock);

        /// <summary>
        /// The picking ray under a pixel of the full-screen render window: its start on the near
        /// plane, then its direction toward the far plane.
        /// </summary>
        protected void getClipPlanes(int x, int y, out Vector3 nearVertex, out Vector3 direction, Device device, Object deviceLock)
        {
            lock (deviceLock)
            {
                Viewport viewport = device.Viewport;
                nearVertex = Vector3.Unproject(new Vector3(x, y, viewport.MinZ), viewport, device.Transform.Projection, device.Transform.View, Matrix.Identity);
                direction = Vector3.Unproject(new Vector3(x, y, viewport.MaxZ), viewport, device.Transform.Projection, device.Transform.View, Matrix.Identity) - nearVertex;
            }
        }

        protected abstract void doInitialization(Device device, Object deviceLock);
        protected abstract void doVertexBufferAllocation(Device device, Object deviceLock);
        protected abstract void doVertexBufferFilling();
        protected abstract void doPrimitivesDrawing(Device device, Object deviceLock);
    }
}
