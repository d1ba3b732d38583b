using System;
using System.Collections.Generic;
using System.Linq;

namespace Superstructure.Contracts;

public static class LineFaces
{
    /// <summary>Arc step for curve subdivision: ~15 degrees.</summary>
    public const double ArcStep = Math.PI / 12;

    /// <summary>Intermediate stations per span interval.</summary>
    public const int Between = 3;

    public static List<(double x, double y)> Points(SectionEdge edge, SectionEdge next)
    {
        if (!edge.Arc)
        {
            // A straight edge runs to the start of the next edge, which serves as its end point.
            return [(edge.StartX, edge.StartY), (next.StartX, next.StartY)];
        }
        // At least one step, so even a zero-sweep arc yields both end points; e.g. a half turn
        // gives 12 steps and 13 points.
        int steps = Math.Max(1, (int)Math.Ceiling(Math.Abs(edge.T1 - edge.T0) / ArcStep));
        var points = new List<(double x, double y)>(steps + 1);
        for (int s = 0; s <= steps; s++)
        {
            double t = edge.T0 + (edge.T1 - edge.T0) * s / steps;
            points.Add((edge.CentreX + edge.Rx * Math.Cos(t), edge.CentreY + edge.Ry * Math.Sin(t)));
        }
        return points;
    }

    /// <summary>
    /// Stations at which a span piece is sampled on interval k: the interval ends, the turning points of
    /// each curve part, and the points where two curves cross or mirror each other, with intermediate
    /// stations between neighbours. Stress pieces with several curves use a denser fixed subdivision;
    /// a positive tolerance caps the intermediates of non-stress pieces by chord error.
    /// </summary>
    public static List<double> Stations(SpanPiece piece, int k, double tolerance = 0)
    {
        var (a, b) = piece.Interval(k);
        // The sorted set drops duplicate stations and keeps them in ascending order for the
        // spacing pass.
        var stations = new SortedSet<double> { a, b };
        int between = Between;
        if (piece.Curves > 1 && piece.Stress)
        {
            between = 12;
        }
        else
        {
            for (int c = 0; c < piece.Curves; c++)
            {
                // Coefficients are laid out per interval, then per curve, Order values each; a
                // shorter array skips that curve instead of reading past its end.
                int offset = piece.Order * (k * piece.Curves + c);
                foreach (float[] array in piece.Stress ? (IEnumerable<float[]>)[piece.A, piece.B, piece.C] : [piece.A])
                {
                    if (array.Length >= offset + piece.Order)
                    {
                        foreach (double station in piece.Part(array, k, c).TurningPoints(a, b))
                        {
                            stations.Add(station);
                        }
                    }
                }
            }
            for (int i = 0; i < piece.Curves; i++)
            {
                for (int j = i + 1; j < piece.Curves; j++)
                {
                    var d = piece.CurvePoly(k, i, 0, 0, 1);
                    var e = piece.CurvePoly(k, j, 0, 0, 1);
                    // Where the two curves cross, and below where one mirrors the other, so the
                    // drawn outline keeps those meeting points.
                    foreach (double station in d.Minus(e).Roots(0, a, b))
                    {
                        stations.Add(station);
                    }
                    foreach (double station in d.Plus(e).Roots(0, a, b))
                    {
                        stations.Add(station);
                    }
                }
            }
        }
        var result = stations.ToList();
        var spaced = new List<double>();
        bool checkTolerance = tolerance > 0 && !piece.Stress;
        for (int g = 0; g < result.Count; g++)
        {
            spaced.Add(result[g]);
            if (g + 1 == result.Count)
            {
                break;
            }
            // The tolerance only ever lowers the count, never raises it above the fixed
            // subdivision.
            int sub = checkTolerance ? Math.Min(between, BetweenFor(piece, k, result[g], result[g + 1], tolerance)) : between;
            for (int t = 1; t <= sub; t++)
            {
                spaced.Add(result[g] + (result[g + 1] - result[g]) * t / (sub + 1));
            }
        }
        return spaced;
    }

    // Intermediate stations needed so that a chord stays within tolerance of the curve,
    // from the largest second derivative on [a, b].
    private static int BetweenFor(SpanPiece piece, int k, double a, double b, double tolerance)
    {
        double kink = 0;
        for (int c = 0; c < piece.Curves; c++)
        {
            int offset = piece.Order * (k * piece.Curves + c);
            if (piece.A.Length >= offset + piece.Order)
            {
                var (low, high) = piece.Part(piece.A, k, c).Derivative().Derivative().Range(a, b);
                kink = Math.Max(kink, Math.Max(Math.Abs(low), Math.Abs(high)));
            }
        }
        // Chord sag of a curve with second derivative bounded by kink over length h is at most
        // kink*h²/8, so h = sqrt(8*tolerance/kink) and the interval needs s pieces; e.g. length 2,
        // kink 4, tolerance 0.5 gives s = 2, so one intermediate station.
        double s = (b - a) * Math.Sqrt(kink / (8 * tolerance));
        // A zero kink gives s = 0 and no intermediates; a non-finite s falls back to the default
        // count.
        return double.IsFinite(s) ? Math.Max(0, (int)Math.Ceiling(s) - 1) : Between;
    }
}
