using Google.Protobuf.Reflection;

namespace Superstructure.Core;

/// <summary>
/// Builds every proto file's descriptor up front.
/// </summary>
internal static class ProtoDescriptors
{
    /// <summary>
    /// Static member initializers run in declaration order, so a message that
    /// nests another can build before that message's file does - which the
    /// runtime then reports as "circular imports". Building every descriptor
    /// at startup takes the dependency order out of it, and a missing build
    /// is the same failure now at process load rather than on first touch.
    /// </summary>
    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void BuildAll()
    {
        // Any public static Descriptor property of type FileDescriptor is read once to force its
        // build; message-level descriptors of other types are skipped.
        foreach (var t in typeof(ProtoDescriptors).Assembly.GetTypes())
        {
            var p = t.GetProperty("Descriptor",
                System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static);
            if (p != null && p.PropertyType == typeof(FileDescriptor))
                p.GetValue(null);
        }
    }
}
