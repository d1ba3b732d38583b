using System.Globalization;
namespace Superstructure.Contracts;

/// <summary>Labelling: what a tag shows for each object, and where it is put.</summary>
public static class Tags
{
    /// <summary>
    /// Shared empty alias list for the choices that have no other names.
    /// </summary>
    private static readonly string[] None = [];

    /// <summary>What is written on a label: its name, its code mark, its section, its material, what kind
    /// of thing it is, its entity key, or its computed value.</summary>
    public static readonly Choice<TagShow> Show = new(("label", TagShow.Label, new[] { "name" }), ("mark", TagShow.Mark, None),
        ("section", TagShow.Section, None), ("material", TagShow.Material, None), ("type", TagShow.Type, None), ("id", TagShow.Id, None), ("value", TagShow.Value, None));

    /// <summary>The tag component's name.</summary>
    public const string Name = "Tag";

    /// <summary>The tag's inputs, as their names in the component and their short codes.</summary>
    public static readonly IReadOnlyList<(string Name, string Code)> Inputs =
    [
        ("Objects", "O"), ("Show", "Sh"), ("Style", "St"), ("Size", "Sz"), ("Colour", "Cl"),
    ];

    /// <summary>The tag's outputs, the same way.</summary>
    public static readonly IReadOnlyList<(string Name, string Code)> Outputs = [("Text", "Tx"), ("Planes", "Pl")];

    /// <summary>Where a tag sits and which way it reads: along a member at its middle, facing out of a
    /// surface at its centroid, and flat at the anchor of anything else. Nothing where there is no place.</summary>
    public static TextPlane? Plane(object? o) => o switch
    {
        MemberSpec m => Places.MiddleFrame(m) is var middle && middle is null
            ? null
            : TextPlane.Along(middle!.Value.Middle, middle.Value.Along),
        SurfaceSpec s => Places.Centroid(s.Vertices, s.Openings) is var centre && centre is null
            ? null
            : TextPlane.Facing(centre!.Value, MemberTypes.Normal(s.Vertices)),
        _ => Anchor(o) is { } point ? TextPlane.Flat(point) : null,
    };

    /// <summary>Everything between the values supplied and the labels wanted: the tags made, in the order
    /// of the items, and a message for what cannot be had. Values are placed at the points supplied beside
    /// them, in order. What cannot be shown — nothing, nowhere, not an object at all — is left out, naming
    /// how many.</summary>
    public static TagSet Make(IReadOnlyList<object?> items, TagShow show, SettingsSpec units)
    {
        var kept = new List<TagItem>();
        var issues = new List<string>();
        // Points are gathered before the walk so the nth plain value pairs with the nth point,
        // wherever the points stand in the list.
        var points = items.OfType<TagPoint>().Select(p => p.M).ToList();   // the points values are placed at, in order
        int pointed = 0, unplaced = 0, unresolved = 0, unnamed = 0;
        foreach (var item in items)
        {
            // Points were already taken out above; nulls are skipped without counting as an issue.
            if (item is null or TagPoint) { continue; }
            if (item is double or float or int or long or bool or string or Vec3d)
            {
                // Values past the last point are still counted, so the mismatch message below can
                // say how many went untagged.
                if (pointed < points.Count) { kept.Add(new TagItem(Value(item), TextPlane.Flat(points[pointed]))); }
                pointed++;
            }
            else if (!IsTagged(item)) { unresolved++; }
            else if (Plane(item) is not { } plane) { unplaced++; }
            else if (Text(item, show, units) is { Length: > 0 } text) { kept.Add(new TagItem(text, plane)); }
            else { unnamed++; }
        }
        // Silent when there are neither values nor points; otherwise any count mismatch is
        // reported one way or the other.
        if (pointed != points.Count && (pointed > 0 || points.Count > 0))
        {
            issues.Add(pointed > points.Count
                ? $"{pointed} values and {points.Count} points: the last {pointed - points.Count} values have no point and are not tagged. Wire the result's points into Objects beside its values."
                : $"{points.Count} points and {pointed} values: the last {points.Count - pointed} points have no value.");
        }
        if (unnamed > 0)
        {
            // Label falls back to the id, so an empty result there means neither exists yet.
            issues.Add(show == TagShow.Label
                ? $"{unnamed} objects have no label and no id yet. Name them with Label in Member details, or take them from a model."
                : $"{unnamed} objects have no {Tags.Show.Plain(show)}; they are not tagged.");
        }
        if (unplaced > 0) { issues.Add($"{unplaced} objects have no place in the viewport; they are not tagged."); }
        if (unresolved > 0) { issues.Add($"{unresolved} items are not members, nodes, supports, loads or values; left out."); }
        return new TagSet(kept, issues);
    }

    /// <summary>Whether an object carries something a tag can show: a member, a surface, a node, a support,
    /// an edge support, an elastic foundation, or a load.</summary>
    private static bool IsTagged(object o) =>
        o is MemberSpec or SurfaceSpec or NodeSpec or SupportSpec
            or EdgeSupportSpec or ElasticFoundationSpec
        || Loads.IsLoad(o);

    /// <summary>A shown value written, in the engineering style; a vector as an ordered triple; whole
    /// numbers as they are; a flag as true or false; anything else as its field text.</summary>
    public static string Value(object v) => v switch
    {
        double d => EngineeringFormat.Format(d),
        float f => EngineeringFormat.Format(f),
        int i => i.ToString(CultureInfo.InvariantCulture),
        long l => l.ToString(CultureInfo.InvariantCulture),
        bool b => b ? "true" : "false",
        Vec3d p => $"({EngineeringFormat.Format(p.X)}, {EngineeringFormat.Format(p.Y)}, {EngineeringFormat.Format(p.Z)})",
        _ => FieldValues.Text(v),
    };

    /// <summary>The point an object of the model is tagged at: a member's middle; a surface's or an elastic
    /// foundation's centroid; a node's or a support's point; the middle of an edge support's edge; and a
    /// load where it acts. No place, no label.</summary>
    public static Vec3d? Anchor(object? o) => o switch
    {
        MemberSpec m => Places.Middle(m),
        SurfaceSpec s => Places.Centroid(s.Vertices, s.Openings),
        NodeSpec n => n.Point,
        SupportSpec s => s.Point,
        EdgeSupportSpec e => e.Surface.Vertices.Count > e.EdgeIndex && e.EdgeIndex >= 0
            ? (e.Surface.Vertices[e.EdgeIndex] + e.Surface.Vertices[(e.EdgeIndex + 1) % e.Surface.Vertices.Count]) * 0.5
            : null,
        ElasticFoundationSpec f => Places.Centroid(f.Surface.Vertices, f.Surface.Openings),
        PointLoadSpec p => p.Point,
        LineLoadSpec { Member: { } m } => Places.Middle(m),
        SurfaceLineLoadSpec s => Places.Along(s.Polyline, 0.5),
        MemberPointLoadSpec { Member: { } m } p => Places.Along(m, p.Position),
        AreaLoadSpec a => Places.Centroid(a.Polygon, []),
        SurfaceLoadSpec { Surface: { } sp } => Places.Centroid(sp.Vertices, sp.Openings),
        SettlementSpec { } d => d.Point,
        _ => null,
    };

    /// <summary>What a tag says for one thing: its label, its section mark, its section, its material,
    /// what kind of thing it is, the key it is known by, or the value it carries. Empty when what was
    /// asked for is not there to be asked.</summary>
    public static string? Text(object o, TagShow show, SettingsSpec units) => show switch
    {
        TagShow.Label => LabelOf(o) ?? IdOf(o),
        TagShow.Mark => SectionOf(o)?.Details?.Mark,
        TagShow.Section => SectionOf(o)?.DisplayName,
        TagShow.Material => SectionOf(o)?.Material?.DisplayName,
        TagShow.Type => TypeOf(o),
        TagShow.Id => IdOf(o),
        TagShow.Value => ValueOf(o, units),
        _ => null,
    };

    /// <summary>
    /// Only members, surfaces, nodes and supports carry a name; loads and the rest fall back to
    /// their id when Label is asked.
    /// </summary>
    private static string? LabelOf(object o) => o switch
    {
        MemberSpec m => m.Name,
        SurfaceSpec s => s.Name,
        NodeSpec n => n.Name,
        SupportSpec s => s.Name,
        _ => null,
    };

    /// <summary>Its id: the application id where it has one, else the short form of its entity key.</summary>
    public static string? IdOf(object o)
    {
        // Only members and surfaces carry an application id; every other kind answers by its
        // entity key alone.
        var (key, appId) = o switch
        {
            MemberSpec m => (m.Key, m.AppId),
            SurfaceSpec s => (s.Key, s.AppId),
            NodeSpec n => (n.Key, (string?)null),
            SupportSpec s => (s.Key, (string?)null),
            EdgeSupportSpec e => (e.Key, (string?)null),
            ElasticFoundationSpec f => (f.Key, (string?)null),
            PointLoadSpec l => (l.Key, (string?)null),
            LineLoadSpec l => (l.Key, (string?)null),
            SurfaceLineLoadSpec l => (l.Key, (string?)null),
            MemberPointLoadSpec l => (l.Key, (string?)null),
            AreaLoadSpec l => (l.Key, (string?)null),
            SurfaceLoadSpec l => (l.Key, (string?)null),
            SettlementSpec d => (d.Key, (string?)null),
            _ => ("", (string?)null),
        };
        // A non-empty application id wins over the key.
        if (appId is { Length: > 0 }) { return appId; }
        if (EntityKey.TryHex(key, out var short_)) { return short_; }
        // When neither the hex form nor a part can be read from the key, there is no id and the
        // object goes unnamed.
        return EntityKey.TryPart(key, out var part, out _) ? part : null;
    }

    /// <summary>
    /// Only members and surfaces have a section, so Mark, Section and Material are empty for
    /// anything else.
    /// </summary>
    internal static SectionSpec? SectionOf(object o) => o switch
    {
        MemberSpec m => m.Section,
        SurfaceSpec s => s.Section,
        _ => null,
    };

    /// <summary>
    /// Gravity has a type name but no anchor, so it never reaches a tag through Make.
    /// </summary>
    private static string? TypeOf(object o) => o switch
    {
        MemberSpec m => MemberTypes.Name(MemberTypes.Of(m.Kind)),
        SurfaceSpec s => MemberTypes.Name(MemberTypes.Of(s.Kind)),
        NodeSpec => "node",
        SupportSpec s => Supports.Fixity(s.Fixity, s.Restraint),
        EdgeSupportSpec e => "edge " + Supports.Fixity(e.Fixity, e.Restraint),
        ElasticFoundationSpec => "elastic foundation",
        PointLoadSpec => "point load",
        LineLoadSpec => "line load",
        SurfaceLineLoadSpec => "free line load",
        MemberPointLoadSpec => "member point load",
        AreaLoadSpec => "area load",
        SurfaceLoadSpec => "surface load",
        SettlementSpec => "settlement",
        GravitySpec => "gravity",
        _ => null,
    };

    private static string? ValueOf(object o, SettingsSpec s)
    {
        // Values are held in SI; dividing by the unit's SI factor gives the number in the user's
        // units, followed by that unit's name.
        string In(double si, Quantity q) => EngineeringFormat.Format(si / s.ToSi(q)) + " " + s.UnitOf(q);
        return o switch
        {
            PointLoadSpec p => In(p.Force.Length, Quantity.Force),
            LineLoadSpec p => In(p.Force.Length, Quantity.ForcePerLength),
            SurfaceLineLoadSpec p => In(p.Force.Length, Quantity.ForcePerLength),
            MemberPointLoadSpec p => In(p.Force.Length, Quantity.Force),
            AreaLoadSpec p => In(p.Pressure, Quantity.Pressure),
            SurfaceLoadSpec p => In(p.Pressure, Quantity.Pressure),
            SettlementSpec p => In(p.DisplacementM.Length, Quantity.Displacement),
            ElasticFoundationSpec p => EngineeringFormat.Format(ElasticFoundation.Of(p, s)) + " " + ElasticFoundation.Unit(s),
            _ => null,
        };
    }
}

/// <summary>Where a tag can be put in a model: the middle of a member along its line, a point a fraction
/// of the way along a line, and the centroid of a surface with its openings taken off.</summary>
public static class Places
{
    /// <summary>The point a member's tag is put at: halfway along its line, or halfway round its arc.
    /// Nothing where there is no place to be.</summary>
    public static Vec3d? Middle(MemberSpec m) => MiddleFrame(m) is var middle && middle is null ? null : middle!.Value.Middle;

    /// <summary>Its middle and the direction it leans, in the order its drawn line gives. The direction is
    /// the line's own tangent there, so a tag reads along a bar that bends; where the line has no length,
    /// it leans from its first vertex to its last instead.</summary>
    public static (Vec3d Middle, Vec3d Along)? MiddleFrame(MemberSpec m)
    {
        if (m.Vertices.Count == 0) { return null; }
        // The arc branch needs exactly three vertices and a solvable arc; otherwise the member
        // falls through to the polyline walk below.
        if (m.Shape == MemberShape.Arc && m.Vertices.Count == 3 && LineGeometry.Arc(m.Vertices[0], m.Vertices[1], m.Vertices[2]) is var (centre, dir, normal, radius, angle))
        {
            // Half the swept angle from the start direction lands on the arc's midpoint; the
            // tangent there is the derivative of that point, turned a quarter ahead.
            var half = angle / 2;
            return (centre + dir * (radius * Math.Cos(half)) + normal * (radius * Math.Sin(half)),
                (normal * Math.Cos(half) - dir * Math.Sin(half)).Unit);
        }
        var pts = m.Vertices;
        var whole = 0.0;
        for (var i = 0; i + 1 < pts.Count; i++) { whole += pts[i].DistanceTo(pts[i + 1]); }
        var half2 = whole / 2;
        for (var i = 0; i + 1 < pts.Count; i++)
        {
            var len = pts[i].DistanceTo(pts[i + 1]);
            // A segment that already covers the remaining half holds the middle; zero-length
            // segments are skipped so the division never meets zero. Example: lengths 4 and 6 give
            // half 5; the first segment leaves 1, found 1/6 of the way along the second.
            if (len >= half2 && len > 0) { return (pts[i] + (pts[i + 1] - pts[i]) * (half2 / len), (pts[i + 1] - pts[i]).Unit); }
            half2 -= len;
        }
        // Reached only when the line has no length or a single vertex: the tag sits on the first
        // vertex, leaning first to last, or with no direction at all for one vertex.
        return (pts[0], pts.Count > 1 ? (pts[^1] - pts[0]).Unit : Vec3d.Zero);
    }

    /// <summary>The point at a fraction of the way along what the member is drawn as.</summary>
    public static Vec3d? Along(MemberSpec m, double t) => Along(LineGeometry.Points(m), t);

    /// <summary>The point at a fraction of the way along a line, the fraction held between 0 and 1.</summary>
    public static Vec3d? Along(IReadOnlyList<Vec3d> pts, double t)
    {
        if (pts.Count == 0) { return null; }
        var total = 0.0;
        for (var i = 0; i + 1 < pts.Count; i++) { total += pts[i].DistanceTo(pts[i + 1]); }
        // The fraction is held to 0..1, so positions outside the line tag its ends instead.
        var goal = total * Math.Min(1, Math.Max(0, t));
        for (var i = 0; i + 1 < pts.Count; i++)
        {
            var len = pts[i].DistanceTo(pts[i + 1]);
            // Same walk as the member middle: the goal distance is spent segment by segment, so a
            // point at t = 0.5 on lengths 2 and 2 lands on the shared vertex.
            if (len >= goal && len > 0) { return pts[i] + (pts[i + 1] - pts[i]) * (goal / len); }
            goal -= len;
        }
        // Rounding can leave a sliver of goal after the last segment; the line's end takes it.
        return pts[^1];
    }

    /// <summary>The centroid of a surface: the area-weighted centre of its outline with the openings cut
    /// out of it. Where no area is left, the mean of its corners.</summary>
    public static Vec3d? Centroid(IReadOnlyList<Vec3d> outline, IReadOnlyList<IReadOnlyList<Vec3d>> openings)
    {
        if (outline.Count < 3) { return null; }
        var normal = MemberTypes.Normal(outline);
        // Openings are measured against the outline's normal, so their signed areas subtract in
        // the same sense as the outline.
        var (area, weighted) = Ring(outline, normal);
        foreach (var hole in openings)
        {
            // Openings with fewer than three corners enclose no area and are ignored.
            if (hole.Count < 3) { continue; }
            var (a, w) = Ring(hole, normal);
            area -= a;
            weighted -= w;
        }
        // Degenerate or fully cut-out outlines leave no area to divide by; the corner mean keeps a
        // place. The threshold is absolute, so very small surfaces also take this path.
        if (area <= 1e-12) { return outline.Aggregate(Vec3d.Zero, (s, p) => s + p) * (1.0 / outline.Count); }
        return weighted * (1.0 / area);
    }

    /// <summary>A ring's area and its area times its centroid, summed over the fan of triangles from its
    /// first corner. Each triangle's area is signed along the normal; the sum is made positive at the end,
    /// whichever way round the ring runs.</summary>
    private static (double Area, Vec3d Weighted) Ring(IReadOnlyList<Vec3d> ring, Vec3d normal)
    {
        var area = 0.0;
        var weighted = Vec3d.Zero;
        for (var i = 1; i + 1 < ring.Count; i++)
        {
            // Half the cross product, projected on the normal, is the triangle's signed area; a
            // triangle's centroid is its corners' mean, weighted here by that area.
            var a = (ring[i] - ring[0]).Cross(ring[i + 1] - ring[0]).Dot(normal) / 2;
            area += a;
            weighted += (ring[0] + ring[i] + ring[i + 1]) * (a / 3);
        }
        // Flipping both sums together keeps area times centroid consistent for either winding.
        return area < 0 ? (-area, -weighted) : (area, weighted);
    }
}
