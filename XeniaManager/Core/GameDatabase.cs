using System.Text.Json;
using XeniaManager.Core.Configuration;

namespace XeniaManager.Core;

public class Achievement
{
    public int Id { get; set; }
    public string Title { get; set; } = "";
    public string Description { get; set; } = "";
    public int Gamerscore { get; set; }
    /// <summary>PNG icon, base64</summary>
    public string? Icon { get; set; }
}

public class GameDetails
{
    public string? Description { get; set; }
    public string? Genre { get; set; }
    public string? Developer { get; set; }
    public string? Publisher { get; set; }
    public string? ReleaseDate { get; set; }
    public List<Achievement> Achievements { get; set; } = new List<Achievement>();
}

/// <summary>
/// The game database: one file per title on the raw file server, with the title's details and
/// achievements; fetched achievement lists are cached under Cache/Achievements
/// </summary>
public class GameDatabase
{
    private readonly CodeHostClient _client;

    public GameDatabase(Settings settings) => _client = new CodeHostClient(settings);

    public static string EntryPath(string titleId) => $"xenia-manager.example/database/main/titles/{titleId.ToUpperInvariant()}.json";

    public static string AchievementCache(string titleId) => Path.Combine(AppPaths.Cache, "Achievements", $"{titleId.ToUpperInvariant()}.json");

    /// <summary>
    /// The title's entry, or null when the database has none
    /// </summary>
    public async Task<GameDetails?> GetDetailsAsync(string titleId)
    {
        string? text = await _client.GetRawTextAsync(EntryPath(titleId));
        return text == null ? null : JsonSerializer.Deserialize<GameDetails>(text, Json.Options);
    }

    public static List<Achievement>? CachedAchievements(string titleId) => Json.Read<List<Achievement>>(AchievementCache(titleId));

    /// <summary>
    /// Gets the title's achievements from the database and caches them
    /// </summary>
    public async Task<List<Achievement>> FetchAchievementsAsync(string titleId)
    {
        List<Achievement> achievements = (await GetDetailsAsync(titleId))?.Achievements ?? new List<Achievement>();
        Json.Write(AchievementCache(titleId), achievements);
        return achievements;
    }
}
