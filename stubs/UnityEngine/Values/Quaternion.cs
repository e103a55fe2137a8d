// Stand-in for the Unity engine: Quaternion (rotations; Euler angles in Unity's Z, X, Y order).
using System;
using System.Globalization;

namespace UnityEngine
{
    /// <summary>
    /// Rotations compose with *, where the right operand is applied first; Euler builds y·x·z from
    /// AngleAxis, and eulerAngles reverses that from the rotation matrix of the normalized
    /// quaternion. Near ±90° of x rotation it fixes z at 0, and it wraps every angle into 0..360.
    /// </summary>
    [Serializable]
    public struct Quaternion : IEquatable<Quaternion>
    {
        public const float kEpsilon = 1e-6f;
        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

        public static Quaternion operator *(Quaternion l, Quaternion r) => new Quaternion(
            l.w * r.x + l.x * r.w + l.y * r.z - l.z * r.y,
            l.w * r.y + l.y * r.w + l.z * r.x - l.x * r.z,
            l.w * r.z + l.z * r.w + l.x * r.y - l.y * r.x,
            l.w * r.w - l.x * r.x - l.y * r.y - l.z * r.z);

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            float x2 = q.x * 2f, y2 = q.y * 2f, z2 = q.z * 2f;
            float xx = q.x * x2, yy = q.y * y2, zz = q.z * z2;
            float xy = q.x * y2, xz = q.x * z2, yz = q.y * z2;
            float wx = q.w * x2, wy = q.w * y2, wz = q.w * z2;
            return new Vector3(
                (1f - (yy + zz)) * v.x + (xy - wz) * v.y + (xz + wy) * v.z,
                (xy + wz) * v.x + (1f - (xx + zz)) * v.y + (yz - wx) * v.z,
                (xz - wy) * v.x + (yz + wx) * v.y + (1f - (xx + yy)) * v.z);
        }

        public static bool operator ==(Quaternion a, Quaternion b) => Dot(a, b) > 1f - kEpsilon;
        public static bool operator !=(Quaternion a, Quaternion b) => !(a == b);

        public static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            Vector3 n = axis.normalized;
            double half = angle * Mathf.Deg2Rad * 0.5;
            float s = (float)Math.Sin(half);
            return new Quaternion(n.x * s, n.y * s, n.z * s, (float)Math.Cos(half));
        }

        public static Quaternion Euler(float x, float y, float z)
        {
            // Unity applies z, then x, then y: q = qy * qx * qz
            return AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
        }
        public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);

        public Vector3 eulerAngles
        {
            get
            {
                Quaternion q = Normalize(this);
                // rotation matrix entries needed for ZXY decomposition
                float m12 = 2f * (q.y * q.z - q.w * q.x);
                float sx = Mathf.Clamp(-m12, -1f, 1f);
                float ex, ey, ez;
                ex = (float)Math.Asin(sx);
                if (Math.Abs(sx) < 0.9999f)
                {
                    float m02 = 2f * (q.x * q.z + q.w * q.y);
                    float m22 = 1f - 2f * (q.x * q.x + q.y * q.y);
                    float m10 = 2f * (q.x * q.y + q.w * q.z);
                    float m11 = 1f - 2f * (q.x * q.x + q.z * q.z);
                    ey = (float)Math.Atan2(m02, m22);
                    ez = (float)Math.Atan2(m10, m11);
                }
                else
                {
                    float m01 = 2f * (q.x * q.y - q.w * q.z);
                    float m00 = 1f - 2f * (q.y * q.y + q.z * q.z);
                    ey = (float)Math.Atan2(-m01 * Math.Sign(sx), m00);
                    ez = 0f;
                }
                return new Vector3(Wrap(ex * Mathf.Rad2Deg), Wrap(ey * Mathf.Rad2Deg), Wrap(ez * Mathf.Rad2Deg));
            }
            set { this = Euler(value); }
        }

        static float Wrap(float deg)
        {
            deg %= 360f;
            if (deg < 0f) deg += 360f;
            if (deg >= 360f - 1e-4f || deg == 0f) deg = 0f;
            return deg;
        }

        public static Quaternion Normalize(Quaternion q)
        {
            float m = (float)Math.Sqrt(Dot(q, q));
            return m < Mathf.Epsilon ? identity : new Quaternion(q.x / m, q.y / m, q.z / m, q.w / m);
        }
        public Quaternion normalized => Normalize(this);
        public void Normalize() { this = Normalize(this); }

        public static Quaternion Inverse(Quaternion q)
        {
            float d = Dot(q, q);
            return d < Mathf.Epsilon ? identity : new Quaternion(-q.x / d, -q.y / d, -q.z / d, q.w / d);
        }

        public bool Equals(Quaternion o) => x.Equals(o.x) && y.Equals(o.y) && z.Equals(o.z) && w.Equals(o.w);
        public override bool Equals(object other) => other is Quaternion q && Equals(q);
        public override int GetHashCode() => HashCode.Combine(x, y, z, w);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w);
    }
}
