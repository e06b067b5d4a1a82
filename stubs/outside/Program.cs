// Outside-services stand-in: a plain stand-in, for this project's runs and tests only, for the three
// outside HTTP services the code calls. Each listens on its own port on 127.0.0.1 (plain HTTP):
//   payment  (api.nfcpay.io,    setting odeme_url)    port payment_port  (default 5081)
//   remoteme (app.remoteme.org, setting remoteme_url) port remoteme_port (default 5082)
//   ipinfo   (ipinfo.io,        setting ipinfo_url)   port ipinfo_port   (default 5083)
// Ports: command line (--payment_port=5081) or environment (payment_port=5081).
// Test-only control and read-back endpoints live under /_stand-in/ on each port.
using System.Collections.Concurrent;
using System.Net;
using System.Text.Json;
using System.Text.Json.Nodes;
using static J;

var builder = WebApplication.CreateBuilder(args);
builder.Logging.ClearProviders();
int Port(string key, int dflt) => int.TryParse(builder.Configuration[key], out var p) ? p : dflt;
int paymentPort = Port("payment_port", 5081), remotemePort = Port("remoteme_port", 5082), ipinfoPort = Port("ipinfo_port", 5083);
builder.WebHost.ConfigureKestrel(k =>
{
    k.Listen(IPAddress.Loopback, paymentPort);
    k.Listen(IPAddress.Loopback, remotemePort);
    k.Listen(IPAddress.Loopback, ipinfoPort);
});
var app = builder.Build();

var payment = new Payment();
var remoteme = new RemoteMe();
var ipinfo = new IpInfo();

app.Run(async ctx =>
{
    var port = ctx.Connection.LocalPort;
    var (status, type, body) = port == paymentPort ? await payment.Handle(ctx.Request)
        : port == remotemePort ? remoteme.Handle(ctx.Request)
        : port == ipinfoPort ? ipinfo.Handle(ctx.Request)
        : (404, "text/plain", "");
    Console.WriteLine($"{port} {ctx.Request.Method} {ctx.Request.Path}{ctx.Request.QueryString} -> {status}");
    ctx.Response.StatusCode = status;
    ctx.Response.ContentType = type + "; charset=utf-8";
    // Bodies go chunked (no Content-Length): Mono frees the connection once a chunked body is read to
    // its end, even if the caller never closes the response (the payment callers do exactly that).
    if (status != 204) await ctx.Response.WriteAsync(body);
});
Console.WriteLine($"outside stand-in: payment 127.0.0.1:{paymentPort}, remoteme 127.0.0.1:{remotemePort}, ipinfo 127.0.0.1:{ipinfoPort}");
app.Run();

static class J { public static string Json(object o) => JsonSerializer.Serialize(o); }

/// <summary>Card payment (nfcpay vending API): register, login, charge. Declines every charge unless a test approved.</summary>
sealed class Payment
{
    readonly ConcurrentDictionary<string, string> devices = new();   // deviceToken -> serial
    readonly ConcurrentDictionary<string, string> auths = new();     // authToken -> deviceToken
    readonly ConcurrentQueue<JsonObject> charges = new();
    volatile bool approve, down;
    volatile string balance = "100";

    static string Token(string prefix, string seed) =>
        prefix + Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(seed)))[..24].ToLowerInvariant();

    public async Task<(int, string, string)> Handle(HttpRequest req)
    {
        var path = req.Path.Value ?? "";
        if (path == "/_stand-in/approve" && req.Method == "POST")
        {
            approve = !string.Equals(req.Query["on"], "false", StringComparison.OrdinalIgnoreCase);
            if (!string.IsNullOrEmpty(req.Query["balance"])) balance = req.Query["balance"]!;
            return (200, "application/json", Json(new { approve, balance }));
        }
        if (path == "/_stand-in/down" && req.Method == "POST")
        {
            down = !string.Equals(req.Query["on"], "false", StringComparison.OrdinalIgnoreCase);
            return (200, "application/json", Json(new { down }));
        }
        if (down) return (503, "text/plain", "");
        if (path == "/_stand-in/charges" && req.Method == "GET")
            return (200, "application/json", new JsonArray(charges.Select(c => (JsonNode)c.DeepClone()).ToArray()).ToJsonString());
        if (req.Method != "POST") return (404, "application/json", Json(new { success = false, message = "not found" }));

        JsonObject body;
        try { body = JsonNode.Parse(await new StreamReader(req.Body).ReadToEndAsync()) as JsonObject ?? new(); }
        catch (JsonException) { return (400, "application/json", Json(new { success = false, message = "bad json" })); }
        string Field(string name) => body[name]?.ToString() ?? "";
        string devToken = req.Headers["deviceToken"].ToString(), authToken = req.Headers["authToken"].ToString();

        switch (path.TrimEnd('/'))
        {
            case "/api/v1/vending/register":
                var serial = Field("serial");
                if (serial == "") return (200, "application/json", Json(new { success = false, message = "serial required" }));
                var dt = Token("dev-", serial);
                devices[dt] = serial;
                return (200, "application/json", Json(new { success = true, data = new { deviceToken = dt, serial } }));
            case "/api/v1/vending/login":
                if (!devices.ContainsKey(devToken))
                    return (200, "application/json", Json(new { success = false, message = "unknown device token" }));
                var at = Token("auth-", devToken + "|" + Field("userName"));
                auths[at] = devToken;
                return (200, "application/json", Json(new { success = true, data = new { authToken = at } }));
            case "/api/v1/vending/charge":
                body["deviceTokenHeader"] = devToken; body["authTokenHeader"] = authToken;
                bool known = auths.TryGetValue(authToken, out var owner) && owner == devToken;
                bool ok = known && approve;
                body["approved"] = ok;
                charges.Enqueue(body);
                if (!known) return (200, "application/json", Json(new { responseCode = "401", responseStr = "INVALID TOKEN" }));
                if (!ok) return (200, "application/json", Json(new { responseCode = "05", responseStr = "DECLINED" }));
                var str = Field("requestType") == "PRE-AUTH" ? balance : "APPROVED";
                return (200, "application/json", Json(new { responseCode = "1", responseStr = str }));
        }
        return (404, "application/json", Json(new { success = false, message = "not found" }));
    }
}

/// <summary>Remote variable (RemoteMe REST): GET /api/[~]token/rest/v1/variable/set/variableValue/NAME/TEXT/VALUE/ keeps the value.</summary>
sealed class RemoteMe
{
    readonly ConcurrentDictionary<string, string> vars = new();
    const string Marker = "/rest/v1/variable/set/variableValue/";

    public (int, string, string) Handle(HttpRequest req)
    {
        var path = req.Path.Value ?? "";
        if (path.StartsWith("/_stand-in/variable/") && req.Method == "GET")
        {
            var name = path["/_stand-in/variable/".Length..];
            return vars.TryGetValue(name, out var v) ? (200, "text/plain", v) : (404, "text/plain", "");
        }

        int m = path.IndexOf(Marker, StringComparison.Ordinal);
        if (!path.StartsWith("/api/") || m < 0) return (404, "text/plain", "");
        var rest = path[(m + Marker.Length)..];                     // NAME/TEXT/VALUE/
        int t = rest.IndexOf("/TEXT/", StringComparison.Ordinal);
        if (t <= 0) return (400, "text/plain", "");
        var varName = rest[..t];
        var value = rest[(t + "/TEXT/".Length)..];
        if (value.EndsWith('/')) value = value[..^1];
        vars[varName] = value;
        // 204: the callers neither read nor close this response; under Mono only a no-body status frees
        // the connection (2 per host by default), else the third set in a process times out.
        return (204, "text/plain", "");
    }
}

/// <summary>IP location (ipinfo.io): GET /IP/json answers {"ip":..,"loc":"lat,lng",..} from a small table.</summary>
sealed class IpInfo
{
    record Entry(string City, string Region, string Country, string Loc, string Org);
    static readonly Entry Default = new("Ankara", "Ankara", "TR", "39.9334,32.8597", "AS0 Stand-in");
    static readonly Dictionary<string, Entry> table = new()
    {
        ["127.0.0.1"] = new("Istanbul", "Istanbul", "TR", "41.0082,28.9784", "AS0 Stand-in Loopback"),
        ["::1"] = new("Istanbul", "Istanbul", "TR", "41.0082,28.9784", "AS0 Stand-in Loopback"),
    };

    public (int, string, string) Handle(HttpRequest req)
    {
        var path = req.Path.Value ?? "";
        var parts = path.Trim('/').Split('/');
        if (req.Method != "GET" || parts.Length != 2 || parts[1] != "json" || parts[0] == "")
            return (404, "application/json", Json(new { status = 404, error = new { title = "Wrong ip", message = "Please provide a valid IP address" } }));
        var ip = parts[0];
        var e = table.TryGetValue(ip, out var hit) ? hit : Default;
        return (200, "application/json", JsonSerializer.Serialize(new
        {
            ip, city = e.City, region = e.Region, country = e.Country, loc = e.Loc, org = e.Org,
        }, new JsonSerializerOptions { WriteIndented = true }));
    }
}
