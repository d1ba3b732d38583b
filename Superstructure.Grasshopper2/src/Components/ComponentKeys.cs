using Grasshopper2.Components;
using Superstructure.Contracts;

namespace Superstructure.Grasshopper2.Components;

/// <summary>
/// Keys for the items a component makes, from where its first output lands.
/// </summary>
internal static class ComponentKeys
{
  public static string For(IDataAccess access, Guid component, string kind)
  {
    // Twig and item index of output 0, so every item gets its own key and a rerun of the same item
    // keeps it.
    var at = access.CoverageOut(0);
    // The twig index is wrapped in braces, giving a path text such as "{0;1}" inside the key.
    return ItemKeys.Position(component, 0, $"{{{at.TwigIndex}}}", at.ItemIndex, kind, 0);
  }
}
