using Grasshopper2.Data.Meta;

using Superstructure.Contracts;

namespace Superstructure.Grasshopper2;

/// <summary>
/// A load glyph and the meta it is drawn with.
/// </summary>
internal readonly record struct MarkOn(LoadGlyph Glyph, MetaData On);

/// <summary>
/// The marks to draw, with the scales that turn units and load magnitudes into metres.
/// </summary>
internal sealed record LoadsToDraw(IReadOnlyList<MarkOn> Marks, double MetresPerUnit, double MetresPerLoad);
