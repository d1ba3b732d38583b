namespace Superstructure.Contracts;

/// <summary>The fields for a member's releases at its start and at its end.</summary>
public static class ReleaseFields
{
    /// <summary>The names and nicknames of the release fields at the start and at the end.</summary>
    public const string Start = "Release Start",
        End = "Release End",
        StartNickname = "ReS",
        EndNickname = "ReE";

    /// <summary>The field for releases at one end.</summary>
    public static PassField<T> Of<T>(string name, string nickname, string whose,
        System.Func<T, Releases> get, System.Func<T, Releases, T> set) where T : class => new(name, nickname,
        $"Releases at {whose}, from Restraint/release: true where the end carries nothing across, in the member's local axes. " +
        $"Or a name: {string.Join(", ", Releases.Names)}. Default: Fixed", FieldKind.Object,
        x => RestraintRelease.Of(get(x)),
        (x, v) => set(x, Releases.Given(v)));
}
