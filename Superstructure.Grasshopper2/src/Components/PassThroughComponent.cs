/*
 * Builds a Grasshopper component from a PassThrough<T> table, with the object on input and output
 * 0 and one parameter per table field after it. Process reads the units from the pins and takes
 * the first input either as a T or, where it is a shape, as the value of the table's shape field.
 * It converts each field input through In, hands the object and the field values to Table.Solve,
 * and writes the result and its outputs back through Out. Process stores the settings it read in
 * _fromPins, and PostProcess uses them to refresh choice presets and rename unit fields, so the
 * names follow the units of the last solve.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper2.Components;
using Grasshopper2.Data;
using Grasshopper2.Data.Meta;
using GrasshopperIO;
using Grasshopper2.Parameters;
using Grasshopper2.Parameters.Standard;
using Superstructure.Contracts;
using Superstructure.Rhino;

// One table, run in one component: an object input and output, then one
// input and output per field of the table.
namespace Superstructure.Grasshopper2.Components;

public abstract class PassThroughComponent<T> : Component, IPinCushion where T : class
{
    protected abstract PassThrough<T> Table { get; }

    /// <summary>
    /// The pins offered are those for the units of all the table's fields.
    /// </summary>
    public IEnumerable<Guid> SupportedPins =>
        PinnedUnits.PinsFor(Table.Fields.Select(f => f.Unit), false);

    // The settings read at the last solve, used to name the unit fields.
    private SettingsSpec _fromPins;

    /// <summary>
    /// The component takes its name from ComponentName, or from Name when that is null.
    /// </summary>
    protected PassThroughComponent(PassThrough<T> table, string group)
        : base(Places.Nomen(table.ComponentName ?? table.Name, table.Description, group))
    {
        // Both constructors set the threading, so a component read back through the reader
        // constructor also runs one at a time.
        if (OneAtATime) Threading = ThreadingState.One;
    }

    protected PassThroughComponent(IReader reader) : base(reader)
    {
        if (OneAtATime) Threading = ThreadingState.One;
    }

    // The icon drawn for the component.  Falls back to the default icon.
    protected virtual string? IconName => null;

    /// <summary>
    /// Falls back to the base icon both when no name is given and when Icons.Get finds nothing for
    /// the name.
    /// </summary>
    protected override global::Grasshopper2.UI.Icon.IIcon IconInternal =>
        IconName is { } name ? Icons.Get(name) ?? base.IconInternal : base.IconInternal;

    // Components that ask the app say so here; their solve then runs alone.
    protected virtual bool AsksTheApp => false;

    /// <summary>
    /// This follows AsksTheApp by default, but a subclass can override it on its own.
    /// </summary>
    protected virtual bool OneAtATime => AsksTheApp;

    // The object the first input carries, where it is already a T.
    protected virtual T Unwrap(object value, IDataAccess access, out string why)
    {
        why = null;
        if (value is T shape) return shape;
        // Process shows this text as the error when the first input cannot be used.
        why = $"{Table.Name}: a {ValueNames.Of(value)} is not a {Table.Name.ToLowerInvariant()}.";
        return null;
    }

    protected override void AddInputs(InputAdder inputs)
    {
        // Input 0 is required, but Process still runs without the object when it is empty or null.
        inputs.AddGeneric(Table.Name, Table.Nickname, Table.ObjectInputText,
            Access.Item, Requirement.Required);
        foreach (var f in Table.InputFields) Add(inputs, f);
    }

    protected override void AddOutputs(OutputAdder outputs)
    {
        outputs.AddGeneric(Table.Name, Table.Nickname, Table.ObjectOutputText, Access.Item);
        foreach (var f in Table.OutputFields) Add(outputs, f);
    }

    /// <summary>
    /// Names come from the default settings here; PostProcess later renames unit fields to the
    /// settings read at the last solve.
    /// </summary>
    private static IParameter Add(InputAdder inputs, PassField<T> f)
    {
        var name = f.DisplayName(SettingsSpec.Default);
        var access = f.List ? Access.List : Access.Item;
        switch (f.Kind)
        {
            case FieldKind.Text:
                return inputs.AddText(name, f.Nickname, f.InputText, access);
            case FieldKind.Choice:
            {
                var text = inputs.AddText(name, f.Nickname, f.InputText, access);
                // These presets only match the choices at creation; PostProcess sets them again
                // after each solve.
                ChoicePresets.Set(text, f.ChoicesNow);
                return text;
            }
            case FieldKind.Number:
                return inputs.AddNumber(name, f.Nickname, f.InputText, access);
            case FieldKind.Integer:
                return inputs.AddInteger(name, f.Nickname, f.InputText, access);
            case FieldKind.Boolean:
                return inputs.AddBoolean(name, f.Nickname, f.InputText, access);
            case FieldKind.Vector:
                return inputs.AddVector(name, f.Nickname, f.InputText, access);
            case FieldKind.Point:
                // The supports' first point input takes any value, not only points.
                return f.Name == Supports.PointInputs[0]
                    ? inputs.AddGeneric(name, f.Nickname, f.InputText, access)
                    : inputs.AddPoint(name, f.Nickname, f.InputText, access);
            case FieldKind.Plane:
                return inputs.AddPlane(name, f.Nickname, f.InputText, access);
            default:
                return inputs.AddGeneric(name, f.Nickname, f.InputText, access);
        }
    }

    private static IParameter Add(OutputAdder outputs, PassField<T> f)
    {
        var name = f.DisplayName(SettingsSpec.Default);
        var access = f.List ? Access.List : Access.Item;
        switch (f.Kind)
        {
            case FieldKind.Text:
            case FieldKind.Choice:
                // A choice goes out as plain text, with no presets.
                return outputs.AddText(name, f.Nickname, f.OutputText, access);
            case FieldKind.Number:
                return outputs.AddNumber(name, f.Nickname, f.OutputText, access);
            case FieldKind.Integer:
                return outputs.AddInteger(name, f.Nickname, f.OutputText, access);
            case FieldKind.Boolean:
                return outputs.AddBoolean(name, f.Nickname, f.OutputText, access);
            case FieldKind.Vector:
                return outputs.AddVector(name, f.Nickname, f.OutputText, access);
            case FieldKind.Point:
                return outputs.AddPoint(name, f.Nickname, f.OutputText, access);
            case FieldKind.Plane:
                return outputs.AddPlane(name, f.Nickname, f.OutputText, access);
            default:
                return outputs.AddGeneric(name, f.Nickname, f.OutputText, access);
        }
    }

    // A field's value crossing in: points and plane origins are converted to
    // metres, planes become frames and vectors become directions.
    protected virtual object In(PassField<T> f, object value, MetaData meta, Units units, IDataAccess access) =>
        In(f, value, units, access);

    /// <summary>
    /// Only point fields are unwrapped through PointItem and Plain before matching. A plane keeps
    /// its X axis and its Z axis as the normal, and its Y axis is dropped. Anything unmatched
    /// returns the original value, not the unwrapped one.
    /// </summary>
    protected virtual object In(PassField<T> f, object value, Units units, IDataAccess access)
    {
        var bare = f.Kind == FieldKind.Point ? ModelEntity.Plain(ModelEntity.PointItem(value)) : value;
        return bare switch
        {
            null => null,
            global::Rhino.Geometry.Point3d p => p.ToMetres(units.MetresPerUnit),
            global::Rhino.Geometry.Plane pl => new Frame(pl.Origin.ToMetres(units.MetresPerUnit),
                new Vec3d(pl.XAxis.X, pl.XAxis.Y, pl.XAxis.Z), new Vec3d(pl.ZAxis.X, pl.ZAxis.Y, pl.ZAxis.Z)),
            global::Rhino.Geometry.Vector3d v => new Vec3d(v.X, v.Y, v.Z),
            _ => value,
        };
    }

    // An output value out, its length in the document's unit.
    protected virtual object Out(PassField<T> f, object value, double scale) => value switch
    {
        Vec3d v when f.Kind == FieldKind.Point => v.ToPoint(scale),
        Vec3d v => new global::Rhino.Geometry.Vector3d(v.X, v.Y, v.Z),
        Frame fr => new global::Rhino.Geometry.Plane(fr.Origin.ToPoint(scale),
            new global::Rhino.Geometry.Vector3d(fr.XAxis.X, fr.XAxis.Y, fr.XAxis.Z),
            global::Rhino.Geometry.Vector3d.CrossProduct(
                new global::Rhino.Geometry.Vector3d(fr.Normal.X, fr.Normal.Y, fr.Normal.Z),
                new global::Rhino.Geometry.Vector3d(fr.XAxis.X, fr.XAxis.Y, fr.XAxis.Z))),
        _ => value,
    };

    // The field that carries the object's shape.  Index -1 is none.
    protected virtual int ShapeField =>
        Table.Fields.ToList().FindIndex(f => f.OnObject);

    /// <summary>
    /// Only surface and point kinds give a shape; for any other kind this is null, and the first
    /// input then goes to Unwrap.
    /// </summary>
    protected virtual object ShapeOf(PassField<T> f, object value, Units units) =>
        Shape(f.Kind, value, units);

    // The object to start from when the first input is given as a shape.
    protected virtual T Carried(IDataAccess access, Units units) => null;

    // The shape in the Grasshopper sense: a brep, or the face a curve
    // bounds, or a valid point.
    protected static object Shape(FieldKind kind, object value, Units units) => kind switch
    {
        FieldKind.Surface => Geometry.Brep(value)
            ?? (Geometry.Curve(value) is { } curve ? ShapeReading.Face(curve, units.MetresPerUnit, units.ToleranceM) : null),
        FieldKind.Point => ModelEntity.Plain(value) is global::Rhino.Geometry.Point3d p && p.IsValid ? p : null,
        _ => null,
    };

    protected virtual object Wrap(T value) => value;

    /// <summary>
    /// Writes the result object, through Wrap, to output 0.
    /// </summary>
    protected virtual void SetObject(IDataAccess access, T value, object[] given)
        => access.SetItem(0, Wrap(value));

    protected override void Process(IDataAccess access)
    {
        // The tables are read before solving; the out value is discarded.
        if (AsksTheApp) AppData.Tables(access, Document, out _);

        // Each array maps a field index to a parameter index, and an entry below zero means the
        // field has no such parameter.
        var at = Table.Places(true);
        var outAt = Table.Places(false);
        var units = PinnedUnits.Read(access, Document);
        // Kept for PostProcess, which runs after the solve and renames the unit fields.
        var settings = _fromPins = units.Settings;
        var scale = units.MetresPerUnit;

        var shape = default(T);
        var declared = ShapeField;
        object shapeValue = null;
        if (access.GetItem<object>(0, out var given) && given != null)
        {
            // Where the first input is a shape rather than the object itself,
            // it fills the shape field.
            object shaped = null;
            // A first input that is already a T skips the shape path entirely.
            if (declared >= 0 && given is not T)
            {
                var field = Table.Fields[declared];
                shaped = ShapeOf(field, given, units);
                if (shaped != null)
                {
                    // The first input's meta data goes with the shape so an In override can read
                    // what it carries, and Carried supplies the object to start from, null by
                    // default.
                    shapeValue = In(field, shaped, access.GetIPear(0, out var carriedPear) ? carriedPear?.Meta : null, units, access);
                    shape = Carried(access, units);
                }
            }

            if (shaped == null)
            {
                // Reached both for a non-shape and for a shape the field could not read; a failure
                // stops the solve with no outputs set.
                shape = Unwrap(given, access, out var why);
                if (shape == null)
                {
                    access.AddError("Not used", why);
                    return;
                }
            }
        }

        // Indexed by field, not by parameter, and null where a field was not given.
        var given2 = new object[Table.Fields.Count];
        for (var i = 0; i < given2.Length; i++)
        {
            if (at[i] < 0) continue;
            var f = Table.Fields[i];
            if (f.List)
            {
                // A missing or empty list stays null, the same as an item that was not given.
                if (access.GetTwig<object>(at[i], out var items) && items != null && items.ItemCount > 0)
                {
                    _ = access.GetIPears(at[i], out var pears);
                    given2[i] = Values(f, items.Items, pears, units, access);
                }
            }
            else if (access.GetItem<object>(at[i], out var value) && value != null)
                given2[i] = In(f, value, access.GetIPear(at[i], out var pear) ? pear?.Meta : null, units, access);
        }

        // An explicit value in the shape field's own input wins over the shape taken from the
        // first input. shapeValue is only set when declared is at least zero, so the index is
        // valid here.
        if (shapeValue != null && given2[declared] == null)
            given2[declared] = shapeValue;

        var key = "";
        if (Table.KeyKind != null)
        {
            var coverage = access.CoverageOut(0);
            // The key places this item by the twig and item index of output 0; for twig 2, item 3
            // the path text is "{2}" with item index 3. It stays empty when the table has no key
            // kind.
            key = ItemKeys.Position(InstanceId, 0, $"{{{coverage.TwigIndex}}}", coverage.ItemIndex, Table.KeyKind);
        }

        var result = Table.Solve(shape, given2, settings, key, InstanceId);

        foreach (var id in result.Warnings) access.AddWarning("Warning", id);
        foreach (var id in result.Remarks) access.AddRemark("Remark", id);
        // With no value, a fault is reported as an error and a refusal as a warning, and outputs
        // are left unset.
        if (result.Value == null)
        {
            // A fault is an error; a refusal is a warning.
            var message = result.Error ?? "Nothing to make.";
            if (result.Fault) access.AddError("Not made", message);
            else access.AddWarning("Not made", message);
            return;
        }

        SetObject(access, result.Value, given2);
        // Outputs are indexed by field like given2; fields with no output parameter or with a null
        // value are skipped.
        for (var i = 0; i < result.Outputs.Count; i++)
        {
            if (outAt[i] < 0 || result.Outputs[i] == null) continue;
            var f = Table.Fields[i];
            // A string is IEnumerable, so it is excluded here to keep it from being split into
            // characters; items that Out turns into null are dropped from the twig.
            if (f.List && result.Outputs[i] is System.Collections.IEnumerable list && result.Outputs[i] is not string)
            {
                access.SetTwig(outAt[i],
                    list.Cast<object>().Select(x => Out(f, x, scale)).OfType<object>().ToArray());
            }
            else if (Out(f, result.Outputs[i], scale) is { } o) access.SetItem(outAt[i], o);
        }
    }

    /// <summary>
    /// Null items become the field's EmptyItem when it has one and are skipped otherwise. A
    /// PassMany is flattened, so a SubD read as three pieces adds three values. An all-empty result
    /// returns null, so the field counts as not given.
    /// </summary>
    private object Values(PassField<T> f, IEnumerable<object> items, IPear[] pears, Units units, IDataAccess access)
    {
        var values = new List<object>();
        var items2 = items.ToList();
        // The pears' meta data is used only where there is one per item.
        var carried = pears != null && pears.Length == items2.Count ? pears : null;
        for (var i = 0; i < items2.Count; i++)
        {
            var item = items2[i];
            if (item == null) { if (f.EmptyItem is { } blank) values.Add(blank); continue; }
            if (In(f, item, carried?[i]?.Meta, units, access) is { } converted)
            {
                if (converted is PassMany pass) values.AddRange(pass.Items);
                else values.Add(converted);
            }
        }

        return values.Count > 0 ? values : null;
    }

    protected override void PostProcess(global::Grasshopper2.Doc.Solution solution, global::Grasshopper2.Doc.FleetingCustomData customData)
    {
        base.PostProcess(solution, customData);
        // Without parameters there is nothing to refresh.
        if (Parameters == null) return;

        // Refresh the choice presets and rename the unit fields to the units they are in.
        var offers = Table.Places(true);
        var results = Table.Places(false);
        var settings = _fromPins;
        for (var i = 0; i < Table.Fields.Count; i++)
        {
            var f = Table.Fields[i];
            if (f.Kind == FieldKind.Choice && offers[i] >= 0 && offers[i] < Parameters.InputCount
                && Parameters.Input(offers[i]) is TextParameter choice)
                ChoicePresets.Set(choice, f.ChoicesNow);

            // Before the first solve _fromPins is null, so nothing is renamed, and fields with no
            // quantity are never renamed.
            if (f.Unit == Quantity.None || settings == null) continue;
            var name = f.DisplayName(settings);
            if (offers[i] >= 0 && offers[i] < Parameters.InputCount)
                Rename(Parameters.Input(offers[i]), name);
            if (results[i] >= 0 && results[i] < Parameters.OutputCount)
                Rename(Parameters.Output(results[i]), name);
        }
    }

    private static void Rename(IParameter p, string name)
    {
        // Renaming only on a change avoids modifying a parameter whose name already matches.
        if (p.Nomen.Name != name) p.ModifyNameAndInfo(name, null);
    }
}
