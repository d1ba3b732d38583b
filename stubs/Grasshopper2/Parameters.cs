// Stand-in for Grasshopper 2's parameters (Grasshopper2.Parameters): typed holders of data trees that
// collect from their wired sources (converting each item to their type) or from their own persistent
// data, offer presets, and store themselves through IWriter.
using System.Globalization;
using Grasshopper2.Components;
using Grasshopper2.Data;
using Grasshopper2.Doc;
using Grasshopper2.Types.Assistant;
using Grasshopper2.Types.Conversion;
using Grasshopper2.UI;
using Grasshopper2.UI.Icon;
using GrasshopperIO;

namespace Grasshopper2.Parameters
{
    public enum Access { Item, List, Twig, Tree }

    /// <summary>What an input says of its data; every component reads a missing item itself.</summary>
    public enum Requirement { MustExist, MayBeMissing, Optional, OptionalOrDefault, Needed, Required }

    public interface IPresets
    {
        IReadOnlyList<string> Names { get; }
    }

    /// <summary>Named values offered for a parameter.</summary>
    public sealed class Presets<T> : IPresets
    {
        private readonly List<(string Name, string Description, T Value)> _items = [];

        public int Count => _items.Count;
        public IReadOnlyList<string> Names => _items.Select(i => i.Name).ToList();
        public void Add(string name, string description, T value) => _items.Add((name, description, value));
        public void Clear() => _items.Clear();
    }

    public interface IParameter : IDocumentObject
    {
        Nomen Nomen { get; }
        string? UserName { get; set; }
        Access Access { get; }
        Requirement Requirement { get; }
        Type ItemType { get; }
        /// <summary>The ids of the source parameters wired in, in order.</summary>
        IList<Guid> Inputs { get; }
        /// <summary>The data the parameter holds of its own, used while nothing is wired in.</summary>
        ITree? PersistentDataWeak { get; set; }
        IPresets PresetsWeak { get; }
        /// <summary>Renames the parameter; a null info keeps the description.</summary>
        void ModifyNameAndInfo(string name, string? info = null);
        /// <summary>Marks the parameter's object, and all downstream of it, to be solved again.</summary>
        void Expire();
        void Store(IWriter writer);
    }

    /// <summary>A parameter's persistent data.</summary>
    public sealed class PersistentData<T>(Tree<T>? tree)
    {
        public Tree<T>? Tree { get; } = tree;
        public IEnumerable<T> AllItems =>
            Tree is null ? [] : Tree.Twigs.SelectMany(t => Enumerable.Range(0, t.LeafCount).Where(i => !t.NullAt(i)).Select(i => t.ItemAt(i)!));
    }

    /// <summary>What the host keeps of every parameter while it solves.</summary>
    internal interface IHostParameter : IParameter
    {
        Component? Owner { get; set; }
        new Requirement Requirement { get; set; }
        ITree Data { get; set; }
        long Stamp { get; }
        void Collect(Document document, Action<string> error);
        void Restore(IReader reader);
        void Attach(Document? document);
    }

    public abstract class Parameter<T> : IHostParameter
    {
        private Nomen _nomen;
        private Tree<T>? _persistent;
        private ITree _data = new Tree<T>();
        private Document? _document;

        protected Parameter(Nomen nomen, Access access)
        {
            _nomen = nomen;
            Access = access;
            InstanceId = Guid.NewGuid();
            State = new ObjectState(() => _data);
        }

        protected Parameter(IReader reader)
            : this(new Nomen(reader.HasItem(new Name("Name")) ? reader.String(new Name("Name")) : "",
                reader.HasItem(new Name("Info")) ? reader.String(new Name("Info")) : ""),
                reader.HasItem(new Name("Access")) && Enum.TryParse<Access>(reader.String(new Name("Access")), out var a) ? a : Access.Item)
        {
            ((IHostParameter)this).Restore(reader);
        }

        public Nomen Nomen => _nomen;
        public string? UserName { get; set; }
        public Access Access { get; internal set; }
        public Requirement Requirement { get; internal set; } = Requirement.MayBeMissing;
        public Type ItemType => typeof(T);
        public Guid InstanceId { get; private set; }
        public IList<Guid> Inputs { get; } = new List<Guid>();
        public Document? Document => _document ?? Owner?.Document;
        public ObjectState State { get; }

        public Presets<T> Presets { get; } = new();
        public virtual IPresets PresetsWeak => Presets;

        public PersistentData<T> PersistentData => new(_persistent);

        public ITree? PersistentDataWeak
        {
            get => _persistent;
            set
            {
                _persistent = value is null ? null : Convert(value, _ => { });
                Expire();
            }
        }

        /// <summary>The parameter's own value: the items as one twig at {0}.</summary>
        public void Set(params T[] values)
        {
            var tree = new Tree<T>();
            tree.Add(new Path(0), new Twig<T>(values));
            _persistent = tree;
            Expire();
        }

        protected virtual IIcon? IconInternal => null;

        public void ModifyNameAndInfo(string name, string? info = null) => _nomen = _nomen with { Name = name, Info = info ?? _nomen.Info };

        public void Expire()
        {
            Document?.Expire(Owner ?? (IDocumentObject)this);
        }

        public virtual void Store(IWriter writer)
        {
            writer.String(new Name("Id"), InstanceId.ToString("D"));
            writer.String(new Name("Name"), _nomen.Name);
            writer.String(new Name("Info"), _nomen.Info);
            writer.String(new Name("Access"), Access.ToString());
            if (UserName is not null) writer.String(new Name("UserName"), UserName);
            writer.String(new Name("Sources"), string.Join(";", Inputs));
            if (_persistent is { } tree) Trees.Write(writer.Chunk(new Name("Persistent")), tree);
        }

        // The host's side.
        Component? IHostParameter.Owner { get => Owner; set => Owner = value; }
        internal Component? Owner { get; set; }
        Requirement IHostParameter.Requirement { get => Requirement; set => Requirement = value; }

        ITree IHostParameter.Data
        {
            get => _data;
            set
            {
                _data = value;
                _stamp = Interlocked.Increment(ref Stamps);
            }
        }

        private static long Stamps;
        private long _stamp;
        long IHostParameter.Stamp => _stamp;

        void IHostParameter.Attach(Document? document) => _document = document;

        void IHostParameter.Collect(Document document, Action<string> error)
        {
            if (Inputs.Count == 0)
            {
                ((IHostParameter)this).Data = _persistent ?? new Tree<T>();
                return;
            }
            var merged = new Tree<T>();
            foreach (var id in Inputs)
            {
                if (document.Objects.Find(id)?.State.Data?.Tree() is not { } source) continue;
                var converted = Convert(source, error);
                for (var i = 0; i < converted.PathCount; i++)
                    merged.Add(converted.Paths[i], converted.Twigs[i]);
            }
            ((IHostParameter)this).Data = merged;
        }

        void IHostParameter.Restore(IReader reader)
        {
            if (reader.HasItem(new Name("Id"))) InstanceId = Guid.Parse(reader.String(new Name("Id")));
            if (reader.HasItem(new Name("UserName"))) UserName = reader.String(new Name("UserName"));
            if (reader.HasItem(new Name("Name")))
                _nomen = _nomen with { Name = reader.String(new Name("Name")), Info = reader.HasItem(new Name("Info")) ? reader.String(new Name("Info")) : _nomen.Info };
            Inputs.Clear();
            if (reader.HasItem(new Name("Sources")))
                foreach (var s in reader.String(new Name("Sources")).Split(';', StringSplitOptions.RemoveEmptyEntries))
                    Inputs.Add(Guid.Parse(s));
            if (reader.Chunk(new Name("Persistent")) is { } chunk)
                _persistent = Convert(Trees.Read(chunk), _ => { });
        }

        /// <summary>The tree with every item made a T; an item that cannot be is a null leaf and an error.</summary>
        private Tree<T> Convert(ITree tree, Action<string> error)
        {
            if (tree is Tree<T> same) return same;
            var converted = new Tree<T>();
            for (var p = 0; p < tree.PathCount; p++)
            {
                var twig = tree.Twigs[p];
                var items = new T?[twig.LeafCount];
                var nulls = new bool[twig.LeafCount];
                for (var i = 0; i < twig.LeafCount; i++)
                {
                    if (twig.NullAt(i) || twig.ItemAt(i) is not { } item)
                    {
                        nulls[i] = true;
                        continue;
                    }
                    if (ConversionServer.Convert(item, out T value, out var why))
                        items[i] = value;
                    else
                    {
                        nulls[i] = true;
                        error($"{_nomen.Name}: {why}");
                    }
                }
                converted.Add(tree.Paths[p], new Twig<T>(items, Enumerable.Range(0, twig.LeafCount).Select(twig.MetaAt), nulls));
            }
            return converted;
        }

        public override string ToString() => _nomen.Name;
    }

    /// <summary>A parameter that sets one of its component's settings; a component carries it as a pin.</summary>
    public abstract class Pin<T> : Parameter<T>, Components.IPin
    {
        protected Pin(Nomen nomen) : base(nomen, Access.Item) { }
        protected Pin(IReader reader) : base(reader) { }

        /// <summary>The pin's type id, as the components that support it name it.</summary>
        public virtual Guid PinTypeId => IoIdAttribute.Of(GetType()) ?? Guid.Empty;
    }

    /// <summary>Writes and reads a tree through the type assistants of its items.</summary>
    internal static class Trees
    {
        public static void Write(IWriter writer, ITree tree)
        {
            writer.String(new Name("Count"), tree.PathCount.ToString(CultureInfo.InvariantCulture));
            for (var p = 0; p < tree.PathCount; p++)
            {
                var chunk = writer.Chunk(new Name("Twig" + p));
                chunk.String(new Name("Path"), tree.Paths[p].ToString());
                var twig = tree.Twigs[p];
                chunk.String(new Name("Count"), twig.LeafCount.ToString(CultureInfo.InvariantCulture));
                for (var i = 0; i < twig.LeafCount; i++)
                {
                    if (twig.NullAt(i) || twig.ItemAt(i) is not { } item) continue;
                    if (TypeAssistantServer.FindByValue(item) is not { } assistant) continue;
                    if (assistant.Write(chunk, new Name("Item" + i), item))
                        chunk.String(new Name("Type" + i), assistant.Type.FullName!);
                }
            }
        }

        public static ITree Read(IReader reader)
        {
            var tree = new Tree<object>();
            var count = int.Parse(reader.String(new Name("Count")), CultureInfo.InvariantCulture);
            for (var p = 0; p < count; p++)
            {
                if (reader.Chunk(new Name("Twig" + p)) is not { } chunk) continue;
                var path = new Path(chunk.String(new Name("Path")).Trim('{', '}').Split(';').Select(int.Parse).ToArray());
                var leaves = int.Parse(chunk.String(new Name("Count")), CultureInfo.InvariantCulture);
                var items = new object?[leaves];
                for (var i = 0; i < leaves; i++)
                {
                    if (!chunk.HasItem(new Name("Type" + i))) continue;
                    var type = chunk.String(new Name("Type" + i));
                    var assistant = TypeAssistantServer.All.FirstOrDefault(a => a.Type.FullName == type);
                    if (assistant is not null && assistant.Read(chunk, new Name("Item" + i), out var item))
                        items[i] = item;
                }
                tree.Add(path, new Twig<object>(items));
            }
            return tree;
        }
    }
}

namespace Grasshopper2.Parameters.Standard
{
    using Grasshopper2.Types.Colour;
    using Rhino.Geometry;

    public class GenericParameter : Parameter<object>
    {
        public GenericParameter(Nomen nomen, Access access) : base(nomen, access) { }
        public GenericParameter(IReader reader) : base(reader) { }
    }

    public sealed class TextParameter : Parameter<string>
    {
        public TextParameter(Nomen nomen, Access access) : base(nomen, access) { }
        public TextParameter(IReader reader) : base(reader) { }
    }

    public sealed class NumberParameter : Parameter<double>
    {
        public NumberParameter(Nomen nomen, Access access) : base(nomen, access) { }
        public NumberParameter(IReader reader) : base(reader) { }
    }

    public sealed class IntegerParameter : Parameter<int>
    {
        public IntegerParameter(Nomen nomen, Access access) : base(nomen, access) { }
        public IntegerParameter(IReader reader) : base(reader) { }
    }

    public sealed class BooleanParameter : Parameter<bool>
    {
        public BooleanParameter(Nomen nomen, Access access) : base(nomen, access) { }
        public BooleanParameter(IReader reader) : base(reader) { }
    }

    public sealed class VectorParameter : Parameter<Vector3d>
    {
        public VectorParameter(Nomen nomen, Access access) : base(nomen, access) { }
        public VectorParameter(IReader reader) : base(reader) { }
    }

    public sealed class PointParameter : Parameter<Point3d>
    {
        public PointParameter(Nomen nomen, Access access) : base(nomen, access) { }
        public PointParameter(IReader reader) : base(reader) { }
    }

    public sealed class PlaneParameter : Parameter<Plane>
    {
        public PlaneParameter(Nomen nomen, Access access) : base(nomen, access) { }
        public PlaneParameter(IReader reader) : base(reader) { }
    }

    public sealed class CurveParameter : Parameter<Curve>
    {
        public CurveParameter(Nomen nomen, Access access) : base(nomen, access) { }
        public CurveParameter(IReader reader) : base(reader) { }
    }

    public sealed class MeshParameter : Parameter<Mesh>
    {
        public MeshParameter(Nomen nomen, Access access) : base(nomen, access) { }
        public MeshParameter(IReader reader) : base(reader) { }
    }

    public sealed class IntervalParameter : Parameter<Interval>
    {
        public IntervalParameter(Nomen nomen, Access access) : base(nomen, access) { }
        public IntervalParameter(IReader reader) : base(reader) { }
    }

    public sealed class ColourParameter : Parameter<Colour>
    {
        public ColourParameter(Nomen nomen, Access access) : base(nomen, access) { }
        public ColourParameter(IReader reader) : base(reader) { }
    }

    public class GradientParameter : Parameter<Gradient>
    {
        public GradientParameter(Nomen nomen, Access access) : base(nomen, access) { }
        public GradientParameter(IReader reader) : base(reader) { }
    }

    /// <summary>The pin that sets the length unit a component reads geometry in.</summary>
    [IoId("4b1c9e2a-7d35-4f08-b6a1-3c2e9f5d7a10")]
    public sealed class UnitSystemPin : Pin<Rhino.UnitSystem>
    {
        public static readonly Guid Id = new("4b1c9e2a-7d35-4f08-b6a1-3c2e9f5d7a10");
        public UnitSystemPin() : base(new Nomen("Unit system", "The length unit geometry is read in.")) => Set(Rhino.UnitSystem.Meters);
        public UnitSystemPin(IReader reader) : base(reader) { }
    }

    /// <summary>The pin that states the absolute tolerance a component works to.</summary>
    [IoId("4b1c9e2a-7d35-4f08-b6a1-3c2e9f5d7a11")]
    public sealed class AbsoluteTolerancePin : Pin<double>
    {
        public static readonly Guid Id = new("4b1c9e2a-7d35-4f08-b6a1-3c2e9f5d7a11");
        public AbsoluteTolerancePin() : base(new Nomen("Absolute tolerance", "The tolerance, in the length unit.")) => Set(0.001);
        public AbsoluteTolerancePin(IReader reader) : base(reader) { }
    }

    /// <summary>The pin that sets the gradient a component colours its preview with.</summary>
    [IoId("4b1c9e2a-7d35-4f08-b6a1-3c2e9f5d7a12")]
    public sealed class DisplayGradientPin : Pin<Gradient>
    {
        public static readonly Guid Id = new("4b1c9e2a-7d35-4f08-b6a1-3c2e9f5d7a12");
        public DisplayGradientPin() : base(new Nomen("Display gradient", "The gradient previews are coloured with.")) { }
        public DisplayGradientPin(IReader reader) : base(reader) { }
    }
}
