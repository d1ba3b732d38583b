/*
 * Describes the point load table. It starts from a load on the default case with no point and a
 * zero force, and builds its case, point, force and moment fields from the shared LoadFields
 * builders.
 */
namespace Superstructure.Contracts;

/// <summary>What the provider takes a point load to look like.</summary>
public static class PointLoadObject
{
    public static readonly PassThrough<PointLoadSpec> Table = new PassThrough<PointLoadSpec>(
        "Load", Nicknames.Of("Load"), "Create or edit a point load: a force and a moment at a point or node.",
        () => new PointLoadSpec("", null, LoadCases.Default, Vec3d.Zero),
        LoadFields.Case<PointLoadSpec>(l => l.Case, (l, c) => l with { Case = c }),
        LoadFields.Point<PointLoadSpec>("load", l => l.Point, (l, p) => l with { Point = p }),
        LoadFields.Vector<PointLoadSpec>("Force", "F", "Force in global axes; down is negative z. Default: none",
            Quantity.Force, l => l.Force, (l, f) => l with { Force = f }),
        LoadFields.Vector<PointLoadSpec>("Moment", "M", "Moment in global axes, right-hand rule. Default: none",
            Quantity.Moment, l => l.Moment, (l, m) => l with { Moment = m }))
    {
        // Complete refuses the load until a point is set, because the starting record leaves Point
        // null.
        ComponentName = "Point load",
        ComponentNickname = "Point load",
        Complete = l => l.Point is not null ? null : "A point load needs a Point or node.",
        KeyKind = "pointload",
        WithKey = (l, key) => l with { Key = key },
    };
}
