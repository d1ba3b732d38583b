/*
 * Describes the plugin assembly to Grasshopper, reusing the category text as plugin and author
 * name and taking the version from PluginBuild.
 */
using System;
using Grasshopper.Kernel;

namespace Superstructure.Grasshopper;

public sealed class SuperstructureInfo : GH_AssemblyInfo
{
    public const string Category = "Superstructure";
    /// <summary>
    /// Also returned by Id, so other code can use this identity without an instance.
    /// </summary>
    public static readonly Guid PluginId = new("6bf3e826-4689-4bea-bed9-a74a17fc45a9");
    public override string Name => Category;
    public override System.Drawing.Bitmap Icon => Icons.Get("superstructure");
    public override string Description => "Live structural analysis in Grasshopper using modern FE solver techniques for instant results, even on very large models. Superstructure provides the fastest solver available so you can understand the structure as you model it. Our GH plugin is free forever, and runs on Windows and macOS.";
    public override Guid Id => PluginId;
    public override string AuthorName => Category;
    public override string AuthorContact => "https://plugin-vendor.example";
    /// <summary>
    /// Major.Minor.Build, plus a fourth part only when it is above zero.
    /// </summary>
    public override string Version => PluginBuild.PackageVersion;
}
