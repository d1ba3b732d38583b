/*
 * Checks the pass-through table that turns a component's input values into a spec and back.
 * MaterialObject.Table takes six values in field order. It scales E from the user's units to
 * pascals on the record and back out again. A field out of range gets a warning and keeps its
 * default, and a wrong value count throws. Other tests cover the error an incomplete point load
 * returns and the field-order rule the constructor enforces.
 */
using Superstructure.Contracts;

namespace Superstructure.Tests.Contracts;

/// <summary>A component table's pass-through solve: values in the user's units in, SI on the record,
/// the user's units back out; and the rules a solve keeps.</summary>
[Collection(UnitTableTests.Collection)]
public class ComponentTableTests
{
    /// <summary>
    /// Six slots in field order: name, type, E, ν, density, and a sixth always passed as null here.
    /// </summary>
    private static object?[] Material(object? name, object? type, object? e, object? nu, object? density)
        => [name, type, e, nu, density, null];

    [Fact]
    public void Material_solve_scales_stress_to_pascals_and_back()
    {
        // With the default settings E comes in as 210000 and is stored as 210000 × 1e6 = 2.1e11
        // Pa, and output slot 2 gives 210000 back.
        var result = MaterialObject.Table.Solve(null, Material("S275 bespoke", "Steel", 210000.0, 0.3, 7850.0), SettingsSpec.Default);

        Assert.Null(result.Error);
        Assert.Equal(MaterialKind.Steel, result.Value!.Kind);
        Assert.Equal(2.1e11, result.Value.Properties.EPa, 1);
        Assert.Equal(210000.0, (double)result.Outputs[2]!, 6);
    }

    [Fact]
    public void A_field_out_of_range_warns_and_keeps_the_value_it_had()
    {
        // No settings are passed and every field but ν is null. ν = 0.6 is above 0.5, so it warns
        // and keeps the default ν.
        var result = MaterialObject.Table.Solve(null, Material(null, null, null, 0.6, null));

        Assert.Null(result.Error);
        Assert.Equal("ν: ν = 0.6 is outside -1 to 0.5.", Assert.Single(result.Warnings));
        Assert.Equal(MaterialPropertiesObject.Default.Nu, result.Value!.Properties.Nu);
    }

    [Fact]
    public void A_value_count_that_does_not_match_the_fields_is_refused()
    {
        // One value for a six-field table throws instead of returning an error.
        Assert.Throws<ArgumentException>(() => MaterialObject.Table.Solve(null, [1.0]));
    }

    [Fact]
    public void An_incomplete_record_gives_an_error_and_no_value()
    {
        // With every field null, the solve returns no value and an error naming the missing point,
        // and Fault stays false.
        var result = PointLoadObject.Table.Solve(null, new object?[PointLoadObject.Table.Fields.Count]);

        Assert.Null(result.Value);
        Assert.Equal("A point load needs a Point or node.", result.Error);
        Assert.False(result.Fault);
    }

    [Fact]
    public void An_input_after_an_output_only_field_is_refused()
    {
        var output = new PassField<MaterialSpec>("Grade", "Gr", "", FieldKind.Text, m => m.Grade, (m, _) => m) { OutputOnly = true };
        var input = new PassField<MaterialSpec>("Name", "N", "", FieldKind.Text, m => m.Name, (m, _) => m);

        // An input field placed after an output-only field makes the constructor throw.
        Assert.Throws<ArgumentException>(() => new PassThrough<MaterialSpec>("T", "T", "", () => new MaterialSpec("", MaterialKind.Steel, ""), output, input));
    }
}
