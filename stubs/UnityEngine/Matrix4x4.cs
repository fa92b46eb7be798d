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
