using Grasshopper.Kernel;
using Grasshopper.Kernel.Undo;

namespace Superstructure.Grasshopper;

/// <summary>One of the plugin's inputs that are a list to be written in,
/// and in addition a value list to be chosen from.</summary>
interface IListInput : IGH_Param
{
    /// <summary>Whether the document holds a value list for this input.</summary>
    bool Restored { get; }

    /// <summary>Whether this instance has offered a value list this session.</summary>
    bool Offered { get; set; }

    /// <summary>Whether the input wants a list.</summary>
    bool WantsList { get; }

    /// <summary>Adds a value list for the input to the document, recorded
    /// in the given undo record.</summary>
    void AddValueList(GH_Document doc, GH_UndoRecord record);
}
