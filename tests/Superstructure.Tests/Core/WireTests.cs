/*
 * Checks Wire's conversions between the plugin's metre-based values and the model's wire form:
 * vectors to whole millimetres and back, the subgrade stiffness k_s, and each enum mapped out and
 * back. Wire values with no counterpart read back as fixed defaults.
 */
using Belnoto.Model.V1;
using Superstructure.Contracts;
using Superstructure.Core;
using LoadCaseKind = Superstructure.Contracts.LoadCaseKind;

namespace Superstructure.Tests.Core;

public class WireTests
{
    [Fact]
    public void Units_go_to_the_models_millimetres_and_back()
    {
        // 1.2344 m is 1234.4 mm and rounds to 1234; -0.0005 m is -0.5 mm and rounds to 0.
        var mm = Wire.Mm(new Vec3d(1.2344, -0.0005, 12));
        // Each vertex rounds to the nearest millimetre; a half rounds to even.
        Assert.Equal((1234, 0, 12000), (mm.X, mm.Y, mm.Z));
        // Coming back gives 1.234, since the 0.4 mm dropped on the way out is lost.
        Assert.Equal(new Vec3d(1.234, 0, 12), Wire.M(mm));
        // k_s per cubic metre goes out per cubic millimetre.
        Assert.Equal(5e-3, Wire.KsToWire(5e6), 15);
        // 5e6 times 1e-9 is 5e-3, and the round trip returns 5e6 to six places.
        Assert.Equal(5e6, Wire.KsFromWire(Wire.KsToWire(5e6)), 6);
    }

    [Fact]
    public void Names_map_both_ways()
    {
        // Each enum value has to map out and back to itself, so a value added on one side without
        // the other fails here.
        foreach (var k in Enum.GetValues<MemberKind>())
            Assert.Equal(k, Wire.MemberKindOf(Wire.MemberType(k)));
        foreach (var k in Enum.GetValues<LoadCaseKind>())
            Assert.Equal(k, Wire.CaseKindOf(Wire.CaseKind(k)));
        foreach (var k in Enum.GetValues<GridAxisKind>())
            Assert.Equal(k, Wire.GridAxisKindOf(Wire.GridAxisOf(k)));
        foreach (var k in Enum.GetValues<StabilityChoice>())
            Assert.Equal(k, Wire.StabilityOf(Wire.Stability(k)));
    }

    [Fact]
    public void Unknown_wire_names_read_as_the_documented_fallbacks()
    {
        // An unspecified member type reads as a beam, and an unspecified case kind reads as
        // permanent.
        Assert.Equal(MemberKind.Beam, Wire.MemberKindOf(LineMemberType.Unspecified));
        Assert.Equal(LoadCaseKind.Permanent, Wire.CaseKindOf(Belnoto.Model.V1.LoadCaseKind.Unspecified));
        Assert.Equal(GridAxisKind.Level, Wire.GridAxisKindOf(GridAxis.Z));
        // 999 is no defined category and reads as None.
        Assert.Equal(Superstructure.Contracts.ImposedCategory.None, Wire.ImposedOf((Belnoto.Model.V1.ImposedCategory)999));
    }
}
