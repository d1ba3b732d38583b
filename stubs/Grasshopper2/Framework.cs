// Stand-in for Grasshopper 2's plug-in loading (Grasshopper2.Framework): the plug-in base class, and the
// servers that load a plug-in assembly as the host does: its [IoId] objects, its conversion
// repositories, then its plug-in class's OnLoaded.
using System.Reflection;
using Grasshopper2.Types.Conversion;
using Grasshopper2.UI.Icon;
using GrasshopperIO;

namespace Grasshopper2.Framework;

/// <summary>A plug-in's own class: the host makes one when it loads the assembly.</summary>
public abstract class Plugin
{
    protected Plugin() { }

    public virtual IIcon? Icon => null;
    public virtual string Author => "";
    public virtual string Contact => "";
    public virtual string Website => "";

    /// <summary>Runs once the host has loaded the plug-in's objects.</summary>
    public virtual void OnLoaded() { }
}

/// <summary>Every type the host can make by its type id.</summary>
public static class ObjectServer
{
    private static readonly Dictionary<Guid, Type> Types = [];

    static ObjectServer() => Register(typeof(ObjectServer).Assembly);

    public static IReadOnlyDictionary<Guid, Type> All
    {
        get { lock (Types) return new Dictionary<Guid, Type>(Types); }
    }

    /// <summary>Adds the assembly's public classes marked [IoId]; each needs a () and an (IReader) constructor.</summary>
    public static void Register(Assembly assembly)
    {
        lock (Types)
            foreach (var type in assembly.GetExportedTypes().Where(t => t is { IsClass: true, IsAbstract: false }))
            {
                if (IoIdAttribute.Of(type) is not { } id) continue;
                if (Types.TryGetValue(id, out var known))
                {
                    if (known == type) continue;
                    throw new InvalidOperationException($"{type.FullName} and {known.FullName} share the id {id}.");
                }
                if (type.GetConstructor(Type.EmptyTypes) is null || type.GetConstructor([typeof(IReader)]) is null)
                    throw new InvalidOperationException($"{type.FullName} needs a () and an (IReader) constructor.");
                Types[id] = type;
            }
    }

    public static Type? Find(Guid id)
    {
        lock (Types) return Types.GetValueOrDefault(id);
    }

    public static object? Create(Guid id) => Find(id) is { } t ? Activator.CreateInstance(t) : null;

    public static object? Create(Guid id, IReader reader) => Find(id) is { } t ? Activator.CreateInstance(t, reader) : null;
}

/// <summary>Loads plug-in assemblies.</summary>
public static class PluginServer
{
    private static readonly Dictionary<Assembly, Plugin> Loaded = [];

    /// <summary>Loads an assembly once: its objects and conversions are registered, then its plug-in's OnLoaded runs.</summary>
    public static Plugin Load(Assembly assembly)
    {
        lock (Loaded)
        {
            if (Loaded.TryGetValue(assembly, out var known)) return known;
            var type = assembly.GetExportedTypes().SingleOrDefault(t => typeof(Plugin).IsAssignableFrom(t) && !t.IsAbstract)
                ?? throw new InvalidOperationException($"{assembly.GetName().Name} holds no plug-in class.");
            ObjectServer.Register(assembly);
            foreach (var repository in assembly.GetExportedTypes().Where(t => typeof(ConversionRepository).IsAssignableFrom(t) && !t.IsAbstract))
                ConversionServer.Register(repository);
            var plugin = (Plugin)Activator.CreateInstance(type, true)!;
            Loaded[assembly] = plugin;
            plugin.OnLoaded();
            return plugin;
        }
    }
}
