// Stand-in for UnityEngine.Matrix4x4 (Unity engine): own implementation of the members the game calls.
using System;

namespace UnityEngine
{
    /// <summary>
    /// 4x4 float matrix acting on column vectors (p' = M * p). Field mRC is row R, column C;
    /// the translation of an affine matrix is in m03, m13, m23.
    /// </summary>
    [Serializable]
    public struct Matrix4x4
    {
        public float m00, m01, m02, m03;
        public float m10, m11, m12, m13;
        public float m20, m21, m22, m23;
        public float m30, m31, m32, m33;

        public static Matrix4x4 zero => new Matrix4x4();

        /// <summary>Element at (row, column).</summary>
        public float this[int row, int column]
        {
            get => this[row + column * 4];
            set => this[row + column * 4] = value;
        }

        /// <summary>Element by column-major index (index = row + 4 * column).</summary>
        public float this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return m00; case 1: return m10; case 2: return m20; case 3: return m30;
                    case 4: return m01; case 5: return m11; case 6: return m21; case 7: return m31;
                    case 8: return m02; case 9: return m12; case 10: return m22; case 11: return m32;
                    case 12: return m03; case 13: return m13; case 14: return m23; case 15: return m33;
                    default: throw new IndexOutOfRangeException("Matrix4x4 index must be 0..15, got " + index);
                }
            }
            set
            {
                switch (index)
                {
                    case 0: m00 = value; break; case 1: m10 = value; break; case 2: m20 = value; break; case 3: m30 = value; break;
                    case 4: m01 = value; break; case 5: m11 = value; break; case 6: m21 = value; break; case 7: m31 = value; break;
                    case 8: m02 = value; break; case 9: m12 = value; break; case 10: m22 = value; break; case 11: m32 = value; break;
                    case 12: m03 = value; break; case 13: m13 = value; break; case 14: m23 = value; break; case 15: m33 = value; break;
                    default: throw new IndexOutOfRangeException("Matrix4x4 index must be 0..15, got " + index);
                }
            }
        }

        // ---- construction ------------------------------------------------------------------

        /// <summary>Translation * Rotation * Scale: scales first, then rotates, then moves.</summary>
        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
        {
            double x = q.x, y = q.y, z = q.z, w = q.w;
            double n = x * x + y * y + z * z + w * w;
            double k = n > 1e-30 ? 2.0 / n : 0.0;
            double r00 = 1.0 - k * (y * y + z * z), r01 = k * (x * y - w * z), r02 = k * (x * z + w * y);
            double r10 = k * (x * y + w * z), r11 = 1.0 - k * (x * x + z * z), r12 = k * (y * z - w * x);
            double r20 = k * (x * z - w * y), r21 = k * (y * z + w * x), r22 = 1.0 - k * (x * x + y * y);

            var m = new Matrix4x4();
            m.m00 = (float)(r00 * s.x); m.m01 = (float)(r01 * s.y); m.m02 = (float)(r02 * s.z); m.m03 = pos.x;
            m.m10 = (float)(r10 * s.x); m.m11 = (float)(r11 * s.y); m.m12 = (float)(r12 * s.z); m.m13 = pos.y;
            m.m20 = (float)(r20 * s.x); m.m21 = (float)(r21 * s.y); m.m22 = (float)(r22 * s.z); m.m23 = pos.z;
            m.m33 = 1f;
            return m;
        }

        // ---- derived values -----------------------------------------------------------------

        /// <summary>General inverse (Gauss-Jordan with partial pivoting); a singular matrix gives zero.</summary>
        public Matrix4x4 inverse => Inverse(this);

        public static Matrix4x4 Inverse(Matrix4x4 m)
        {
            double[] a = ToArray(m);
            double[] inv = new double[16];
            for (int i = 0; i < 4; i++)
                inv[i * 4 + i] = 1.0;

            for (int col = 0; col < 4; col++)
            {
                int pivot = col;
                double best = Math.Abs(a[col * 4 + col]);
                for (int r = col + 1; r < 4; r++)
                {
                    double v = Math.Abs(a[r * 4 + col]);
                    if (v > best)
                    {
                        best = v;
                        pivot = r;
                    }
                }
                if (best < 1e-30)
                    return zero;
                if (pivot != col)
                {
                    for (int c = 0; c < 4; c++)
                    {
                        (a[col * 4 + c], a[pivot * 4 + c]) = (a[pivot * 4 + c], a[col * 4 + c]);
                        (inv[col * 4 + c], inv[pivot * 4 + c]) = (inv[pivot * 4 + c], inv[col * 4 + c]);
                    }
                }
                double d = 1.0 / a[col * 4 + col];
                for (int c = 0; c < 4; c++)
                {
                    a[col * 4 + c] *= d;
                    inv[col * 4 + c] *= d;
                }
                for (int r = 0; r < 4; r++)
                {
                    if (r == col)
                        continue;
                    double f = a[r * 4 + col];
                    if (f == 0.0)
                        continue;
                    for (int c = 0; c < 4; c++)
                    {
                        a[r * 4 + c] -= f * a[col * 4 + c];
                        inv[r * 4 + c] -= f * inv[col * 4 + c];
                    }
                }
            }
            return FromArray(inv);
        }

        // ---- applying the matrix -----------------------------------------------------------

        /// <summary>Affine transform of a point (ignores the bottom row).</summary>
        public Vector3 MultiplyPoint3x4(Vector3 point)
        {
            // As with the matrix product, this works in double and rounds each coordinate once,
            // while Unity computes in float, so results can differ slightly in the last bits.
            double px = point.x, py = point.y, pz = point.z;
            return new Vector3(
                (float)(m00 * px + m01 * py + m02 * pz + m03),
                (float)(m10 * px + m11 * py + m12 * pz + m13),
                (float)(m20 * px + m21 * py + m22 * pz + m23));
        }

        /// <summary>Transforms a direction (no translation).</summary>
        public Vector3 MultiplyVector(Vector3 vector)
        {
            // Works in double like MultiplyPoint3x4, so results can differ slightly in the last
            // bits from Unity's float arithmetic.
            double px = vector.x, py = vector.y, pz = vector.z;
            return new Vector3(
                (float)(m00 * px + m01 * py + m02 * pz),
                (float)(m10 * px + m11 * py + m12 * pz),
                (float)(m20 * px + m21 * py + m22 * pz));
        }

        /// <summary>
        /// Each element is summed in double and rounded to float once, so a product can differ in
        /// its last bits from Unity's, which does this arithmetic in float.
        /// </summary>
        public static Matrix4x4 operator *(Matrix4x4 lhs, Matrix4x4 rhs)
        {
            var r = new Matrix4x4();
            for (int row = 0; row < 4; row++)
            {
                for (int col = 0; col < 4; col++)
                {
                    double sum = 0.0;
                    for (int k = 0; k < 4; k++)
                        sum += (double)lhs[row, k] * rhs[k, col];
                    r[row, col] = (float)sum;
                }
            }
            return r;
        }

        // ---- helpers ------------------------------------------------------------------------

        /// <summary>Row-major copy in doubles (index = row * 4 + column).</summary>
        private static double[] ToArray(Matrix4x4 m)
        {
            var a = new double[16];
            for (int r = 0; r < 4; r++)
                for (int c = 0; c < 4; c++)
                    a[r * 4 + c] = m[r, c];
            return a;
        }

        private static Matrix4x4 FromArray(double[] a)
        {
            var m = new Matrix4x4();
            for (int r = 0; r < 4; r++)
                for (int c = 0; c < 4; c++)
                    m[r, c] = (float)a[r * 4 + c];
            return m;
        }
    }
}
