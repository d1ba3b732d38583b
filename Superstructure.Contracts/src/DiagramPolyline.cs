namespace Superstructure.Contracts;

/// <summary>
/// One analysis result rendered as a curve along the members
/// (Autodesk Robot: a diagram). Positions run along the whole structure, start to
/// end, as a continuous outline: the members that share a line — a beam, the
/// segments of a column — form one unbroken sweep, and a junction carries the meeting joint's
/// value once, as a single point. <c>Values[i]</c> is the result at
/// <c>PositionsM[i]</c>. The points are always value points, present at every joint and
/// at every stage of refinement; a curve renderer ribbons the location, a beam-shape
/// renderer orders the same shape for a clean outline — which drawing we choose is the
/// view's own choosing, never the data's. Only drawable results use this shape —
/// displacements, reactions and internal forces; utilisation and the like are not a
/// signed function along the length and belong on the members themselves, in the model
/// tree.
///
/// <para>Each polyline is all, or part, of one member; together they cover the modelled
/// structure. <see cref="Member"/> is the id, the model's <c>Member.MemberId</c>, and
/// <see cref="Segment"/> distinguishes the pieces of one member — a column split into two
/// line elements at its corbel, say — in order from the start: segment 0 is the first
/// piece from where the member starts, 1 the next, and so on. On the line a picker resolves a
/// position to the segment it falls in and the designation there — the model tells it
/// which segment, the same boundary on both sides. Every sample is always in a segment;
/// no place is left unpicked. A primitive part is not broken down inside.</para>
///
/// <para>Beyond what the line needs. A member is an arc — a curved beam is one element —
/// along which the ordering <see cref="ArcM"/> runs, not the straight line between its
/// ends. The renderers ignore <see cref="ArcM"/> and draw the line, and that stays
/// exact because there is no overlay between sweeps. Along an arc the two differ,
/// and a beam-shape renderer orders by <see cref="ArcM"/>. <c>LengthM</c> and <c>Axis</c> are the
/// member's extent, limit lines and the measurement line a picker snaps.</para>
/// </summary>
public sealed record DiagramPolyline(float[] PositionsM, float[] Values)
{
    /// <summary>
    /// The member's id, the model's <c>Member.MemberId</c> — a member is its own line,
    /// and the label a picker names it by; empty when the data carries no member line.
    /// </summary>
    public string Member { get; init; } = "";

    /// <summary>
    /// Which piece of the member — the different segments a member is split into
    /// (Robot may divide a line element, say, a column at its corbel into two) — counting its runs
    /// in order from the start; 0 for the only one. The model tells a picker which one
    /// each sample is in, so a sample whose position reads as segment 0 in one line but
    /// as segment 1 in another still has one answer.
    /// </summary>
    public int Segment { get; init; }

    /// <summary>
    /// The curve ordering runs along — the member's arc length, where it is one, the
    /// chord where it is not; empty then, and <see cref="PositionsM"/> is used directly.
    /// </summary>
    public float[] ArcM { get; init; } = System.Array.Empty<float>();

    /// <summary>
    /// The member's extent — chord then arc, to match <see cref="ArcM"/> where there
    /// is one. Limit lines and the simply supported reference line are to it, and a
    /// measurement can read against it; 0 when there is no member line.
    /// </summary>
    public double LengthM { get; init; }

    /// <summary>
    /// Unit direction along the member.
    /// </summary>
    public Vec3d Axis { get; init; }

    /// <summary>
    /// Where the member begins — the end the arc ordering starts from (the outline's open
    /// end); colinear with <see cref="Axis"/>. Zero when unknown.
    /// </summary>
    public Vec3d Start { get; init; }

    /// <summary>
    /// <see langword="true"/> when the data names an actual arrow-head location (Robot: the
    /// diagram's actual arrow list). <see cref="PositionsM"/> and <see cref="Values"/>
    /// then carry one arrow head per entry in data order — the viewer must draw exactly
    /// those arrows and not add an inferred one. Only an arrow <em>shape</em> diagram
    /// (the Z axis arrows, say) carries it; a curve diagram's value points are never
    /// named this way, and an arrow-shaped line with no named list still falls back to
    /// the fixed arrow fraction along <see cref="ArcM"/>.
    /// </summary>
    public bool Arrow { get; init; }

    /// <summary>
    /// The outline's random access where its edges carry one (Robot: the
    /// diagram polyline's exact-arc-length query) — the line's point at a given
    /// arc length, and the unit normal toward which the result is drawn,
    /// or <see langword="null"/> where only the edge list is known. Arc length is
    /// measured along <see cref="PositionsM"/> continuously across runs, the backing
    /// run used at each position.
    /// </summary>
    public System.Func<double, (Vec3d Point, double Sign)>? Exact { get; init; }

    /// <summary>
    /// Runs (Robot: <c>AbstractDiagram.Placed</c>) — the sampled grid where the outline
    /// stands alone and the section sizes carry the value. Where it is
    /// <see langword="false"/> the samples are value carriers instead: they keep
    /// the position on the line and the <see cref="Exact"/> geometry, but their
    /// <see cref="PositionsM"/> follow the model — segment ends at joints,
    /// member ends at nodes — because no outline joins them. Either way the point
    /// IS the model point of the line's diagram with the same shape, so the whole
    /// diagram moves as one composition rather than as the model points of each member.
    /// </summary>
    public bool Placed { get; init; }

    /// <summary>
    /// The unit normal toward which the sections stand (Robot: the placed
    /// diagram manages this, on the <c>AbstractDiagram</c> base) — resolved once
    /// and carried on every segment, joints included, so the polyline reads as
    /// one continuous epure with no break or re-orient at a node
    /// see <see cref="Exact"/>. Zero where the data
    /// carries no edges and no orientation either.
    /// </summary>
    public Vec3d Facing { get; init; }
}
