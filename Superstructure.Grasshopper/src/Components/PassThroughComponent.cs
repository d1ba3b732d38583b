using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Superstructure.Contracts;
using Superstructure.Rhino;

namespace Superstructure.Grasshopper.Components;

/// <typeparam name="T">The type handed across the wire.</typeparam>
public abstract class PassThroughComponent<T> : ParallelComponent where T : class
{
    /// <summary>
    /// The pass-through this component is the panel for.
    /// </summary>
    internal abstract PassThrough<T> Table { get; }

    /// <summary>
    /// The object parameter, for the first input and the first output.
    /// </summary>
    protected abstract IGH_Param ObjectParam();

    /// <summary>What comes out as this one's object - the plain reference type the table made, wrapped for the wire.</summary>
    protected abstract IGH_Goo Wrap(T value);

    protected PassThroughComponent(string group) : base("", "", "", "Superstructure", Ribbon.Group(group))
    {
        // Table is abstract, so these read a property of the derived class before its constructor
        // has run; it must not rely on that class's own fields.
        Name = Table.ComponentName ?? Table.Name;
        NickName = Table.ComponentNickname ?? Table.Nickname;
        Description = Table.Description;
    }

    /// <summary>
    /// Reads a plain object back off the wire, and <paramref name="why"/> is what to say when it is not one.
    /// </summary>
    protected virtual T? Unwrap(IGH_Goo goo, out string? why)
    {
        why = null;
        // Returns the spec as soon as the cast works, leaving why null.
        if (Casts.Spec<T>(goo) is { } spec) return spec;
        why = $"{Table.Name}: a {goo.TypeName} is not a {Table.Name.ToLowerInvariant()}.";
        return null;
    }

    // The kind decides the control.

    protected virtual IGH_Param FieldParam(PassField<T> f) => f.Kind switch
    {
        FieldKind.Text => new Param_String(),
        FieldKind.Number => new Param_Number(),
        FieldKind.Integer => new Param_Integer(),
        FieldKind.Boolean => new Param_Boolean(),
        FieldKind.Vector => new Param_Vector(),
        FieldKind.Curve => new Param_Curve(),
        FieldKind.Surface => new Param_Brep(),
        FieldKind.Choice => new ChoiceParam(
            // the function is what gets asked for, so the list the panel offered is the list next time too
            () => f.LiveChoices?.Invoke() ?? f.Choices) { Helper = f.Helper },
        FieldKind.Angle => new Param_Number { AngleParameter = true },
        FieldKind.Point => new Param_Point(),
        FieldKind.Plane => new Param_Plane(),
        _ => new Param_GenericObject(),
    };

    /// <summary>
    /// What a field goes out as - by default the same as it comes in.
    /// </summary>
    protected virtual IGH_Param OutParam(PassField<T> f) => FieldParam(f);

    // Points and planes are conditioned into metres against the active document; anything else goes through as it is.
    private protected virtual object? In(PassField<T> f, object? value, double scale, Notes notes) => value switch
    {
        Point3d p => RhinoGeometry.ToMetres(p, scale),
        Plane pl => new Frame(RhinoGeometry.ToMetres(pl.Origin, scale),
                              new(pl.XAxis.X, pl.XAxis.Y, pl.XAxis.Z),
                              new(pl.ZAxis.X, pl.ZAxis.Y, pl.ZAxis.Z)),
        _ => value,
    };

    // Turned back into Rhino geometry in document units, and specs into goo for the wire.
    protected virtual object? Out(PassField<T> f, object? value, double scale) => value switch
    {
        Vec3d v when f.Kind == FieldKind.Point => RhinoGeometry.ToPoint(v, scale),
        Frame fr => new Plane(RhinoGeometry.ToPoint(fr.Origin, scale),
                              new Vector3d(fr.XAxis.X, fr.XAxis.Y, fr.XAxis.Z),
                              Vector3d.CrossProduct(new Vector3d(fr.Normal.X, fr.Normal.Y, fr.Normal.Z),
                                                    new Vector3d(fr.XAxis.X, fr.XAxis.Y, fr.XAxis.Z))),
        Vec3d v => new Vector3d(v.X, v.Y, v.Z),
        GridSeriesSpec g => new GridSeriesGoo(g),
        GridlineSpec g => new GridlineGoo(g),
        FramingDetails f0 => new FramingDetailsGoo(f0),
        MassDetails m => new MassDetailsGoo(m),
        MemberSpec m => new LineMemberGoo(m),
        SurfaceSpec s => new SurfaceMemberGoo(s),
        LoadCaseSpec l => new LoadCaseGoo(l),
        LoadDetails l => new LoadDetailsGoo(l),
        SectionSpec s => new SectionGoo(s),
        SectionDetailsSpec s => new SectionDetailsGoo(s),
        MaterialSpec m => new MaterialGoo(m),
        ProfileSpec p => new ProfileGoo(p),
        RestraintRelease r => new RestraintReleaseGoo(r),
        MemberDetails m => new MemberDetailsGoo(m),
        SettingsSpec s => new SettingsGoo(s),
        _ => value,
    };

    protected virtual SettingsSpec Units() => DefinitionSettings.Of(OnPingDocument());

    protected override void AfterSolveInstance()
    {
        base.AfterSolveInstance();
        // Runs after the base has finished the solve, so it sees this solve's results.
        SectionOutlines.LearnFrom(this);
    }

    protected sealed override void RegisterInputParams(GH_InputParamManager p)
    {
        // Lower case, for use inside the sentences of the description.
        var ns = Table.Name.ToLowerInvariant();
        var onObject = Table.Fields.FirstOrDefault(f => f.OnObject);

        IGH_Param objParam = ObjectParam();
        // The object input is told it may take raw geometry only when one field is made from the
        // object.
        if (onObject != null && objParam is ITakesGeometry tg) tg.TakesGeometry = true;

        p.AddParameter(objParam, Table.Name, Table.Nickname,
            onObject != null
                ? $"{onObject.MadeFrom} to create a {ns}, or a {ns} to edit.{(onObject.Description.Length > 0 ? " " + onObject.Description + "." : "")}"
                : $"{Table.Name} to edit. Default: new.",
            GH_ParamAccess.item);
        foreach (var f in Table.InputFields)
            p.AddParameter(FieldParam(f), f.DisplayName(SettingsSpec.Default), f.Nickname, InDescription(f),
                f.List ? GH_ParamAccess.list : GH_ParamAccess.item);
        // Every input is optional.
        for (var i = 0; i < p.ParamCount; i++) p[i].Optional = true;
    }

    protected sealed override void RegisterOutputParams(GH_OutputParamManager p)
    {
        p.AddParameter(ObjectParam(), Table.Name, Table.Nickname,
            Table.Name + " with the inputs applied.", GH_ParamAccess.item);
        foreach (var f in Table.OutputFields)
            p.AddParameter(OutParam(f), f.DisplayName(SettingsSpec.Default), f.Nickname, OutDescription(f),
                f.List ? GH_ParamAccess.list : GH_ParamAccess.item);
    }

    // The slot of each field, after the object in slot 0: none for the field on the object, nor on the input side
    // for one that is output only.
    private int[] Places(bool input)
    {
        var at = new int[Table.Fields.Count];
        var next = 1;
        for (var i = 0; i < at.Length; i++)
        {
            var f = Table.Fields[i];
            // Precedence puts && before ||, so the object field is always -1 and an output-only
            // field is -1 only on the input side. Example: fields [OnObject, A, OutputOnly B, C]
            // give input slots [-1, 1, -1, 2] and output slots [-1, 1, 2, 3].
            at[i] = f.OnObject || input && f.OutputOnly ? -1 : next++;
        }
        return at;
    }

    private static string InDescription(PassField<T> f)
    {
        var why = f.Description + ".";
        var choices = f.LiveChoices?.Invoke() ?? f.Choices;
        if (f.Kind == FieldKind.Choice && choices.Count > 0)
            why += " Options: " + string.Join(", ", choices) + ".";
        return why;
    }

    // The description without its default and what is required, which only apply to the input.
    private static string OutDescription(PassField<T> f)
    {
        // Cuts at whichever of the two markers comes first; with neither present the whole
        // description is kept. Example: "Span. Default: 6 m" comes out as "Span.".
        var cut = new[] { f.Description.IndexOf(". Default: ", StringComparison.Ordinal), f.Description.IndexOf(". Required", StringComparison.Ordinal) }
            .Where(i => i >= 0).DefaultIfEmpty(f.Description.Length).Min();
        return f.Description[..cut] + ".";
    }

    private protected sealed override Func<Outcome> Gather(IGH_DataAccess da)
    {
        var units = Units();
        var inputOf = Places(input: true);
        var outputOf = Places(input: false);
        DefinitionSettings.NameUnits(this, Table, units, inputOf, outputOf);

        // Angles are named by the unit their input is set to, and what the input uses is handed to the solve.
        var degrees = new bool[Table.Fields.Count];
        for (var i = 0; i < degrees.Length; i++)
        {
            // Only angle fields with an input slot are looked at; the others stay false, so they
            // are taken as radians in the solve.
            if (Table.Fields[i].Kind != FieldKind.Angle || inputOf[i] < 0) continue;
            if (Params.Input[inputOf[i]] is not Param_Number num) continue;
            degrees[i] = num.UseDegrees;
            var named = Table.Fields[i].Name + " [" + (degrees[i] ? "°" : "rad") + "]";
            // The output shares the name of the input, so both show the unit the input is set to.
            ParamNames.Rename(num, named);
            ParamNames.Rename(Params.Output[outputOf[i]], named);
        }

        IGH_Goo? objectGoo = null;
        // The object goo is read on the canvas thread; a missing object leaves it null and a new
        // one is made.
        da.GetData(0, ref objectGoo);

        // The items are read here, on the canvas, and only conditioned later in the solve.
        var raw = new object?[Table.Fields.Count];
        for (var i = 0; i < raw.Length; i++)
        {
            if (inputOf[i] < 0) continue;
            if (Table.Fields[i].List)
            {
                List<IGH_Goo> list = new();
                if (da.GetDataList(inputOf[i], list) && list.Count > 0) raw[i] = list;
            }
            else
            {
                IGH_Goo? goo = null;
                if (da.GetData(inputOf[i], ref goo) && goo is not null) raw[i] = goo;
            }
        }

        // What happened to this one, matched against anything already holding the spot - see ComponentKeys.
        var positionKey = Table.KeyKind is { } key ? ComponentKeys.For(this, da, 0, key) : "";
        var component = ComponentKeys.Id(this);
        // The scale is taken now, with the document, so the solve does not ask for the active
        // document off the canvas thread.
        var scale = RhinoGeometry.ActiveMetresPerUnit();
        var outputCount = Params.Output.Count;

        // Everything inside runs in the solve, off the canvas thread, and uses only what was
        // captured above.
        return () =>
        {
            Notes notes = new();

            T? baseSpec = null;
            object? baseGeometry = null;
            // -1 when no field is taken from the object, which skips the geometry branch below.
            int geometryAt = Table.Fields.ToList().FindIndex(f => f.OnObject);

            // The object gives over its geometry, and the kind is checked against the field's own.
            if (geometryAt >= 0 && objectGoo is IHoldsGeometry held && held.Unread is { } unread)
            {
                // A goo that cannot be made into the field's kind stops the solve with every
                // output empty, rather than solving without its geometry.
                if (OfKind(Table.Fields[geometryAt].Kind, unread) is not { } ok)
                {
                    notes.Add(GH_RuntimeMessageLevel.Error,
                        $"{Table.Name}: a {unread.TypeName.ToLowerInvariant()} is not what a {Table.Name.ToLowerInvariant()} is made from.");
                    // Outputs are sized to the registered output count so each slot is set, all of
                    // them null.
                    return Outcome.Many(new object?[outputCount], notes);
                }
                baseGeometry = In(Table.Fields[geometryAt], ok, scale, notes);
            }
            else if (objectGoo is not null)
            {
                // Unwrapping refuses with its own words, and one that comes back without them is given the class's own.
                if (Unwrap(objectGoo, out var why) is not { } spec)
                {
                    // The fallback wording is used only when an override of Unwrap refuses without
                    // saying why.
                    notes.Add(GH_RuntimeMessageLevel.Error, why ?? $"{Table.Name}: not a {Table.Name.ToLowerInvariant()}.");
                    return Outcome.Many(new object?[outputCount], notes);
                }
                baseSpec = spec;
            }

            var inputs = new object?[Table.Fields.Count];
            for (var i = 0; i < inputs.Length; i++)
            {
                var f = Table.Fields[i];

                // A goo whose plain value is null leaves the field null, the same as an unwired
                // input.
                inputs[i] = raw[i] switch
                {
                    List<IGH_Goo> list => Values(f, list, scale, notes),
                    IGH_Goo goo when Plain(goo) is { } scalar => In(f, scalar, scale, notes),
                    _ => null,
                };
            }

            // The object's own geometry takes its field's place.
            if (baseGeometry is not null) inputs[geometryAt] = baseGeometry;

            var result = Table.Solve(baseSpec, inputs, units, positionKey, component, degrees);
            foreach (var w in result.Warnings) notes.Add(GH_RuntimeMessageLevel.Warning, w);
            foreach (var r in result.Remarks) notes.Add(GH_RuntimeMessageLevel.Blank, r);

            var outputs = new object?[outputCount];
            // No value means no outputs at all, not even the object; Fault decides whether this
            // shows as an error or only a warning.
            if (result.Value is null)
            {
                notes.Add(result.Fault ? GH_RuntimeMessageLevel.Error : GH_RuntimeMessageLevel.Warning, result.Error ?? "Nothing to make.");
                return Outcome.Many(outputs, notes);
            }
            outputs[0] = Wrap(result.Value);

            // Outputs are indexed by field, so result.Outputs is taken to line up with
            // Table.Fields; a field with no output slot or a null result leaves its slot null.
            for (var i = 0; i < result.Outputs.Count; i++)
            {
                if (outputOf[i] < 0 || result.Outputs[i] is not { } o) continue;

                var named = Table.Fields[i];
                // A list field whose value is a sequence is mapped item by item, and items Out
                // turns to null are dropped; a string is enumerable, so it is excluded to keep it
                // whole.
                outputs[outputOf[i]] = named.List && o is System.Collections.IEnumerable many and not string
                    ? many.Cast<object>().Select(x => Out(named, x, scale)).Where(x => x is not null).ToList()
                    : Out(named, o, scale);
            }

            return Outcome.Many(outputs, notes);
        };
    }

    // The items gathered off one input, conditioned one by one - points into metres, a plane into a frame that
    // keeps its turn - with empty ones given the field's empty item, if it has one, and the ones that cannot be read left out.
    private object? Values(PassField<T> f, List<IGH_Goo> goos, double scale, Notes notes)
    {
        List<object?> list = [];
        foreach (var goo in goos)
        {
            // Null or invalid items are replaced by the field's empty item, or left out when the
            // field has none, so the count can change.
            if (goo is not { IsValid: true })
            {
                if (f.EmptyItem is { } blank) list.Add(blank);
            }
            else if (Plain(goo) is { } scalar && In(f, scalar, scale, notes) is { } value)
                list.Add(value);
        }
        // Null rather than an empty list, so that an input that gives nothing reads the same as an
        // unwired one.
        return list.Count > 0 ? list : null;
    }

    // Null where the goo cannot be made into the field's kind. A closed curve is taken as a planar surface.
    private static object? OfKind(FieldKind kind, IGH_Goo goo)
    {
        switch (kind)
        {
            case FieldKind.Curve:
            {
                Curve? curve = null;
                return GH_Convert.ToCurve(goo, ref curve, GH_Conversion.Both) ? curve : null;
            }
            case FieldKind.Surface:
            {
                Brep? brep = null;
                if (GH_Convert.ToBrep(goo, ref brep, GH_Conversion.Both)) return brep;
                Curve? closed = null;
                // Only a closed curve is accepted; CreatePlanarBreps may return null or an empty
                // array, and both give null.
                if (!GH_Convert.ToCurve(goo, ref closed, GH_Conversion.Both) || closed is not { IsClosed: true }) return null;
                return Brep.CreatePlanarBreps(closed, RhinoGeometry.Tolerance(RhinoGeometry.ActiveMetresPerUnit()))?.FirstOrDefault();
            }
            case FieldKind.Point:
            {
                var point = Point3d.Unset;
                // A point that converts but is unset still counts as not a point.
                return GH_Convert.ToPoint3d(goo, ref point, GH_Conversion.Both) && point.IsValid ? (object)point : null;
            }
            default:
                // Kinds other than curve, surface and point cannot be given over by the object.
                return null;
        }
    }

    // The plain value out of one goo, with vectors as Vec3d and strings unwrapped.
    internal static object? Plain(IGH_Goo goo) => goo.ScriptVariable() switch
    {
        Vector3d v => new Vec3d(v.X, v.Y, v.Z),
        GH_String s => s.Value,
        { } value => value,
        null => null,
    };
}
