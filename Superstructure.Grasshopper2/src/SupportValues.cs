/*
 * Writes a support's specification onto a Point's metadata and reads it back. Write collects
 * entries through Entries, bundles them, and Replace removes old support keys that are no longer
 * written before merging. Read checks Carries, takes the fixity from the restraint word or from a
 * six-direction release without a word, and then adds the plane and the name. The plane is stored
 * as a transformable Rhino plane plus a base and an angle. PlaneOf prefers the Rhino plane, so a
 * plane rotated along with its point wins. Given builds a release from a pear's item, using that
 * support metadata when the item is a point.
 */
using System.Collections.Generic;
using System.Linq;

using Grasshopper2.Data;
using Grasshopper2.Data.Meta;
using Grasshopper2.Types;
using Grasshopper2.Types.Colour;

using Rhino.Display;
using Rhino.Geometry;

using Superstructure.Contracts;

using RhinoPlane = Rhino.Geometry.Plane;

namespace Superstructure.Grasshopper2;

internal static class SupportValues
{
	/// <summary>
	/// Any key with at least three parts that starts Structural, Support counts as support data.
	/// </summary>
	public static bool Carries(MetaData meta) =>
		meta.Names().Any(static n => n.Count > 2 && n[0] == "Structural" && n[1] == "Support");

	public static SupportSpec Read(MetaData meta, Vec3d at)
	{
		// Without support keys there is no support, rather than one with the default fixity.
		if (!Carries(meta))
			return null;

		// The fixity keeps the enum's default value when neither the restraint word nor a custom
		// release is found.
		var fixity = default(SupportFixity);
		RestraintRelease six = null;

		// The restraint word is checked first; if Parse returns null, Read falls back to the
		// directions key.
		if (MemberValues.Carried(meta, StructuralNames.SupportRestraint, "a text", null, out string word) &&
			Choices.Fixity.Parse(word) is { } chosen)
		{
			fixity = chosen;
		}
		else if (meta[StructuralNames.SupportDirections]?.IntendedData is IPear { Item: RestraintRelease { Word: null } releaseSix })
		{
			// Only a release with a null Word counts as custom and keeps its six directions.
			fixity = SupportFixity.Custom;
			six = releaseSix;
		}

		// The name starts empty and is replaced only by a carried, non-blank name, trimmed.
		var support = new SupportSpec("", at, fixity) { Restraint = six, Plane = PlaneOf(meta) };

		if (MemberValues.Carried(meta, StructuralNames.SupportName, "a text", null, out string name) &&
			!string.IsNullOrWhiteSpace(name))
		{
			support = support with { Name = name.Trim() };
		}

		return support;
	}

	/// <summary>
	///   The support's plane: a carried Rhino plane gives its X and Z axes, else the carried base and
	///   angle give it, else null (world-aligned).
	/// </summary>
	private static SupportPlane PlaneOf(MetaData meta)
	{
		// An invalid plane is skipped. A FieldException thrown by From is swallowed, so the base
		// and angle still get a chance.
		if (meta.Get(StructuralNames.SupportPlane, out RhinoPlane rhino) && rhino.IsValid)
		{
			try { return SupportPlanes.From(Vec(rhino.XAxis), Vec(rhino.ZAxis)); }
			catch (FieldException) { }
		}

		// IsDefined rejects numeric text such as "7", which TryParse accepts but which names no
		// member.
		if (MemberValues.Carried(meta, StructuralNames.SupportPlaneBase, "a text", null, out string baseText) &&
			System.Enum.TryParse(baseText, out SupportPlaneBase baseEnum) && System.Enum.IsDefined(baseEnum) &&
			AngleDeg(meta) is { } angle)
		{
			var plane = new SupportPlane(baseEnum, SupportPlanes.Normalise(angle));
			// A world-aligned result becomes null, matching Entries, which writes no plane keys
			// for world planes.
			return !plane.IsWorld ? plane : null;
		}

		return null;
	}

	private static double? AngleDeg(MetaData meta)
	{
		// The radian key wins: pi/2 radians gives 90 degrees. The degree key is used only when no
		// radian key is carried.
		if (MemberValues.Carried(meta, StructuralNames.SupportPlaneAngle, "a number", null, out double radians))
			return radians * 180 / System.Math.PI;

		return MemberValues.Carried(meta, StructuralNames.SupportPlaneAngleDeg, "a number", null, out double degrees)
			? degrees
			: (double?)null;
	}

	private static Vec3d Vec(Vector3d v) => new(v.X, v.Y, v.Z);

	/// <summary>
	/// Read is called with a zero position, so the point's location does not enter the spec here.
	/// Any item that is not a point with support metadata is passed to From as is.
	/// </summary>
	public static RestraintRelease Given(IPear pear) =>
		RestraintRelease.From(ModelEntity.Plain(pear?.Item) is Point3d point &&
			pear.Meta is { } meta && Read(meta, Vec3d.Zero) is { } support
			? support
			: ModelEntity.Plain(pear?.Item));

	public static MetaData Write(MetaData meta, SupportSpec spec, Point3d point)
	{
		var values = new List<(MetaName, MetaValue)>(8);

		Entries(values, spec, point);

		return Replace(meta, MemberValues.Bundle(values));
	}

	/// <summary>
	/// Maps the mark's glyph to a point style; any glyph not listed is drawn as X.
	/// </summary>
	public static PointStyle Symbol(SupportFixity fixity, RestraintRelease six) =>
		SupportMark.Of(fixity, six).Item1 switch
		{
			SupportGlyph.Roller => PointStyle.Pin,
			SupportGlyph.Pinned => PointStyle.Simple,
			SupportGlyph.Fixed => PointStyle.RoundSimple,
			_ => PointStyle.X,
		};

	internal static void Entries(List<(MetaName, MetaValue)> into, SupportSpec spec, Point3d point)
	{
		// The point style the support is drawn with.
		into.Add((StandardNames.Display.Symbol, MemberValues.Value((int)Symbol(spec.Fixity, spec.Restraint))));

		into.Add((StructuralNames.SupportRestraint, MemberValues.Value(Choices.Fixity.NameOf(spec.Fixity))));

		// Directions are written only for a custom fixity whose release MetaValue can wrap.
		// Otherwise they are left out, so Replace removes an older directions key.
		if (spec.Fixity == SupportFixity.Custom && spec.Restraint is {} six &&
			MetaValue.TryCreate(six, out var bundle, out _))
		{
			into.Add((StructuralNames.SupportDirections, bundle));
		}

		// An empty name is not written, so Replace removes any older name.
		if (!string.IsNullOrEmpty(spec.Name))
			into.Add((StructuralNames.SupportName, MemberValues.Value(spec.Name)));

		// The plane sits at the point.
		if (spec.Plane is { IsWorld: false } plane)
		{
			// The third axis is not stored; the Rhino plane is rebuilt from along and across.
			var (along, across, _) = SupportPlanes.Axes(plane);
			// The stored plane has its origin at the support point and is transformable, so a
			// transform of the point carries the plane with it.
			into.Add((StructuralNames.SupportPlane, MemberValues.Value(new RhinoPlane(
				point, new Vector3d(along.X, along.Y, along.Z), new Vector3d(across.X, across.Y, across.Z)))));
			into.Add((StructuralNames.SupportPlaneBase, MemberValues.Value(plane.Base.ToString())));
			// Degrees are stored as radians: 90 gives pi/2. The degree key is never written here,
			// so Replace removes any leftover one.
			into.Add((StructuralNames.SupportPlaneAngle, MemberValues.Value(plane.AngleDeg * System.Math.PI / 180)));
		}
	}

	// Drops the support keys the new values no longer carry, then lets the new values override.
	private static MetaData Replace(MetaData meta, MetaData values)
	{
		// With no existing metadata the new values are returned as they are.
		if (meta.Count == 0)
			return values;

		// Only keys listed in SupportWritten can be removed; any other metadata on the Point is
		// kept.
		var written = new HashSet<MetaName>(values.Names());
		var stale = meta.Names()
			.Where(n => StructuralNames.SupportWritten.Contains(n) && !written.Contains(n))
			.ToArray();

		if (stale.Length != 0)
			meta = meta.Remove(stale);

		// Override makes each new value replace an existing entry under the same key.
		return meta.Merge(values, MergeBehaviour.Override);
	}

	// The support colour on the Point.
	public static MetaData Mark(MetaData meta) =>
		meta.Add(StandardNames.Display.Colour, Colour.FromRgb(60 / 255.0, 60 / 255.0, 70 / 255.0, 220 / 255f));
}
