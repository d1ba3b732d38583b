namespace Superstructure.Contracts;

/// <summary>A tagged point in the model.</summary>
public readonly record struct TagPoint(Vec3d M);

/// <summary>
/// One tag: its lines joined with <c>"\n"</c>, lying in <see cref="Plane"/>.
/// </summary>
public sealed record TagItem(string Text, TextPlane Plane)
{
	/// <summary>
	/// A tag sits at its plane's origin.
	/// </summary>
	public Vec3d AtM => Plane.Origin;
}

/// <summary>A batch of tags, plus notes to report.</summary>
public sealed record TagSet(IReadOnlyList<TagItem> Tags, IReadOnlyList<string> Notes);
