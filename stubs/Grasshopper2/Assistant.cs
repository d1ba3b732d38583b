// Stand-in for Grasshopper 2's type assistants (Grasshopper2.Types.Assistant): what the host asks of a
// type to describe, draw, transform, bake and store its values, the server that finds the assistant of a
// type or value, and the host's own assistants for the standard types.
using System.Globalization;
using Grasshopper2.Data;
using Grasshopper2.Data.Meta;
using Grasshopper2.Display;
using GrasshopperIO;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Grasshopper2.Types.Assistant;

public interface ITypeAssistant
{
    Type Type { get; }
    string Name { get; }
    object? Copy(object instance);
    string DescribePrimary(IPear pear);
    void Draw(IPear pear, DisplayBag bag);
    IEnumerable<GeometryBase> ToGeometry(IPear pear);
    object Transform(object instance, Transform matrix);
    object Deform(object instance, SpaceMorph morph);
    BoundingBox BoundingBox(object instance);
    BoundingBox TransformBox(object instance, Transform transformation);
    bool Write(IWriter writer, Name location, object instance);
    bool Read(IReader reader, Name location, out object? instance);
    ObjectAttributes ModifyBakeAttributes(IPear pear, RhinoDoc document, ObjectAttributes initial);
}

/// <summary>Values whose two ends the host can read.</summary>
public interface ICurveAssistant : ITypeAssistant
{
    void GetEndPoints(object instance, ref Point3d start, ref Point3d end);
}

/// <summary>The assistant of one type; every member has a plain default a type may override.</summary>
public abstract class TypeAssistant<T> : ITypeAssistant
{
    protected TypeAssistant(string name) => Name = name;

    public string Name { get; }
    public Type Type => typeof(T);

    public virtual T Copy(T instance) => instance;
    public virtual string DescribePrimary(Pear<T> pear) => pear.Item?.ToString() ?? "";
    public virtual void Draw(Pear<T> pear, DisplayBag bag) { }
    public virtual IEnumerable<GeometryBase> ToGeometry(Pear<T> pear) => [];
    public virtual object Transform(T instance, Transform matrix) => instance!;
    public virtual object Deform(T instance, SpaceMorph morph) => instance!;
    public virtual BoundingBox BoundingBox(T instance) => global::Rhino.Geometry.BoundingBox.Empty;

    public virtual BoundingBox TransformBox(T instance, Transform transformation)
    {
        var box = BoundingBox(instance);
        if (!box.IsValid) return box;
        box.Transform(transformation);
        return box;
    }

    public virtual bool Write(IWriter writer, Name location, T instance) => false;

    public virtual bool Read(IReader reader, Name location, out T instance)
    {
        instance = default!;
        return false;
    }

    /// <summary>
    /// The attributes a bake uses, from the item's meta: its name, its layer by full path (made where the document
    /// lacks it), its colour, and each other value, but for the display's, as user text under its meta name.
    /// </summary>
    public virtual ObjectAttributes ModifyBakeAttributes(Pear<T> pear, RhinoDoc document, ObjectAttributes initial)
    {
        if (pear.Meta is not { } meta) return initial;
        foreach (var name in meta.Names())
        {
            if (name.Equals(StandardNames.Rhino.Name) && meta.Get(name, out string text)) initial.Name = text;
            else if (name.Equals(StandardNames.Rhino.Layer) && meta.Get(name, out string path)) initial.LayerIndex = LayerIndex(document, path);
            else if (name.Equals(StandardNames.Display.Colour) && meta.Get(name, out Colour.Colour c))
            {
                initial.ObjectColor = System.Drawing.Color.FromArgb((int)(c.A * 255), (int)(c.R * 255), (int)(c.G * 255), (int)(c.B * 255));
                initial.ColorSource = ObjectColorSource.ColorFromObject;
            }
            else if (name[0] != "Display" && !name.Equals(StandardNames.Rhino.Id)) initial.SetUserString(name.ToString(), meta[name]!.ToString());
        }
        return initial;
    }

    /// <summary>The index of the layer at the full path, each level that the document lacks added.</summary>
    private static int LayerIndex(RhinoDoc document, string path)
    {
        var (index, parent) = (0, Guid.Empty);
        foreach (var name in path.Split(ModelComponent.NamePathSeparator))
        {
            index = document.Layers.FirstOrDefault(l => l.ParentLayerId == parent && l.Name == name)?.Index
                ?? document.Layers.Add(new Layer { Name = name, ParentLayerId = parent });
            parent = document.Layers[index].Id;
        }
        return index;
    }

    /// <summary>Picks a value of this type in Rhino; none by default.</summary>
    public virtual bool Pick(Pear<T> existing, out Pear<T> pear)
    {
        pear = existing;
        return false;
    }

    /// <summary>Finds the Rhino object a referenced value came from again; none by default.</summary>
    public virtual bool Link(Pear<T> existing, out IPear relinked, RhinoDoc document)
    {
        relinked = existing;
        return false;
    }

    object? ITypeAssistant.Copy(object instance) => Copy((T)instance);
    string ITypeAssistant.DescribePrimary(IPear pear) => DescribePrimary(Pear<T>.From(pear));
    void ITypeAssistant.Draw(IPear pear, DisplayBag bag) => Draw(Pear<T>.From(pear), bag);
    IEnumerable<GeometryBase> ITypeAssistant.ToGeometry(IPear pear) => ToGeometry(Pear<T>.From(pear));
    object ITypeAssistant.Transform(object instance, Transform matrix) => Transform((T)instance, matrix);
    object ITypeAssistant.Deform(object instance, SpaceMorph morph) => Deform((T)instance, morph);
    BoundingBox ITypeAssistant.BoundingBox(object instance) => BoundingBox((T)instance);
    BoundingBox ITypeAssistant.TransformBox(object instance, Transform transformation) => TransformBox((T)instance, transformation);
    bool ITypeAssistant.Write(IWriter writer, Name location, object instance) => Write(writer, location, (T)instance);

    bool ITypeAssistant.Read(IReader reader, Name location, out object? instance)
    {
        var read = Read(reader, location, out T value);
        instance = value;
        return read;
    }

    ObjectAttributes ITypeAssistant.ModifyBakeAttributes(IPear pear, RhinoDoc document, ObjectAttributes initial) =>
        ModifyBakeAttributes(Pear<T>.From(pear), document, initial);
}

/// <summary>Keeps the assistant of every type: the host's own, and those plug-ins register.</summary>
public static class TypeAssistantServer
{
    private static readonly List<ITypeAssistant> Assistants =
    [
        new TextAssistant(), new NumberAssistant(), new IntegerAssistant(), new BooleanAssistant(),
        new PointAssistant(), new VectorAssistant(), new PlaneAssistant(), new IntervalAssistant(),
        new CurveAssistant(), new LineAssistant(), new PolylineAssistant(), new MeshAssistant(), new BrepAssistant(),
        new ColourAssistant(), new GradientAssistant(),
    ];

    public static IReadOnlyList<ITypeAssistant> All
    {
        get { lock (Assistants) return Assistants.ToList(); }
    }

    /// <summary>Adds an assistant; a type that already has one throws.</summary>
    public static void Register(ITypeAssistant assistant)
    {
        lock (Assistants)
        {
            if (Assistants.Any(a => a.Type == assistant.Type))
                throw new InvalidOperationException($"The type {assistant.Type.Name} already has an assistant.");
            Assistants.Add(assistant);
        }
    }

    /// <summary>The assistant of the type, else of its nearest base type that has one; null where none has.</summary>
    public static ITypeAssistant? FindByType(Type type)
    {
        lock (Assistants)
        {
            for (var t = type; t is not null; t = t.BaseType)
                if (Assistants.FirstOrDefault(a => a.Type == t) is { } found)
                    return found;
        }
        return null;
    }

    public static ITypeAssistant? FindByValue(object value) => value is null ? null : FindByType(value.GetType());
}

/// <summary>What the host does with a parameter's items through their assistants: draws them in the viewport,
/// and bakes them into a Rhino document with the attributes each assistant gives.</summary>
public static class ParameterItems
{
    private static IEnumerable<(IPear Pear, ITypeAssistant Assistant)> Pears(Parameters.IParameter parameter)
    {
        if (parameter.State.Data?.Tree() is not { } tree) yield break;
        foreach (var twig in tree.Twigs)
            for (var i = 0; i < twig.LeafCount; i++)
                if (!twig.NullAt(i) && twig.ItemAt(i) is { } item && TypeAssistantServer.FindByValue(item) is { } assistant)
                    yield return (Garden.IPear(item, twig.MetaAt(i)), assistant);
    }

    /// <summary>The preview of the parameter's items.</summary>
    public static DisplayBag Draw(Parameters.IParameter parameter)
    {
        var bag = new DisplayBag();
        foreach (var (pear, assistant) in Pears(parameter)) assistant.Draw(pear, bag);
        return bag;
    }

    /// <summary>Bakes the parameter's items; the ids of the Rhino objects added, in order.</summary>
    public static List<Guid> Bake(Parameters.IParameter parameter, RhinoDoc document)
    {
        var ids = new List<Guid>();
        foreach (var (pear, assistant) in Pears(parameter))
            foreach (var geometry in assistant.ToGeometry(pear))
                ids.Add(document.Objects.Add(geometry, assistant.ModifyBakeAttributes(pear, document, document.CreateDefaultAttributes())));
        return ids;
    }
}

internal static class Numbers
{
    public static string Join(params double[] values) => string.Join(" ", values.Select(v => v.ToString("R", CultureInfo.InvariantCulture)));

    public static double[]? Split(IReader reader, Name location, int count)
    {
        if (!reader.HasItem(location)) return null;
        var parts = reader.String(location).Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length != count) return null;
        var values = new double[count];
        for (var i = 0; i < count; i++)
            if (!double.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out values[i])) return null;
        return values;
    }
}

internal sealed class TextAssistant() : TypeAssistant<string>("text")
{
    public override bool Write(IWriter writer, Name location, string instance)
    {
        writer.String(location, instance);
        return true;
    }

    public override bool Read(IReader reader, Name location, out string instance)
    {
        instance = reader.HasItem(location) ? reader.String(location) : null!;
        return instance is not null;
    }
}

internal sealed class NumberAssistant() : TypeAssistant<double>("number")
{
    public override bool Write(IWriter writer, Name location, double instance)
    {
        writer.String(location, Numbers.Join(instance));
        return true;
    }

    public override bool Read(IReader reader, Name location, out double instance)
    {
        instance = Numbers.Split(reader, location, 1) is [var x] ? x : double.NaN;
        return !double.IsNaN(instance);
    }
}

internal sealed class IntegerAssistant() : TypeAssistant<int>("integer")
{
    public override bool Write(IWriter writer, Name location, int instance)
    {
        writer.String(location, instance.ToString(CultureInfo.InvariantCulture));
        return true;
    }

    public override bool Read(IReader reader, Name location, out int instance)
    {
        instance = 0;
        return reader.HasItem(location) && int.TryParse(reader.String(location), NumberStyles.Integer, CultureInfo.InvariantCulture, out instance);
    }
}

internal sealed class BooleanAssistant() : TypeAssistant<bool>("boolean")
{
    public override bool Write(IWriter writer, Name location, bool instance)
    {
        writer.Boolean(location, instance);
        return true;
    }

    public override bool Read(IReader reader, Name location, out bool instance)
    {
        instance = reader.HasItem(location) && reader.Boolean(location);
        return reader.HasItem(location);
    }
}

internal sealed class PointAssistant() : TypeAssistant<Point3d>("point")
{
    public override void Draw(Pear<Point3d> pear, DisplayBag bag) => bag.AddPoint(pear);
    public override IEnumerable<GeometryBase> ToGeometry(Pear<Point3d> pear) => [new Point(pear.Item)];
    public override BoundingBox BoundingBox(Point3d instance) => new(instance, instance);

    public override object Transform(Point3d instance, Transform matrix)
    {
        instance.Transform(matrix);
        return instance;
    }

    public override object Deform(Point3d instance, SpaceMorph morph) => morph.MorphPoint(instance);

    public override bool Write(IWriter writer, Name location, Point3d instance)
    {
        writer.String(location, Numbers.Join(instance.X, instance.Y, instance.Z));
        return true;
    }

    public override bool Read(IReader reader, Name location, out Point3d instance)
    {
        instance = Numbers.Split(reader, location, 3) is [var x, var y, var z] ? new Point3d(x, y, z) : Point3d.Unset;
        return instance.IsValid;
    }
}

internal sealed class VectorAssistant() : TypeAssistant<Vector3d>("vector")
{
    public override object Transform(Vector3d instance, Transform matrix)
    {
        instance.Transform(matrix);
        return instance;
    }

    public override bool Write(IWriter writer, Name location, Vector3d instance)
    {
        writer.String(location, Numbers.Join(instance.X, instance.Y, instance.Z));
        return true;
    }

    public override bool Read(IReader reader, Name location, out Vector3d instance)
    {
        instance = Numbers.Split(reader, location, 3) is [var x, var y, var z] ? new Vector3d(x, y, z) : Vector3d.Unset;
        return instance.IsValid;
    }
}

internal sealed class PlaneAssistant() : TypeAssistant<Plane>("plane")
{
    public override BoundingBox BoundingBox(Plane instance) => new(instance.Origin, instance.Origin);

    public override object Transform(Plane instance, Transform matrix)
    {
        instance.Transform(matrix);
        return instance;
    }

    public override bool Write(IWriter writer, Name location, Plane instance)
    {
        writer.String(location, Numbers.Join(instance.OriginX, instance.OriginY, instance.OriginZ,
            instance.XAxis.X, instance.XAxis.Y, instance.XAxis.Z, instance.YAxis.X, instance.YAxis.Y, instance.YAxis.Z));
        return true;
    }

    public override bool Read(IReader reader, Name location, out Plane instance)
    {
        instance = Numbers.Split(reader, location, 9) is { } v
            ? new Plane(new Point3d(v[0], v[1], v[2]), new Vector3d(v[3], v[4], v[5]), new Vector3d(v[6], v[7], v[8]))
            : Plane.Unset;
        return instance.IsValid;
    }
}

internal sealed class IntervalAssistant() : TypeAssistant<Interval>("interval")
{
    public override bool Write(IWriter writer, Name location, Interval instance)
    {
        writer.String(location, Numbers.Join(instance.T0, instance.T1));
        return true;
    }

    public override bool Read(IReader reader, Name location, out Interval instance)
    {
        instance = Numbers.Split(reader, location, 2) is [var a, var b] ? new Interval(a, b) : Interval.Unset;
        return instance.IsValid;
    }
}

internal sealed class CurveAssistant() : TypeAssistant<Curve>("curve"), ICurveAssistant
{
    public override void Draw(Pear<Curve> pear, DisplayBag bag) => bag.AddCurve(pear);
    public override IEnumerable<GeometryBase> ToGeometry(Pear<Curve> pear) => [pear.Item.DuplicateCurve()];
    public override BoundingBox BoundingBox(Curve instance) => instance.GetBoundingBox(true);
    public override bool Write(IWriter writer, Name location, Curve instance) => Stored.Write(writer, location, instance);
    public override bool Read(IReader reader, Name location, out Curve instance) => Stored.Read(reader, location, out instance);

    public override object Transform(Curve instance, Transform matrix)
    {
        var copy = instance.DuplicateCurve();
        copy.Transform(matrix);
        return copy;
    }

    public void GetEndPoints(object instance, ref Point3d start, ref Point3d end)
    {
        var curve = (Curve)instance;
        start = curve.PointAtStart;
        end = curve.PointAtEnd;
    }
}

internal sealed class LineAssistant() : TypeAssistant<Line>("line"), ICurveAssistant
{
    public override void Draw(Pear<Line> pear, DisplayBag bag) => bag.AddCurve(pear);
    public override IEnumerable<GeometryBase> ToGeometry(Pear<Line> pear) => [new LineCurve(pear.Item)];
    public override BoundingBox BoundingBox(Line instance) => new([instance.From, instance.To]);

    public override object Transform(Line instance, Transform matrix)
    {
        instance.Transform(matrix);
        return instance;
    }

    public void GetEndPoints(object instance, ref Point3d start, ref Point3d end)
    {
        var line = (Line)instance;
        start = line.From;
        end = line.To;
    }
}

internal sealed class PolylineAssistant() : TypeAssistant<Polyline>("polyline"), ICurveAssistant
{
    public override void Draw(Pear<Polyline> pear, DisplayBag bag) => bag.AddCurve(pear);
    public override IEnumerable<GeometryBase> ToGeometry(Pear<Polyline> pear) => [new PolylineCurve(pear.Item)];
    public override BoundingBox BoundingBox(Polyline instance) => new(instance);

    public void GetEndPoints(object instance, ref Point3d start, ref Point3d end)
    {
        var polyline = (Polyline)instance;
        start = polyline.First;
        end = polyline.Last;
    }
}

internal sealed class MeshAssistant() : TypeAssistant<Mesh>("mesh")
{
    public override void Draw(Pear<Mesh> pear, DisplayBag bag) => bag.AddMesh(pear);
    public override IEnumerable<GeometryBase> ToGeometry(Pear<Mesh> pear) => [pear.Item.DuplicateMesh()];
    public override BoundingBox BoundingBox(Mesh instance) => instance.GetBoundingBox(true);
    public override bool Write(IWriter writer, Name location, Mesh instance) => Stored.Write(writer, location, instance);
    public override bool Read(IReader reader, Name location, out Mesh instance) => Stored.Read(reader, location, out instance);
}

internal sealed class BrepAssistant() : TypeAssistant<Brep>("brep")
{
    public override void Draw(Pear<Brep> pear, DisplayBag bag) => bag.AddBrep(pear);
    public override IEnumerable<GeometryBase> ToGeometry(Pear<Brep> pear) => [pear.Item.DuplicateBrep()];
    public override BoundingBox BoundingBox(Brep instance) => instance.GetBoundingBox(true);
    public override bool Write(IWriter writer, Name location, Brep instance) => Stored.Write(writer, location, instance);
    public override bool Read(IReader reader, Name location, out Brep instance) => Stored.Read(reader, location, out instance);
}

/// <summary>Geometry kept in a file as openNURBS JSON, as Rhino3dm writes and reads it.</summary>
internal static class Stored
{
    public static bool Write(IWriter writer, Name location, GeometryBase instance)
    {
        writer.String(location, instance.ToJSON(new Rhino.FileIO.SerializationOptions()));
        return true;
    }

    public static bool Read<T>(IReader reader, Name location, out T instance) where T : GeometryBase
    {
        instance = (reader.HasItem(location) ? Rhino.Runtime.CommonObject.FromJSON(reader.String(location)) as T : null)!;
        return instance is not null;
    }
}

internal sealed class ColourAssistant() : TypeAssistant<Colour.Colour>("colour")
{
    public override bool Write(IWriter writer, Name location, Colour.Colour instance)
    {
        writer.String(location, Numbers.Join(instance.R, instance.G, instance.B, instance.A));
        return true;
    }

    public override bool Read(IReader reader, Name location, out Colour.Colour instance)
    {
        var v = Numbers.Split(reader, location, 4);
        instance = v is null ? default : Colour.Colour.FromRgb(v[0], v[1], v[2], v[3]);
        return v is not null;
    }
}

internal sealed class GradientAssistant() : TypeAssistant<Colour.Gradient>("gradient")
{
    public override bool Write(IWriter writer, Name location, Colour.Gradient instance)
    {
        if (instance is not Colour.GripGradient grip) return false;
        writer.String(location, Numbers.Join(grip.Grips.SelectMany(g => new double[] { g.T, g.Colour.ToArgb() }).ToArray()));
        return true;
    }

    public override bool Read(IReader reader, Name location, out Colour.Gradient instance)
    {
        instance = null!;
        if (!reader.HasItem(location)) return false;
        var parts = reader.String(location).Split(' ', StringSplitOptions.RemoveEmptyEntries)
            .Select(p => double.Parse(p, CultureInfo.InvariantCulture)).ToArray();
        if (parts.Length == 0 || parts.Length % 2 != 0) return false;
        instance = new Colour.GripGradient(Colour.Progression.Prism, Colour.Space3.Rgb,
            parts.Where((_, i) => i % 2 == 0), parts.Where((_, i) => i % 2 == 1).Select(a => Eto.Drawing.Color.FromArgb((int)a)));
        return true;
    }
}
