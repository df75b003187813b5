// Stand-in for the Unity engine's WWW and WWWForm: real HTTP through HttpWebRequest on a background thread (honours http_proxy under Mono), file:// and jar:file:// URLs read from disk.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly string m_Url;
        volatile bool m_Done;
        byte[] m_Bytes = new byte[0];
        string m_Error;
        readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>();
        volatile HttpWebRequest m_Request;

        public WWW(string url) : this(url, (byte[])null, null) { }
        public WWW(string url, WWWForm form) : this(url, form == null ? null : form.data, form == null ? null : form.headers) { }

        /// <summary>GET when postData is null, else POST of postData; headers are sent with the request.</summary>
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            m_Url = url;
            var hdrs = headers == null ? new Dictionary<string, string>() : new Dictionary<string, string>(headers);
            Host.BeginRequest();
            var thread = new Thread(() => Run(postData, hdrs)) { IsBackground = true, Name = "WWW" };
            thread.Start();
        }

        public string url { get { return m_Url; } }
        public bool isDone { get { return m_Done; } }
        public override bool keepWaiting { get { return !m_Done; } }
        public string error { get { return m_Done ? m_Error : null; } }
        public byte[] bytes { get { return m_Done ? m_Bytes : new byte[0]; } }
        public Dictionary<string, string> responseHeaders { get { return m_Done ? m_Headers : new Dictionary<string, string>(); } }

        public string text
        {
            get
            {
                byte[] b = bytes;
                int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(b, skip, b.Length - skip);
            }
        }

        public void Dispose()
        {
            var req = m_Request;
            if (req != null && !m_Done) try { req.Abort(); } catch (Exception) { }
        }

        void Run(byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                if (m_Url.StartsWith("jar:file://", StringComparison.OrdinalIgnoreCase))
                {
                    string rest = m_Url.Substring("jar:file://".Length);
                    int bang = rest.IndexOf("!/", StringComparison.Ordinal);
                    // The part after "!/" is read as a path on disk under the part before it.
                    // Unity on Android reads it as an entry inside the archive.
                    ReadFile(bang < 0 ? rest : Path.Combine(rest.Substring(0, bang), rest.Substring(bang + 2)));
                }
                else if (m_Url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                    ReadFile(Uri.UnescapeDataString(m_Url.Substring("file://".Length)));
                else
                    Fetch(postData, headers);
            }
            catch (Exception e)
            {
                m_Error = e.Message;
            }
            finally
            {
                m_Request = null;
                m_Done = true;
                Host.EndRequest();
            }
        }

        void ReadFile(string path)
        {
            if (File.Exists(path)) m_Bytes = File.ReadAllBytes(path);
            else m_Error = "Couldn't open file " + path;
        }

        void Fetch(byte[] postData, Dictionary<string, string> headers)
        {
            var req = (HttpWebRequest)WebRequest.Create(m_Url);
            m_Request = req;
            req.Method = postData == null ? "GET" : "POST";
            if (postData != null) req.ContentType = "application/x-www-form-urlencoded";
            foreach (var h in headers)
            {
                switch (h.Key.ToLowerInvariant())
                {
                    case "content-type": req.ContentType = h.Value; break;
                    case "user-agent": req.UserAgent = h.Value; break;
                    case "accept": req.Accept = h.Value; break;
                    case "content-length": break;
                    default: req.Headers[h.Key] = h.Value; break;
                }
            }
            if (postData != null)
            {
                req.ContentLength = postData.Length;
                using (var s = req.GetRequestStream()) s.Write(postData, 0, postData.Length);
            }
            HttpWebResponse resp;
            try { resp = (HttpWebResponse)req.GetResponse(); }
            catch (WebException e)
            {
                resp = e.Response as HttpWebResponse;
                if (resp == null) throw;
            }
            using (resp)
            {
                m_Headers["STATUS"] = "HTTP/" + resp.ProtocolVersion + " " + (int)resp.StatusCode + " " + resp.StatusDescription;
                foreach (string key in resp.Headers.AllKeys) m_Headers[key.ToUpperInvariant()] = resp.Headers[key];
                using (var ms = new MemoryStream())
                {
                    using (var rs = resp.GetResponseStream()) rs.CopyTo(ms);
                    m_Bytes = ms.ToArray();
                }
                int code = (int)resp.StatusCode;
                if (code < 200 || code > 299) m_Error = code + " " + resp.StatusDescription;
            }
        }

        /// <summary>Percent-encodes the UTF-8 bytes of s; letters, digits and -_.~ stay, a space becomes '+'.</summary>
        public static string EscapeURL(string s)
        {
            if (s == null) return null;
            var sb = new StringBuilder();
            foreach (byte b in Encoding.UTF8.GetBytes(s))
            {
                char c = (char)b;
                if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.' || c == '~') sb.Append(c);
                else if (c == ' ') sb.Append('+');
                else sb.Append('%').Append(b.ToString("X2"));
            }
            return sb.ToString();
        }
    }

    public class WWWForm
    {
        readonly StringBuilder m_Body = new StringBuilder();

        public void AddField(string fieldName, string value)
        {
            if (m_Body.Length > 0) m_Body.Append('&');
            m_Body.Append(WWW.EscapeURL(fieldName)).Append('=').Append(WWW.EscapeURL(value ?? ""));
        }

        /// <summary>The fields as an application/x-www-form-urlencoded body.</summary>
        public byte[] data { get { return Encoding.UTF8.GetBytes(m_Body.ToString()); } }

        public Dictionary<string, string> headers
        {
            get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
        }
    }
}
