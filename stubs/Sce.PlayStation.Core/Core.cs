// Stand-in for the PlayStation Mobile SDK (Sce.PlayStation.Core), which is not available off the
// device. Only the members the project calls are here. Matrices are column-major: Mcr is column c,
// row r, so M41..M43 hold the translation, as the XNA matrix the sprite batch copies in.
using System;

namespace Sce.PlayStation.Core
{
    public struct Vector3
    {
        public float X, Y, Z;

        public Vector3(float x, float y, float z)
        {
            X = x; Y = y; Z = z;
        }

        internal static float Dot(Vector3 a, Vector3 b)
        {
            return a.X * b.X + a.Y * b.Y + a.Z * b.Z;
        }

        internal static Vector3 Cross(Vector3 a, Vector3 b)
        {
            return new Vector3(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
        }

        internal Vector3 Normalize()
        {
            float length = (float)Math.Sqrt(Dot(this, this));
            return new Vector3(X / length, Y / length, Z / length);
        }
    }

    public struct Matrix4
    {
        public float M11, M12, M13, M14;
        public float M21, M22, M23, M24;
        public float M31, M32, M33, M34;
        public float M41, M42, M43, M44;

        /// <summary>
        /// Maps the box to -1..1 on each axis, as OpenGL's glOrtho.
        /// </summary>
        public static Matrix4 Ortho(float left, float right, float bottom, float top, float near, float far)
        {
            return new Matrix4
            {
                M11 = 2 / (right - left),
                M22 = 2 / (top - bottom),
                M33 = -2 / (far - near),
                M41 = -(right + left) / (right - left),
                M42 = -(top + bottom) / (top - bottom),
                M43 = -(far + near) / (far - near),
                M44 = 1
            };
        }

        /// <summary>
        /// A view from eye towards center, as gluLookAt.
        /// </summary>
        public static Matrix4 LookAt(Vector3 eye, Vector3 center, Vector3 up)
        {
            Vector3 f = new Vector3(center.X - eye.X, center.Y - eye.Y, center.Z - eye.Z).Normalize();
            Vector3 s = Vector3.Cross(f, up).Normalize();
            Vector3 u = Vector3.Cross(s, f);
            return new Matrix4
            {
                M11 = s.X, M21 = s.Y, M31 = s.Z,
                M12 = u.X, M22 = u.Y, M32 = u.Z,
                M13 = -f.X, M23 = -f.Y, M33 = -f.Z,
                M41 = -Vector3.Dot(s, eye), M42 = -Vector3.Dot(u, eye), M43 = Vector3.Dot(f, eye),
                M44 = 1
            };
        }

        public static Matrix4 operator *(Matrix4 a, Matrix4 b)
        {
            float[] x = a.ToArray(), y = b.ToArray(), r = new float[16];
            for (int c = 0; c < 4; c++)
                for (int row = 0; row < 4; row++)
                    for (int k = 0; k < 4; k++)
                        r[c * 4 + row] += x[k * 4 + row] * y[c * 4 + k];
            return new Matrix4
            {
                M11 = r[0], M12 = r[1], M13 = r[2], M14 = r[3],
                M21 = r[4], M22 = r[5], M23 = r[6], M24 = r[7],
                M31 = r[8], M32 = r[9], M33 = r[10], M34 = r[11],
                M41 = r[12], M42 = r[13], M43 = r[14], M44 = r[15]
            };
        }

        float[] ToArray()
        {
            return new[] { M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44 };
        }
    }
}
