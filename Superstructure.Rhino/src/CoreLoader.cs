namespace Superstructure.Rhino;

using System.Reflection;
using System.Runtime.Loader;
using Superstructure.Contracts;

/// <summary>Loads the Core in its own isolating <see cref="AssemblyLoadContext"/>, next to the
/// plugin. The plugin's own load context is the default one, where the Rhino SDK is loaded –
/// so anything Core needs can never collide with a different version Rhino loaded first. Only the
/// contracts cross the boundary, and only one copy of them exists: the child context refuses to
/// load them itself.</summary>
public static class CoreLoader
{
    /// <summary>
    /// The lock makes concurrent first calls to Factory create only one context and one factory.
    /// </summary>
    private static readonly object Gate = new();
    private static ISessionFactory? _factory;

    /// <summary>The core session factory singleton, creating the context on first use.</summary>
    public static ISessionFactory Factory { get { lock (Gate) { return _factory ??= Load(); } } }

    /// <summary>The directory Core is shipped in (the <c>core</c> folder next to the plugin).</summary>
    public static string CoreDirectory =>
        Path.Combine(PluginDirectory(), "core");

    /// <summary>
    /// An empty location falls back to the current directory, so CoreDirectory becomes a relative
    /// "core" path.
    /// </summary>
    private static string PluginDirectory() =>
        Path.GetDirectoryName(typeof(CoreLoader).Assembly.Location) is { Length: > 0 } dir ? dir : ".";

    /// <summary>
    /// Called under Gate at most once after it succeeds; a throw leaves _factory null, so the next
    /// access retries.
    /// </summary>
    private static ISessionFactory Load()
    {
        var path = Path.Combine(CoreDirectory, "Superstructure.Core.dll");
        if (!File.Exists(path))
            throw new FileNotFoundException(
                $"Superstructure.Core.dll is missing beside the plugin: expected {path}. Reinstall the package.");

        // The resolver is built over Core's own path, so its dependency manifest drives resolution
        // of Core's dependencies.
        var context = new CoreLoadContext(path);
        var assembly = context.LoadFromAssemblyPath(path);
        var type = assembly.GetType("Superstructure.Core.SessionFactory")
                   ?? throw new TypeLoadException("Superstructure.Core has no SessionFactory");
        // The cast succeeds only because both contexts share the one contracts assembly.
        return (ISessionFactory)(Activator.CreateInstance(type)
                                 ?? throw new TypeLoadException("could not create the session factory"));
        // never unloaded: the context is not collectible
    }
}
