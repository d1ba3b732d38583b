// Stands in for Grasshopper 1's "Unit Z" component (Vector tab): a vector along z of a given length.
using Rhino.Geometry;

namespace Grasshopper.Kernel.Components;

public class Component_UnitZ : GH_Component
{
    public Component_UnitZ() : base("Unit Z", "Z", "Unit vector parallel to the world {z} axis.", "Vector", "Vector") { }

    public override Guid ComponentGuid => new("67c391e8-b756-4313-a14f-6faf8bc161f2");

    protected override void RegisterInputParams(GH_InputParamManager pManager) =>
        pManager.AddNumberParameter("Factor", "F", "Unit multiplication", GH_ParamAccess.item, 1.0);

    protected override void RegisterOutputParams(GH_OutputParamManager pManager) =>
        pManager.AddVectorParameter("Unit vector", "V", "World {z} vector", GH_ParamAccess.item);

    protected override void SolveInstance(IGH_DataAccess DA)
    {
        double factor = 1;
        DA.GetData(0, ref factor);
        DA.SetData(0, new Vector3d(0, 0, factor));
    }
}
