/*
 * Lists section roles; zero is Beam, so default means Beam.
 */
namespace Superstructure.Contracts;


/// <summary>A section's role.</summary>
public enum SectionCategory
{
    Beam = 0,
    Column,
    Brace,
    Slab,
    Wall,
    Plate,
    Unspecified,
}
