using System;

namespace Superstructure.Contracts;

/// <summary>One analysis element as the server paints it — the client
/// decides nothing about where a member's segments go (<see
/// href="LineGeometry.Rows(MemberSpec)"/>). Created by that one method;
/// <c>Index</c> is its row, here so the client need never recount.</summary>
/// <remarks>
/// <para><c>ReleasesA</c>/<c>B</c> are the member's ends, on row 0 and
/// the last row.</para>
/// </remarks>
public readonly record struct MemberRow(
    string Key,
    int Index,
    Vec3d A,
    Vec3d B,
    Vec3d LocalZ,
    Releases ReleasesA,
    Releases ReleasesB)
{
    /// <summary>
    /// Straight chord between the row's ends; for an arc member this is one sampled step, never the
    /// true arc length.
    /// </summary>
    public double LengthM => A.DistanceTo(B);
}
