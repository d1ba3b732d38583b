using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Superstructure.Contracts
{
    /// <summary>A support along one edge of a surface member.</summary>
    public sealed record EdgeSupportSpec(string Key, SurfaceSpec Surface, int EdgeIndex, SupportFixity Fixity)
    {
        /// <summary>
        /// Left out when writing if null, so a support with no arrangement of its own writes no
        /// restraint.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public RestraintRelease Restraint { get; init; }

        public Arrival? At { get; init; }

        [JsonIgnore]
        public ModelVersion Origin { get; init; }

        public override string ToString() => Supports.Describe(this);
    }

    /// <summary>An elastic foundation under a surface member, with its subgrade modulus in N/m³.</summary>
    public sealed record ElasticFoundationSpec(string Key, SurfaceSpec Surface, double KsNm3)
    {
        [JsonIgnore]
        public ModelVersion Origin { get; init; }

        public override string ToString() => Supports.Describe(this);
    }

    /// <summary>A support's plane: one of the base planes, turned about its normal.</summary>
    public sealed record SupportPlane(SupportPlaneBase Base, double AngleDeg)
    {
        /// <summary>
        /// The angle is compared exactly, so only a plane stored as 0 counts as the world;
        /// Normalise makes a near-zero turn store as 0.
        /// </summary>
        public bool IsWorld => Base == SupportPlaneBase.XY && AngleDeg == 0;
    }

    /// <summary>Which way the app calls a support's plane.</summary>
    public static class SupportPlanes
    {
        /// <summary>The base axes of a plane, before any turning.</summary>
        private static (Vec3d X, Vec3d Y, Vec3d Normal) Basis(SupportPlaneBase b)
        {
            // XZ's normal is -Y, so X, Z and the normal stay right-handed; any value other than XZ
            // or YZ falls through to XY.
            return b switch
            {
                SupportPlaneBase.XZ => (new Vec3d(1, 0, 0), new Vec3d(0, 0, 1), new Vec3d(0, -1, 0)),
                SupportPlaneBase.YZ => (new Vec3d(0, 1, 0), new Vec3d(0, 0, 1), new Vec3d(1, 0, 0)),
                _ => (new Vec3d(1, 0, 0), new Vec3d(0, 1, 0), new Vec3d(0, 0, 1)),
            };
        }

        /// <summary>The plane's own local axes, as the app sees them: local X and Y in the plane, the normal
        /// out of it, the angle turning only locals 1 and 2 about the normal.</summary>
        public static (Vec3d X, Vec3d Y, Vec3d Normal) Axes(SupportPlane p)
        {
            // A null plane reads as world XY, not turned.
            var (x, y, n) = Basis(p?.Base ?? SupportPlaneBase.XY);
            var a = (p?.AngleDeg ?? 0) * Math.PI / 180;
            var cos = Math.Cos(a);
            var sin = Math.Sin(a);
            // Turning by the angle mixes only X and Y, so the normal stays as the base plane has
            // it; at 90° local X becomes the base Y and local Y becomes the base -X.
            return (x * cos + y * sin, (x * -sin) + (y * cos), n);
        }

        /// <summary>An angle, brought into the range the app keeps, so what is handed back is what is stored.</summary>
        public static double Normalise(double deg)
        {
            // IEEERemainder rounds the quotient to nearest, so 190 gives -170 and 540 gives 180 or
            // -180, either of which can come back.
            var r = Math.IEEERemainder(deg, 360); // -180 to 180
            // Rounding before the range check keeps -179.9999999 from landing just past -180 and
            // lets small floating noise compare equal to what is stored.
            r = Math.Round(r * 1e6) / 1e6;        // six decimal places
            // After rounding, -180 is moved to 180, so a turn has one stored form: -180 and 180
            // both store as 180.
            if (r <= -180) r += 360;              // the range is -180, exclusive, to 180, inclusive
            // Adding 0 turns -0 into 0, so -0 is never stored or shown.
            return r == 0 ? 0 : r;                // never -0
        }

        /// <summary>The plane a direction and a normal give, named in the generator's own terms.</summary>
        public static SupportPlane From(Vec3d xAxis, Vec3d normal)
        {
            var n = normal.Unit;
            // The normal's part is taken out first, so a direction not quite in the plane still
            // counts, and only its in-plane part sets the angle.
            var x = (xAxis - (n * xAxis.Dot(n))).Unit;   // the direction, with the normal's part taken out
            // A zero normal, or a direction along the normal, has no unit vector of length near 1;
            // neither can give a plane.
            if (n.Length < 0.5 || x.Length < 0.5)
                throw new FieldException("the plane has no direction.");

            foreach (var p in new[] { SupportPlaneBase.XY, SupportPlaneBase.XZ, SupportPlaneBase.YZ })
            {
                var (ex, ey, ez) = Basis(p);
                // Either sign of the normal matches, so a flipped normal picks the same base
                // plane; the angle is then read against that base's own X and Y.
                if (Math.Abs(Math.Abs(n.Dot(ez)) - 1) > 1e-9) continue; // not this one: the normals are not parallel

                // Atan2 of the direction's parts along the base's Y and X gives its turn from base
                // X; 1,1 in XY gives 45.
                var angle = Normalise(Math.Atan2(x.Dot(ey), x.Dot(ex)) * 180 / Math.PI);
                var plane = new SupportPlane(p, angle);

                // A plane that turns nothing is the world's, and is kept as none.
                return plane.IsWorld ? null : plane;
            }
            // Reached only when the normal is parallel to none of X, Y or Z.
            throw new FieldException("a support's plane must be XY, XZ or YZ, turned about its normal. This one is tilted, and the app cannot store it.");
        }
    }

    /// <summary>The app's name for a support, and how its fixity is read from Restraint/release: a name, or
    /// an arrangement where true restrains a direction and a number is a spring.</summary>
    public static class Supports
    {
        /// <summary>The components' names.</summary>
        public const string PointComponent = "Support";
        public const string EdgeComponent = "Edge support";

        /// <summary>The one line each component's description holds.</summary>
        public const string PointDescription = "Create a support at a point. It lands on the node within the tolerance.";
        public const string EdgeDescription = "Create a support along one edge of a surface member.";

        /// <summary>What the supports' outputs are called, and their nicknames.</summary>
        public const string OutputName = "Support", OutputNickname = "Sp";
        public const string PointOutputText = "Point support.", EdgeOutputText = "Edge support.";

        /// <summary>The point variant's plane input.</summary>
        public const string PlaneName = "Plane", PlaneNickname = "P";
        public const string PlaneText = "Plane of the support, at its point.";

        /// <summary>The fixity a support's restraint is worth, keeping a name given the way it was written,
        /// and reading a user-object's own arrangement when there is no name at all.</summary>
        public static (SupportFixity Fixity, RestraintRelease Six) Given(RestraintRelease given, Choice<SupportFixity> names)
        {
            // An empty name counts as nothing given, not as an unknown name.
            if (given == null || given.Word is { Length: 0 })
                return (SupportFixity.Pinned, null); // nothing given is Pinned

            var word = given.Word;
            // A restraint with no name holds its own arrangement, and that is kept as Custom.
            if (word == null)
                return (SupportFixity.Custom, given); // the arrangement itself

            // A name that is not one of the choices throws rather than falling back, so Read can
            // turn it into a warning.
            var fixity = names.Parse(word) ?? throw new FieldException($"\"{word}\" is not one of {names.Describe()}.");
            return (fixity, null);
        }

        /// <summary>The same for an edge support, which takes no spring.</summary>
        public static (SupportFixity Fixity, RestraintRelease Six) EdgeGiven(RestraintRelease given)
        {
            // Only an arrangement can carry a spring; a name is left for the edge choices to
            // accept or refuse.
            if (given != null && given.Word == null && given.HasSpring)
                throw new FieldException("a spring along an edge is not taken, the app has no line springs; give true or false.");
            return Given(given, Choices.EdgeFixity);
        }

        public static (SupportFixity Fixity, RestraintRelease Six) Read(RestraintRelease given, bool edge, string input, out string warning)
        {
            warning = null;
            // A bad restraint never stops the build: it falls back to Pinned, and the message,
            // prefixed with the input's name, goes out through the warning.
            try { return edge ? EdgeGiven(given) : Given(given, Choices.Fixity); }
            catch (FieldException e) { warning = $"{input}: {e.Message}"; return (SupportFixity.Pinned, null); }
        }

        /// <summary>The fixity a support stands for, in words: its name, else the arrangement the restraint holds.</summary>
        public static string Fixity(SupportFixity fixity, RestraintRelease six)
            => fixity == SupportFixity.Custom ? six?.Held() ?? "custom" : Choices.Fixity.Plain(fixity);

        /// <summary>The point variant's input descriptions, in left-to-right order.</summary>
        public static IReadOnlyList<string> PointTexts => new[]
        {
            "Point or node the support is at.",
            "What the support restrains, from Restraint/release: true restrains a direction, a number is a spring. Or a name: "
                + string.Join(", ", (IEnumerable<string>)Choices.Fixity.Names) + ". Default: Pinned.",
            "Plane the fixity acts in: XY, XZ or YZ, turned about its own normal if needed. Default: world XY.",
            "Name of the support.",
        };

        /// <summary>The edge variant's input descriptions, in left-to-right order.</summary>
        public static IReadOnlyList<string> EdgeTexts => new[]
        {
            "Surface member to support.",
            "Edge number, from 0: edge i runs from corner i to corner i + 1.",
            "What the edge restrains, from Restraint/release: true restrains a direction; a spring is not taken along an edge. Or a name: "
                + string.Join(", ", (IEnumerable<string>)Choices.EdgeFixity.Names) + ". Default: Pinned.",
        };

        /// <summary>The point variant's inputs, in left-to-right order: <c>Point or node</c>, <c>Restraint</c>,
        /// <c>Plane</c>, <c>Name</c>.</summary>
        public static readonly System.Collections.Generic.IReadOnlyList<string> PointInputs
            = new[] { "Point or node", "Restraint", "Plane", "Name" };

        /// <summary>The edge variant's inputs, in left-to-right order: <c>Surface member</c>, <c>Edge</c>,
        /// <c>Restraint</c>.</summary>
        public static readonly System.Collections.Generic.IReadOnlyList<string> EdgeInputs
            = new[] { "Surface member", "Edge", "Restraint" };

        /// <summary>The six a fixity holds, for the glyph to draw its spheres by. Set by the app; the default
        /// holds nothing.</summary>
        public static Func<SupportFixity, RestraintRelease> SixOf { get; set; } = fixity => null;

        public static readonly System.Collections.Generic.IReadOnlyList<string> PointNicknames
            = new[] { "Pt", Nicknames.Of("Restraint/release"), PlaneNickname, "N" };
        public static readonly System.Collections.Generic.IReadOnlyList<string> EdgeNicknames
            = new[] { "S", "E", Nicknames.Of("Restraint/release") };

        /// <summary>
        /// Plane comes from SupportPlanes.From, which throws for a tilted or directionless plane
        /// and gives null for world XY.
        /// </summary>
        public static SupportSpec Point(string key, Vec3d at, SupportFixity fixity, Vec3d planeX,
            Vec3d planeNormal, string name, RestraintRelease restraint = null)
            => new(key, at, fixity)
            {
                Name = string.IsNullOrWhiteSpace(name) ? null : name.Trim(),
                Plane = SupportPlanes.From(planeX, planeNormal),
                Restraint = restraint,
            };

        /// <summary>Edge <c>N</c> runs from corner <c>N</c> to corner <c>N+1</c>, wrapping.</summary>
        public static EdgeSupportSpec Edge(string key, SurfaceSpec surface, int edge, SupportFixity fixity,
            out string why, RestraintRelease restraint = null)
        {
            why = null;
            // The edge must lie between 0 and the corner count minus 1; a surface with n corners
            // has n edges, the last running from corner n-1 back to corner 0.
            if (edge < 0 || edge >= surface.Vertices.Count)
            {
                why = $"Edge {edge} does not exist on a surface with {surface.Vertices.Count} corners.";
                // A bad edge gives null and a reason rather than throwing, so the caller decides
                // how to report it.
                return null;
            }
            return new EdgeSupportSpec(key, surface, edge, fixity) { Restraint = restraint };
        }

        public static string Describe(object support) => support switch
        {
            SupportSpec s => "Point support, " + Fixity(s.Fixity, s.Restraint),
            EdgeSupportSpec s => $"Edge support, edge {s.EdgeIndex}, {Fixity(s.Fixity, s.Restraint)}",
            ElasticFoundationSpec s => System.FormattableString.Invariant($"Elastic foundation, {ElasticFoundation.Of(s, SettingsSpec.Default):0.###} {ElasticFoundation.Unit(SettingsSpec.Default)}"),
            _ => support.ToString() ?? "",
        };
    }
}
