using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Superstructure.Contracts
{
    /// <summary>The logical, platform-neutral description of a model.</summary>
    public sealed class Definition
    {
        /// <summary>How many model units, whatever the unit is called, are one metre.</summary>
        public double? MetresPerUnit { get; set; }

        /// <summary>How close two ends must be to be one node, in metres.</summary>
        public double ToleranceM { get { return Settings.ToleranceM; } set { Settings = Settings with { ToleranceM = value }; } }

        public ModelVersion BuiltOn { get; set; }

        public bool LinesByArrival { get; set; }

        /// <summary>
        /// The lists can't be replaced, only filled, so anything holding a list keeps seeing the
        /// one the definition uses.
        /// </summary>
        public List<MemberSpec> Members { get; } = new();
        public List<NodeSpec> Nodes { get; } = new();
        public List<SurfaceSpec> Surfaces { get; } = new();
        public List<SupportSpec> Supports { get; } = new();
        public List<EdgeSupportSpec> EdgeSupports { get; } = new();
        public List<ElasticFoundationSpec> ElasticFoundations { get; } = new();
        public List<SectionSpec> Sections { get; } = new();
        public List<MaterialSpec> Materials { get; } = new();
        public List<LoadCaseSpec> Cases { get; } = new();
        public List<CombinationSpec> Combinations { get; } = new();
        public List<PointLoadSpec> PointLoads { get; } = new();
        public List<LineLoadSpec> LineLoads { get; } = new();
        public List<SurfaceLineLoadSpec> SurfaceLineLoads { get; } = new();
        public List<MemberPointLoadSpec> MemberPointLoads { get; } = new();
        public List<AreaLoadSpec> AreaLoads { get; } = new();
        public List<SurfaceLoadSpec> SurfaceLoads { get; } = new();
        public List<SettlementSpec> Settlements { get; } = new();
        public List<GravitySpec> Gravity { get; } = new();
        public List<VoidCutterSpec> VoidCutters { get; } = new();
        public List<GridSeriesSpec> GridSeries { get; } = new();
        public List<GridlineSpec> Gridlines { get; } = new();
        public List<MassSpec> Masses { get; } = new();
        public List<FramingSpec> Framings { get; } = new();
        /// <summary>The standalone boxes the tower block directions build: each is a named model on its own.</summary>
        public List<BlockSpec> Blocks { get; } = new();
        /// <summary>
        /// Starts as the shared default; the setter of ToleranceM writes a modified copy, never
        /// into the default.
        /// </summary>
        public SettingsSpec Settings { get; set; } = SettingsSpec.Default;

        /// <summary>Whether the definition holds nothing at all.</summary>
        public bool GivesNothing
            => Members.Count == 0 && Nodes.Count == 0 && Surfaces.Count == 0
                && Supports.Count == 0 && EdgeSupports.Count == 0 && ElasticFoundations.Count == 0
                && Sections.Count == 0 && Materials.Count == 0
                && Cases.Count == 0 && Combinations.Count == 0
                && PointLoads.Count == 0 && LineLoads.Count == 0 && SurfaceLineLoads.Count == 0
                && MemberPointLoads.Count == 0 && AreaLoads.Count == 0 && SurfaceLoads.Count == 0
                && Settlements.Count == 0 && Gravity.Count == 0
                && VoidCutters.Count == 0 && GridSeries.Count == 0 && Gridlines.Count == 0 && Masses.Count == 0
                && Framings.Count == 0 && Blocks.Count == 0;
    }

    /// <summary>What running the generator is allowed to do.</summary>
    public sealed record RecomputeOptions(bool MayLaunch = true);
}
