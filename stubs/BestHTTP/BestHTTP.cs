// Stand-in for BestHTTP (HTTP client library): only the members the game calls, on System.Net.Http.
// A request runs on a worker task; its callbacks are queued and delivered on the game's thread
// by HTTPManager.OnUpdate(), which runs at the start of each frame of the engine's loop
// (EngineLoop.BeforeFrame, hooked by the first request sent).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace BestHTTP
{
    /// <summary>
    /// The library's HTTPMethods also has Head, Put, Delete, Patch and more; this stub has only Get
    /// and Post, and Run sends every value other than Post as a GET.
    /// </summary>
    public enum HTTPMethods { Get, Post }

    // The values below 3 are the running states: callers test (int)State < 3.
    public enum HTTPRequestStates
    {
        Initial = 0,
        Queued = 1,
        Processing = 2,
        Finished = 3,
        Error = 4,
        Aborted = 5,
        ConnectionTimedOut = 6,
        TimedOut = 7,
    }

    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);
    public delegate void OnDownloadProgressDelegate(HTTPRequest originalRequest, int downloaded, int downloadLength);

    public static class HTTPManager
    {
        /// <summary>
        /// Every request here shares this one client, with a connect timeout fixed at 20 seconds.
        /// In the library, each HTTPRequest can set its own ConnectTimeout and Timeout.
        /// </summary>
        internal static readonly HttpClient Client = new HttpClient(new SocketsHttpHandler
        {
            ConnectTimeout = TimeSpan.FromSeconds(20),
            AllowAutoRedirect = true,
        }) { Timeout = Timeout.InfiniteTimeSpan };

        private static readonly ConcurrentQueue<Action> events = new ConcurrentQueue<Action>();
        private static bool pumpHooked;

        // Called by Send on the game's thread: the first request hooks the pump to the frame loop.
        internal static void HookPump()
        {
            if (pumpHooked) return;
            pumpHooked = true;
            UnityEngine.EngineLoop.BeforeFrame += OnUpdate;
        }

        internal static void Post(Action a) { events.Enqueue(a); }

        public static HTTPRequest SendRequest(string url, OnRequestFinishedDelegate callback)
        {
            return new HTTPRequest(new Uri(url), callback).Send();
        }

        public static HTTPRequest SendRequest(string url, HTTPMethods method, OnRequestFinishedDelegate callback)
        {
            return new HTTPRequest(new Uri(url), method, callback).Send();
        }

        /// <summary>The per-frame pump: delivers queued progress and finish callbacks on the caller's thread.</summary>
        public static void OnUpdate()
        {
            int n = events.Count;
            while (n-- > 0 && events.TryDequeue(out Action a))
            {
                try { a(); }
                catch (Exception e) { Console.Error.WriteLine("BestHTTP callback failed: " + e); }
            }
        }
    }

    public class HTTPRequest
    {
        // No data for this long (connecting excepted) ends the request as TimedOut.
        private static readonly TimeSpan IdleTimeout = TimeSpan.FromSeconds(60);

        private readonly Uri uri;
        private readonly HTTPMethods method;
        public HTTPRequestStates State { get; private set; }
        public OnRequestFinishedDelegate Callback { get; set; }
        public OnDownloadProgressDelegate OnProgress { get; set; }
        public Exception Exception { get; private set; }
        // Nothing is cached here, so a request always goes to the server.
        public bool DisableCache { get; set; }
        public bool UseStreaming { get; set; }
        public int StreamFragmentSize { get; set; } = 4 * 1024;
        public byte[] RawData { get; set; }

        private readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
        private long rangeStart = -1;
        private readonly CancellationTokenSource abort = new CancellationTokenSource();
        private int processingQueued;
        private int downloaded, downloadLength;

        public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback) : this(uri, HTTPMethods.Get, callback) { }

        public HTTPRequest(Uri uri, HTTPMethods method, OnRequestFinishedDelegate callback)
        {
            this.uri = uri;
            this.method = method;
            Callback = callback;
        }

        public void SetHeader(string name, string value)
        {
            headers.RemoveAll(h => string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase));
            headers.Add(new KeyValuePair<string, string>(name, value));
        }

        /// <summary>Asks for the bytes from firstBytePos to the end ("Range: bytes=N-").</summary>
        public void SetRangeHeader(int firstBytePos)
        {
            rangeStart = firstBytePos;
        }

        public HTTPRequest Send()
        {
            State = HTTPRequestStates.Queued;
            HTTPManager.HookPump();
            Task.Run(Run);
            return this;
        }

        public void Abort()
        {
            if ((int)State >= 3) return;
            abort.Cancel();
        }

        private async Task Run()
        {
            using var idle = new CancellationTokenSource();
            using var linked = CancellationTokenSource.CreateLinkedTokenSource(abort.Token, idle.Token);
            var token = linked.Token;
            HTTPResponse response = null;
            try
            {
                using var msg = new HttpRequestMessage(method == HTTPMethods.Post ? HttpMethod.Post : HttpMethod.Get, uri);
                if (RawData != null || method == HTTPMethods.Post)
                    msg.Content = new ByteArrayContent(RawData ?? new byte[0]);
                foreach (var h in headers)
                    if (!msg.Headers.TryAddWithoutValidation(h.Key, h.Value) && msg.Content != null)
                    {
                        msg.Content.Headers.Remove(h.Key);
                        msg.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                if (rangeStart >= 0)
                    msg.Headers.Range = new RangeHeaderValue(rangeStart, null);

                idle.CancelAfter(IdleTimeout);
                using (HttpResponseMessage resp = await HTTPManager.Client.SendAsync(msg, HttpCompletionOption.ResponseHeadersRead, token))
                {
                    response = new HTTPResponse((int)resp.StatusCode, resp.ReasonPhrase);
                    foreach (var h in resp.Headers) response.AddHeader(h.Key, h.Value);
                    foreach (var h in resp.Content.Headers) response.AddHeader(h.Key, h.Value);

                    // A server that ignores the range sends the whole body (200 instead of 206):
                    // skip the bytes asked to be left out, so the caller gets what it asked for.
                    long skip = rangeStart > 0 && resp.StatusCode == System.Net.HttpStatusCode.OK ? rangeStart : 0;
                    long? length = resp.Content.Headers.ContentLength;
                    if (skip > 0 && length.HasValue)
                    {
                        length = Math.Max(0, length.Value - skip);
                        response.SetHeader("content-length", length.Value.ToString());
                    }
                    downloadLength = (int)(length ?? 0);

                    using (Stream body = await resp.Content.ReadAsStreamAsync(token))
                    {
                        if (UseStreaming && response.IsSuccess)
                            await ReadStreamed(body, response, skip, idle, token);
                        else
                            response.Data = await ReadAll(body, skip, idle, token);
                    }
                    response.IsStreamingFinished = UseStreaming;
                }
                Finish(HTTPRequestStates.Finished, response, null);
            }
            catch (Exception e)
            {
                if (abort.IsCancellationRequested)
                    Finish(HTTPRequestStates.Aborted, response, null);
                else if (idle.IsCancellationRequested)
                    Finish(HTTPRequestStates.TimedOut, response, e);
                else if (IsConnectTimeout(e))
                    Finish(HTTPRequestStates.ConnectionTimedOut, response, e);
                else
                    Finish(HTTPRequestStates.Error, response, e);
            }
        }

        private static bool IsConnectTimeout(Exception e)
        {
            for (; e != null; e = e.InnerException)
                if (e is TimeoutException) return true;
            return false;
        }

        private async Task<byte[]> ReadAll(Stream body, long skip, CancellationTokenSource idle, CancellationToken token)
        {
            var ms = new MemoryStream();
            var buf = new byte[16 * 1024];
            int n;
            while ((n = await body.ReadAsync(buf, 0, buf.Length, token)) > 0)
            {
                idle.CancelAfter(IdleTimeout);
                int from = (int)Math.Min(skip, n);
                skip -= from;
                ms.Write(buf, from, n - from);
                downloaded = (int)ms.Length;
                QueueProgress(null);
            }
            return ms.ToArray();
        }

        private async Task ReadStreamed(Stream body, HTTPResponse response, long skip, CancellationTokenSource idle, CancellationToken token)
        {
            int size = Math.Max(1, StreamFragmentSize);
            var fragment = new byte[size];
            int filled = 0;
            var buf = new byte[Math.Max(size, 16 * 1024)];
            int n;
            while ((n = await body.ReadAsync(buf, 0, buf.Length, token)) > 0)
            {
                idle.CancelAfter(IdleTimeout);
                int pos = (int)Math.Min(skip, n);
                skip -= pos;
                while (pos < n)
                {
                    int c = Math.Min(size - filled, n - pos);
                    Buffer.BlockCopy(buf, pos, fragment, filled, c);
                    filled += c;
                    pos += c;
                    downloaded += c;
                    if (filled == size)
                    {
                        response.AddFragment(fragment);
                        fragment = new byte[size];
                        filled = 0;
                    }
                }
                QueueProgress(response);
            }
            if (filled > 0)
            {
                var last = new byte[filled];
                Buffer.BlockCopy(fragment, 0, last, 0, filled);
                response.AddFragment(last);
            }
        }

        // One pending progress event at a time; for a streamed response the callback runs in the
        // Processing state when fragments wait to be taken.
        private void QueueProgress(HTTPResponse response)
        {
            if (Interlocked.Exchange(ref processingQueued, 1) == 1) return;
            HTTPManager.Post(() =>
            {
                Interlocked.Exchange(ref processingQueued, 0);
                if ((int)State >= 3) return;
                OnProgress?.Invoke(this, downloaded, downloadLength);
                if (response != null && response.HasFragments)
                {
                    State = HTTPRequestStates.Processing;
                    Callback?.Invoke(this, response);
                }
            });
        }

        private void Finish(HTTPRequestStates state, HTTPResponse response, Exception e)
        {
            HTTPManager.Post(() =>
            {
                if ((int)State >= 3) return;
                if (abort.IsCancellationRequested) state = HTTPRequestStates.Aborted;
                State = state;
                Exception = e;
                if (state != HTTPRequestStates.Finished) response = null;
                if (state == HTTPRequestStates.Finished)
                    OnProgress?.Invoke(this, downloaded, downloadLength);
                Callback?.Invoke(this, response);
            });
        }
    }

    public class HTTPResponse
    {
        public int StatusCode { get; private set; }
        public string Message { get; private set; }
        public bool IsStreamingFinished { get; internal set; }
        /// <summary>The whole body; null for a successful streamed response (its body comes as fragments).</summary>
        public byte[] Data { get; internal set; }
        private readonly Dictionary<string, List<string>> headers = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);

        private readonly List<byte[]> fragments = new List<byte[]>();

        internal HTTPResponse(int statusCode, string message)
        {
            StatusCode = statusCode;
            Message = message ?? "";
        }

        public bool IsSuccess
        {
            get { return (StatusCode >= 200 && StatusCode < 300) || StatusCode == 304; }
        }

        public string DataAsText
        {
            get { return Data == null ? "" : Encoding.UTF8.GetString(Data); }
        }

        public string GetFirstHeaderValue(string name)
        {
            List<string> values;
            return headers.TryGetValue(name, out values) && values.Count > 0 ? values[0] : null;
        }

        /// <summary>Takes the fragments received since the last call; null when there are none.</summary>
        public List<byte[]> GetStreamedFragments()
        {
            lock (fragments)
            {
                if (fragments.Count == 0) return null;
                var taken = new List<byte[]>(fragments);
                fragments.Clear();
                return taken;
            }
        }

        internal bool HasFragments
        {
            get { lock (fragments) return fragments.Count > 0; }
        }

        internal void AddFragment(byte[] f)
        {
            lock (fragments) fragments.Add(f);
        }

        internal void AddHeader(string name, IEnumerable<string> values)
        {
            List<string> list;
            if (!headers.TryGetValue(name, out list)) headers[name] = list = new List<string>();
            list.AddRange(values);
        }

        internal void SetHeader(string name, string value)
        {
            headers[name] = new List<string> { value };
        }
    }
}
