using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper2;
using GrasshopperIO;
using Grasshopper2.Components;
using Grasshopper2.Data;
using Grasshopper2.Data.Meta;
using Grasshopper2.Parameters;
using Grasshopper2.UI.Icon;
using Rhino.Geometry;
using Superstructure.Contracts;

namespace Superstructure.Grasshopper2.Components;

/// <summary>
/// The forces on the member surfaces as point fields, one for each choice.
/// </summary>
[IoId("7d1c5e92-4b6a-4f08-a3d7-e52f9c80b146")]
public sealed class SurfaceForcesComponent : ResultComponent
{
  private static readonly ComponentText T = ResultTexts.SurfaceForces;

  /// <summary>The drawing metadata of each member.</summary>
  private readonly PlainMetas _metas = new PlainMetas(false);

  /// <summary>A new instance of the component.</summary>
  public SurfaceForcesComponent() : base(T, "Results") { }

  /// <summary>An instance of a previously saved one.</summary>
  public SurfaceForcesComponent(IReader reader) : base(reader) { }

  /// <summary>The icon.</summary>
  protected override string IconName => "surface_forces";

  /// <summary>The Bending moment and the Sigma xx.</summary>
  protected override IEnumerable<Quantity> Shown
    => [Quantity.Moment, Quantity.Stress];

  /// <summary>The outputs, from the contract.</summary>
  protected override ComponentText NamedOutputs => T;

  /// <summary>The inputs, from the contract: the model, the case, then the members.</summary>
  protected override void AddInputs(InputAdder inputs)
  {
    var inputList = T.Inputs;
    AddModel(inputs);
    AddCase(inputs, inputList[1]);
    inputs.AddGeneric(
      inputList[2].Name,
      inputList[2].Nickname,
      inputList[2].Text,
      Access.Twig,
      Requirement.MayBeMissing);
  }

  /// <summary>
  /// One number tree for every shown quantity and, after them, the points they are of, in the
  /// order of SurfaceForceValues.Shown.
  /// </summary>
  protected override void AddOutputs(OutputAdder outputs)
  {
    var outputList = T.Outputs;

    // Every shown quantity gets a number output at index i, so the points output sits right after
    // them at index Shown.Length. Process writes the points tree at read.Values.Count, so that
    // count must match Shown.Length or the trees land on the wrong outputs.
    var shown = SurfaceForceValues.Shown.Length;
    for (var i = 0; i < shown; i++)
      outputs.AddNumber(outputList[i].Name, outputList[i].Nickname, outputList[i].Text, Access.Tree);

    outputs.AddPoint(outputList[shown].Name, outputList[shown].Nickname, outputList[shown].Text,
      Access.Tree);
  }

  /// <summary>
  /// Ask, wait and show the selected results, then output one value tree per quantity, a branch
  /// per member, and the points of the values, each with its member's contour metadata.
  /// </summary>
  protected override void Process(IDataAccess access)
  {
    var handle = ResultComponent.Handle(access);
    if (handle is null) return;
    var caseText = CaseText(access, CaseIn);

    var pinned = PinnedUnits.Read(access, Document, this, handle);
    var units = Units(access, pinned);
    var ids = ContourParts.MemberIds(access, 2, handle, T.Inputs[2].Name, Parameters.Input(2),
      pinned, false);

    // ids is passed with a null-forgiving mark, but further down a null ids means every member, so
    // the asker must accept null as "all".
    var view = AskAndWait(access, handle, caseText,
      shown => SurfaceForceValues.Ask(Asker, handle, InstanceId,
        ids!,
        shown));
    if (view is null) return;

    // An empty Tick means the view came back with nothing solved yet. This is a remark rather than
    // an error, and no output is set.
    if (view.Tick.Length is 0)
    {
      access.AddRemark("No results", "No results yet.");
      return;
    }

    var selected = Select(access, view, caseText);
    if (selected is null) return;
    Show(access, selected, ResultKind.Uls);

    var notes = new List<ResultNote>();
    var read = SurfaceForceValues.Read(view, selected, pinned.MetresPerUnit, units, notes);
    Say(access, notes);

    if (read is null || view.Mesh is not { } mesh) return;

    var owners = mesh.Surfaces.Select(b => b.Owner).ToList();
    // With no members given, every surface is taken in mesh order. Otherwise ids that no surface
    // owns are dropped without a word, and duplicates stay duplicated. Each wanted entry is an
    // index into owners.
    var wanted = ids is null
      ? Enumerable.Range(0, owners.Count).ToList()
      : ids.Select(id => owners.IndexOf(id)).Where(m => m >= 0).ToList();

    // Branch b holds the b-th wanted member, not its mesh index, so the paths always run
    // 0..wanted.Count-1 with no gaps.
    var paths = new Paths(Enumerable.Range(0, wanted.Count).Select(b => new Path(b)).ToArray());

    for (var c = 0; c < read.Values.Count; c++)
    {
      var byMember = read.Values[c];
      // A quantity with no values leaves its output unset instead of writing an empty tree.
      if (byMember is null) continue;
      access.SetTree(c, Garden.TreeFromArrays(paths,
        wanted.Select(m => byMember[m].Select(v => (double) v).ToArray()).ToArray()));
    }

    var metas = _metas.Of(Document, handle, pinned.MetresPerUnit);
    var points = wanted.Select(m => Points(read.Positions[m])).ToArray();
    // Every point of a member carries the same contour metadata, so drawing[b] has as many entries
    // as points[b] has points.
    var drawing = wanted.Select((m, b) => Enumerable.Repeat(
      ContourDrawing.Of(metas, owners[m]),
      points[b].Length).ToArray()).ToArray();

    access.SetTree(read.Values.Count, Garden.TreeFromArrays(paths, points, drawing));
  }

  /// <summary>X, Y and Z, flat, three numbers each, into points.</summary>
  private static Point3d[] Points(float[] at)
  {
    // Integer division drops a trailing one or two floats. For example, 7 floats give 2 points and
    // the last float is ignored.
    var points = new Point3d[at.Length / 3];
    for (var k = 0; k < points.Length; k++)
      points[k] = new Point3d(at[3 * k], at[3 * k + 1], at[3 * k + 2]);
    return points;
  }
}
