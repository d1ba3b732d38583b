// Stands in for the Superstructure app's command line: the arguments the Core's AppHandle starts it with
// (--headless --grasshopper=<ns> --rhino-pid=<pid> [--gh-file=<path>]), where its port file goes, and
// the folder standing for its model server's shared area.
namespace Superstructure.App;

public sealed record LaunchOptions(Guid? Namespace, int? RhinoPid, string GhFile)
{
    public static LaunchOptions Parse(IEnumerable<string> args)
    {
        Guid? ns = null; int? rhino = null; var gh = "";
        foreach (var a in args)
        {
            // --headless asks for no window; this app never has one.
            if (a.StartsWith("--grasshopper=", StringComparison.Ordinal) && Guid.TryParse(a["--grasshopper=".Length..], out var g)) ns = g;
            else if (a.StartsWith("--rhino-pid=", StringComparison.Ordinal) && int.TryParse(a["--rhino-pid=".Length..], out var p)) rhino = p;
            else if (a.StartsWith("--gh-file=", StringComparison.Ordinal)) gh = a["--gh-file=".Length..];
        }
        return new LaunchOptions(ns, rhino, gh);
    }

    /// <summary>The config folder as the Core's UserConfigFolder finds it.</summary>
    public static string ConfigDir
    {
        get
        {
            if (OperatingSystem.IsWindows())
            {
                var appData = Environment.GetEnvironmentVariable("APPDATA");
                if (string.IsNullOrEmpty(appData)) appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                return Path.Combine(appData, "Superstructure");
            }
            var xdg = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            if (!string.IsNullOrEmpty(xdg)) return Path.Combine(xdg, "superstructure");
            return Path.Combine(Environment.GetEnvironmentVariable("HOME") ?? "", ".config", "superstructure");
        }
    }

    /// <summary>The folder of .ssm files standing for the model server's shared area (BELNOTO_SERVER_MODELS,
    /// inherited from the process that starts the app); null when unset, and then no server is reached.</summary>
    public static string? ServerModels =>
        Environment.GetEnvironmentVariable("BELNOTO_SERVER_MODELS") is { Length: > 0 } folder ? folder : null;

    /// <summary>A document's app writes grasshopper/&lt;ns&gt;.json; one started by hand writes loopback.json.</summary>
    public string PortFile => Namespace is { } g
        ? Path.Combine(ConfigDir, "grasshopper", g.ToString("D") + ".json")
        : Path.Combine(ConfigDir, "loopback.json");
}
