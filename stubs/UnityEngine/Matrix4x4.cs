// Stand-in for Unity's engine (Matrix4x4 value type), written for this project.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Matrix4x4
    {
        // mRC: row R, column C; points are column vectors (p' = M * p)
        public float m00, m01, m02, m03;
        public float m10, m11, m12, m13;
        public float m20, m21, m22, m23;
        public float m30, m31, m32, m33;

        public static Matrix4x4 identity => new Matrix4x4 { m00 = 1f, m11 = 1f, m22 = 1f, m33 = 1f };
        public static Matrix4x4 zero => new Matrix4x4();

        public float this[int _row, int _column]
        {
            get { return this[_row + _column * 4]; }
            set { this[_row + _column * 4] = value; }
        }

        /// <summary>Column-major index, as Unity's.</summary>
        public float this[int _index]
        {
            get
            {
                switch (_index)
                {
                    case 0: return m00; case 1: return m10; case 2: return m20; case 3: return m30;
                    case 4: return m01; case 5: return m11; case 6: return m21; case 7: return m31;
                    case 8: return m02; case 9: return m12; case 10: return m22; case 11: return m32;
                    case 12: return m03; case 13: return m13; case 14: return m23; case 15: return m33;
                    default: throw new IndexOutOfRangeException("Invalid matrix index!");
                }
            }
            set
            {
                switch (_index)
                {
                    case 0: m00 = value; break; case 1: m10 = value; break; case 2: m20 = value; break; case 3: m30 = value; break;
                    case 4: m01 = value; break; case 5: m11 = value; break; case 6: m21 = value; break; case 7: m31 = value; break;
                    case 8: m02 = value; break; case 9: m12 = value; break; case 10: m22 = value; break; case 11: m32 = value; break;
                    case 12: m03 = value; break; case 13: m13 = value; break; case 14: m23 = value; break; case 15: m33 = value; break;
                    default: throw new IndexOutOfRangeException("Invalid matrix index!");
                }
            }
        }

        /// <summary>Translation * rotation * scale.</summary>
        public static Matrix4x4 TRS(Vector3 _pos, Quaternion _q, Vector3 _s)
        {
            Vector3 cx = _q * new Vector3(_s.x, 0f, 0f);
            Vector3 cy = _q * new Vector3(0f, _s.y, 0f);
            Vector3 cz = _q * new Vector3(0f, 0f, _s.z);
            return new Matrix4x4
            {
                m00 = cx.x, m10 = cx.y, m20 = cx.z,
                m01 = cy.x, m11 = cy.y, m21 = cy.z,
                m02 = cz.x, m12 = cz.y, m22 = cz.z,
                m03 = _pos.x, m13 = _pos.y, m23 = _pos.z, m33 = 1f
            };
        }
        public static Matrix4x4 Translate(Vector3 _v) { return TRS(_v, Quaternion.identity, Vector3.one); }
        public static Matrix4x4 Rotate(Quaternion _q) { return TRS(Vector3.zero, _q, Vector3.one); }
        public static Matrix4x4 Scale(Vector3 _v) { return TRS(Vector3.zero, Quaternion.identity, _v); }

        public Vector3 MultiplyPoint(Vector3 _p)
        {
            float x = m00 * _p.x + m01 * _p.y + m02 * _p.z + m03;
            float y = m10 * _p.x + m11 * _p.y + m12 * _p.z + m13;
            float z = m20 * _p.x + m21 * _p.y + m22 * _p.z + m23;
            float w = m30 * _p.x + m31 * _p.y + m32 * _p.z + m33;
            w = w == 0f ? 1f : 1f / w;
            return new Vector3(x * w, y * w, z * w);
        }
        public Vector3 MultiplyPoint3x4(Vector3 _p)
        {
            return new Vector3(m00 * _p.x + m01 * _p.y + m02 * _p.z + m03, m10 * _p.x + m11 * _p.y + m12 * _p.z + m13, m20 * _p.x + m21 * _p.y + m22 * _p.z + m23);
        }
        public Vector3 MultiplyVector(Vector3 _v)
        {
            return new Vector3(m00 * _v.x + m01 * _v.y + m02 * _v.z, m10 * _v.x + m11 * _v.y + m12 * _v.z, m20 * _v.x + m21 * _v.y + m22 * _v.z);
        }

        public static Matrix4x4 operator *(Matrix4x4 _a, Matrix4x4 _b)
        {
            Matrix4x4 r = new Matrix4x4();
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    float s = 0f;
                    for (int k = 0; k < 4; k++) s += _a[i, k] * _b[k, j];
                    r[i, j] = s;
                }
            }
            return r;
        }

        public Matrix4x4 transpose
        {
            get
            {
                Matrix4x4 r = new Matrix4x4();
                for (int i = 0; i < 4; i++) for (int j = 0; j < 4; j++) r[i, j] = this[j, i];
                return r;
            }
        }

        /// <summary>Gauss-Jordan inverse; a singular matrix gives zero, as Unity's does.</summary>
        public Matrix4x4 inverse
        {
            get
            {
                double[,] a = new double[4, 8];
                for (int i = 0; i < 4; i++)
                {
                    for (int j = 0; j < 4; j++) a[i, j] = this[i, j];
                    a[i, 4 + i] = 1.0;
                }
                for (int c = 0; c < 4; c++)
                {
                    int p = c;
                    for (int r = c + 1; r < 4; r++) if (Math.Abs(a[r, c]) > Math.Abs(a[p, c])) p = r;
                    if (Math.Abs(a[p, c]) < 1e-12) return zero;
                    for (int j = 0; j < 8; j++) { double t = a[c, j]; a[c, j] = a[p, j]; a[p, j] = t; }
                    double d = a[c, c];
                    for (int j = 0; j < 8; j++) a[c, j] /= d;
                    for (int r = 0; r < 4; r++)
                    {
                        if (r == c || a[r, c] == 0.0) continue;
                        double f = a[r, c];
                        for (int j = 0; j < 8; j++) a[r, j] -= f * a[c, j];
                    }
                }
                Matrix4x4 m = new Matrix4x4();
                for (int i = 0; i < 4; i++) for (int j = 0; j < 4; j++) m[i, j] = (float)a[i, 4 + j];
                return m;
            }
        }

        public override string ToString()
        {
            string s = "";
            for (int i = 0; i < 4; i++)
            {
                s += this[i, 0].ToString("F5", System.Globalization.CultureInfo.InvariantCulture) + "\t" + this[i, 1].ToString("F5", System.Globalization.CultureInfo.InvariantCulture) + "\t"
                    + this[i, 2].ToString("F5", System.Globalization.CultureInfo.InvariantCulture) + "\t" + this[i, 3].ToString("F5", System.Globalization.CultureInfo.InvariantCulture) + "\n";
            }
            return s;
        }
    }
}
