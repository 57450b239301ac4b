using Avalonia.Media.Imaging;
using XeniaManager.Core;
using XeniaManager.Core.Models;
using XeniaManager.Core.Models.Files.Account;

namespace XeniaManager.BigScreen.ViewModels;

/// <summary>
/// A game of the library as its card, list row and details show it
/// </summary>
public class LibraryGameViewModel : SelectableItem
{
    public LibraryGameViewModel(Game game, ProfileDisplayInfo? profile)
    {
        Game = game;
        Profile = profile;
        Artwork = LoadBitmap(game.Artwork);
    }

    public Game Game { get; }
    public ProfileDisplayInfo? Profile { get; set; }
    public string Title => Game.Title;
    public Bitmap? Artwork { get; }
    public bool HasArtwork => Artwork != null;
    public int Plays => Game.Plays;

    public string PlaytimeText => Game.Playtime < 60
        ? Strings.Get("Library.Playtime.Minutes", (int)Game.Playtime)
        : Strings.Get("Library.Playtime.Hours", (int)(Game.Playtime / 60), (int)(Game.Playtime % 60));

    public string CompatibilityText => Strings.Get($"Compatibility.{Game.Compatibility.Rating}");

    public string LastPlayedText => Game.LastPlayed is { } date ? date.ToLocalTime().ToString("d") : Strings.Get("Library.NeverPlayed");

    /// <summary>
    /// Unlocked of the cached achievements, for the current profile
    /// </summary>
    public string AchievementsFormatted
    {
        get
        {
            List<Achievement>? achievements = GameDatabase.CachedAchievements(Game.TitleId);
            if (achievements == null)
            {
                return Strings.Get("Library.Achievements.Unknown");
            }
            int unlocked = Profile?.Unlocks(Game.TitleId).Count(u => achievements.Any(a => a.Id == u.Id)) ?? 0;
            return $"{unlocked} / {achievements.Count}";
        }
    }

    /// <summary>
    /// Tells the views that the game's stats changed
    /// </summary>
    public void Refresh() => OnPropertyChanged(string.Empty);

    public static Bitmap? LoadBitmap(string? path) => path != null && File.Exists(path) ? LoadBitmap(() => new Bitmap(path)) : null;

    public static Bitmap? LoadBitmap(byte[]? data) => data == null ? null : LoadBitmap(() => new Bitmap(new MemoryStream(data)));

    /// <summary>
    /// An image that can't be read or decoded shows as no image
    /// </summary>
    private static Bitmap? LoadBitmap(Func<Bitmap> load)
    {
        try
        {
            return load();
        }
        catch (Exception exception) when (exception is IOException or ArgumentException or InvalidOperationException or NotSupportedException)
        {
            return null;
        }
    }
}
