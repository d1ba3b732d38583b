using System.Text.Json.Serialization;
namespace Superstructure.Contracts;
/// The address of arriving material: what it came off and where it sits, so the slot
/// answering it is the mounting rather than a second go. <see cref="Part"/> is its
/// continuation order, 0 when whole; a key is spelled without the dot when it is.
public readonly record struct Arrival(System.Guid Source, string Path, int Index, [property: JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)] int Part = 0)
{
    /// <summary>
    /// The record key of the material arriving here: its source, path and index, the part
    /// when there is one, then the kind.
    /// </summary>
    public string Key(string kind) =>
        Part > 0 ? $"arrival:{Source:D}/{Path}/{Index}.{Part}/{kind}" : $"arrival:{Source:D}/{Path}/{Index}/{kind}";
}
