// Stand-in for Managed DirectX's Microsoft.DirectX.Matrix: row vectors, left-handed, as Direct3D.
// The product and the inverse are handed on to System.Numerics.Matrix4x4, which has the same layout.
using Numerics = System.Numerics;

namespace Microsoft.DirectX
{
    public struct Matrix
    {
        public float M11, M12, M13, M14;
        public float M21, M22, M23, M24;
        public float M31, M32, M33, M34;
        public float M41, M42, M43, M44;

        public static Matrix Identity
        {
            get { return FromNumerics(Numerics.Matrix4x4.Identity); }
        }

        public static Matrix operator *(Matrix left, Matrix right)
        {
            return FromNumerics(left.ToNumerics() * right.ToNumerics());
        }

        public static Matrix Invert(Matrix source)
        {
            Numerics.Matrix4x4 inverse;
            Numerics.Matrix4x4.Invert(source.ToNumerics(), out inverse);
            return FromNumerics(inverse);
        }

        public static Matrix LookAtLH(Vector3 cameraPosition, Vector3 cameraTarget, Vector3 cameraUpVector)
        {
            Numerics.Vector3 eye = cameraPosition.ToNumerics();
            Numerics.Vector3 zAxis = Numerics.Vector3.Normalize(cameraTarget.ToNumerics() - eye);
            Numerics.Vector3 xAxis = Numerics.Vector3.Normalize(Numerics.Vector3.Cross(cameraUpVector.ToNumerics(), zAxis));
            Numerics.Vector3 yAxis = Numerics.Vector3.Cross(zAxis, xAxis);
            return FromNumerics(new Numerics.Matrix4x4(
                xAxis.X, yAxis.X, zAxis.X, 0,
                xAxis.Y, yAxis.Y, zAxis.Y, 0,
                xAxis.Z, yAxis.Z, zAxis.Z, 0,
                -Numerics.Vector3.Dot(xAxis, eye), -Numerics.Vector3.Dot(yAxis, eye), -Numerics.Vector3.Dot(zAxis, eye), 1));
        }

        public static Matrix PerspectiveFovLH(float fieldOfViewY, float aspectRatio, float znearPlane, float zfarPlane)
        {
            float yScale = 1 / (float)System.Math.Tan(fieldOfViewY / 2);
            float depth = zfarPlane / (zfarPlane - znearPlane);
            return FromNumerics(new Numerics.Matrix4x4(
                yScale / aspectRatio, 0, 0, 0,
                0, yScale, 0, 0,
                0, 0, depth, 1,
                0, 0, -znearPlane * depth, 0));
        }

        internal Numerics.Matrix4x4 ToNumerics()
        {
            return new Numerics.Matrix4x4(M11, M12, M13, M14, M21, M22, M23, M24,
                                          M31, M32, M33, M34, M41, M42, M43, M44);
        }

        private static Matrix FromNumerics(Numerics.Matrix4x4 m)
        {
            return new Matrix
            {
                M11 = m.M11, M12 = m.M12, M13 = m.M13, M14 = m.M14,
                M21 = m.M21, M22 = m.M22, M23 = m.M23, M24 = m.M24,
                M31 = m.M31, M32 = m.M32, M33 = m.M33, M34 = m.M34,
                M41 = m.M41, M42 = m.M42, M43 = m.M43, M44 = m.M44
            };
        }
    }
}
