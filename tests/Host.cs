using System.Net;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Tests;

/// <summary>The running web host, called as the machines and apps call it: form posts to /class.asmx/method.</summary>
public static class Host
{
    public static readonly string Url = Environment.GetEnvironmentVariable("HTTP_URL") ?? "http://127.0.0.1:8080";
    public static readonly string Src = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../src"));
    static readonly HttpClient Http = new() { Timeout = TimeSpan.FromMinutes(5) };

    public static async Task<(HttpStatusCode Status, string Body)> Get(string path)
    {
        using var r = await Http.GetAsync(Url + path);
        return (r.StatusCode, await r.Content.ReadAsStringAsync());
    }

    static async Task<XElement> Post(string service, string method, (string Name, string Value)[] fields)
    {
        using var body = new FormUrlEncodedContent(fields.Select(f => new KeyValuePair<string, string>(f.Name, f.Value)));
        using var r = await Http.PostAsync($"{Url}/{service}.asmx/{method}", body);
        var text = await r.Content.ReadAsStringAsync();
        Assert.True(r.IsSuccessStatusCode, $"{service}.{method}: HTTP {(int)r.StatusCode}\n{text}");
        return text.Length == 0 ? new XElement("void") : XDocument.Parse(text).Root!;
    }

    /// <summary>Posts form fields to a web method; returns the text of its answer (the XML element's value; "" for a void method).</summary>
    public static async Task<string> Call(string service, string method, params (string Name, string Value)[] fields) =>
        (await Post(service, method, fields)).Value;

    /// <summary>Posts form fields to a web method that answers a DataTable; returns its rows, column name to text.</summary>
    public static async Task<List<Dictionary<string, string>>> Table(string service, string method, params (string Name, string Value)[] fields)
    {
        var diffgram = (await Post(service, method, fields)).Elements().FirstOrDefault(e => e.Name.LocalName == "diffgram");
        return (diffgram?.Elements().FirstOrDefault()?.Elements() ?? [])
            .Select(row => row.Elements().ToDictionary(c => System.Xml.XmlConvert.DecodeName(c.Name.LocalName), c => c.Value))
            .ToList();
    }

    /// <summary>The web methods that src/ declares for each WebService class, partial classes joined.</summary>
    public static Dictionary<string, HashSet<string>> WebMethods()
    {
        var all = new Dictionary<string, HashSet<string>>();
        foreach (var file in Directory.GetFiles(Src, "*.cs"))
        {
            HashSet<string>? current = null;
            var lines = File.ReadAllLines(file);
            for (int i = 0; i < lines.Length; i++)
            {
                var c = Regex.Match(lines[i], @"public (?:partial )?class (\w+)\s*:\s*(?:System\.Web\.Services\.)?WebService\b");
                if (c.Success && !all.TryGetValue(c.Groups[1].Value, out current))
                    all[c.Groups[1].Value] = current = new();
                if (current == null || !lines[i].Contains("[WebMethod")) continue;
                var sig = string.Join(" ", lines.Skip(i + 1).Where(l => l.Trim().Length > 0 && !l.Trim().StartsWith("//")).Take(2));
                current.Add(Regex.Match(sig, @"(\w+)\s*\(").Groups[1].Value);
            }
        }
        return all;
    }
}
