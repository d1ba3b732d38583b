/*
 * Turns each input object, or every member and node of a model, into plain values and asks
 * Tags.Make for each tag's text and plane. The tags are written to both outputs and added to a
 * TextPreview used for drawing and baking. The preview follows the solve cycle:
 * BeforeSolveInstance clears it, each SolveInstance adds to it, and AfterSolveInstance seals it.
 * It is also released when the component is removed or its document is loaded. Tag planes come
 * back in metres and are scaled into the active document unit before they are output and drawn.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.DocObjects;
using Rhino.Geometry;
using Superstructure.Contracts;
using Superstructure.Rhino;
using System.Drawing;

namespace Superstructure.Grasshopper.Components;

/// <summary>The Tag component: text on every object given, in their order.</summary>
public sealed class TagComponent : GH_Component
{
    /// <inheritdoc/>
    public override void RemovedFromDocument(GH_Document document)
    {
        // The preview is released before the base removal runs.
        _preview.Release();
        base.RemovedFromDocument(document);
    }

    /// <inheritdoc/>
    public override void DocumentContextChanged(GH_Document document, GH_DocumentContext context)
    {
        // When a document loads, any preview kept from before is released.
        if (context == GH_DocumentContext.Loaded) _preview.Release();
        base.DocumentContextChanged(document, context);
    }
    /// <summary>
    /// Shared across every solve iteration of one solution; the solve hooks clear it, add to it and
    /// seal it in that order.
    /// </summary>
    private readonly TextPreview _preview = new();

    /// <inheritdoc/>
    public TagComponent() : base("Tag", Nicknames.Of("Tag"), "Show text on members, nodes, supports and loads, as 3D text or dots.",
        "Superstructure", Ribbon.Group("Display")) { }

    /// <inheritdoc/>
    public override Guid ComponentGuid => new("0b6bee28-302b-440f-a582-a9c27a858935");
    /// <inheritdoc/>
    protected override System.Drawing.Bitmap Icon => Icons.Get("tag");
    /// <inheritdoc/>
    public override GH_Exposure Exposure => GH_Exposure.primary;

    /// <inheritdoc/>
    protected override void RegisterInputParams(GH_InputParamManager p)
    {
        // Input indices follow Tags.Inputs and match the reads in SolveInstance.
        var inputs = Tags.Inputs;
        p.AddGenericParameter(inputs[0].Name, inputs[0].Code, "Members, nodes, supports or loads, or a model for all its members and nodes. Values with their points are tagged in order.", GH_ParamAccess.list);
        // Show and style are given defaults here, so only size and colour are marked optional
        // below.
        p.AddParameter(ChoiceInput.Make(inputs[1].Name, inputs[1].Code, "What each tag shows. Label is the object's name, else its id", Tags.Show, TagShow.Label));
        p.AddParameter(ChoiceInput.Make(inputs[2].Name, inputs[2].Code, "3D text in the model, or a dot at screen size", TextStyles.Style, TextStyle.Text3d));
        p.AddNumberParameter(inputs[3].Name, inputs[3].Code, "Height of 3D text, in the length unit, or font size of a dot, in points. Default: 0.1 m, or 12 points.", GH_ParamAccess.item);
        p.AddColourParameter(inputs[4].Name, inputs[4].Code, "Colour of the text. Default: the theme's text colour.", GH_ParamAccess.item);
        p[3].Optional = true;
        p[4].Optional = true;
    }

    /// <inheritdoc/>
    protected override void RegisterOutputParams(GH_OutputParamManager p)
    {
        p.AddTextParameter(Tags.Outputs[0].Name, Tags.Outputs[0].Code, "Text of each tag.", GH_ParamAccess.list);
        p.AddPlaneParameter(Tags.Outputs[1].Name, Tags.Outputs[1].Code, "Plane of each tag's text, in the same order.", GH_ParamAccess.list);
    }

    /// <inheritdoc/>
    protected override void BeforeSolveInstance()
    {
        _preview.Clear();
        base.BeforeSolveInstance();
    }

    /// <inheritdoc/>
    protected override void SolveInstance(IGH_DataAccess da)
    {
        var objects = new List<IGH_Goo>();
        if (!da.GetDataList(0, objects)) return;
        // If no choice is read, the enum's default value is used.
        var show = ChoiceInput.Read(this, da, 1, Tags.Show).GetValueOrDefault();
        var style = ChoiceInput.Read(this, da, 2, TextStyles.Style).GetValueOrDefault();
        var settings = DefinitionSettings.Of(OnPingDocument());
        // The default is set before GetData, so it stays in place when no size is given.
        var size = TextStyles.DefaultSize(style, settings.MetresPerLength);
        da.GetData(3, ref size);
        // The negated comparison also catches NaN as well as zero and negative sizes, because NaN
        // compares false; all of these fall back to the default with a warning.
        if (!(size > 0))
        {
            size = TextStyles.DefaultSize(style, settings.MetresPerLength);
            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"Size must be more than zero; {size:0.###} is used.");
        }
        // Empty is passed to the preview when no colour is given.
        var colour = System.Drawing.Color.Empty;
        da.GetData(4, ref colour);
        // Metres per active unit: Plain converts points into metres with it, and 1/scale turns tag
        // planes back into document units. In millimetres, for example, scale is 0.001, so planes
        // are scaled by 1000.
        var scale = RhinoGeometry.ActiveMetresPerUnit();
        var plain = new List<object?>();
        foreach (var goo in objects)
        {
            if (goo is ModelGoo model && model.Value is { } m)
            {
                var rows = DisplayInput.Rows(this, m);
                // If a model's rows can't be read, the solve ends with no outputs.
                if (rows is null) return;
                plain.AddRange(DisplayInput.MembersAndNodes(rows).Select(g => DisplayInput.Plain(g, scale)));
            }
            else plain.Add(DisplayInput.Plain(goo, scale));
        }
        // The ! only affects nullability checking; null entries from null goos still reach
        // Tags.Make.
        var made = Tags.Make(plain!, show, settings);
        foreach (var note in made.Notes) AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, note);
        // Planes and texts share the order of made.Tags.
        var planes = new List<GH_Plane>(made.Tags.Count);
        foreach (var tag in made.Tags)
        {
            var placed = tag.Plane.Scaled(1.0 / scale);
            planes.Add(new GH_Plane(TextPreview.ToPlane(placed)));
            // Each tag is added in document units, with the chosen colour, size and style.
            _preview.Add(tag.Text, placed, colour, size, style);
        }
        Outputs.List(da, 0, made.Tags.Select(t => new GH_String(t.Text)));
        Outputs.List(da, 1, planes);
    }

    /// <inheritdoc/>
    protected override void AfterSolveInstance()
    {
        // Sealing runs after all iterations have added their tags.
        _preview.Seal();
        base.AfterSolveInstance();
    }

    /// <inheritdoc/>
    public override bool IsPreviewCapable => _preview.Any;
    /// <inheritdoc/>
    public override BoundingBox ClippingBox => _preview.Box;
    /// <inheritdoc/>
    public override void DrawViewportMeshes(IGH_PreviewArgs args) { }

    /// <inheritdoc/>
    public override void DrawViewportWires(IGH_PreviewArgs args)
    {
        // Nothing is drawn while the component is hidden or locked; the selection state is passed
        // so the preview can draw selected tags differently.
        if (!Hidden && !Locked) _preview.Draw(args, Attributes.Selected);
    }

    /// <inheritdoc/>
    public override bool IsBakeCapable => _preview.Any;

    /// <inheritdoc/>
    public override void BakeGeometry(global::Rhino.RhinoDoc doc, List<Guid> obj_ids)
        => BakeGeometry(doc, doc.CreateDefaultAttributes(), obj_ids);

    /// <inheritdoc/>
    public override void BakeGeometry(global::Rhino.RhinoDoc doc, ObjectAttributes att, List<Guid> obj_ids)
        => _preview.Bake(doc, att, obj_ids);
}
