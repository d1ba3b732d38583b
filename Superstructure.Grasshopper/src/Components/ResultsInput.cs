using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Superstructure.Contracts;
using ShownUnit = Superstructure.Contracts.ShownUnit;

namespace Superstructure.Grasshopper.Components;

/// <summary>The defaults the result components share, and what they get in.</summary>
internal static class ResultsInput
{
    /// <summary>
    /// Wording for a contour component's default result case.
    /// </summary>
    public const string ContourDefault = "the SLS envelope for a deflection, the ULS envelope for the rest, worst magnitude";
    public const string NoResults = "No results yet.";
    public const string NoSurfaces = "The model has no surface members.";
    public const string NoLines = "The model has no line members.";
    public const string NoReactions = "The reactions of this case are not in yet; they come with the next solve.";

    /// <summary>The model's version, or null; warns when the wired model's file is not open.</summary>
    public static ModelVersion? Handle(GH_Component c, IGH_DataAccess da, int index)
    {
        ModelGoo? goo = null;
        if (!da.GetData(index, ref goo) || goo is null) return null;

        // A goo with a file but no value names a model file that is not open; the null return
        // still stops the caller.
        if (goo.Value is null && goo.File is not null)
            c.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, goo.File + " is not open. Wire it into Model and use the model from there.");

        return goo.Value;
    }

    public static Param_String CaseParam(string own) => new()
    {
        Name = "Result case",
        NickName = Nicknames.Of("Result case"),
        Access = GH_ParamAccess.item,
        Optional = true,
        Description = "Result case from Case or Result combination, or a load case or combination by name. Default: " + own + "."
    };

    public static Param_String CaseParam(ResultKind own) =>
        CaseParam("the " + ResultCaseChoice.KindName(own) + " envelope, worst magnitude");

    /// <summary>
    /// What a component with a Result case input reads: the case or envelope within the results,
    /// or null when it names neither.
    /// </summary>
    public static ResultSelection? Select(GH_Component c, IGH_DataAccess da, int index, ResultsView results)
    {
        string? given = null;
        da.GetData(index, ref given);
        var selection = ResultSelection.Resolve(results.Cases, given);
        if (selection.Warning is not null)
            c.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, selection.Warning);

        // Null tells the caller to stop: the text named neither a case nor an envelope.
        return selection.Case is null && !selection.Envelope ? null : selection;
    }

    /// <summary>What a component checked the results against, as its message, and the fold note if any.</summary>
    public static void Show(GH_Component c, ResultSelection s, ResultKind folded)
    {
        c.Message = Envelopes.Label(s, folded);
        var note = Envelopes.FoldNote(s, folded);
        if (note is not null)
            c.AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, note);
    }

    /// <summary>The selection's name in a set of arrays: its case's id, or its side's envelope.</summary>
    public static string ArraysKey(ResultSelection s) => !s.Envelope
        ? s.Case!.Id
        : "envelope:" + (s.Side is EnvelopeReduction.Max ? "max" : s.Side is EnvelopeReduction.Min ? "min" : "worst");

    /// <summary>The side an envelope's selection reads off: max/min/worst, or "" for a case's.</summary>
    public static string Side(ResultSelection s) => !s.Envelope
        ? ""
        : s.Side is EnvelopeReduction.Max ? "max" : s.Side is EnvelopeReduction.Min ? "min" : "worst";

    /// <summary>The case that governed an envelope, by id, or else by name.</summary>
    public static CaseInfo? Governor(ResultsView r) => r.Cases.FirstOrDefault(c => c.Id == r.EnvelopeGovernorId)
        ?? r.Cases.FirstOrDefault(c => c.Name == r.EnvelopeGovernor);

    /// <summary>A number field's name, carrying the unit it is quoted in.</summary>
    public static string WithUnit(string name, ShownUnit unit) => name + " [" + unit.Unit + "]";

    /// <summary>Forward the model's note, if it has one.</summary>
    public static void Note(GH_Component c, string? note)
    {
        if (note is not null)
            c.AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, note);
    }

    /// <summary>
    /// An optional list of model members to read back, from the model or through Filter.
    /// </summary>
    public static void AddMembers(GH_Component c, string name, string what) => c.Params.RegisterInputParam(new Param_GenericObject
    {
        Name = name,
        NickName = Nicknames.Of(name.TrimEnd('s')),
        Description = "Only these " + what + ", from the model or Filter. Default: all.",
        Access = GH_ParamAccess.list,
        Optional = true
    });

    /// <summary>
    /// Reads a saved definition with the parameters added since the save set aside, so the saved
    /// ones line up with their chunks; the set-aside ones are put back afterwards.
    /// </summary>
    public static bool ReadSavedInputs(GH_Component c, GH_IO.Serialization.GH_IReader reader, Func<GH_IO.Serialization.GH_IReader, bool> read)
    {
        List<IGH_Param> SetAside(List<IGH_Param> list, GH_IO.Serialization.GH_IReader e, string chunk)
        {
            // Counts the leading parameters that have saved chunks; saved chunks are assumed to
            // match the first parameters in order.
            int saved = 0;
            while (saved < list.Count && e.FindChunk(chunk, saved) is not null) saved++;

            // With nothing saved, or every parameter saved, nothing is set aside and the lists are
            // read as they stand.
            if (saved == 0 || saved == list.Count)
                return new List<IGH_Param>();

            var tail = list.GetRange(saved, list.Count - saved);
            // The tail must go before reading so the reader does not look for chunks that were
            // never written.
            list.RemoveRange(saved, tail.Count);
            return tail;
        }

        var inputs = SetAside(c.Params.Input, reader, "param_input");
        var outputs = SetAside(c.Params.Output, reader, "param_output");
        try
        {
            return read(reader);
        }
        finally
        {
            c.Params.Input.AddRange(inputs);
            c.Params.Output.AddRange(outputs);
        }
    }

    /// <summary>
    /// The members input: each member's or surface's id, in the order given, or null when the
    /// input has nothing wired in it. Anything else is left out with a warning.
    /// </summary>
    public static List<string>? MemberIds(GH_Component c, IGH_DataAccess da, int index, ModelVersion handle)
    {
        var goo = new List<IGH_Goo>();
        // An index beyond the inputs means the members input is not there, and is handled as
        // nothing wired.
        if (index < 0 || index >= c.Params.Input.Count
            || !da.GetDataList(index, goo)
            || goo.Count == 0)
            return null;

        var ids = new List<string>();
        foreach (var item in goo)
        {
            var member = ComponentKeys.Spec<MemberSpec>(item);
            if (member is not null)
            {
                if (member.AppId is { } id)
                    ids.Add(id);
                else
                    ids.AddRange(LineGeometry.RowFractions(member).Select(f => Binding.DeriveHex(handle.Session.Namespace, f.Item1)));
                continue;
            }

            var surface = ComponentKeys.Spec<SurfaceSpec>(item);
            if (surface is not null)
            {
                // A surface without an app id gets an id derived from its key within the session's
                // namespace.
                ids.Add(surface.AppId ?? Binding.DeriveHex(handle.Session.Namespace, surface.Key));
                continue;
            }

            // Null items are dropped without a warning.
            if (item is not null)
                c.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, c.Params.Input[index].Name + ": a " + item.TypeName + " is not a member; left out.");
        }

        return ids;
    }
}
