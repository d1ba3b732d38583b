// Stands in for Grasshopper 1's GH_Convert (Grasshopper.Kernel): the conversions between goo, plain values and
// Rhino geometry that casts and data access rely on.
using Color = System.Drawing.Color;
using System.Globalization;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Grasshopper.Kernel;

/// <summary>
/// Converts arbitrary values into goo, and converts goo back into numbers, text, points, vectors,
/// planes, intervals, colours, lines, curves and breps. Each converter first unwraps goo from this
/// assembly to its plain value through Plain and then matches on that value's type. Goo from any
/// other assembly falls back to its own CastTo. Cast picks a converter by the requested type. For a
/// concrete goo type with a parameterless constructor, it instead builds an instance and lets its
/// CastFrom try the raw value, then the unwrapped one.
/// </summary>
public static class GH_Convert
{
    /// <summary>A value as goo: itself when it already is one, else the built-in goo for its type, else a wrapper.</summary>
    public static IGH_Goo ToGoo(object data) => data switch
    {
        null => null!,
        IGH_Goo goo => goo,
        string s => new GH_String(s),
        double d => new GH_Number(d),
        float f => new GH_Number(f),
        decimal m => new GH_Number((double)m),
        int i => new GH_Integer(i),
        long l => new GH_Integer((int)l),
        bool b => new GH_Boolean(b),
        Point3d p => new GH_Point(p),
        Point p => new GH_Point(p.Location),
        Vector3d v => new GH_Vector(v),
        Plane pl => new GH_Plane(pl),
        Line ln => new GH_Line(ln),
        Arc a => new GH_Arc(a),
        Circle c => new GH_Circle(c),
        Rectangle3d r => new GH_Rectangle(r),
        Interval iv => new GH_Interval(iv),
        Color col => new GH_Colour(col),
        Curve crv => new GH_Curve(crv),
        Brep brep => new GH_Brep(brep),
        Extrusion ex => new GH_Brep(ex.ToBrep(true)),
        Surface srf => new GH_Surface(srf.ToBrep()),
        Mesh mesh => new GH_Mesh(mesh),
        _ => new GH_ObjectWrapper(data),
    };

    /// <summary>The plain value inside a built-in goo; other goo stays as it is.</summary>
    static object Plain(object data) => data switch
    {
        GH_ObjectWrapper w => w.Value,
        IGH_Goo g when IsBuiltIn(g) => g.ScriptVariable(),
        _ => data,
    };

    static bool IsBuiltIn(IGH_Goo goo) => goo.GetType().Assembly == typeof(GH_Convert).Assembly;

    /// <summary>A value as a Q: the value itself, a conversion of it, or what a plug-in goo casts itself to.</summary>
    public static bool Cast<Q>(object data, ref Q target)
    {
        if (data is null) return false;
        if (data is Q same) { target = same; return true; }
        object value = Plain(data);
        if (value is Q plain) { target = plain; return true; }
        var type = typeof(Q);
        object? result = null;
        bool ok = false;
        if (typeof(IGH_Goo).IsAssignableFrom(type) && !type.IsAbstract && !type.IsInterface
            && type.GetConstructor(Type.EmptyTypes) is not null)
        {
            var goo = (IGH_Goo)Activator.CreateInstance(type)!;
            ok = goo.CastFrom(data) || (!ReferenceEquals(data, value) && goo.CastFrom(value));
            result = goo;
        }
        else if (type == typeof(IGH_Goo) || type == typeof(object)) { result = ToGoo(value); ok = result is not null; }
        else if (type == typeof(double)) { ok = ToDouble(value, out var d, GH_Conversion.Both); result = d; }
        else if (type == typeof(int)) { ok = ToInt32(value, out var i, GH_Conversion.Both); result = i; }
        else if (type == typeof(bool)) { ok = ToBoolean(value, out var b, GH_Conversion.Both); result = b; }
        else if (type == typeof(string)) { ok = ToString(value, out var s, GH_Conversion.Both); result = s; }
        else if (type == typeof(Point3d)) { var p = Point3d.Unset; ok = ToPoint3d(value, ref p, GH_Conversion.Both); result = p; }
        else if (type == typeof(Vector3d)) { ok = ToVector3d(value, out var v); result = v; }
        else if (type == typeof(Plane)) { ok = ToPlane(value, out var pl); result = pl; }
        else if (type == typeof(Interval)) { ok = ToInterval(value, out var iv); result = iv; }
        else if (type == typeof(Color)) { ok = ToColor(value, out var c); result = c; }
        else if (type == typeof(Line)) { ok = ToLine(value, out var l); result = l; }
        else if (typeof(Curve).IsAssignableFrom(type)) { Curve crv = null!; ok = ToCurve(value, ref crv, GH_Conversion.Both) && crv is Q; result = crv; }
        else if (type == typeof(Brep)) { Brep brep = null!; ok = ToBrep(value, ref brep, GH_Conversion.Both); result = brep; }
        else if (type == typeof(Mesh)) { ok = (result = value as Mesh ?? GooCast<Mesh>(value)) is not null; }
        else if (type == typeof(GeometryBase)) { ok = (result = value as GeometryBase ?? GooCast<GeometryBase>(value)) is not null; }
        else ok = (result = GooCast<Q>(value)) is not null;
        if (!ok || result is not Q q) return false;
        target = q;
        return true;
    }

    // What a plug-in goo casts itself to, or null.
    static T? GooCast<T>(object value)
    {
        if (value is not IGH_Goo goo || IsBuiltIn(goo)) return default;
        T target = default!;
        return goo.CastTo(ref target) ? target : default;
    }

    public static bool ToDouble(object data, out double value, GH_Conversion conversion)
    {
        value = 0;
        switch (Plain(data))
        {
            case double d: value = d; return true;
            case float f: value = f; return true;
            case int i: value = i; return true;
            case long l: value = l; return true;
            case decimal m: value = (double)m; return true;
            case bool b when conversion.HasFlag(GH_Conversion.Secondary): value = b ? 1 : 0; return true;
            case string s when conversion.HasFlag(GH_Conversion.Secondary):
                return double.TryParse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
            case IGH_Goo g when !IsBuiltIn(g):
                double t = 0;
                if (!g.CastTo(ref t)) return false;
                value = t;
                return true;
        }
        return false;
    }

    public static bool ToInt32(object data, out int value, GH_Conversion conversion)
    {
        value = 0;
        switch (Plain(data))
        {
            case int i: value = i; return true;
            case long l: value = (int)l; return true;
            case double d when conversion.HasFlag(GH_Conversion.Secondary): value = (int)Math.Round(d); return true;
            case bool b when conversion.HasFlag(GH_Conversion.Secondary): value = b ? 1 : 0; return true;
            case string s when conversion.HasFlag(GH_Conversion.Secondary):
                if (int.TryParse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value)) return true;
                if (double.TryParse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var d2)) { value = (int)Math.Round(d2); return true; }
                return false;
            case IGH_Goo g when !IsBuiltIn(g):
                int t = 0;
                if (!g.CastTo(ref t)) return false;
                value = t;
                return true;
        }
        return false;
    }

    public static bool ToBoolean(object data, out bool value, GH_Conversion conversion)
    {
        value = false;
        switch (Plain(data))
        {
            case bool b: value = b; return true;
            case int i when conversion.HasFlag(GH_Conversion.Secondary): value = i != 0; return true;
            case double d when conversion.HasFlag(GH_Conversion.Secondary): value = d != 0; return true;
            case string s when conversion.HasFlag(GH_Conversion.Secondary):
                switch (s.Trim().ToLowerInvariant())
                {
                    case "true" or "yes" or "y" or "1": value = true; return true;
                    case "false" or "no" or "n" or "0": value = false; return true;
                }
                return false;
            case IGH_Goo g when !IsBuiltIn(g):
                bool t = false;
                if (!g.CastTo(ref t)) return false;
                value = t;
                return true;
        }
        return false;
    }

    /// <summary>Text for a value: text itself, numbers in the invariant culture, and any other goo as it prints.</summary>
    public static bool ToString(object data, out string value, GH_Conversion conversion)
    {
        value = null!;
        switch (data)
        {
            case null: return false;
            case string s: value = s; return true;
            case GH_String gs: value = gs.Value; return value is not null;
        }
        if (!conversion.HasFlag(GH_Conversion.Secondary)) return false;
        var plain = Plain(data);
        value = plain switch
        {
            IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
            IGH_Goo goo => goo.ToString(),
            _ => plain?.ToString()!,
        };
        return value is not null;
    }

    public static bool ToPoint3d(object data, ref Point3d point, GH_Conversion conversion)
    {
        switch (Plain(data))
        {
            case Point3d p: point = p; return true;
            case Point pt: point = pt.Location; return true;
            case Point3f pf: point = new Point3d(pf.X, pf.Y, pf.Z); return true;
            case Vector3d v when conversion.HasFlag(GH_Conversion.Secondary): point = new Point3d(v); return true;
            case Plane pl when conversion.HasFlag(GH_Conversion.Secondary): point = pl.Origin; return true;
            case string s when conversion.HasFlag(GH_Conversion.Secondary):
                var parts = s.Trim('{', '}', '(', ')', ' ').Split(',');
                if (parts.Length != 3) return false;
                var xyz = new double[3];
                for (int i = 0; i < 3; i++)
                    if (!double.TryParse(parts[i].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out xyz[i])) return false;
                point = new Point3d(xyz[0], xyz[1], xyz[2]);
                return true;
            case IGH_Goo g when !IsBuiltIn(g):
                var t = Point3d.Unset;
                if (!g.CastTo(ref t)) return false;
                point = t;
                return true;
        }
        return false;
    }

    /// <summary>
    /// In this stub this conversion is private and takes no conversion level, whereas Grasshopper's
    /// GH_Convert exposes its vector conversion publicly with a GH_Conversion argument.
    /// </summary>
    static bool ToVector3d(object data, out Vector3d vector)
    {
        vector = Vector3d.Unset;
        switch (Plain(data))
        {
            case Vector3d v: vector = v; return true;
            case Point3d p: vector = new Vector3d(p); return true;
            case Line l: vector = l.Direction; return true;
            case IGH_Goo g when !IsBuiltIn(g):
                var t = Vector3d.Unset;
                if (!g.CastTo(ref t)) return false;
                vector = t;
                return true;
        }
        return false;
    }

    /// <summary>
    /// In this stub this conversion is private and takes no conversion level, whereas Grasshopper's
    /// GH_Convert exposes its plane conversion publicly with a GH_Conversion argument.
    /// </summary>
    static bool ToPlane(object data, out Plane plane)
    {
        plane = Plane.Unset;
        switch (Plain(data))
        {
            case Plane p: plane = p; return true;
            case Point3d pt: plane = new Plane(pt, Vector3d.ZAxis); return true;
            case Rectangle3d r: plane = r.Plane; return true;
            case Circle c: plane = c.Plane; return true;
            case Arc a: plane = a.Plane; return true;
            case IGH_Goo g when !IsBuiltIn(g):
                var t = Plane.Unset;
                if (!g.CastTo(ref t)) return false;
                plane = t;
                return true;
        }
        return false;
    }

    /// <summary>
    /// In this stub this conversion is private and takes no conversion level, whereas Grasshopper's
    /// GH_Convert exposes its interval conversion publicly with a GH_Conversion argument.
    /// </summary>
    static bool ToInterval(object data, out Interval interval)
    {
        interval = Interval.Unset;
        switch (Plain(data))
        {
            case Interval i: interval = i; return true;
            case double d: interval = new Interval(0, d); return true;
            case int n: interval = new Interval(0, n); return true;
            case string s:
                var parts = s.Split(["To", "to"], StringSplitOptions.TrimEntries);
                if (parts.Length == 1 && double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var one))
                { interval = new Interval(0, one); return true; }
                if (parts.Length == 2 && double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var a)
                    && double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var b))
                { interval = new Interval(a, b); return true; }
                return false;
            case IGH_Goo g when !IsBuiltIn(g):
                var t = Interval.Unset;
                if (!g.CastTo(ref t)) return false;
                interval = t;
                return true;
        }
        return false;
    }

    /// <summary>
    /// In this stub this conversion is private and takes no conversion level, whereas Grasshopper's
    /// GH_Convert exposes its colour conversion publicly with a GH_Conversion argument.
    /// </summary>
    static bool ToColor(object data, out Color colour)
    {
        colour = Color.Empty;
        switch (Plain(data))
        {
            case Color c: colour = c; return true;
            case int argb: colour = Color.FromArgb(argb); return true;
            case string s:
                var parts = s.Split(',');
                if (parts.Length is 3 or 4 && parts.All(p => int.TryParse(p.Trim(), out var v) && v is >= 0 and <= 255))
                {
                    var v = parts.Select(p => int.Parse(p.Trim())).ToArray();
                    colour = v.Length == 3 ? Color.FromArgb(v[0], v[1], v[2]) : Color.FromArgb(v[0], v[1], v[2], v[3]);
                    return true;
                }
                colour = Color.FromName(s.Trim());
                return colour.IsKnownColor;
            case IGH_Goo g when !IsBuiltIn(g):
                var t = Color.Empty;
                if (!g.CastTo(ref t)) return false;
                colour = t;
                return true;
        }
        return false;
    }

    /// <summary>
    /// In this stub this conversion is private and takes no conversion level, whereas Grasshopper's
    /// GH_Convert exposes its line conversion publicly with a GH_Conversion argument.
    /// </summary>
    static bool ToLine(object data, out Line line)
    {
        line = Line.Unset;
        switch (Plain(data))
        {
            case Line l: line = l; return true;
            case LineCurve lc: line = lc.Line; return true;
            case IGH_Goo g when !IsBuiltIn(g):
                var t = Line.Unset;
                if (!g.CastTo(ref t)) return false;
                line = t;
                return true;
        }
        return false;
    }

    /// <summary>A curve from a curve, a line, an arc, a circle, a rectangle or a polyline, or what a goo casts to.</summary>
    public static bool ToCurve(object data, ref Curve curve, GH_Conversion conversion)
    {
        switch (Plain(data))
        {
            case Curve c: curve = c; return true;
            case Line l: curve = new LineCurve(l); return true;
            case Arc a: curve = new ArcCurve(a); return true;
            case Circle ci: curve = new ArcCurve(ci); return true;
            case Rectangle3d r: curve = r.ToNurbsCurve(); return true;
            case Polyline pl: curve = new PolylineCurve(pl); return true;
            case IGH_Goo g when !IsBuiltIn(g):
                Curve t = null!;
                if (g.CastTo(ref t) && t is not null) { curve = t; return true; }
                GH_Curve gc = null!;
                if (g.CastTo(ref gc) && gc?.Value is not null) { curve = gc.Value; return true; }
                return false;
        }
        return false;
    }

    /// <summary>A brep from a brep, a surface or an extrusion, a mesh on a secondary conversion, or what a goo casts to.</summary>
    public static bool ToBrep(object data, ref Brep brep, GH_Conversion conversion)
    {
        switch (Plain(data))
        {
            case Brep b: brep = b; return true;
            case Extrusion e: brep = e.ToBrep(true); return brep is not null;
            case Surface s: brep = s.ToBrep(); return brep is not null;
            case Mesh m when conversion.HasFlag(GH_Conversion.Secondary): brep = Brep.CreateFromMesh(m, true); return brep is not null;
            case IGH_Goo g when !IsBuiltIn(g):
                Brep t = null!;
                if (g.CastTo(ref t) && t is not null) { brep = t; return true; }
                GH_Brep gb = null!;
                if (g.CastTo(ref gb) && gb?.Value is not null) { brep = gb.Value; return true; }
                return false;
        }
        return false;
    }
}
