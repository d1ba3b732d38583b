using System.Runtime.CompilerServices;

// The tests run the Core's own internal classes (BindingDiff, VersionEngine, AppInstall) as the session joins them.
[assembly: InternalsVisibleTo("Superstructure.Tests")]
