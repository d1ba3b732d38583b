/*
 * Lists material kinds; zero is Steel, so default means Steel.
 */
namespace Superstructure.Contracts;


/// <summary>A material's kind.</summary>
public enum MaterialKind
{
    Steel = 0,
    Concrete,
    Timber,
    Masonry,
    Unspecified,
}
