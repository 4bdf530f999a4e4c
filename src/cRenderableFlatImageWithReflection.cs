using System;
using System.Drawing;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace prj3DFilesBrowser
{
    /// <summary>
    /// A bitmap drawn as an upright card with its mirror image below it. A document at (X, Y, Z)
    /// stands at world (X, Z, Y), as the camera code swaps Y and Z: the card lies in the world's
    /// x-y plane, facing -z, and its right edge is at X + DEFAULT_DOCUMENT_WIDTH / 2.
    /// </summary>
    internal class cRenderableFlatImageWithReflection : cRenderable
    {
        private const int NUMBER_OF_VERTICES = 8;   // Two strips of two triangles: card, then reflection

        private float _x;
        private float _y;
        private float _z;
        private Bitmap _bitmap;
        private SizeF _documentSize;
        private Texture _texture;

        // The card's two triangles, used in the intersection test
        private cRenderableTriangle _upperTriangle;
        private cRenderableTriangle _lowerTriangle;

        public cRenderableFlatImageWithReflection(float x, float y, float z, Bitmap bitmap, SizeF documentSize)
        {
            _x = x;
            _y = y;
            _z = z;
            _bitmap = bitmap;
            _documentSize = documentSize;

            _upperTriangle = new cRenderableTriangle(Corner(0, 1), Corner(1, 1), Corner(0, 0));
            _lowerTriangle = new cRenderableTriangle(Corner(1, 1), Corner(1, 0), Corner(0, 0));
        }

        public float X { get { return _x; } }
        public float Y { get { return _y; } }
        public float Z { get { return _z; } }
        public SizeF DocumentSize { get { return _documentSize; } }

        // World position of a corner of the card: (0, 0) is its bottom left, (1, 1) its top right
        private Vector3 Corner(float right, float up)
        {
            float centerX = _x + (Program.DEFAULT_DOCUMENT_WIDTH - _documentSize.Width) / 2;
            return new Vector3(centerX + (right - 0.5f) * _documentSize.Width,
                               _z + (up - 0.5f) * _documentSize.Height,
                               _y);
        }

        // Texture creation - called once
        protected override void doInitialization(Device device, Object deviceLock)
        {
            lock (deviceLock)
            {
                if ((device != null) && (!device.Disposed))
                    _texture = new Texture(device, _bitmap, Usage.None, Pool.Managed);
            }
        }

        // Vertex buffer initialization - called once
        protected override void doVertexBufferAllocation(Device device, Object deviceLock)
        {
            lock (deviceLock)
            {
                if ((device != null) && (!device.Disposed))
                    _vertexBuffer = new VertexBuffer(typeof(CustomVertex.PositionTextured),
                                                     NUMBER_OF_VERTICES,
                                                     device,
                                                     Usage.None,
                                                     CustomVertex.PositionTextured.Format,
                                                     Pool.Default);
            }
        }

        // Vertices filling - called at each rendering
        protected override void doVertexBufferFilling()
        {
            CustomVertex.PositionTextured[] verts = (CustomVertex.PositionTextured[])_vertexBuffer.Lock(0, 0);

            // The card, with the top of the bitmap up
            verts[0] = Textured(Corner(0, 1), 0, 0);
            verts[1] = Textured(Corner(1, 1), 1, 0);
            verts[2] = Textured(Corner(0, 0), 0, 1);
            verts[3] = Textured(Corner(1, 0), 1, 1);

            // The reflection hangs from the card's bottom edge, upside down
            verts[4] = Textured(Corner(0, 0), 0, 1);
            verts[5] = Textured(Corner(1, 0), 1, 1);
            verts[6] = Textured(Corner(0, -1), 0, 0);
            verts[7] = Textured(Corner(1, -1), 1, 0);

            _vertexBuffer.Unlock();
        }

        private static CustomVertex.PositionTextured Textured(Vector3 position, float tu, float tv)
        {
            return new CustomVertex.PositionTextured(position.X, position.Y, position.Z, tu, tv);
        }

        // Draw triangles - called at each rendering
        protected override void doPrimitivesDrawing(Device device, Object deviceLock)
        {
            lock (deviceLock)
            {
                if ((device != null) && (!device.Disposed))
                {
                    device.SetTexture(0, _texture);
                    device.SetStreamSource(0, _vertexBuffer, 0);
                    device.VertexFormat = CustomVertex.PositionTextured.Format;
                    device.DrawPrimitives(PrimitiveType.TriangleStrip, 0, 2);
                    device.DrawPrimitives(PrimitiveType.TriangleStrip, 4, 2);
                }
            }
        }

        // Only the card is picked, not its reflection
        public override bool checkIntersection(int x, int y, Device device, Object deviceLock)
        {
            return _upperTriangle.checkIntersection(x, y, device, deviceLock) ||
                   _lowerTriangle.checkIntersection(x, y, device, deviceLock);
        }
    }
}
