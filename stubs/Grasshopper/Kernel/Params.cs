// Stands in for Grasshopper 1's parameters (Grasshopper.Kernel): wires between parameters, the collection of
// data from sources with the casts a parameter applies, and the persistent data of parameters nothing feeds.
using System.Collections;
using System.Windows.Forms;
using GH_IO.Serialization;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel;

public interface IGH_Param : IGH_ActiveObject
{
    GH_ParamAccess Access { get; set; }
    bool Optional { get; set; }
    GH_ParamKind Kind { get; }
    Type Type { get; }
    string TypeName { get; }
    IList<IGH_Param> Sources { get; }
    int SourceCount { get; }
    IList<IGH_Param> Recipients { get; }
    void AddSource(IGH_Param source);
    void AddSource(IGH_Param source, int index);
    void RemoveSource(IGH_Param source);
    void RemoveAllSources();
    IGH_Structure VolatileData { get; }
    GH_DataMapping DataMapping { get; set; }
    bool Simplify { get; set; }
    bool Reverse { get; set; }
    void ClearData();
    /// <summary>Takes in the data of the sources, or the persistent data when nothing is wired.</summary>
    void CollectData();
    /// <summary>Sets one item of volatile data, cast to the parameter's type.</summary>
    void AddVolatileData(GH_Path path, int index, object data);
}

/// <summary>A parameter carrying goo of type T, on a component or floating in a document.</summary>
public abstract class GH_Param<T> : GH_ActiveObject, IGH_Param, IGH_Branches, IGH_PendingSources where T : class, IGH_Goo
{
    protected GH_Structure<T> m_data = new();
    readonly List<IGH_Param> _sources = new();
    readonly List<IGH_Param> _recipients = new();

    protected GH_Param(GH_InstanceDescription tag) : base(tag) { }
    protected GH_Param(GH_InstanceDescription tag, GH_ParamAccess access) : base(tag) { Access = access; }
    protected GH_Param(IGH_InstanceDescription tag, GH_ParamAccess access) : base(tag) { Access = access; }

    public virtual GH_ParamAccess Access { get; set; }
    public bool Optional { get; set; }

    public virtual GH_ParamKind Kind => Holder is IGH_Component c
        ? c.Params.Input.Contains(this) ? GH_ParamKind.input : GH_ParamKind.output
        : GH_ParamKind.floating;

    public Type Type => typeof(T);
    public virtual string TypeName => InstantiateT()?.TypeName ?? typeof(T).Name;

    public virtual IList<IGH_Param> Sources => _sources;
    public virtual int SourceCount => _sources.Count;
    public IList<IGH_Param> Recipients => _recipients;

    public virtual void AddSource(IGH_Param source) => AddSource(source, _sources.Count);

    public virtual void AddSource(IGH_Param source, int index)
    {
        if (source is null || _sources.Contains(source)) return;
        _sources.Insert(Math.Clamp(index, 0, _sources.Count), source);
        source.Recipients.Add(this);
        OnObjectChanged(GH_ObjectEventType.Sources);
        ExpireSolution(false);
    }

    public void RemoveSource(IGH_Param source)
    {
        if (!_sources.Remove(source)) return;
        source.Recipients.Remove(this);
        OnObjectChanged(GH_ObjectEventType.Sources);
        ExpireSolution(false);
    }

    public void RemoveAllSources()
    {
        foreach (var source in _sources.ToList()) RemoveSource(source);
    }

    public IGH_Structure VolatileData => m_data;
    public GH_DataMapping DataMapping { get; set; }
    public bool Simplify { get; set; }
    public bool Reverse { get; set; }

    public virtual void ClearData()
    {
        m_data.Clear();
        ClearRuntimeMessages();
    }

    /// <summary>A fresh empty goo of the parameter's type, or null when the type cannot be made.</summary>
    protected virtual T InstantiateT() =>
        typeof(T).IsAbstract || typeof(T).IsInterface || typeof(T).GetConstructor(Type.EmptyTypes) is null
            ? null! : (T)Activator.CreateInstance(typeof(T))!;

    /// <summary>A cast the parameter prefers over the type's own; null leaves it to the type.</summary>
    protected virtual T PreferredCast(object data) => null!;

    protected virtual void OnVolatileDataCollected() { }

    /// <summary>
    /// An item of data as a T: kept when it already is one, else the parameter's preferred cast, else a new T
    /// cast from it, else what the item casts itself to. A failure is a conversion error and a null item.
    /// </summary>
    internal T Cast(object data)
    {
        if (data is null) return null!;
        if (data is T same) return same;
        var goo = data as IGH_Goo ?? GH_Convert.ToGoo(data);
        if (goo is T wrapped) return wrapped;
        foreach (var candidate in data is IGH_Goo ? new[] { data } : new[] { data, goo })
        {
            if (PreferredCast(candidate) is { } preferred) return preferred;
            var instance = InstantiateT();
            if (instance is not null && instance.CastFrom(candidate)) return instance;
        }
        T cast = null!;
        if (goo is not null && goo.CastTo(ref cast) && cast is not null) return cast;
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
            $"Data conversion failed from {goo?.TypeName ?? data.GetType().Name} to {TypeName}");
        return null!;
    }

    public void AddVolatileData(GH_Path path, int index, object data) => m_data.Append(Cast(data), path);

    void IGH_Branches.EnsureBranch(GH_Path path) => m_data.EnsurePath(path);

    public virtual void CollectData()
    {
        m_data.Clear();
        ClearRuntimeMessages();
        if (_sources.Count > 0)
            foreach (var source in _sources)
            {
                var data = source.VolatileData;
                for (int b = 0; b < data.PathCount; b++)
                {
                    var path = data.get_Path(b);
                    var branch = m_data.EnsurePath(path);
                    foreach (var item in data.get_Branch(b))
                        branch.Add(Cast(item!));
                }
            }
        else CollectPersistentData();
        Map();
        OnVolatileDataCollected();
    }

    internal virtual void CollectPersistentData() { }

    // Flatten, graft and reverse, as the parameter is set to.
    void Map()
    {
        if (DataMapping == GH_DataMapping.None && !Reverse) return;
        var all = new List<(GH_Path Path, List<T> Items)>();
        for (int b = 0; b < m_data.PathCount; b++) all.Add((m_data.get_Path(b), m_data.get_Branch(b).ToList()));
        m_data.Clear();
        if (DataMapping == GH_DataMapping.Flatten)
            all = [(new GH_Path(0), all.SelectMany(a => a.Items).ToList())];
        foreach (var (path, items) in all)
        {
            if (Reverse) items.Reverse();
            if (DataMapping == GH_DataMapping.Graft)
                for (int i = 0; i < items.Count; i++) m_data.Append(items[i], path.AppendElement(i));
            else m_data.AppendRange(items, path);
        }
    }

    // A floating parameter solves by collecting; a component's parameters are run by their component.
    internal override void Solve()
    {
        if (Holder is null) CollectData();
        Expired = false;
    }

    internal override IEnumerable<GH_ActiveObject> Upstream() =>
        _sources.Select(s => (s as GH_DocumentObject)?.Holder as GH_ActiveObject ?? s as GH_ActiveObject).OfType<GH_ActiveObject>();

    internal override IEnumerable<GH_ActiveObject> Downstream()
    {
        foreach (var r in _recipients)
            if ((r as GH_DocumentObject)?.Holder is GH_ActiveObject holder) yield return holder;
            else if (r is GH_ActiveObject a) yield return a;
    }

    public override void ExpireSolution(bool recompute)
    {
        if (Holder is GH_ActiveObject holder) holder.ExpireSolution(recompute);
        else base.ExpireSolution(recompute);
    }

    public override bool Write(GH_IWriter writer)
    {
        base.Write(writer);
        writer.SetInt32("Access", (int)Access);
        writer.SetInt32("SourceCount", _sources.Count);
        for (int i = 0; i < _sources.Count; i++) writer.SetGuid("Source", i, _sources[i].InstanceGuid);
        return true;
    }

    public override bool Read(GH_IReader reader)
    {
        base.Read(reader);
        if (reader.ItemExists("Access")) Access = (GH_ParamAccess)reader.GetInt32("Access");
        _pending.Clear();
        if (reader.ItemExists("SourceCount"))
            for (int i = 0; i < reader.GetInt32("SourceCount"); i++) _pending.Add(reader.GetGuid("Source", i));
        return true;
    }

    /// <summary>The sources a read named, wired once every object of the document is back.</summary>
    readonly List<Guid> _pending = new();
    List<Guid> IGH_PendingSources.PendingSources => _pending;
}

/// <summary>A parameter that keeps data of its own, used when nothing is wired in.</summary>
public abstract class GH_PersistentParam<T> : GH_Param<T>, IGH_PersistentData where T : class, IGH_Goo
{
    void IGH_PersistentData.SetPersistent(object value) => SetPersistentData(value);

    protected GH_PersistentParam(GH_InstanceDescription tag) : base(tag) { }
    protected GH_PersistentParam(GH_InstanceDescription tag, GH_ParamAccess access) : base(tag, access) { }

    public GH_Structure<T> PersistentData { get; } = new();

    /// <summary>Replaces the persistent data with the values given, each cast to T.</summary>
    public void SetPersistentData(params object[] values)
    {
        PersistentData.Clear();
        foreach (var value in values)
            if (Cast(value) is { } goo) PersistentData.Append(goo, new GH_Path(0));
    }

    internal override void CollectPersistentData()
    {
        for (int b = 0; b < PersistentData.PathCount; b++)
            m_data.AppendRange(PersistentData.get_Branch(b).Select(g => (T)g?.Duplicate()!), PersistentData.get_Path(b));
    }

    protected virtual GH_GetterResult Prompt_Singular(ref T value) => GH_GetterResult.cancel;
    protected virtual GH_GetterResult Prompt_Plural(ref List<T> values) => GH_GetterResult.cancel;
    protected virtual ToolStripMenuItem Menu_CustomSingleValueItem() => null!;
    protected virtual ToolStripMenuItem Menu_CustomMultiValueItem() => null!;

    /// <summary>The menu's "set one" and "set many" items, which prompt for values.</summary>
    public override void AppendAdditionalMenuItems(ToolStripDropDown menu)
    {
        base.AppendAdditionalMenuItems(menu);
        menu.Items.Add(Menu_CustomSingleValueItem() ?? new ToolStripMenuItem("Set one " + TypeName, null, (_, _) => PromptOne()));
        menu.Items.Add(Menu_CustomMultiValueItem() ?? new ToolStripMenuItem("Set multiple " + TypeName, null, (_, _) => PromptMany()));
    }

    void PromptOne()
    {
        T value = null!;
        if (Prompt_Singular(ref value) != GH_GetterResult.success) return;
        SetPersistentData(value);
        ExpireSolution(true);
    }

    void PromptMany()
    {
        var values = new List<T>();
        if (Prompt_Plural(ref values) != GH_GetterResult.success) return;
        SetPersistentData(values.Cast<object>().ToArray());
        ExpireSolution(true);
    }

    public override bool Write(GH_IWriter writer)
    {
        base.Write(writer);
        var data = writer.CreateChunk("PersistentData");
        data.SetInt32("Count", PersistentData.PathCount);
        for (int b = 0; b < PersistentData.PathCount; b++)
        {
            var branch = data.CreateChunk("Branch", b);
            branch.SetString("Path", string.Join(";", PersistentData.get_Path(b).Indices));
            var items = PersistentData.get_Branch(b);
            branch.SetInt32("Count", items.Count);
            for (int i = 0; i < items.Count; i++)
            {
                var item = branch.CreateChunk("Item", i);
                item.SetBoolean("Null", items[i] is null);
                // The goo's own type, so a parameter of any goo makes the same type again on reading.
                if (items[i] is not null) item.SetString("Type", items[i].GetType().AssemblyQualifiedName!);
                items[i]?.Write(item);
            }
        }
        return true;
    }

    public override bool Read(GH_IReader reader)
    {
        base.Read(reader);
        if (reader.FindChunk("PersistentData") is not { } data) return true;
        PersistentData.Clear();
        for (int b = 0; b < data.GetInt32("Count"); b++)
        {
            var branch = data.FindChunk("Branch", b);
            var path = new GH_Path(branch.GetString("Path").Split(';').Select(int.Parse).ToArray());
            var items = PersistentData.EnsurePath(path);
            for (int i = 0; i < branch.GetInt32("Count"); i++)
            {
                var chunk = branch.FindChunk("Item", i);
                if (chunk.GetBoolean("Null")) { items.Add(null!); continue; }
                var goo = chunk.ItemExists("Type") && Type.GetType(chunk.GetString("Type")) is { } type
                    ? Activator.CreateInstance(type) as T : InstantiateT();
                if (goo is not null && goo.Read(chunk)) items.Add(goo);
            }
        }
        return true;
    }
}

/// <summary>A persistent parameter of geometry.</summary>
public abstract class GH_PersistentGeometryParam<T> : GH_PersistentParam<T> where T : class, IGH_GeometricGoo
{
    protected GH_PersistentGeometryParam(GH_InstanceDescription tag) : base(tag) { }
    protected GH_PersistentGeometryParam(GH_InstanceDescription tag, GH_ParamAccess access) : base(tag, access) { }
}

/// <summary>The sources a read parameter named, wired once the whole document is back.</summary>
internal interface IGH_PendingSources
{
    List<Guid> PendingSources { get; }
}
