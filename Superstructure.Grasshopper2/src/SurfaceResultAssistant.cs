/*
 * Lets Grasshopper handle SurfaceResult values, each identified by a ResultReference. Drawing asks
 * the result to build a coloured mesh and shows it with the false-colour shading flag set to
 * false. Serialization writes only the reference text. On read it reuses a held result for that
 * reference or makes a new one. Baking stores the reference text on the Rhino object. Picking and
 * relinking recover a result from such an object and tag the pear with that object's id.
 */
using Grasshopper2.Data;
using Grasshopper2.Data.Meta;
using Grasshopper2.Display;
using Grasshopper2.Types.Assistant;
using GrasshopperIO;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Superstructure.Contracts;
using Superstructure.Rhino;

namespace Superstructure.Grasshopper2;

/// <summary>A surface-result item, held by reference rather than as inlined geometry.</summary>
public sealed class SurfaceResultAssistant : TypeAssistant<SurfaceResult>
{
    public SurfaceResultAssistant() : base("surface result")
    {
        // Registers the display name so ValueNames.Of reports "Surface result" for these values.
        ValueNames.Name(typeof(SurfaceResult), "surface result");
    }

    /// <summary>
    /// Copy returns the same instance, so copies share it.
    /// </summary>
    public override SurfaceResult Copy(SurfaceResult instance) => instance;

    public override string DescribePrimary(Pear<SurfaceResult> pear) =>
        pear.Item is { } result
            ? result.Reference + (result.Live ? "" : "; the results are gone")
            : "Surface result";

    public override void Draw(Pear<SurfaceResult> pear, DisplayBag bag)
    {
        if (pear.Item is not { } result)
        {
            return;
        }
        // BuildColoured runs on every draw before Coloured is read. If Coloured is still null,
        // nothing is drawn.
        result.BuildColoured();
        if (result.Coloured is { } mesh)
        {
            bag.AddMesh(Pear<Mesh>.Create(mesh, pear.Meta.Add(StandardNames.Display.ShadeFalseColour, false)));
        }
    }

    public override BoundingBox BoundingBox(SurfaceResult instance) => instance.Box;

    public override IEnumerable<GeometryBase> ToGeometry(Pear<SurfaceResult> pear) =>
        pear.Item is { } result && SurfaceResultCasts.Surface(result) is { } brep ? [brep.DuplicateBrep()] : [];

    /// <summary>A baked result records its reference so it can be read back.</summary>
    public override ObjectAttributes ModifyBakeAttributes(Pear<SurfaceResult> pear, RhinoDoc document, ObjectAttributes initial)
    {
        ObjectAttributes attributes = base.ModifyBakeAttributes(pear, document, initial);
        if (pear.Item is { } result)
        {
            // The reference text is stored under the key "superstructure.result".
            attributes.SetUserString("superstructure.result", result.Reference.Text);
        }
        return attributes;
    }

    public override bool Write(IWriter writer, Name location, SurfaceResult instance)
    {
        // Only the reference is written, not any geometry.
        writer.String(location, instance.Reference.Text);
        return true;
    }

    public override bool Read(IReader reader, Name location, out SurfaceResult? instance)
    {
        instance = null;
        // A missing entry or text that does not parse returns false with a null instance.
        if (!reader.HasItem(location) || ResultReference.Parse(reader.String(location)) is not { } reference)
        {
            return false;
        }
        instance = SurfaceResults.Held(reference) ?? new SurfaceResult(reference);
        return true;
    }

    /// <summary>Pick a baked result from the document, else keep the existing one.</summary>
    public override bool Pick(Pear<SurfaceResult> existing, out Pear<SurfaceResult> pear)
    {
        pear = existing;
        var go = new GetObject
        {
            GeometryFilter = ObjectType.Surface | ObjectType.PolysrfFilter | ObjectType.Extrusion,
            GroupSelect = true,
        };
        go.SetCommandPrompt("A baked contour");
        // Only objects that SurfaceResults.IsBaked accepts can be selected.
        go.SetCustomGeometryFilter((obj, _, _) => SurfaceResults.IsBaked(obj));
        go.Get();
        // On cancel or an empty selection, the existing pear stays in place and false is returned.
        if (go.CommandResult() is not Result.Success || go.ObjectCount == 0)
        {
            return false;
        }
        RhinoObject obj = go.Object(0).Object();
        // An object that cannot be read back as a result also keeps the existing pear.
        if (SurfaceResults.FromObject(obj) is not { } result)
        {
            return false;
        }
        pear = Referenced(result, obj);
        return true;
    }

    public override bool Link(Pear<SurfaceResult> existing, out IPear? relinked, RhinoDoc document)
    {
        relinked = existing;
        // Relinking needs a reference id in the metadata, the object still in the document and a
        // readable result. Otherwise the existing pear is returned with false.
        if (existing.Meta.HasReferenceId(out Guid id) && document.Objects.FindId(id) is { } obj
            && SurfaceResults.FromObject(obj) is { } result)
        {
            relinked = Referenced(result, obj);
            return true;
        }
        return false;
    }

    /// <summary>
    /// The new metadata holds only the Rhino id and attributes; any metadata on the earlier pear is
    /// dropped.
    /// </summary>
    static Pear<SurfaceResult> Referenced(SurfaceResult result, RhinoObject obj) =>
        Pear<SurfaceResult>.Create(result, MetaData.Empty.AddRhinoId(obj.Id, obj.Attributes));
}
