using CommunityToolkit.Mvvm.ComponentModel;
using XeniaManager.Core;

namespace XeniaManager.BigScreen.ViewModels;

/// <summary>
/// The details panel of the selected game: its stats, and its entry in the game database
/// </summary>
public partial class GameDetailsViewModel : ObservableObject
{
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(NoInformation), nameof(HasInformation))]
    private bool _isLoading = true;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(NoInformation), nameof(HasInformation), nameof(Description), nameof(HasDescription), nameof(Genre), nameof(HasGenre),
        nameof(Developer), nameof(HasDeveloper), nameof(Publisher), nameof(HasPublisher), nameof(ReleaseDate), nameof(HasReleaseDate))]
    private GameDetails? _details;

    public GameDetailsViewModel(LibraryGameViewModel game) => GameInfo = game;

    public LibraryGameViewModel GameInfo { get; }
    public string Title => GameInfo.Title;
    public bool NoInformation => !IsLoading && Details == null;
    public bool HasInformation => !IsLoading && Details != null;
    public string? Description => Details?.Description;
    public bool HasDescription => !string.IsNullOrEmpty(Description);
    public string? Genre => Details?.Genre;
    public bool HasGenre => !string.IsNullOrEmpty(Genre);
    public string? Developer => Details?.Developer;
    public bool HasDeveloper => !string.IsNullOrEmpty(Developer);
    public string? Publisher => Details?.Publisher;
    public bool HasPublisher => !string.IsNullOrEmpty(Publisher);
    public string? ReleaseDate => Details?.ReleaseDate;
    public bool HasReleaseDate => !string.IsNullOrEmpty(ReleaseDate);

    /// <summary>
    /// Loads the game's entry; an unreachable database counts as no entry
    /// </summary>
    public async Task LoadAsync(GameDatabase database)
    {
        IsLoading = true;
        try
        {
            Details = await database.GetDetailsAsync(GameInfo.Game.TitleId);
        }
        catch (Exception exception) when (exception is HttpRequestException or TaskCanceledException or System.Text.Json.JsonException)
        {
            Details = null;
        }
        IsLoading = false;
    }
}
