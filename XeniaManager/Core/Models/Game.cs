/*
 * Defines the library's data types, which Json keeps in Config/games.json. The whole list is read
 * and written at once, and enums are stored by name.
 */
namespace XeniaManager.Core.Models;

public enum XeniaVersion
{
    Canary,
    Netplay,
    Mousehook
}

public enum CompatibilityRating
{
    /// <summary>
    /// First member, so it is the default Rating of a new GameCompatibility.
    /// </summary>
    Unknown,
    Unplayable,
    Loads,
    Gameplay,
    Playable
}

public class GameCompatibility
{
    public CompatibilityRating Rating { get; set; }
    public string? Notes { get; set; }
}

/// <summary>
/// One game of the library in Config/games.json
/// </summary>
public class Game
{
    public string Title { get; set; } = "";
    /// <summary>8 hex digits</summary>
    public string TitleId { get; set; } = "";
    public XeniaVersion XeniaVersion { get; set; }
    public GameCompatibility Compatibility { get; set; } = new GameCompatibility();
    public List<string> Discs { get; set; } = new List<string>();
    public string? Artwork { get; set; }
    /// <summary>Total playtime in minutes</summary>
    public double Playtime { get; set; }
    public int Plays { get; set; }
    public DateTime? LastPlayed { get; set; }

    public static string FilePath => Path.Combine(AppPaths.Config, "games.json");

    /// <summary>
    /// A missing file gives an empty library.
    /// </summary>
    public static List<Game> LoadLibrary() => Json.Read<List<Game>>(FilePath) ?? new List<Game>();

    /// <summary>
    /// Overwrites the whole file with the given list.
    /// </summary>
    public static void SaveLibrary(List<Game> games) => Json.Write(FilePath, games);
}
