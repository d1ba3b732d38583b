/*
 * Reads eight surface result arrays for one case or envelope and writes each as a data tree, plus
 * a tree of mesh node points. All eight keys go out in one comma-joined request. After waiting and
 * picking the case, each quantity's field is read and split into one branch per surface member,
 * under the component's target path with the surface index appended. A quantity that cannot be
 * read posts a message, then either stops the solve or is skipped. The points come from the mesh
 * of the last field read, so their branches line up with the value branches.
 */
using System;
using System.Drawing;
using System.Linq;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Superstructure.Contracts;
using Superstructure.Rhino;

namespace Superstructure.Grasshopper.Components;

// The internal forces at the mesh nodes of the surface members, one branch per surface member;
// points ride along to locate the values.
public sealed class SurfaceForcesComponent : AskingComponent
{
    /// <summary>
    /// This order fixes the output indices: output i carries Shown[i], and the points come right
    /// after, at index 8.
    /// </summary>
    private static readonly SurfaceQuantity[] Shown =
    [
        SurfaceQuantity.Nxx, SurfaceQuantity.Nyy, SurfaceQuantity.Nxy,
        SurfaceQuantity.Qx, SurfaceQuantity.Qy,
        SurfaceQuantity.Mxx, SurfaceQuantity.Myy, SurfaceQuantity.Mxy,
    ];

    public SurfaceForcesComponent() : base(
        "Surface forces",
        "Surface forces",
        "Get the internal forces at the mesh nodes of the surface members.",
        "Superstructure",
        Ribbon.Group("Results"))
    { }

    public override Guid ComponentGuid => new Guid("7d1c5e92-4b6a-4f08-a3d7-e52f9c80b146");

    protected override System.Drawing.Bitmap Icon => Superstructure.Grasshopper.Icons.Get("surface_forces");

    public override GH_Exposure Exposure => GH_Exposure.quinary;

    protected override void RegisterInputParams(GH_Component.GH_InputParamManager p)
    {
        p.AddParameter(ModelParam.Named("Model to read."));
        p.AddParameter(ResultsInput.CaseParam(ResultKind.Uls));
        ResultsInput.AddMembers(this, "Surface members", "surface members");
    }

    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager p)
    {
        foreach (var quantity in Shown)
        {
            var info = ResultQuantities.Surfaces[quantity];
            // Family "n" is a membrane force, "q" a shear force, and anything else a moment.
            var kind = info.Family == "n" ? "Membrane force" : info.Family == "q" ? "Shear force" : "Moment";
            p.AddNumberParameter(
                ResultsInput.WithUnit(info.Name, ResultUnits.Default.For(info.Key, "")), info.Name,
                $"{kind} {info.Name} at each mesh node, a branch per surface member.",
                GH_ParamAccess.tree);
        }

        p.AddPointParameter("Points", "Pt",
            "Mesh nodes the values are at, in the same order.", GH_ParamAccess.tree);
    }

    protected override void SolveInstance(IGH_DataAccess da)
    {
        var handle = ResultsInput.Handle(this, da, 0);
        if (handle == null)
        {
            return;
        }

        var ids = ResultsInput.MemberIds(this, da, 2, handle);
        var keys = string.Join(",", Shown.Select(q => ResultQuantities.Surfaces[q].Key));
        var view = AskAndWait(handle, da, 1, shown => Want(handle, ResultWant.SurfaceArrays, keys, ids, shown));
        if (view == null)
        {
            return;
        }

        if (view.Tick.Length == 0)
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Blank, "No results yet.");
            return;
        }

        var chosen = ResultsInput.Select(this, da, 1, view);
        if (chosen == null)
        {
            return;
        }

        ResultsInput.Show(this, chosen, ResultKind.Uls);
        // This only catches a mesh that is present and empty; a null mesh passes on to the
        // per-quantity reads.
        if (view.Mesh is { Surfaces.Count: 0 })
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "The model has no surface members.");
            return;
        }

        var arraysKey = ResultsInput.ArraysKey(chosen);
        var metres = RhinoGeometry.ActiveMetresPerUnit();
        // Branch paths start from the first input's target path, and each surface member adds its
        // index g as the last element.
        var branches = da.ParameterTargetPath(0);
        // Holds the mesh of the last field read; it stays null if no quantity could be read.
        MeshView? mesh = null;
        for (var i = 0; i < Shown.Length; i++)
        {
            var info = ResultQuantities.Surfaces[Shown[i]];
            var source = SurfaceFields.Read(view, arraysKey, info.Key, ResultUnits.Default, out var missing);
            if (source == null)
            {
                AddRuntimeMessage(missing.Warning ? GH_RuntimeMessageLevel.Warning : GH_RuntimeMessageLevel.Blank, missing.Why);
                // If the mesh or the arrays for this case are missing altogether, no other
                // quantity can succeed either; otherwise only this quantity is lacking, and the
                // rest go on.
                if (view.Mesh == null || !view.Arrays.ContainsKey(arraysKey))
                {
                    return;
                }
                continue;
            }

            mesh = source.Mesh;
            var grid = new GH_Structure<GH_Number>();
            for (var g = 0; g < mesh.Surfaces.Count; g++)
            {
                // Branch g gets surface g's values taken from the shared field, converted to the
                // display unit.
                grid.AppendRange(
                    ResultUnits.Show(MeshBlocks.Values(mesh.Surfaces[g], source.Field.Values), source.Unit).Select(v => new GH_Number(v)),
                    branches.AppendElement(g));
            }
            da.SetDataTree(i, grid);
        }

        // If no quantity was read, there is no mesh to give points from.
        if (mesh == null)
        {
            return;
        }

        if (mesh.Surfaces.Count == 0)
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "The model has no surface members.");
            return;
        }

        var points = new GH_Structure<GH_Point>();
        for (var g = 0; g < mesh.Surfaces.Count; g++)
        {
            // Positions come back as a flat x, y, z array, so every three numbers make one point;
            // six numbers give two points, and the j + 2 test drops a trailing incomplete triple.
            var positions = MeshBlocks.Positions(mesh, mesh.Surfaces[g], metres, null, 1);
            var branch = branches.AppendElement(g);
            for (var j = 0; j + 2 < positions.Length; j += 3)
            {
                points.Append(
                    new GH_Point(new Point3d(positions[j], positions[j + 1], positions[j + 2])),
                    branch);
            }
        }

        // The points go to the output right after the eight quantity outputs.
        da.SetDataTree(Shown.Length, points);
    }
}
