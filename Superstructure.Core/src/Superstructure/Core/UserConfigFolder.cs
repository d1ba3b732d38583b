namespace Superstructure.Core
{
    /// Where the signed-in person's own configuration belongs. On Windows it
    /// is %APPDATA%, falling back to [Environment] [SpecialFolder]
    /// [ApplicationData]. On Linux and macOS it is $XDG_CONFIG_HOME, or
    /// ~/.config when that is not set.
    public static class UserConfigFolder
    {
        /// Its name, in each platform's own spelling.
        public const string WindowsName = "Superstructure";
        public const string PosixName = "superstructure";

        /// <summary>
        /// An empty string, not null, means no folder could be determined; on Windows the XDG and
        /// home values are ignored.
        /// </summary>
        public static string For(bool windows, string? appData, string? xdgConfigHome, string? home)
        {
            if (windows)
                return !string.IsNullOrEmpty(appData)
                    ? Path.Combine(appData!, WindowsName)
                    : "";
            // A set but empty XDG_CONFIG_HOME is treated as unset and falls back to ~/.config.
            if (!string.IsNullOrEmpty(xdgConfigHome))
                return Path.Combine(xdgConfigHome!, PosixName);
            return !string.IsNullOrEmpty(home) ? Path.Combine(home!, ".config", PosixName) : "";
        }

        public static string Current
        {
            get
            {
                var windows = OperatingSystem.IsWindows();
                var appData = Environment.GetEnvironmentVariable("APPDATA");
                // An empty APPDATA is replaced by the shell's ApplicationData folder, so For gets
                // an empty value only when both are missing.
                if (windows && string.IsNullOrEmpty(appData))
                    appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                return For(windows,
                    appData,
                    Environment.GetEnvironmentVariable("XDG_CONFIG_HOME"),
                    Environment.GetEnvironmentVariable("HOME"));
            }
        }
    }
}
