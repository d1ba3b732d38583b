/*
 * Checks conversion between Rhino document units and the model's metres, and the remark made when
 * the document unit differs from the definition's length setting. MetresPerUnit gives the factor:
 * ToMetres multiplies by it, and ToPoint, ToVector and ToAffine's move carry it through.
 */
using Rhino;
using Rhino.Geometry;
using Superstructure.Contracts;

namespace Superstructure.Rhino.Tests;

public class UnitTests
{
    [Fact]
    public void PointsGoToMetresAndBackInTheDocumentsUnit()
    {
        // 0.001 m per millimetre: 1500 × 0.001 = 1.5 m going in, and 1 m ÷ 0.001 = 1000 mm coming
        // back.
        var mm = RhinoGeometry.MetresPerUnit(UnitSystem.Millimeters);
        var metres = new Point3d(1500, -250, 3000).ToMetres(mm);
        Assert.Equal(new Vec3d(1.5, -0.25, 3), metres);
        Assert.Equal(new Point3d(1500, -250, 3000), metres.ToPoint(mm));
        Assert.Equal(new Vector3d(0, 0, 1000), new Vec3d(0, 0, 1).ToVector(mm));
    }

    [Fact]
    public void TheDocumentUnitIsRemarkedOnlyWhereItDiffersFromTheDefinitions()
    {
        var settings = new SettingsSpec(Length: "m");
        // ActiveDoc is process-wide, so the test keeps the original and restores it in finally.
        var active = RhinoDoc.ActiveDoc;
        try
        {
            RhinoDoc.ActiveDoc = new RhinoDoc { ModelUnitSystem = UnitSystem.Meters };
            Assert.Null(RhinoGeometry.DocumentUnitRemark(settings));
            RhinoDoc.ActiveDoc.ModelUnitSystem = UnitSystem.Millimeters;
            Assert.Contains("the Rhino document is in mm", RhinoGeometry.DocumentUnitRemark(settings));
            // With no active document the remark says the model is in no unit.
            RhinoDoc.ActiveDoc = null;
            Assert.Contains("in no unit", RhinoGeometry.DocumentUnitRemark(settings));
        }
        finally
        {
            RhinoDoc.ActiveDoc = active;
        }
    }

    [Fact]
    public void ARhinoTransformReadsAsAnAffineWithItsMoveInMetres()
    {
        // At 0.001 m per unit, a 100-unit translation reads as T.X = 0.1 m.
        var affine = Transform.Translation(new Vector3d(100, 0, 0)).ToAffine(0.001);
        Assert.Equal(0.1, affine.T.X, 12);
    }
}
