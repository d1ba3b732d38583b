/*
 * Wraps a void cutter spec as a Grasshopper value whose geometry is the brep of its prisms,
 * transformed like the other specs, and suppresses its shaded display.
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
/// What a slab or a roof takes out of whatever it lands on or passes through.
/// </summary>
public sealed class VoidCutterGoo : ElementGoo<VoidCutterSpec>
{
    public VoidCutterGoo() { }
    public VoidCutterGoo(VoidCutterSpec v) : base(v) { }

    public override string TypeName => "Void cutter";

    protected override ElementGoo<VoidCutterSpec> Wrap(VoidCutterSpec value) => new VoidCutterGoo(value);
    protected override VoidCutterSpec Transformed(VoidCutterSpec value, Affine map) => SpecTransform.Apply(value, map);
    protected override VoidCutterSpec Morphed(VoidCutterSpec value, Func<Vec3d, Vec3d> map) => SpecTransform.Morph(value, map);
    protected override GeometryBase Build(VoidCutterSpec value, double scale) => RhinoGeometry.PrismsBrep(value.Prisms, scale);
    protected override string NameOf(VoidCutterSpec value) => value.Name;

    /// <summary>
    /// Draws no shaded mesh, so the cutter never appears as filled surfaces in the viewport.
    /// </summary>
    public override void DrawViewportMeshes(GH_PreviewMeshArgs args) { }
    protected override bool Shaded => false;

    public override bool CastFrom(object? source)
    {
        // Only a ready void cutter spec is accepted; no other input converts.
        if (Casts.Spec<VoidCutterSpec>(source) is not { } spec) return false;
        Value = spec; return true;
    }
}
