using Grasshopper.Kernel.Types;
using Superstructure.Contracts;
using System.Collections.Generic;
using System.Linq;

namespace Superstructure.Grasshopper.Components;

/// <summary>
/// A model's elements in its kinds, as goo.
/// </summary>
internal static class ModelGroups {
    /// <summary>The sections and the materials.</summary>
    public static System.Collections.Generic.IEnumerable<IGH_Goo> Properties(VersionElements rows) =>
        rows.Sections.Select(s => (IGH_Goo)new SectionGoo(s))
            .Concat(rows.Materials.Select(m => (IGH_Goo)new MaterialGoo(m)));

    /// <summary>The grid, the modelling families and the void cutters.</summary>
    public static System.Collections.Generic.IEnumerable<IGH_Goo> Modelling(VersionElements rows) =>
        rows.GridSeries.Select(s => (IGH_Goo)new GridSeriesGoo(s))
            .Concat(rows.Gridlines.Select(g => (IGH_Goo)new GridlineGoo(g)))
            .Concat(rows.Framings.Select(f => (IGH_Goo)new FramingGoo(f)))
            .Concat(rows.Masses.Select(m => (IGH_Goo)new MassGoo(m)))
            .Concat(rows.VoidCutters.Select(v => (IGH_Goo)new VoidCutterGoo(v)))
            .Concat(rows.Blocks.Select(b => (IGH_Goo)new BlockGoo(b)));

    /// <summary>The members, the supports and the foundations.</summary>
    public static System.Collections.Generic.IEnumerable<IGH_Goo> Members(VersionElements rows) =>
        rows.LineMembers.Select(m => (IGH_Goo)new LineMemberGoo(m))
            .Concat(rows.SurfaceMembers.Select(s => (IGH_Goo)new SurfaceMemberGoo(s)))
            .Concat(rows.Nodes.Select(n => (IGH_Goo)new NodeGoo(n)))
            .Concat(rows.Supports.Select(s => (IGH_Goo)new SupportGoo(s)))
            .Concat(rows.EdgeSupports.Select(s => (IGH_Goo)new SupportGoo(s)))
            .Concat(rows.ElasticFoundations.Select(f => (IGH_Goo)new SupportGoo(f)));

    /// <summary>The load cases, the combinations and the loads.</summary>
    public static System.Collections.Generic.IEnumerable<IGH_Goo> Loads(VersionElements rows) =>
        rows.Cases.Select(c => (IGH_Goo)new LoadCaseGoo(c))
            .Concat(rows.Combinations.Select(c => (IGH_Goo)new CombinationGoo(c)))
            .Concat(rows.Loads.Where(Superstructure.Contracts.Loads.IsLoad).Select(l => (IGH_Goo)new LoadGoo(l)));
}
