using System.Text.RegularExpressions;
using XeniaManager.Core.Configuration;

namespace XeniaManager.Core.Models.Files.Account;

/// <summary>
/// A profile: a folder named by its XUID in a build's content folder, holding the Account file
/// with the gamertag and one achievement unlock file per title
/// </summary>
public partial class ProfileDisplayInfo
{
    public const string AccountFile = "Account";

    public string Xuid { get; init; } = "";
    public string Gamertag { get; init; } = "";
    /// <summary>The profile's folder in the first content folder it was found in</summary>
    public string Folder { get; init; } = "";

    public string DisplayXuid => $"XUID: {Xuid}";

    [GeneratedRegex("^[0-9A-Fa-f]{16}$")]
    private static partial Regex XuidPattern();

    /// <summary>
    /// The profiles found in the installed builds' content folders, each XUID once
    /// </summary>
    public static List<ProfileDisplayInfo> LoadAll(Settings settings)
    {
        List<ProfileDisplayInfo> profiles = new List<ProfileDisplayInfo>();
        foreach (string content in settings.InstalledBuilds.Select(AppPaths.Content).Where(Directory.Exists))
        {
            foreach (string folder in Directory.GetDirectories(content).Order())
            {
                string xuid = Path.GetFileName(folder);
                string account = Path.Combine(folder, AccountFile);
                if (XuidPattern().IsMatch(xuid) && File.Exists(account) && profiles.All(p => !p.Xuid.Equals(xuid, StringComparison.OrdinalIgnoreCase)))
                {
                    profiles.Add(new ProfileDisplayInfo { Xuid = xuid.ToUpperInvariant(), Gamertag = File.ReadAllText(account).Trim(), Folder = folder });
                }
            }
        }
        return profiles;
    }

    /// <summary>
    /// Writes a new profile into every installed build's content folder
    /// </summary>
    public static ProfileDisplayInfo Create(Settings settings, string gamertag)
    {
        if (string.IsNullOrWhiteSpace(gamertag))
        {
            throw new ArgumentException("A gamertag is required", nameof(gamertag));
        }
        string xuid = $"E0000{Random.Shared.NextInt64(1L << 44):X11}";
        string firstFolder = "";
        foreach (XeniaVersion build in settings.InstalledBuilds)
        {
            string folder = Path.Combine(AppPaths.Content(build), xuid);
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, AccountFile), gamertag.Trim());
            firstFolder = firstFolder.Length == 0 ? folder : firstFolder;
        }
        return new ProfileDisplayInfo { Xuid = xuid, Gamertag = gamertag.Trim(), Folder = firstFolder };
    }

    public string UnlocksFile(string titleId) => Path.Combine(Folder, $"{titleId}.achievements.json");

    /// <summary>
    /// The achievements the profile unlocked in a title
    /// </summary>
    public List<AchievementUnlock> Unlocks(string titleId) => Json.Read<List<AchievementUnlock>>(UnlocksFile(titleId)) ?? new List<AchievementUnlock>();

    public int Gamerscore => Directory.Exists(Folder)
        ? Directory.GetFiles(Folder, "*.achievements.json").Sum(file => (Json.Read<List<AchievementUnlock>>(file) ?? new List<AchievementUnlock>()).Sum(u => u.Gamerscore))
        : 0;
}

public record AchievementUnlock(int Id, int Gamerscore, DateTime Unlocked);
