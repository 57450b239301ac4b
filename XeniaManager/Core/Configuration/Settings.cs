/*
 * Holds all user settings, stored as a single JSON object in Config/settings.json through Json.
 * Load returns a fresh object with defaults when the file is missing, and Save rewrites the whole
 * file each time. The installed builds are worked out from the Versions dictionary and are not
 * stored.
 */
using System.Text.Json.Serialization;
using XeniaManager.Core.Models;

namespace XeniaManager.Core.Configuration;

public enum LibraryLayout
{
    Grid,
    List
}

/// <summary>
/// Contents of Config/settings.json
/// </summary>
public class Settings
{
    /// <summary>
    /// Base addresses that CodeHostClient joins paths onto.
    /// </summary>
    public string ApiUrl { get; set; } = "https://api.github.com";
    public string RawUrl { get; set; } = "https://raw.githubusercontent.com";
    /// <summary>Installed tag of each build; a build without an entry is not installed</summary>
    public Dictionary<XeniaVersion, string> Versions { get; set; } = new Dictionary<XeniaVersion, string>();
    public bool UseNetplayNightly { get; set; }
    public bool UseExperimentalBuilds { get; set; }
    public bool AutomaticSaveBackup { get; set; }
    /// <summary>XUID of the selected profile</summary>
    public string? SelectedProfile { get; set; }
    public bool UnifiedContentFolder { get; set; }
    public LibraryLayout LibraryLayout { get; set; }

    public static string FilePath => Path.Combine(AppPaths.Config, "settings.json");

    public static Settings Load() => Json.Read<Settings>(FilePath) ?? new Settings();

    public void Save() => Json.Write(FilePath, this);

    /// <summary>
    /// Left out of the file because it is derived; the builds come out in enum order, Canary,
    /// Netplay, Mousehook, keeping only those with a Versions entry.
    /// </summary>
    [JsonIgnore]
    public IEnumerable<XeniaVersion> InstalledBuilds => Enum.GetValues<XeniaVersion>().Where(Versions.ContainsKey);
}
