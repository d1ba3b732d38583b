namespace Superstructure.Contracts;


/// <summary>A support's label: true 3D text, or a flat dot.</summary>
public enum TextStyle
{
    /// <summary>
    /// Text3d is zero, so the default label style is 3D text.
    /// </summary>
    Text3d = 0,
    Dot,
}
