namespace Superstructure.Contracts;


/// <summary>What a tag shows. Values are fixed.</summary>
public enum TagShow
{
    /// <summary>
    /// Values are fixed, so add new members after Value, never between existing ones.
    /// </summary>
    Label = 0,
    Mark,
    Section,
    Material,
    Type,
    Id,
    Value,
}
