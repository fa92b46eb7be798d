// Stand-in for Unity's engine (UnityWebRequest and its handlers), written for this project. Real HTTP through
// WebTransport (HostMap, local hosts only). The request starts on SendWebRequest(); the first read of isDone while it
// is pending blocks up to 10 s of real time. Only transport failures set isNetworkError; an HTTP 4xx/5xx reply sets
// responseCode, isHttpError and error ("HTTP/1.1 404 Not Found") and keeps its body.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbPOST = "POST";
        public const string kHttpVerbPUT = "PUT";

        private readonly List<KeyValuePair<string, string>> requestHeaders = new List<KeyValuePair<string, string>>();
        private WebCall call;
        private WebReply reply;
        private UnityWebRequestAsyncOperation operation;
        private bool disposed;
        private string m_Url;
        private string m_Method = kHttpVerbGET;

        // GetAssetBundle's cache key (Caching): set when a version was given
        internal uint? cacheVersion;

        public UnityWebRequest() { }
        public UnityWebRequest(string _url, string _method, DownloadHandler _downloadHandler, UploadHandler _uploadHandler)
        {
            url = _url; method = _method; downloadHandler = _downloadHandler; uploadHandler = _uploadHandler;
        }

        public string url
        {
            get { return m_Url; }
            set { CheckModifiable(); m_Url = value != null && !value.Contains("://") && !value.StartsWith("/") ? "http://" + value : value; }
        }
        public string method
        {
            get { return m_Method; }
            set { CheckModifiable(); m_Method = string.IsNullOrEmpty(value) ? kHttpVerbGET : value.ToUpperInvariant(); }
        }
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public bool chunkedTransfer { get; set; } = true;
        public bool disposeDownloadHandlerOnDispose { get; set; } = true;
        public bool disposeUploadHandlerOnDispose { get; set; } = true;

        private void CheckModifiable()
        {
            if (call != null) throw new InvalidOperationException("UnityWebRequest has already been sent; cannot modify it");
        }

        public void SetRequestHeader(string _name, string _value)
        {
            if (string.IsNullOrEmpty(_name)) throw new ArgumentException("Cannot set a Request Header with a null or empty name");
            if (_value == null) throw new ArgumentException("Cannot set a Request header with a null value");
            CheckModifiable();
            requestHeaders.RemoveAll(h => string.Equals(h.Key, _name, StringComparison.OrdinalIgnoreCase));
            requestHeaders.Add(new KeyValuePair<string, string>(_name, _value));
        }

        /// <summary>The value set for the header (names ignore case), or "" when none.</summary>
        public string GetRequestHeader(string _name)
        {
            foreach (KeyValuePair<string, string> h in requestHeaders)
            {
                if (string.Equals(h.Key, _name, StringComparison.OrdinalIgnoreCase)) return h.Value;
            }
            return "";
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (disposed) throw new ObjectDisposedException("UnityWebRequest");
            if (call != null) throw new InvalidOperationException("UnityWebRequest has already been sent. You cannot send it again.");
            byte[] cached = cacheVersion.HasValue ? Caching.Lookup(m_Url, cacheVersion.Value) : null;
            if (cached != null)
            {
                call = WebCall.Finished(new WebReply { code = 200, statusLine = "HTTP/1.1 200 OK", body = cached });
            }
            else
            {
                byte[] body = uploadHandler != null ? uploadHandler.data ?? new byte[0] : null;
                string type = GetRequestHeader("Content-Type");
                if (string.IsNullOrEmpty(type)) type = uploadHandler != null ? uploadHandler.contentType : null;
                call = WebCall.Start(m_Method, m_Url, requestHeaders, body, type, chunkedTransfer);
            }
            operation = new UnityWebRequestAsyncOperation(this);
            return operation;
        }

        /// <summary>True once the reply (or the failure) is in. The first read while pending waits up to 10 s.</summary>
        public bool isDone
        {
            get
            {
                if (reply != null) return true;
                if (call == null || !call.IsDone) return false;
                reply = call.Reply;
                if (reply.networkError == null)
                {
                    if (downloadHandler != null) downloadHandler.Receive(reply.body, reply.code);
                    if (cacheVersion.HasValue && reply.code < 400) Caching.Store(m_Url, cacheVersion.Value, reply.body);
                }
                else if (downloadHandler != null)
                {
                    downloadHandler.Receive(new byte[0], 0);
                }
                if (operation != null) operation.Finish();
                return true;
            }
        }

        public bool isNetworkError => isDone && reply.networkError != null;
        public long responseCode => isDone ? reply.code : 0L;
        public string error
        {
            get
            {
                if (!isDone) return null;
                if (reply.networkError != null) return reply.networkError;
                return reply.code >= 400 ? reply.statusLine : null;
            }
        }

        public void Abort()
        {
            if (call != null && reply == null)
            {
                call.Abort();
            }
        }

        public void Dispose()
        {
            if (disposed) return;
            disposed = true;
            Abort();
            if (disposeDownloadHandlerOnDispose && downloadHandler != null) downloadHandler.Dispose();
            if (disposeUploadHandlerOnDispose && uploadHandler != null) uploadHandler.Dispose();
        }

        #region Factories
        public static UnityWebRequest Get(string _uri)
        {
            return new UnityWebRequest(_uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
        }

        /// <summary>A form POST: the fields url-encoded as application/x-www-form-urlencoded.</summary>
        public static UnityWebRequest Post(string _uri, Dictionary<string, string> _formFields)
        {
            string form = string.Join("&", (_formFields ?? new Dictionary<string, string>()).Select(kv => EscapeURL(kv.Key) + "=" + EscapeURL(kv.Value ?? "")));
            UploadHandlerRaw up = new UploadHandlerRaw(Encoding.UTF8.GetBytes(form));
            up.contentType = "application/x-www-form-urlencoded";
            return new UnityWebRequest(_uri, kHttpVerbPOST, new DownloadHandlerBuffer(), up);
        }

        public static UnityWebRequest Put(string _uri, string _bodyData)
        {
            return Put(_uri, Encoding.UTF8.GetBytes(_bodyData ?? ""));
        }
        public static UnityWebRequest Put(string _uri, byte[] _bodyData)
        {
            return new UnityWebRequest(_uri, kHttpVerbPUT, new DownloadHandlerBuffer(), new UploadHandlerRaw(_bodyData));
        }

        /// <summary>With a version the bundle is cached (Caching): the same url and version load from the cache, without a request.</summary>
        public static UnityWebRequest GetAssetBundle(string _uri, uint _version, uint _crc)
        {
            UnityWebRequest r = new UnityWebRequest(_uri, kHttpVerbGET, new DownloadHandlerAssetBundle(_uri, _version, _crc), null);
            r.cacheVersion = _version;
            return r;
        }

        /// <summary>Form-style escaping (space as '+', other reserved characters as %XX).</summary>
        public static string EscapeURL(string _s)
        {
            if (_s == null) return null;
            return WebUtility.UrlEncode(_s);
        }
        #endregion
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; }

        internal UnityWebRequestAsyncOperation(UnityWebRequest _request) { webRequest = _request; }

        public override bool isDone => webRequest.isDone;

        internal void Finish() { Complete(); }
    }

    /// <summary>
    /// Unlike Unity's handlers, this one has no text property, so a reply can be read only as the
    /// data bytes.
    /// </summary>
    public class DownloadHandler : IDisposable
    {
        private byte[] m_Data;
        private string m_Text;
        private bool m_Done;

        public bool isDone => m_Done;
        public byte[] data => m_Data;

        internal virtual void Receive(byte[] _body, long _code)
        {
            m_Data = _body;
            m_Text = null;
            m_Done = true;
        }

        public virtual void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }

    /// <summary>The downloaded bytes are a zip of the stand-in's AssetBundle format (see AssetBundle).</summary>
    public sealed class DownloadHandlerAssetBundle : DownloadHandler
    {
        private AssetBundle m_Bundle;
        private bool m_Opened;
        private long m_Code;

        /// <summary>
        /// The url, version and crc are ignored, so no checksum is tested; in Unity a nonzero crc
        /// that does not match the downloaded data keeps the bundle from loading and an error is
        /// logged.
        /// </summary>
        public DownloadHandlerAssetBundle(string _url, uint _version, uint _crc) { }

        internal override void Receive(byte[] _body, long _code)
        {
            base.Receive(_body, _code);
            m_Code = _code;
        }

        /// <summary>The bundle from a successful download, else null.</summary>
        public AssetBundle assetBundle
        {
            get
            {
                if (!m_Opened && isDone)
                {
                    m_Opened = true;
                    if (m_Code > 0 && m_Code < 400 && data != null && data.Length > 0)
                    {
                        m_Bundle = AssetBundle.LoadFromMemory(data);
                    }
                }
                return m_Bundle;
            }
        }
    }

    public class UploadHandler : IDisposable
    {
        protected byte[] m_Data;

        public byte[] data => m_Data;
        public string contentType { get; set; } = "application/octet-stream";

        public virtual void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] _data) { m_Data = _data ?? new byte[0]; }
    }
}
