/*
 * Builds an elastic-foundation support from a surface member and a stiffness value. Each solve
 * reads the document's settings, renames the stiffness input to match them, turns away line
 * members, and converts the first input to a surface member. It then makes the support and outputs
 * it. A FieldException thrown inside the try block becomes an error on the component.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Superstructure.Contracts;
using System.Drawing;
using GH = Superstructure.Contracts.SettingsSpec;

namespace Superstructure.Grasshopper.Components;

/// <summary>Create an elastic foundation: a surface member and a modulus of subgrade reaction.</summary>
/// <inheritdoc />
public sealed class ElasticFoundationComponent : GH_Component {
    /// <inheritdoc />
    public ElasticFoundationComponent() : base(
        "Elastic foundation", "Foundation",
        "Create an elastic foundation: a bed of vertical springs under a surface member, " +
        "for a raft or a slab on ground.",
        "Superstructure", Ribbon.Group("Members")) { }

    /// <inheritdoc />
    public override System.Guid ComponentGuid => new System.Guid("7262d546-5f70-4307-837b-75566c27374e");
    /// <inheritdoc />
    protected override System.Drawing.Bitmap Icon => Icons.Get("elastic_foundation");
    /// <inheritdoc />
    public override GH_Exposure Exposure => GH_Exposure.primary | GH_Exposure.obscure;

    /// <inheritdoc />
    protected override void RegisterInputParams(GH_InputParamManager p) {
        p.AddGenericParameter("Surface member", Nicknames.Of("Surface member"), "Surface member to support.", GH_ParamAccess.item);
        p.AddNumberParameter(ElasticFoundation.InputName(GH.Default), "k_s", "Modulus of subgrade reaction k_s. 0 is no foundation.", GH_ParamAccess.item);
    }

    /// <inheritdoc />
    protected override void RegisterOutputParams(GH_OutputParamManager p) =>
        p.AddParameter(new SupportParam(), "Support", "Sp", "Elastic foundation.", GH_ParamAccess.item);

    /// <inheritdoc />
    protected override void SolveInstance(IGH_DataAccess da) {
        GH settings = DefinitionSettings.Of(OnPingDocument());
        string kind = ElasticFoundation.InputName(settings);
        // The input is renamed before any data is read, so its label follows the settings even
        // when the solve returns early.
        ParamNames.Rename(Params.Input[1], kind);

        IGH_Goo? goo = null;
        if (!da.GetData(0, ref goo) || goo is null) return;
        // Line members are checked first, so they get this specific warning instead of the generic
        // error below.
        if (Casts.Spec<MemberSpec>(goo) is not null) {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "An elastic foundation goes under a surface member, not a line member.");
            return;
        }
        // A ready SurfaceSpec is used as is; any other goo goes through the converter, whose
        // second output is discarded.
        SurfaceSpec? member = Casts.Spec<SurfaceSpec>(goo) ?? Casts.ToSurfaceMember(goo, out _);
        if (member is null) {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Surface member: a " + goo.TypeName + " is not a surface member.");
            return;
        }

        double stiffness = 0;
        // With no stiffness, the solve ends and nothing is output.
        if (!da.GetData(1, ref stiffness)) return;

        try {
            string key = ComponentKeys.For(this, da, 0, "foundation", null);
            da.SetData(0, new SupportGoo(ElasticFoundation.Make(key, member, stiffness, settings)));
        } catch (FieldException ex) {
            // The exception's message is shown with a "Spring stiffness" prefix, and no support is
            // output.
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Spring stiffness: " + ex.Message);
        }
    }
}
