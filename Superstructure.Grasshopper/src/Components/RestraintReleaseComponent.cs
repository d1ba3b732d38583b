using System;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Undo;
using Grasshopper.Kernel.Undo.Actions;
using GH_IO.Serialization;
using Rhino.Geometry;
using Superstructure.Contracts;
using Superstructure.Rhino;

namespace Superstructure.Grasshopper.Components;

/// <summary>
/// Passes a restraint/release through with an input per direction. AddToggles wires a Boolean
/// toggle into each direction that has no connection. A name is refused here, since it has no
/// directions to edit.
/// </summary>
public sealed class RestraintReleaseComponent : PassThroughComponent<RestraintRelease>
{
    public RestraintReleaseComponent() : base("Members") { }

    internal override PassThrough<RestraintRelease> Table => RestraintReleaseObject.Table;

    public override Guid ComponentGuid => new("9b7f460b-839b-4ec4-91f8-b652e9bdfa0f");
    protected override Bitmap Icon => Icons.Get("restraint_release");
    public override GH_Exposure Exposure => GH_Exposure.secondary | GH_Exposure.obscure;

    protected override IGH_Param ObjectParam() => new RestraintReleaseParam();
    protected override IGH_Goo Wrap(RestraintRelease value) => new RestraintReleaseGoo(value);

    /// <summary>
    /// Whether the document restored this component from disk.
    /// </summary>
    public bool Restored { get; private set; }

    /// <summary>
    /// This is only kept here for other code to set and read. Nothing in this class uses it.
    /// </summary>
    public bool Offered { get; set; }

    public override bool Read(GH_IReader reader)
    {
        // This is set before the base read, so it stays true even when the read fails.
        Restored = true;
        return base.Read(reader);
    }

    /// <summary>
    /// One toggle per direction input that has no connection, stacked evenly about the middle of
    /// the inputs, named and nicknamed as the direction is, and wired in.
    /// </summary>
    public void AddToggles(GH_Document doc, GH_UndoRecord record)
    {
        // The layout is redone first so that the input grips read below sit where they are drawn
        // now.
        Attributes.ExpireLayout();
        Attributes.PerformLayout();
        // The first input is the object itself; the rest are the direction inputs, in the order of
        // RestraintRelease.Names, which the toggle names index by position.
        var inputs = Params.Input.Skip(1).ToList();
        // The toggles stack about this mean grip height, so the stack is centred on the inputs
        // even when some inputs already have wires and get no toggle.
        float midY = inputs.Average(p => p.Attributes.InputGrip.Y);

        for (int i = 0; i < inputs.Count; i++)
        {
            var input = inputs[i];
            // Inputs that already have a source keep it. Their slot stays empty, so the remaining
            // toggles still line up with their own inputs.
            if (input.SourceCount > 0) continue;

            var toggle = new GH_BooleanToggle { Value = false };
            toggle.CreateAttributes();
            toggle.Name = toggle.NickName = RestraintRelease.Names[i];
            toggle.Attributes.ExpireLayout();
            toggle.Attributes.PerformLayout();

            // Move the toggle so its box sits at the grip's corner, in its slot of the stack.
            var rect = toggle.Attributes.Bounds;
            var grip = input.Attributes.InputGrip;
            var (dx, _) = ValueLists.Corner(grip.X, grip.Y, rect.Width, rect.Height);
            // Each slot is the toggle height plus a 2 px gap, counted from the middle. With 6
            // inputs and a 20 px toggle, slot 0 is centred 2.5 × 22 = 55 px above midY, and the
            // last slot 55 px below it. Subtracting half the height turns that centre into the
            // box's top.
            float dy = midY + (i - (inputs.Count - 1) / 2f) * (rect.Height + 2) - rect.Height / 2;
            // Bounds can sit offset from the pivot, so the pivot moves by the gap between the
            // wanted corner and the current corner.
            toggle.Attributes.Pivot = new PointF(
                toggle.Attributes.Pivot.X + dx - rect.X,
                toggle.Attributes.Pivot.Y + dy - rect.Y);
            // The layout is redone after the move so that the bounds match the new pivot before
            // the toggle is added.
            toggle.Attributes.ExpireLayout();
            toggle.Attributes.PerformLayout();

            doc.AddObject(toggle, false, int.MaxValue);
            // The add action goes into the record before the wire action, and the wire action is
            // created before AddSource, so that undo can restore the state from before the wire.
            record.AddAction(new GH_AddObjectAction(toggle));
            record.AddAction(new GH_WireAction(input));
            input.AddSource(toggle);
        }
        // Expiring with false leaves the recompute to the caller, after all the toggles are in
        // place.
        ExpireSolution(false);
    }

    protected override RestraintRelease? Unwrap(IGH_Goo goo, out string why)
    {
        // Why stays null only when a value is returned.
        why = null;
        var result = new RestraintReleaseGoo();
        if (!result.CastFrom(goo))
        {
            why = $"{Table.Name}: a {goo.TypeName} is neither a {Table.Name} nor a support.";
            return null;
        }
        // A name carries no six directions.
        var word = result.Value.Word;
        // A fixity name casts to a RestraintRelease, but it has no per-direction values, so it is
        // refused rather than passed through.
        if (word is not null)
        {
            why = $"{Table.Name}: \"{word}\" is a name, which a Support or Releases reads; it has no six "
                + "directions to edit here.";
            return null;
        }
        return result.Value;
    }
}

/// <summary>
/// Reading the restraint/release input of a support component.
/// </summary>
internal static class SupportInputs
{
    /// <summary>
    /// Reads the input at <paramref name="index"/> and gives <paramref name="rule"/> what is
    /// there, with <paramref name="names"/> for the fixity names. A slip warns on the input and
    /// gives the defaults.
    /// </summary>
    public static (SupportFixity, RestraintRelease) Read(GH_Component c, IGH_DataAccess da, int index,
        Func<RestraintRelease, Choice<SupportFixity>, (SupportFixity, RestraintRelease)> rule,
        Choice<SupportFixity> names)
    {
        RestraintReleaseGoo gooU = null;
        da.GetData(index, ref gooU);
        try
        {
            // An empty or unwired input gives the rule null, and the rule chooses the default for
            // that case.
            return rule(gooU is not null ? gooU.Value : null, names);
        }
        catch (FieldException ex)
        {
            c.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                $"{c.Params.Input[index].Name}: {ex.Message}");
            // After a warning the solve goes on with the default fixity and no restraint, instead
            // of stopping.
            return (default, null);
        }
    }
}

/// <summary>
/// A point support: from a point, a restraint/release or a fixity name, the plane the fixity acts
/// in and a name.
/// </summary>
public sealed class SupportComponent : GH_Component
{
    public SupportComponent()
        : base("Support", "Support",
            "Create a support at a point. It lands on the node within the tolerance.",
            "Superstructure", Ribbon.Group("Members")) { }

    public override Guid ComponentGuid => new("92627344-2fcd-4c4b-929f-b8ca689d5ee0");
    protected override Bitmap Icon => Icons.Get("pin_support");
    public override GH_Exposure Exposure => GH_Exposure.primary;

    protected override void RegisterInputParams(GH_InputParamManager p)
    {
        p.AddPointParameter(Supports.PointInputs[0], "Pt", "Point or node the support is at.",
            GH_ParamAccess.item);
        p.AddParameter(RestraintReleaseParam.Holding(Choices.Fixity.Names,
                Choices.Fixity.NameOf(SupportFixity.Pinned)),
            Supports.PointInputs[1], Nicknames.Of("Restraint/release"),
            "What the support restrains, from Restraint/release: true restrains a direction, a number "
            + $"is a spring. Or a name: {string.Join(", ", Choices.Fixity.Names)}. Default: Pinned.",
            GH_ParamAccess.item);
        p.AddPlaneParameter(Supports.PointInputs[2], "P",
            "Plane the fixity acts in: XY, XZ or YZ, turned about its own normal if needed. Default: "
            + "world XY.",
            GH_ParamAccess.item, Plane.WorldXY);
        p.AddTextParameter(Supports.PointInputs[3], "N", "Name of the support.", GH_ParamAccess.item);
        p[3].Optional = true;
        // Index 2 is the plane input. BeforeSolveInstance also keeps it hidden after a file is
        // loaded.
        p.HideParameter(2);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager p)
    {
        p.AddParameter(new SupportParam(), "Support", "Sp", "Point support.", GH_ParamAccess.item);
        p.AddPlaneParameter("Plane", "P", "Plane of the support, at its point.", GH_ParamAccess.item);
        p.HideParameter(1);
    }

    // The plane input and output never preview.
    protected override void BeforeSolveInstance()
    {
        // The count checks guard against a component whose inputs or outputs have been cut down,
        // for example one loaded from an older layout.
        foreach (var obj in new IGH_Param?[] { Params.Input.Count > 2 ? Params.Input[2] : null,
                     Params.Output.Count > 1 ? Params.Output[1] : null })
        {
            if (obj is IGH_PreviewObject preview && !preview.Hidden) preview.Hidden = true;
        }
        base.BeforeSolveInstance();
    }

    protected override void SolveInstance(IGH_DataAccess da)
    {
        var point = Point3d.Unset;
        // Without a point there is no support, so no output is set.
        if (!da.GetData(0, ref point)) return;
        var (fixity, release) = SupportInputs.Read(this, da, 1, Supports.Given, Choices.Fixity);
        var planePin = Plane.WorldXY;
        da.GetData(2, ref planePin);
        string pickedName = null;
        da.GetData(3, ref pickedName);

        SupportPlane plane;
        try
        {
            // Only the X and Z axes are passed on. From these SupportPlanes fits one of XY, XZ or
            // YZ, or reports a FieldException.
            plane = SupportPlanes.From(
                new Vec3d(planePin.XAxis.X, planePin.XAxis.Y, planePin.XAxis.Z),
                new Vec3d(planePin.ZAxis.X, planePin.ZAxis.Y, planePin.ZAxis.Z));
        }
        catch (FieldException ex)
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Plane: {ex.Message}");
            return;
        }

        // Geometry is stored in metres whatever the document units are. The output plane below
        // stays in document units at the given point.
        double k = RhinoGeometry.ActiveMetresPerUnit();
        string nick = ComponentKeys.For(this, da, 0, "support", pickedName);
        var support = new SupportSpec(nick, RhinoGeometry.ToMetres(point, k), fixity)
        {
            Name = ComponentKeys.Name(pickedName), Plane = plane, Restraint = release,
        };
        da.SetData(0, new SupportGoo(support));

        var (normal, yaw, up) = SupportPlanes.Axes(plane);
        da.SetData(1, new Plane(point, new Vector3d(normal.X, normal.Y, normal.Z), new Vector3d(yaw.X, yaw.Y, yaw.Z)));
    }
}
