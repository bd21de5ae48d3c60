// Stand-in for UnityEngine.Quaternion (Unity engine): own implementation of the members the game calls.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Rotation as a unit quaternion (x, y, z imaginary, w real). Public angles are in degrees.
    /// a * b is the rotation that applies b first, then a. Euler angles apply Z, then X, then Y,
    /// so Euler(x, y, z) = AngleAxis(y, up) * AngleAxis(x, right) * AngleAxis(z, forward).
    /// </summary>
    [Serializable]
    public struct Quaternion : IEquatable<Quaternion>
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

        // ---- construction ------------------------------------------------------------------

        /// <summary>Rotation by z degrees about Z, then x about X, then y about Y.</summary>
        public static Quaternion Euler(float x, float y, float z)
        {
            const double halfDegToRad = Math.PI / 360.0;
            double hx = x * halfDegToRad, hy = y * halfDegToRad, hz = z * halfDegToRad;
            double sx = Math.Sin(hx), cx = Math.Cos(hx);
            double sy = Math.Sin(hy), cy = Math.Cos(hy);
            double sz = Math.Sin(hz), cz = Math.Cos(hz);
            // qy * qx * qz with qx = (sx,0,0,cx), qy = (0,sy,0,cy), qz = (0,0,sz,cz), expanded.
            double qw = cy * cx * cz + sy * sx * sz;
            double qx = cy * sx * cz + sy * cx * sz;
            double qy = sy * cx * cz - cy * sx * sz;
            double qz = cy * cx * sz - sy * sx * cz;
            return new Quaternion((float)qx, (float)qy, (float)qz, (float)qw);
        }

        public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);

        /// <summary>
        /// Euler angles in degrees, each in [0, 360), such that Euler(result) gives this rotation.
        /// The setter replaces this rotation with Euler(value).
        /// </summary>
        public Vector3 eulerAngles
        {
            get => ToEulerDegrees(this);
            set => this = Euler(value);
        }

        /// <summary>
        /// Rotation whose +Z axis points along <paramref name="forward"/> and whose +Y axis lies in the plane of
        /// forward and <paramref name="upwards"/>. A zero forward gives identity; a forward parallel to upwards
        /// gives the shortest turn from +Z to forward.
        /// </summary>
        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
        {
            double fx = forward.x, fy = forward.y, fz = forward.z;
            double flen = Math.Sqrt(fx * fx + fy * fy + fz * fz);
            if (flen < 1e-12)
                return identity;
            fx /= flen; fy /= flen; fz /= flen;

            // right = up x forward
            double rx = upwards.y * fz - upwards.z * fy;
            double ry = upwards.z * fx - upwards.x * fz;
            double rz = upwards.x * fy - upwards.y * fx;
            double rlen = Math.Sqrt(rx * rx + ry * ry + rz * rz);
            if (rlen < 1e-9)
                return FromToUnit(0.0, 0.0, 1.0, fx, fy, fz);
            rx /= rlen; ry /= rlen; rz /= rlen;

            // up' = forward x right
            double ux = fy * rz - fz * ry;
            double uy = fz * rx - fx * rz;
            double uz = fx * ry - fy * rx;

            // Columns of the rotation matrix are right, up', forward.
            return FromRotationMatrix(rx, ux, fx, ry, uy, fy, rz, uz, fz);
        }

        public static Quaternion LookRotation(Vector3 forward) => LookRotation(forward, Vector3.up);

        // ---- queries and interpolation ------------------------------------------------------

        public static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;

        /// <summary>Inverse rotation (conjugate, scaled by 1/|q|^2 so non-unit input stays correct).</summary>
        public static Quaternion Inverse(Quaternion rotation)
        {
            double n = (double)rotation.x * rotation.x + (double)rotation.y * rotation.y +
                       (double)rotation.z * rotation.z + (double)rotation.w * rotation.w;
            if (n < 1e-30)
                return identity;
            double inv = 1.0 / n;
            return new Quaternion((float)(-rotation.x * inv), (float)(-rotation.y * inv), (float)(-rotation.z * inv), (float)(rotation.w * inv));
        }

        /// <summary>Component-wise interpolation along the shorter arc, normalised; t clamped to [0, 1].</summary>
        public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
        {
            t = Mathf.Clamp01(t);
            double sign = Dot(a, b) < 0f ? -1.0 : 1.0;
            double s = 1.0 - t, u = t * sign;
            double qx = a.x * s + b.x * u, qy = a.y * s + b.y * u, qz = a.z * s + b.z * u, qw = a.w * s + b.w * u;
            double n = Math.Sqrt(qx * qx + qy * qy + qz * qz + qw * qw);
            if (n < 1e-30)
                return identity;
            return new Quaternion((float)(qx / n), (float)(qy / n), (float)(qz / n), (float)(qw / n));
        }

        // ---- operators ----------------------------------------------------------------------

        /// <summary>Composition: the result applies <paramref name="rhs"/> first, then <paramref name="lhs"/>.</summary>
        public static Quaternion operator *(Quaternion lhs, Quaternion rhs)
        {
            double ax = lhs.x, ay = lhs.y, az = lhs.z, aw = lhs.w;
            double bx = rhs.x, by = rhs.y, bz = rhs.z, bw = rhs.w;
            return new Quaternion(
                (float)(aw * bx + ax * bw + ay * bz - az * by),
                (float)(aw * by + ay * bw + az * bx - ax * bz),
                (float)(aw * bz + az * bw + ax * by - ay * bx),
                (float)(aw * bw - ax * bx - ay * by - az * bz));
        }

        /// <summary>Rotates <paramref name="point"/> by <paramref name="rotation"/>.</summary>
        public static Vector3 operator *(Quaternion rotation, Vector3 point)
        {
            // v' = v + w*t + q x t, where t = 2 (q x v)
            double qx = rotation.x, qy = rotation.y, qz = rotation.z, qw = rotation.w;
            double vx = point.x, vy = point.y, vz = point.z;
            double tx = 2.0 * (qy * vz - qz * vy);
            double ty = 2.0 * (qz * vx - qx * vz);
            double tz = 2.0 * (qx * vy - qy * vx);
            return new Vector3(
                (float)(vx + qw * tx + (qy * tz - qz * ty)),
                (float)(vy + qw * ty + (qz * tx - qx * tz)),
                (float)(vz + qw * tz + (qx * ty - qy * tx)));
        }

        public bool Equals(Quaternion other) => x.Equals(other.x) && y.Equals(other.y) && z.Equals(other.z) && w.Equals(other.w);

        // ---- helpers ------------------------------------------------------------------------

        /// <summary>Quaternion from a pure rotation matrix given row by row (mRC = row R, column C).</summary>
        internal static Quaternion FromRotationMatrix(double m00, double m01, double m02,
                                                      double m10, double m11, double m12,
                                                      double m20, double m21, double m22)
        {
            double qx, qy, qz, qw;
            double trace = m00 + m11 + m22;
            if (trace > 0.0)
            {
                double s = Math.Sqrt(trace + 1.0) * 2.0; // 4w
                qw = 0.25 * s;
                qx = (m21 - m12) / s;
                qy = (m02 - m20) / s;
                qz = (m10 - m01) / s;
            }
            else if (m00 > m11 && m00 > m22)
            {
                double s = Math.Sqrt(1.0 + m00 - m11 - m22) * 2.0; // 4x
                qw = (m21 - m12) / s;
                qx = 0.25 * s;
                qy = (m01 + m10) / s;
                qz = (m02 + m20) / s;
            }
            else if (m11 > m22)
            {
                double s = Math.Sqrt(1.0 + m11 - m00 - m22) * 2.0; // 4y
                qw = (m02 - m20) / s;
                qx = (m01 + m10) / s;
                qy = 0.25 * s;
                qz = (m12 + m21) / s;
            }
            else
            {
                double s = Math.Sqrt(1.0 + m22 - m00 - m11) * 2.0; // 4z
                qw = (m10 - m01) / s;
                qx = (m02 + m20) / s;
                qy = (m12 + m21) / s;
                qz = 0.25 * s;
            }
            double n = Math.Sqrt(qx * qx + qy * qy + qz * qz + qw * qw);
            return new Quaternion((float)(qx / n), (float)(qy / n), (float)(qz / n), (float)(qw / n));
        }

        /// <summary>Shortest rotation between two unit directions.</summary>
        private static Quaternion FromToUnit(double ax, double ay, double az, double bx, double by, double bz)
        {
            double dot = ax * bx + ay * by + az * bz;
            if (dot < -0.999999)
            {
                // Opposite directions: turn 180 degrees about any axis perpendicular to a.
                double px = 0.0, py = -az, pz = ay; // a x (1,0,0)
                if (py * py + pz * pz < 1e-12)
                {
                    px = az; py = 0.0; pz = -ax; // a x (0,1,0)
                }
                double pl = Math.Sqrt(px * px + py * py + pz * pz);
                return new Quaternion((float)(px / pl), (float)(py / pl), (float)(pz / pl), 0f);
            }
            // q = (a x b, 1 + a.b), normalised: the half-way quaternion.
            double cx = ay * bz - az * by, cy = az * bx - ax * bz, cz = ax * by - ay * bx, cw = 1.0 + dot;
            double n = Math.Sqrt(cx * cx + cy * cy + cz * cz + cw * cw);
            return new Quaternion((float)(cx / n), (float)(cy / n), (float)(cz / n), (float)(cw / n));
        }

        private static Vector3 ToEulerDegrees(Quaternion q)
        {
            double qx = q.x, qy = q.y, qz = q.z, qw = q.w;
            double n = qx * qx + qy * qy + qz * qz + qw * qw;
            if (n < 1e-30)
                return Vector3.zero;
            double s = 2.0 / n;
            // Rotation matrix entries needed for R = Ry * Rx * Rz:
            //   m12 = -sin(x), m02 = sin(y)cos(x), m22 = cos(y)cos(x), m10 = cos(x)sin(z), m11 = cos(x)cos(z)
            double m00 = 1.0 - s * (qy * qy + qz * qz);
            double m02 = s * (qx * qz + qw * qy);
            double m10 = s * (qx * qy + qw * qz);
            double m11 = 1.0 - s * (qx * qx + qz * qz);
            double m12 = s * (qy * qz - qw * qx);
            double m20 = s * (qx * qz - qw * qy);
            double m22 = 1.0 - s * (qx * qx + qy * qy);

            double sinX = -m12;
            double ex, ey, ez;
            if (sinX >= 0.999999)
            {
                // Looking straight down (x = +90): only y - z is defined; put it all in y.
                ex = Math.PI / 2.0;
                ey = Math.Atan2(-m20, m00);
                ez = 0.0;
            }
            else if (sinX <= -0.999999)
            {
                // Looking straight up (x = -90): only y + z is defined; put it all in y.
                ex = -Math.PI / 2.0;
                ey = Math.Atan2(-m20, m00);
                ez = 0.0;
            }
            else
            {
                ex = Math.Asin(sinX);
                ey = Math.Atan2(m02, m22);
                ez = Math.Atan2(m10, m11);
            }
            const double r2d = 180.0 / Math.PI;
            return new Vector3(Wrap360(ex * r2d), Wrap360(ey * r2d), Wrap360(ez * r2d));
        }

        private static float Wrap360(double deg)
        {
            deg %= 360.0;
            if (deg < 0.0)
                deg += 360.0;
            float f = (float)deg + 0f; // + 0f turns a negative zero into +0
            // Rounding to float can turn 359.99999999 into 360; keep the result in [0, 360).
            return f >= 360f ? 0f : f;
        }
    }
}
