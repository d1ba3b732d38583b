/*
 * Checks that Binding.DeriveHex gives a stable 32-character hex id that changes with either the
 * namespace or the key, and that it returns an already derived EntityKey unchanged. It also checks
 * that a material table's Solve keys a record by its name when it has one and otherwise by the
 * position key passed in. The class joins the unit-table collection, so xUnit never runs it
 * alongside the tests that swap the shared unit table.
 */
using Superstructure.Contracts;

namespace Superstructure.Tests.Contracts;

/// <summary>Key derivation: the 16-byte id from a namespace and a key, and the key a table gives a record.</summary>
[Collection(UnitTableTests.Collection)]
public class KeyTests
{
    /// <summary>
    /// A fixed namespace, so repeated calls with the same key derive the same id; Guid.NewGuid() is
    /// then used to show that the namespace matters.
    /// </summary>
    private static readonly Guid Ns = Guid.Parse("0b6f6d4e-9a55-4c52-8d55-6f1d0c3a9e21");

    [Fact]
    public void Derive_gives_a_prefixed_id_that_depends_on_namespace_and_key()
    {
        var id = Binding.DeriveHex(Ns, "beam 1");

        // The pattern asks for 32 lower-case hex characters, which is 16 bytes, with the first
        // byte 0x47.
        Assert.Matches("^47[0-9a-f]{30}$", id);
        Assert.Equal(id, Binding.DeriveHex(Ns, "beam 1"));
        Assert.NotEqual(id, Binding.DeriveHex(Ns, "beam 2"));
        Assert.NotEqual(id, Binding.DeriveHex(Guid.NewGuid(), "beam 1"));
    }

    [Fact]
    public void Derive_passes_an_entity_key_through()
    {
        var id = Binding.DeriveHex(Ns, "beam 1");

        // Wrapping the derived id in EntityKey.Of makes DeriveHex return it as it is, even under a
        // different namespace.
        Assert.Equal(id, Binding.DeriveHex(Guid.NewGuid(), EntityKey.Of(id)));
    }

    [Fact]
    public void A_labelled_record_is_keyed_by_its_label_and_rekeyed_when_it_changes()
    {
        var component = Guid.NewGuid();
        // Builds the field row that Solve takes, with the name first and five empty fields after
        // it.
        object?[] Named(string? name) => [name, null, null, null, null, null];

        var made = MaterialObject.Table.Solve(null, Named("Glulam"), null, "position-key", component).Value!;
        // With no name and an existing record, Solve keeps that record's key rather than taking
        // the new position key "other".
        var kept = MaterialObject.Table.Solve(made, Named(null), null, "other", component).Value!;
        var renamed = MaterialObject.Table.Solve(made, Named("Oak"), null, "other", component).Value!;
        // With no name and no earlier record, the key falls back to the position key passed in.
        var unnamed = MaterialObject.Table.Solve(null, Named(null), null, "position-key", component).Value!;

        Assert.Equal(ItemKeys.Named(component, "material", "Glulam"), made.Key);
        Assert.Equal(made.Key, kept.Key);
        Assert.Equal(ItemKeys.Named(component, "material", "Oak"), renamed.Key);
        Assert.Equal("position-key", unnamed.Key);
    }
}
