namespace Superstructure.Contracts;

/// <summary>The numbers on drawn results: which stations of a diagram or a contour get a label, where the
/// label sits and how its number is written.</summary>
public static class ResultValues
{
    /// <summary>No further words.</summary>
    private static readonly string[] None = [];

    /// <summary>A float carries about seven digits; below a millionth of the peak a value is round-off.</summary>
    private const double RoundOff = 1e-6;

    /// <summary>Where the numbers go: each member's largest and smallest, its ends, turning points and jumps,
    /// at a spacing, or every station.</summary>
    public static readonly Choice<ValueShow> Show = new(("peaks", ValueShow.Peaks, new[] { "extremes", "largest and smallest" }),
        ("turns", ValueShow.Turns, new[] { "turning points" }), ("interval", ValueShow.Interval, new[] { "spacing" }),
        ("all", ValueShow.All, new[] { "every station" }));

    /// <summary>The inputs, as their names in the component and their nicknames: results, show, spacing,
    /// digits, style, size.</summary>
    public static readonly IReadOnlyList<(string Name, string Nickname)> Inputs =
    [
        (ResultTexts.Results, ResultTexts.ResultsNickname), ("Show", "Sh"), ("Spacing", "Sp"),
        ("Digits", "D"), ("Style", "St"), ("Size", "Sz"),
    ];

    /// <summary>The outputs, the same way: values, planes, texts.</summary>
    public static readonly IReadOnlyList<(string Name, string Nickname)> Outputs = [("Values", "V"), ("Planes", "Pl"), ("Texts", "Tx")];

    /// <summary>A number as shown: <paramref name="digits"/> significant figures, then its unit if it has one.</summary>
    public static string Text(double value, string unit, int digits = 3)
        => EngineeringFormat.Significant(value, digits) + (unit.Length > 0 ? " " + unit : "");

    /// <summary>The level a value must reach to be more than noise: the floor, or the round-off of the peak
    /// where that is larger.</summary>
    public static double NoiseFloor(double peak, double floorSi) => Math.Max(floorSi, Math.Abs(peak) * RoundOff);

    /// <summary>One label per shown station of each diagram polyline, at the drawn curve, along the member.
    /// A reaction arrow has one station, its tail. Values under the drawing's label floor are written as 0.</summary>
    public static ValueSet Diagram(IReadOnlyList<(DiagramDrawing Diagram, DiagramPolyline Line)> lines, ValueShow show, double spacingM)
    {
        var labels = new List<ValueLabel>();
        var notes = new List<string>();
        // Peaks are a member's, so the segments of one member are searched together; each arrow stands alone.
        foreach (var member in lines.Where(l => l.Line.Values.Length > 0)
                     .GroupBy(l => (l.Diagram, Member: l.Line.Member.Length > 0 && !l.Line.Arrow ? (object)l.Line.Member : l.Line)))
        {
            var stations = new List<(Vec3d At, double Value, DiagramPolyline Line)>();
            foreach (var (drawing, line) in member)
            {
                List<(Vec3d At, double Value)> picked = line.Arrow ? [(Point(line, 0), line.Values[0])] : Stations(line, show, spacingM);
                stations.AddRange(picked.Select(p => (p.At, Math.Abs(p.Value) < drawing.LabelFloor ? 0 : p.Value, line)));
            }
            if (show == ValueShow.Peaks && stations.Count > 1)
            {
                var hi = stations.MaxBy(s => s.Value);
                var lo = stations.MinBy(s => s.Value);
                // A member with one value throughout is labelled once.
                stations = hi.Value - lo.Value > RoundOff * Math.Max(1, Math.Max(Math.Abs(hi.Value), Math.Abs(lo.Value)))
                    ? [hi, lo] : [hi];
            }
            labels.AddRange(stations.Select(s => new ValueLabel(s.Value, member.Key.Diagram.Unit, TextPlane.Along(s.At, s.Line.Axis))));
        }
        foreach (var drawing in lines.Select(l => l.Diagram).Distinct().Where(d => d.Unfielded > 0))
            notes.Add($"{drawing.Unfielded} of the diagram's members or supports have no values; they get no numbers.");
        return new ValueSet(labels, notes);
    }

    /// <summary>One label per shown vertex of each contour, facing out of the surface: each part's largest
    /// and smallest, its local highs and lows, or every vertex. A contour has no spacing: Interval shows its peaks.</summary>
    public static ValueSet Contour(IReadOnlyList<ContourPart> parts, ValueShow show)
    {
        var labels = new List<ValueLabel>();
        var notes = new List<string>();
        if (show == ValueShow.Interval)
        {
            notes.Add("Interval spaces numbers along members; a contour shows its largest and smallest instead.");
            show = ValueShow.Peaks;
        }
        foreach (var part in parts)
        {
            int n = Math.Min(part.Values.Length, part.Positions.Length / 3);
            if (n == 0) continue;
            var normals = new Vec3d[n];
            var neighbours = Enumerable.Range(0, n).Select(_ => new HashSet<int>()).ToArray();
            // Four indices per face, as a mesh block holds them; a repeated last index makes a triangle.
            for (int f = 0; f + 3 < part.Faces.Length; f += 4)
            {
                int[] ring = [part.Faces[f], part.Faces[f + 1], part.Faces[f + 2], part.Faces[f + 3]];
                if (ring.Any(v => v < 0 || v >= n)) continue;
                // Each corner takes the face's area-weighted normal, and the corners beside it as neighbours.
                var normal = (At(part, ring[2]) - At(part, ring[0])).Cross(At(part, ring[3]) - At(part, ring[1]));
                for (int k = 0; k < 4; k++)
                {
                    int v = ring[k], next = ring[(k + 1) % 4];
                    if (k < 3 || v != ring[2]) normals[v] += normal;
                    if (next == v) continue;
                    neighbours[v].Add(next);
                    neighbours[next].Add(v);
                }
            }
            IEnumerable<int> shown;
            if (show == ValueShow.All)
                shown = Enumerable.Range(0, n);
            else if (show == ValueShow.Turns)
                // A local high or low: above, or below, every vertex it shares a face with.
                shown = Enumerable.Range(0, n).Where(v => neighbours[v].Count > 0
                    && (neighbours[v].All(w => part.Values[v] > part.Values[w]) || neighbours[v].All(w => part.Values[v] < part.Values[w])));
            else
            {
                int hi = 0, lo = 0;
                for (int v = 1; v < n; v++)
                {
                    if (part.Values[v] > part.Values[hi]) hi = v;
                    if (part.Values[v] < part.Values[lo]) lo = v;
                }
                shown = hi == lo || part.Values[hi] == part.Values[lo] ? [hi] : [hi, lo];
            }
            labels.AddRange(shown.Select(v => new ValueLabel(part.Values[v], part.Unit, TextPlane.Facing(At(part, v), normals[v]))));
        }
        return new ValueSet(labels, notes);
    }

    /// <summary>A contour vertex's position.</summary>
    private static Vec3d At(ContourPart part, int v) => new(part.Positions[3 * v], part.Positions[3 * v + 1], part.Positions[3 * v + 2]);

    /// <summary>A diagram sample's drawn point.</summary>
    private static Vec3d Point(DiagramPolyline line, int i) => new(line.PositionsM[3 * i], line.PositionsM[3 * i + 1], line.PositionsM[3 * i + 2]);

    /// <summary>A sample's distance along the member: its arc position, else its index.</summary>
    private static double Along(DiagramPolyline line, int i) => line.ArcM.Length == line.Values.Length ? line.ArcM[i] : i;

    /// <summary>The stations of one polyline a show picks. Peaks takes every sample, thinned over the member
    /// afterwards; Turns the ends, the turning points and both sides of each jump; Interval points evenly
    /// spaced at about <paramref name="spacingM"/> (at least 0.05 m) from end to end; All every sample.</summary>
    private static List<(Vec3d At, double Value)> Stations(DiagramPolyline line, ValueShow show, double spacingM)
    {
        int n = Math.Min(line.Values.Length, line.PositionsM.Length / 3);
        var all = Enumerable.Range(0, n).Select(i => (Point(line, i), (double)line.Values[i])).ToList();
        if (show == ValueShow.Interval && n > 1)
        {
            double length = line.LengthM > 0 ? line.LengthM : Along(line, n - 1) - Along(line, 0);
            int count = Math.Max(1, (int)Math.Round(length / Math.Max(0.05, spacingM), MidpointRounding.AwayFromZero)) + 1;
            return Enumerable.Range(0, count).Select(i => Interpolated(line, n, (double)i / (count - 1))).ToList();
        }
        if (show != ValueShow.Turns || n <= 2)
            return all;
        var keep = new bool[n];
        keep[0] = keep[n - 1] = true;
        for (int i = 1; i + 1 < n; i++)
        {
            double d1 = line.Values[i] - line.Values[i - 1], d2 = line.Values[i + 1] - line.Values[i];
            // A jump is two samples at one place: both sides are shown.
            if (Along(line, i) == Along(line, i - 1)) keep[i] = keep[i - 1] = true;
            // Only a strict change of slope sign is a turn, so a flat run marks nothing.
            else if (d1 > 0 && d2 < 0 || d1 < 0 && d2 > 0) keep[i] = true;
        }
        if (Along(line, n - 1) == Along(line, n - 2)) keep[n - 2] = true;
        return all.Where((_, i) => keep[i]).ToList();
    }

    /// <summary>The point and value a fraction of the way along a polyline: from its exact curve where it has
    /// one, else between the two samples either side.</summary>
    private static (Vec3d At, double Value) Interpolated(DiagramPolyline line, int n, double fraction)
    {
        if (line.Exact is { } exact)
            return exact(fraction);
        double first = Along(line, 0), goal = first + (Along(line, n - 1) - first) * fraction;
        int i = 0;
        while (i + 2 < n && Along(line, i + 1) < goal) i++;
        double span = Along(line, i + 1) - Along(line, i), u = span > 0 ? Math.Clamp((goal - Along(line, i)) / span, 0, 1) : 0;
        return (Point(line, i) + (Point(line, i + 1) - Point(line, i)) * u, line.Values[i] + (line.Values[i + 1] - line.Values[i]) * u);
    }
}
