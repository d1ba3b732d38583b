// Stand-in for Grasshopper 2's documents (Grasshopper2.Doc): objects and the wires between their
// parameters, custom values, the file, undo, and the solution that runs expired objects in wire order,
// headless, with the per-component custom data a solution keeps.
using System.Globalization;
using Grasshopper2.Components;
using Grasshopper2.Data;
using Grasshopper2.Framework;
using Grasshopper2.Parameters;
using Grasshopper2.Undo;
using GrasshopperIO;

namespace Grasshopper2.Doc;

/// <summary>An object that lives in a document.</summary>
public interface IDocumentObject
{
    Guid InstanceId { get; }
    Document? Document { get; }
    ObjectState State { get; }
}

/// <summary>An object's state: the data it holds now.</summary>
public sealed class ObjectState(Func<ITree?> tree)
{
    public ObjectData? Data => tree() is { } t ? new ObjectData(t) : null;
}

public sealed class ObjectData(ITree tree)
{
    public ITree Tree() => tree;
}

public sealed class DocumentChangedEventArgs(Document? oldDocument, Document? newDocument) : EventArgs
{
    public Document? OldDocument { get; } = oldDocument;
    public Document? NewDocument { get; } = newDocument;
}

/// <summary>Values a document keeps under string keys, saved with it.</summary>
public sealed class CustomValues
{
    private readonly Dictionary<string, object> _values = [];

    public T Get<T>(string key, T fallback)
    {
        lock (_values) return _values.TryGetValue(key, out var v) && v is T t ? t : fallback;
    }

    public void Set<T>(string key, T value)
    {
        lock (_values)
        {
            if (value is null) _values.Remove(key);
            else _values[key] = value;
        }
    }

    internal void Write(IWriter writer)
    {
        lock (_values)
            foreach (var (key, value) in _values)
                writer.String(new Name(key), value switch
                {
                    Guid g => "g:" + g.ToString("D"),
                    bool b => "b:" + b,
                    double d => "d:" + d.ToString("R", CultureInfo.InvariantCulture),
                    _ => "s:" + value,
                });
    }

    internal void Read(IReader reader)
    {
        foreach (var name in reader.Names)
        {
            if (!reader.HasItem(name)) continue;
            var text = reader.String(name);
            _values[name.Text] = text[..2] switch
            {
                "g:" => Guid.Parse(text[2..]),
                "b:" => bool.Parse(text[2..]),
                "d:" => double.Parse(text[2..], CultureInfo.InvariantCulture),
                _ => text[2..],
            };
        }
    }
}

public sealed class DocumentFile
{
    public string? Path { get; internal set; }
    public bool HasPath => !string.IsNullOrEmpty(Path);
}

public sealed class GuiseLook(Eto.Drawing.Color colour)
{
    public Eto.Drawing.Color Colour { get; } = colour;
}

public sealed class Guise(GuiseLook curves)
{
    public GuiseLook Curves { get; } = curves;
}

public sealed class Guises(Guise standard)
{
    public Guise Standard { get; } = standard;
}

/// <summary>How the document draws: its guises, the standard one first.</summary>
public sealed class DocumentDisplay
{
    public Guises? Guises { get; set; } = new(new Guise(new GuiseLook(Eto.Drawing.Colors.Black)));
}

/// <summary>Every object of a document.</summary>
public sealed class DocumentObjects : IEnumerable<IDocumentObject>
{
    internal readonly List<IDocumentObject> Items = [];

    /// <summary>The object, or the component parameter or pin, of that id; null where there is none.</summary>
    public IDocumentObject? Find(Guid id)
    {
        lock (Items)
        {
            foreach (var o in Items)
            {
                if (o.InstanceId == id) return o;
                if (o is Component c)
                    foreach (var p in c.Parameters.Inputs.Concat(c.Parameters.Outputs).Concat(c.Pins))
                        if (p.InstanceId == id) return p;
            }
        }
        return null;
    }

    public IEnumerator<IDocumentObject> GetEnumerator()
    {
        lock (Items) return Items.ToList().GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
}

public enum SolutionMode { Default }

/// <summary>What a component's last solution left for its preview.</summary>
public sealed class SolutionData(FleetingCustomData customData)
{
    public FleetingCustomData CustomData { get; } = customData;
}

/// <summary>A component's custom data: values kept between solutions under keys, and a bag of drawables each solution refills.</summary>
public sealed class FleetingCustomData
{
    private readonly Dictionary<string, object> _values = [];
    private readonly List<object> _bag = [];

    public bool Get<T>(string key, out T value)
    {
        lock (_values)
        {
            if (_values.TryGetValue(key, out var v) && v is T t)
            {
                value = t;
                return true;
            }
        }
        value = default!;
        return false;
    }

    public void Set(string key, object value)
    {
        lock (_values) _values[key] = value;
    }

    public void Add(object item)
    {
        lock (_bag) _bag.Add(item);
    }

    public IEnumerable<object> BagContents
    {
        get { lock (_bag) return _bag.ToList(); }
    }

    internal void ClearBag()
    {
        lock (_bag) _bag.Clear();
    }
}

/// <summary>A document's solution: runs every expired object, sources before the objects they feed.</summary>
public sealed class Solution
{
    private readonly Document _document;
    private readonly CancellationTokenSource _cancel = new();
    private bool _running, _again;

    internal Solution(Document document) => _document = document;

    public CancellationToken Token => _cancel.Token;

    /// <summary>Solves the expired objects; asked while solving, it solves again once this run ends.</summary>
    public void Start(SolutionMode mode)
    {
        if (_running)
        {
            _again = true;
            return;
        }
        _running = true;
        try
        {
            do
            {
                _again = false;
                foreach (var o in _document.Order())
                {
                    if (!_document.Unexpire(o)) continue;
                    switch (o)
                    {
                        case Component component:
                            component.Solve(this);
                            break;
                        case IParameter parameter:
                            ((IHostParameter)parameter).Collect(_document, _ => { });
                            break;
                    }
                }
            } while (_again);
        }
        finally
        {
            _running = false;
        }
    }
}

/// <summary>A Grasshopper 2 document.</summary>
public sealed class Document
{
    internal const double DefaultTolerance = 0.001;
    private readonly HashSet<IDocumentObject> _expired = [];

    public Document()
    {
        Solution = new Solution(this);
    }

    /// <summary>The document's own identity, the same for its whole life.</summary>
    public Guid Identity { get; } = Guid.NewGuid();

    public DocumentObjects Objects { get; } = new();
    public CustomValues CustomValues { get; } = new();
    public DocumentFile File { get; } = new();
    public Solution Solution { get; }
    public UndoServer Undo { get; } = new();
    public DocumentDisplay Display { get; } = new();

    /// <summary>The length unit the document's geometry is in, where no unit pin says otherwise.</summary>
    public Rhino.UnitSystem UnitSystem { get; set; } = Rhino.UnitSystem.Meters;

    /// <summary>The absolute tolerance, in the document's length unit.</summary>
    public double Tolerance { get; set; } = DefaultTolerance;

    public void Add(IDocumentObject item)
    {
        lock (Objects.Items)
        {
            if (Objects.Items.Contains(item)) return;
            Objects.Items.Add(item);
        }
        switch (item)
        {
            case Component c:
                c.Document = this;
                break;
            case IHostParameter p:
                p.Attach(this);
                break;
        }
        Expire(item);
    }

    /// <summary>Wires a source parameter (an output or a free parameter) into a target input.</summary>
    public void Connect(IParameter source, IParameter target)
    {
        if (Objects.Find(source.InstanceId) is null || Objects.Find(target.InstanceId) is null)
            throw new InvalidOperationException("Both ends of a wire must be in the document.");
        if (!target.Inputs.Contains(source.InstanceId)) target.Inputs.Add(source.InstanceId);
        target.Expire();
    }

    /// <summary>Expires an object and every object downstream of it.</summary>
    public void Expire(IDocumentObject item)
    {
        var pending = new Stack<IDocumentObject>([item]);
        while (pending.Count > 0)
        {
            var o = pending.Pop();
            lock (_expired)
                if (!_expired.Add(o)) continue;
            foreach (var d in Downstream(o)) pending.Push(d);
        }
    }

    /// <summary>Solves the document now: Solution.Start.</summary>
    public void Solve() => Solution.Start(SolutionMode.Default);

    internal bool Unexpire(IDocumentObject o)
    {
        lock (_expired) return _expired.Remove(o);
    }

    private static IEnumerable<IParameter> Sources(IDocumentObject o) => o switch
    {
        Component c => c.Parameters.Inputs.Concat(c.Pins),
        IParameter p => [p],
        _ => [],
    };

    private static IEnumerable<Guid> Gives(IDocumentObject o) => o switch
    {
        Component c => c.Parameters.Outputs.Select(p => p.InstanceId),
        IParameter p => [p.InstanceId],
        _ => [],
    };

    private IEnumerable<IDocumentObject> Downstream(IDocumentObject o)
    {
        var gives = Gives(o).ToHashSet();
        return Objects.Where(x => !ReferenceEquals(x, o) && Sources(x).Any(p => p.Inputs.Any(gives.Contains)));
    }

    /// <summary>Every object, sources before the objects they feed; objects in a loop come last.</summary>
    internal List<IDocumentObject> Order()
    {
        var all = Objects.ToList();
        var owner = new Dictionary<Guid, IDocumentObject>();
        foreach (var o in all)
            foreach (var id in Gives(o))
                owner[id] = o;
        var order = new List<IDocumentObject>();
        var state = new Dictionary<IDocumentObject, int>();
        void Visit(IDocumentObject o)
        {
            if (state.TryGetValue(o, out var s))
                return;
            state[o] = 1;
            foreach (var p in Sources(o))
                foreach (var id in p.Inputs)
                    if (owner.TryGetValue(id, out var up) && !ReferenceEquals(up, o)) Visit(up);
            state[o] = 2;
            order.Add(o);
        }
        foreach (var o in all) Visit(o);
        return order;
    }

    /// <summary>Writes the document: its custom values and every object with its type id.</summary>
    public void Write(IWriter writer)
    {
        CustomValues.Write(writer.Chunk(new Name("CustomValues")));
        var objects = writer.Chunk(new Name("Objects"));
        var n = 0;
        foreach (var o in Objects)
        {
            var chunk = objects.Chunk(new Name("Object" + n++));
            chunk.String(new Name("Type"), (IoIdAttribute.Of(o.GetType())
                ?? throw new InvalidOperationException($"{o.GetType().Name} has no IoId and cannot be saved.")).ToString("D"));
            switch (o)
            {
                case Component c:
                    c.Store(chunk);
                    break;
                case IParameter p:
                    p.Store(chunk);
                    break;
            }
        }
    }

    /// <summary>A document read back: each object made by its type id through its reader constructor.</summary>
    public static Document Read(IReader reader)
    {
        var document = new Document();
        if (reader.Chunk(new Name("CustomValues")) is { } values) document.CustomValues.Read(values);
        if (reader.Chunk(new Name("Objects")) is { } objects)
            foreach (var name in objects.Names)
                if (objects.Chunk(name) is { } chunk
                    && ObjectServer.Create(Guid.Parse(chunk.String(new Name("Type"))), chunk) is IDocumentObject o)
                    document.Add(o);
        return document;
    }

    /// <summary>Saves the document to a file, which it then has as its path.</summary>
    public void Save(string path)
    {
        var archive = new Archive();
        Write(archive);
        System.IO.File.WriteAllText(path, archive.ToText());
        File.Path = path;
    }

    public static Document Open(string path)
    {
        var document = Read(Archive.FromText(System.IO.File.ReadAllText(path)));
        document.File.Path = path;
        return document;
    }
}
