namespace Superstructure.Contracts;

/// <summary>
/// The plane a tag lies in: its origin, X along the text and Y up the text.
///
/// <see cref="Along"/> keeps X on a member's tangent and turns Y towards world Z,
/// so the plane normal X cross Y is horizontal for a member of any rake; a member
/// reaching straight up turns Y towards world X instead.
///
/// A plane whose normal points away from the viewer would read mirrored;
/// <see cref="Turned"/> gives it a half turn.
/// </summary>
public readonly record struct TextPlane(Vec3d Origin, Vec3d X, Vec3d Y)
{
	public Vec3d Normal => X.Cross(Y);

	public static TextPlane Along(Vec3d origin, Vec3d tangent)
	{
		var x = tangent.Unit;
		// A zero tangent has a zero unit vector and so falls back to the flat plane.
		if (x.Length < 0.5)
			return Flat(origin);
		// Rounded before the test so a near-vertical tangent counts as vertical, where world Z
		// would cross to zero.
		var up = Math.Abs(Math.Round(x.Z, 6)) == 1 ? new Vec3d(1, 0, 0) : new Vec3d(0, 0, 1);
		// Removes from the up vector its part along x, leaving Y square to X.
		var y = x.Cross(up.Cross(x)).Unit;
		return new TextPlane(origin, x, y);
	}

	/// <summary>Horizontal X, normal = <paramref name="normal"/> turned to point upward.</summary>
	public static TextPlane Facing(Vec3d origin, Vec3d normal)
	{
		var n = normal.Unit;
		if (n.Length < 0.5)
			return Flat(origin);
		// Flipping to an upward normal gives one reading direction for both faces of a surface.
		if (n.Z < 0)
			n = -n;
		var x = new Vec3d(0, 0, 1).Cross(n).Unit;
		// A horizontal surface has a vertical normal, so Z × n vanishes and world X is used.
		if (x.Length < 0.5)
			x = new Vec3d(1, 0, 0);
		return new TextPlane(origin, x, n.Cross(x));
	}

	public static TextPlane Flat(Vec3d origin)
		=> new(origin, new Vec3d(1, 0, 0), new Vec3d(0, 1, 0));

	/// <summary>Same origin, axes turned half a turn about the vertical: readable from the other side.</summary>
	public TextPlane Turned => new(Origin, new Vec3d(-X.X, -X.Y, X.Z), new Vec3d(-Y.X, -Y.Y, Y.Z));

	/// <summary>
	/// True when this plane's normal points against <paramref name="cameraNormal"/>.
	/// </summary>
	public bool SeenFromBehind(Vec3d cameraNormal) => Normal.Dot(cameraNormal) < 0;

	/// <summary>The same plane with its origin scaled by <paramref name="factor"/>.</summary>
	public TextPlane Scaled(double factor) => this with { Origin = Origin * factor };
}
