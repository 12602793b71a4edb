// Stand-in for the Unity engine (Unity 4.x API as src/ calls it): WWW over real HTTP (HttpClient), WWWForm,
// Caching. The request starts in the constructor; reading a result (or a coroutine yielding the WWW) blocks
// until it completes, so runs are deterministic. error is null on success and set on a transport failure or
// an HTTP status >= 400. LoadFromCacheOrDownload opens a bundle folder on this machine (a path or file:// URL), or
// downloads a zipped one over HTTP (see AssetBundle).
// EngineHost.MapServer sends a named host to another (a server on this machine).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class WWW : IDisposable
    {
        private static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        internal static readonly Dictionary<string, string> s_ServerMap = new Dictionary<string, string>();

        private readonly string m_Url;
        private Task m_Task;
        private byte[] m_Bytes = new byte[0];
        private string m_Error;
        private AssetBundle m_Bundle;

        public WWW(string url)
        {
            m_Url = url;
            Begin(null, null);
        }

        public WWW(string url, byte[] postData)
        {
            m_Url = url;
            Begin(postData, null);
        }

        public WWW(string url, byte[] postData, Hashtable headers)
        {
            m_Url = url;
            Begin(postData, headers);
        }

        public WWW(string url, WWWForm form)
        {
            m_Url = url;
            Begin(form.data, form.headers);
        }

        private WWW(string url, string error)
        {
            m_Url = url;
            m_Error = error;
            m_Task = Task.CompletedTask;
        }

        // GET without a body, POST with one.
        private void Begin(byte[] body, Hashtable headers)
        {
            HttpRequestMessage request;
            try
            {
                request = new HttpRequestMessage(body == null ? System.Net.Http.HttpMethod.Get : System.Net.Http.HttpMethod.Post, Mapped(m_Url));
            }
            catch (Exception e)
            {
                m_Error = e.Message;
                m_Task = Task.CompletedTask;
                return;
            }
            if (body != null)
            {
                request.Content = new ByteArrayContent(body);
                if (headers == null || !headers.ContainsKey("Content-Type"))
                {
                    request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
                }
            }
            if (headers != null)
            {
                foreach (DictionaryEntry e in headers)
                {
                    string k = Convert.ToString(e.Key);
                    string v = Convert.ToString(e.Value);
                    if (!request.Headers.TryAddWithoutValidation(k, v) && request.Content != null)
                    {
                        request.Content.Headers.Remove(k);
                        request.Content.Headers.TryAddWithoutValidation(k, v);
                    }
                }
            }
            m_Task = Task.Run(() => Run(request));
        }

        // The URL with its host:port (or host) replaced as EngineHost.MapServer says.
        private static string Mapped(string url)
        {
            Uri uri = new Uri(url);
            string to;
            if (!s_ServerMap.TryGetValue(uri.Host + ":" + uri.Port, out to) && !s_ServerMap.TryGetValue(uri.Host, out to)) return url;
            return uri.Scheme + "://" + to + uri.PathAndQuery;
        }

        private void Run(HttpRequestMessage request)
        {
            try
            {
                using (HttpResponseMessage response = s_Client.Send(request))
                {
                    m_Bytes = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                    if ((int)response.StatusCode >= 400) m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                Exception inner = e;
                while (inner.InnerException != null) inner = inner.InnerException;
                m_Error = inner.Message;
            }
        }

        internal void WaitUntilDone()
        {
            if (m_Task != null) m_Task.Wait();
        }

        public string error { get { WaitUntilDone(); return m_Error; } }
        public byte[] bytes { get { WaitUntilDone(); return m_Bytes; } }
        public string text { get { WaitUntilDone(); return new UTF8Encoding(false).GetString(m_Bytes); } }
        public string data { get { return text; } }
        /// <summary>
        /// Always a blank 2x2 texture, and LoadImageIntoTexture leaves tex as it is; Unity decodes
        /// the downloaded image.
        /// </summary>
        public Texture2D texture { get { WaitUntilDone(); return new Texture2D(2, 2); } }
        public AssetBundle assetBundle
        {
            get
            {
                WaitUntilDone();
                if (m_Bundle == null && m_Error == null) m_Bundle = AssetBundle.FromZip(m_Bytes);
                return m_Bundle;
            }
        }

        public void LoadImageIntoTexture(Texture2D tex) { WaitUntilDone(); }

        /// <summary>
        /// Does nothing; Unity aborts a running request here.
        /// </summary>
        public void Dispose() { }

        /// <summary>
        /// version is ignored and nothing is cached; Unity uses it to choose or replace the cached
        /// copy.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            if (url.StartsWith("http://", StringComparison.Ordinal) || url.StartsWith("https://", StringComparison.Ordinal)) return new WWW(url);
            string folder = url.StartsWith("file://", StringComparison.Ordinal) ? url.Substring(7) : url;
            if (!System.IO.Directory.Exists(folder)) return new WWW(url, "No asset bundle at " + url);
            WWW www = new WWW(url, (string)null);
            www.m_Bundle = AssetBundle.FromFolder(folder);
            return www;
        }
    }

    // Fields only: sent url-encoded. With binary data: sent as multipart/form-data.
    public sealed class WWWForm
    {
        private const string Boundary = "----WWWFormBoundary7f3c";

        private readonly List<string> m_Names = new List<string>();
        private readonly List<byte[]> m_Values = new List<byte[]>();
        private readonly List<string> m_FileNames = new List<string>();
        private readonly List<string> m_Types = new List<string>();
        private bool m_Multipart;

        public void AddField(string fieldName, string value)
        {
            m_Names.Add(fieldName);
            m_Values.Add(Encoding.UTF8.GetBytes(value ?? ""));
            m_FileNames.Add(null);
            m_Types.Add("text/plain; charset=\"utf-8\"");
        }

        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture)); }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
        {
            m_Multipart = true;
            m_Names.Add(fieldName);
            m_Values.Add(contents ?? new byte[0]);
            m_FileNames.Add(fileName ?? fieldName + ".dat");
            m_Types.Add(mimeType ?? "application/octet-stream");
        }

        public Hashtable headers
        {
            get
            {
                Hashtable h = new Hashtable();
                h["Content-Type"] = m_Multipart ? "multipart/form-data; boundary=\"" + Boundary + "\"" : "application/x-www-form-urlencoded";
                return h;
            }
        }

        public byte[] data
        {
            get
            {
                if (!m_Multipart)
                {
                    StringBuilder sb = new StringBuilder();
                    for (int i = 0; i < m_Names.Count; i++)
                    {
                        if (i > 0) sb.Append('&');
                        sb.Append(Uri.EscapeDataString(m_Names[i])).Append('=').Append(Uri.EscapeDataString(Encoding.UTF8.GetString(m_Values[i])));
                    }
                    return Encoding.UTF8.GetBytes(sb.ToString());
                }
                System.IO.MemoryStream ms = new System.IO.MemoryStream();
                for (int i = 0; i < m_Names.Count; i++)
                {
                    string head = "--" + Boundary + "\r\nContent-Disposition: form-data; name=\"" + m_Names[i] + "\""
                        + (m_FileNames[i] != null ? "; filename=\"" + m_FileNames[i] + "\"" : "")
                        + "\r\nContent-Type: " + m_Types[i] + "\r\n\r\n";
                    byte[] hb = Encoding.UTF8.GetBytes(head);
                    ms.Write(hb, 0, hb.Length);
                    ms.Write(m_Values[i], 0, m_Values[i].Length);
                    ms.Write(new byte[] { 13, 10 }, 0, 2);
                }
                byte[] tail = Encoding.UTF8.GetBytes("--" + Boundary + "--\r\n");
                ms.Write(tail, 0, tail.Length);
                return ms.ToArray();
            }
        }
    }

    public sealed class Caching
    {
        /// <summary>
        /// Deletes nothing yet reports success; Unity clears cached bundles and returns false when
        /// some are in use.
        /// </summary>
        public static bool CleanCache() { return true; }
    }
}
