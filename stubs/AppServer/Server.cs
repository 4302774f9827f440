// Stand-in for the game's backend: state seeded from seed.json, served over HttpListener on loopback; accounts are kept
// in the accounts file when one is given, activations only in memory (a test's own Activate call sets them).
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Web;

namespace AppServer;

public sealed class Server : IDisposable
{
    sealed class Account { public string Pass, Token, Nick, Head, Mobile; public int Mode = 1; public List<string> Suggestions = new(); }
    sealed class Fail(int code, string msg) : Exception(msg) { public readonly int Code = code; }

    static readonly JsonSerializerOptions JsonOut = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping, IncludeFields = true };
    readonly HttpListener listener = new();
    readonly JsonNode seed;
    readonly string filesDir, accountsPath;
    readonly object gate = new();
    readonly Dictionary<string, Account> users = new(), tokens = new();
    readonly HashSet<string> activated = new();
    readonly Dictionary<string, (long Count, long Time)> pages = new();

    public string BaseUrl { get; }

    public Server(int port, string seedPath = null, string accountsPath = null)
    {
        this.accountsPath = accountsPath;
        if (File.Exists(accountsPath))
            foreach (var (name, a) in JsonSerializer.Deserialize<Dictionary<string, Account>>(File.ReadAllText(accountsPath), JsonOut))
                users[name] = tokens[a.Token] = a;
        seedPath = Path.GetFullPath(seedPath ?? Path.Combine(AppContext.BaseDirectory, "seed.json"));
        seed = JsonNode.Parse(File.ReadAllText(seedPath));
        var dir = Path.Combine(Path.GetDirectoryName(seedPath), "files");
        filesDir = Directory.Exists(dir) ? dir : Path.Combine(AppContext.BaseDirectory, "files");
        BaseUrl = $"http://127.0.0.1:{port}";
        listener.Prefixes.Add(BaseUrl + "/");
        listener.Start();
        Task.Run(Loop);
    }

    /// <summary>A test's own call: marks the device activated.</summary>
    public void Activate(string uuid) { lock (gate) activated.Add(uuid); }

    /// <summary>A test's own read-out of an account: its head picture and its feedback.</summary>
    public (string HeadPic, string[] Suggestions) AccountState(string user)
    {
        lock (gate) return (users[user].Head, users[user].Suggestions.ToArray());
    }

    public void Dispose() { try { listener.Close(); } catch { } }

    async Task Loop()
    {
        while (true)
        {
            HttpListenerContext ctx;
            try { ctx = await listener.GetContextAsync(); } catch { return; }
            _ = Task.Run(() => Handle(ctx));
        }
    }

    void Handle(HttpListenerContext ctx)
    {
        var req = ctx.Request;
        var path = Uri.UnescapeDataString(req.Url.AbsolutePath);
        var host = req.Headers["Host"] ?? BaseUrl[7..];
        string result;
        try
        {
            if (req.HttpMethod == "GET" && path.StartsWith("/files/"))
            {
                var file = Path.Combine(filesDir, Path.GetFileName(path));
                var type = Path.GetExtension(file).ToLowerInvariant() switch
                {
                    ".png" => "image/png", ".jpg" or ".jpeg" => "image/jpeg", ".mp4" => "video/mp4", _ => "application/octet-stream"
                };
                result = File.Exists(file) ? Send(ctx, 200, type, File.ReadAllBytes(file)) : Send(ctx, 404, "text/plain", []);
            }
            else if (req.HttpMethod == "GET" && path == "/Info/Inservice_info.txt")
                result = Send(ctx, 200, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes(seed["inservice"]?.ToJsonString(JsonOut) ?? "{}"));
            else
            {
                int code = 0; string msg = ""; JsonObject data;
                var fields = Fields(req);
                try { lock (gate) data = Dispatch(path, fields, req.Headers["Token"], host); }
                catch (Fail f) { code = f.Code; msg = f.Message; data = new JsonObject(); }
                if (data == null) result = Send(ctx, 404, "text/plain", []);
                else
                {
                    var reply = new JsonObject { ["code"] = code, ["msg"] = msg, ["data"] = data };
                    Send(ctx, 200, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(reply.ToJsonString(JsonOut)));
                    result = "code " + code;
                }
            }
        }
        catch (Exception e)
        {
            result = "error " + e.Message;
            try { Send(ctx, 500, "text/plain", Encoding.UTF8.GetBytes(e.Message)); } catch { }
        }
        Console.WriteLine($"AppServer: {req.HttpMethod} {path} -> {result}");
    }

    void SaveAccounts()
    {
        if (accountsPath != null) File.WriteAllText(accountsPath, JsonSerializer.Serialize(users, JsonOut));
    }

    static string Send(HttpListenerContext ctx, int status, string type, byte[] body)
    {
        var res = ctx.Response;
        res.StatusCode = status;
        res.ContentType = type;
        res.ContentLength64 = body.Length;
        res.OutputStream.Write(body);
        res.Close();
        return status.ToString();
    }

    // Form or JSON body merged into one string->string map (JSON non-strings become their raw text).
    static Dictionary<string, string> Fields(HttpListenerRequest req)
    {
        var f = new Dictionary<string, string>();
        var body = new StreamReader(req.InputStream, Encoding.UTF8).ReadToEnd();
        if (string.IsNullOrWhiteSpace(body)) return f;
        if ((req.ContentType ?? "").Contains("json", StringComparison.OrdinalIgnoreCase))
        {
            foreach (var p in JsonDocument.Parse(body).RootElement.EnumerateObject())
                if (p.Value.ValueKind != JsonValueKind.Null)
                    f[p.Name] = p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : p.Value.GetRawText();
        }
        else
        {
            var q = HttpUtility.ParseQueryString(body);
            foreach (string k in q) if (k != null) f[k] = q[k];
        }
        return f;
    }

    static string S(JsonNode n, string key) => n?[key]?.ToString() ?? "";
    static int I(JsonNode n, string key) => n?[key]?.GetValue<int>() ?? 0;

    Account Auth(string token) => token != null && tokens.TryGetValue(token, out var a) ? a : throw new Fail(401, "token无效");

    JsonObject Dispatch(string path, Dictionary<string, string> f, string token, string host)
    {
        string F(string k) => f.TryGetValue(k, out var v) ? v : null;
        string Abs(string img) => img == "" || img.Contains("://") ? img : $"http://{host}/files/{img}";
        string Head(Account a) => a.Head ?? Abs(S(seed, "defaultHeadPic"));
        var proj = seed["projects"]?[F("project") ?? ""];
        switch (path)
        {
            case "/api/sign/register":
            {
                var user = F("username") ?? "";
                if (users.ContainsKey(user)) throw new Fail(-1, "账号已存在");
                var t = Guid.NewGuid().ToString("N");
                users[user] = tokens[t] = new Account { Pass = F("password") ?? "", Token = t, Nick = user, Mobile = "138" + t[^8..] };
                SaveAccounts();
                return new() { ["token"] = t };
            }
            case "/api/sign/login":
                if (!users.TryGetValue(F("username") ?? "", out var acc) || acc.Pass != (F("password") ?? ""))
                    throw new Fail(1, "账号或密码错误");
                return new() { ["token"] = acc.Token };
            case "/api/active/uuidQuery":
                Auth(token);
                return new() { ["active"] = activated.Contains(F("uuid") ?? "") ? "1" : "0" };
            case "/api/version/query":
                if (proj == null) throw new Fail(1, "项目不存在");
                return new() { ["latest"] = S(proj, "latest"), ["verify"] = I(proj, "verify") };
            case "/api/ad/startup":
            {
                var s = proj?["startup"];
                return new() { ["status"] = I(s, "status"), ["img"] = Abs(S(s, "img")), ["link"] = S(s, "link"), ["time"] = I(s, "time"), ["video_time"] = I(s, "video_time") };
            }
            case "/api/page/inc":
            {
                var page = F("page") ?? "";
                long.TryParse(F("time"), out var time);
                var (count, total) = pages.GetValueOrDefault(page);
                pages[page] = (count + 1, total + time);
                return new() { ["page"] = page, ["count"] = count + 1, ["time"] = total + time };
            }
            case "/api/manage/projects":
            {
                var o = new JsonObject();
                foreach (var (name, p) in seed["projects"].AsObject()) o[name] = new JsonObject { ["cn"] = S(p, "cn") };
                return o;
            }
            case "/api/more/app": return new() { ["link"] = S(seed, "moreAppLink") };
            case "/api/service/link": return new() { ["link"] = S(seed, "serviceLink") };
            case "/api/person/userinfo":
            {
                var a = Auth(token);
                return new() { ["info"] = new JsonObject { ["nickname"] = a.Nick, ["head_pic"] = Head(a), ["mobile"] = a.Mobile, ["mode"] = a.Mode } };
            }
            case "/api/person/modify":
            {
                var a = Auth(token);
                string nick = F("nickname"), head = F("head_pic");
                if (nick != null && string.IsNullOrWhiteSpace(nick)) throw new Fail(1, "昵称不能为空");
                if (nick == null && head == null) throw new Fail(1, "没有修改内容");
                a.Nick = nick ?? a.Nick;
                a.Head = head ?? a.Head;
                SaveAccounts();
                return new();
            }
            case "/api/suggest/add":
            {
                var a = Auth(token);
                var content = F("content");
                if (string.IsNullOrWhiteSpace(content)) throw new Fail(1, "内容不能为空");
                a.Suggestions.Add(content);
                SaveAccounts();
                return new() { ["count"] = a.Suggestions.Count };
            }
            case "/api/notice/list":
                return proj?["notices"] is JsonArray { Count: > 0 } list ? new() { ["list"] = list.DeepClone() } : new();
            case "/api/setting/bg":
            {
                var s = proj?["settingBG"];
                return new() { ["img"] = Abs(S(s, "img")), ["status"] = I(s, "status") };
            }
            default: return null;
        }
    }
}
