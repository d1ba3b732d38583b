/*
 * Three enumerations with fixed numeric values name entity, loaded-geometry and shape kinds; the
 * last two are internal.
 */
namespace Superstructure.Grasshopper2;

public enum EntityKind {
    Node = 0,
    Support = 1,
    GridSeries = 2,
    Gridline = 3,
    Mass = 4,
    VoidCutter = 5,
}

internal enum LoadedKind {
    None = 0,
    Curve = 1,
    Point = 2,
    Surface = 3,
}

internal enum ShapeKind {
    None = 0,
    LineMember = 1,
    SurfaceMember = 2,
    Support = 3,
    Node = 4,
    FreeLoad = 5,
}
