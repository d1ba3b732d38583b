// Stands in for Grasshopper 1's documents (Grasshopper.Kernel): objects and wires, the value table, solutions
// that run expired objects upstream first and raise SolutionStart and SolutionEnd, scheduled solutions run after,
// undo records, and writing a document to and reading it from a GH_IO archive.
using System.Collections;
using System.Collections.ObjectModel;
using System.Drawing;
using GH_IO.Serialization;
using Grasshopper.Kernel.Undo;

namespace Grasshopper.Kernel;

public class GH_SolutionEventArgs(GH_Document document) : EventArgs
{
    public GH_Document Document { get; } = document;
}

public class GH_DocObjectEventArgs(GH_Document document, IList<IGH_DocumentObject> objects) : EventArgs
{
    public GH_Document Document { get; } = document;
    public ReadOnlyCollection<IGH_DocumentObject> Objects { get; } = new(objects);
}

public delegate void SolutionStartEventHandler(object sender, GH_SolutionEventArgs e);
public delegate void SolutionEndEventHandler(object sender, GH_SolutionEventArgs e);
public delegate void ObjectsAddedEventHandler(object sender, GH_DocObjectEventArgs e);

/// <summary>What owns a nested document (a cluster).</summary>
public interface IGH_DocumentOwner
{
    GH_Document OwnerDocument();
}

/// <summary>Settings by name, kept in memory.</summary>
public class GH_SettingsServer
{
    readonly Dictionary<string, string> _values = new();

    public GH_SettingsServer() { }
    public GH_SettingsServer(string name) { Name = name; }
    public string Name { get; } = "";

    public bool GetValue(string key, bool @default) =>
        _values.TryGetValue(key, out var v) && bool.TryParse(v, out var b) ? b : @default;
    public string GetValue(string key, string @default) => _values.TryGetValue(key, out var v) ? v : @default;
    public void SetValue(string key, bool value) => _values[key] = value.ToString();
    public void SetValue(string key, string value) => _values[key] = value;

    /// <summary>The number of times the settings were written out.</summary>
    public int Writes { get; private set; }
    /// <summary>
    /// In this stub the call only raises the count and nothing is saved, so values last only as
    /// long as the object. Grasshopper's settings server saves its values to a settings file.
    /// </summary>
    public void WritePersistentSettings() => Writes++;

    internal IEnumerable<KeyValuePair<string, string>> All => _values;
}

/// <summary>A definition: objects, the wires between their parameters, and solutions over them.</summary>
public class GH_Document : IGH_DocumentOwner
{
    public delegate void GH_ScheduleDelegate(GH_Document doc);

    readonly List<IGH_DocumentObject> _objects = new();
    readonly List<(int Delay, GH_ScheduleDelegate Callback)> _scheduled = new();
    bool _solving;

    public GH_Document()
    {
        UndoServer = new GH_UndoServer(this);
        UndoUtil = new GH_UndoUtil(this);
    }

    public IList<IGH_DocumentObject> Objects => _objects.AsReadOnly();
    public int ObjectCount => _objects.Count;
    public GH_SettingsServer ValueTable { get; } = new("ValueTable");
    public IGH_DocumentOwner Owner { get; set; } = null!;
    public string FilePath { get; set; } = "";
    public string DisplayName => string.IsNullOrEmpty(FilePath) ? "unnamed" : Path.GetFileNameWithoutExtension(FilePath);
    public GH_DocumentContext Context { get; private set; } = GH_DocumentContext.None;
    public GH_ProcessStep SolutionState { get; private set; } = GH_ProcessStep.PostProcess;
    public Color PreviewColourSelected { get; set; } = Color.FromArgb(0, 150, 0);
    public bool AbortRequested { get; private set; }
    public bool IsModified { get; private set; }
    public bool Enabled { get; set; } = true;
    public GH_UndoServer UndoServer { get; }
    public GH_UndoUtil UndoUtil { get; }
    public GH_Document OwnerDocument() => Owner?.OwnerDocument()!;

    /// <summary>No key is pressed in a host without a keyboard.</summary>
    public static bool IsEscapeKeyDown() => false;

    public void Modified() => IsModified = true;
    public void RequestAbortSolution() => AbortRequested = true;

    public event SolutionStartEventHandler? SolutionStart;
    public event SolutionEndEventHandler? SolutionEnd;
    public event ObjectsAddedEventHandler? ObjectsAdded;

    /// <summary>Adds an object at an index (clamped), and raises ObjectsAdded; with update, expires it.</summary>
    public bool AddObject(IGH_DocumentObject obj, bool update, int index = int.MaxValue)
    {
        if (obj is null || _objects.Contains(obj)) return false;
        if (obj is GH_DocumentObject own) own.m_document = this;
        _objects.Insert(Math.Clamp(index, 0, _objects.Count), obj);
        obj.AddedToDocument(this);
        IsModified = true;
        ObjectsAdded?.Invoke(this, new GH_DocObjectEventArgs(this, [obj]));
        if (update) obj.ExpireSolution(false);
        return true;
    }

    public bool RemoveObject(IGH_DocumentObject obj, bool update)
    {
        if (!_objects.Remove(obj)) return false;
        foreach (var param in ParamsOf(obj))
        {
            param.RemoveAllSources();
            foreach (var recipient in param.Recipients.ToList()) recipient.RemoveSource(param);
        }
        obj.RemovedFromDocument(this);
        if (obj is GH_DocumentObject own) own.m_document = null;
        IsModified = true;
        if (update) NewSolution(false);
        return true;
    }

    public IGH_DocumentObject FindObject(Guid id, bool topLevelOnly) =>
        _objects.FirstOrDefault(o => o.InstanceGuid == id)
        ?? (topLevelOnly ? null : _objects.SelectMany(ParamsOf).FirstOrDefault(p => p.InstanceGuid == id))!;

    static IEnumerable<IGH_Param> ParamsOf(IGH_DocumentObject obj) => obj switch
    {
        IGH_Component c => c.Params.Input.Concat(c.Params.Output),
        IGH_Param p => [p],
        _ => [],
    };

    /// <summary>Tells every object the document's context changed (loaded, closed, ...).</summary>
    public void SetContext(GH_DocumentContext context)
    {
        Context = context;
        foreach (var obj in _objects.ToList()) obj.DocumentContextChanged(this, context);
    }

    /// <summary>Asks for a solution after a delay, with a callback to run before it.</summary>
    public void ScheduleSolution(int delay, GH_ScheduleDelegate callback)
    {
        lock (_scheduled) _scheduled.Add((delay, callback));
        // The delay is stored but never waited on. If no solution is under way, the callbacks and
        // a new solution run at once on the calling thread. Grasshopper instead starts the
        // scheduled solution from a timer once the delay in milliseconds has passed. A call made
        // during a solution is taken up when that solution ends, through RunScheduled.
        if (!_solving && SolutionState != GH_ProcessStep.Process) RunScheduled();
    }

    /// <summary>
    /// Runs a solution: SolutionStart, each expired object after the objects it reads, SolutionEnd; then any
    /// scheduled callbacks, each followed by another solution.
    /// </summary>
    public void NewSolution(bool expireAllObjects)
    {
        if (_solving) return;
        _solving = true;
        try
        {
            if (expireAllObjects)
                foreach (var obj in _objects.OfType<GH_ActiveObject>()) obj.Expired = true;
            AbortRequested = false;
            SolutionState = GH_ProcessStep.PreProcess;
            SolutionStart?.Invoke(this, new GH_SolutionEventArgs(this));
            SolutionState = GH_ProcessStep.Process;
            var done = new HashSet<GH_ActiveObject>();
            foreach (var obj in _objects.OfType<GH_ActiveObject>().ToList())
            {
                if (AbortRequested) break;
                SolveInOrder(obj, done, new HashSet<GH_ActiveObject>());
            }
            SolutionState = GH_ProcessStep.PostProcess;
            SolutionEnd?.Invoke(this, new GH_SolutionEventArgs(this));
        }
        finally { _solving = false; }
        RunScheduled();
    }

    void SolveInOrder(GH_ActiveObject obj, HashSet<GH_ActiveObject> done, HashSet<GH_ActiveObject> visiting)
    {
        if (done.Contains(obj) || !visiting.Add(obj)) return;
        foreach (var up in obj.Upstream())
            if (up.OnPingDocument() == this) SolveInOrder(up, done, visiting);
        if (obj.Expired) obj.Solve();
        done.Add(obj);
    }

    int _rounds;

    void RunScheduled()
    {
        List<(int, GH_ScheduleDelegate)> due;
        lock (_scheduled)
        {
            if (_scheduled.Count == 0) { _rounds = 0; return; }
            due = _scheduled.ToList();
            _scheduled.Clear();
        }
        if (++_rounds > 100) { _rounds = 0; return; }
        foreach (var (_, callback) in due) callback(this);
        NewSolution(false);
    }

    #region saving

    /// <summary>Writes the value table, and each object with its type and wires.</summary>
    public bool Write(GH_IWriter writer)
    {
        var table = writer.CreateChunk("ValueTable");
        var values = ValueTable.All.ToList();
        table.SetInt32("Count", values.Count);
        for (int i = 0; i < values.Count; i++)
        {
            table.SetString("Key", i, values[i].Key);
            table.SetString("Value", i, values[i].Value);
        }
        var objects = writer.CreateChunk("DefinitionObjects");
        objects.SetInt32("ObjectCount", _objects.Count);
        for (int i = 0; i < _objects.Count; i++)
        {
            var chunk = objects.CreateChunk("Object", i);
            chunk.SetGuid("GUID", _objects[i].ComponentGuid);
            _objects[i].Write(chunk.CreateChunk("Container"));
        }
        return true;
    }

    /// <summary>Reads a written document: objects made again by type from the component server, then wired.</summary>
    public bool Read(GH_IReader reader)
    {
        if (reader.FindChunk("ValueTable") is { } table)
            for (int i = 0; i < table.GetInt32("Count"); i++)
                ValueTable.SetValue(table.GetString("Key", i), table.GetString("Value", i));
        var objects = reader.FindChunk("DefinitionObjects");
        if (objects is null) return false;
        var read = new List<IGH_DocumentObject>();
        for (int i = 0; i < objects.GetInt32("ObjectCount"); i++)
        {
            var chunk = objects.FindChunk("Object", i);
            var obj = Instances.ComponentServer.EmitObject(chunk.GetGuid("GUID"));
            if (obj is null) continue;
            obj.Read(chunk.FindChunk("Container"));
            if (obj is GH_DocumentObject own) own.m_document = this;
            _objects.Add(obj);
            read.Add(obj);
        }
        foreach (var param in _objects.SelectMany(ParamsOf).ToList())
            if (param is IGH_PendingSources { PendingSources: { Count: > 0 } pending })
            {
                foreach (var id in pending)
                    if (FindObject(id, false) is IGH_Param source && !param.Sources.Contains(source))
                    {
                        param.Sources.Add(source);
                        source.Recipients.Add(param);
                    }
                pending.Clear();
            }
        foreach (var obj in read) obj.AddedToDocument(this);
        ObjectsAdded?.Invoke(this, new GH_DocObjectEventArgs(this, read));
        SetContext(GH_DocumentContext.Loaded);
        return true;
    }

    #endregion
}

/// <summary>The open documents.</summary>
public class GH_DocumentServer : IEnumerable
{
    readonly List<GH_Document> _documents = new();

    public delegate void DocumentAddedEventHandler(GH_DocumentServer sender, GH_Document doc);

    public event DocumentAddedEventHandler? DocumentAdded;

    public void AddDocument(GH_Document document)
    {
        if (_documents.Contains(document)) return;
        _documents.Add(document);
        DocumentAdded?.Invoke(this, document);
    }

    public IEnumerator GetEnumerator() => _documents.ToList().GetEnumerator();
}
