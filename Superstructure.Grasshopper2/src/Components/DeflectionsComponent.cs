/*
 * Reads the model handle from the first input and the case text from the second, then resolves the
 * units and asks the host for that case's deflections, waiting for them. It then picks the case,
 * sets the label and reads the deflected shape before filling six outputs. Each step that finds
 * nothing stops the solution early, sometimes with a remark or warning, and leaves the outputs
 * empty.
 */
using System.Collections.Generic;
using System.Linq;
using GrasshopperIO;
using Superstructure.Contracts;
using Superstructure.Rhino;
using Grasshopper2.Components;
using Grasshopper2.Parameters;

namespace Superstructure.Grasshopper2.Components;

// The deflected shape of the chosen case: the translations, the deflected node points, the largest
// deflection, where along the members it lies, and what governs.
[IoId("ab01bf3a-c743-4523-bff8-534f6dd29b13")]public sealed class DeflectionsComponent : ResultComponent
{
    /// <summary>
    /// T gives the input and output texts, and through NamedOutputs it also gives the output names
    /// that the base class renames after each solution to follow the units.
    /// </summary>
    static readonly ComponentText T = ResultTexts.Deflections;

    public DeflectionsComponent() : base(T) { }
    public DeflectionsComponent(GrasshopperIO.IReader reader) : base(reader) { }

    protected override string IconName => "deflections";
    /// <summary>
    /// The only unit pins offered here are those for displacement.
    /// </summary>
    protected override IEnumerable<Quantity> Shown => [Quantity.Displacement];
    protected override ComponentText? NamedOutputs => T;

    protected override void AddInputs(InputAdder inputs)
    {
        AddModel(inputs);
        AddCase(inputs, T.Inputs[CaseIn]);
    }

    protected override void AddOutputs(OutputAdder outputs)
    {
        var o = T.Outputs;
        // The output order 0 to 5 must match the indices set in Process; only output 2, the
        // largest deflection, is a single item.
        outputs.AddVector(o[0].Name, o[0].Nickname, o[0].Text, access: Access.Twig);
        outputs.AddPoint(o[1].Name, o[1].Nickname, o[1].Text, access: Access.Twig);
        outputs.AddNumber(o[2].Name, o[2].Nickname, o[2].Text);
        outputs.AddNumber(o[3].Name, o[3].Nickname, o[3].Text, access: Access.Twig);
        outputs.AddPoint(o[4].Name, o[4].Nickname, o[4].Text, access: Access.Twig);
        outputs.AddText(o[5].Name, o[5].Nickname, o[5].Text, access: Access.Twig);
    }

    protected override void Process(IDataAccess access)
    {
        if (Handle(access) is not { } handle) return;
        string? item = CaseText(access, CaseIn);
        Units units = PinnedUnits.Read(access, Document, this, handle);
        ResultUnits u = Units(access, units);
        if (AskAndWait(access, handle, item, chosen => DeflectionValues.Ask(Asker, handle, InstanceId, chosen)) is not { } results)
            return;

        // An empty Tick array means the host has answered but holds no results yet.
        if (results.Tick.Length == 0) { access.AddRemark("No results", "No results yet."); return; }

        if (Select(access, results, item) is not { } chosen) return;
        Show(access, chosen, ResultKind.Sls);

        string? why;
        // why is only read when Read returns null, so that path expects a reason to be set.
        if (DeflectionValues.Read(results, chosen, u, handle.Lines, out why) is not { } shape)
        {
            access.AddRemark("Not in yet", why!);
            return;
        }

        // Node and place positions arrive in metres (NodesM, PlacesM) and are placed using the
        // canvas's metres per unit; the vectors get no such scale, since they were read in the
        // result units u.
        double scale = units.MetresPerUnit;
        access.SetTwig(0, shape.Vectors.Select(Vector).ToArray());
        access.SetTwig(1, shape.NodesM.Select(n => RhinoGeometry.ToPoint(n, scale)).ToArray());
        access.SetItem(2, shape.Max);
        access.SetTwig(3, shape.Along.ToArray());
        access.SetTwig(4, shape.PlacesM.Select(p => RhinoGeometry.ToPoint(p, scale)).ToArray());
        access.SetTwig(5, shape.Governing.ToArray());
    }
}
