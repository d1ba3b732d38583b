using Rhino.Geometry;
using Superstructure.Contracts;
using Superstructure.Rhino;

namespace Superstructure.Grasshopper2;

internal static class SurfaceResultCasts
{
    /// <summary>
    /// The result's surface at the viewport's units, giving up after ten seconds.
    /// </summary>
    public static Brep Surface(SurfaceResult r)
    {
        // The deadline is fixed once here, and the callback is polled against it, so every wait
        // inside the call shares the same ten seconds.
        var until = DateTime.UtcNow + TimeSpan.FromSeconds(10);
        return r.Surface(PinnedUnits.ViewportMetresPerUnit(), () => DateTime.UtcNow > until);
    }
}
