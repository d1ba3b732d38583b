/*
 * Per-thread double and int; each thread's copy starts at zero.
 */
namespace Superstructure.Core;

internal static class CallClock
{
    [ThreadStatic] public static double WriteMs;
    [ThreadStatic] public static int Bytes;
}
