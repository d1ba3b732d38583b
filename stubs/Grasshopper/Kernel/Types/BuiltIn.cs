// Stands in for Grasshopper 1's built-in goo types (Grasshopper.Kernel.Types): text, numbers, geometry, colours,
// intervals and the wrapper for any other object, each converting through GH_Convert.
using System.Drawing;
using System.Globalization;
using GH_IO.Serialization;
using Rhino.FileIO;
using Rhino.Geometry;
using Rhino.Runtime;

namespace Grasshopper.Kernel.Types;

/// <summary>A built-in goo: valid when it holds a value, converting both ways through GH_Convert.</summary>
public abstract class GH_BuiltIn<T> : GH_Goo<T>
{
    protected GH_BuiltIn() { }
    protected GH_BuiltIn(T value) : base(value) { }
    public override bool IsValid => m_value is not null;
    public override string TypeDescription => "Contains " + TypeName.ToLowerInvariant();
    public override string ToString() => m_value is IFormattable f ? f.ToString(null, CultureInfo.InvariantCulture) : m_value?.ToString() ?? "null";
    public override bool CastTo<Q>(ref Q target) => GH_Convert.Cast(m_value, ref target);
    public override bool CastFrom(object source)
    {
        T value = default!;
        if (!GH_Convert.Cast(source, ref value)) return false;
        m_value = value;
        return true;
    }
}

public sealed class GH_String : GH_BuiltIn<string>
{
    public GH_String() : base("") { }
    public GH_String(string text) : base(text) { }
    public override string TypeName => "Text";
    public override IGH_Goo Duplicate() => new GH_String(m_value);
    public override string ToString() => m_value ?? "";
    public override bool Write(GH_IWriter writer) { writer.SetString("text", m_value ?? ""); return true; }
    public override bool Read(GH_IReader reader) { m_value = reader.GetString("text"); return true; }
}

public sealed class GH_Number : GH_BuiltIn<double>
{
    public GH_Number() { }
    public GH_Number(double value) : base(value) { }
    public override bool IsValid => !double.IsNaN(m_value);
    public override string TypeName => "Number";
    public override IGH_Goo Duplicate() => new GH_Number(m_value);
    public override bool Write(GH_IWriter writer) { writer.SetDouble("number", m_value); return true; }
    public override bool Read(GH_IReader reader) { m_value = reader.GetDouble("number"); return true; }
}

public sealed class GH_Integer : GH_BuiltIn<int>
{
    public GH_Integer() { }
    public GH_Integer(int value) : base(value) { }
    public override string TypeName => "Integer";
    public override IGH_Goo Duplicate() => new GH_Integer(m_value);
    public override bool Write(GH_IWriter writer) { writer.SetInt32("number", m_value); return true; }
    public override bool Read(GH_IReader reader) { m_value = reader.GetInt32("number"); return true; }
}

public sealed class GH_Boolean : GH_BuiltIn<bool>
{
    public GH_Boolean() { }
    public GH_Boolean(bool value) : base(value) { }
    public override string TypeName => "Boolean";
    public override string ToString() => m_value ? "True" : "False";
    public override IGH_Goo Duplicate() => new GH_Boolean(m_value);
    public override bool Write(GH_IWriter writer) { writer.SetBoolean("boolean", m_value); return true; }
    public override bool Read(GH_IReader reader) { m_value = reader.GetBoolean("boolean"); return true; }
}

public sealed class GH_Colour : GH_BuiltIn<Color>
{
    public GH_Colour() { }
    public GH_Colour(Color colour) : base(colour) { }
    public override string TypeName => "Colour";
    public override string ToString() => $"{m_value.R},{m_value.G},{m_value.B}";
    public override IGH_Goo Duplicate() => new GH_Colour(m_value);
    public override bool Write(GH_IWriter writer) { writer.SetInt32("argb", m_value.ToArgb()); return true; }
    public override bool Read(GH_IReader reader) { m_value = Color.FromArgb(reader.GetInt32("argb")); return true; }
}

public sealed class GH_Interval : GH_BuiltIn<Interval>
{
    public GH_Interval() { }
    public GH_Interval(Interval interval) : base(interval) { }
    public override bool IsValid => m_value.IsValid;
    public override string TypeName => "Domain";
    public override string ToString() => string.Create(CultureInfo.InvariantCulture, $"{m_value.T0} To {m_value.T1}");
    public override IGH_Goo Duplicate() => new GH_Interval(m_value);
    public override bool Write(GH_IWriter writer) { writer.SetDouble("t0", m_value.T0); writer.SetDouble("t1", m_value.T1); return true; }
    public override bool Read(GH_IReader reader) { m_value = new Interval(reader.GetDouble("t0"), reader.GetDouble("t1")); return true; }
}

/// <summary>Any object that has no goo of its own.</summary>
public sealed class GH_ObjectWrapper : GH_Goo<object>
{
    public GH_ObjectWrapper() { }
    public GH_ObjectWrapper(object value) : base(value) { }
    public override bool IsValid => m_value is not null;
    public override string TypeName => m_value is null ? "Null" : m_value.GetType().Name;
    public override string TypeDescription => "A wrapped " + TypeName;
    public override string ToString() => m_value?.ToString() ?? "null";
    public override IGH_Goo Duplicate() => new GH_ObjectWrapper(m_value);
    public override bool CastFrom(object source) { m_value = source is IGH_Goo g ? g.ScriptVariable() : source; return true; }
    public override bool CastTo<Q>(ref Q target) => GH_Convert.Cast(m_value, ref target);
}

/// <summary>A built-in geometric goo.</summary>
public abstract class GH_BuiltInGeometry<T> : GH_GeometricGoo<T>
{
    protected GH_BuiltInGeometry() { }
    protected GH_BuiltInGeometry(T value) : base(value) { }
    public override bool IsValid => m_value is not null;
    public override string ToString() => m_value is IFormattable f ? f.ToString(null, CultureInfo.InvariantCulture) : m_value?.ToString() ?? "null";
    public override bool CastTo<Q>(ref Q target) => GH_Convert.Cast(m_value, ref target);
    public override bool CastFrom(object source)
    {
        T value = default!;
        if (!GH_Convert.Cast(source, ref value)) return false;
        m_value = value;
        return true;
    }
    public override BoundingBox GetBoundingBox(Transform xform)
    {
        var box = Boundingbox;
        if (box.IsValid) box.Transform(xform);
        return box;
    }

    /// <summary>The numbers a value is saved as, and the value made again from them.</summary>
    protected virtual double[] Numbers => [];
    protected virtual T FromNumbers(double[] n) => m_value;
    public override bool Write(GH_IWriter writer)
    {
        writer.SetString("numbers", string.Join(" ", Numbers.Select(n => n.ToString("R", CultureInfo.InvariantCulture))));
        return true;
    }
    public override bool Read(GH_IReader reader)
    {
        m_value = FromNumbers(reader.GetString("numbers").Split(' ').Select(n => double.Parse(n, CultureInfo.InvariantCulture)).ToArray());
        return true;
    }
    protected static double[] Of(Plane p) => [p.OriginX, p.OriginY, p.OriginZ, p.XAxis.X, p.XAxis.Y, p.XAxis.Z, p.YAxis.X, p.YAxis.Y, p.YAxis.Z];
    protected static Plane PlaneOf(double[] n) => new(new Point3d(n[0], n[1], n[2]), new Vector3d(n[3], n[4], n[5]), new Vector3d(n[6], n[7], n[8]));
}

/// <summary>A goo around a piece of Rhino geometry held by reference.</summary>
public abstract class GH_BuiltInBase<T> : GH_BuiltInGeometry<T> where T : GeometryBase
{
    protected GH_BuiltInBase() { }
    protected GH_BuiltInBase(T value) : base(value) { }
    protected abstract GH_BuiltInBase<T> Wrap(T value);
    /// <summary>
    /// This gives only the type name, or "Null Curve" and the like when empty. Grasshopper's text
    /// instead describes the geometry, such as "Closed Brep" or a mesh's vertex and face counts.
    /// </summary>
    public override string ToString() => m_value is null ? "Null " + TypeName : TypeName;
    public override BoundingBox Boundingbox => m_value?.GetBoundingBox(true) ?? BoundingBox.Empty;
    public override BoundingBox GetBoundingBox(Transform xform) => m_value?.GetBoundingBox(xform) ?? BoundingBox.Empty;
    public override IGH_GeometricGoo DuplicateGeometry() => Wrap((T)m_value?.Duplicate()!);
    public override IGH_GeometricGoo Transform(Transform xform)
    {
        if (m_value?.Duplicate() is not T copy) return null!;
        copy.Transform(xform);
        return Wrap(copy);
    }
    public override IGH_GeometricGoo Morph(SpaceMorph xmorph)
    {
        if (m_value?.Duplicate() is not T copy) return null!;
        return xmorph.Morph(copy) ? Wrap(copy) : null!;
    }
    /// <summary>
    /// Geometry is saved here as Rhino's JSON text under "geometry", unlike Grasshopper, which
    /// stores a binary OpenNURBS archive. A chunk written by Grasshopper therefore has no
    /// "geometry" item, and Read leaves the value null.
    /// </summary>
    public override bool Write(GH_IWriter writer)
    {
        if (m_value is not null) writer.SetString("geometry", m_value.ToJSON(new SerializationOptions()));
        return true;
    }
    public override bool Read(GH_IReader reader)
    {
        m_value = reader.ItemExists("geometry") ? CommonObject.FromJSON(reader.GetString("geometry")) as T : null!;
        return true;
    }
}

public sealed class GH_Curve : GH_BuiltInBase<Curve>
{
    public GH_Curve() { }
    public GH_Curve(Curve curve) : base(curve) { }
    public override string TypeName => "Curve";
    protected override GH_BuiltInBase<Curve> Wrap(Curve value) => new GH_Curve(value);
}

public sealed class GH_Brep : GH_BuiltInBase<Brep>
{
    public GH_Brep() { }
    public GH_Brep(Brep brep) : base(brep) { }
    public override string TypeName => "Brep";
    protected override GH_BuiltInBase<Brep> Wrap(Brep value) => new GH_Brep(value);
}

/// <summary>A single-face brep.</summary>
public sealed class GH_Surface : GH_BuiltInBase<Brep>
{
    public GH_Surface() { }
    /// <summary>
    /// Nothing in this class checks that the brep has a single face. Grasshopper's surface goo, by
    /// contrast, turns down a brep of several faces when casting.
    /// </summary>
    public GH_Surface(Brep brep) : base(brep) { }
    public override string TypeName => "Surface";
    protected override GH_BuiltInBase<Brep> Wrap(Brep value) => new GH_Surface(value);
}

public sealed class GH_Mesh : GH_BuiltInBase<Mesh>
{
    public GH_Mesh() { }
    public GH_Mesh(Mesh mesh) : base(mesh) { }
    public override string TypeName => "Mesh";
    protected override GH_BuiltInBase<Mesh> Wrap(Mesh value) => new GH_Mesh(value);
}

public sealed class GH_Point : GH_BuiltInGeometry<Point3d>
{
    public GH_Point() { m_value = Point3d.Unset; }
    public GH_Point(Point3d point) : base(point) { }
    public override bool IsValid => m_value.IsValid;
    public override string TypeName => "Point";
    public override BoundingBox Boundingbox => new(m_value, m_value);
    public override IGH_GeometricGoo DuplicateGeometry() => new GH_Point(m_value);
    public override IGH_GeometricGoo Transform(Transform xform) { var p = m_value; p.Transform(xform); return new GH_Point(p); }
    public override IGH_GeometricGoo Morph(SpaceMorph xmorph) => new GH_Point(xmorph.MorphPoint(m_value));
    protected override double[] Numbers => [m_value.X, m_value.Y, m_value.Z];
    protected override Point3d FromNumbers(double[] n) => new(n[0], n[1], n[2]);
}

public sealed class GH_Vector : GH_BuiltInGeometry<Vector3d>
{
    public GH_Vector() { }
    public GH_Vector(Vector3d vector) : base(vector) { }
    public override bool IsValid => m_value.IsValid;
    public override string TypeName => "Vector";
    public override BoundingBox Boundingbox => new(Point3d.Origin, new Point3d(m_value));
    public override IGH_GeometricGoo DuplicateGeometry() => new GH_Vector(m_value);
    public override IGH_GeometricGoo Transform(Transform xform) { var v = m_value; v.Transform(xform); return new GH_Vector(v); }
    public override IGH_GeometricGoo Morph(SpaceMorph xmorph) => new GH_Vector(xmorph.MorphPoint(new Point3d(m_value)) - Point3d.Origin);
    protected override double[] Numbers => [m_value.X, m_value.Y, m_value.Z];
    protected override Vector3d FromNumbers(double[] n) => new(n[0], n[1], n[2]);
}

public sealed class GH_Plane : GH_BuiltInGeometry<Plane>
{
    public GH_Plane() { m_value = Plane.WorldXY; }
    public GH_Plane(Plane plane) : base(plane) { }
    public override bool IsValid => m_value.IsValid;
    public override string TypeName => "Plane";
    public override BoundingBox Boundingbox => new(m_value.Origin, m_value.Origin);
    public override IGH_GeometricGoo DuplicateGeometry() => new GH_Plane(m_value);
    public override IGH_GeometricGoo Transform(Transform xform) { var p = m_value; p.Transform(xform); return new GH_Plane(p); }
    public override IGH_GeometricGoo Morph(SpaceMorph xmorph)
    {
        var p = m_value;
        p.Origin = xmorph.MorphPoint(p.Origin);
        return new GH_Plane(p);
    }
    protected override double[] Numbers => Of(m_value);
    protected override Plane FromNumbers(double[] n) => PlaneOf(n);
}

public sealed class GH_Line : GH_BuiltInGeometry<Line>
{
    public GH_Line() { }
    public GH_Line(Line line) : base(line) { }
    public override bool IsValid => m_value.IsValid;
    public override string TypeName => "Line";
    public override BoundingBox Boundingbox => m_value.BoundingBox;
    public override IGH_GeometricGoo DuplicateGeometry() => new GH_Line(m_value);
    public override IGH_GeometricGoo Transform(Transform xform) { var l = m_value; l.Transform(xform); return new GH_Line(l); }
    public override IGH_GeometricGoo Morph(SpaceMorph xmorph) => new GH_Line(new Line(xmorph.MorphPoint(m_value.From), xmorph.MorphPoint(m_value.To)));
    protected override double[] Numbers => [m_value.FromX, m_value.FromY, m_value.FromZ, m_value.ToX, m_value.ToY, m_value.ToZ];
    protected override Line FromNumbers(double[] n) => new(n[0], n[1], n[2], n[3], n[4], n[5]);
}

public sealed class GH_Arc : GH_BuiltInGeometry<Arc>
{
    public GH_Arc() { }
    public GH_Arc(Arc arc) : base(arc) { }
    public override bool IsValid => m_value.IsValid;
    public override string TypeName => "Arc";
    public override BoundingBox Boundingbox => new ArcCurve(m_value).GetBoundingBox(true);
    public override IGH_GeometricGoo DuplicateGeometry() => new GH_Arc(m_value);
    public override IGH_GeometricGoo Transform(Transform xform) { var a = m_value; a.Transform(xform); return new GH_Arc(a); }
    public override IGH_GeometricGoo Morph(SpaceMorph xmorph) => new GH_Curve(new ArcCurve(m_value)).Morph(xmorph);
    protected override double[] Numbers => [.. Of(m_value.Plane), m_value.Radius, m_value.StartAngle, m_value.EndAngle];
    protected override Arc FromNumbers(double[] n) => new(new Circle(PlaneOf(n), n[9]), new Interval(n[10], n[11]));
}

public sealed class GH_Circle : GH_BuiltInGeometry<Circle>
{
    public GH_Circle() { }
    public GH_Circle(Circle circle) : base(circle) { }
    public override bool IsValid => m_value.IsValid;
    public override string TypeName => "Circle";
    public override BoundingBox Boundingbox => new ArcCurve(m_value).GetBoundingBox(true);
    public override IGH_GeometricGoo DuplicateGeometry() => new GH_Circle(m_value);
    public override IGH_GeometricGoo Transform(Transform xform) { var c = m_value; c.Transform(xform); return new GH_Circle(c); }
    public override IGH_GeometricGoo Morph(SpaceMorph xmorph) => new GH_Curve(new ArcCurve(m_value)).Morph(xmorph);
    protected override double[] Numbers => [.. Of(m_value.Plane), m_value.Radius];
    protected override Circle FromNumbers(double[] n) => new(PlaneOf(n), n[9]);
}

public sealed class GH_Rectangle : GH_BuiltInGeometry<Rectangle3d>
{
    public GH_Rectangle() { }
    public GH_Rectangle(Rectangle3d rectangle) : base(rectangle) { }
    public override bool IsValid => m_value.IsValid;
    public override string TypeName => "Rectangle";
    public override BoundingBox Boundingbox => m_value.ToNurbsCurve().GetBoundingBox(true);
    public override IGH_GeometricGoo DuplicateGeometry() => new GH_Rectangle(m_value);
    public override IGH_GeometricGoo Transform(Transform xform) => new GH_Curve(m_value.ToNurbsCurve()).Transform(xform);
    public override IGH_GeometricGoo Morph(SpaceMorph xmorph) => new GH_Curve(m_value.ToNurbsCurve()).Morph(xmorph);
    protected override double[] Numbers => [.. Of(m_value.Plane), m_value.X.T0, m_value.X.T1, m_value.Y.T0, m_value.Y.T1];
    protected override Rectangle3d FromNumbers(double[] n) => new(PlaneOf(n), new Interval(n[9], n[10]), new Interval(n[11], n[12]));
}
