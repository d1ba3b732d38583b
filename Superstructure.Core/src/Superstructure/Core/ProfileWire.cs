using Google.Protobuf;
using Google.Protobuf.Reflection;
using Belnoto.Model.V1;
using Superstructure.Contracts;
using ProfilePoint = Superstructure.Contracts.ProfilePoint;

namespace Superstructure.Core;

/// <summary>
/// <see cref="ProfileSpec"/> to and from profile.proto, in one place. A
/// shape profile.proto grows is a ProfileShapes row; this switch takes
/// ProtoCase verbatim, so the row's proto_case is the whole wire change.
/// </summary>
public static class ProfileWire
{
    private static FieldDescriptor Case(string protoCase) =>
        Profile.Descriptor.FindFieldByName(protoCase)
        ?? throw new ArgumentException("profile.proto has no shape " + protoCase);

    /// <summary>
    /// The spec as its oneof case. A bare perimeter goes out as one, a
    /// catalogue as its values, and null for a builtin, which means leave
    /// whatever the model has.
    /// </summary>
    public static Profile ToProto(ProfileSpec p)
    {
        // A perimeter carries its outline and voids as points; null outer or voids go out as empty
        // lists.
        if (p.Shape == ProfileShape.Perimeter)
        {
            var per = new ProfilePerimeter();
            per.Outer.AddRange((p.Outer ?? Array.Empty<ProfilePoint>()).Select(Point));
            foreach (var hole in p.Voids ?? Array.Empty<IReadOnlyList<ProfilePoint>>())
            {
                var v = new PerimeterVoid();
                v.Outline.AddRange(hole.Select(Point));
                per.Voids.Add(v);
            }
            return new Profile { Perimeter = per };
        }
        if (p.Shape == ProfileShape.Catalogue)
        {
            var s = p.Size;
            // Catalog 0 marks a builtin size, so no shape is set and the receiver keeps its own.
            if (s == null || s.Catalog == 0)
                return null;     // bare, builtin - the file keeps what it has
            return new Profile
            {
                Catalogue = new ProfileCatalogue
                {
                    Catalog = s.Catalog, Variant = s.Variant, Version = s.Version,
                },
            };
        }

        var info = ProfileShapes.Of(p.Shape)
            ?? throw new ArgumentException($"unknown profile shape {p.Shape}");
        var f = Case(info.ProtoCase);
        // The case's message type comes from the descriptor, so a new ProfileShapes row needs no
        // new code here.
        var msg = (IMessage)Activator.CreateInstance(f.MessageType.ClrType);
        for (int i = 0; i < info.Dimensions.Count; i++)
        {
            var pf = f.MessageType.FindFieldByName(info.Dimensions[i].Field);
            // Missing trailing dimensions are sent as zero rather than failing.
            double v = i < p.Dimensions.Count ? p.Dimensions[i] : 0;
            // Unsigned fields get the value rounded and clamped at zero, so 2.6 becomes 3 and a
            // negative becomes 0.
            pf.Accessor.SetValue(msg,
                pf.FieldType == global::Google.Protobuf.Reflection.FieldType.UInt32
                    ? (object)(uint)Math.Max(0, Math.Round(v))
                    : v);
        }
        var w = new Profile();
        f.Accessor.SetValue(w, msg);
        return w;
    }

    private static Belnoto.Model.V1.ProfilePoint Point(ProfilePoint p) =>
        new() { YMm = p.YMm, ZMm = p.ZMm };

    /// <summary>
    /// The one that arrived. A catalogue returns with empty geometry - the
    /// caller resolves it to a perimeter where that can happen. Null for
    /// none at all, or for a shape no ProfileShapes row knows.
    /// </summary>
    public static ProfileSpec FromProto(Profile p)
    {
        // A null message and an unset oneof are both treated as no profile.
        if (p == null || p.ShapeCase == Profile.ShapeOneofCase.None)
            return null;

        if (p.ShapeCase == Profile.ShapeOneofCase.Perimeter)
            return new ProfileSpec(ProfileShape.Perimeter, Array.Empty<double>())
            {
                Outer = p.Perimeter.Outer.Select(x => new ProfilePoint(x.YMm, x.ZMm)).ToList(),
                Voids = p.Perimeter.Voids
                    .Select(v => (IReadOnlyList<ProfilePoint>)v.Outline
                        .Select(x => new ProfilePoint(x.YMm, x.ZMm)).ToList())
                    .ToList(),
            };

        // The name is left empty; only catalog, variant and version travel on the wire.
        if (p.ShapeCase == Profile.ShapeOneofCase.Catalogue)
            return ProfileSpec.FromCatalogue(new CatalogueSize(
                "", p.Catalogue.Catalog, p.Catalogue.Variant, p.Catalogue.Version));

        // The oneof case value equals the field number, so the set case is found by matching
        // numbers.
        var field = Profile.Descriptor.Oneofs[0].Fields.First(f => f.FieldNumber == (int)p.ShapeCase);
        var shape = ProfileShapes.OfProtoCase(field.Name);
        if (shape == null)
            return null;

        var msg = (IMessage)field.Accessor.GetValue(p);
        // Each dimension is read by field name and converted to double, so unsigned fields return
        // as whole-number doubles.
        return new ProfileSpec(shape.Shape,
            shape.Dimensions.Select(d => Convert.ToDouble(field.MessageType
                .FindFieldByName(d.Field).Accessor.GetValue(msg))).ToArray());
    }
}
