namespace Superstructure.Contracts;

/// <summary>The shear flexibility of a beam element</summary>
/// <param name="LocalZ">The shear deformations within the Y-Z plane require a vector V which is not parallel to the beam. 
/// The vector V and the beam axis then span the Y-Z plane.</param>
/// <param name="PhiY">The shear flexibility parameter for bending in the local X-Z plane.</param>
/// <param name="PhiZ">The shear flexibility parameter for bending in the local X-Y plane.</param>
public readonly record struct ShearFlexibility(Vec3d LocalZ, double PhiY, double PhiZ);
