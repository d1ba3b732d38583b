using Grasshopper2.Data.Meta;

namespace Superstructure.Grasshopper2;

/// <summary>
/// A shape and its display data, left in a solution's custom data to be drawn.
/// </summary>
internal sealed record ShapeToDraw(object Shape, MetaData Meta);
