// Stand-in for Managed DirectX's vertex buffers, vertex types, textures and Direct3DX's triangle
// picking. Buffers and textures only keep their data; the intersection test does the real work.
using System;
using System.Drawing;

namespace Microsoft.DirectX.Direct3D
{
    public class VertexBuffer
    {
        private readonly Array _vertices;

        public VertexBuffer(Type typeVertexType, int numVerts, Device device, Usage usage, VertexFormats vertexFormat, Pool pool)
        {
            _vertices = Array.CreateInstance(typeVertexType, numVerts);
        }

        /// <summary>
        /// Ignores the offset and flags and hands out the buffer's own array, so writes land at
        /// once and Unlock does nothing, whereas Direct3D commits what was written when the buffer
        /// is unlocked.
        /// </summary>
        public Array Lock(int offsetToLock, LockFlags flags)
        {
            return _vertices;
        }

        public void Unlock() { }
    }

    public sealed class CustomVertex
    {
        public struct PositionColored
        {
            public const VertexFormats Format = VertexFormats.Position | VertexFormats.Diffuse;
            public float X, Y, Z;
            public int Color;

            public void SetPosition(Vector3 value)
            {
                X = value.X;
                Y = value.Y;
                Z = value.Z;
            }
        }

        public struct PositionTextured
        {
            public const VertexFormats Format = VertexFormats.Position | VertexFormats.Texture1;
            public float X, Y, Z, Tu, Tv;

            public PositionTextured(float xvalue, float yvalue, float zvalue, float u, float v)
            {
                X = xvalue;
                Y = yvalue;
                Z = zvalue;
                Tu = u;
                Tv = v;
            }
        }
    }

    public abstract class BaseTexture { }

    public class Texture : BaseTexture
    {
        /// <summary>
        /// Keeps a reference to the bitmap and ignores the device, usage and pool, whereas Direct3D
        /// copies the pixels into a texture of its own.
        /// </summary>
        public Texture(Device device, Bitmap image, Usage usage, Pool pool)
        {
            Image = image;
        }

        internal Bitmap Image { get; private set; }
    }

    public struct IntersectInformation
    {
        public float Dist;
        public float U;
        public float V;
    }

    public sealed class Geometry
    {
        /// <summary>
        /// Möller-Trumbore: true when the ray from rayPosition along rayDirection meets the
        /// triangle at or beyond its start; the distance is in units of rayDirection.
        /// </summary>
        public static bool IntersectTri(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 rayPosition, Vector3 rayDirection, out IntersectInformation intersectInformation)
        {
            intersectInformation = new IntersectInformation();
            System.Numerics.Vector3 edge1 = (p1 - p0).ToNumerics();
            System.Numerics.Vector3 edge2 = (p2 - p0).ToNumerics();
            System.Numerics.Vector3 direction = rayDirection.ToNumerics();
            System.Numerics.Vector3 p = System.Numerics.Vector3.Cross(direction, edge2);
            float determinant = System.Numerics.Vector3.Dot(edge1, p);
            if (Math.Abs(determinant) < 1e-12f)
                return false;
            System.Numerics.Vector3 s = (rayPosition - p0).ToNumerics();
            float u = System.Numerics.Vector3.Dot(s, p) / determinant;
            if (u < 0 || u > 1)
                return false;
            System.Numerics.Vector3 q = System.Numerics.Vector3.Cross(s, edge1);
            float v = System.Numerics.Vector3.Dot(direction, q) / determinant;
            if (v < 0 || u + v > 1)
                return false;
            float distance = System.Numerics.Vector3.Dot(edge2, q) / determinant;
            if (distance < 0)
                return false;
            intersectInformation.Dist = distance;
            intersectInformation.U = u;
            intersectInformation.V = v;
            return true;
        }
    }
}
