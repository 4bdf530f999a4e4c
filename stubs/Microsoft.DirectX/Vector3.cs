// Stand-in for Managed DirectX's Microsoft.DirectX.Vector3: only the members the browser calls.
namespace Microsoft.DirectX
{
    public struct Vector3
    {
        public float X;
        public float Y;
        public float Z;

        public Vector3(float valueX, float valueY, float valueZ)
        {
            X = valueX;
            Y = valueY;
            Z = valueZ;
        }

        public static Vector3 operator +(Vector3 left, Vector3 right)
        {
            return new Vector3(left.X + right.X, left.Y + right.Y, left.Z + right.Z);
        }

        public static Vector3 operator -(Vector3 left, Vector3 right)
        {
            return new Vector3(left.X - right.X, left.Y - right.Y, left.Z - right.Z);
        }

        public static Vector3 operator *(Vector3 left, float right)
        {
            return new Vector3(left.X * right, left.Y * right, left.Z * right);
        }

        /// <summary>
        /// Takes a screen point (pixels, with depth between the viewport's MinZ and MaxZ) back to
        /// object space through the inverse of world * view * projection.
        /// </summary>
        public static Vector3 Unproject(Vector3 v, object viewport, Matrix projection, Matrix view, Matrix world)
        {
            Direct3D.Viewport port = (Direct3D.Viewport)viewport;
            Matrix inverse = Matrix.Invert(world * view * projection);
            float x = (v.X - port.X) / port.Width * 2 - 1;
            float y = 1 - (v.Y - port.Y) / port.Height * 2;
            float z = (v.Z - port.MinZ) / (port.MaxZ - port.MinZ);
            System.Numerics.Vector4 result = System.Numerics.Vector4.Transform(
                new System.Numerics.Vector4(x, y, z, 1), inverse.ToNumerics());
            return new Vector3(result.X / result.W, result.Y / result.W, result.Z / result.W);
        }

        internal System.Numerics.Vector3 ToNumerics()
        {
            return new System.Numerics.Vector3(X, Y, Z);
        }
    }
}
