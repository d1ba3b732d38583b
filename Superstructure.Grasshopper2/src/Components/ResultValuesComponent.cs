/*
 * Turns drawn or baked structural results into numeric values, label planes and texts, and can
 * also show those texts in the viewport as 3D text or dots. In the first component, Process reads
 * the results and the display options, builds the outputs and leaves a TextsToDraw record in the
 * custom data. PopulateDisplay later draws those records, and PostProcess renames the first output
 * from a name Process stored in a field. The second component keeps one Saver per model branch
 * across solutions, and that Saver decides when a change calls for a new save. It also remembers
 * the last report so each run can remark on it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using Rhino.Display;
using Rhino.DocObjects;
using Grasshopper2.Components;
using Grasshopper2.Data;
using Grasshopper2.Data.Meta;
using Grasshopper2.Display;
using Grasshopper2.Doc;
using Grasshopper2.Parameters;
using Grasshopper2.UI.Icon;
using GrasshopperIO;
using Rhino.Geometry;
using Superstructure.Contracts;
using Superstructure.Rhino;
using TextEntity = Rhino.Display.Text3d;

namespace Superstructure.Grasshopper2.Components
{
  /// <summary>The values drawn for one solution.</summary>
  internal sealed record TextsToDraw(TextEntity[] Texts, TextDot[] Dots);

  /// <summary>The values of drawn or baked results as numbers, planes and texts.</summary>
  [IoId("a681b7d2-e960-4b09-aa0d-db1cc69c610b")]
  public sealed class ResultValuesComponent : Component, IPinCushion
  {
    /// <summary>
    /// The shared texts supply the name, description and the input and output labels, which are
    /// read by position.
    /// </summary>
    private static readonly ComponentText T = ResultTexts.ResultValuesText;

    /// <summary>The pins a value of one Quantity is shown by.</summary>
    public IEnumerable<Guid> SupportedPins => PinnedUnits.PinsFor([Quantity.Force], false);

    /// <summary>The name on the first output.</summary>
    private string _valuesName = ResultValues.Outputs[0].Item1;

    /// <summary>New.</summary>
    public ResultValuesComponent()
      : base(Places.Nomen(T.Name, T.Description, "Results", null))
      => Threading = ThreadingState.Synchronous;

    /// <summary>From an archive.</summary>
    public ResultValuesComponent(IReader reader) : base(reader)
      => Threading = ThreadingState.Synchronous;

    /// <summary>The icon.</summary>
    protected override IIcon IconInternal => Icons.Get("result_values") ?? base.IconInternal;

    /// <summary>From the contract.</summary>
    protected override void AddInputs(InputAdder inputs)
    {
      // Input order is fixed, because Process reads results at 0, the show choice at 1, length at
      // 2, digits at 3, style at 4 and size at 5.
      var inputList = T.Inputs;

      inputs.AddGeneric(
        inputList[0].Name,
        inputList[0].Nickname,
        inputList[0].Text,
        Access.Twig,
        Requirement.MustExist);

      ChoiceText.Add(inputs, inputList[1], ResultValues.Show, ValueShow.Peaks);
      inputs.AddNumber(
        inputList[2].Name,
        inputList[2].Nickname,
        inputList[2].Text,
        Access.Item,
        Requirement.MayBeMissing);

      inputs.AddInteger(
        inputList[3].Name,
        inputList[3].Nickname,
        inputList[3].Text,
        Access.Item,
        Requirement.MayBeMissing);

      ChoiceText.Add(inputs, inputList[4], TextStyles.Style, TextStyle.Text3d);
      inputs.AddNumber(
        inputList[5].Name,
        inputList[5].Nickname,
        inputList[5].Text,
        Access.Item,
        Requirement.MayBeMissing);
    }

    /// <summary>The three outputs.</summary>
    protected override void AddOutputs(OutputAdder outputs)
    {
      var outputList = T.Outputs;

      outputs.AddNumber(outputList[0].Name, outputList[0].Nickname, outputList[0].Text, Access.Twig);
      outputs.AddPlane(outputList[1].Name, outputList[1].Nickname, outputList[1].Text, Access.Twig);
      outputs.AddText(outputList[2].Name, outputList[2].Nickname, outputList[2].Text, Access.Twig);
    }

    /// <summary>
    /// The values, planes and texts of the drawn and baked results, and the texts or dots to
    /// draw them with.
    /// </summary>
    protected override void Process(IDataAccess access)
    {
      // Without a non-empty results twig the component sets no outputs and draws nothing.
      if (!access.GetTwig<object?>(0, out var back) || back is null || back.ItemCount <= 0)
        return;

      var show = ChoiceText.Read(access, 1, T.Inputs[1].Name, ResultValues.Show, ValueShow.Peaks).GetValueOrDefault();

      Superstructure.Contracts.ModelVersion? version = null;
      // The loop takes the version from the first non-null leaf that yields one; a leaf whose
      // version comes back null lets the search go on.
      for (var i = 0; i < back.LeafCount && version is null; i++)
      {
        if (back.NullAt(i)) continue;
        version = back.ItemAt(i) is SurfaceResult part
          ? part.Version
          : ModelOutputs.VersionOf(back.ItemAt(i));
      }

      // The pinned units depend on that version, so the version must be found before any length or
      // size defaults are worked out.
      var metres = PinnedUnits.Read(access, Document, this, version).MetresPerUnit;

      // The default length is one metre in model units: in millimetres metres is 0.001, so length
      // becomes 1000.
      if (!access.GetItem<double>(2, out var length)) length = 1d / metres;

      if (!access.GetItem<int>(3, out var requestedDigits)) requestedDigits = 3;
      // The requested digits may be adjusted; when they are, the note becomes a warning.
      var digits = ValueOutputs.Digits(requestedDigits, out var digitsNote);
      if (digitsNote is not null) access.AddWarning("Digits", digitsNote);

      var style = ChoiceText.Read(access, 4, T.Inputs[4].Name, TextStyles.Style, TextStyle.Text3d).GetValueOrDefault();
      // With no size given, the default follows from the style and the model units, and the
      // following call still adjusts it.
      if (!access.GetItem<double>(5, out var size)) size = TextStyles.DefaultSize(style, metres);

      size = ValueOutputs.Size(size, style, metres, out var sizeNote);
      if (sizeNote is not null) access.AddWarning("Size", sizeNote);

      var drawings = new List<(DiagramDrawing Drawing, DiagramPolyline Line)>();
      var parts = new List<ContourPart>();
      var left = 0;
      for (var i = 0; i < back.LeafCount; i++)
      {
        // A null leaf is read as a null item.
        var item = back.NullAt(i) ? null : back.ItemAt(i);

        if (item is SurfaceResult baked)
        {
          // A baked contour with a part adds that part; one flagged NoValues is skipped quietly,
          // and any other gets a warning.
          if (baked.Part is { } part) { parts.Add(part); continue; }
          if (baked.NoValues) continue;

          access.AddWarning(
            "No values",
            "A baked contour has no values: its results are gone. Plot it again.");
          continue;
        }

        // Null items are skipped without being counted as left out.
        if (item is null) continue;

        // Any other item counts only when its metadata yields a diagram line; if not, it is
        // counted in left.
        var line = DiagramValues.Line(back.MetaAt(i));
        if (line is not null) drawings.Add((line.Drawing, line.Line));
        else left++;
      }

      // The count picks the wording, so left of 2 reads "2 items are not results…".
      if (left > 0)
        access.AddWarning(
          "Left out",
          left == 1
            ? "One item is not a result of Diagram, Reactions, Contour or Line contour; left out."
            : $"{left} items are not results of Diagram, Reactions, Contour or Line contour; left out.");

      var values = ValueOutputs.Of(drawings, parts, show, length, metres, metres, digits);
      foreach (var note in values.Notes) access.AddRemark(note.Title, note.Text);
      // PostProcess applies the name left here by the latest Process call.
      _valuesName = values.ValuesName;

      // Planes, values and texts share one index per label, which the text and dot builders below
      // rely on.
      var planes = values.Labels.Select(l => ToPlane(l.Plane)).ToArray();
      access.SetTwig(0, values.Labels.Select(l => l.Value).ToArray());
      access.SetTwig(1, planes);
      access.SetTwig(2, values.Texts.ToArray());

      // 3D texts are built only for the Text3d style, centred horizontally and hung from the top
      // of their plane.
      var texts = style is TextStyle.Text3d
        ? planes.Select((plane, k) => new TextEntity(TextStyles.Hanging(values.Texts[k]), plane, size)
        {
          HorizontalAlignment = TextHorizontalAlignment.Center,
          VerticalAlignment = TextVerticalAlignment.Top
        }).ToArray()
        : [];

      // The dot font height is the rounded size, kept at 1 or more: a size of 0.4 gives 1 and a
      // size of 12.6 gives 13.
      var dots = style is TextStyle.Dot
        ? planes.Select((plane, k) => new TextDot(values.Texts[k], plane.Origin)
          { FontHeight = Math.Max(1, (int)Math.Round(size)) }).ToArray()
        : [];

      // A record is added only when there is something to draw, and PopulateDisplay is what reads
      // it.
      if (texts.Length + dots.Length > 0) access.CustomData.Add(new TextsToDraw(texts, dots));
    }

    /// <summary>The first output takes the name of the values.</summary>
    protected override void PostProcess(Solution solution, FleetingCustomData customData)
    {
      base.PostProcess(solution, customData);

      // Parameters may be null or have no outputs, and in that case nothing is renamed.
      var output = Parameters is not null && Parameters.OutputCount > 0
        ? Parameters.Output(0)
        : null;

      // The output is renamed only when its name differs from the stored one.
      if (output is not null && output.Nomen.Name != _valuesName)
        output.ModifyNameAndInfo(_valuesName, null);
    }

    /// <summary>Draws the value texts and dots.</summary>
    protected override void PopulateDisplay(SolutionData result, DisplayBag bag, CancellationToken token)
    {
      // Each Process call may have left its own record, and all of them are drawn.
      foreach (var found in result.CustomData.BagContents)
      {
        if (found is not TextsToDraw pushed) continue;
        // On cancellation the remaining records are not drawn.
        if (token.IsCancellationRequested) break;

        bag.AddTexts(pushed.Texts.Select(t => Pear<TextEntity>.Create(t, MetaData.Empty)));
        bag.AddTexts(pushed.Dots.Select(d => Pear<TextDot>.Create(d, MetaData.Empty)));
      }
    }

    /// <summary>The bounds, extended by the member solids.</summary>
    public override BoundingBox DisplayBounds() => MemberSolids.Bounds(base.DisplayBounds(), DisplayCache);

    /// <summary>The contract's plane as a Rhino plane.</summary>
    private static Plane ToPlane(TextPlane p)
      => new Plane(new Point3d(p.Origin.X, p.Origin.Y, p.Origin.Z),
        new Vector3d(p.X.X, p.X.Y, p.X.Z),
        new Vector3d(p.Y.X, p.Y.Y, p.Y.Z));
  }

  /// <summary>Saves a model whenever it changes.</summary>
  [IoId("b7d2a94e-1c35-4f68-8e0b-3a9f6c2d1e47")]
  public sealed class SaveComponent : VersionComponent
  {
    /// <summary>One saver per model branch.</summary>
    private readonly Dictionary<string, Saver> _savers = new Dictionary<string, Saver>(StringComparer.Ordinal);

    /// <summary>New.</summary>
    public SaveComponent() : base(
      "Save model",
      "Save a model back to where it was opened from, as this definition's own option, "
      + "or to a new file. Saves on every change.")
    { }

    /// <summary>From an archive.</summary>
    public SaveComponent(IReader reader) : base(reader) { }

    /// <summary>The icon.</summary>
    protected override string IconName => "save";

    /// <summary>Inputs.</summary>
    protected override void AddInputs(InputAdder inputs)
    {
      AddModel(inputs, "Model to save.");
      inputs.AddText(
        "File",
        Nicknames.Of("File"),
        "New .ssm file or server URL to save to. Default: where the model was opened from.",
        Access.Item, Requirement.MayBeMissing);
    }

    /// <summary>
    /// There are no outputs, so results are reported only as remarks, warnings and errors.
    /// </summary>
    protected override void AddOutputs(OutputAdder outputs) { }

    protected override void Process(IDataAccess access)
    {
      var handle = ResultComponent.Handle(access);
      if (handle is null) return;
      // A handle without a branch is keyed by the iteration index, so index 2 gives "#2".
      var branch = handle.Branch ?? $"#{access.Index}";

      // Savers live across solutions, so each branch keeps its own change tracking and last
      // report.
      if (!_savers.TryGetValue(branch, out var sv)) _savers[branch] = sv = new Saver();
      // With no document the edit marks are null.
      var edit = Document is { } document ? EditMarks.Of(document) : null;

      if (!access.GetItem<string>(1, out var wanted)) wanted = "";
      // Whitespace and surrounding quotes are stripped, so ` "a.ssm" ` becomes `a.ssm`; a missing
      // or null input ends up empty.
      wanted = wanted?.Trim().Trim('"').Trim() ?? "";
      ModelTarget? url;
      // An empty file means a save back to where the model was opened, or else to the session's
      // source.
      if (wanted.Length is 0)
      {
        url = handle.Opened ?? handle.Session.State.Source;
        if (url is null || url.IsBlank)
        {
          // With no file and no usable source there is nowhere to save, so the run stops with an
          // error.
          access.AddError("No source", "The model was not opened from a file or the server. Give a File to save it.");
          return;
        }
      }
      else
      {
        // A null url marks a save to a new target, and it later selects the SavedAs remark.
        url = null;
      }

      // Branch, tick and file are joined with newlines, so a change to any one of them makes a new
      // key.
      var key = $"{handle.Branch}\n{handle.Tick}\n{wanted}";

      // A save is asked only when the change tracker accepts this key and these edit marks.
      if (sv.Changes.Write(key, edit))
      {
        // An empty file calls Save, and any other value calls SaveAs with that file.
        var asked = wanted.Length is 0 ? handle.Session.Save(handle, null) : handle.Session.SaveAs(handle, wanted);
        var report = AppWait.Value(access, asked, $"saving {handle}", handle.Session);
        // When the wait yields no report the run ends here, and Done is not called.
        if (report is null) return;
        // A report whose error begins with "nothing to save" also counts as finished, just like a
        // real save.
        sv.Changes.Done(key, edit, report.Saved || NothingToSave(report));
        sv.Last = report;
        sv.Source = url;
      }

      // The remarks come from the last stored report, even on runs that asked for no save.
      var had = sv.Last;
      if (had is null)
      {
        // Before any save, the remark appears only while the tracker reports no changes.
        if (sv.Changes.Unchanged)
          access.AddRemark("Saves on change", "Saves on the next change; opening the definition saves nothing.");
        return;
      }

      // A save with a stored source names that source; otherwise the remark names the file when it
      // is a URL, and the reported location when it is not.
      if (had.Error is null)
        access.AddRemark("Saved", sv.Source is not null
          ? ModelFile.SavedTo(sv.Source, had.Where)
          : ModelFile.SavedAs(ModelFile.IsUrl(wanted) ? wanted : had.Where));
      else if (NothingToSave(had))
        access.AddRemark("Nothing to save", "Nothing to save: the model is the same as where it was opened from.");
      else access.AddWarning("Not saved", "Not saved: " + had.Error);
    }

    /// <summary>Whether the save reported that there was nothing to save.</summary>
    private static bool NothingToSave(SaveReport r)
      => r.Error?.StartsWith("nothing to save", StringComparison.Ordinal) ?? false;

    /// <summary>One per model.</summary>
    private sealed class Saver
    {
      /// <summary>
      /// The report of the latest save that finished waiting.
      /// </summary>
      public SaveReport? Last;
      /// <summary>
      /// Where that save went when it was a save back, or null for a save to a new file.
      /// </summary>
      public ModelTarget? Source;
      /// <summary>
      /// Decides, from the key and the edit marks, when a new save is needed.
      /// </summary>
      public readonly SaveChanges Changes = new SaveChanges();
    }
  }
}
