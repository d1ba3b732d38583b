using Superstructure.Contracts;
using Superstructure.Core;

namespace Superstructure.Tests.Core;

/// <summary>The small definition the Core tests push.</summary>
internal static class TwoSpans
{
    public static readonly SectionSpec Section =
        new("rect 200x400", null, ProfileSpec.Of(ProfileShape.Rectangle, 200, 400), DefaultSections.Steel, SectionCategory.Beam);

    /// <summary>
    /// Two line members sharing the node at (5, 0, 0), a pinned support at each free end, and a
    /// load case with a line load on the first member. <paramref name="end"/> is where the second
    /// member ends.
    /// </summary>
    public static Definition Of(Vec3d? end = null)
    {
        var def = new Definition();
        var a = new MemberSpec("m1", new Vec3d(0, 0, 0), new Vec3d(5, 0, 0), MemberKind.Beam, Section);
        def.Members.Add(a);
        def.Members.Add(new MemberSpec("m2", new Vec3d(5, 0, 0), end ?? new Vec3d(10, 0, 0), MemberKind.Beam, Section));
        def.Supports.Add(new SupportSpec("s1", new Vec3d(0, 0, 0), SupportFixity.Pinned));
        def.Supports.Add(new SupportSpec("s2", new Vec3d(10, 0, 0), SupportFixity.Pinned));
        var dead = new LoadCaseSpec("dead", "Dead", LoadCaseKind.Permanent);
        def.Cases.Add(dead);
        def.LineLoads.Add(new LineLoadSpec("q1", a, dead, new Vec3d(0, 0, -2000)));
        return def;
    }
}
