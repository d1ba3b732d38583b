/*
 * Adds canvas drawing to a result component, drawing contours from each solution's data. Bounds
 * are widened by the member solids held in the display cache. After each solution the subclass's
 * caches are swept first, and then the base post-process ends the asker and refreshes the case
 * presets and output names.
 */
using System.Threading;
using Rhino.Geometry;
using Superstructure.Contracts;
using Superstructure.Rhino;
using Grasshopper2.Components;
using Grasshopper2.Display;
using Grasshopper2.Doc;

namespace Superstructure.Grasshopper2.Components;

// A result component that also draws its result on the canvas.
public abstract class DrawingResultComponent : ResultComponent
{
    /// <summary>
    /// Called once per solution in PostProcess, before the base post-process runs.
    /// </summary>
    protected abstract void SweepCaches();

    protected DrawingResultComponent(ComponentText text, string group = "Results") : base(text, group) { }

    protected DrawingResultComponent(GrasshopperIO.IReader reader) : base(reader) { }

    protected override void PostProcess(Solution solution, FleetingCustomData customData)
    {
        SweepCaches();
        base.PostProcess(solution, customData);
    }

    protected override void PopulateDisplay(SolutionData result, DisplayBag bag, CancellationToken token) =>
        ContourDrawing.Show(result, bag, token);

    // The members' solids widen the display bounds.
    public override BoundingBox DisplayBounds() => MemberSolids.Bounds(base.DisplayBounds(), DisplayCache);
}
