using System.Runtime.CompilerServices;
using Grasshopper2.Data;
using Grasshopper2.Data.Meta;
using Grasshopper2.Display;
using Grasshopper2.Types.Assistant;
using Rhino.Geometry;
using GeometryBase = Rhino.Geometry.GeometryBase;
using Superstructure.Contracts;
using Superstructure.Rhino;

namespace Superstructure.Grasshopper2;

/// <summary>
/// The type assistant for deformed surface members: draws their mesh, and hands out their
/// exact surface, or else their mesh, as geometry.
/// </summary>
public sealed class DeformedSurfaceAssistant : TypeAssistant<DeformedSurface>
{
    public DeformedSurfaceAssistant() : base("deformed surface member")
    {
        ValueNames.Name(typeof(DeformedSurface), "deformed surface member");
    }

    /// <summary>
    /// The member's preview mesh, built once and kept.
    /// </summary>
    public static Mesh MeshOf(DeformedSurface s)
    {
        // ConditionalWeakTable ties the kept mesh to the member's lifetime, and the lock stops two
        // threads from building it at once.
        var built = Kept.GetOrCreateValue(s);
        lock (built)
            return built.Mesh ??= s.PreviewMesh();
    }

    /// <summary>
    /// The member's exact surface, tried once and kept, whether it came out or not. Waits
    /// up to ten seconds for its version's rows; if they are not ready by then, returns null
    /// without trying.
    /// </summary>
    public static Brep BrepOf(DeformedSurface s)
    {
        var built = Kept.GetOrCreateValue(s);
        lock (built.BrepGate)
        {
            // A null brep from an earlier try is returned as it stands; it is not built again.
            if (built.BrepTried)
                return built.Brep;
            var until = DateTime.UtcNow + TimeSpan.FromSeconds(10);
            // The flag is set only after the wait succeeds, so a timeout leaves a later call free
            // to try again.
            if (!Waiting.For(
                s.Version.Rows.Ready,
                () => DateTime.UtcNow > until))
                return null;
            built.BrepTried = true;
            return built.Brep = s.ExactSurface();
        }
    }

    /// <summary>
    /// Copies share the instance, so the kept mesh and brep serve every copy.
    /// </summary>
    public override DeformedSurface Copy(DeformedSurface instance) => instance;

    public override string DescribePrimary(Pear<DeformedSurface> pear) => pear.Item?.ToString() ?? "Deformed surface member";

    public override void Draw(Pear<DeformedSurface> pear, DisplayBag bag)
    {
        var s = pear.Item;
        if (s is null)
            return;
        // The cached mesh is handed to the bag as it is, not duplicated, so whatever draws it must
        // not change it.
        bag.AddMesh(Pear<Mesh>.Create(MeshOf(s), pear.Meta));
    }

    public override BoundingBox BoundingBox(DeformedSurface instance) => MeshOf(instance).GetBoundingBox(false);

    public override BoundingBox TransformBox(DeformedSurface instance, Transform transformation) =>
        MeshOf(instance).GetBoundingBox(transformation);

    public override IEnumerable<GeometryBase> ToGeometry(Pear<DeformedSurface> pear)
    {
        var s = pear.Item;
        if (s is null)
            return Array.Empty<GeometryBase>();
        var brep = BrepOf(s);
        // Where no exact surface comes out, the preview mesh stands in, so a non-null member
        // always yields one item.
        return brep is null
            ? new GeometryBase[] { MeshOf(s).DuplicateMesh() }
            : new GeometryBase[] { brep.DuplicateBrep() };
    }

    public override object Transform(DeformedSurface instance, Transform matrix)
    {
        // A duplicate is transformed because the kept mesh is shared; a transformed result comes
        // back as a plain mesh, not as a deformed member.
        var mesh = MeshOf(instance).DuplicateMesh();
        mesh.Transform(matrix);
        return mesh;
    }

    public override object Deform(DeformedSurface instance, SpaceMorph morph)
    {
        var mesh = MeshOf(instance).DuplicateMesh();
        morph.Morph(mesh);
        return mesh;
    }

    private static readonly ConditionalWeakTable<DeformedSurface, Built> Kept = new();

    private sealed class Built
    {
        public Mesh Mesh;
        public Brep Brep;
        public bool BrepTried;
        public readonly object BrepGate = new();
    }
}
