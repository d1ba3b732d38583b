/*
 * Gives Grasshopper 2 a type assistant for each of the project's spec types, storing every value
 * as JSON text through SpecJson and, for the geometric specs, drawing it into a DisplayBag. Each
 * drawing method converts spec coordinates with the viewport's metres-per-unit scale, read fresh
 * on every draw. Line and surface members keep the built mesh and lines in weak tables keyed by
 * the spec object itself, and rebuild them only when that scale, or a line member's outline,
 * changes. Copy hands back the same instance, so a copied value still finds its cached geometry.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Grasshopper2.Data;
using Grasshopper2.Display;
using Grasshopper2.Types.Assistant;
using GrasshopperIO;
using Rhino.Geometry;
using Superstructure.Contracts;
using Superstructure.Rhino;

namespace Superstructure.Grasshopper2;

/// <summary>
/// Shared assistant for the project's spec types: values are stored
/// as JSON text (SpecJson).
/// </summary>
public abstract class SpecAssistant<T> : TypeAssistant<T> where T : class
{
    /// <summary>
    /// The same display name is given to the base assistant and passed to ValueNames.Name together
    /// with T.
    /// </summary>
    protected SpecAssistant(string name)
        : base(name) => ValueNames.Name(typeof(T), name);

    /// <summary>
    /// No copy is made; specs are shared by reference, which keeps the identity-keyed caches below
    /// valid across copies.
    /// </summary>
    public override T? Copy(T instance) => instance;

    /// <summary>
    /// The cast to object lets a null item fall through to the empty string instead of throwing.
    /// </summary>
    public override string DescribePrimary(Pear<T> pear) =>
        (pear.Item as object)?.ToString() ?? "";

    public override bool Write(IWriter writer, Name location, T instance)
    {
        // The whole spec becomes one string entry under the given location; writing reports
        // success unconditionally.
        writer.String(location, SpecJson.Write(instance!));
        return true;
    }

    public override bool Read(IReader reader, Name location, out T? instance)
    {
        instance = null;
        // Fails with instance left null when nothing is stored there or when the JSON reads back
        // as something other than T, such as another spec type.
        if (!reader.HasItem(location) || SpecJson.Read(reader.String(location)) is not T value)
            return false;
        instance = value;
        return true;
    }
}

/// <summary>
/// Draws a line member's axis and, for a known section outline, its solid.
/// </summary>
public sealed class LineMemberAssistant : SpecAssistant<MemberSpec>
{
    /// <summary>
    /// Records the scale and outline the mesh was built for, so a cached entry can be checked
    /// before reuse.
    /// </summary>
    private sealed record Solid(
        double Scale,
        SectionOutlineSpec Outline,
        Mesh? Mesh,
        Line[] Lines);

    // Cached by the spec's own identity, so repaints stay cheap.
    private static readonly ConditionalWeakTable<MemberSpec, Solid> Solids = new();

    public LineMemberAssistant() : base("line member")
    { }

    public override string DescribePrimary(Pear<MemberSpec> pear)
    {
        var member = pear.Item;
        if (member is null)
            return "Line member";
        var name = member.Name;
        // A null or empty Name falls back to Key: Name "" with Key "M1" gives "Line member M1".
        return "Line member " + (name is { Length: > 0 } ? name : member.Key);
    }

    public override void Draw(Pear<MemberSpec> pear, DisplayBag bag)
    {
        var member = pear.Item;
        // Fewer than two vertices, or none at all, gives no axis, so nothing is drawn.
        if (member?.Vertices is not { Count: >= 2 })
            return;
        var scale = PinnedUnits.ViewportMetresPerUnit();
        // The axis is added only when MemberCurve returns one; the solid below does not depend on
        // it.
        var axis = RhinoGeometry.MemberCurve(member, scale);
        if (axis is not null)
            bag.AddCurve(Pear<Curve>.Create(axis, pear.Meta));

        // The curve is the centre line; when the section's outline is a
        // known one, the member's solid is drawn as well.
        if (KnownOutlines.Of(member.Section) is not { } outline)
            return;
        // Rebuilds when there is no entry, the viewport scale differs, or the outline is a
        // different object; the outline test is by reference, so an equal but new outline still
        // rebuilds. AddOrUpdate then replaces the stale entry.
        if (!Solids.TryGetValue(member, out var solid)
            || solid.Scale != scale
            || !ReferenceEquals(solid.Outline, outline))
        {
            var (mesh, lines) = MemberMeshes.Solid(member, outline, scale);
            solid = new Solid(scale, outline, mesh, lines);
            Solids.AddOrUpdate(member, solid);
        }
        // With no mesh the solid's lines are skipped as well, leaving just the axis.
        if (solid.Mesh is null)
            return;
        bag.AddMesh(Pear<Mesh>.Create(solid.Mesh, pear.Meta));
        bag.AddCurves(solid.Lines.Select(l =>
            Pear<Line>.Create(l, pear.Meta)));
    }
}

/// <summary>
/// Draws a surface member's face mesh and its edges.
/// </summary>
public sealed class SurfaceMemberAssistant : SpecAssistant<SurfaceSpec>
{
    /// <summary>
    /// Cached per surface spec; unlike the line member's record it carries no outline, so only the
    /// scale can make it stale.
    /// </summary>
    private sealed record Face(double Scale, Mesh? Mesh, Line[] Edges);

    private static readonly ConditionalWeakTable<SurfaceSpec, Face> Faces = new();

    public SurfaceMemberAssistant() : base("surface member")
    { }

    public override string DescribePrimary(Pear<SurfaceSpec> pear)
    {
        var member = pear.Item;
        if (member is null)
            return "Surface member";
        var name = member.Name;
        return "Surface member " + (name is { Length: > 0 } ? name : member.Key);
    }

    public override void Draw(Pear<SurfaceSpec> pear, DisplayBag bag)
    {
        var member = pear.Item;
        // A face needs at least three vertices; anything less draws nothing.
        if (member?.Vertices is not { Count: >= 3 })
            return;
        var scale = PinnedUnits.ViewportMetresPerUnit();
        if (!Faces.TryGetValue(member, out var face) || face.Scale != scale)
        {
            var (mesh, edges) = MemberMeshes.Surface(member, scale);
            face = new Face(scale, mesh, edges);
            Faces.AddOrUpdate(member, face);
        }
        bag.AddMesh(Pear<Mesh>.Create(face.Mesh, pear.Meta));
        bag.AddCurves(face.Edges.Select(l =>
            Pear<Line>.Create(l, pear.Meta)));
    }
}

/// <summary>
/// Draws a support's point.
/// </summary>
public sealed class SupportAssistant : SpecAssistant<SupportSpec>
{
    public SupportAssistant() : base("support")
    { }

    public override void Draw(Pear<SupportSpec> pear, DisplayBag bag)
    {
        // A null item draws nothing; the point is scaled like the member geometry.
        if (pear.Item is { } support)
            bag.AddPoint(Pear<Point3d>.Create(
                RhinoGeometry.ToPoint(
                    support.Point, PinnedUnits.ViewportMetresPerUnit()), pear.Meta));
    }
}

/// <summary>
/// Draws the surface edge the support lies along.
/// </summary>
public sealed class EdgeSupportAssistant : SpecAssistant<EdgeSupportSpec>
{
    public EdgeSupportAssistant() : base("edge support")
    { }

    public override void Draw(Pear<EdgeSupportSpec> pear, DisplayBag bag)
    {
        var support = pear.Item;
        // EdgeIndex must name an existing vertex; edge i runs from vertex i to the next one,
        // wrapping, so with four vertices edge 3 joins vertex 3 to vertex 0.
        if (support is null || support.EdgeIndex < 0
            || support.EdgeIndex >= support.Surface.Vertices.Count)
            return;
        var scale = PinnedUnits.ViewportMetresPerUnit();
        var vertices = support.Surface.Vertices;
        var axis = new Line(
            RhinoGeometry.ToPoint(vertices[support.EdgeIndex], scale),
            RhinoGeometry.ToPoint(vertices[(support.EdgeIndex + 1) % vertices.Count], scale));
        bag.AddCurve(Pear<Line>.Create(axis, pear.Meta));
    }
}

/// <summary>
/// These remaining assistants add no drawing: they only give the type a name and the shared JSON
/// reading and writing.
/// </summary>
public sealed class MemberDetailsAssistant : SpecAssistant<MemberDetails>
{
    public MemberDetailsAssistant() : base("member details")
    { }
}

public sealed class ReleasesAssistant : SpecAssistant<MemberReleases>
{
    public ReleasesAssistant() : base("releases")
    { }
}

public sealed class RestraintReleaseAssistant : SpecAssistant<RestraintRelease>
{
    public RestraintReleaseAssistant() : base("restraint/release")
    { }
}

public sealed class LoadCaseAssistant : SpecAssistant<LoadCaseSpec>
{
    public LoadCaseAssistant() : base("load case")
    { }
}

public sealed class MaterialAssistant : SpecAssistant<MaterialSpec>
{
    public MaterialAssistant() : base("material")
    { }
}

public sealed class SectionAssistant : SpecAssistant<SectionSpec>
{
    public SectionAssistant() : base("section")
    { }
}

public sealed class SectionDetailsAssistant : SpecAssistant<SectionDetailsSpec>
{
    public SectionDetailsAssistant() : base("section details")
    { }
}

public sealed class ProfileAssistant : SpecAssistant<ProfileSpec>
{
    public ProfileAssistant() : base("profile")
    { }
}

public sealed class LoadDetailsAssistant : SpecAssistant<LoadDetails>
{
    public LoadDetailsAssistant() : base("load details")
    { }
}

public sealed class FramingDetailsAssistant : SpecAssistant<FramingDetails>
{
    public FramingDetailsAssistant() : base("framing details")
    { }
}

public sealed class MassDetailsAssistant : SpecAssistant<MassDetails>
{
    public MassDetailsAssistant() : base("mass details")
    { }
}
