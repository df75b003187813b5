// Stand-in of the app's case-history web server: a small HTTP/1.1 server on 127.0.0.1 that answers every URL the app requests by path (whatever host a proxied request names), from data.json and the files/ folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class Server
{
    static readonly string[] Sections = { "physical", "lab_exam", "diagnosis", "treatment" };
    static readonly string[] ModuleKeys = { "physical_score", "all_lab_exam_score", "all_diagnosis_score", "all_treatment_score" };
    static readonly string[] CaseOnly = { "comments", "physical", "nerve", "lab", "answer" };
    static readonly string[] Guarded = { "/api/case_history/", "/api/physical_exam/", "/api/nerve_exam/", "/api/lab_exam/", "/api/level/", "/api/props/", "/api/other/v2/json" };

    readonly string filesDir;
    readonly JObject data;
    readonly List<JObject> attempts = new List<JObject>(); // level id N is attempts[N - 1]
    readonly object gate = new object();
    TcpListener listener;
    volatile bool running, echo;

    /// <summary>Every request served, one line each: "METHOD TARGET | Authorization".</summary>
    public readonly List<string> Log = new List<string>();

    public Server(string dataFile, string filesDir)
    {
        this.filesDir = Path.GetFullPath(filesDir).TrimEnd('/', '\\');
        data = JObject.Parse(File.ReadAllText(dataFile, Encoding.UTF8));
    }

    /// <summary>Listens on 127.0.0.1:port (0 picks a free port) and returns the port.</summary>
    public int Start(int port)
    {
        listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        running = true;
        new Thread(AcceptLoop) { IsBackground = true, Name = "server" }.Start();
        return ((IPEndPoint)listener.LocalEndpoint).Port;
    }

    public void Stop()
    {
        running = false;
        if (listener != null) listener.Stop();
    }

    public static void Main(string[] args)
    {
        string dir = AppDomain.CurrentDomain.BaseDirectory;
        var server = new Server(Path.Combine(dir, "data.json"), Path.Combine(dir, "files"));
        server.echo = true;
        int port = server.Start(args.Length > 0 ? int.Parse(args[0]) : 0);
        Console.WriteLine("listening on http://127.0.0.1:" + port);
        Thread.Sleep(Timeout.Infinite);
    }

    #region HTTP

    class Request
    {
        public string Method, Target, Path, Host;
        public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public Dictionary<string, string> Args = new Dictionary<string, string>();
        public string Arg(string key) { string v; return Args.TryGetValue(key, out v) ? v : null; }
        public string Header(string key) { string v; return Headers.TryGetValue(key, out v) ? v : null; }
    }

    class Reply
    {
        public int Code = 200;
        public byte[] Body;
        public string Type = "application/json; charset=utf-8";
    }

    void AcceptLoop()
    {
        while (running)
        {
            TcpClient client;
            try { client = listener.AcceptTcpClient(); }
            catch (Exception) { return; }
            ThreadPool.QueueUserWorkItem(_ => Serve(client));
        }
    }

    void Serve(TcpClient client)
    {
        using (client)
        {
            try
            {
                NetworkStream stream = client.GetStream();
                stream.ReadTimeout = 10000;
                Request req = ReadRequest(stream);
                if (req == null) return;
                Reply reply;
                lock (gate)
                {
                    string line = req.Method + " " + req.Target + " | " + req.Header("Authorization");
                    Log.Add(line);
                    if (echo) Console.WriteLine(line);
                    try { reply = Route(req); }
                    catch (Exception e) { reply = Fail(500, e.Message); }
                }
                string head = "HTTP/1.1 " + reply.Code + " " + Reason(reply.Code) + "\r\nContent-Type: " + reply.Type +
                    "\r\nContent-Length: " + reply.Body.Length + "\r\nSERVER-RESPONSE-CODE: " + reply.Code + "\r\nConnection: close\r\n\r\n";
                byte[] headBytes = Encoding.ASCII.GetBytes(head);
                stream.Write(headBytes, 0, headBytes.Length);
                stream.Write(reply.Body, 0, reply.Body.Length);
                stream.Flush();
                // Half-close and let the client close first, so no unread byte turns the close into a reset.
                client.Client.Shutdown(SocketShutdown.Send);
                stream.ReadTimeout = 2000;
                var sink = new byte[1024];
                while (stream.Read(sink, 0, sink.Length) > 0) { }
            }
            catch (IOException) { }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }
    }

    static Request ReadRequest(NetworkStream stream)
    {
        var buf = new MemoryStream();
        var chunk = new byte[8192];
        int headEnd;
        while ((headEnd = HeadEnd(buf)) < 0)
        {
            int n = stream.Read(chunk, 0, chunk.Length);
            if (n <= 0) return null;
            buf.Write(chunk, 0, n);
        }
        byte[] all = buf.ToArray();
        string[] lines = Encoding.UTF8.GetString(all, 0, headEnd).Split(new[] { "\r\n" }, StringSplitOptions.None);
        string[] first = lines[0].Split(' ');
        var req = new Request { Method = first[0].ToUpperInvariant(), Target = first.Length > 1 ? first[1] : "/" };
        for (int i = 1; i < lines.Length; i++)
        {
            int colon = lines[i].IndexOf(':');
            if (colon > 0) req.Headers[lines[i].Substring(0, colon).Trim()] = lines[i].Substring(colon + 1).Trim();
        }
        // A proxied request names the whole URL ("GET http://host/api/... HTTP/1.1"): keep the host, answer by path.
        string target = req.Target;
        req.Host = req.Header("Host");
        int scheme = target.IndexOf("://", StringComparison.Ordinal);
        if (scheme >= 0)
        {
            int slash = target.IndexOf('/', scheme + 3);
            req.Host = target.Substring(scheme + 3, (slash < 0 ? target.Length : slash) - scheme - 3);
            target = slash < 0 ? "/" : target.Substring(slash);
        }
        int q = target.IndexOf('?');
        req.Path = Uri.UnescapeDataString(q < 0 ? target : target.Substring(0, q));
        if (q >= 0) ParseArgs(target.Substring(q + 1), req.Args);

        int length;
        int.TryParse(req.Header("Content-Length"), out length);
        var body = new MemoryStream();
        body.Write(all, headEnd + 4, all.Length - headEnd - 4);
        if (body.Length < length && "100-continue".Equals(req.Header("Expect"), StringComparison.OrdinalIgnoreCase))
        {
            byte[] go = Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n");
            stream.Write(go, 0, go.Length);
        }
        while (body.Length < length)
        {
            int n = stream.Read(chunk, 0, chunk.Length);
            if (n <= 0) break;
            body.Write(chunk, 0, n);
        }
        if (length > 0) ParseArgs(Encoding.UTF8.GetString(body.ToArray(), 0, (int)Math.Min(length, body.Length)), req.Args);
        return req;
    }

    static int HeadEnd(MemoryStream buf)
    {
        byte[] b = buf.GetBuffer();
        for (int i = 0; i + 3 < buf.Length; i++)
            if (b[i] == '\r' && b[i + 1] == '\n' && b[i + 2] == '\r' && b[i + 3] == '\n') return i;
        return -1;
    }

    /// <summary>application/x-www-form-urlencoded pairs (query string or body); later keys win.</summary>
    static void ParseArgs(string text, Dictionary<string, string> args)
    {
        foreach (string pair in text.Split('&'))
        {
            if (pair.Length == 0) continue;
            int eq = pair.IndexOf('=');
            string key = eq < 0 ? pair : pair.Substring(0, eq), value = eq < 0 ? "" : pair.Substring(eq + 1);
            args[Uri.UnescapeDataString(key.Replace('+', ' '))] = Uri.UnescapeDataString(value.Replace('+', ' '));
        }
    }

    static string Reason(int code)
    {
        switch (code)
        {
            case 200: return "OK";
            case 400: return "Bad Request";
            case 401: return "Unauthorized";
            case 404: return "Not Found";
            default: return "Internal Server Error";
        }
    }

    static Reply Ok(JToken result, JObject extra = null)
    {
        var o = new JObject { { "result", result.DeepClone() } };
        if (extra != null) o.Merge(extra);
        return new Reply { Body = Encoding.UTF8.GetBytes(o.ToString(Formatting.None)) };
    }

    static Reply Fail(int code, string message)
    {
        return new Reply { Code = code, Body = Encoding.UTF8.GetBytes(new JObject { { "message", message } }.ToString(Formatting.None)) };
    }

    #endregion

    #region Data

    JArray Cases { get { return (JArray)data["cases"]; } }
    JObject Lists { get { return (JObject)data["lists"]; } }

    JObject Case(string id)
    {
        id = (id ?? "").Trim();
        return Cases.Children<JObject>().FirstOrDefault(c => (string)c["id"] == id);
    }

    /// <summary>The row of list `section` whose `key` column equals value (physical rows by slug, leaves only).</summary>
    JObject ListRow(string section, string value)
    {
        string key = section == "physical" ? "slug" : "id";
        return Lists[section].Children<JObject>().FirstOrDefault(r => (string)r[key] == value && (section != "physical" || (string)r["is_leaf"] == "1"));
    }

    string NameOf(string section, string id)
    {
        JObject row = section == "physical" ? null : ListRow(section, id);
        return row == null ? id : (string)row["name"];
    }

    static string Md5(byte[] bytes)
    {
        using (var md5 = MD5.Create())
            return string.Concat(md5.ComputeHash(bytes).Select(b => b.ToString("x2")));
    }

    static string Md5(string text) { return Md5(Encoding.UTF8.GetBytes(text)); }

    /// <summary>The hash the client posts back with an attempt: md5 of the case id and its answer key.</summary>
    static string PostHash(JObject c) { return Md5((string)c["id"] + c["answer"].ToString(Formatting.None)); }

    static string Now() { return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture); }

    static int Int(string text, int fallback)
    {
        int v;
        return int.TryParse(text, out v) && v > 0 ? v : fallback;
    }

    static JObject CaseRow(JObject c)
    {
        var row = new JObject();
        foreach (string k in new[] { "id", "title", "complaint", "department_id", "star", "is_hot", "is_new", "is_simple", "is_recommend" }) row[k] = c[k];
        return row;
    }

    static Reply Page(Request r, IEnumerable<JToken> items)
    {
        List<JToken> all = items.ToList();
        int page = Int(r.Arg("page"), 1), size = Int(r.Arg("pageSize"), 20);
        var result = new JArray(all.Skip((page - 1) * size).Take(size));
        return Ok(result, new JObject { { "total", all.Count }, { "page", page }, { "pageSize", size } });
    }

    #endregion

    Reply Route(Request r)
    {
        string p = r.Path.Length > 1 ? r.Path.TrimEnd('/') : r.Path;
        if (Guarded.Any(g => p.StartsWith(g, StringComparison.Ordinal)) && string.IsNullOrEmpty(r.Header("Authorization")))
            return Fail(401, "Authorization required");
        JObject c;
        switch (p)
        {
            case "/api/other/v2/json":
                var versions = new JObject();
                foreach (JProperty list in Lists.Properties())
                    versions[list.Name] = new JObject {
                        { "version", Md5(list.Value.ToString(Formatting.None)) },
                        { "src", "http://" + (string.IsNullOrEmpty(r.Host) ? "127.0.0.1" : r.Host) + "/api/other/v2/list/" + list.Name } };
                return Ok(versions);
            case "/api/TempFile.txt":
                return new Reply { Body = Encoding.UTF8.GetBytes(TempFile()), Type = "text/plain; charset=utf-8" };
            case "/api/case_history/departmentList":
                return Ok(data["departments"]);
            case "/api/case_history/list":
                string dep = r.Arg("department_id");
                if (!data["departments"].Any(d => (string)d["department_id"] == dep)) return Fail(404, "department not found: " + dep);
                return Page(r, Cases.Children<JObject>().Where(x => (string)x["department_id"] == dep).Select(CaseRow));
            case "/api/case_history/search":
                string text = r.Arg("search") ?? "";
                return Page(r, Cases.Children<JObject>().Where(x => ((string)x["complaint"]).Contains(text)).Select(CaseRow));
            case "/api/case_history/getOne":
                return (c = Case(r.Arg("history_id"))) == null ? Fail(404, "case not found") : Ok(CaseDetail(c));
            case "/api/case_history/commentList":
                return (c = Case(r.Arg("case_history_id"))) == null ? Fail(404, "case not found") : Page(r, c["comments"]);
            case "/api/case_history/comment":
                return Comment(r);
            case "/api/case_history/upload":
                return Upload(r);
            case "/api/physical_exam/result":
                return ExamResult(r, "1", "physical");
            case "/api/nerve_exam/result":
                return ExamResult(r, "2", "nerve");
            case "/api/lab_exam/result":
                if ((c = Case(r.Arg("history_id"))) == null) return Fail(404, "case not found");
                string labId = r.Arg("lab_exam_id");
                JObject lab = ListRow("lab_exam", labId);
                if (lab == null || (string)lab["is_leaf"] != "1") return Fail(404, "lab exam not found: " + labId);
                // A lab exam the case holds no result for reads as normal.
                JToken value = c["lab"][labId] ?? new JObject { { "data_type", "text" }, { "name", lab["name"] }, { "value", "未见明显异常。" } };
                return Ok(new JObject { { labId, value.DeepClone() } });
        }
        if (p.StartsWith("/api/other/v2/list/", StringComparison.Ordinal))
        {
            JToken list = Lists[p.Substring("/api/other/v2/list/".Length)];
            return list == null ? Fail(404, "list not found") : new Reply { Body = Encoding.UTF8.GetBytes(list.ToString(Formatting.None)) };
        }
        if (p.StartsWith("/api/level/log/", StringComparison.Ordinal))
        {
            int n = Int(p.Substring("/api/level/log/".Length), 0);
            return n < 1 || n > attempts.Count ? Fail(404, "level not found") : Ok(attempts[n - 1]["result"]);
        }
        if (p.StartsWith("/api/props/explanation/", StringComparison.Ordinal))
        {
            c = Case(p.Substring("/api/props/explanation/".Length));
            return c == null ? Fail(404, "case not found") : Ok(Explanation(c));
        }
        if (p.StartsWith("/api/", StringComparison.Ordinal))
        {
            string full = Path.GetFullPath(Path.Combine(filesDir, p.Substring(5)));
            if (full.StartsWith(filesDir + Path.DirectorySeparatorChar, StringComparison.Ordinal) && File.Exists(full))
                return new Reply { Body = File.ReadAllBytes(full), Type = "text/plain; charset=utf-8" };
        }
        return Fail(404, "not found: " + p);
    }

    /// <summary>`name|md5` a line for every file under files/ (md5 as lower-case hex of the bytes).</summary>
    string TempFile()
    {
        if (!Directory.Exists(filesDir)) return "";
        return string.Join("\n", Directory.GetFiles(filesDir, "*", SearchOption.AllDirectories)
            .Select(f => f.Substring(filesDir.Length + 1).Replace('\\', '/'))
            .OrderBy(n => n, StringComparer.Ordinal)
            .Select(n => n + "|" + Md5(File.ReadAllBytes(Path.Combine(filesDir, n)))));
    }

    JObject CaseDetail(JObject c)
    {
        var o = new JObject();
        foreach (JProperty prop in c.Properties())
            if (!CaseOnly.Contains(prop.Name)) o[prop.Name] = prop.Value.DeepClone();
        o["sex"] = (int)c["gender"] == 1 ? "男" : "女";
        o["postHash"] = PostHash(c);
        JObject last = attempts.LastOrDefault(a => (string)a["case"] == (string)c["id"]);
        if (last != null)
            o["level_info"] = new JObject { { "id", last["result"]["level_info"]["id"] }, { "score", last["result"]["level_info"]["score"] } };
        return o;
    }

    /// <summary>A physical exam (type "1") or nerve test (type "2") of the physical list: the case's own finding, else the list's normal one.</summary>
    Reply ExamResult(Request r, string type, string caseKey)
    {
        JObject c = Case(r.Arg("history_id"));
        if (c == null) return Fail(404, "case not found");
        string slug = r.Arg("slug");
        JObject row = ListRow("physical", slug);
        if (row == null || (string)row["type"] != type) return Fail(404, "exam not found: " + slug);
        JToken own = c[caseKey][slug];
        return Ok(new JArray(new JObject { { "slug", slug }, { "name", row["name"] }, { "value", own ?? row["value"] } }));
    }

    Reply Comment(Request r)
    {
        JObject c = Case(r.Arg("case_history_id"));
        if (c == null) return Fail(404, "case not found");
        string text = (r.Arg("comment") ?? "").Trim();
        if (text.Length < 10) return Fail(400, "评价内容不少于10个字");
        double star;
        double.TryParse(r.Arg("star"), NumberStyles.Float, CultureInfo.InvariantCulture, out star);
        if (star < 1 || star > 5) return Fail(400, "star must be 1 to 5");
        string level = r.Arg("level_id");
        if (!string.IsNullOrEmpty(level) && Int(level, 0) > attempts.Count) return Fail(404, "level not found");
        var comment = new JObject {
            { "nickname", "医生" + Md5(r.Header("Authorization")).Substring(0, 4) }, { "created_at", Now() },
            { "comment", text }, { "star", (int)Math.Round(star) }, { "level_id", level } };
        ((JArray)c["comments"]).Insert(0, comment);
        return Ok(comment);
    }

    /// <summary>Scores the submitted ids against the case's answer key and stores the attempt as a new level.</summary>
    Reply Upload(Request r)
    {
        JObject c = Case(r.Arg("history_id"));
        if (c == null) return Fail(404, "case not found");
        if (r.Arg("post_hash") != PostHash(c)) return Fail(400, "post_hash does not match the case");
        string now = Now();
        var log = new JArray();
        var score = new JObject();
        var module = new JObject();
        int earned = 0, total = 0;
        for (int s = 0; s < Sections.Length; s++)
        {
            string section = Sections[s];
            var key = (JObject)c["answer"][section];
            // The client posts its nerve tests as physical_ids and its physical exams as nerve_ids: both are read as physical.
            string ids = section == "physical" ? r.Arg("physical_ids") + "," + r.Arg("nerve_ids") : r.Arg(section + "_ids");
            int got = 0;
            foreach (string id in (ids ?? "").Split(',').Select(x => x.Trim()).Where(x => x.Length > 0).Distinct())
            {
                int points = key[id] != null ? (int)key[id] : 0;
                got += points;
                var row = new JObject { { "event", section }, { "value", id }, { "exam_name", NameOf(section, id) }, { "score", points }, { "created_at", now } };
                if (section == "physical")
                {
                    JObject exam = ListRow("physical", id);
                    row["type"] = exam == null ? 1 : int.Parse((string)exam["type"]);
                }
                log.Add(row);
            }
            int all = key.Properties().Sum(x => (int)x.Value);
            score[section] = got;
            module[ModuleKeys[s]] = all;
            earned += got;
            total += all;
        }
        int percent = total == 0 ? 0 : (int)Math.Round(100.0 * earned / total);
        string levelId = (attempts.Count + 1).ToString(CultureInfo.InvariantCulture);
        var result = new JObject {
            { "list", log }, { "score", score }, { "module_score", module },
            { "level_info", new JObject { { "id", levelId }, { "score", percent }, { "max_score", 100 }, { "points", earned }, { "max_points", total } } },
            { "summary", percent >= 80 ? "本次病例你的诊疗思路清晰，正确率高。" : percent >= 50 ? "本次病例你的诊疗基本正确，仍有遗漏。" : "本次病例你的诊疗的正确率不高。" } };
        attempts.Add(new JObject { { "case", c["id"] }, { "created_at", now }, { "result", result } });
        return Ok(new JObject { { "level_id", levelId } });
    }

    /// <summary>The case's answer key with names, as the explanation tab lists it.</summary>
    JObject Explanation(JObject c)
    {
        var o = new JObject();
        foreach (string section in Sections)
        {
            var items = new JArray();
            foreach (JProperty item in ((JObject)c["answer"][section]).Properties())
            {
                if (section == "physical")
                {
                    JObject exam = ListRow("physical", item.Name);
                    items.Add(new JObject { { "name", exam == null ? item.Name : (string)exam["name"] }, { "slug", item.Name },
                        { "type", exam == null ? 1 : int.Parse((string)exam["type"]) }, { "score", item.Value } });
                }
                else items.Add(new JObject { { "id", item.Name }, { "name", NameOf(section, item.Name) }, { "score", item.Value } });
            }
            o[section] = items;
        }
        return o;
    }
}
