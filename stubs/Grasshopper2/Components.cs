// Stand-in for Grasshopper 2's components (Grasshopper2.Components): the component base with its inputs,
// outputs and pins, and the data access a solution hands each Process: items, twigs and trees with their
// meta data, iterated branch by branch and item by item, with the messages a component leaves.
using Grasshopper2.Data;
using Grasshopper2.Data.Meta;
using Grasshopper2.Display;
using Grasshopper2.Doc;
using Grasshopper2.Framework;
using Grasshopper2.Parameters;
using Grasshopper2.Parameters.Standard;
using Grasshopper2.Types.Assistant;
using Grasshopper2.Types.Conversion;
using Grasshopper2.UI;
using Grasshopper2.UI.Icon;
using Grasshopper2.UI.InputPanel;
using Grasshopper2.Undo;
using GrasshopperIO;
using Rhino.Geometry;

namespace Grasshopper2.Components;

public enum ThreadingState { Task, One, Registering, InsideSolution, OutOfDocument, Maybe, SpecificGlobal, Synchronous }

/// <summary>How the meta data of the input items reaches an output item set without meta data of its own.</summary>
public enum MixingBehaviour
{
    /// <summary>As Direct, with items on paths of their own.</summary>
    ShiftPath,
    /// <summary>As Direct.</summary>
    Followup,
    /// <summary>As Direct, the items of one branch paired up.</summary>
    MatchBranches,
    /// <summary>None reaches an output.</summary>
    Stop,
    /// <summary>An output gets the item's of the input at its own index.</summary>
    Direct,
    /// <summary>As Direct: the first input's reaches the first output.</summary>
    First,
    /// <summary>Every output gets every input item's, merged in input order.</summary>
    Add,
}

/// <summary>Where an output item lands: its twig's index in the output tree, and its index in the twig.</summary>
public readonly record struct Coverage(int TwigIndex, int ItemIndex);

/// <summary>The length unit and tolerance geometry is read in.</summary>
public readonly record struct GeneralUnits(Rhino.UnitSystem System, double AbsoluteTolerance);

/// <summary>What the preview last drew, and the box around it.</summary>
public sealed class DisplayCache
{
    public BoundingBox Clipping { get; internal set; } = BoundingBox.Empty;
    public DisplayBag Bag { get; internal set; } = new();
}

public enum MessageLevel { Remark, Warning, Error }

public sealed record Message(MessageLevel Level, string Title, string Text);

/// <summary>An object that takes pins: the pin type ids it supports, and the pins it carries.</summary>
public interface IPinCushion
{
    IEnumerable<Guid> SupportedPins { get; }
    PinSet Pins { get; }
}

internal interface IPin : IParameter
{
    Guid PinTypeId { get; }
}

/// <summary>The pins a component carries, by pin type id.</summary>
public sealed class PinSet : IEnumerable<IParameter>
{
    private readonly Component _owner;
    private readonly List<IParameter> _pins = [];

    internal PinSet(Component owner) => _owner = owner;

    public bool IsPinned(Guid pinTypeId, out IParameter pin)
    {
        pin = _pins.FirstOrDefault(p => ((IPin)p).PinTypeId == pinTypeId)!;
        return pin is not null;
    }

    /// <summary>Pins a pin on; a pin type the component does not support, or already carries, throws.</summary>
    public void Add(IParameter pin)
    {
        if (pin is not IPin typed)
            throw new ArgumentException($"{pin.Nomen.Name} is not a pin.", nameof(pin));
        if (_owner is not IPinCushion cushion || !cushion.SupportedPins.Contains(typed.PinTypeId))
            throw new InvalidOperationException($"{_owner.Nomen.Name} does not take the {pin.Nomen.Name} pin.");
        if (IsPinned(typed.PinTypeId, out _))
            throw new InvalidOperationException($"{_owner.Nomen.Name} already carries the {pin.Nomen.Name} pin.");
        ((IHostParameter)pin).Owner = _owner;
        _pins.Add(pin);
        pin.Expire();
    }

    public IEnumerator<IParameter> GetEnumerator() => _pins.GetEnumerator();
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
}

/// <summary>A component's inputs and outputs.</summary>
public sealed class ComponentParameters
{
    internal readonly List<IParameter> Inputs = [];
    internal readonly List<IParameter> Outputs = [];

    public int InputCount => Inputs.Count;
    public int OutputCount => Outputs.Count;
    public IParameter Input(int index) => Inputs[index];
    public IParameter Output(int index) => Outputs[index];
    public MixingBehaviour MetaMixingBehaviour { get; set; } = MixingBehaviour.Direct;
}

/// <summary>Adds a component's inputs.</summary>
public sealed class InputAdder
{
    private readonly Component _owner;
    internal InputAdder(Component owner) => _owner = owner;

    private T Add<T>(T parameter, string nickname, Requirement requirement) where T : IParameter
    {
        parameter.UserName = nickname;
        return (T)Add(parameter, requirement);
    }

    public IParameter Add(IParameter parameter, Requirement requirement)
    {
        var host = (IHostParameter)parameter;
        host.Requirement = requirement;
        host.Owner = _owner;
        _owner.Parameters.Inputs.Add(parameter);
        return parameter;
    }

    public GenericParameter AddGeneric(string name, string nickname, string description, Access access = Access.Item, Requirement requirement = Requirement.MayBeMissing) =>
        Add(new GenericParameter(new Nomen(name, description), access), nickname, requirement);
    public TextParameter AddText(string name, string nickname, string description, Access access = Access.Item, Requirement requirement = Requirement.MayBeMissing) =>
        Add(new TextParameter(new Nomen(name, description), access), nickname, requirement);
    public NumberParameter AddNumber(string name, string nickname, string description, Access access = Access.Item, Requirement requirement = Requirement.MayBeMissing) =>
        Add(new NumberParameter(new Nomen(name, description), access), nickname, requirement);
    public IntegerParameter AddInteger(string name, string nickname, string description, Access access = Access.Item, Requirement requirement = Requirement.MayBeMissing) =>
        Add(new IntegerParameter(new Nomen(name, description), access), nickname, requirement);
    public BooleanParameter AddBoolean(string name, string nickname, string description, Access access = Access.Item, Requirement requirement = Requirement.MayBeMissing) =>
        Add(new BooleanParameter(new Nomen(name, description), access), nickname, requirement);
    public CurveParameter AddCurve(string name, string nickname, string description, Access access = Access.Item, Requirement requirement = Requirement.MayBeMissing) =>
        Add(new CurveParameter(new Nomen(name, description), access), nickname, requirement);
    public PlaneParameter AddPlane(string name, string nickname, string description, Access access = Access.Item, Requirement requirement = Requirement.MayBeMissing) =>
        Add(new PlaneParameter(new Nomen(name, description), access), nickname, requirement);
    public PointParameter AddPoint(string name, string nickname, string description, Access access = Access.Item, Requirement requirement = Requirement.MayBeMissing) =>
        Add(new PointParameter(new Nomen(name, description), access), nickname, requirement);
    public VectorParameter AddVector(string name, string nickname, string description, Access access = Access.Item, Requirement requirement = Requirement.MayBeMissing) =>
        Add(new VectorParameter(new Nomen(name, description), access), nickname, requirement);
    public IntervalParameter AddInterval(string name, string nickname, string description, Access access = Access.Item, Requirement requirement = Requirement.MayBeMissing) =>
        Add(new IntervalParameter(new Nomen(name, description), access), nickname, requirement);
    public GradientParameter AddGradient(string name, string nickname, string description, Access access = Access.Item, Requirement requirement = Requirement.MayBeMissing) =>
        Add(new GradientParameter(new Nomen(name, description), access), nickname, requirement);
}

/// <summary>Adds a component's outputs.</summary>
public sealed class OutputAdder
{
    private readonly Component _owner;
    internal OutputAdder(Component owner) => _owner = owner;

    private T Add<T>(T parameter, string nickname) where T : IParameter
    {
        parameter.UserName = nickname;
        ((IHostParameter)parameter).Owner = _owner;
        _owner.Parameters.Outputs.Add(parameter);
        return parameter;
    }

    public GenericParameter AddGeneric(string name, string nickname, string description, Access access = Access.Item) =>
        Add(new GenericParameter(new Nomen(name, description), access), nickname);
    public TextParameter AddText(string name, string nickname, string description, Access access = Access.Item) =>
        Add(new TextParameter(new Nomen(name, description), access), nickname);
    public NumberParameter AddNumber(string name, string nickname, string description, Access access = Access.Item) =>
        Add(new NumberParameter(new Nomen(name, description), access), nickname);
    public IntegerParameter AddInteger(string name, string nickname, string description, Access access = Access.Item) =>
        Add(new IntegerParameter(new Nomen(name, description), access), nickname);
    public BooleanParameter AddBoolean(string name, string nickname, string description, Access access = Access.Item) =>
        Add(new BooleanParameter(new Nomen(name, description), access), nickname);
    public CurveParameter AddCurve(string name, string nickname, string description, Access access = Access.Item) =>
        Add(new CurveParameter(new Nomen(name, description), access), nickname);
    public PlaneParameter AddPlane(string name, string nickname, string description, Access access = Access.Item) =>
        Add(new PlaneParameter(new Nomen(name, description), access), nickname);
    public PointParameter AddPoint(string name, string nickname, string description, Access access = Access.Item) =>
        Add(new PointParameter(new Nomen(name, description), access), nickname);
    public VectorParameter AddVector(string name, string nickname, string description, Access access = Access.Item) =>
        Add(new VectorParameter(new Nomen(name, description), access), nickname);
    public IntervalParameter AddInterval(string name, string nickname, string description, Access access = Access.Item) =>
        Add(new IntervalParameter(new Nomen(name, description), access), nickname);
    public MeshParameter AddMesh(string name, string nickname, string description, Access access = Access.Item) =>
        Add(new MeshParameter(new Nomen(name, description), access), nickname);
    public ColourParameter AddColour(string name, string nickname, string description, Access access = Access.Item) =>
        Add(new ColourParameter(new Nomen(name, description), access), nickname);
}

/// <summary>What one run of Process reads and writes.</summary>
public interface IDataAccess
{
    int Index { get; }
    Solution Solution { get; }
    FleetingCustomData CustomData { get; }

    void AddError(string title, string text);
    void AddWarning(string title, string text);
    void AddRemark(string title, string text);

    bool GetItem<T>(int index, out T value);
    bool GetItem<T>(Guid pin, out T value);
    bool GetTwig<T>(int index, out Twig<T> twig);
    bool GetIPear(int index, out IPear pear);
    bool GetIPears(int index, out IPear[] pears);
    bool GetITree(int index, out ITree tree);
    bool GetIPearWithCurveAssistant(int index, out IPear pear, out ICurveAssistant assistant);
    MetaData GetMeta(int index);
    bool GetTolerance(ref double tolerance);
    bool GetUnitSystem(out GeneralUnits units);
    bool HasInputChanged(int index);
    Coverage CoverageOut(int index);

    void SetItem(int index, object? item);
    void SetItem(int index, object? item, MetaData? meta);
    void SetTwig<T>(int index, T[] items);
    void SetTwig<T>(int index, T[] items, MetaData[]? metas);
    void SetTwig<T>(int index, T[] items, MetaData[]? metas, bool[]? nulls);
    void SetTree(int index, ITree tree);
}

/// <summary>A document object with inputs, outputs and pins that a solution runs.</summary>
public abstract class Component : IDocumentObject
{
    private Document? _document;
    private readonly List<Message> _messages = [];
    private readonly Dictionary<int, long> _seen = [];

    protected Component(Nomen nomen)
    {
        Nomen = nomen;
        InstanceId = Guid.NewGuid();
        Pins = new PinSet(this);
        Build();
    }

    protected Component(IReader reader)
    {
        Nomen = new Nomen(Text(reader, "Name") ?? "", Text(reader, "Info") ?? "", Text(reader, "Chapter"), Text(reader, "Section"));
        InstanceId = Guid.Parse(reader.String(new Name("Id")));
        Label = Text(reader, "Label");
        Pins = new PinSet(this);
        Build();
        for (var i = 0; i < Parameters.InputCount; i++)
            if (reader.Chunk(new Name("Input" + i)) is { } chunk) ((IHostParameter)Parameters.Input(i)).Restore(chunk);
        for (var i = 0; i < Parameters.OutputCount; i++)
            if (reader.Chunk(new Name("Output" + i)) is { } chunk) ((IHostParameter)Parameters.Output(i)).Restore(chunk);
        if (reader.Chunk(new Name("Pins")) is { } pins)
            foreach (var name in pins.Names)
                if (pins.Chunk(name) is { } pin && ObjectServer.Create(Guid.Parse(pin.String(new Name("Type"))), pin) is IParameter made)
                {
                    ((IHostParameter)made).Owner = this;
                    Pins.Add(made);
                }
    }

    private static string? Text(IReader reader, string name) => reader.HasItem(new Name(name)) ? reader.String(new Name(name)) : null;

    private void Build()
    {
        Parameters = new ComponentParameters();
        AddInputs(new InputAdder(this));
        AddOutputs(new OutputAdder(this));
    }

    public Nomen Nomen { get; }
    public Guid InstanceId { get; }
    public ComponentParameters Parameters { get; private set; } = null!;
    public PinSet Pins { get; }
    public ThreadingState Threading { get; set; } = ThreadingState.Task;
    public string? Label { get; set; }
    public DisplayCache DisplayCache { get; } = new();
    public ObjectState State { get; } = new(() => null);

    /// <summary>The messages the last solution left, in the order they were added.</summary>
    public IReadOnlyList<Message> Messages => _messages;

    /// <summary>The data kept for the component between solutions, and the drawables of the last one.</summary>
    public FleetingCustomData CustomData { get; } = new();

    public event EventHandler<DocumentChangedEventArgs>? DocumentChanged;

    public Document? Document
    {
        get => _document;
        internal set
        {
            if (ReferenceEquals(_document, value)) return;
            var old = _document;
            _document = value;
            DocumentChanged?.Invoke(this, new DocumentChangedEventArgs(old, value));
        }
    }

    protected abstract void AddInputs(InputAdder inputs);
    protected abstract void AddOutputs(OutputAdder outputs);
    protected abstract void Process(IDataAccess access);
    protected virtual void BeforeProcess(Solution solution) { }
    protected virtual void PostProcess(Solution solution, FleetingCustomData customData) { }
    protected virtual void PopulateDisplay(SolutionData result, DisplayBag bag, CancellationToken token) { }
    protected virtual IIcon? IconInternal => null;
    public virtual void AppendToInputPanel(InputPanel panel) { }

    /// <summary>The box around the component's preview: its output geometry's, as their assistants measure it.</summary>
    public virtual BoundingBox DisplayBounds()
    {
        var box = BoundingBox.Empty;
        foreach (var output in Parameters.Outputs)
        {
            if (output.State.Data?.Tree() is not { } tree) continue;
            foreach (var twig in tree.Twigs)
                for (var i = 0; i < twig.LeafCount; i++)
                    if (twig.ItemAt(i) is { } item && TypeAssistantServer.FindByValue(item) is { } assistant)
                        box.Union(assistant.BoundingBox(item));
        }
        return box;
    }

    /// <summary>
    /// In this stub the name and actions are ignored, and an empty record is added. Grasshopper 2's
    /// undo record holds the actions passed in.
    /// </summary>
    protected void AddUndoRecord(VerbNoun name, params IUndoAction[] actions) =>
        Document?.Undo.Add(new UndoRecord());

    public virtual void Store(IWriter writer)
    {
        writer.String(new Name("Id"), InstanceId.ToString("D"));
        writer.String(new Name("Name"), Nomen.Name);
        writer.String(new Name("Info"), Nomen.Info);
        if (Nomen.Chapter is not null) writer.String(new Name("Chapter"), Nomen.Chapter);
        if (Nomen.Section is not null) writer.String(new Name("Section"), Nomen.Section);
        if (Label is not null) writer.String(new Name("Label"), Label);
        for (var i = 0; i < Parameters.InputCount; i++) Parameters.Input(i).Store(writer.Chunk(new Name("Input" + i)));
        for (var i = 0; i < Parameters.OutputCount; i++) Parameters.Output(i).Store(writer.Chunk(new Name("Output" + i)));
        var pins = writer.Chunk(new Name("Pins"));
        var n = 0;
        foreach (IPin pin in Pins)
        {
            var chunk = pins.Chunk(new Name("Pin" + n++));
            chunk.String(new Name("Type"), (IoIdAttribute.Of(pin.GetType()) ?? pin.PinTypeId).ToString("D"));
            pin.Store(chunk);
        }
    }

    internal void AddMessage(MessageLevel level, string title, string text)
    {
        lock (_messages) _messages.Add(new Message(level, title, text));
    }

    /// <summary>Runs the component once in a solution: collects its inputs, runs Process per iteration, fills its outputs, draws.</summary>
    internal void Solve(Solution solution)
    {
        _messages.Clear();
        CustomData.ClearBag();
        var document = Document!;
        foreach (IHostParameter input in Parameters.Inputs)
            input.Collect(document, e => AddMessage(MessageLevel.Error, "Conversion", e));
        foreach (IHostParameter pin in Pins)
            pin.Collect(document, e => AddMessage(MessageLevel.Error, "Conversion", e));

        var outputs = Parameters.Outputs.Select(_ => new Tree<object>()).ToArray();
        try
        {
            BeforeProcess(solution);
            Iterate(solution, outputs);
        }
        catch (Exception e) when (e is not OperationCanceledException)
        {
            AddMessage(MessageLevel.Error, "Exception", e.Message);
        }
        for (var k = 0; k < outputs.Length; k++)
            ((IHostParameter)Parameters.Output(k)).Data = outputs[k];
        for (var k = 0; k < Parameters.InputCount; k++)
            _seen[k] = ((IHostParameter)Parameters.Input(k)).Stamp;
        try
        {
            PostProcess(solution, CustomData);
            var bag = new DisplayBag();
            PopulateDisplay(new SolutionData(CustomData), bag, solution.Token);
            DisplayCache.Bag = bag;
            DisplayCache.Clipping = bag.Bounds;
        }
        catch (Exception e) when (e is not OperationCanceledException)
        {
            AddMessage(MessageLevel.Error, "Exception", e.Message);
        }
    }

    internal bool Changed(int input) =>
        !_seen.TryGetValue(input, out var seen) || seen != ((IHostParameter)Parameters.Input(input)).Stamp;

    private void Iterate(Solution solution, Tree<object>[] outputs)
    {
        var inputs = Parameters.Inputs.Select(p => Garden.Objects(((IHostParameter)p).Data)).ToArray();
        var branching = Enumerable.Range(0, inputs.Length).Where(k => Parameters.Input(k).Access != Access.Tree).ToArray();
        var most = branching.Length == 0 ? 0 : branching.Max(k => inputs[k].PathCount);
        var governing = branching.FirstOrDefault(k => inputs[k].PathCount == most && most > 0, -1);
        var branches = Math.Max(1, most);
        var index = 0;
        for (var b = 0; b < branches; b++)
        {
            var twigs = new Twig<object>?[inputs.Length];
            foreach (var k in branching)
                twigs[k] = inputs[k].PathCount == 0 ? null : inputs[k].Twigs[Math.Min(b, inputs[k].PathCount - 1)];
            var path = governing >= 0 ? inputs[governing].Paths[b] : new Path(0);
            var itemInputs = branching.Where(k => Parameters.Input(k).Access == Access.Item).ToArray();
            var count = Math.Max(1, itemInputs.Length == 0 ? 1 : itemInputs.Max(k => twigs[k]?.LeafCount ?? 0));
            for (var i = 0; i < count; i++)
            {
                var leaves = new int[inputs.Length];
                foreach (var k in itemInputs)
                    leaves[k] = twigs[k] is not { LeafCount: > 0 } twig ? -1 : Math.Min(i, twig.LeafCount - 1);
                var access = new DataAccess(this, solution, inputs, twigs, leaves, outputs, path, i, count, branches * count > 1, index++);
                Process(access);
                access.Finish();
            }
        }
    }

    public override string ToString() => Nomen.Name;
}

/// <summary>The access one iteration of a component's solution hands Process.</summary>
internal sealed class DataAccess(Component owner, Solution solution, Tree<object>[] inputs, Twig<object>?[] twigs,
    int[] leaves, Tree<object>[] outputs, Path path, int item, int items, bool many, int index) : IDataAccess
{
    private readonly bool[] _set = new bool[outputs.Length];

    public int Index => index;
    public Solution Solution => solution;
    public FleetingCustomData CustomData => owner.CustomData;

    public void AddError(string title, string text) => owner.AddMessage(MessageLevel.Error, title, text);
    public void AddWarning(string title, string text) => owner.AddMessage(MessageLevel.Warning, title, text);
    public void AddRemark(string title, string text) => owner.AddMessage(MessageLevel.Remark, title, text);

    private Access AccessOf(int k) => owner.Parameters.Input(k).Access;

    /// <summary>The current item of an input and its meta data: an item input's item, else the first leaf.</summary>
    private (object? Item, MetaData? Meta) Current(int k)
    {
        if (k < 0 || k >= inputs.Length) throw new ArgumentOutOfRangeException(nameof(k), $"There is no input {k}.");
        if (AccessOf(k) == Access.Item)
        {
            var twig = twigs[k];
            return twig is null || leaves[k] < 0 || twig.NullAt(leaves[k]) ? (null, null) : (twig.ItemAt(leaves[k]), twig.MetaAt(leaves[k]));
        }
        foreach (var twig in TwigOf(k) is { } t ? [t] : inputs[k].Twigs)
            for (var i = 0; i < twig.LeafCount; i++)
                if (!twig.NullAt(i)) return (twig.ItemAt(i), twig.MetaAt(i));
        return (null, null);
    }

    private Twig<object>? TwigOf(int k) => AccessOf(k) == Access.Tree
        ? (inputs[k].PathCount > 0 ? inputs[k].Twigs[0] : null)
        : twigs[k];

    private static bool As<T>(object? item, out T value)
    {
        value = default!;
        if (item is null) return false;
        return ConversionServer.Convert(item, out value);
    }

    public bool GetItem<T>(int index, out T value) => As(Current(index).Item, out value);

    public bool GetItem<T>(Guid pin, out T value)
    {
        value = default!;
        if (!owner.Pins.IsPinned(pin, out var p) || p.State.Data?.Tree() is not { } tree) return false;
        foreach (var twig in tree.Twigs)
            for (var i = 0; i < twig.LeafCount; i++)
                if (!twig.NullAt(i)) return As(twig.ItemAt(i), out value);
        return false;
    }

    public bool GetTwig<T>(int index, out Twig<T> twig)
    {
        twig = null!;
        if (TwigOf(index) is not { LeafCount: > 0 } source) return false;
        var items = new T?[source.LeafCount];
        var nulls = new bool[source.LeafCount];
        for (var i = 0; i < source.LeafCount; i++)
            nulls[i] = !As(source.ItemAt(i), out items[i]!);
        twig = new Twig<T>(items, Enumerable.Range(0, source.LeafCount).Select(source.MetaAt), nulls);
        return true;
    }

    public bool GetIPear(int index, out IPear pear)
    {
        var (item, meta) = Current(index);
        pear = item is null ? null! : Garden.IPear(item, meta);
        return item is not null;
    }

    public bool GetIPears(int index, out IPear[] pears)
    {
        pears = null!;
        if (TwigOf(index) is not { } twig) return false;
        pears = Enumerable.Range(0, twig.LeafCount)
            .Select(i => twig.NullAt(i) || twig.ItemAt(i) is not { } x ? null! : Garden.IPear(x, twig.MetaAt(i))).ToArray();
        return true;
    }

    public bool GetITree(int index, out ITree tree)
    {
        tree = ((IHostParameter)owner.Parameters.Input(index)).Data;
        return tree.PathCount > 0;
    }

    public bool GetIPearWithCurveAssistant(int index, out IPear pear, out ICurveAssistant assistant)
    {
        assistant = null!;
        if (!GetIPear(index, out pear)) return false;
        if (TypeAssistantServer.FindByValue(pear.Item!) is not ICurveAssistant curves) return false;
        assistant = curves;
        return true;
    }

    public MetaData GetMeta(int index) => Current(index).Meta ?? MetaData.Empty;

    public bool GetTolerance(ref double tolerance)
    {
        if (GetItem(AbsoluteTolerancePin.Id, out double pinned))
        {
            tolerance = pinned;
            return true;
        }
        tolerance = owner.Document?.Tolerance ?? Document.DefaultTolerance;
        return false;
    }

    public bool GetUnitSystem(out GeneralUnits units)
    {
        var tolerance = 0.0;
        GetTolerance(ref tolerance);
        if (GetItem(UnitSystemPin.Id, out Rhino.UnitSystem pinned))
        {
            units = new GeneralUnits(pinned, tolerance);
            return true;
        }
        units = new GeneralUnits(owner.Document?.UnitSystem ?? Rhino.UnitSystem.Meters, tolerance);
        return true;
    }

    public bool HasInputChanged(int index) => owner.Changed(index);

    public Coverage CoverageOut(int index)
    {
        var tree = outputs[index];
        if (owner.Parameters.Output(index).Access == Access.Item)
        {
            var at = IndexOf(tree, path);
            return new Coverage(at < 0 ? tree.PathCount : at, at < 0 ? 0 : tree.Twigs[at].LeafCount);
        }
        var own = IndexOf(tree, TwigPath);
        return new Coverage(own < 0 ? tree.PathCount : own, 0);
    }

    private static int IndexOf(Tree<object> tree, Path p)
    {
        for (var i = 0; i < tree.PathCount; i++)
            if (tree.Paths[i].Equals(p)) return i;
        return -1;
    }

    /// <summary>Where a twig or tree this iteration sets lands: the branch's path, with the item's index where a branch runs many times.</summary>
    private Path TwigPath => items > 1 ? path.Append(item) : path;

    /// <summary>The meta data an item set without its own gets, mixed from the input items.</summary>
    private MetaData? Mixed(int output)
    {
        var metas = Enumerable.Range(0, inputs.Length)
            .Where(k => AccessOf(k) == Access.Item).Select(k => (k, Meta: Current(k).Meta)).ToList();
        switch (owner.Parameters.MetaMixingBehaviour)
        {
            case MixingBehaviour.Stop:
                return null;
            case MixingBehaviour.Add:
                var all = metas.Select(m => m.Meta).OfType<MetaData>().ToList();
                return all.Count == 0 ? null : all.Aggregate((a, b) => a.Merge(b, MergeBehaviour.Greedy));
            default:
                return metas.FirstOrDefault(m => m.k == output).Meta;
        }
    }

    public void SetItem(int index, object? item) => Put(index, item, Mixed(index));

    public void SetItem(int index, object? item, MetaData? meta) => Put(index, item, meta);

    private void Put(int index, object? item, MetaData? meta)
    {
        var output = owner.Parameters.Output(index);
        if (item is not null && !output.ItemType.IsInstanceOfType(item) && Convert(output.ItemType, item) is { } made)
            item = made;
        var tree = outputs[index];
        var at = IndexOf(tree, path);
        if (_set[index] && output.Access == Access.Item && at >= 0)
        {
            // A second item in one iteration replaces the first.
            var twig = tree.Twigs[at];
            var n = twig.LeafCount;
            var replaced = new Tree<object>();
            for (var p = 0; p < tree.PathCount; p++)
                replaced.Add(tree.Paths[p], p != at ? tree.Twigs[p] : new Twig<object>(
                    Enumerable.Range(0, n).Select(i => i == n - 1 ? item : twig.ItemAt(i)),
                    Enumerable.Range(0, n).Select(i => i == n - 1 ? meta : twig.MetaAt(i))));
            outputs[index] = replaced;
            return;
        }
        tree.Add(path, new Twig<object>([item], [meta]));
        _set[index] = true;
    }

    private static object? Convert(Type type, object item)
    {
        var method = typeof(ConversionServer).GetMethods()
            .First(m => m.Name == nameof(ConversionServer.Convert) && m.GetParameters().Length == 2).MakeGenericMethod(type);
        var args = new[] { item, null };
        return (bool)method.Invoke(null, args)! ? args[1] : null;
    }

    public void SetTwig<T>(int index, T[] items) => SetTwig(index, items, null, null);
    public void SetTwig<T>(int index, T[] items, MetaData[]? metas) => SetTwig(index, items, metas, null);

    public void SetTwig<T>(int index, T[] items, MetaData[]? metas, bool[]? nulls)
    {
        outputs[index].Add(TwigPath, new Twig<object>(items.Cast<object?>(), metas, nulls));
        _set[index] = true;
    }

    public void SetTree(int index, ITree tree)
    {
        var source = Garden.Objects(tree);
        for (var p = 0; p < source.PathCount; p++)
        {
            var at = many ? new Path([.. Indices(TwigPath), .. Indices(source.Paths[p])]) : source.Paths[p];
            outputs[index].Add(at, source.Twigs[p]);
        }
        _set[index] = true;
    }

    private static int[] Indices(Path p) => Enumerable.Range(0, p.Length).Select(i => p[i]).ToArray();

    /// <summary>Item outputs left unset this iteration get a null leaf, so every output item stays in step with its iteration.</summary>
    internal void Finish()
    {
        for (var k = 0; k < outputs.Length; k++)
            if (!_set[k] && owner.Parameters.Output(k).Access == Access.Item)
                outputs[k].Add(path, new Twig<object>([null]));
    }
}
