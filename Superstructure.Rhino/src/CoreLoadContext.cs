namespace Superstructure.Rhino;

using System.Reflection;
using System.Runtime.Loader;

/// <summary>A child load context over <c>Superstructure.Core.dll</c> and the native code beside
/// it. It resolves Core's own dependencies through Core's dependency manifest, but never loads the
/// contracts itself: those come from the default context, so only one copy of the contract
/// assembly exists.</summary>
internal sealed class CoreLoadContext(string corePath) : AssemblyLoadContext("Superstructure.Core", isCollectible: false)
{
    private readonly AssemblyDependencyResolver _resolver = new(corePath);

    /// <summary>
    /// Returning null here defers the contracts to the default context, so Core and the plugin see
    /// the same contract types and the cast to ISessionFactory works.
    /// </summary>
    protected override Assembly? Load(AssemblyName name)
    {
        if (name.Name == "Superstructure.Contracts") return null; // ONE contracts copy, full stop
        // Anything Core's dependency manifest cannot resolve also falls back to the default
        // context.
        var path = _resolver.ResolveAssemblyToPath(name);
        return path is null ? null : LoadFromAssemblyPath(path);
    }

    /// <summary>
    /// Returning zero lets the runtime fall back to its default native probing.
    /// </summary>
    protected override nint LoadUnmanagedDll(string unmanagedDllName) =>
        _resolver.ResolveUnmanagedDllToPath(unmanagedDllName) is { } path
            ? LoadUnmanagedDllFromPath(path)
            : nint.Zero;
}
