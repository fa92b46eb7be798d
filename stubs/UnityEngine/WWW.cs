// Stand-in for Unity's engine (WWW, the old web download class), written for this project. Real HTTP through the
// same transport as UnityWebRequest (HostMap, local hosts only). The request starts when the WWW is made; it is a
// CustomYieldInstruction, so `yield return www;` waits until it is done. The first read of isDone/keepWaiting while it
// is pending blocks up to 10 s of real time. responseHeaders ignores case ("Date" and "DATE") and has "STATUS".
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly string m_Url;
        private readonly WebCall call;
        private WebReply reply;
        private bool disposed;

        public WWW(string _url) : this(_url, null, null) { }
        public WWW(string _url, byte[] _postData, Dictionary<string, string> _headers)
        {
            m_Url = _url;
            List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
            string type = null;
            if (_headers != null)
            {
                foreach (KeyValuePair<string, string> h in _headers)
                {
                    if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) type = h.Value;
                    else headers.Add(h);
                }
            }
            if (_postData != null && type == null) type = "application/x-www-form-urlencoded";
            call = WebCall.Start(_postData != null ? "POST" : "GET", _url, headers, _postData, type, false);
        }

        public string url => m_Url;

        public bool isDone
        {
            get
            {
                if (reply != null) return true;
                if (disposed || !call.IsDone) return false;
                reply = call.Reply;
                return true;
            }
        }

        public override bool keepWaiting => !disposed && !isDone;

        /// <summary>null on success; the transport error, or "404 Not Found" for an HTTP error status.</summary>
        public string error
        {
            get
            {
                if (!isDone) return null;
                if (reply.networkError != null) return reply.networkError;
                if (reply.code >= 400)
                {
                    int sp = reply.statusLine.IndexOf(' ');
                    return sp >= 0 ? reply.statusLine.Substring(sp + 1) : reply.code.ToString();
                }
                return null;
            }
        }

        public byte[] bytes => isDone ? (byte[])reply.body.Clone() : new byte[0];

        public Dictionary<string, string> responseHeaders
        {
            get
            {
                Dictionary<string, string> d = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                if (isDone && reply.networkError == null)
                {
                    foreach (KeyValuePair<string, string> h in reply.headers) d[h.Key] = h.Value;
                    d["STATUS"] = reply.statusLine;
                }
                return d;
            }
        }

        /// <summary>A new texture from the downloaded image (an 8x8 error texture if it is not PNG/JPEG).</summary>
        public Texture2D texture
        {
            get
            {
                Texture2D t = new Texture2D(2, 2);
                LoadImageIntoTexture(t);
                return t;
            }
        }

        public void LoadImageIntoTexture(Texture2D _texture)
        {
            _texture.LoadImage(isDone ? reply.body : null);
        }

        public void Dispose()
        {
            if (disposed) return;
            disposed = true;
            if (reply == null) call.Abort();
        }
    }
}
