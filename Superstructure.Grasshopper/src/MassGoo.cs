/*
 * Wraps a mass spec as a Grasshopper value whose geometry is the brep of its prisms at the
 * requested scale, moved through the shared spec transforms.
 */
using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Display;
using Rhino.Geometry;
using Superstructure.Contracts;
using Superstructure.Rhino;

namespace Superstructure.Grasshopper;

/// <summary>
/// A continuous part of the building — a core, an outrigger, a basement box — drawn from its prisms.
/// </summary>
public sealed class MassGoo : ElementGoo<MassSpec>
{
    public MassGoo() { }
    public MassGoo(MassSpec v) : base(v) { }

    public override string TypeName => "Mass";

    protected override ElementGoo<MassSpec> Wrap(MassSpec value) => new MassGoo(value);
    protected override MassSpec Transformed(MassSpec value, Affine map) => SpecTransform.Apply(value, map);
    protected override MassSpec Morphed(MassSpec value, Func<Vec3d, Vec3d> map) => SpecTransform.Morph(value, map);
    protected override GeometryBase Build(MassSpec value, double scale) => RhinoGeometry.PrismsBrep(value.Prisms, scale);
    /// <summary>
    /// The display name comes from the spec's details.
    /// </summary>
    protected override string NameOf(MassSpec value) => value.Details.Name;

    public override bool CastFrom(object? source)
    {
        // Only a ready mass spec is accepted; no other input converts.
        if (Casts.Spec<MassSpec>(source) is not { } spec) return false;
        Value = spec; return true;
    }
}
