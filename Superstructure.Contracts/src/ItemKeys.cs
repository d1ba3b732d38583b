namespace Superstructure.Contracts;

/// <summary>
/// The one grammar for naming an object's result in the cache, and the one name a
/// component's panel retains.
/// <para>
/// The plugin stores each result under one key and retains one key, so these two only agree
/// if they use one grammar. Separate files built two, said identical and no test noticed it.
/// A non-empty given name stands for the object: a name holds no path separator or
/// namespace delimiter, so it cannot collide with an address, and an object is named by its
/// path alone so that two iterations of a cluster, which share an instance, stay distinct.
/// </para>
/// </summary>
public static class ItemKeys
{
    /// <summary>An object by where it is: as a source and as a value cached under an address.</summary>
    public static string Position(Guid component, int output, string path, int index, string kind, int part = 0)
        => part > 0
            ? $"{component:D}/{output}/{path}/{index}.{part}/{kind}"
            : $"{component:D}/{output}/{path}/{index}/{kind}";

    /// <summary>An object by name, under the first component to store it. The name is trimmed,
    /// so surrounding whitespace does not make a second key.</summary>
    public static string Named(Guid component, string kind, string name)
        => $"{component:D}/name:{name.Trim()}/{kind}";
}
