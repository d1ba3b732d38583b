/*
 * Decides whether fillet detail is drawn from its on-screen size in pixels, with a lower threshold
 * once it is already shown.
 */
namespace Superstructure.Contracts;

public static class FilletDetail
{
    public const double ShowAbove = 2.4;
    public const double HideBelow = 1.6;

    public static bool Show(double size, double pixelsPerUnit, bool shown)
    {
        if (!(size > 0)) return false;
        if (!(pixelsPerUnit > 0) || double.IsInfinity(pixelsPerUnit)) return true;
        double px = size * pixelsPerUnit;
        // Size 0.1 at 20 pixels per unit gives 2 px: already shown stays shown (2 ≥ 1.6), not yet
        // shown stays hidden (2 < 2.4).
        return shown ? px >= HideBelow : px >= ShowAbove;
    }
}
