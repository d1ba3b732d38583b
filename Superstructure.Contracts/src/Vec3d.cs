using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Superstructure.Contracts;

/// <summary>
/// A double-precision three-vector in the model's own axes.
/// </summary>
public readonly record struct Vec3d(double X, double Y, double Z)
{
    /// <summary>The zero vector.</summary>
    public static readonly Vec3d Zero = new(0, 0, 0);

    public static Vec3d operator -(Vec3d a, Vec3d b) => new(a.X - b.X, a.Y - b.Y, a.Z - b.Z);

    public static Vec3d operator +(Vec3d a, Vec3d b) => new(a.X + b.X, a.Y + b.Y, a.Z + b.Z);

    public static Vec3d operator *(Vec3d a, double s) => new(a.X * s, a.Y * s, a.Z * s);

    public static Vec3d operator -(Vec3d a) => new(-a.X, -a.Y, -a.Z);

    /// <summary>The geometric length, overflowing to +infinity at about 1.34e154.</summary>
    [JsonIgnore]
    public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);

    /// <summary>
    /// The dot product; zero for perpendicular vectors.
    /// </summary>
    public double Dot(Vec3d o) => X * o.X + Y * o.Y + Z * o.Z;

    /// <summary>
    /// The cross product, following the right-hand rule. It is zero for parallel vectors.
    /// </summary>
    public Vec3d Cross(Vec3d o) => new(Y * o.Z - Z * o.Y, Z * o.X - X * o.Z, X * o.Y - Y * o.X);

    /// <summary>The unit vector; zero for a zero vector.</summary>
    [JsonIgnore]
    public Vec3d Unit => Length > 1e-15 ? this * (1.0 / Length) : Zero;

    /// <summary>
    /// This inherits the overflow of Length for points that are very far apart.
    /// </summary>
    public double DistanceTo(Vec3d o) => (this - o).Length;

    /// <summary>The point with its axes rounded to three decimals, as "(1, 2.5, 0)".</summary>
    public override string ToString() => $"({X:0.###}, {Y:0.###}, {Z:0.###})";

    /// <summary>A coordinate at the full precision of its double, "x,y,z", invariant and comma-separated.</summary>
    public string Exact() => string.Create(System.Globalization.CultureInfo.InvariantCulture, $"{X:R},{Y:R},{Z:R}");

    /// <summary><see cref="Exact()"/> of each point, semicolon separated.</summary>
    public static string Exact(IEnumerable<Vec3d> points) => string.Join(';', points.Select(p => p.Exact()));
}
