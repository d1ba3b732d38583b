namespace Superstructure.Contracts;

/// <summary>
/// What a released or supported member end is drawn as: a stub up to
/// <see cref="StubM"/> metres long from the end, along the member, towards
/// the rest of it.
///
/// A translation is a double-headed arrow (<see cref="Arm"/> and
/// <see cref="Head"/> times the stub); a rotation is a ring about its own axis
/// at <see cref="Radius"/> times the stub, made of <see cref="RingSegments"/>
/// segments.
/// </summary>
public static class ReleaseMark
{
    /// <summary>
    /// The stub's longest length, in metres.
    /// </summary>
    public const double StubM = 0.4;

    /// <summary>
    /// Screen length in pixels from which a mark is drawn.
    /// </summary>
    public const double ShownFromPx = 20;

    /// <summary>
    /// Both rings and a full turn use this count, so a ring closes on its first point after this
    /// many segments.
    /// </summary>
    public const int RingSegments = 16;

    private const double Size = 2.25;

    /// <summary>
    /// Arm, Head, HeadWidth, Radius and Gap are all fractions of the stub length, not lengths
    /// themselves.
    /// </summary>
    public const double Arm = 0.275625;

    public const double Head = 0.07875000000000001;

    public const double HeadWidth = 0.0675;

    public const double Radius = 0.1265625;

    public const double Gap = 0.0225;

    public const double RingPx = 6;

    /// <summary>
    /// The largest factor Lift may return.
    /// </summary>
    public const double MostLift = 2;

    /// <summary>
    /// How long a released end's stub is drawn, given the member's length.
    /// </summary>
    public static double Stub(double lengthM) => StubM * Math.Clamp(lengthM, 0, 1);

    /// <summary>
    /// Whether an end keeps any direction, and so gets a mark.
    /// </summary>
    public static bool Any(Releases r) =>
        r.X || r.Y || r.Z || r.XX || r.YY || r.ZZ;

    /// <summary>
    /// How much longer a mark is scaled, given how long its stub is on screen:
    /// between 1 and <see cref="MostLift"/>, so that a ring keeps near
    /// <see cref="RingPx"/> pixels.
    /// </summary>
    public static double Lift(double stubPx) =>
        stubPx <= 0 ? 1 : Math.Clamp(RingPx / (Radius * stubPx), 1, MostLift);

    /// <summary>
    /// The marks of a member's two ends: segments by twos, each marked end's
    /// point, and how many segments each end added.
    /// </summary>
    public static (List<(Vec3d A, Vec3d B)> Segments, List<Vec3d> Reaches, List<int> Counts) Of(MemberSpec m)
    {
        // Reaches and Counts grow together, one entry per marked end, so their indices pair up.
        var segments = new List<(Vec3d A, Vec3d B)>();
        var reaches = new List<Vec3d>();
        var counts = new List<int>();
        // Neither end has a mark, so the three lists come back empty.
        if (!Any(m.ReleasesA) && !Any(m.ReleasesB)) return (segments, reaches, counts);

        foreach (var row in LineGeometry.Rows(m))
        {
            var length = row.LengthM;
            // A row this short has no usable direction; taking its unit vector would divide by
            // about zero.
            if (length <= 1e-6) continue;
            var along = (row.B - row.A).Unit;
            var localY = row.LocalZ.Unit;
            // This completes a right-handed frame from the member axis and its local Z.
            var localX = localY.Cross(along);
            // Into is +1 at A and -1 at B, so each mark is set back towards the rest of the
            // member.
            foreach (var end in new[] { (At: row.A, Into: 1, Releases: row.ReleasesA), (At: row.B, Into: -1, Releases: row.ReleasesB) })
            {
                if (!Any(end.Releases)) continue;
                var made = segments.Count;
                Add(segments, end.At, along, localX, localY, end.Into, Stub(length), end.Releases);
                reaches.Add(end.At);
                // This is how many segments this end added: 9 per arrow and 16 per ring.
                counts.Add(segments.Count - made);
            }
        }
        return (segments, reaches, counts);
    }

    /// <summary>
    /// One end's marks: each translation a double-headed arrow, each rotation
    /// a circle about its axis, set a gap from the end, along the member.
    /// </summary>
    public static void Add(List<(Vec3d A, Vec3d B)> to, Vec3d end, Vec3d x, Vec3d y, Vec3d z,
        int into, double stub, Releases r)
    {
        // A zero stub, from a zero-length member, draws nothing.
        if (stub <= 0) return;
        // The arrow runs arm either side of start, so its near tip falls stub*Gap from the end.
        // With a 0.4 stub that is 0.009 m.
        var start = end + x * (into * stub * (Arm + Gap));
        var arm = stub * Arm;
        var head = stub * Head;
        var width = stub * HeadWidth;
        var radius = stub * Radius;

        // One arrow: the shaft along d, with the heads' sides spread along o0 and o1.
        void Arrow(Vec3d d, Vec3d o0, Vec3d o1)
        {
            // This is the shaft. It is followed by four head strokes at each tip, for 9 segments
            // per arrow.
            to.Add((start - d * arm, start + d * arm));
            foreach (var dir in new[] { -1.0, 1.0 })
            {
                var tip = start + d * (dir * arm);
                var foot = start + d * (dir * (arm - head));
                foreach (var side in new[] { o0, o1 })
                {
                    to.Add((tip, foot - side * width));
                    to.Add((tip, foot + side * width));
                }
            }
        }

        // A circle in the plane of o0 and o1 about start: 16 chords from angle 0 round to 2π.
        void Ring(Vec3d o0, Vec3d o1)
        {
            var b = start + o0 * radius;
            for (int i = 1; i <= RingSegments; i++)
            {
                var angle = 2 * Math.PI * i / (double)RingSegments;
                var q = start + o0 * (radius * Math.Cos(angle)) + o1 * (radius * Math.Sin(angle));
                to.Add((b, q));
                b = q;
            }
        }

        // Translations draw along their own axis with heads spread on the other two. Rotations
        // draw a ring in the plane normal to their axis.
        if (r.X) Arrow(x, y, z);
        if (r.Y) Arrow(y, x, z);
        if (r.Z) Arrow(z, x, y);
        if (r.XX) Ring(y, z);
        if (r.YY) Ring(z, x);
        if (r.ZZ) Ring(x, y);
    }
}
