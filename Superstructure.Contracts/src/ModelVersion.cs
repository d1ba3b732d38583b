namespace Superstructure.Contracts;

/// <summary>A model at one tick of a branch, after its parent or as a fork
/// off it.</summary>
public sealed class ModelVersion
{
    public ModelVersion(ISession session, string branch, string tick, ModelVersion? parent,
        Guid component, string path, bool fork, IVersionRows rows)
    {
        Session = session;
        Branch = branch;
        Tick = tick;
        Parent = parent;
        Component = component;
        Path = path;
        Fork = fork;
        Rows = rows;
    }

    /// <summary>The session this version belongs to.</summary>
    public ISession Session { get; }
    public string Branch { get; }
    public string Tick { get; }
    public ModelVersion? Parent { get; }
    public Guid Component { get; }
    public string Path { get; }
    public bool Fork { get; }
    public IVersionRows Rows { get; }
    /// <summary>This version's unit in metres, where it is known.</summary>
    public double? MetresPerUnit { get; init; }
    /// <summary>What opening this version should give, where it is set.</summary>
    public ModelTarget? Opened { get; init; }
    /// <summary>The settings of this version; the default where none were read.</summary>
    public SettingsSpec Settings { get; init; } = SettingsSpec.Default;
    /// <summary>The members to draw for this version. Empty where not asked.</summary>
    public IReadOnlyList<DrawnMember> Lines { get; init; } = Array.Empty<DrawnMember>();

    /// <summary>Whether <paramref name="other"/> is the same branch at the same tick.</summary>
    public bool SameAs(ModelVersion? other)
        => other is not null && other.Branch == Branch && other.Tick == Tick;

    /// <summary>The branch, the first eight characters of the tick, and where
    /// the version sits.</summary>
    public override string ToString()
    {
        // A tick shorter than eight characters is shown whole.
        var head = Tick.Length >= 8 ? Tick[..8] : Tick;
        // A version with no parent sits on the base. With a parent, Fork chooses between a branch
        // off it and following it.
        var onto = Parent is null ? "on the base"
            : Fork ? "a branch off " + Parent.Branch : "after " + Parent.Branch;
        return $"Model {Branch} at {head}, {onto}";
    }
}

/// <summary>One member to draw, as its pieces.</summary>
public sealed record DrawnMember(
    string Key,
    IReadOnlyList<DrawnPiece> Pieces);

/// <summary>One piece of a <see cref="DrawnMember"/>'s line, from start to end.</summary>
public readonly record struct DrawnPiece(string AppId, double Start, double End);

/// <summary>Where a version's stored rows are read from.</summary>
public interface IVersionRows
{
    /// <summary>The element and node rows.</summary>
    VersionElements Elements { get; }

    /// <summary>The rows of one owner, or null where it has none.</summary>
    GeneratedView? Generated(string ownerHex);

    /// <summary>Completes when the rows can be read; already complete by default.</summary>
    Task Ready => Task.CompletedTask;
}
