using System.Reflection;
using Google.Protobuf.Reflection;

namespace Superstructure.Tests.Core;

/// <summary>The Core's protobuf layer: the first commit's classes and the generated ones make one set of
/// eleven .proto files.</summary>
public class ProtoDescriptorTests
{
    /// <summary>Every public static FileDescriptor of the Core assembly, read as ProtoDescriptors reads
    /// them at module load.</summary>
    private static List<FileDescriptor> Forced() =>
        typeof(Belnoto.Model.V1.Command).Assembly.GetTypes()
            .Select(t => t.GetProperty("Descriptor", BindingFlags.Public | BindingFlags.Static))
            .Where(p => p != null && p.PropertyType == typeof(FileDescriptor))
            .Select(p => (FileDescriptor)p!.GetValue(null)!)
            .ToList();

    [Fact]
    public void Forcing_every_descriptor_loads_the_eleven_files_with_their_imports()
    {
        var files = Forced();

        Assert.Equal(new[]
        {
            "sprstr/loopback/v1/loopback.proto", "sprstr/model/v1/archetypes.proto", "sprstr/model/v1/commands.proto",
            "sprstr/model/v1/ids.proto", "sprstr/model/v1/profile.proto", "sprstr/model/v1/results.proto",
            "sprstr/model/v1/snapshot.proto", "sprstr/model/v1/types.proto", "sprstr/storage/v1/storage.proto",
            "sprstr/sync/v1/observer.proto", "sprstr/sync/v1/sync.proto",
        }, files.Select(f => f.Name).OrderBy(n => n, StringComparer.Ordinal));
        foreach (var file in files)
        {
            // Each import is resolved, in the order the file lists it, to the very file loaded here.
            Assert.Equal(file.ToProto().Dependency, file.Dependencies.Select(d => d.Name));
            Assert.All(file.Dependencies, d => Assert.Contains(files, f => ReferenceEquals(f, d)));
        }
    }

    [Fact]
    public void Every_message_class_reads_its_own_descriptor()
    {
        // The first commit's classes name their descriptor by index (DisplayUnits [41], EnsureBranch [42],
        // the loopback SessionResponse [87], TickObject [0], ...); the message order of the .proto files
        // has to keep those indices.
        foreach (var message in Forced().SelectMany(f => f.MessageTypes))
        {
            Assert.NotNull(message.ClrType);
            var own = message.ClrType.GetProperty("Descriptor", BindingFlags.Public | BindingFlags.Static)!.GetValue(null);
            Assert.Same(message, own);
        }
    }
}
