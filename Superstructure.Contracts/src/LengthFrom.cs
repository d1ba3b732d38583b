namespace Superstructure.Contracts;


/// <summary>Where the length a value is divided by came from.</summary>
public enum LengthFrom
{
    /// <summary>The unit system's length unit.</summary>
    Settings = 0,

    /// <summary>A fixed default length.</summary>
    Default,
}
