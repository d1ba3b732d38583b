using System.Runtime.Loader;
using System.Reflection;
using Grasshopper;
using Superstructure.Contracts;

namespace Superstructure.Grasshopper;

/// <summary>
///     Loads Superstructure.Core on request, from its own directory, in a
///     separate, non-collectible context.
/// </summary>
sealed class CoreLoadContext : AssemblyLoadContext
{
    /// <summary>A named context that shares the host's contracts.</summary>
    public CoreLoadContext(string corePath) : base("Superstructure.Core", isCollectible: false)
        => _resolver = new AssemblyDependencyResolver(corePath);

    /// <inheritdoc />
    protected override Assembly? Load(AssemblyName name)
    {
        // The contracts are the host's own copy: sharing it is what makes
        // the session's lists and the caller's the same types.
        if (name.Name == "Superstructure.Contracts") return null;
        // Dependencies resolve from the core's own deps file, so its versions need not match the
        // host's.
        string path = _resolver.ResolveAssemblyToPath(name);
        return path is null ? null : LoadFromAssemblyPath(path);
    }

    /// <inheritdoc />
    protected override IntPtr LoadUnmanagedDll(string unmanagedDllName)
    {
        string path = _resolver.ResolveUnmanagedDllToPath(unmanagedDllName);
        return path is null ? IntPtr.Zero : LoadUnmanagedDllFromPath(path);
    }

    readonly AssemblyDependencyResolver _resolver;
}

/// <summary>Loads Superstructure.Core from its own directory, on first use.</summary>
static class CoreLoader
{
    static ISessionFactory _factory;

    /// <summary>The session factory, loading Superstructure.Core on first call.</summary>
    /// <remarks>Lazy, so the core and its dependencies load only when first needed.</remarks>
    public static ISessionFactory Factory
    {
        get
        {
            // The lock keeps two first callers from loading the core twice into separate contexts.
            lock (Gate) return _factory ??= Load();
        }
    }

    /// <summary>The directory Superstructure.Core loads from.</summary>
    public static string CoreDirectory => Path.Combine(ShellDirectory(), "core");

    static string ShellDirectory()
    {
        string location = typeof(CoreLoader).Assembly.Location;
        // Location is empty when the assembly was loaded from bytes; the component server's record
        // of the plugin is used instead.
        if (string.IsNullOrEmpty(location))
            location = Instances.ComponentServer?.FindAssembly(SuperstructureInfo.PluginId)?.Location ?? "";
        // An unresolvable location falls back to the working directory.
        return Path.GetDirectoryName(location) is { Length: > 0 } dir ? dir : ".";
    }

    static ISessionFactory Load()
    {
        string path = Path.Combine(CoreDirectory, "Superstructure.Core.dll");
        // Fails with the expected path, rather than a bare load error from the context.
        if (!File.Exists(path))
            throw new FileNotFoundException(
                "Superstructure.Core.dll is missing beside the plugin: expected "
                + path + ". Reinstall the package.");
        // Loaded in its own load context, with its own dependencies beside it.
        CoreLoadContext context = new(path);
        // Loading through the context, not the default one, keeps the core's dependencies in that
        // context.
        Type factory = context.LoadFromAssemblyPath(path)
                                           .GetType("Superstructure.Core.SessionFactory")
                       ?? throw new TypeLoadException("Superstructure.Core has no SessionFactory");
        // The cast works only because the contracts are shared with the host; a second copy would
        // make it fail.
        return (ISessionFactory)(Activator.CreateInstance(factory)
                                 ?? throw new TypeLoadException("could not create the session factory"));
    }

    static readonly object Gate = new();
}
