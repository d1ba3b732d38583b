using System.Runtime.CompilerServices;

using Rhino;

using Superstructure.Contracts;

namespace Superstructure.Grasshopper2;

/// <summary>
/// The namespace a document's definitions and models are stored under, kept in the document itself.
/// </summary>
/// <remarks>
/// Created at first use and written into the document's custom values, so later reads return the same one.
/// </remarks>
internal static class DocumentNamespace
{
    internal const string Key = "superstructure.namespace";

    /// <summary>
    /// The namespace to read under for <paramref name="doc"/>, settled through <see cref="LoadedNamespaces"/>
    /// from the stored id and whether Rhino runs headless.
    /// </summary>
    public static Guid Of(global::Grasshopper2.Doc.Document doc)
    {
        return LoadedNamespaces.For(doc, Stored(doc), RhinoApp.IsRunningHeadless);
    }

    /// <summary>
    /// The identity stores are keyed by: the namespace, the document, and its file path when it has one.
    /// </summary>
    public static DocumentIdentity Identity(global::Grasshopper2.Doc.Document doc)
    {
        return new DocumentIdentity(
            Of(doc),
            doc,
            () => doc.File is { HasPath: true } file ? file.Path : null);
    }

    private static Guid Stored(global::Grasshopper2.Doc.Document doc)
    {
        // Locking on the document makes the read and the first write one step, so two callers
        // cannot each store a different new id.
        lock (doc)
        {
            var stored = doc.CustomValues.Get(Key, Guid.Empty);
            // Guid.Empty doubles as "never stored", since it is the default passed to the read.
            if (stored != Guid.Empty)
            {
                return stored;
            }

            // The new id is written into the document's custom values, so once that value is kept
            // with the document the same id comes back on later reads.
            stored = Guid.NewGuid();
            doc.CustomValues.Set(Key, stored);
            return stored;
        }
    }
}
