/*
 * Exposes a line member as a component whose axis crosses between a Rhino curve and a member path.
 * In converts a wired curve to a path through MemberGeometry at the given scale and collects
 * warnings in notes, while Out turns a path back into a curve. Other values pass unchanged, and
 * the section, releases and details fields get typed parameters.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Superstructure.Contracts;
using Superstructure.Rhino;

namespace Superstructure.Grasshopper.Components;

/// <summary>A line member, its axis wired as a curve.</summary>
public sealed class LineMemberComponent : PassThroughComponent<MemberSpec>
{
    public LineMemberComponent() : base("Members") { }

    internal override PassThrough<MemberSpec> Table => LineMemberObject.Table;

    public override Guid ComponentGuid => new("5A350E65-F971-4452-9746-B2C879FF1058");

    protected override System.Drawing.Bitmap? Icon => Icons.Get("line_member");

    public override GH_Exposure Exposure => GH_Exposure.tertiary;

    protected override IGH_Param ObjectParam() => new LineMemberParam();

    protected override IGH_Goo Wrap(MemberSpec value) => new LineMemberGoo(value);

    /// <summary>The section, the end releases and the member details each get their own parameter.</summary>
    protected override IGH_Param FieldParam(PassField<MemberSpec> f) => f.Name switch
    {
        "Line section" => new SectionParam(),
        "Release Start" or "Release End" => new RestraintReleaseParam { Names = Releases.Names },
        "Member details" => new MemberDetailsParam(),
        _ => base.FieldParam(f)
    };

    /// <summary>
    /// A curve that gives fewer than two path points becomes null, with a warning or remark added
    /// to notes. Values that are not curves, such as an existing path, are returned as given.
    /// </summary>
    private protected override object? In(PassField<MemberSpec> f, object? value, double scale, Notes notes) =>
        value is Curve curve ? MemberGeometry.Path(curve, scale, notes) : value;

    protected override object? Out(PassField<MemberSpec> f, object? value, double scale) =>
        value is MemberPath path ? MemberGeometry.Curve(path, scale) : base.Out(f, value, scale);
}
