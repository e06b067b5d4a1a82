// SQL Server stand-in for this project's tests and runs: the entry point. Listens for TDS on 127.0.0.1
// only and serves each client connection on its own thread, with its own Session (see Tds.cs).
// Settings, from arguments or else the environment:
//   --port N        SQLSERVER_PORT     default 1433
//   --data DIR      SQLSERVER_DATA     default ./data (one SQLite file per database name)
//   --schema FILE   SQLSERVER_SCHEMA   default <repo>/src/App_Data/schema.sql (creates a new database)
using System.Net;
using System.Net.Sockets;
using SqlServerStandIn;

string? Setting(string flag, string variable)
{
    int i = Array.IndexOf(args, flag);
    return i >= 0 && i + 1 < args.Length ? args[i + 1] : Environment.GetEnvironmentVariable(variable);
}

// The repository is the nearest folder above the working folder or the program that holds src/App_Data.
string DefaultSchema()
{
    const string relative = "src/App_Data/schema.sql";
    foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
        for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
            if (File.Exists(Path.Combine(dir.FullName, relative))) return Path.Combine(dir.FullName, relative);
    return Path.GetFullPath(relative);
}

int port = int.Parse(Setting("--port", "SQLSERVER_PORT") ?? "1433");
string dataFolder = Path.GetFullPath(Setting("--data", "SQLSERVER_DATA") ?? "data");
string schemaPath = Path.GetFullPath(Setting("--schema", "SQLSERVER_SCHEMA") ?? DefaultSchema());
Directory.CreateDirectory(dataFolder);

var listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine($"SQL Server stand-in listening on 127.0.0.1:{port} (data {dataFolder}, schema {schemaPath})");
while (true)
{
    var client = listener.AcceptTcpClient();
    client.NoDelay = true;
    new Thread(() =>
    {
        try
        {
            using (client)
            using (var connection = new TdsConnection(client.GetStream(), dataFolder, schemaPath))
                connection.Run();
        }
        catch (Exception e) { Console.Error.WriteLine($"[sqlserver] connection failed: {e}"); }
    }) { IsBackground = true }.Start();
}
