using System.Runtime.CompilerServices;

namespace Superstructure.Contracts;

/// <summary>
/// The namespace a definition's plugin output carries on the wire.
/// <para>
/// A plugin output addresses its owner by an id in its namespace, and the definition only follows
/// that reference when the two are the same string. An open document carries a fresh one per
/// process, its own or one read off disk, so an output that walks into another document holds a
/// namespace its owner was not loaded with and each of them keeps the other one's outputs at
/// none, remembers the parameters and ignores the values. The headless runner shows it: an open
/// and saved through it, and the definition it reads back sums the box's own sliders rather
/// than the plugin's, while the same sums agree when the same document runs in the editor.
/// A loaded document has no namespace of its own in the contract, and carries this one
/// instead, once per document in this process.
/// </para>
/// </summary>
public static class LoadedNamespaces
{
    /// <summary>
    /// The namespace a document is loaded with and wrote. In the plugin, every document is a
    /// file read or a clipboard, and none is saved from a headless one.
    /// </summary>
    public static Guid For(object document, Guid stored, bool headless) =>
        headless
            ? (Guid)Own.GetValue(document, _ => Guid.NewGuid())!
            : stored;

    /// <summary>
    /// Keys are held weakly: a document that is collected drops its namespace, and the same live
    /// document always gets the same generated GUID.
    /// </summary>
    private static readonly ConditionalWeakTable<object, object> Own = new();
}
