// Stand-in for Unity's engine (the HTTP transport under UnityWebRequest and WWW), written for this project.
// Real HTTP through HttpClient, with the host's rules: a URL whose host (or host:port) is in StandIn.Settings.HostMap
// goes to http://<mapped address> (which must be on this machine); localhost/127.0.0.1 are used as given; any other
// host fails at once with "Cannot resolve destination host" and nothing is sent. file:// URLs read the file.
// A call starts at once on the thread pool; IsDone blocks (real time, up to 10 s) the first time it is read while
// the call is pending, so a coroutine waiting on it sees the reply on its next check.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    internal sealed class WebReply
    {
        internal long code;
        internal string statusLine = "";
        internal Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        internal byte[] body = new byte[0];
        /// <summary>Transport failure (no HTTP answer), else null.</summary>
        internal string networkError;

        internal static WebReply Fail(string _error) { return new WebReply { networkError = _error }; }
    }

    internal sealed class WebCall
    {
        private const int FirstReadWaitMs = 10000;
        private const int MaxRedirects = 32;
        private static readonly HttpClient client = new HttpClient(new SocketsHttpHandler
        {
            AllowAutoRedirect = false,
            UseProxy = false,
            UseCookies = false,
            ConnectTimeout = TimeSpan.FromSeconds(10)
        }) { Timeout = TimeSpan.FromSeconds(60) };

        private readonly Task<WebReply> task;
        private readonly CancellationTokenSource cancel = new CancellationTokenSource();
        private bool waited;

        private WebCall(WebReply _done) { task = Task.FromResult(_done); }
        private WebCall(Func<CancellationToken, Task<WebReply>> _run)
        {
            CancellationToken token = cancel.Token;
            task = Task.Run(() => _run(token));
        }

        internal static WebCall Finished(WebReply _reply) { return new WebCall(_reply); }

        internal bool IsDone
        {
            get
            {
                if (task.IsCompleted) return true;
                if (!waited)
                {
                    waited = true;
                    try { task.Wait(FirstReadWaitMs); } catch (AggregateException) { }
                }
                return task.IsCompleted;
            }
        }

        /// <summary>The reply once done, else null.</summary>
        internal WebReply Reply => task.IsCompleted ? (task.IsFaulted || task.IsCanceled ? WebReply.Fail("Request aborted") : task.Result) : null;

        internal void Abort() { cancel.Cancel(); }

        /// <summary>Starts a request; refused hosts and bad URLs finish at once without sending anything.</summary>
        internal static WebCall Start(string _method, string _url, IList<KeyValuePair<string, string>> _headers, byte[] _body, string _contentType, bool _chunked)
        {
            Uri uri;
            if (string.IsNullOrEmpty(_url) || !Uri.TryCreate(_url, UriKind.Absolute, out uri))
            {
                return Finished(WebReply.Fail("Malformed URL"));
            }
            if (uri.IsFile)
            {
                return Finished(ReadFile(uri));
            }
            string refusal;
            Uri target = Route(uri, out refusal);
            if (target == null)
            {
                return Finished(WebReply.Fail(refusal));
            }
            List<KeyValuePair<string, string>> headers = _headers.ToList();
            return new WebCall(_token => Send(_method, uri, target, headers, _body, _contentType, _chunked, _token));
        }

        /// <summary>Where a URL really goes (null: refused, with the error Unity would give).</summary>
        internal static Uri Route(Uri _uri, out string _error)
        {
            _error = null;
            if (_uri.Scheme != Uri.UriSchemeHttp && _uri.Scheme != Uri.UriSchemeHttps)
            {
                _error = "Unsupported protocol";
                return null;
            }
            Dictionary<string, string> map = StandIn.Settings.HostMap;
            string mapped = null;
            if (map != null && !map.TryGetValue(_uri.Authority, out mapped))
            {
                map.TryGetValue(_uri.Host, out mapped);
            }
            if (!string.IsNullOrEmpty(mapped))
            {
                Uri to;
                string address = mapped.Contains("://") ? mapped : "http://" + mapped;
                if (Uri.TryCreate(address, UriKind.Absolute, out to) && IsLocal(to.Host))
                {
                    return new Uri(to.GetLeftPart(UriPartial.Authority) + to.AbsolutePath.TrimEnd('/') + _uri.PathAndQuery);
                }
                Debug.LogWarning("HostMap sends '" + _uri.Host + "' to '" + mapped + "', which is not on this machine: refused");
                _error = "Cannot resolve destination host";
                return null;
            }
            if (IsLocal(_uri.Host))
            {
                return _uri;
            }
            _error = "Cannot resolve destination host";
            return null;
        }

        private static bool IsLocal(string _host)
        {
            IPAddress ip;
            string h = _host.Trim('[', ']');
            return string.Equals(h, "localhost", StringComparison.OrdinalIgnoreCase) || (IPAddress.TryParse(h, out ip) && IPAddress.IsLoopback(ip));
        }

        private static WebReply ReadFile(Uri _uri)
        {
            try
            {
                return new WebReply { code = 200, statusLine = "HTTP/1.1 200 OK", body = File.ReadAllBytes(_uri.LocalPath) };
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                return WebReply.Fail("Cannot connect to destination host");
            }
        }

        private static async Task<WebReply> Send(string _method, Uri _original, Uri _target, List<KeyValuePair<string, string>> _headers, byte[] _body,
            string _contentType, bool _chunked, CancellationToken _token)
        {
            Uri shown = _original, target = _target;
            string method = _method;
            byte[] body = _body;
            try
            {
                for (int hop = 0; ; hop++)
                {
                    using (HttpRequestMessage req = new HttpRequestMessage(new HttpMethod(method), target))
                    {
                        if (target.Authority != shown.Authority)
                        {
                            // a mapped host: the server sees its own address as Host, and the name the game used here
                            req.Headers.TryAddWithoutValidation("X-Forwarded-Host", shown.IsDefaultPort ? shown.Host : shown.Authority);
                        }
                        req.Headers.TryAddWithoutValidation("User-Agent", "UnityPlayer/2017.4.0f1 (UnityWebRequest/1.0, libcurl/7.51.0-DEV)");
                        req.Headers.TryAddWithoutValidation("X-Unity-Version", "2017.4.0f1");
                        if (body != null)
                        {
                            req.Content = new ByteArrayContent(body);
                            req.Content.Headers.TryAddWithoutValidation("Content-Type", _contentType ?? "application/octet-stream");
                            if (_chunked) req.Headers.TransferEncodingChunked = true;
                        }
                        foreach (KeyValuePair<string, string> h in _headers)
                        {
                            if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase) || string.Equals(h.Key, "Content-Length", StringComparison.OrdinalIgnoreCase))
                            {
                                continue;
                            }
                            req.Headers.Remove(h.Key);
                            if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value) && req.Content != null)
                            {
                                req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                            }
                        }
                        using (HttpResponseMessage resp = await client.SendAsync(req, _token).ConfigureAwait(false))
                        {
                            int code = (int)resp.StatusCode;
                            if (code >= 300 && code < 400 && code != 304 && resp.Headers.Location != null && hop < MaxRedirects)
                            {
                                shown = resp.Headers.Location.IsAbsoluteUri ? resp.Headers.Location : new Uri(shown, resp.Headers.Location);
                                string refusal;
                                target = Route(shown, out refusal);
                                if (target == null) return WebReply.Fail(refusal);
                                if (code == 303 || ((code == 301 || code == 302) && method == "POST"))
                                {
                                    method = "GET";
                                    body = null;
                                }
                                continue;
                            }
                            WebReply r = new WebReply { code = code };
                            r.statusLine = "HTTP/" + resp.Version.Major + "." + resp.Version.Minor + " " + code + " " + resp.ReasonPhrase;
                            foreach (KeyValuePair<string, IEnumerable<string>> h in resp.Headers.Concat(resp.Content.Headers))
                            {
                                r.headers[h.Key] = string.Join(", ", h.Value);
                            }
                            r.body = await resp.Content.ReadAsByteArrayAsync(_token).ConfigureAwait(false);
                            return r;
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
                return WebReply.Fail(_token.IsCancellationRequested ? "Request aborted" : "Request timeout");
            }
            catch (HttpRequestException e)
            {
                return WebReply.Fail(e.InnerException is System.Net.Sockets.SocketException ? "Cannot connect to destination host" : "Failed to receive data");
            }
        }
    }
}
