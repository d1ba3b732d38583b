using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Superstructure.Contracts;
using Superstructure.Rhino;

namespace Superstructure.Grasshopper.Components;

/// <summary>
/// A value component for one kind of load. Its load-specific fields get their own parameters,
/// and a wired curve or brep on its surface field is read as the load's area.
/// </summary>
public abstract class LoadComponent<T> : PassThroughComponent<T> where T : class
{
    /// <summary>
    /// Every load kind shares the "Loads" ribbon group; each subclass supplies only its table,
    /// guid, icon and exposure.
    /// </summary>
    protected LoadComponent() : base("Loads") { }

    protected override IGH_Param ObjectParam() => new LoadParam();

    protected override IGH_Goo Wrap(T value) => new LoadGoo(value);

    /// <summary>Accepts the load's own class whether or not its goo matches it, with a load of another kind named as such.</summary>
    protected override T? Unwrap(IGH_Goo goo, out string? why)
    {
        why = null;
        // A load goo unwraps to its own value; any other goo is tried as a spec of this kind, so a
        // matching class gets through either way.
        object? value = goo is LoadGoo load ? load.Value : Casts.Spec<T>(goo);
        if (value is T own)
            return own;
        // A value that is a load but of another kind gets a message pointing to its own component
        // rather than a generic type error.
        why = Superstructure.Contracts.Loads.IsLoad(value)
            ? $"{Table.Name}: {Superstructure.Contracts.Loads.Describe(value!)} is edited on its own component, not on {Table.ComponentName}."
            : $"{Table.Name}: a {goo.TypeName} is not a load.";
        return null;
    }

    /// <summary>A force field takes a vector, or a number through a Unit Z placed for it.</summary>
    protected override IGH_Param FieldParam(PassField<T> f) =>
        LoadParams.For(f.Name) ?? (f.Name == "Force" ? new ForceParam() : base.FieldParam(f));

    /// <summary>A surface field reads a wired curve or brep as the load's area, unless it is already a surface or a member.</summary>
    private protected override object? In(PassField<T> f, object? value, double scale, Notes notes)
    {
        // Only the "Surface" field is read as an area, and a value that is already a surface or
        // member is passed on untouched so it is not turned into a polygon.
        return value is not SurfaceSpec and not MemberSpec && f.Name == "Surface"
            ? LoadParams.Area(value, scale, notes)!
            : base.In(f, value, scale, notes);
    }

    /// <summary>A surface field's vertices go out as one closed curve over them.</summary>
    protected override object? Out(PassField<T> f, object? value, double scale) =>
        value is IReadOnlyList<Vec3d> ring && f.Name == "Surface" ? MemberGeometry.RingCurve(ring, scale) : base.Out(f, value, scale);
}
