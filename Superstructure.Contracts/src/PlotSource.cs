namespace Superstructure.Contracts;

/// <summary>
/// What a static, vector-output plot of a mesh is drawn from: the mesh, its arrays, the scalar field shown, and
/// the displayed unit.
/// </summary>
public sealed record PlotSource(MeshView Mesh, MeshArraysView Arrays, ScalarField Field, ShownUnit Unit);
