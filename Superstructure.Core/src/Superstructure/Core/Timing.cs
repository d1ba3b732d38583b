using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace Superstructure.Core;

/// Whether timings are taken, and the arithmetic on Stopwatch timestamps.
static class Timing
{
    /// Volatile because a session's poll thread reads it and tests set it.
    public static volatile bool On;

    /// <summary>
    /// Ticks are turned into milliseconds. At a frequency of 10,000,000 ticks/s, a difference of
    /// 25,000 ticks is 2.5 ms.
    /// </summary>
    public static double Ms(long from, long to) => (to - from) * 1000.0 / Stopwatch.Frequency;

    public static double Since(long from) => Ms(from, Stopwatch.GetTimestamp());
}

/// Where one recompute's wall time went.
sealed class RecomputeTiming
{
    public string Path = "";
    public double EnsureMs, ParentRowsMs, DiffMs, WriteMs, AckMs;
    public int Bytes, Commands;

    /// <summary>
    /// The diff's own account of itself: each named step and the milliseconds it
    /// took, back to back.
    /// </summary>
    public IReadOnlyList<(string, double)> DiffSteps = Array.Empty<(string, double)>();
    public double LandMs;
}

/// The named steps of one diff on this thread, each with the milliseconds since the
/// step before it. Nothing is recorded unless timing is on.
static class DiffClock
{
    /// <summary>
    /// Thread-static, so diffs on different threads keep separate step lists.
    /// </summary>
    [ThreadStatic] static List<(string, double)>? _steps;
    [ThreadStatic] static long _at;

    /// <summary>
    /// Before any Start on this thread, or with timing off, this is a fresh empty list and never
    /// null.
    /// </summary>
    public static IReadOnlyList<(string, double)> Steps => _steps ?? new List<(string, double)>();

    public static void Start()
    {
        if (!Timing.On) return;
        // Each Start discards the previous diff's steps on this thread.
        _steps = new List<(string, double)>();
        _at = Stopwatch.GetTimestamp();
    }

    public static void Mark(string step)
    {
        // A Mark before any Start on this thread records nothing, even with timing on.
        if (!Timing.On || _steps == null) return;
        var now = Stopwatch.GetTimestamp();
        _steps.Add((step, Timing.Ms(_at, now)));
        // Each step's time runs from the previous Mark, or from Start for the first one, so the
        // steps add up back to back.
        _at = now;
    }
}

/// Where one push's time went, per family.
sealed class PushClock
{
    public int Pushes;
    public long Bytes;
    public double DecodeMs;
    public long FirstAt, PublishedAt;
    public string Tick = "";

    public readonly Dictionary<string, (long At, double Ms)> Families = new();
}
