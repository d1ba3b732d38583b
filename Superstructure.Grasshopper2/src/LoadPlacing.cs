/*
 * Re-places loads onto one member piece from the points stored in the Grasshopper metadata under
 * each load's key. The points are scaled to metres, dropped onto the piece's course, and turned
 * into the start and end fractions or the position that the load specs carry. A piece may stand
 * alone, or through Along be one of several straight pieces joined into one polyline course. In
 * that case points are dropped on the joined course and the result is clipped to this piece's
 * span. Course puts polylines and circular arcs behind one Drop function that returns the distance
 * along and the distance off. A null result means the load misses the piece.
 */
using Superstructure.Contracts;
using Superstructure.Rhino;

namespace Superstructure.Grasshopper2;

internal sealed class LoadPlacing
{
    /// <summary>
    /// The piece's own course; it is null for fewer than two vertices or zero length, and then
    /// every load passes through unchanged.
    /// </summary>
    private readonly Course? _course;

    /// <summary>
    /// When set, points are dropped on the joined course and measured from this piece's start on
    /// it.
    /// </summary>
    private readonly Along? _along;
    private readonly global::Grasshopper2.Data.Meta.MetaData _meta;

    /// <summary>
    /// Metadata points are in model units and scaled by _metresPerUnit; every distance compared
    /// with _toleranceM is in metres.
    /// </summary>
    private readonly double _metresPerUnit, _toleranceM;

    public LoadPlacing(MemberSpec piece, global::Grasshopper2.Data.Meta.MetaData meta, double metresPerUnit,
        double toleranceM, Along? along = null)
    {
        _course = Course.Of(piece);
        _along = along;
        _meta = meta;
        _metresPerUnit = metresPerUnit;
        _toleranceM = toleranceM;
    }

    public LineLoadSpec? Of(LineLoadSpec load)
    {
        // A load whose key has no from/to points in the metadata is kept as authored.
        if (_course is not {} member || !MemberLoads.PointsOf(_meta, load.Key, out var from, out var to))
        {
            return load;
        }

        var host = _along?.Member ?? member;
        var (s0, offsetA) = host.Drop(from.ToMetres(_metresPerUnit));
        var (s1, offsetB) = host.Drop(to.ToMetres(_metresPerUnit));
        // Tapered loads, those with an end force or moment, are returned as they are when either
        // drawn point lies off the course beyond tolerance; uniform loads go on to be clipped.
        if ((load.ForceEnd is not null || load.MomentEnd is not null) && Math.Max(offsetA, offsetB) > _toleranceM)
        {
            return load;
        }

        // On a lone piece, a load whose stored fractions already agree with the dropped points
        // within tolerance comes back as the same instance.
        if (_along is null && Math.Max(offsetA, offsetB) <= _toleranceM
            && Math.Abs(s0 - Math.Clamp(load.Start, 0, 1) * member.Length) <= _toleranceM
            && Math.Abs(s1 - Math.Clamp(load.End, 0, 1) * member.Length) <= _toleranceM)
        {
            return load;
        }

        // The piece covers origin to origin plus its own length on the host, with origin 0 on a
        // lone piece; ordering and clamping the drawn span keeps a ≤ b even for a load drawn
        // backwards.
        var origin = _along?.From ?? 0;
        var length = member.Length;
        var far = origin + length;
        var a = Math.Clamp(Math.Min(s0, s1), origin, far);
        var b = Math.Clamp(Math.Max(s0, s1), origin, far);
        // Null means the load overlaps this piece by no more than the tolerance.
        if (b - a <= _toleranceM)
        {
            return null;
        }
        // Ends within tolerance of the piece ends snap to them, so the fractions come out as
        // exactly 0 or 1.
        if (a <= origin + _toleranceM)
        {
            a = origin;
        }
        if (b >= far - _toleranceM)
        {
            b = far;
        }
        // On a reversed piece the fractions count from its far end; e.g. origin 2, far 5, a 3, b 4
        // give Start 1/3 and End 2/3.
        var reversed = _along?.Reversed is true;
        var cut = load with {
            Start = reversed ? (far - b) / length : (a - origin) / length,
            End = reversed ? (far - a) / length : (b - origin) / length,
        };
        // lo and hi are the host positions of the cut's Start and End. End values interpolate
        // linearly from s0 (Force) to s1 (ForceEnd); e.g. s0 0, s1 4, Force 10, ForceEnd 30 and lo
        // 1 give 15. With a non-negative tolerance, b - a exceeding it keeps s0 and s1 apart, so
        // the division is defined.
        double lo = reversed ? b : a, hi = reversed ? a : b;
        if (load.ForceEnd is { } fe)
        {
            cut = cut with {
                Force = load.Force + (fe - load.Force) * ((lo - s0) / (s1 - s0)),
                ForceEnd = load.Force + (fe - load.Force) * ((hi - s0) / (s1 - s0)),
            };
        }
        if (load.MomentEnd is { } me)
        {
            // A missing start moment counts as zero.
            var moment = load.Moment ?? Vec3d.Zero;
            cut = cut with {
                Moment = moment + (me - moment) * ((lo - s0) / (s1 - s0)),
                MomentEnd = moment + (me - moment) * ((hi - s0) / (s1 - s0)),
            };
        }
        return cut;
    }

    public MemberPointLoadSpec? Of(MemberPointLoadSpec load)
    {
        if (_course is not {} member || !MemberLoads.AtOf(_meta, load.Key, out var at))
        {
            return load;
        }
        var (s, offset) = (_along?.Member ?? member).Drop(at.ToMetres(_metresPerUnit));
        // Position is measured from this piece's start on the host; a point off the course, or
        // beyond either end, by more than the tolerance gives null.
        var along = s - (_along?.From ?? 0);
        if (offset > _toleranceM || along < -_toleranceM || along > member.Length + _toleranceM)
        {
            return null;
        }
        // Overshoots within tolerance clamp to 0 or 1, and a reversed piece counts from its far
        // end.
        var position = Math.Clamp(along / member.Length, 0, 1);
        if (_along is not null && _along.Reversed)
        {
            position = 1 - position;
        }
        // A change of no more than 1e-9 keeps the stored position exactly.
        return load with {
            Position = Math.Abs(position - load.Position) <= 1e-9 ? load.Position : position,
        };
    }

    /// A piece's place on the course joined from consecutive line pieces:
    /// the distance along that course at which the piece starts, and
    /// whether the piece runs against it.
    internal sealed record Along(Course Member, double From, bool Reversed)
    {
        /// <summary>
        /// Vertices are chained in order, back to front for flipped pieces, and From records the
        /// running length at each piece's first vertex; e.g. pieces of length 2 and 3 meeting end
        /// to start give From 0 and 2. A gap between pieces adds its length, and a shared vertex
        /// repeated becomes a zero-length segment that Polyline skips.
        /// </summary>
        public static Along[]? Of(IReadOnlyList<(MemberSpec Piece, bool Flip)> inOrder)
        {
            if (inOrder.Any(p => p.Piece.Shape != MemberShape.Straight || p.Piece.Vertices.Count < 2))
            {
                return null;
            }
            var path = new List<Vec3d>();
            var from = new double[inOrder.Count];
            var running = 0.0;
            for (var j = 0; j < inOrder.Count; j++)
            {
                var vertices = inOrder[j].Piece.Vertices;
                for (var i = 0; i < vertices.Count; i++)
                {
                    var point = vertices[inOrder[j].Flip ? vertices.Count - 1 - i : i];
                    if (path.Count > 0)
                    {
                        running += (point - path[^1]).Length;
                    }
                    path.Add(point);
                    if (i == 0)
                    {
                        from[j] = running;
                    }
                }
            }
            // Null when the whole chain has zero length.
            if (Course.Polyline(path) is not {} member)
            {
                return null;
            }
            return inOrder.Select((p, i) => new Along(member, from[i], p.Flip)).ToArray();
        }
    }

    /// A member's straight or circular course, for dropping a point onto
    /// it and reading how far along the course it lands and how far off
    /// the course it lies.
    internal sealed class Course
    {
        private readonly Func<Vec3d, (double Along, double Offset)> _drop;

        private Course(double length, Func<Vec3d, (double Along, double Offset)> drop)
        {
            Length = length;
            _drop = drop;
        }

        public double Length { get; }

        public (double Along, double Offset) Drop(Vec3d p) => _drop(p);

        /// <summary>
        /// A three-vertex arc that LineGeometry.Arc resolves becomes a circle; any other piece,
        /// including an arc it cannot resolve, is read as the polyline through its vertices.
        /// </summary>
        public static Course? Of(MemberSpec piece)
        {
            if (piece.Shape == MemberShape.Arc && piece.Vertices.Count == 3
                && LineGeometry.Arc(piece.Vertices[0], piece.Vertices[1], piece.Vertices[2]) is (var c, var u, var v, var r, var s))
            {
                return Circle(c, u, v, r, s);
            }
            return piece.Vertices.Count < 2 ? null : Polyline(piece.Vertices);
        }

        internal static Course? Polyline(IReadOnlyList<Vec3d> vertices)
        {
            // Segment lengths, unit directions and starting distances are computed once;
            // zero-length segments get a zero direction and are skipped when dropping.
            var count = vertices.Count - 1;
            var length = new double[count];
            var along = new double[count];
            var direction = new Vec3d[count];
            double total = 0;
            for (var i = 0; i < count; i++)
            {
                var d = vertices[i + 1] - vertices[i];
                length[i] = d.Length;
                direction[i] = length[i] > 1e-12 ? d * (1 / length[i]) : Vec3d.Zero;
                along[i] = total;
                total += length[i];
            }
            if (total < 1e-12)
            {
                return null;
            }
            return new Course(total, p =>
            {
                var best = (Along: 0.0, Offset: double.MaxValue);
                for (var i = 0; i < count; i++)
                {
                    if (length[i] < 1e-12)
                    {
                        continue;
                    }
                    var proj = p - vertices[i];
                    // Only the first segment extends backwards and only the last forwards, so
                    // points beyond the ends give Along below 0 or above Length; e.g. segment
                    // (0,0,0)-(1,0,0) and point (-0.5,0.2,0) give Along -0.5, Offset 0.2.
                    var t = Math.Clamp(proj.Dot(direction[i]),
                        i == 0 ? double.NegativeInfinity : 0,
                        i == count - 1 ? double.PositiveInfinity : length[i]);
                    var offset = (proj - direction[i] * t).Length;
                    // The nearest segment wins; a tie within 1e-12 keeps the earlier one.
                    if (offset < best.Offset - 1e-12)
                    {
                        best = (along[i] + t, offset);
                    }
                }
                return best;
            });
        }

        private static Course Circle(Vec3d centre, Vec3d u, Vec3d v, double radius, double sweep)
        {
            var normal = u.Cross(v);
            return new Course(radius * sweep, p =>
            {
                var f = p - centre;
                var x = f.Dot(u);
                var y = f.Dot(v);
                var z = f.Dot(normal);
                // The angle runs from u toward v in [0, 2π), then angles past the middle of the
                // uncovered gap wrap negative, so points just before the start land below 0; e.g.
                // sweep π puts that middle at 3π/2, so 5π/3 becomes -π/3.
                var start = Math.Atan2(y, x);
                if (start < 0)
                {
                    start += Math.Tau;
                }
                if (start > (sweep + Math.Tau) / 2)
                {
                    start -= Math.Tau;
                }
                var ring = Math.Sqrt(x * x + y * y);
                // Along is arc length at the radius; Offset combines the radial gap in the plane
                // with the height z off it.
                return (radius * start, Math.Sqrt((ring - radius) * (ring - radius) + z * z));
            });
        }
    }
}
