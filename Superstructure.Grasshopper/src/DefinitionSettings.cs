/*
 * Keeps one settings record per definition as JSON text under a single key in the top-level
 * document's value table, so nested documents share their top document's settings. Reading falls
 * back to the defaults when the text is missing, unreadable or of another spec type. Writing
 * stores the new text, copies the length factor and tolerance into RhinoGeometry's static fields,
 * and schedules a solution that expires this assembly's components. Watch hooks document and
 * canvas events so those static fields follow whichever document is solving, and switch back to
 * the active canvas's document when a solution ends.
 */
using System.Runtime.CompilerServices;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Superstructure.Contracts;
using Superstructure.Grasshopper.Components;
using Superstructure.Rhino;

namespace Superstructure.Grasshopper;

/// <summary>
/// The one shared length setting of a definition.
/// </summary>
internal static class DefinitionSettings
{
    private const string Key = "superstructure.settings";

    public static SettingsSpec Of(GH_Document? doc)
    {
        // A null document, or one with no top document, gives null text and so the defaults.
        var text = doc?.Top()?.ValueTable.GetValue(Key, "");
        if (string.IsNullOrEmpty(text))
        {
            return SettingsSpec.Default;
        }

        try
        {
            return SpecJson.Read(text) as SettingsSpec ?? SettingsSpec.Default;
        }
        catch (Exception)
        {
            return SettingsSpec.Default;
        }
    }

    /// <summary>
    /// Keys are top documents, and the value is only a marker because presence alone is checked.
    /// Weak keys let a closed document be collected.
    /// </summary>
    private static readonly ConditionalWeakTable<GH_Document, object> LengthChanged = new();

    /// <summary>
    /// Looks up the top document, matching the key that Write adds.
    /// </summary>
    public static bool LengthChangedInThisSolution(GH_Document? doc)
        => doc is not null && LengthChanged.TryGetValue(doc.Top()!, out _);

    /// <summary>
    /// Returns whether the settings changed.
    /// </summary>
    public static bool Write(GH_Document? doc, SettingsSpec settings)
    {
        var old = Of(doc);
        // Unchanged settings return false without touching the value table or scheduling a
        // solution.
        if (old == settings)
        {
            return false;
        }

        var top = doc!.Top()!;
        top.ValueTable.SetValue(Key, SpecJson.Write(settings));
        // When DefinitionUnits.SendNow returns false, the top document is marked. The mark stays
        // until that document's next SolutionStart removes it.
        if (!DefinitionUnits.SendNow(old, settings))
        {
            LengthChanged.AddOrUpdate(top, new object());
        }

        // Applied at once, so geometry built before the scheduled solution already uses the new
        // length and tolerance.
        Use(settings);
        // The callback walks the top document's objects and the given document's objects, without
        // duplicates, and expires only components from this assembly. Passing false keeps each one
        // from starting its own solution, since one is already scheduled.
        top.ScheduleSolution(1, d =>
        {
            foreach (var obj in d.Objects.Concat(doc.Objects).Distinct().OfType<IGH_ActiveObject>())
            {
                if (obj.GetType().Assembly != typeof(DefinitionSettings).Assembly) { continue; }
                obj.ExpireSolution(false);
            }
        });
        doc.Modified();
        return true;
    }

    public static DefinitionLength Resolve(GH_Document doc)
    {
        var top = doc.Top()!;
        // For a nested document, its own objects are joined with the top document's objects.
        IList<IGH_DocumentObject> objects = top != doc
            ? doc.Objects.Concat(top.Objects).Distinct().ToList()
            : doc.Objects;
        // Only model components whose wired settings are a SettingsSpec count; null entries are
        // dropped by OfType.
        return DefinitionUnits.Resolve(
            objects.OfType<ModelComponent>().Select(b => b.WiredSettings).OfType<SettingsSpec>().ToList());
    }

    private static void Use(SettingsSpec settings)
    {
        // These are process-wide statics, so the most recent Use wins for all documents.
        RhinoGeometry.DefinitionMetresPerUnit = settings.MetresPerLength;
        RhinoGeometry.DefinitionToleranceM = settings.ToleranceM;
    }

    private static void UseCanvas()
        => Use(Of(Instances.ActiveCanvas?.Document));

    /// <summary>
    /// Handlers are added on every call, and only documents added after the call are hooked.
    /// </summary>
    public static void Watch()
    {
        Instances.DocumentServer.DocumentAdded += (_, doc) =>
        {
            doc.SolutionStart += (s, _) =>
            {
                var d = s as GH_Document;
                if (d is null)
                {
                    return;
                }

                // Drops the length-changed mark and points the static unit fields at the solving
                // document's settings.
                LengthChanged.Remove(d);
                Use(Of(d));
            };
            // The solving document may not be the one on the canvas.
            doc.SolutionEnd += (_, _) => UseCanvas();
            doc.SolutionEnd += (s, _) =>
            {
                var d = s as GH_Document;
                if (d is null)
                {
                    return;
                }

                // Only model components directly in the solved document are told.
                foreach (var member in d.Objects.OfType<ModelComponent>())
                {
                    member.SessionIfAny?.TellSettled();
                }
            };
        };
        // Hooks the canvas that already exists, or else waits for one to be created.
        if (Instances.ActiveCanvas is { } live)
        {
            live.DocumentChanged += (_, _) => UseCanvas();
        }
        else
        {
            Instances.CanvasCreated += c => c.DocumentChanged += (_, _) => UseCanvas();
        }
    }

    /// <summary>
    /// The one place a pass-through component's parameter takes its name: its unit and
    /// the file's length.
    /// </summary>
    public static void NameUnits<T>(
        IGH_Component c, PassThrough<T> table, SettingsSpec settings,
        IReadOnlyList<int> inputOf, IReadOnlyList<int> outputOf)
        where T : class
    {
        // inputOf and outputOf are indexed by field position, so each needs at least Fields.Count
        // entries. A negative or out-of-range slot skips that side, and fields with the default
        // unit keep their names.
        for (var i = 0; i < table.Fields.Count; i++)
        {
            if (table.Fields[i].Unit == default)
            {
                continue;
            }

            var name = table.Fields[i].DisplayName(settings);
            if (inputOf[i] >= 0 && inputOf[i] < c.Params.Input.Count) { ParamNames.Rename(c.Params.Input[inputOf[i]], name); }
            if (outputOf[i] >= 0 && outputOf[i] < c.Params.Output.Count) { ParamNames.Rename(c.Params.Output[outputOf[i]], name); }
        }
    }
}
