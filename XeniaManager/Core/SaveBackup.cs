using System.IO.Compression;
using XeniaManager.Core.Models;

namespace XeniaManager.Core;

/// <summary>
/// Automatic save backup: a profile's saves of a game, zipped into Backups/&lt;title id&gt;/&lt;date&gt;.zip
/// </summary>
public static class SaveBackup
{
    /// <summary>
    /// Zips the profile's save folder of the title and returns the zip's path, or null when there are no saves
    /// </summary>
    public static string? Create(XeniaVersion build, string xuid, string titleId)
    {
        string saves = Path.Combine(AppPaths.Content(build), xuid, titleId);
        if (!Directory.Exists(saves))
        {
            return null;
        }
        string zip = Path.Combine(AppPaths.Backups, titleId, $"{DateTime.Now:yyyy-MM-dd_HH-mm-ss}.zip");
        Directory.CreateDirectory(Path.GetDirectoryName(zip)!);
        File.Delete(zip);
        ZipFile.CreateFromDirectory(saves, zip);
        return zip;
    }
}
