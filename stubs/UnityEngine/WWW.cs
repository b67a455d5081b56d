// Stand-in for the Unity engine's WWW and WWWForm: real HTTP requests. GAME_SERVER_ADDRESS
// (host:port on this machine) receives every request, with the URL's host name kept in the Host
// header; without it a request fails at once, so no request ever leaves this machine. A request
// is answered on simulated time, a quarter second after it was made: the frame loop waits for the
// real reply when that moment comes.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly StringBuilder _fields = new StringBuilder();

        public void AddField(string fieldName, string value)
        {
            if (_fields.Length > 0)
                _fields.Append('&');
            _fields.Append(Uri.EscapeDataString(fieldName)).Append('=').Append(Uri.EscapeDataString(value));
        }

        public byte[] data
        {
            get { return Encoding.UTF8.GetBytes(_fields.ToString()); }
        }

        public Dictionary<string, string> headers
        {
            get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
        }
    }

    public class WWW
    {
        /// <summary>
        /// Unity finishes a request when the reply arrives, but here a request is due a fixed 0.25
        /// s of simulated time later, so a request made at time 3.0 completes on the first frame at
        /// or past 3.25.
        /// </summary>
        const float Latency = 0.25f;
        static readonly HttpClient _client = new HttpClient(new HttpClientHandler { UseCookies = false, AllowAutoRedirect = false }) { Timeout = TimeSpan.FromSeconds(10) };
        static readonly List<WWW> _pending = new List<WWW>();

        readonly Task<HttpResponseMessage> _request;
        readonly double _due;
        byte[] _bytes = new byte[0];

        internal static string RouteAddress
        {
            get { return Environment.GetEnvironmentVariable("GAME_SERVER_ADDRESS"); }
        }

        public WWW(string url) : this(url, null, null)
        {
        }

        public WWW(string url, WWWForm form) : this(url, form.data, form.headers)
        {
        }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            responseHeaders = new Dictionary<string, string>();
            if (RouteAddress == null)
            {
                error = "Cannot resolve destination host";
                isDone = true;
                return;
            }
            Uri uri = new Uri(url);
            HttpRequestMessage message = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, "http://" + RouteAddress + uri.PathAndQuery);
            message.Headers.Host = uri.Host;
            if (postData != null)
            {
                message.Content = new ByteArrayContent(postData);
                message.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
            }
            if (headers != null)
            {
                foreach (KeyValuePair<string, string> header in headers)
                {
                    if (header.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase) && message.Content != null)
                    {
                        message.Content.Headers.Remove("Content-Type");
                        message.Content.Headers.TryAddWithoutValidation("Content-Type", header.Value);
                    }
                    else
                    {
                        message.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }
                }
            }
            _request = _client.SendAsync(message);
            _due = Engine._time + Latency;
            _pending.Add(this);
        }

        public bool isDone { get; private set; }
        public string error { get; private set; }
        public Dictionary<string, string> responseHeaders { get; private set; }

        public string text
        {
            get { return Encoding.UTF8.GetString(_bytes); }
        }

        void Complete()
        {
            try
            {
                // This blocks the frame until the reply arrives or the 10-second timeout passes,
                // where Unity would keep running frames.
                HttpResponseMessage response = _request.GetAwaiter().GetResult();
                _bytes = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                responseHeaders["STATUS"] = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
                foreach (KeyValuePair<string, IEnumerable<string>> header in response.Headers)
                    responseHeaders[header.Key.ToUpperInvariant()] = string.Join(", ", header.Value);
                foreach (KeyValuePair<string, IEnumerable<string>> header in response.Content.Headers)
                    responseHeaders[header.Key.ToUpperInvariant()] = string.Join(", ", header.Value);
                if ((int)response.StatusCode >= 400)
                    error = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                error = e.GetBaseException().Message;
            }
            isDone = true;
        }

        internal static void CompleteDue()
        {
            foreach (WWW www in _pending.ToArray())
            {
                if (Engine._time >= www._due)
                {
                    _pending.Remove(www);
                    www.Complete();
                }
            }
        }

        internal static void CancelAll()
        {
            _pending.Clear();
        }
    }
}
