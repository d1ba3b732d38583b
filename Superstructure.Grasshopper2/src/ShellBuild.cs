using System.Reflection;
using Superstructure.Contracts;

namespace Superstructure.Grasshopper2;

/// <summary>
/// The build the shell announces about when the app is missing, read from its own assembly's
/// version.
/// </summary>
internal static class ShellBuild
{
    /// <summary>The informational version this assembly was built with.</summary>
    public static string Release { get; } =
        typeof(ShellBuild).Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()
        ?.InformationalVersion
        ?? typeof(ShellBuild).Assembly.GetName().Version?.ToString()
        ?? "0.0.0";

    /// <summary>One number per build the fetching tools can tell apart: see <see cref="BuildNumber.Of(string)"/>.</summary>
    public static uint Number => BuildNumber.Of(Release);
}
