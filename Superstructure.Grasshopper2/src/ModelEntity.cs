using System.Text;
using System.Text.Json;
using Grasshopper2.Data;
using Grasshopper2.Data.Meta;
using Grasshopper2.Display;
using Grasshopper2.Types.Assistant;
using Grasshopper2.Types.Conversion;
using Rhino.Geometry;
using Rhino.Geometry.Morphs;
using GrasshopperIO;

namespace Superstructure.Grasshopper2;

/// <summary>
/// One model point or plane wearing a kind — the one type the modelling components trade.
/// </summary>
public sealed record ModelEntity(object Geometry, EntityKind Kind, string Id, string Version)
{
    /// <summary>
    /// The same identity around other geometry — a transform, a deformation.
    /// </summary>
    public ModelEntity At(object geometry) => this with { Geometry = geometry };

    /// <summary>
    /// A member's geometry without its structural meaning — for Rhino, which draws and
    /// measures geometry and has never heard of the model.
    /// </summary>
    public static object Plain(object item) => item is ModelEntity e ? e.Geometry : item;

    /// <summary>
    /// A point item however it arrives: an entity holding a point, or a point, as it is;
    /// anything else as the point Grasshopper converts it to. Null where there is none.
    /// </summary>
    public static object PointItem(object item)
    {
        // A null item has nothing to convert, so it yields null rather than reaching the
        // conversion server.
        if (item is null) return null;
        // A point, or an entity already holding one, passes through unchanged, so its kind,
        // identity and version survive.
        if (item is ModelEntity { Geometry: Point3d } or Point3d) return item;
        Point3d point = default;
        // Anything else becomes a bare point when Grasshopper can convert it; without that
        // conversion the item is dropped as null.
        return ConversionServer.Convert(item, out point) ? (object)point : null;
    }

    /// <inheritdoc />
    public override string ToString() => Geometry.ToString() ?? "";
}

/// <summary>
/// Hands a <see cref="ModelEntity"/> to Grasshopper 2's display and transform machinery: every
/// operation on a pear holding one — draw, bounding box, transform, deform — is passed on to the
/// assistant that owns its geometry, and the entity's identity is kept.
/// </summary>
/// <remarks>
/// An entity is written to file as text through <see cref="Write"/>, its geometry stored as
/// either a point or a plane.
/// </remarks>
public sealed class ModelEntityAssistant : TypeAssistant<ModelEntity>
{
    /// <summary>A fresh one.</summary>
    public ModelEntityAssistant() : base("model point or plane") { }

    /// <inheritdoc />
    public override ModelEntity Copy(ModelEntity instance) => instance;

    /// <summary>
    /// The assistant Grasshopper 2 keeps for the entity's geometry — a point's or a plane's.
    /// </summary>
    private static ITypeAssistant Own(ModelEntity e) => TypeAssistantServer.FindByValue(e.Geometry)
        ?? throw new InvalidOperationException($"Grasshopper 2 has no type assistant for a {e.Geometry.GetType().Name}");

    /// <summary>
    /// The pear as its inner assistant wants it: the payload unwrapped, the meta kept.
    /// </summary>
    private static IPear Held(Pear<ModelEntity> pear) => Garden.IPear(pear.Item.Geometry, pear.Meta);

    /// <inheritdoc />
    public override string DescribePrimary(Pear<ModelEntity> pear)
    {
        // An empty pear describes as an empty string, not as a kind with no geometry.
        if (pear.Item is not { } entity) return "";
        string kind = entity.Geometry switch
        {
            Point3d => SupportValues.Carries(pear.Meta ?? MetaData.Empty) ? "Support" : "Node",
            Plane when GridSeriesValues.Carries(pear.Meta) => "Grid series",
            Plane plane when GridlineValues.IsLevel(plane) => "Level",
            Plane => "Gridline",
            _ => "",
        };
        // Trim removes the leading space when the geometry matched no kind and the kind is empty.
        return (kind + " " + Own(entity).DescribePrimary(Held(pear))).Trim();
    }

    /// <inheritdoc />
    public override void Draw(Pear<ModelEntity> pear, DisplayBag bag)
    {
        // Drawing hands the inner assistant the unwrapped geometry with the pear's own meta.
        if (pear.Item is not null) Own(pear.Item).Draw(Held(pear), bag);
    }

    /// <inheritdoc />
    public override IEnumerable<GeometryBase> ToGeometry(Pear<ModelEntity> pear) =>
        pear.Item is null ? Array.Empty<GeometryBase>() : Own(pear.Item).ToGeometry(Held(pear));

    /// <inheritdoc />
    public override object Transform(ModelEntity instance, Transform matrix) =>
        instance.At(Own(instance).Transform(instance.Geometry, matrix));

    /// <inheritdoc />
    public override object Deform(ModelEntity instance, SpaceMorph morph) =>
        instance.At(Own(instance).Deform(instance.Geometry, morph));

    /// <inheritdoc />
    public override BoundingBox BoundingBox(ModelEntity instance) =>
        Own(instance).BoundingBox(instance.Geometry);

    /// <inheritdoc />
    public override BoundingBox TransformBox(ModelEntity instance, Transform transformation) =>
        Own(instance).TransformBox(instance.Geometry, transformation);

    /// <summary>
    /// What one entity holds once written to file: its geometry in plain numbers, one of the
    /// two slots filled and the other left null — <c>point</c> or <c>plane</c> — with its kind,
    /// identity and contract version beside it.
    /// </summary>
    private sealed record Stored(double[] Point, double[] Plane, string Kind, string Id, string Version);

    /// <inheritdoc />
    public override bool Write(IWriter writer, Name location, ModelEntity instance)
    {
        // Only points and planes have a stored shape, so any other geometry is refused below.
        object geometry = instance.Geometry;
        Stored stored = geometry switch
        {
            Point3d p => new Stored(new[] { p.X, p.Y, p.Z }, null, instance.Kind.ToString(),
                instance.Id, instance.Version),
            Plane p => new Stored(null, new[]
            {
                p.OriginX, p.OriginY, p.OriginZ, p.XAxis.X, p.XAxis.Y, p.XAxis.Z,
                p.YAxis.X, p.YAxis.Y, p.YAxis.Z, p.ZAxis.X, p.ZAxis.Y, p.ZAxis.Z,
            }, instance.Kind.ToString(), instance.Id, instance.Version),
            _ => null,
        };
        // A false return tells the caller nothing was written for this entity.
        if (stored is null) return false;
        // The whole entity goes to file as one JSON string, so reading it back needs only one item
        // at this location.
        writer.String(location, JsonSerializer.Serialize(stored));
        return true;
    }

    /// <inheritdoc />
    public override bool Read(IReader reader, Name location, out ModelEntity instance)
    {
        // Instance is null on every false return.
        instance = null;
        // An absent item is a plain miss and does not count as a parse error.
        if (!reader.HasItem(location)) return false;
        Stored stored;
        try
        {
            // Malformed text fails the read instead of throwing past the reader.
            stored = JsonSerializer.Deserialize<Stored>(reader.String(location));
        }
        catch (JsonException)
        {
            return false;
        }
        // A point needs exactly 3 numbers and a plane exactly 12, in the order Write lays them
        // out: origin, then the x, y and z axes. The point slot is checked first.
        object geometry = stored?.Point is double[] { Length: 3 } p
            ? new Point3d(p[0], p[1], p[2])
            : stored?.Plane is double[] { Length: 12 } q
                ? new Plane
                {
                    Origin = new Point3d(q[0], q[1], q[2]),
                    XAxis = new Vector3d(q[3], q[4], q[5]),
                    YAxis = new Vector3d(q[6], q[7], q[8]),
                    ZAxis = new Vector3d(q[9], q[10], q[11]),
                }
                : null;
        // The kind must parse and also be a defined member, because Enum.TryParse accepts numeric
        // text such as "99" outside the enum.
        if (geometry is null || !Enum.TryParse(stored.Kind, out EntityKind kind)
            || !Enum.IsDefined(kind) || stored.Id is null || stored.Version is null) return false;
        // Missing id or version rejects the whole entity rather than inventing either one.
        instance = new ModelEntity(geometry, kind, stored.Id, stored.Version);
        return true;
    }
}
