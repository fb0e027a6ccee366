// Stands in for UnityEngine.Matrix4x4 (Unity's 4x4 transform matrix; mRC = row R, column C; columns hold the axes).
using System;

namespace UnityEngine
{
    public partial struct Matrix4x4 : IEquatable<Matrix4x4>
    {
        public float m00, m10, m20, m30;
        public float m01, m11, m21, m31;
        public float m02, m12, m22, m32;
        public float m03, m13, m23, m33;

        public static Matrix4x4 zero { get { return new Matrix4x4(); } }

        public static Matrix4x4 identity
        {
            get
            {
                Matrix4x4 m = new Matrix4x4();
                m.m00 = 1f;
                m.m11 = 1f;
                m.m22 = 1f;
                m.m33 = 1f;
                return m;
            }
        }

        // Column-major index: index = row + column * 4.
        public float this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return m00;
                    case 1: return m10;
                    case 2: return m20;
                    case 3: return m30;
                    case 4: return m01;
                    case 5: return m11;
                    case 6: return m21;
                    case 7: return m31;
                    case 8: return m02;
                    case 9: return m12;
                    case 10: return m22;
                    case 11: return m32;
                    case 12: return m03;
                    case 13: return m13;
                    case 14: return m23;
                    case 15: return m33;
                    default: throw new IndexOutOfRangeException("Invalid matrix index!");
                }
            }
            set
            {
                switch (index)
                {
                    case 0: m00 = value; break;
                    case 1: m10 = value; break;
                    case 2: m20 = value; break;
                    case 3: m30 = value; break;
                    case 4: m01 = value; break;
                    case 5: m11 = value; break;
                    case 6: m21 = value; break;
                    case 7: m31 = value; break;
                    case 8: m02 = value; break;
                    case 9: m12 = value; break;
                    case 10: m22 = value; break;
                    case 11: m32 = value; break;
                    case 12: m03 = value; break;
                    case 13: m13 = value; break;
                    case 14: m23 = value; break;
                    case 15: m33 = value; break;
                    default: throw new IndexOutOfRangeException("Invalid matrix index!");
                }
            }
        }

        public float this[int row, int column]
        {
            get { return this[row + column * 4]; }
            set { this[row + column * 4] = value; }
        }

        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
        {
            Vector3 r = q * new Vector3(1f, 0f, 0f);
            Vector3 u = q * new Vector3(0f, 1f, 0f);
            Vector3 f = q * new Vector3(0f, 0f, 1f);
            Matrix4x4 m = new Matrix4x4();
            m.m00 = r.x * s.x; m.m01 = u.x * s.y; m.m02 = f.x * s.z; m.m03 = pos.x;
            m.m10 = r.y * s.x; m.m11 = u.y * s.y; m.m12 = f.y * s.z; m.m13 = pos.y;
            m.m20 = r.z * s.x; m.m21 = u.z * s.y; m.m22 = f.z * s.z; m.m23 = pos.z;
            m.m33 = 1f;
            return m;
        }

        // The 2x2 minors of the top two rows (s) and of the bottom two rows (c), which the determinant and the inverse share.
        struct Minors
        {
            public readonly float s0, s1, s2, s3, s4, s5, c0, c1, c2, c3, c4, c5;

            public Minors(Matrix4x4 m)
            {
                s0 = m.m00 * m.m11 - m.m10 * m.m01;
                s1 = m.m00 * m.m12 - m.m10 * m.m02;
                s2 = m.m00 * m.m13 - m.m10 * m.m03;
                s3 = m.m01 * m.m12 - m.m11 * m.m02;
                s4 = m.m01 * m.m13 - m.m11 * m.m03;
                s5 = m.m02 * m.m13 - m.m12 * m.m03;
                c5 = m.m22 * m.m33 - m.m32 * m.m23;
                c4 = m.m21 * m.m33 - m.m31 * m.m23;
                c3 = m.m21 * m.m32 - m.m31 * m.m22;
                c2 = m.m20 * m.m33 - m.m30 * m.m23;
                c1 = m.m20 * m.m32 - m.m30 * m.m22;
                c0 = m.m20 * m.m31 - m.m30 * m.m21;
            }

            public float determinant { get { return s0 * c5 - s1 * c4 + s2 * c3 + s3 * c2 - s4 * c1 + s5 * c0; } }
        }

        public float determinant { get { return new Minors(this).determinant; } }

        public Matrix4x4 inverse
        {
            get
            {
                Minors n = new Minors(this);
                float det = n.determinant;
                if (det == 0f)
                {
                    return zero;
                }
                float k = 1f / det;
                Matrix4x4 r = new Matrix4x4();
                r.m00 = (m11 * n.c5 - m12 * n.c4 + m13 * n.c3) * k;
                r.m01 = (-m01 * n.c5 + m02 * n.c4 - m03 * n.c3) * k;
                r.m02 = (m31 * n.s5 - m32 * n.s4 + m33 * n.s3) * k;
                r.m03 = (-m21 * n.s5 + m22 * n.s4 - m23 * n.s3) * k;
                r.m10 = (-m10 * n.c5 + m12 * n.c2 - m13 * n.c1) * k;
                r.m11 = (m00 * n.c5 - m02 * n.c2 + m03 * n.c1) * k;
                r.m12 = (-m30 * n.s5 + m32 * n.s2 - m33 * n.s1) * k;
                r.m13 = (m20 * n.s5 - m22 * n.s2 + m23 * n.s1) * k;
                r.m20 = (m10 * n.c4 - m11 * n.c2 + m13 * n.c0) * k;
                r.m21 = (-m00 * n.c4 + m01 * n.c2 - m03 * n.c0) * k;
                r.m22 = (m30 * n.s4 - m31 * n.s2 + m33 * n.s0) * k;
                r.m23 = (-m20 * n.s4 + m21 * n.s2 - m23 * n.s0) * k;
                r.m30 = (-m10 * n.c3 + m11 * n.c1 - m12 * n.c0) * k;
                r.m31 = (m00 * n.c3 - m01 * n.c1 + m02 * n.c0) * k;
                r.m32 = (-m30 * n.s3 + m31 * n.s1 - m32 * n.s0) * k;
                r.m33 = (m20 * n.s3 - m21 * n.s1 + m22 * n.s0) * k;
                return r;
            }
        }

        public Vector3 MultiplyPoint(Vector3 point)
        {
            float x = m00 * point.x + m01 * point.y + m02 * point.z + m03;
            float y = m10 * point.x + m11 * point.y + m12 * point.z + m13;
            float z = m20 * point.x + m21 * point.y + m22 * point.z + m23;
            float w = m30 * point.x + m31 * point.y + m32 * point.z + m33;
            w = 1f / w;
            return new Vector3(x * w, y * w, z * w);
        }

        public Vector3 MultiplyPoint3x4(Vector3 point)
        {
            return new Vector3(
                m00 * point.x + m01 * point.y + m02 * point.z + m03,
                m10 * point.x + m11 * point.y + m12 * point.z + m13,
                m20 * point.x + m21 * point.y + m22 * point.z + m23);
        }

        public Vector3 MultiplyVector(Vector3 vector)
        {
            return new Vector3(
                m00 * vector.x + m01 * vector.y + m02 * vector.z,
                m10 * vector.x + m11 * vector.y + m12 * vector.z,
                m20 * vector.x + m21 * vector.y + m22 * vector.z);
        }

        public static Matrix4x4 operator *(Matrix4x4 lhs, Matrix4x4 rhs)
        {
            Matrix4x4 r = new Matrix4x4();
            for (int row = 0; row < 4; row++)
            {
                for (int col = 0; col < 4; col++)
                {
                    r[row, col] = lhs[row, 0] * rhs[0, col] + lhs[row, 1] * rhs[1, col] + lhs[row, 2] * rhs[2, col] + lhs[row, 3] * rhs[3, col];
                }
            }
            return r;
        }

        public bool Equals(Matrix4x4 other)
        {
            for (int i = 0; i < 16; i++)
            {
                if (!this[i].Equals(other[i]))
                {
                    return false;
                }
            }
            return true;
        }

        public override bool Equals(object other) { return other is Matrix4x4 m && Equals(m); }

        /// <summary>
        /// Hash values here differ from Unity's, which combines the hashes of the four columns with
        /// shifts and XOR; equal matrices still hash alike within this stub.
        /// </summary>
        public override int GetHashCode()
        {
            int h = 0;
            for (int i = 0; i < 16; i++)
            {
                h = h * 31 + this[i].GetHashCode();
            }
            return h;
        }
    }
}
