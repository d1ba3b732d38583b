/*
 * Holds settings specs as persistent data, placed in the primary tier by ParamTiers, with viewport
 * picking disabled through SpecParam.
 */
using Grasshopper.Kernel;
using Superstructure.Contracts;

namespace Superstructure.Grasshopper;

public sealed class SettingsParam : SpecParam<SettingsGoo>
{
    public SettingsParam()
        : base("Settings", "Set",
               "Units and snap tolerance of the definition.",
               new System.Guid("ccc75681-4d02-4876-b138-4fb2218e7852"), "settings") { }
}
