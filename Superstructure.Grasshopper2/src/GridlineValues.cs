using Grasshopper2.Data;
using Grasshopper2.Data.Meta;
using Rhino.Geometry;
using Superstructure.Contracts;
using Superstructure.Rhino;

namespace Superstructure.Grasshopper2;

/// <summary>The Grasshopper carriage of a gridline: a level plane, a vertical plane or a circle,
/// marked by the <c>"Gridline"</c> meta.</summary>
internal static partial class GridlineValues
{
    /// <summary>
    /// An item counts as a gridline only when its meta carries the "Gridline" mark; a plane needs
    /// no mark.
    /// </summary>
    public static bool Carries(MetaData meta) => ModellingValues.Carries(meta, "Gridline");

    public static string SeriesName(MetaData meta) => ModellingValues.Text(meta, StructuralNames.GridlineSeries);

    public static bool IsShape(object item, MetaData meta)
    {
        var a = ModelEntity.Plain(item);
        // A plane is a shape when it is level or exactly vertical, with 1e-6 tolerance on the
        // normal's Z; anything else needs the mark and a circular form.
        return a is Plane p ? IsLevel(p) || System.Math.Abs(Normal(p).Z) <= 1e-6 : Carries(meta) && Round(a) != null;
    }

    /// <summary>A grid level – the plane's normal points straight up or down.</summary>
    public static bool IsLevel(Plane p) => System.Math.Abs(Normal(p).Z) >= 1 - 1e-6;
}
