namespace Superstructure.Contracts;

/// <summary>What a model is filtered by; an empty list asks nothing of that input.</summary>
public sealed record FilterCriteria
{
    /// <summary>The kinds asked for; nothing when no kind was named.</summary>
    public IReadOnlyList<FilterKind> Kinds { get; init; } = [];

    /// <summary>The sections chosen.</summary>
    public IReadOnlyList<object?> Sections { get; init; } = [];

    /// <summary>The materials chosen.</summary>
    public IReadOnlyList<object?> Materials { get; init; } = [];

    /// <summary>The element types picked.</summary>
    public IReadOnlyList<ElementType> Types { get; init; } = [];

    /// <summary>The levels picked.</summary>
    public IReadOnlyList<object?> Levels { get; init; } = [];

    /// <summary>The load cases asked for.</summary>
    public IReadOnlyList<object?> Cases { get; init; } = [];
}
