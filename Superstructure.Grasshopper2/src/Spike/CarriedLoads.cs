/*
 * Holds a session's loads as a list of plain load specs, so that two readings of the same model
 * can be compared position by position. Typed views filter the list by kind, and ToString counts
 * those views into one phrase. Equality and hashing both ignore area load polygons, so loads that
 * compare equal also hash alike.
 */
using Superstructure.Contracts;

namespace Superstructure.Grasshopper2.Spike {
    /// <summary>
    /// The loads a session carries, read as plain terms so that two readings of the same
    /// model are equal.
    /// </summary>
    public sealed class CarriedLoads : IEquatable<CarriedLoads> {
        public CarriedLoads(IReadOnlyList<object> items) => Items = items;

        public IReadOnlyList<object> Items { get; }

        /// <summary>
        /// Each view filters Items by type every time it is enumerated; an item of any other type
        /// stays in Items but shows in no view.
        /// </summary>
        public IEnumerable<LineLoadSpec> Lines => Items.OfType<LineLoadSpec>();
        public IEnumerable<SurfaceLineLoadSpec> InSurfaces => Items.OfType<SurfaceLineLoadSpec>();
        public IEnumerable<MemberPointLoadSpec> MemberPoints => Items.OfType<MemberPointLoadSpec>();
        public IEnumerable<PointLoadSpec> Points => Items.OfType<PointLoadSpec>();
        public IEnumerable<SettlementSpec> Settlements => Items.OfType<SettlementSpec>();
        public IEnumerable<AreaLoadSpec> Areas => Items.OfType<AreaLoadSpec>();
        public IEnumerable<SurfaceLoadSpec> Surfaces => Items.OfType<SurfaceLoadSpec>();

        public bool Equals(CarriedLoads? other) {
            // Order matters, so the same loads in a different order are unequal; counts are
            // checked first because Zip stops at the shorter list.
            return other is not null
                && Items.Count == other.Items.Count
                && Items.Zip(other.Items, Same).All(same => same);
        }

        public override bool Equals(object? obj) => Equals(obj as CarriedLoads);

        /// <summary>
        /// Polygons are replaced by the shared empty array before hashing, so area loads that
        /// differ only in polygon hash the same, matching Same.
        /// </summary>
        public override int GetHashCode()
            => Items.Aggregate(17, (hash, load) => HashCode.Combine(hash,
                load is AreaLoadSpec area ? area with { Polygon = Array.Empty<Vec3d>() } : load));

        /// <summary>
        /// Area loads are compared without their polygons; everything else by its own
        /// equality.
        /// </summary>
        private static bool Same(object a, object b)
            => a is AreaLoadSpec area && b is AreaLoadSpec other
                ? area with { Polygon = other.Polygon } == other
                : a.Equals(b);

        // The loads counted by kind, as one phrase.
        public override string ToString() {
            var said = new List<string>();
            // Line loads and in-surface line loads are counted together as one kind; area and
            // surface loads are combined the same way below.
            Phrase(Lines.Count() + InSurfaces.Count(), "line load", said);
            Phrase(MemberPoints.Count(), "member point load", said);
            Phrase(Points.Count(), "point load", said);
            Phrase(Settlements.Count(), "settlement", said);
            Phrase(Areas.Count() + Surfaces.Count(), "area load", said);
            // For example, 2 line loads and 1 settlement give "2 line loads, 1 settlement"; with
            // no loads the result is the empty string.
            return string.Join(", ", said);
        }

        private static void Phrase(int n, string what, List<string> into) {
            // Kinds with a count of zero are left out, and plurals are made by adding "s".
            if (n > 0) { into.Add(n == 1 ? $"1 {what}" : $"{n} {what}s"); }
        }
    }
}
