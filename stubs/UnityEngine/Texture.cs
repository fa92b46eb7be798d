// Stand-in for Unity's engine (Texture and Texture2D), written for this project. No pixels are drawn: a texture
// knows its size, and LoadImage reads the size from a PNG, JPEG or GIF header and keeps the encoded bytes.
using System;

namespace UnityEngine
{
    public class Texture : Object
    {
        protected int m_Width;
        protected int m_Height;

        public virtual int width { get { return m_Width; } set { m_Width = value; } }
        public virtual int height { get { return m_Height; } set { m_Height = value; } }
    }

    public class Texture2D : Texture
    {
        private byte[] encoded;

        /// <summary>A blank 2x2 texture (what a placeholder gets).</summary>
        public Texture2D() : this(2, 2) { }
        public Texture2D(int _width, int _height) { m_Width = _width; m_Height = _height; }

        /// <summary>Takes the size from the image header. An unreadable image leaves the 8x8 error texture and returns false.</summary>
        public bool LoadImage(byte[] _data)
        {
            int w, h;
            if (_data != null && ReadImageSize(_data, out w, out h))
            {
                m_Width = w;
                m_Height = h;
                encoded = (byte[])_data.Clone();
                return true;
            }
            m_Width = 8;
            m_Height = 8;
            encoded = null;
            return false;
        }

        /// <summary>Width and height from a PNG (IHDR), GIF or JPEG (SOFn marker) header.</summary>
        internal static bool ReadImageSize(byte[] _d, out int _w, out int _h)
        {
            _w = _h = 0;
            if (_d.Length >= 24 && _d[0] == 0x89 && _d[1] == 'P' && _d[2] == 'N' && _d[3] == 'G')
            {
                _w = (_d[16] << 24) | (_d[17] << 16) | (_d[18] << 8) | _d[19];
                _h = (_d[20] << 24) | (_d[21] << 16) | (_d[22] << 8) | _d[23];
                return _w > 0 && _h > 0;
            }
            if (_d.Length >= 10 && _d[0] == 'G' && _d[1] == 'I' && _d[2] == 'F')
            {
                _w = _d[6] | (_d[7] << 8);
                _h = _d[8] | (_d[9] << 8);
                return _w > 0 && _h > 0;
            }
            if (_d.Length >= 4 && _d[0] == 0xFF && _d[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < _d.Length)
                {
                    if (_d[i] != 0xFF) { i++; continue; }
                    byte m = _d[i + 1];
                    if (m == 0xFF) { i++; continue; }
                    if (m == 0xD8 || m == 0x01 || (m >= 0xD0 && m <= 0xD7)) { i += 2; continue; }
                    int len = (_d[i + 2] << 8) | _d[i + 3];
                    if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
                    {
                        _h = (_d[i + 5] << 8) | _d[i + 6];
                        _w = (_d[i + 7] << 8) | _d[i + 8];
                        return _w > 0 && _h > 0;
                    }
                    if (m == 0xD9 || m == 0xDA) break;
                    i += 2 + len;
                }
            }
            return false;
        }
    }
}
