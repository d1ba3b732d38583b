namespace Superstructure.Contracts;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;

/// <summary>One vertex of a section profile, in millimetres on the local Y/Z plane.</summary>
public readonly record struct ProfilePoint(double YMm, double ZMm);

/// <summary>
/// A member cross-section: a named shape with its dimensions, a catalogue size, or a
/// free-form outer boundary with optional voids on the local Y/Z plane.
/// </summary>
public sealed record ProfileSpec(ProfileShape Shape, IReadOnlyList<double> Dimensions)
{
    private static readonly IReadOnlyList<IReadOnlyList<ProfilePoint>> NoVoids = Array.Empty<IReadOnlyList<ProfilePoint>>();

    public static ProfileSpec Of(ProfileShape shape, params double[] dimensions) => new(shape, dimensions);

    /// <summary>A named catalogue section.</summary>
    public static ProfileSpec FromCatalogue(CatalogueSize size)
        => new(ProfileShape.Catalogue, Array.Empty<double>()) { Size = size };

    public CatalogueSize? Size { get; init; }

    /// <summary>The free-form polygon section: the outer boundary, Y by Z, in millimetres.</summary>
    public IReadOnlyList<ProfilePoint>? Outer { get; init; }

    /// <summary>Voids inside <see cref="Outer"/>.</summary>
    public IReadOnlyList<IReadOnlyList<ProfilePoint>>? Voids { get; init; }

    /// <summary>
    /// The outline as authored in 3D. Not part of the identity of a spec and never serialized.
    /// </summary>
    [JsonIgnore]
    public IReadOnlyList<Vec3d>? GivenOutline { get; init; }

    /// <summary>Voids as authored; see <see cref="GivenOutline"/>.</summary>
    [JsonIgnore]
    public IReadOnlyList<IReadOnlyList<Vec3d>>? GivenVoids { get; init; }

    /// <summary>
    /// Equality covers shape, dimensions, catalogue size and planar rings; null and empty rings
    /// count as equal, and the authored 3D outlines are ignored.
    /// </summary>
    public bool Equals(ProfileSpec? o)
        => o != null && Shape == o.Shape && Dimensions.SequenceEqual(o.Dimensions)
           && object.Equals(Size, o.Size)
           && Same(Outer, o.Outer)
           && (Voids ?? NoVoids).Count == (o.Voids ?? NoVoids).Count
           && (Voids ?? NoVoids).Zip(o.Voids ?? NoVoids).All(p => Same(p.First, p.Second));

    private static bool Same(IReadOnlyList<ProfilePoint>? a, IReadOnlyList<ProfilePoint>? b)
        => (a ?? Array.Empty<ProfilePoint>()).SequenceEqual(b ?? Array.Empty<ProfilePoint>());

    /// <summary>
    /// Outer and Voids are left out of the hash, so every spec that compares equal still hashes the
    /// same; perimeter specs with the same shape, dimensions and size will collide.
    /// </summary>
    public override int GetHashCode()
    {
        HashCode h = new();
        h.Add(Shape);
        foreach (double d in Dimensions) h.Add(d);
        h.Add(Size);
        return h.ToHashCode();
    }

    /// <summary>Human-readable description, or the catalogue section label.</summary>
    public override string ToString()
        => Shape switch
        {
            ProfileShape.Catalogue => Size?.Label is { Length: > 0 } label
                ? label
                : $"catalogue {Size?.Catalog}/{Size?.Variant}",
            ProfileShape.Perimeter => $"Perimeter, {Outer?.Count ?? 0} corners, {Voids?.Count ?? 0} voids",
            _ => ProfileShapes.Of(Shape).Name + " " + string.Join(" x ", Dimensions.Where(d => d > 0)
                    .Select(d => d.ToString("0.#", System.Globalization.CultureInfo.InvariantCulture))),
        };
}
