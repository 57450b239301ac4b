using CommunityToolkit.Mvvm.ComponentModel;
using XeniaManager.BigScreen.Input;
using XeniaManager.BigScreen.ViewModels.Items;
using XeniaManager.BigScreen.ViewModels.Shell;
using XeniaManager.Core;

namespace XeniaManager.BigScreen.ViewModels.Modals;

/// <summary>
/// Searches the patch list for the game and downloads the chosen patch into its build's patches folder
/// </summary>
public partial class PatchDownloadViewModel : ObservableObject, INavigable
{
    public const string PatchesOwner = "xenia-canary";
    public const string PatchesRepo = "game-patches";
    public const string PatchesPath = "patches";

    private readonly MainWindowViewModel _shell;
    private readonly LibraryGameViewModel _game;
    private List<PatchDownloadItemViewModel> _all = new List<PatchDownloadItemViewModel>();
    private int _index = -1;

    [ObservableProperty] private string _query;
    [ObservableProperty] [NotifyPropertyChangedFor(nameof(IsEmpty))] private List<PatchDownloadItemViewModel> _results = new List<PatchDownloadItemViewModel>();
    [ObservableProperty] [NotifyPropertyChangedFor(nameof(IsEmpty))] private bool _isSearching;
    [ObservableProperty] [NotifyPropertyChangedFor(nameof(HasError), nameof(IsEmpty))] private string? _errorMessage;
    [ObservableProperty] private bool _canDownload;

    public PatchDownloadViewModel(MainWindowViewModel shell, LibraryGameViewModel game)
    {
        _shell = shell;
        _game = game;
        _query = game.Title;
    }

    public string SourceTitle => $"{PatchesOwner}/{PatchesRepo}";
    public bool HasError => !string.IsNullOrEmpty(ErrorMessage);
    public bool IsEmpty => !IsSearching && !HasError && Results.Count == 0;

    public async Task LoadAsync()
    {
        IsSearching = true;
        ErrorMessage = null;
        try
        {
            _all = (await new CodeHostClient(_shell.Settings).ListFilesAsync(PatchesOwner, PatchesRepo, PatchesPath))
                .Select(file => new PatchDownloadItemViewModel { File = file, Badge = InstalledContentPaneViewModel.FormatSize(file.Size) }).ToList();
        }
        catch (Exception exception) when (exception is HttpRequestException or TaskCanceledException or System.Text.Json.JsonException)
        {
            ErrorMessage = Strings.Get("GameModal.Patches.Download.Failed", exception.Message);
        }
        IsSearching = false;
        Filter();
    }

    partial void OnQueryChanged(string value) => Filter();

    private void Filter()
    {
        string[] words = (Query ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries);
        Results = _all.Where(item => words.All(word => item.Title.Contains(word, StringComparison.OrdinalIgnoreCase))).ToList();
        SelectResult(null);
    }

    public void SelectResult(PatchDownloadItemViewModel? row)
    {
        _index = row == null ? -1 : SelectableItem.Move(Results, Results.IndexOf(row), 0);
        if (row == null)
        {
            _all.ForEach(item => item.IsSelected = false);
        }
        CanDownload = _index >= 0;
    }

    public async Task DownloadSelectedAsync()
    {
        if (_index < 0)
        {
            return;
        }
        PatchDownloadItemViewModel item = Results[_index];
        try
        {
            await CodeHostClient.DownloadAsync(item.File.DownloadUrl, Path.Combine(AppPaths.Build(_game.Game.XeniaVersion), "patches", Path.GetFileName(item.File.Name)));
            item.Badge = Strings.Get("GameModal.Patches.Download.Done");
        }
        catch (Exception exception) when (exception is HttpRequestException or TaskCanceledException or IOException)
        {
            ErrorMessage = Strings.Get("GameModal.Patches.Download.Failed", exception.Message);
        }
    }

    public bool Navigate(NavigationAction action)
    {
        switch (action)
        {
            case NavigationAction.Up:
            case NavigationAction.Down:
                if (Results.Count > 0)
                {
                    SelectResult(Results[Math.Clamp(_index + (action == NavigationAction.Up ? -1 : 1), 0, Results.Count - 1)]);
                }
                return true;
            case NavigationAction.Accept:
                _ = DownloadSelectedAsync();
                return true;
            default:
                return false;
        }
    }
}
