using XeniaManager.Core.Models;

namespace XeniaManager.Core;

/// <summary>
/// Folders of the program's data, all under the home folder: the XENIA_MANAGER_HOME environment
/// variable, else the program's own folder
/// </summary>
public static class AppPaths
{
    public static string Home => Environment.GetEnvironmentVariable("XENIA_MANAGER_HOME") is { Length: > 0 } home ? home : AppContext.BaseDirectory;
    public static string Config => Path.Combine(Home, "Config");
    public static string Emulators => Path.Combine(Home, "Emulators");
    public static string Backups => Path.Combine(Home, "Backups");
    public static string Cache => Path.Combine(Home, "Cache");
    public static string SharedContent => Path.Combine(Emulators, "Content");
    public static string Build(XeniaVersion version) => Path.Combine(Emulators, version.ToString());
    public static string Content(XeniaVersion version) => Path.Combine(Build(version), "content");
}
