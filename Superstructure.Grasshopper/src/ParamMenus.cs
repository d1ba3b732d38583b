using System.Windows.Forms;

namespace Superstructure.Grasshopper;

/// <summary>Right-click menu entries shared by the parameters, which have nothing to pick from the viewport.</summary>
internal static class ParamMenus
{
    /// <summary>
    /// A new disabled item per call, since a menu item cannot belong to two menus at once.
    /// </summary>
    public static ToolStripMenuItem NothingToPick() => new("Made by a component, or cast from geometry")
    {
        Enabled = false
    };
}
