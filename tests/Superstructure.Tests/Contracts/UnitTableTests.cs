/*
 * Checks how UnitTable and SettingsSpec turn unit names into SI factors: stored names, a table
 * installed with UnitTable.Use, metric prefixes on unlisted names, and the error for an unknown
 * name. UnitTable.Use replaces a table that all tests share. The test that installs one therefore
 * restores an empty table in finally. Every class that converts units joins this one collection,
 * so none of them runs in parallel with another.
 */
using Superstructure.Contracts;

namespace Superstructure.Tests.Contracts;

/// <summary>A unit table's conversion to SI, and the rules for units it does not list.</summary>
[Collection(Collection)]
public class UnitTableTests
{
    /// <summary>Tests that convert units share this collection, as UnitTable.Use swaps a shared table.</summary>
    public const string Collection = "Unit tables";

    [Fact]
    public void Stored_units_convert_to_si()
    {
        // A foot is 0.3048 m, compared to nine decimal places.
        Assert.Equal(0.3048, UnitTable.ToSi(Quantity.Length, "ft"), 9);
        Assert.Equal(0.01, UnitTable.ToSi(Quantity.SectionLength, "cm"), 12);
        // The default settings give force in a unit worth 1000 N.
        Assert.Equal(1000, SettingsSpec.Default.ToSi(Quantity.Force));
        // Length in mm with the default force gives 1000 N per 0.001 m, a factor of 1e6.
        Assert.Equal(1e6, new SettingsSpec(Length: "mm").ToSi(Quantity.ForcePerLength), 6);
    }

    [Fact]
    public void The_apps_table_is_used_once_given()
    {
        // Each option is given in units per metre, so yards convert at 1 / 1.0936132983377078 =
        // 0.9144 m.
        var yards = new UnitQuantity(AppUnits.Length, "Length", "m", "m", [new UnitOption("m", 1), new UnitOption("yd", 1.0936132983377078)]);
        try
        {
            // Before the table is installed, "yd" is neither a stored unit nor a prefixed one, so
            // ToSi throws.
            Assert.Throws<FieldException>(() => UnitTable.ToSi(Quantity.Length, "yd"));
            UnitTable.Use([yards]);
            Assert.Equal(0.9144, UnitTable.ToSi(Quantity.Length, "yd"), 9);
            Assert.Equal(["m", "yd"], UnitTable.Names(Quantity.Length));
        }
        finally { UnitTable.Use([]); }
    }

    [Fact]
    public void An_unknown_unit_name_is_refused()
    {
        var e = Assert.Throws<FieldException>(() => UnitTable.ToSi(Quantity.Force, "furlong"));
        // The message quotes the name and gives the quantity in lower case.
        Assert.Equal("\"furlong\" is not a unit of force.", e.Message);
    }

    [Fact]
    public void A_metric_prefix_converts_a_unit_no_table_lists_and_keeps_its_case()
    {
        // The prefix M on N gives 1e6. "Mm" also gives 1e6, which shows the prefix is read by case
        // and not taken as millimetres.
        Assert.Equal(1e6, UnitTable.ToSi(Quantity.Force, "MN"));
        Assert.Equal(1e6, UnitTable.ToSi(Quantity.Length, "Mm"));
        Assert.Equal(0.001, UnitTable.ToSi(Quantity.Length, "mm"));
    }

    [Fact]
    public void Settings_from_the_app_fall_back_per_quantity()
    {
        // "furlong" is not a length unit, so only Length falls back to the default. The spaced "kN
        // m" is stored with a middle dot.
        var s = SettingsSpec.FromApp("furlong", "N", "kN m", "MPa", "mm", "mm");

        Assert.Equal(SettingsSpec.Default.Length, s.Length);
        Assert.Equal("N", s.Force);
        Assert.Equal("kN·m", s.Moment);
    }
}
