using System;
using System.Threading;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using System.Drawing;
using System.Windows.Forms;

namespace prj3DFilesBrowser
{
    // This class is used in the intersection test
    internal class cRenderableTriangle : cRenderable
    {
        /// <summary>
        /// The three corners are kept in world space so that checkIntersection tests the picking
        /// ray against the same positions that are drawn.
        /// </summary>
        private Vector3 _vertex1;
        private Vector3 _vertex2;
        private Vector3 _vertex3;

        public cRenderableTriangle(Vector3 vertex1, 
                                   Vector3 vertex2,
                                   Vector3 vertex3)
        {
            _vertex1 = vertex1;
            _vertex2 = vertex2;
            _vertex3 = vertex3;
        }

        // Device initialization - called once
        protected override void doInitialization(Microsoft.DirectX.Direct3D.Device device, 
                                                 Object                            deviceLock)
        {
        }

        // Vertex buffer initialization - called once
        protected override void doVertexBufferAllocation(Microsoft.DirectX.Direct3D.Device device, 
                                                         Object                            deviceLock)
        {
            // The device is shared with other threads, so it is checked and used only under
            // deviceLock. When it is null or disposed, no buffer is allocated.
            lock (deviceLock)
            {
                if ((device != null) && (!device.Disposed))
                {
                    // The buffer holds exactly the three vertices written in
                    // doVertexBufferFilling. Changing this count means changing the indices used
                    // there.
                    _vertexBuffer = new VertexBuffer(typeof(CustomVertex.PositionColored),
                                                     3, // Number of vertices, not triangles!
                                                     device,
                                                     Usage.None,
                                                     CustomVertex.PositionColored.Format,
                                                     Pool.Default);
                }
            }
        }

        // Vertices filling - called at each rendering
        protected override void doVertexBufferFilling()
        {
            CustomVertex.PositionColored[] verts = (CustomVertex.PositionColored[])_vertexBuffer.Lock(0, 0);

            // Each corner gets its own colour, so the face shows colours blended between the
            // corners.
            verts[0].SetPosition(_vertex1);
            verts[0].Color = Color.DarkGoldenrod.ToArgb();

            verts[1].SetPosition(_vertex2);
            verts[1].Color = Color.MediumOrchid.ToArgb();

            verts[2].SetPosition(_vertex3);
            verts[2].Color = Color.Cornsilk.ToArgb();

            // The buffer must be unlocked before doPrimitivesDrawing binds it as a stream source.
            _vertexBuffer.Unlock();
        }

        // Draw triangles - called at each rendering
        protected override void doPrimitivesDrawing(Microsoft.DirectX.Direct3D.Device device, 
                                                    Object                            deviceLock)
        {
            lock (deviceLock)
            {
                if ((device != null) && (!device.Disposed))
                {
                    device.SetStreamSource(0, _vertexBuffer, 0);
                    device.VertexFormat = CustomVertex.PositionColored.Format;
                    // A triangle list uses three vertices per primitive, so one primitive from
                    // vertex 0 uses the whole buffer.
                    device.DrawPrimitives(PrimitiveType.TriangleList, 0, 1);
                }
            }
        }

        // Use intersection functions provided by DirectX SDK
        public override bool checkIntersection(int x, int y, Microsoft.DirectX.Direct3D.Device device, Object deviceLock)
        {
            // Picking ray vertices
            Vector3 vertex1, vertex2;
            // Special object that stores intersection informations
            IntersectInformation inter = new IntersectInformation();

            // Calculate vertices of the picking ray
            getClipPlanes(x, y, out vertex1, out vertex2, device, deviceLock);

            // True if the triangle is intersected by the ray, false otherwise
            return Geometry.IntersectTri(_vertex1, _vertex2, _vertex3, vertex1, vertex2, out inter);
        }
    } // cRenderableTriangle
} // Application 
