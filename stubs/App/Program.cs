// Stands in for the Superstructure analysis app's start-up: it listens for the Core's loopback gRPC
// on 127.0.0.1, writes the port file the Core reads, and removes it when it exits.
using System.Diagnostics;
using System.Security.Cryptography;
using System.Text.Json;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Superstructure.App;

var options = LaunchOptions.Parse(args);
var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(32)).ToLowerInvariant();

var builder = WebApplication.CreateBuilder();
builder.Logging.ClearProviders();
builder.WebHost.ConfigureKestrel(k =>
{
    // Loopback only, on a port the system chooses; HTTP/2 without TLS, as the Core dials it.
    k.Listen(System.Net.IPAddress.Loopback, 0, l => l.Protocols = HttpProtocols.Http2);
    k.Limits.MaxRequestBodySize = null;
});
builder.Services.AddGrpc(o =>
{
    o.MaxReceiveMessageSize = 64 * 1024 * 1024;
    o.MaxSendMessageSize = 64 * 1024 * 1024;
});
builder.Services.AddSingleton(new AppState(token, options, Tables.Load(Path.Combine(AppContext.BaseDirectory, "tables.json"))));

var app = builder.Build();
app.MapGrpcService<LoopbackServer>();
await app.StartAsync();

var address = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First();
var port = new Uri(address).Port;
var portFile = options.PortFile;
Directory.CreateDirectory(Path.GetDirectoryName(portFile)!);
var content = new Dictionary<string, object>
{
    ["pid"] = Environment.ProcessId,
    ["port"] = port,
    ["token"] = token,
    ["revision"] = AppState.LoopbackRevision,
};
// The program to start again: the apphost beside this assembly when run through `dotnet`.
var exe = Environment.ProcessPath ?? "";
if (Path.GetFileNameWithoutExtension(exe) == "dotnet")
    exe = Path.Combine(AppContext.BaseDirectory, "Superstructure.App" + (OperatingSystem.IsWindows() ? ".exe" : ""));
if (File.Exists(exe)) content["exe"] = exe;
if (options.RhinoPid is { } rp) content["rhino_pid"] = rp;
if (options.Namespace != null) content["gh_file"] = options.GhFile;
// Written to a side file and moved, so the Core never reads half a file.
File.WriteAllText(portFile + ".tmp", JsonSerializer.Serialize(content));
File.Move(portFile + ".tmp", portFile, true);
Console.WriteLine($"Superstructure stand-in app listening on 127.0.0.1:{port}; port file {portFile}");

// Ctrl+C and SIGTERM stop the host; the loop below then ends and the port file goes.
using var stop = CancellationTokenSource.CreateLinkedTokenSource(app.Lifetime.ApplicationStopping);
AppDomain.CurrentDomain.ProcessExit += (_, _) => RemovePortFile(portFile);
try
{
    // A document's app lives as long as the Rhino that started it.
    while (!stop.IsCancellationRequested)
    {
        if (options.RhinoPid is { } pid && !Alive(pid)) break;
        await Task.Delay(500, stop.Token);
    }
}
catch (OperationCanceledException) { }
finally
{
    RemovePortFile(portFile);
    await app.StopAsync(TimeSpan.FromSeconds(2));
}

static void RemovePortFile(string portFile)
{
    try
    {
        // Only this process's own file is removed; a newer app may have written its own since.
        if (File.Exists(portFile) && JsonDocument.Parse(File.ReadAllText(portFile)).RootElement
                .GetProperty("pid").GetInt32() == Environment.ProcessId)
            File.Delete(portFile);
    }
    catch (Exception) { }
}

static bool Alive(int pid)
{
    try { return !Process.GetProcessById(pid).HasExited; }
    catch (ArgumentException) { return false; }
    catch (InvalidOperationException) { return false; }
}
