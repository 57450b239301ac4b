using CommunityToolkit.Mvvm.ComponentModel;
using XeniaManager.BigScreen.Input;
using XeniaManager.BigScreen.ViewModels.Items;
using XeniaManager.BigScreen.ViewModels.Shell;
using XeniaManager.Core;

namespace XeniaManager.BigScreen.ViewModels.Modals;

/// <summary>
/// Asks whether to fetch a title's achievements from the game database when none are cached
/// </summary>
public partial class AchievementFetchViewModel : ObservableObject, INavigable
{
    private readonly MainWindowViewModel _shell;
    private readonly GameModalViewModel _gameModal;
    private int _index;

    [ObservableProperty] private string _message;

    public AchievementFetchViewModel(MainWindowViewModel shell, GameModalViewModel gameModal)
    {
        _shell = shell;
        _gameModal = gameModal;
        _message = Strings.Get("Achievements.Fetch.Message", gameModal.Game.Title);
        Options = new List<AchievementFetchOptionItemViewModel>
        {
            new AchievementFetchOptionItemViewModel { Label = Strings.Get("Achievements.Fetch.Fetch"), IsFetch = true, IsSelected = true },
            new AchievementFetchOptionItemViewModel { Label = Strings.Get("Achievements.Fetch.Cancel") }
        };
    }

    public string Title => Strings.Get("Achievements.Fetch.Title");
    public List<AchievementFetchOptionItemViewModel> Options { get; }

    /// <summary>
    /// Fetch gets and caches the achievements, then shows them; Cancel closes the modal
    /// </summary>
    public async Task SelectOption(AchievementFetchOptionItemViewModel option)
    {
        _index = SelectableItem.Move(Options, Options.IndexOf(option), 0);
        if (!option.IsFetch)
        {
            _shell.Close(this);
            return;
        }
        Message = Strings.Get("Achievements.Fetch.Fetching");
        try
        {
            await new GameDatabase(_shell.Settings).FetchAchievementsAsync(_gameModal.Game.Game.TitleId);
            _shell.Close(this);
            _gameModal.ShowAchievements();
            _gameModal.Game.Refresh();
        }
        catch (Exception exception) when (exception is HttpRequestException or TaskCanceledException or System.Text.Json.JsonException)
        {
            Message = Strings.Get("Achievements.Fetch.Failed", exception.Message);
        }
    }

    public bool Navigate(NavigationAction action)
    {
        switch (action)
        {
            case NavigationAction.Up:
            case NavigationAction.Down:
                _index = SelectableItem.Move(Options, _index, action == NavigationAction.Up ? -1 : 1);
                return true;
            case NavigationAction.Accept:
                _ = SelectOption(Options[_index]);
                return true;
            default:
                return false;
        }
    }
}
