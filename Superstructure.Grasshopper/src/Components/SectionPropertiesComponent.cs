/*
 * Gets a section's properties from the app and outputs one number for each entry of
 * SectionPropertyOutputs.All. Input goo becomes a SectionSpec from a section, a profile or a
 * non-blank designation string. The section's JSON keys an in-memory cache of answers, so a
 * repeated section is not sent to the app again. Ask runs on a task: it fetches property tables
 * first when the section needs them, then builds a query and sends it. Output names are set from
 * the default settings at registration and renamed from the document's settings on each solve.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Superstructure.Contracts;

namespace Superstructure.Grasshopper.Components;

/// <summary>
/// Get the properties of a profile, calculated as the solver does. Accepts a profile, a line
/// section or a surface section, or a catalogue size.
/// </summary>
public sealed class SectionPropertiesComponent : GH_Component
{
    /// <summary>
    /// Cache limit: when 256 answers are held and another one is stored, the whole cache is cleared
    /// rather than trimmed.
    /// </summary>
    private const int Kept = 256;
    /// <summary>
    /// Keyed by the section's JSON with ordinal comparison. Only answers without an error are
    /// stored, so a failed section is asked again on the next solve.
    /// </summary>
    private readonly Dictionary<string, SectionPropertiesResult> _answers = new(StringComparer.Ordinal);

    public SectionPropertiesComponent()
        : base("Section properties", "SecProps",
            "Get the properties of a profile or section, calculated as the solver does.",
            "Superstructure", Ribbon.Group("Properties")) { }

    public override Guid ComponentGuid => new("d8d7640d-f952-496d-b007-45cb54277613");
    protected override System.Drawing.Bitmap Icon => Icons.Get("section");
    public override GH_Exposure Exposure => GH_Exposure.secondary | GH_Exposure.obscure;

    protected override void RegisterInputParams(GH_InputParamManager p)
    {
        p.AddGenericParameter("Section", "S", "Profile, line section or surface section, or a catalogue size such as \"IPE 300\".", GH_ParamAccess.item);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager p)
    {
        // Output i matches SectionPropertyOutputs.All[i]; SolveInstance relies on this order when
        // it renames outputs and sets their data.
        for (int i = 0; i < SectionPropertyOutputs.All.Count; i++)
        {
            var output = SectionPropertyOutputs.All[i];
            p.AddNumberParameter(output.Name(SettingsSpec.Default), output.Label, output.Description + ".", GH_ParamAccess.item);
        }
    }

    protected override void SolveInstance(IGH_DataAccess da)
    {
        for (int i = 0; i < SectionPropertyOutputs.All.Count; i++)
        {
            var output = SectionPropertyOutputs.All[i];
            // Renamed on each solve so that output names follow the document's current settings
            // rather than the defaults used at registration.
            ParamNames.Rename(Params.Output[i], output.Name(DefinitionSettings.Of(OnPingDocument())));
        }

        IGH_Goo? goo = null;
        // OnPingDocument is null when the component is in no document; nothing is output then.
        if (!da.GetData(0, ref goo) || goo is null || OnPingDocument() is not { } doc) return;

        // For the text " IPE 300 " the section is built from the designation "IPE 300"; blank text
        // or any other type falls to null and gets the warning below.
        SectionSpec? section = PassThroughComponent<SectionSpec>.Plain(goo) switch
        {
            SectionSpec s => s,
            ProfileSpec p => new SectionSpec(Profile: p),
            string designation when designation.Trim().Length > 0 => new SectionSpec(Designation: designation.Trim()),
            _ => null
        };

        if (section is null)
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Section: a " + goo.TypeName + " is not a profile, a section or a catalogue size.");
            return;
        }

        ISessionFactory factory;
        try
        {
            factory = CoreLoader.Factory;
        }
        catch (Exception ex)
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, ex.Message);
            return;
        }
        var identity = DocumentNamespace.Identity(doc);

        // The answer of a given section never changes, so ask each once.
        string key = SpecJson.Write(section);
        if (!_answers.TryGetValue(key, out var answer))
        {
            // Reached only on a cache miss; if the app cannot be reached, the solve ends with no
            // output.
            if (!AppWait.ReachApp(this, factory, identity)) return;
            answer = AppWait.Value(this, Task.Run(() => SectionPropertyOutputs.Ask(factory, identity, section)), "calculating the section's properties");
            // A null answer from the wait ends the solve without output and without caching
            // anything.
            if (answer is null) return;
            if (answer.Error is null)
            {
                if (_answers.Count >= Kept) _answers.Clear();
                _answers[key] = answer;
            }
        }

        if (answer.Error is not null)
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Section: " + answer.Error + ".");
            return;
        }

        // Values come back in output order; a null entry leaves its output empty.
        var values = SectionPropertyOutputs.Values(answer, DefinitionSettings.Of(OnPingDocument()));

        for (int i = 0; i < values.Count; i++)
        {
            if (values[i] is { } value)
                da.SetData(i, value);
        }
    }

    /// <summary>What the app is asked: the property tables where they are needed, then the section.</summary>
    internal static SectionPropertiesResult Ask(ISessionFactory factory, DocumentIdentity identity, SectionSpec section)
    {
        // A bare designation or a catalogue profile needs the property tables first.
        bool needsTables = (section.Designation is not null && section.Profile is null)
            || (section.Profile is { Shape: ProfileShape.Catalogue, Size: { Catalog: 0 } });
        // Tables are fetched only for a designation with no profile, or for a catalogue profile
        // whose size has Catalog 0; otherwise prior is null.
        var prior = needsTables
            ? factory.PropertyTables(identity, Timeout.InfiniteTimeSpan)
            : null;

        // When the section cannot be put as a query, Query returns null with a problem, and the
        // result fails without calling the app, using the problem or "nothing to calculate".
        var query = SectionPropertyOutputs.Query(section, prior, out var problem);
        // One query is sent, so the first result is the answer; neither call to the factory has a
        // timeout.
        return query is null
            ? SectionPropertiesResult.Failed(problem ?? "nothing to calculate")
            : factory.SectionProperties(identity, new[] { query }, Timeout.InfiniteTimeSpan)[0];
    }
}
