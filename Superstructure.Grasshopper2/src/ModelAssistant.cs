/*
 * Registers ModelVersion with Grasshopper under a display name; copies return the same instance,
 * and the description falls back when the item is null.
 */
using Grasshopper2.Data;
using Grasshopper2.Types.Assistant;
using Superstructure.Contracts;

namespace Superstructure.Grasshopper2;

public sealed class ModelAssistant : TypeAssistant<ModelVersion>
{
    public ModelAssistant() : base("superstructure model")
    {
    }

    public override ModelVersion Copy(ModelVersion instance) => instance;

    public override string DescribePrimary(Pear<ModelVersion> pear) =>
        pear.Item?.ToString() ?? "Superstructure Model";
}
