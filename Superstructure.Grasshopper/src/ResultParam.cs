/*
 * Wraps one contour result for Grasshopper so it can be previewed, baked, cast, saved and picked
 * back from the Rhino document, and supplies the single parameter that carries every kind of
 * result. Baking writes the result reference as the user text "superstructure.result". FromObject
 * reads that text back and looks the reference up with SurfaceResults.Find, copying the session's
 * fields when found and keeping only the surface otherwise. The parameter's Pick, CastFrom and
 * OnVolatileDataCollected all lead into FromObject or Find, so a baked contour regains its values
 * while the session still holds them.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Superstructure.Contracts;
using Superstructure.Rhino;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Superstructure.Grasshopper;

// A contour on one member, as a Grasshopper geometric goo. A baked contour is a surface carrying its result
// reference as user text; reading it back finds the live result in the session while that is still there.
public sealed class SurfaceResultGoo : GH_GeometricGoo<SurfaceResult>, IGH_PreviewData, IGH_BakeAwareData, IBatchPreview
{
    public SurfaceResultGoo() { }
    public SurfaceResultGoo(SurfaceResult value) : base(value) { }

    public override string TypeName => "Contour";
    public override string TypeDescription => "Contour on one surface member, or on one face of a line member";
    public override bool IsValid => Value != null;

    /// <summary>
    /// NoValues is tested before Live, so a contour with no values never shows the results-gone
    /// note; a live one shows the reference text alone.
    /// </summary>
    public override string ToString() => Value == null ? "null"
        : Value.Reference + (Value.NoValues ? "; no results along it" : Value.Live ? "" : "; the results are gone, a surface only");

    /// <summary>
    /// Both pass the same SurfaceResult on without duplicating it here.
    /// </summary>
    public override IGH_Goo Duplicate() => new SurfaceResultGoo(Value);
    public override IGH_GeometricGoo DuplicateGeometry() => new SurfaceResultGoo(Value);

    // The baked object, if this is one.
    public override Guid ReferenceID
    {
        // Empty when there is no value or the contour was never baked; setting it while Value is
        // null does nothing.
        get => Value?.ObjectId ?? Guid.Empty;
        set { if (Value != null) Value.ObjectId = value; }
    }

    public override bool IsReferencedGeometry => ReferenceID != Guid.Empty;

    /// <summary>
    /// Only a contour that refers to a baked object, is not live and has no Picked surface counts
    /// as unloaded, which is the case LoadGeometry serves.
    /// </summary>
    public override bool IsGeometryLoaded => Value != null && (Value.Live || Value.Picked != null || !IsReferencedGeometry);

    // Takes the surface back from the baked object in the document.
    public override bool LoadGeometry(RhinoDoc doc)
    {
        if (Value == null || !IsReferencedGeometry || doc == null) return false;
        // FromObject does the parsing and conversion, but only its Picked surface is kept; the
        // rest of Value is left as it was. A deleted object, or one without a parseable reference,
        // gives false.
        var from = FromObject(doc.Objects.FindId(ReferenceID));
        if (from == null) return false;
        Value.Picked = from.Value.Picked;
        return true;
    }

    // A surface a result was baked to, read back from the document: the result from the session while that is
    // still there, else a surface only.
    internal static SurfaceResultGoo FromObject(RhinoObject obj)
    {
        if (obj == null) return null;
        // The key matches the one BakeGeometry writes and Pick filters on; a missing or
        // unparseable string gives no reference, so the object is not a contour.
        var reference = ResultReference.Parse(obj.Attributes.GetUserString("superstructure.result"));
        if (reference == null) return null;
        // A brep is duplicated and an extrusion or plain surface converted, so Picked is always a
        // brep of its own; any other geometry leaves it null but still yields a goo carrying the
        // reference.
        var surface = obj.Geometry switch
        {
            global::Rhino.Geometry.Brep b => b.DuplicateBrep(),
            global::Rhino.Geometry.Extrusion e => e.ToBrep(),
            global::Rhino.Geometry.Surface s => s.ToBrep(),
            _ => null,
        };
        // When the session no longer has the result, every copied field stays null or zero,
        // NoValues is false and Outline is empty; Box falls back to the surface's box, then to
        // Empty.
        var found = SurfaceResults.Find(reference);
        return new SurfaceResultGoo(new SurfaceResult(reference)
        {
            Version = found?.Version,
            Field = found?.Field,
            LineFace = found?.LineFace,
            NoValues = found?.NoValues ?? false,
            Solid = found?.Solid,
            Ring = found?.Ring ?? 0,
            Edge = found?.Edge ?? 0,
            Colours = found?.Colours,
            Coloured = found?.Coloured,
            Map = found?.Map,
            Outline = found?.Outline ?? [],
            Box = found?.Box ?? surface?.GetBoundingBox(true) ?? BoundingBox.Empty,
            Picked = surface,
            ObjectId = obj.Id,
        });
    }

    public override BoundingBox Boundingbox => Value?.Box ?? BoundingBox.Empty;

    public override BoundingBox GetBoundingBox(global::Rhino.Geometry.Transform xform)
    {
        // BoundingBox is a struct, so transforming this copy leaves Value.Box untouched; an
        // invalid box is returned as it is.
        var box = Boundingbox;
        if (box.IsValid) box.Transform(xform);
        return box;
    }

    public override IGH_GeometricGoo Transform(global::Rhino.Geometry.Transform xform)
    {
        // The result cannot follow a transform, so the output is a plain GH_Brep that no longer
        // carries the reference; duplicating keeps the brep that Surface returns unchanged, and no
        // value or no surface gives null.
        var surface = Value?.Surface(RhinoGeometry.ActiveMetresPerUnit())?.DuplicateBrep();
        surface?.Transform(xform);
        return surface == null ? null : new GH_Brep(surface);
    }

    public override IGH_GeometricGoo Morph(global::Rhino.Geometry.SpaceMorph xmorph)
    {
        var surface = Value?.Surface(RhinoGeometry.ActiveMetresPerUnit())?.DuplicateBrep();
        if (surface == null) return null;
        // As in Transform, the morphed copy comes back as a plain brep and the contour itself is
        // unchanged.
        xmorph.Morph(surface);
        return new GH_Brep(surface);
    }

    // IGH_PreviewData
    public BoundingBox ClippingBox => Boundingbox;

    /// <summary>
    /// One look is chosen in order: the coloured mesh with its outline among the selected lines,
    /// else a bare contour's member solid in the unspecified-material look, else the picked
    /// surface. A contour matching none of these adds nothing.
    /// </summary>
    public void AddTo(PreviewBatch.Builder batch)
    {
        if (Value == null) return;
        if (Value.Coloured is { } coloured)
        {
            batch.Coloured.Add(coloured);
            batch.SelectedLines.AddRange(Value.Outline);
            return;
        }
        // Without values: the member's own solid, tinted
        if (Value is { NoValues: true } bare && bare.Solid is { } tint)
        {
            // The with expression copies the solid, so the stored Solid keeps its own MemberId
            // while the batch gets a fresh one from NextSolid.
            batch.SolidsOf(new PreviewBatch.Look(MaterialKind.Unspecified, 0)).Add(tint with { MemberId = batch.NextSolid(tint.MemberId) });
            return;
        }
        if (Value.Picked != null) batch.AddBrep(Value.Picked, true);
    }

    public void DrawViewportMeshes(GH_PreviewMeshArgs args)
    {
        if (Value == null) return;
        // The same order as the batch path: false-colour mesh, then the plain mesh shaded, then
        // the picked brep shaded.
        if (Value.Coloured is { } coloured) args.Pipeline.DrawMeshFalseColors(coloured);
        else if (Value.Plain() is { } plain) args.Pipeline.DrawMeshShaded(plain, args.Material);
        else if (Value.Picked != null) args.Pipeline.DrawBrepShaded(Value.Picked, args.Material);
    }

    // The outline is drawn only when the contour is selected; without values, the surface's wires.
    public void DrawViewportWires(GH_PreviewWireArgs args)
    {
        if (Value == null) return;
        if (Value.Coloured == null)
        {
            if (Value.Picked != null) args.Pipeline.DrawBrepWires(Value.Picked, args.Color);
            return;
        }
        // Selected objects are drawn in the document's selected preview colour, so matching
        // args.Color against it is how selection is told here; with no active canvas or document
        // the outline is never drawn.
        var selected = global::Grasshopper.Instances.ActiveCanvas?.Document?.PreviewColourSelected;
        if (selected.HasValue && args.Color.ToArgb() == selected.Value.ToArgb() && Value.Outline.Length > 0)
            args.Pipeline.DrawLines(Value.Outline, args.Color, args.Thickness);
    }

    // IGH_BakeAwareData. The surface is baked with its result reference as user text, so it can be found as
    // this result again.
    public bool BakeGeometry(RhinoDoc doc, ObjectAttributes att, out Guid obj_guid)
    {
        obj_guid = Guid.Empty;
        if (doc == null || Value == null) return false;
        // Surface is asked at the active document's scale; with no surface nothing is baked and
        // false is returned.
        var baked = Value.Surface(RhinoGeometry.ActiveMetresPerUnit());
        if (baked == null) return false;
        // Duplicating keeps the caller's attributes free of the user text; with none given, the
        // document's defaults are used.
        var attributes = att?.Duplicate() ?? doc.CreateDefaultAttributes();
        attributes.SetUserString("superstructure.result", Value.Reference.Text);
        obj_guid = doc.Objects.AddBrep(baked.DuplicateBrep(), attributes);
        // AddBrep gives Guid.Empty when it fails; this goo's ObjectId is not set by baking.
        return obj_guid != Guid.Empty;
    }

    // A contour casts to a brep, a surface or a mesh
    public override bool CastTo<Q>(ref Q target)
    {
        if (Value == null) return false;
        object result = null;
        // All three targets come from one brep at the active document's scale; GH_Surface wraps
        // that whole brep.
        if (typeof(Q) == typeof(GH_Brep) || typeof(Q) == typeof(global::Rhino.Geometry.Brep)
            || typeof(Q) == typeof(GH_Surface))
        {
            var brep = Value.Surface(RhinoGeometry.ActiveMetresPerUnit())?.DuplicateBrep();
            if (brep != null)
                result = typeof(Q) == typeof(GH_Brep) ? new GH_Brep(brep)
                    : typeof(Q) == typeof(GH_Surface) ? (object)new GH_Surface(brep)
                    : brep;
        }
        else if (typeof(Q) == typeof(GH_Mesh) || typeof(Q) == typeof(global::Rhino.Geometry.Mesh))
        {
            // Mesh sources are tried in turn: coloured, plain, then a block mesh from the surface
            // field's rest positions or the line face's positions. The result is duplicated, so
            // the caller never shares the goo's mesh.
            var coloured = Value.Coloured ?? Value.Plain()
                ?? (Value.Field is { } surface ? RhinoGeometry.BlockMesh(surface.RestPositions, surface.Block.Faces)
                    : Value.LineFace is { } member ? RhinoGeometry.BlockMesh(member.Positions, member.Block.Faces)
                    : null);
            if (coloured != null) result = typeof(Q) == typeof(GH_Mesh) ? new GH_Mesh(coloured.DuplicateMesh()) : (object)coloured.DuplicateMesh();
        }
        if (result == null) return false;
        target = (Q)result;
        return true;
    }

    public override bool CastFrom(object source)
    {
        // A raw result or another goo is taken by sharing its value; anything else is treated as a
        // baked object's id, either a Guid or the reference id of referenced geometry, and looked
        // up in the active document.
        if (source is SurfaceResult result) { Value = result; return true; }
        if (source is SurfaceResultGoo goo) { Value = goo.Value; return true; }
        var id = source switch
        {
            Guid g => g,
            IGH_GeometricGoo { IsReferencedGeometry: true } g => g.ReferenceID,
            _ => Guid.Empty,
        };
        if (id != Guid.Empty && FromObject(RhinoDoc.ActiveDoc?.Objects.FindId(id)) is { } found)
        {
            Value = found.Value;
            return true;
        }
        return false;
    }

    // Only the reference is stored, and the object id when the contour was baked.
    public override bool Write(GH_IO.Serialization.GH_IWriter writer)
    {
        // A null value writes nothing and still succeeds; Read then finds no reference and
        // restores null.
        if (Value == null) return true;
        writer.SetString("reference", Value.Reference.Text);
        if (Value.ObjectId != Guid.Empty) writer.SetGuid("object", Value.ObjectId);
        return true;
    }

    public override bool Read(GH_IO.Serialization.GH_IReader reader)
    {
        var reference = reader.ItemExists("reference") ? ResultReference.Parse(reader.GetString("reference")) : null;
        if (reference == null) { Value = null; return true; }
        // The restored contour has only its reference and object id: it is not live and has no
        // Picked surface, so a baked one reports unloaded until LoadGeometry runs, and
        // OnVolatileDataCollected looks its result up again.
        Value = new SurfaceResultGoo(new SurfaceResult(reference) { ObjectId = reader.ItemExists("object") ? reader.GetGuid("object") : Guid.Empty }).Value;
        return true;
    }
}

// A result the way the component it is taken from draws it: one parameter for all of them.
public sealed class ResultParam : ElementParam<IGH_GeometricGoo>
{
    public const string Plural = "Results";
    public const string Nickname = "Res";

    /// <summary>
    /// The Guid identifies this parameter in saved Grasshopper files, so changing it would orphan
    /// existing definitions.
    /// </summary>
    public ResultParam()
           : base("Result", Nickname, "Result as a component draws it: a line of a diagram or a reaction, or a contour on a member. " +
              "A contour bakes as a surface, with what was plotted as user text; a baked one has values only while the session holds its results.",
                 new Guid("0c4b8f2e-7a1d-4e59-9b36-5f2d8a6c1e47"), "plot")
    { }

    public override string TypeName => "Result";

    /// <summary>
    /// Empty instances are contours; diagram lines and other goo arrive through casting and
    /// volatile data.
    /// </summary>
    protected override IGH_GeometricGoo InstantiateT() => new SurfaceResultGoo();

    protected override GH_GetterResult Prompt_Singular(ref IGH_GeometricGoo value)
    {
        var picked = Pick(false);
        // A cancelled selection or one that yields nothing counts as cancel, leaving the value
        // unchanged.
        if (picked.Count == 0) return GH_GetterResult.cancel;
        value = picked[0];
        return GH_GetterResult.success;
    }

    protected override GH_GetterResult Prompt_Plural(ref List<IGH_GeometricGoo> values)
    {
        var picked = Pick(true);
        if (picked.Count == 0) return GH_GetterResult.cancel;
        values = picked;
        return GH_GetterResult.success;
    }

    // No menu entries
    protected override System.Windows.Forms.ToolStripMenuItem Menu_CustomSingleValueItem() => null;
    protected override System.Windows.Forms.ToolStripMenuItem Menu_CustomMultiValueItem() => null;

    // Picks baked contours in the viewport: only objects carrying a result reference.
    static List<IGH_GeometricGoo> Pick(bool many)
    {
        var getter = new global::Rhino.Input.Custom.GetObject();
        getter.SetCommandPrompt(many ? "Baked contours" : "A baked contour");
        // The geometry filter limits picks to surface kinds; the custom filter further requires a
        // parseable result reference, so unrelated surfaces cannot be chosen.
        getter.GeometryFilter = ObjectType.Surface | ObjectType.PolysrfFilter | ObjectType.Extrusion;
        getter.SetCustomGeometryFilter(static (obj, _, _) => ResultReference.Parse(obj?.Attributes.GetUserString("superstructure.result")) != null);
        getter.GroupSelect = true;
        // GetMultiple(1, 0) asks for at least one object with no upper limit.
        if (many) getter.GetMultiple(1, 0);
        else getter.Get();
        var pick = new List<IGH_GeometricGoo>();
        if (getter.CommandResult() != global::Rhino.Commands.Result.Success) return pick;
        for (int i = 0; i < getter.ObjectCount; i++)
        {
            var body = getter.Object(i).Object();
            if (SurfaceResultGoo.FromObject(body) is { } picked) pick.Add(picked);
        }
        return pick;
    }

    // Items that are not results are left out with a warning; contours whose results are gone are looked up in
    // the session again.
    protected override void OnVolatileDataCollected()
    {
        base.OnVolatileDataCollected();
        int gone = 0, diagram = 0;
        for (int i = 0; i < m_data.PathCount; i++)
        {
            var branch = m_data.Branches[i];
            for (int j = 0; j < branch.Count; j++)
            {
                // Nulls and diagram lines pass through untouched.
                if (branch[j] is null or Components.DiagramLineGoo) continue;
                if (branch[j] is not SurfaceResultGoo)
                {
                    var goo = new SurfaceResultGoo();
                    // A failed cast empties the slot and counts toward the warning; a Guid or
                    // referenced geometry of a baked contour becomes a contour here.
                    if (!goo.CastFrom(branch[j])) { branch[j] = null; diagram++; continue; }
                    branch[j] = goo;
                }
                // Only contours that are not live are looked up; a found one is replaced by a goo
                // wrapping the session's own result, and the rest are counted as gone.
                if (branch[j] is not SurfaceResultGoo result || result.Value is not { Live: false } dead) continue;
                if (SurfaceResults.Find(dead.Reference) is { } found) branch[j] = new SurfaceResultGoo(found);
                else gone++;
            }
        }
        // Each warning has a singular and a plural wording.
        if (diagram > 0)
            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, diagram == 1 ? "One item is not a result of Diagram, Reactions, Contour or Line contour; left out." : $"{diagram} items are not results of Diagram, Reactions, Contour or Line contour; left out.");
        if (gone > 0)
            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                gone == 1 ? "One contour has no values: its results are gone. It is a surface only." : $"{gone} contours have no values: their results are gone. They are surfaces only.");
    }

    // The contours among a component's input; lines of a diagram are left out with a warning.
    internal static List<SurfaceResultGoo> Contours(GH_Component component, IGH_DataAccess da, int index)
    {
        var items = new List<IGH_Goo>();
        da.GetDataList(index, items);
        // Diagram lines are counted only for the warning; they are dropped by the type filter
        // below.
        int left = items.Count(i => i is Components.DiagramLineGoo);
        if (left > 0) component.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"{component.Name} takes the results of Contour or Line contour; {(left == 1 ? "one line of a diagram is" : $"{left} lines of a diagram are")} left out.");
        // Contours flagged NoValues are skipped, while a goo whose Value is null still passes this
        // pattern and is kept.
        return items.OfType<SurfaceResultGoo>().Where(g => g.Value is not { NoValues: true }).ToList();
    }
}
