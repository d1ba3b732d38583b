/*
 * Wraps a framing specification as a Grasshopper value by supplying the overrides the generic
 * element wrapper relies on: rewrapping, transforming, morphing, and drawing the corners as a
 * closed polyline at the given scale.
 */
using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Superstructure.Contracts;
using Superstructure.Rhino;

namespace Superstructure.Grasshopper;

/// <summary>
/// A framing's corners are a loop, drawn as a closed polyline. The generic element
/// behaviour does the rest.
/// </summary>
public sealed class FramingGoo : ElementGoo<FramingSpec>
{
    public FramingGoo() { }

    public FramingGoo(FramingSpec v) : base(v) { }

    public override string TypeName => "Framing";

    protected override ElementGoo<FramingSpec> Wrap(FramingSpec value) => new FramingGoo(value);

    protected override FramingSpec Transformed(FramingSpec value, Affine map) => SpecTransform.Apply(value, map);

    protected override FramingSpec Morphed(FramingSpec value, Func<Vec3d, Vec3d> map) => SpecTransform.Morph(value, map);

    protected override GeometryBase Build(FramingSpec value, double scale) =>
        RhinoGeometry.ClosedPolyline(value.Corners, scale);

    protected override string NameOf(FramingSpec value) => null;

    public override bool CastFrom(object source)
    {
        // This accepts a bare framing specification, another framing wrapper, or one carried
        // inside an object wrapper after arithmetic. Anything else is refused and leaves Value as
        // it was.
        FramingSpec spec = Casts.Spec<FramingSpec>(source);
        if (spec is null)
            return false;
        Value = spec;
        return true;
    }
}
