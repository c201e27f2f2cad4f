// Stand-in for the game's server: the HTTP side (login, game auth, logout, asset bundles) and its players and sessions.
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace GameServer;

public class Player
{
    public string Name, Password, Id, Currency;
    public decimal Balance;
}

public partial class Server : IDisposable
{
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    static readonly JsonSerializerOptions Json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    HttpListener listener;
    readonly object gate = new object();
    readonly Random rng;
    readonly string minVersion;
    readonly HashSet<string> offline;
    readonly Dictionary<string, Player> players = new Dictionary<string, Player>();
    readonly Dictionary<string, Player> sessions = new Dictionary<string, Player>();
    readonly int[][] paylines;

    public string Address { get; private set; }

    Server(int? seed, string minVersion, IEnumerable<string> offline)
    {
        rng = seed.HasValue ? new Random(seed.Value) : new Random();
        this.minVersion = minVersion;
        this.offline = new HashSet<string>(offline);
        string dir = AppContext.BaseDirectory;
        int n = 0;
        foreach (var f in DataLines(Path.Combine(dir, "players.txt")))
        {
            var p = new Player { Name = f[0], Password = f[1], Balance = decimal.Parse(f[2], Inv), Currency = f.Length > 3 ? f[3] : "USD", Id = (1001 + n++).ToString(Inv) };
            players[p.Name] = p;
        }
        paylines = DataLines(Path.Combine(dir, "paylines.txt")).Select(f => f.Select(int.Parse).ToArray()).ToArray();
    }

    static IEnumerable<string[]> DataLines(string file) =>
        File.ReadAllLines(file).Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#"))
            .Select(l => l.Split(new[] { ' ', '\t', ',' }, StringSplitOptions.RemoveEmptyEntries));

    /// <summary>Options: --port N (0 or none: a free port), --min-version V, --offline GAMEID (repeatable), --seed N; others are ignored.</summary>
    public static Server Start(string[] args)
    {
        int port = 0; int? seed = null; string minV = null; var off = new List<string>();
        for (int i = 0; i < args.Length; i++)
        {
            string v = i + 1 < args.Length ? args[i + 1] : null;
            switch (args[i])
            {
                case "--port": port = int.Parse(v, Inv); i++; break;
                case "--seed": seed = int.Parse(v, Inv); i++; break;
                case "--min-version": minV = v; i++; break;
                case "--offline": off.Add(v); i++; break;
                case "--version": case "--prefs": i++; break;
            }
        }
        var s = new Server(seed, minV, off);
        for (int attempt = 0; ; attempt++)
        {
            int p = port != 0 ? port : FreePort();
            s.listener = new HttpListener();
            s.listener.Prefixes.Add("http://127.0.0.1:" + p + "/");
            try { s.listener.Start(); s.Address = "http://127.0.0.1:" + p; break; }
            catch (HttpListenerException) when (port == 0 && attempt < 20) { }
        }
        _ = s.AcceptLoop();
        return s;
    }

    static int FreePort()
    {
        var t = new TcpListener(IPAddress.Loopback, 0);
        t.Start();
        int p = ((IPEndPoint)t.LocalEndpoint).Port;
        t.Stop();
        return p;
    }

    public void Dispose()
    {
        try { listener.Stop(); listener.Close(); } catch (ObjectDisposedException) { }
    }

    async Task AcceptLoop()
    {
        while (true)
        {
            HttpListenerContext c;
            try { c = await listener.GetContextAsync(); }
            catch (Exception) { return; }
            _ = Task.Run(() => Handle(c));
        }
    }

    void Handle(HttpListenerContext c)
    {
        try
        {
            string path = c.Request.Url.AbsolutePath;
            int status = 200; string type = "application/json; charset=utf-8"; byte[] body;
            if (path.EndsWith(".assetBundle", StringComparison.Ordinal))
            {
                string file = Path.Combine(AppContext.BaseDirectory, "bundles", Path.GetFileName(path));
                type = "application/octet-stream";
                if (File.Exists(file)) body = File.ReadAllBytes(file);
                else { status = 404; type = "text/plain"; body = Encoding.UTF8.GetBytes("Not found"); }
            }
            else
            {
                var f = ReadForm(c.Request);
                object reply;
                lock (gate)
                {
                    reply = path switch
                    {
                        "/remote/authLogin.php" => Login(f),
                        "/remote/gameAuth.php" => GameAuth(f),
                        "/remote/gameLoginOut.php" => LoginOut(f),
                        "/remote/SlotArcade.php" => Arcade(f),
                        _ => null,
                    };
                }
                if (reply == null) { status = 404; type = "text/plain"; body = Encoding.UTF8.GetBytes("Not found"); }
                else body = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(reply, Json));
            }
            c.Response.StatusCode = status;
            c.Response.ContentType = type;
            c.Response.ContentLength64 = body.Length;
            c.Response.OutputStream.Write(body, 0, body.Length);
            c.Response.Close();
        }
        catch (Exception)
        {
            try { c.Response.StatusCode = 500; c.Response.Close(); } catch (Exception) { }
        }
    }

    static Dictionary<string, string> ReadForm(HttpListenerRequest r)
    {
        var d = new Dictionary<string, string>();
        string body = string.Empty;
        if (r.HasEntityBody)
            using (var sr = new StreamReader(r.InputStream, Encoding.UTF8)) body = sr.ReadToEnd();
        foreach (string s in new[] { r.Url.Query.TrimStart('?'), body })
            foreach (string part in s.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int k = part.IndexOf('=');
                d[WebUtility.UrlDecode(k < 0 ? part : part.Substring(0, k))] = WebUtility.UrlDecode(k < 0 ? "" : part.Substring(k + 1));
            }
        return d;
    }

    static string Get(Dictionary<string, string> f, string key) => f.TryGetValue(key, out var v) ? v : null;
    static string Money(decimal v) => Math.Round(v, 2).ToString("0.00", Inv);

    /// <summary>The keys that every reply block carries.</summary>
    static Dictionary<string, object> Block() =>
        new Dictionary<string, object> { ["die"] = "0", ["kick"] = "0", ["kickMsg"] = "", ["error"] = null };

    static Dictionary<string, object> Wrap(string key, Dictionary<string, object> block) =>
        new Dictionary<string, object> { [key] = block };

    Player Session(Dictionary<string, string> f) =>
        sessions.TryGetValue(Get(f, "ssid") ?? "", out var p) ? p : null;

    static void Kick(Dictionary<string, object> b)
    {
        b["kick"] = "1";
        b["kickMsg"] = "Your session has expired. Please log in again.";
    }

    object Login(Dictionary<string, string> f)
    {
        var b = Block();
        b["androidLinkUrl"] = ""; b["iosLinkUrl"] = "";
        foreach (string k in new[] { "ssid", "username", "playerid", "playerlevel", "balance", "ucurrency" }) b[k] = null;
        if (minVersion != null && CompareVersions(Get(f, "version") ?? "0", minVersion) < 0)
        {
            b["kick"] = "2";
            b["kickMsg"] = "Please update the app to version " + minVersion + ".";
            b["androidLinkUrl"] = "https://example.com/casino/android";
            b["iosLinkUrl"] = "https://example.com/casino/ios";
        }
        else if (!players.TryGetValue(Get(f, "username") ?? "", out var p) || p.Password != Get(f, "password"))
            b["error"] = "Invalid username or password.";
        else
        {
            string ssid = Guid.NewGuid().ToString("N");
            sessions[ssid] = p;
            b["ssid"] = ssid; b["username"] = p.Name; b["playerid"] = p.Id; b["playerlevel"] = "1";
            b["balance"] = Money(p.Balance); b["ucurrency"] = p.Currency;
        }
        return Wrap("authResult", b);
    }

    /// <summary>Compares dotted numeric versions part by part ("1.10" is newer than "1.9"; missing parts are 0).</summary>
    public static int CompareVersions(string a, string b)
    {
        string[] x = a.Split('.'), y = b.Split('.');
        for (int i = 0; i < Math.Max(x.Length, y.Length); i++)
        {
            int c = Part(x, i).CompareTo(Part(y, i));
            if (c != 0) return c;
        }
        return 0;
    }

    static long Part(string[] parts, int i)
    {
        string digits = i < parts.Length ? new string(parts[i].Trim().TakeWhile(char.IsDigit).ToArray()) : "";
        return digits.Length == 0 ? 0 : long.Parse(digits, Inv);
    }

    object GameAuth(Dictionary<string, string> f)
    {
        var b = Block();
        b["gameid"] = Get(f, "gameid"); b["balance"] = null;
        var p = Session(f);
        if (p == null)
        {
            // A kick carries its text as the error too.
            Kick(b);
            b["error"] = b["kickMsg"];
            return Wrap("gameAuth", b);
        }
        if (offline.Contains(Get(f, "gameid") ?? "")) b["die"] = "1";
        b["balance"] = Money(p.Balance);
        return Wrap("gameAuth", b);
    }

    object LoginOut(Dictionary<string, string> f)
    {
        var b = Block();
        var p = Session(f);
        b["playerid"] = p?.Id; b["ucurrency"] = p?.Currency; b["username"] = p?.Name;
        if (p == null) Kick(b);
        return Wrap("auth", b);
    }
}
