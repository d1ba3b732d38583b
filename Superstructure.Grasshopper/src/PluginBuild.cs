using System;
using System.Reflection;

namespace Superstructure.Grasshopper;

public static class PluginBuild
{
    public static string Release { get; } =
        // The informational version keeps the release's own text; the assembly version is the fallback.
        typeof(PluginBuild).Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion
        ?? typeof(PluginBuild).Assembly.GetName().Version?.ToString() ?? "0.0.0";

    /// <summary>The build number that identifies this Release.</summary>
    public static uint Number => Superstructure.Contracts.BuildNumber.Of(Release);

    /// <summary>The plugin's version in the form the package ships under.</summary>
    public static string PackageVersion { get; }
        = PackageVersionOf(typeof(PluginBuild).Assembly.GetName().Version);

    /// <summary>The form a version reduces to: Major.Minor.Build, with the fourth part only when it is above zero. Split out so the rule is testable without the plugin loaded.</summary>
    public static string PackageVersionOf(Version? v) =>
        v is null ? "0.0.0" : v.Revision <= 0 ? v.ToString(3) : v.ToString(4);
}
