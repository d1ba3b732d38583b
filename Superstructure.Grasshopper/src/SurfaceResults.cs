using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Superstructure.Contracts;
using Superstructure.Grasshopper.Components;
using Superstructure.Rhino;

namespace Superstructure.Grasshopper;

/// <summary>One surface result a panel displays: geometry and the field, under a reference.</summary>
public sealed class SurfaceResult(ResultReference reference)
{
    /// <summary>The reference the result is held under.</summary>
    public ResultReference Reference { get; } = reference;

    private global::Rhino.Geometry.Mesh _coloured;
    private global::Rhino.Geometry.Line[] _outline;
    private global::Rhino.Geometry.Mesh _plain;
    private global::Rhino.Geometry.BoundingBox _box = global::Rhino.Geometry.BoundingBox.Empty;
    private IIsolineSource _isolines;

    /// <summary>The bounding box of what is drawn.</summary>
    public global::Rhino.Geometry.BoundingBox Box
    {
        get => _box;
        set => _box = value;
    }

    /// <summary>The version the result is taken from.</summary>
    public ModelVersion Version { get; set; }

    /// <summary>The surface field.</summary>
    public SurfaceField Field { get; set; }

    /// <summary>What decides each vertex's colour.</summary>
    public int[] Colours { get; set; }

    /// <summary>The coloured mesh — built on first use.</summary>
    public global::Rhino.Geometry.Mesh Coloured
    {
        get
        {
            if (_coloured is null) BuildColoured();
            return _coloured;
        }
        set => _coloured = value;
    }

    /// <summary>The colour map the values became — for a legend.</summary>
    public ColourMap Map { get; set; }

    /// <summary>The undeformed outline, pulled out once.</summary>
    public global::Rhino.Geometry.Line[] Outline
    {
        // The outline is cached, including the empty array, so a result with no bar field still
        // yields lines without rebuilding them each time.
        get => _outline ??= LineFace is not null ? OutlineOf(LineFace) : [];
        set => _outline = value;
    }

    /// <summary>The outline as lines: the two ends of each drawn edge, out of the flat arrays.</summary>
    internal static global::Rhino.Geometry.Line[] OutlineOf(LineFaceField field)
    {
        var p = field.Positions;
        var links = field.Outline;
        // With an odd link count the last link has no partner and is dropped.
        var lines = new global::Rhino.Geometry.Line[links.Length / 2];
        for (var s = 0; s < lines.Length; s++)
        {
            // Each outline edge is a pair of vertex indices, and positions are flat x, y, z
            // triples; index 4 gives slots 12 to 14.
            var a = 3 * links[2 * s];
            var b = 3 * links[2 * s + 1];
            lines[s] = new global::Rhino.Geometry.Line(p[a], p[a + 1], p[a + 2], p[b], p[b + 1], p[b + 2]);
        }
        return lines;
    }

    /// <summary>The source object's own brep, if any.</summary>
    public global::Rhino.Geometry.Brep Picked { get; set; }

    /// <summary>The Rhino object the geometry came from.</summary>
    public Guid ObjectId { get; set; }

    /// <summary>The bar field, for a member result.</summary>
    public LineFaceField LineFace { get; set; }

    /// <summary>The solid piece the result is drawn on, if any.</summary>
    public SolidPiece Solid { get; set; }

    /// <summary>The ring of the solid the face is taken through.</summary>
    public int Ring { get; set; }

    /// <summary>The edge of the face; see <see cref="Ring"/>.</summary>
    public int Edge { get; set; }

    /// <summary>Whether the result carries no values and is drawn as its solid's shape.</summary>
    public bool NoValues { get; init; }

    /// <summary>Whether the result still stands: it has a field, a bar field, or draws without values.</summary>
    public bool Live => Field is not null || LineFace is not null || NoValues;

    /// <summary>The plain mesh of the solid, for a result without values; built once.</summary>
    public global::Rhino.Geometry.Mesh Plain()
    {
        // The mesh is only built for a result without values that has a solid. A null result from
        // an empty sweep is stored, so it is swept again on the next call.
        if (_plain is not null || !NoValues || Solid is not { } piece) return _plain;
        var sweep = SectionSweep.Undeformed([piece],
            RhinoGeometry.ActiveMetresPerUnit(), true, true);
        return _plain = sweep.Faces.Length == 0 ? null
            : RhinoGeometry.BlockMesh(sweep.Rest, sweep.Faces, null, sweep.Normals);
    }

    /// <summary>The surface the result sits on, scaled — null when there is none.</summary>
    public global::Rhino.Geometry.Brep Surface(double scale)
    {
        // The order is fixed: the picked brep first, then the solid's shape or face, and only then
        // a lookup in the model rows.
        if (Picked is not null) return Picked;
        if (NoValues && Solid is not null) return CrossSectionGeometry.Build(Solid, scale)?.ToBrep();
        if (Solid is not null) return CrossSectionGeometry.FaceBrep(Solid, Ring, Edge, scale);
        if (Version is null || !AppWait.RowsAtHand(Version)) return null;
        var ns = Version.Session.Namespace;
        var surface = Version.Rows.Elements.SurfaceMembers.FirstOrDefault(
            s => s.AppId == Reference.MemberId || Binding.DeriveHex(ns, s.Key) == Reference.MemberId);
        return surface is null ? null : RhinoGeometry.SurfaceBrep(surface, scale);
    }

    /// <summary>Pulls the outline and bounding box out of the held field.</summary>
    public void Frame()
    {
        if (Field is null) return;
        var p = Field.RestPositions;
        var links = Field.Outline;
        var lines = new global::Rhino.Geometry.Line[links.Length / 2];
        for (var s = 0; s < lines.Length; s++)
        {
            var a = 3 * links[2 * s];
            var b = 3 * links[2 * s + 1];
            lines[s] = new global::Rhino.Geometry.Line(p[a], p[a + 1], p[a + 2], p[b], p[b + 1], p[b + 2]);
        }
        // Setting Outline here replaces any outline already cached from the bar field.
        Outline = lines;
        Box = RhinoGeometry.Box(p);
    }

    /// <summary>Builds the coloured mesh, once — a no-op without colours.</summary>
    public void BuildColoured()
    {
        // Without colours nothing is built, so the Coloured getter returns null until Colours is
        // set.
        if (Colours is null || _coloured is not null) return;
        if (Field is not null)
            _coloured = RhinoGeometry.BlockMesh(Field.RestPositions, Field.Block.Faces, Colours);
        else if (LineFace is not null)
            _coloured = RhinoGeometry.BlockMesh(LineFace.Positions, LineFace.Block.Faces, Colours);
    }

    /// <summary>The source of isolines: the one set, else the field, else the bar field.</summary>
    public IIsolineSource IsolineSource
    {
        // An explicitly set source takes precedence over the field, and the field over the bar
        // field.
        get => _isolines ?? (Field as IIsolineSource) ?? LineFace;
        set => _isolines = value;
    }
}

/// <summary>The held surface results, keyed by their reference.</summary>
internal static class SurfaceResults
{
    /// <summary>Held weakly; dead entries are swept once the table grows past a threshold.</summary>
    private static readonly Dictionary<ResultReference, WeakReference<SurfaceResult>> Held = [];

    public static void Hold(SurfaceResult result)
    {
        lock (Held)
        {
            // A later result with the same reference replaces the earlier entry.
            Held[result.Reference] = new WeakReference<SurfaceResult>(result);
            // Dead entries are only removed once the count reaches the threshold, which keeps Hold
            // cheap in the common case.
            if (Held.Count < _sweepAt) return;
            foreach (var k in Held.Where(kv => !kv.Value.TryGetTarget(out _)).Select(kv => kv.Key).ToList()) Held.Remove(k);
            // The threshold becomes twice the surviving count, with 4096 as the floor. For
            // example, 5000 survivors set the next sweep at 10000, which keeps the cost of
            // sweeping amortised.
            _sweepAt = Math.Max(4096, 2 * Held.Count);
        }
    }

    private static int _sweepAt = 4096;

    /// <summary>The live result for a reference — held, or rebuilt from an open model's current results;
    /// null when there is none.</summary>
    public static SurfaceResult Find(ResultReference reference)
    {
        lock (Held)
        {
            // A result that has been collected, or one that is no longer Live, falls through to a
            // rebuild.
            if (Held.TryGetValue(reference, out var w) && w.TryGetTarget(out var held) && held.Live) return held;
        }
        // A reference with a part is never rebuilt here; only a held entry can answer it.
        if (reference.Part.Length > 0) return null;

        foreach (GH_Document document in global::Grasshopper.Instances.DocumentServer)
            foreach (var model in document.Objects.OfType<ModelComponent>())
            {
                if (model.SessionIfAny is not { } session) continue;
                var version = session.Versions.FirstOrDefault(v => v.Branch == reference.Branch && v.Tick == reference.Tick);
                if (version is null) continue;

                foreach (var askerId in document.Objects.OfType<AskingComponent>().Select(ComponentKeys.Id))
                {
                    var view = session.Results(version, askerId);
                    // A view whose results are not current is skipped in favour of the next asker.
                    if (!view.Current) continue;
                    var plot = SurfaceFields.Read(view, reference.ArraysKey, reference.Quantity, ResultUnits.Default, out _);
                    var block = plot?.Mesh.Surfaces.FirstOrDefault(b => b.Owner == reference.MemberId);
                    if (plot is null || block is null) continue;

                    var field = SurfaceFields.Field(reference, plot.Mesh, block, plot.Field, plot.Unit, RhinoGeometry.ActiveMetresPerUnit());
                    var map = SurfaceFields.Colours(plot, null, null);
                    var result = new SurfaceResult(reference)
                    {
                        Version = version, Field = field, Colours = MeshBlocks.RhinoColours(map, field.Values), Map = map,
                    };
                    result.Frame();
                    result.BuildColoured();
                    // The rebuilt result is held so the next Find for this reference does not
                    // rebuild it again.
                    Hold(result);
                    return result;
                }
                // Only the first model with the matching version is searched; if none of its
                // askers gives the block, the search ends with null.
                return null;
            }
        return null;
    }
}
