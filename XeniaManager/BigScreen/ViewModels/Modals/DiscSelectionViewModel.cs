using Avalonia.Media.Imaging;
using XeniaManager.BigScreen.Input;
using XeniaManager.BigScreen.ViewModels.Items;
using XeniaManager.BigScreen.ViewModels.Shell;
using XeniaManager.Core;

namespace XeniaManager.BigScreen.ViewModels.Modals;

/// <summary>
/// Asks which disc of a game with several to start; a disc whose file is missing can't be chosen
/// </summary>
public class DiscSelectionViewModel : INavigable
{
    private readonly MainWindowViewModel _shell;
    private readonly Func<string, Task> _start;
    private int _index;

    public DiscSelectionViewModel(MainWindowViewModel shell, LibraryGameViewModel game, Func<string, Task> start)
    {
        _shell = shell;
        _start = start;
        Artwork = game.Artwork;
        GameTitle = game.Title;
        Discs = game.Game.Discs.Select((disc, i) => new DiscOptionItemViewModel { Title = Strings.Get("DiscSelection.Disc", i + 1), Path = disc }).ToList();
        _index = SelectableItem.Move(Discs, 0, 0);
        ShowHints = shell.ShowHints;
    }

    public Bitmap? Artwork { get; }
    public bool HasArtwork => Artwork != null;
    public string GameTitle { get; }
    public List<DiscOptionItemViewModel> Discs { get; }
    public bool ShowHints { get; }

    public async Task SelectDisc(DiscOptionItemViewModel disc)
    {
        _index = SelectableItem.Move(Discs, Discs.IndexOf(disc), 0);
        if (disc.IsMissing)
        {
            return;
        }
        _shell.Close(this);
        await _start(disc.Path);
    }

    public bool Navigate(NavigationAction action)
    {
        switch (action)
        {
            case NavigationAction.Left:
            case NavigationAction.Right:
                _index = SelectableItem.Move(Discs, _index, action == NavigationAction.Left ? -1 : 1);
                return true;
            case NavigationAction.Accept when _index >= 0:
                _ = SelectDisc(Discs[_index]);
                return true;
            default:
                return false;
        }
    }
}
