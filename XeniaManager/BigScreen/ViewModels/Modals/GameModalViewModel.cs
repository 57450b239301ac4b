using CommunityToolkit.Mvvm.ComponentModel;
using FluentIcons.Common;
using XeniaManager.BigScreen.Input;
using XeniaManager.BigScreen.ViewModels.Items;
using XeniaManager.BigScreen.ViewModels.Shell;
using XeniaManager.Core;

namespace XeniaManager.BigScreen.ViewModels.Modals;

/// <summary>
/// A game's modal: its actions on the left and the pane of the chosen one on the right
/// </summary>
public partial class GameModalViewModel : ObservableObject, INavigable
{
    private readonly MainWindowViewModel _shell;
    private int _index;

    [ObservableProperty] private INavigable? _pane;
    [ObservableProperty] private bool _paneFocused;

    public GameModalViewModel(MainWindowViewModel shell, LibraryGameViewModel game)
    {
        _shell = shell;
        Game = game;
        Actions = new List<MenuItemViewModel>
        {
            new MenuItemViewModel { Icon = Symbol.Play, Title = Strings.Get("GameModal.Play"), Run = () => _ = shell.PlayAsync(game), IsSelected = true },
            new MenuItemViewModel { Icon = Symbol.Image, Title = Strings.Get("GameModal.Gallery"), Run = () => Pane = new GalleryPaneViewModel(shell, game) },
            new MenuItemViewModel { Icon = Symbol.Trophy, Title = Strings.Get("GameModal.Achievements"), Run = OpenAchievements },
            new MenuItemViewModel { Icon = Symbol.Archive, Title = Strings.Get("GameModal.Content"), Run = () => Pane = new InstalledContentPaneViewModel(game) },
            new MenuItemViewModel { Icon = Symbol.Wrench, Title = Strings.Get("GameModal.Patches"), Run = OpenPatches }
        };
    }

    public LibraryGameViewModel Game { get; }
    public List<MenuItemViewModel> Actions { get; }

    private void OpenAchievements()
    {
        if (GameDatabase.CachedAchievements(Game.Game.TitleId) == null)
        {
            _shell.Push(new AchievementFetchViewModel(_shell, this));
        }
        else
        {
            ShowAchievements();
        }
    }

    public void ShowAchievements() => Pane = new AchievementsPaneViewModel(Game, _shell.CurrentProfile?.Profile);

    private void OpenPatches()
    {
        PatchDownloadViewModel patches = new PatchDownloadViewModel(_shell, Game);
        _shell.Push(patches);
        _ = patches.LoadAsync();
    }

    public bool Navigate(NavigationAction action)
    {
        if (PaneFocused && Pane != null)
        {
            if (Pane.Navigate(action))
            {
                return true;
            }
            PaneFocused = !(action is NavigationAction.Left or NavigationAction.Back);
            return !PaneFocused;
        }
        switch (action)
        {
            case NavigationAction.Up:
            case NavigationAction.Down:
                _index = SelectableItem.Move(Actions, _index, action == NavigationAction.Up ? -1 : 1);
                return true;
            case NavigationAction.Right:
                PaneFocused = Pane != null;
                return true;
            case NavigationAction.Accept:
                Actions[_index].Run?.Invoke();
                return true;
            default:
                return false;
        }
    }

    public void Choose(object item)
    {
        if (item is MenuItemViewModel action)
        {
            _index = SelectableItem.Move(Actions, Actions.IndexOf(action), 0);
            PaneFocused = false;
            action.Run?.Invoke();
        }
        else if (Pane != null)
        {
            PaneFocused = true;
            Pane.Choose(item);
        }
    }
}
