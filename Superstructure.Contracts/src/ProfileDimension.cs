namespace Superstructure.Contracts;

/// <summary>
/// One dimension of a profile shape: its field key, the name and nickname it is shown with, what it is for,
/// and whether it needs a value.
/// </summary>
public sealed record ProfileDimension(string Field,
                                      string Name,
                                      string Nickname,
                                      string Description,
                                      bool Required = true)
{
    /// <summary>The field's key, for example "width_mm".</summary>
    public string Field { get; init; } = Field;

    /// <summary>The field's name, without the unit, for example "Width" or "Flange thickness".</summary>
    public string Name { get; init; } = Name;

    /// <summary>The field's short name, the tag the component puts on it.</summary>
    public string Nickname { get; init; } = Nickname;

    /// <summary>What the field is for, in one sentence.</summary>
    public string Description { get; init; } = Description;

    /// <summary>Whether the field has to have a value more than zero.</summary>
    public bool Required { get; init; } = Required;

    /// <summary>The fixed words the field takes, in display order, or null when it takes a number.</summary>
    public IReadOnlyList<string> Choices { get; init; }
}
