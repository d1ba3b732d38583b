// Stands in for the Superstructure app's section calculator: a profile's outline from its dimensions,
// and its area, second moments, torsion constant and shear areas from that outline.
using Belnoto.Model.V1;

namespace Superstructure.App;

public sealed record Props(double Area, double Iy, double Iz, double J, double Asy, double Asz)
{
    /// <summary>The centroid in the outline's own axes, mm.</summary>
    public double Cy { get; init; }
    public double Cz { get; init; }
}

public sealed record Outline(List<(double Y, double Z)> Outer, List<List<(double Y, double Z)>> Voids);

public static class Sections
{
    const int ArcSteps = 48;

    static List<(double, double)> Rect(double w, double h) => [(-w / 2, -h / 2), (w / 2, -h / 2), (w / 2, h / 2), (-w / 2, h / 2)];

    static List<(double, double)> Ellipse(double w, double h) =>
        Enumerable.Range(0, ArcSteps).Select(i => 2 * Math.PI * i / ArcSteps)
            .Select(a => (w / 2 * Math.Cos(a), h / 2 * Math.Sin(a))).ToList();

    /// <summary>An I (or channel, tee) drawn from its flanges and web, counter-clockwise from bottom left.</summary>
    static List<(double, double)> I(double h, double bt, double bb, double tft, double tfb, double tw) =>
    [
        (-bb / 2, -h / 2), (bb / 2, -h / 2), (bb / 2, -h / 2 + tfb), (tw / 2, -h / 2 + tfb),
        (tw / 2, h / 2 - tft), (bt / 2, h / 2 - tft), (bt / 2, h / 2), (-bt / 2, h / 2),
        (-bt / 2, h / 2 - tft), (-tw / 2, h / 2 - tft), (-tw / 2, -h / 2 + tfb), (-bb / 2, -h / 2 + tfb),
    ];

    public static Outline? OutlineOf(Profile p, Tables tables)
    {
        switch (p.ShapeCase)
        {
            case Profile.ShapeOneofCase.Rectangle: return new(Rect(p.Rectangle.WidthMm, p.Rectangle.HeightMm), []);
            case Profile.ShapeOneofCase.Circle: return new(Ellipse(p.Circle.DiameterMm, p.Circle.DiameterMm), []);
            case Profile.ShapeOneofCase.Ellipse: return new(Ellipse(p.Ellipse.WidthMm, p.Ellipse.HeightMm), []);
            case Profile.ShapeOneofCase.IShape:
                var i = p.IShape; return new(I(i.HeightMm, i.WidthMm, i.WidthMm, i.FlangeThicknessMm, i.FlangeThicknessMm, i.WebThicknessMm), []);
            case Profile.ShapeOneofCase.CustomI:
                var c = p.CustomI; return new(I(c.HeightMm, c.TopFlangeWidthMm, c.BottomFlangeWidthMm, c.TopFlangeThicknessMm, c.BottomFlangeThicknessMm, c.WebThicknessMm), []);
            case Profile.ShapeOneofCase.Tee:
                var t = p.Tee; return new(I(t.HeightMm, t.WidthMm, t.WebThicknessMm, t.FlangeThicknessMm, 0, t.WebThicknessMm), []);
            case Profile.ShapeOneofCase.Channel:
                var ch = p.Channel;
                return new([(0, -ch.HeightMm / 2), (ch.WidthMm, -ch.HeightMm / 2), (ch.WidthMm, -ch.HeightMm / 2 + ch.FlangeThicknessMm),
                    (ch.WebThicknessMm, -ch.HeightMm / 2 + ch.FlangeThicknessMm), (ch.WebThicknessMm, ch.HeightMm / 2 - ch.FlangeThicknessMm),
                    (ch.WidthMm, ch.HeightMm / 2 - ch.FlangeThicknessMm), (ch.WidthMm, ch.HeightMm / 2), (0, ch.HeightMm / 2)], []);
            case Profile.ShapeOneofCase.Angle:
                var a = p.Angle;
                return new([(0, 0), (a.WidthMm, 0), (a.WidthMm, a.FlangeThicknessMm), (a.WebThicknessMm, a.FlangeThicknessMm),
                    (a.WebThicknessMm, a.HeightMm), (0, a.HeightMm)], []);
            case Profile.ShapeOneofCase.Trapezoid:
                var z = p.Trapezoid;
                return new([(-z.BottomWidthMm / 2, -z.HeightMm / 2), (z.BottomWidthMm / 2, -z.HeightMm / 2), (z.TopWidthMm / 2, z.HeightMm / 2), (-z.TopWidthMm / 2, z.HeightMm / 2)], []);
            case Profile.ShapeOneofCase.Cruciform:
                var x = p.Cruciform;
                return new([(-x.WebThicknessMm / 2, -x.HeightMm / 2), (x.WebThicknessMm / 2, -x.HeightMm / 2), (x.WebThicknessMm / 2, -x.FlangeThicknessMm / 2),
                    (x.WidthMm / 2, -x.FlangeThicknessMm / 2), (x.WidthMm / 2, x.FlangeThicknessMm / 2), (x.WebThicknessMm / 2, x.FlangeThicknessMm / 2),
                    (x.WebThicknessMm / 2, x.HeightMm / 2), (-x.WebThicknessMm / 2, x.HeightMm / 2), (-x.WebThicknessMm / 2, x.FlangeThicknessMm / 2),
                    (-x.WidthMm / 2, x.FlangeThicknessMm / 2), (-x.WidthMm / 2, -x.FlangeThicknessMm / 2), (-x.WebThicknessMm / 2, -x.FlangeThicknessMm / 2)], []);
            case Profile.ShapeOneofCase.CircularHollow:
                var chs = p.CircularHollow;
                return new(Ellipse(chs.DiameterMm, chs.DiameterMm), [Ellipse(chs.DiameterMm - 2 * chs.ThicknessMm, chs.DiameterMm - 2 * chs.ThicknessMm)]);
            case Profile.ShapeOneofCase.RectangularHollow:
                var rhs = p.RectangularHollow;
                return new(Rect(rhs.WidthMm, rhs.HeightMm), [Rect(rhs.WidthMm - 2 * rhs.ThicknessMm, rhs.HeightMm - 2 * rhs.ThicknessMm)]);
            case Profile.ShapeOneofCase.EllipseHollow:
                var eh = p.EllipseHollow;
                return new(Ellipse(eh.WidthMm, eh.HeightMm), [Ellipse(eh.WidthMm - 2 * eh.ThicknessMm, eh.HeightMm - 2 * eh.ThicknessMm)]);
            case Profile.ShapeOneofCase.RoundedRectangle:
                var rr = p.RoundedRectangle; return new(Rect(rr.WidthMm, rr.HeightMm), []);
            case Profile.ShapeOneofCase.RoundedRectangularHollow:
                var rrh = p.RoundedRectangularHollow;
                return new(Rect(rrh.WidthMm, rrh.HeightMm), [Rect(rrh.WidthMm - 2 * rrh.ThicknessMm, rrh.HeightMm - 2 * rrh.ThicknessMm)]);
            case Profile.ShapeOneofCase.Perimeter:
                return new(p.Perimeter.Outer.Select(q => (q.YMm, q.ZMm)).ToList(),
                    p.Perimeter.Voids.Select(v => v.Outline.Select(q => (q.YMm, q.ZMm)).ToList()).ToList());
            case Profile.ShapeOneofCase.Catalogue:
                return tables.SizeOf(p.Catalogue) is { } size ? OutlineOf(size.Profile, tables) : null;
            default:
                return null;
        }
    }

    /// <summary>Area, centroid and second moments of a ring by the shoelace sums; negative for a
    /// clockwise ring.</summary>
    static (double A, double Sy, double Sz, double Iyy, double Izz) Ring(List<(double Y, double Z)> r)
    {
        double a = 0, sy = 0, sz = 0, iyy = 0, izz = 0;
        for (var k = 0; k < r.Count; k++)
        {
            var (y0, z0) = r[k]; var (y1, z1) = r[(k + 1) % r.Count];
            var cr = y0 * z1 - y1 * z0;
            a += cr / 2;
            sy += (y0 + y1) * cr / 6; sz += (z0 + z1) * cr / 6;
            izz += (y0 * y0 + y0 * y1 + y1 * y1) * cr / 12;
            iyy += (z0 * z0 + z0 * z1 + z1 * z1) * cr / 12;
        }
        return (a, sy, sz, iyy, izz);
    }

    public static Props? Of(Profile p, Tables tables, out string? error)
    {
        error = null;
        var o = OutlineOf(p, tables);
        if (o == null || o.Outer.Count < 3) { error = p.ShapeCase == Profile.ShapeOneofCase.Catalogue ? "no such catalogue size" : "the profile has no outline"; return null; }
        // Every ring counted counter-clockwise; the voids are taken away from the outer ring.
        static (double A, double Sy, double Sz, double Iyy, double Izz) Ccw((double A, double Sy, double Sz, double Iyy, double Izz) r)
            => r.A < 0 ? (-r.A, -r.Sy, -r.Sz, -r.Iyy, -r.Izz) : r;
        var (A, Sy, Sz, Iyy, Izz) = Ccw(Ring(o.Outer));
        foreach (var v in o.Voids.Where(v => v.Count >= 3).Select(v => Ccw(Ring(v))))
        { A -= v.A; Sy -= v.Sy; Sz -= v.Sz; Iyy -= v.Iyy; Izz -= v.Izz; }
        if (A <= 0) { error = "the profile's outline encloses no area"; return null; }
        var cy = Sy / A; var cz = Sz / A;
        var iy = Iyy - A * cz * cz; var iz = Izz - A * cy * cy;
        var ys = o.Outer.Select(q => q.Y).ToList(); var zs = o.Outer.Select(q => q.Z).ToList();
        var width = ys.Max() - ys.Min(); var depth = zs.Max() - zs.Min();
        var (j, asy, asz) = Torsion(p, tables, A, iy + iz, width, depth);
        return new Props(A, iy, iz, j, asy, asz) { Cy = cy, Cz = cz };
    }

    /// <summary>The torsion constant and shear areas by the usual closed forms for the profile's family:
    /// thin open walls, one closed cell, or a solid.</summary>
    static (double J, double Asy, double Asz) Torsion(Profile p, Tables tables, double a, double ip, double width, double depth)
    {
        switch (p.ShapeCase)
        {
            case Profile.ShapeOneofCase.IShape:
                var i = p.IShape;
                return ((2 * i.WidthMm * Math.Pow(i.FlangeThicknessMm, 3) + (i.HeightMm - 2 * i.FlangeThicknessMm) * Math.Pow(i.WebThicknessMm, 3)) / 3,
                    5.0 / 6 * 2 * i.WidthMm * i.FlangeThicknessMm, i.HeightMm * i.WebThicknessMm);
            case Profile.ShapeOneofCase.Channel:
                var c = p.Channel;
                return ((2 * c.WidthMm * Math.Pow(c.FlangeThicknessMm, 3) + (c.HeightMm - 2 * c.FlangeThicknessMm) * Math.Pow(c.WebThicknessMm, 3)) / 3,
                    5.0 / 6 * 2 * c.WidthMm * c.FlangeThicknessMm, c.HeightMm * c.WebThicknessMm);
            case Profile.ShapeOneofCase.RectangularHollow:
                var r = p.RectangularHollow; var (bm, hm) = (r.WidthMm - r.ThicknessMm, r.HeightMm - r.ThicknessMm);
                return (4 * bm * bm * hm * hm * r.ThicknessMm / (2 * (bm + hm)), a * r.WidthMm / (r.WidthMm + r.HeightMm), a * r.HeightMm / (r.WidthMm + r.HeightMm));
            case Profile.ShapeOneofCase.CircularHollow:
                return (ip, 2 * a / Math.PI, 2 * a / Math.PI);
            case Profile.ShapeOneofCase.Rectangle:
                var (lo, hi) = (Math.Min(width, depth), Math.Max(width, depth));
                return (hi * Math.Pow(lo, 3) * (1.0 / 3 - 0.21 * lo / hi * (1 - Math.Pow(lo / hi, 4) / 12)), 5.0 / 6 * a, 5.0 / 6 * a);
            case Profile.ShapeOneofCase.Circle:
                return (ip, 0.9 * a, 0.9 * a);
            case Profile.ShapeOneofCase.Catalogue when tables.SizeOf(p.Catalogue) is { } size:
                return Torsion(size.Profile, tables, a, ip, width, depth);
            default:
                // Saint-Venant's estimate for a solid section.
                return (Math.Pow(a, 4) / (4 * Math.PI * Math.PI * ip), 5.0 / 6 * a, 5.0 / 6 * a);
        }
    }
}
