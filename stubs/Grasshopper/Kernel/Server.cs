// Stands in for Grasshopper 1's loading of plug-ins (Grasshopper.Kernel): assembly information, priority loading,
// the component server that knows every object type by id and name, and its category names and icons.
using System.Drawing;
using System.Reflection;

namespace Grasshopper.Kernel;

/// <summary>What a plug-in assembly says about itself.</summary>
public abstract class GH_AssemblyInfo
{
    public virtual string Name => "";
    public virtual Bitmap Icon => null!;
    public virtual string Description => "";
    public virtual Guid Id => Guid.Empty;
    public virtual string AuthorName => "";
    public virtual string AuthorContact => "";
    public virtual string Version => "";

    /// <summary>The file the assembly was loaded from.</summary>
    public string Location { get; internal set; } = "";
}

/// <summary>Run before any object of a plug-in assembly is made.</summary>
public abstract class GH_AssemblyPriority
{
    public abstract GH_LoadingInstruction PriorityLoad();
}

/// <summary>One object type the server can make.</summary>
public interface IGH_ObjectProxy
{
    Guid Guid { get; }
    IGH_InstanceDescription Desc { get; }
    GH_Exposure Exposure { get; }
    Type Type { get; }
    IGH_DocumentObject CreateInstance();
}

sealed class GH_ObjectProxy(Type type, IGH_DocumentObject sample) : IGH_ObjectProxy
{
    public Guid Guid { get; } = sample.ComponentGuid;
    public IGH_InstanceDescription Desc { get; } = new GH_InstanceDescription(sample);
    public GH_Exposure Exposure { get; } = sample.Exposure;
    public Type Type { get; } = type;
    public IGH_DocumentObject CreateInstance() => (IGH_DocumentObject)Activator.CreateInstance(Type)!;
}

/// <summary>Every loaded assembly and object type, and the names and icons of categories.</summary>
public sealed class GH_ComponentServer
{
    readonly List<GH_AssemblyInfo> _assemblies = new();
    readonly List<IGH_ObjectProxy> _proxies = new();
    readonly Dictionary<string, Bitmap> _icons = new();
    readonly Dictionary<string, char> _symbols = new();
    readonly Dictionary<string, string> _shortNames = new();

    internal GH_ComponentServer() => Register(typeof(GH_ComponentServer).Assembly);

    public void AddCategoryIcon(string category, Bitmap icon) => _icons[category] = icon;
    public void AddCategorySymbolName(string category, char symbol) => _symbols[category] = symbol;
    public void AddCategoryShortName(string category, string shortName) => _shortNames[category] = shortName;
    public char GetCategorySymbolName(string category) => _symbols.GetValueOrDefault(category);
    public string GetCategoryShortName(string category) => _shortNames.GetValueOrDefault(category) ?? category;

    public GH_AssemblyInfo FindAssembly(Guid id) => _assemblies.FirstOrDefault(a => a.Id == id)!;

    public IGH_ObjectProxy FindObjectByName(string name, bool searchName, bool searchNickName) =>
        _proxies.FirstOrDefault(p => searchName && string.Equals(p.Desc.Name, name, StringComparison.OrdinalIgnoreCase))
        ?? _proxies.FirstOrDefault(p => searchNickName && string.Equals(p.Desc.NickName, name, StringComparison.OrdinalIgnoreCase))!;

    public IGH_ObjectProxy FindObjectProxy(Guid id) => _proxies.FirstOrDefault(p => p.Guid == id)!;

    public IGH_DocumentObject EmitObject(Guid id) => FindObjectProxy(id)?.CreateInstance()!;

    /// <summary>
    /// Loads a plug-in as the host does: its assembly information, then every priority class, then, unless one
    /// of them says to abort, every object type with a parameterless constructor.
    /// </summary>
    public GH_LoadingInstruction LoadAssembly(Assembly assembly)
    {
        var info = Concrete<GH_AssemblyInfo>(assembly).Select(t => (GH_AssemblyInfo)Activator.CreateInstance(t)!).FirstOrDefault();
        if (info is not null)
        {
            info.Location = assembly.Location;
            _assemblies.Add(info);
        }
        foreach (var type in Concrete<GH_AssemblyPriority>(assembly))
            if (((GH_AssemblyPriority)Activator.CreateInstance(type)!).PriorityLoad() == GH_LoadingInstruction.Abort)
                return GH_LoadingInstruction.Abort;
        Register(assembly);
        return GH_LoadingInstruction.Continue;
    }

    void Register(Assembly assembly)
    {
        foreach (var type in Concrete<IGH_DocumentObject>(assembly))
        {
            if (!type.IsPublic || type.GetConstructor(Type.EmptyTypes) is null) continue;
            IGH_DocumentObject sample;
            try { sample = (IGH_DocumentObject)Activator.CreateInstance(type)!; }
            catch (TargetInvocationException) { continue; }
            if (_proxies.All(p => p.Guid != sample.ComponentGuid)) _proxies.Add(new GH_ObjectProxy(type, sample));
        }
    }

    static IEnumerable<Type> Concrete<T>(Assembly assembly) =>
        assembly.GetTypes().Where(t => typeof(T).IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface && !t.ContainsGenericParameters);
}
