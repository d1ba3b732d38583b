/*
 * A vector input that handles a wired number or integer on the active canvas by placing a Unit Z
 * component beside its grip. It wires the number into that helper and takes the helper's output as
 * its source instead. Both AddSource overloads go through Vector, which otherwise returns the
 * source unchanged.
 */
using System.Drawing;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino;
using Superstructure.Contracts;

namespace Superstructure.Grasshopper.Components;

/// <summary>
/// A Vector slot that takes a number as a length along z as well as a Vector, placing a Unit Z
/// beside itself for a number wired in.
/// </summary>
public sealed class ForceParam : Param_Vector
{
    public ForceParam()
    {
        Name = "Force";
        NickName = "F";
        Description = "Force as a vector. A number wired in is taken along z, through a Unit Z placed for it.";
        Category = "Superstructure";
        SubCategory = Ribbon.Group("Params");
    }

    public override Guid ComponentGuid => new("2E7B9C14-6A3D-4F85-B0E2-91C4D7A5F368");

    public override GH_Exposure Exposure => GH_Exposure.hidden;

    public override void AddSource(IGH_Param? source) => base.AddSource(Vector(source));

    public override void AddSource(IGH_Param? source, int index) => base.AddSource(Vector(source), index);

    private IGH_Param? Vector(IGH_Param? source)
    {
        // Only a number wired into an input on the active canvas gets the helper.
        if (Kind != GH_ParamKind.input || source is not { } number || (number.Type != typeof(GH_Number) && number.Type != typeof(GH_Integer)))
            return source;

        var document = OnPingDocument();
        // With no document, a document other than the one on the active canvas, or a headless
        // Grasshopper or Rhino, the number is wired directly.
        if (document is null || Instances.ActiveCanvas?.Document != document || Instances.RunningHeadless || RhinoApp.IsRunningHeadless)
            return source;

        // The helper is looked up by name, and the number is wired directly if none is found or
        // the helper has no input or no output.
        var obj = Instances.ComponentServer.FindObjectByName("Unit Z", true, true)?.CreateInstance();
        if (obj is not IGH_Component helper || helper.Params.Input.Count == 0 || helper.Params.Output.Count == 0)
            return source;

        helper.CreateAttributes();
        helper.Attributes.ExpireLayout();
        helper.Attributes.PerformLayout();
        var b = helper.Attributes.Bounds;
        var here = Attributes.GetTopLevel;
        here.ExpireLayout();
        here.PerformLayout();
        var grip = Attributes.InputGrip;
        var (x, y) = ValueLists.Corner(grip.X, grip.Y, b.Width, b.Height);
        // The pivot is shifted by the difference between the target corner and the bounds' current
        // origin, so the helper's bounds land at that corner.
        helper.Attributes.Pivot = new PointF(
            helper.Attributes.Pivot.X + x - b.X, helper.Attributes.Pivot.Y + y - b.Y);
        helper.Attributes.ExpireLayout();

        document.AddObject(helper, false, int.MaxValue);

        var record = new global::Grasshopper.Kernel.Undo.GH_UndoRecord("Add Unit Z");
        record.AddAction(new global::Grasshopper.Kernel.Undo.Actions.GH_AddObjectAction(helper));
        document.UndoServer.PushUndoRecord(record);

        // The number feeds the helper, and the helper's first output becomes this parameter's
        // source.
        helper.Params.Input[0].AddSource(source);
        return helper.Params.Output[0];
    }
}
