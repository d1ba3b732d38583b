// Stands in for the enumerations of the Grasshopper 1 SDK (Grasshopper.Kernel) that the plug-in names.
namespace Grasshopper.Kernel;

[Flags]
public enum GH_Exposure
{
    hidden = -1,
    primary = 2,
    secondary = 4,
    tertiary = 8,
    quarternary = 16,
    quinary = 32,
    senary = 64,
    obscure = 65536,
}

public enum GH_ParamAccess { item = 0, list = 1, tree = 2 }

public enum GH_RuntimeMessageLevel { Blank, Remark, Warning, Error }

public enum GH_GetterResult { success, cancel }

public enum GH_DocumentContext { None, Loaded, Close }

public enum GH_ParamKind { floating, input, output }

public enum GH_DataMapping { None, Flatten, Graft }

public enum GH_ProcessStep { PreProcess, Process, PostProcess }

public enum GH_ObjectEventType { Sources }

/// <summary>What a priority class tells the host to do with the rest of the assembly.</summary>
public enum GH_LoadingInstruction { Continue, Abort }

/// <summary>How strictly data is converted.</summary>
[Flags]
public enum GH_Conversion { Secondary = 2, Both = 3 }
