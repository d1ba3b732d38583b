using Grasshopper2.Data.Meta;
using Superstructure.Contracts;

namespace Superstructure.Grasshopper2;

/// <summary>A node's name, carried in its meta data as <c>Structural.NodeName</c>.</summary>
internal static class NodeValues
{
    /// <summary>The node's trimmed name, or null when it has none.</summary>
    public static string? Name(MetaData? meta) =>
        meta is not null && MemberValues.Carried<string>(meta, StructuralNames.NodeName, "a text", null, out var name)
        && !string.IsNullOrWhiteSpace(name) ? name.Trim() : null;

    /// <summary>What the component should emit: the name, or an absent one when there is none.</summary>
    public static MetaData Write(MetaData meta, NodeSpec node) =>
        string.IsNullOrWhiteSpace(node.Name)
            ? (meta.ContainsName(StructuralNames.NodeName) ? meta.Remove(StructuralNames.NodeName) : meta)
            : meta.Merge(MetaData.Empty.Add(StructuralNames.NodeName, node.Name.Trim()), MergeBehaviour.Override);
}
