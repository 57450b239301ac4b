using Avalonia.Media.Imaging;
using CommunityToolkit.Mvvm.ComponentModel;
using XeniaManager.BigScreen.Input;
using XeniaManager.BigScreen.ViewModels.Items;

namespace XeniaManager.BigScreen.ViewModels.Modals;

/// <summary>
/// Full-screen viewer of one screenshot of the gallery, stepping to the previous and next ones
/// </summary>
public partial class ScreenshotViewerViewModel : ObservableObject, INavigable
{
    private readonly List<ScreenshotItemViewModel> _screenshots;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CurrentImage), nameof(HasPrevious), nameof(HasNext), nameof(CurrentCaption))]
    private int _index;

    public ScreenshotViewerViewModel(List<ScreenshotItemViewModel> screenshots, int index, string gameTitle, bool showHints)
    {
        _screenshots = screenshots;
        _index = Math.Clamp(index, 0, Math.Max(0, screenshots.Count - 1));
        CurrentTitle = gameTitle;
        ShowHints = showHints;
    }

    public Bitmap? CurrentImage => _screenshots.Count > 0 ? _screenshots[Index].Image : null;
    public bool HasPrevious => Index > 0;
    public bool HasNext => Index < _screenshots.Count - 1;
    public bool ShowHints { get; }
    public string CurrentTitle { get; }

    public string CurrentCaption => _screenshots.Count == 0
        ? ""
        : $"{Index + 1} / {_screenshots.Count} · {File.GetLastWriteTime(_screenshots[Index].Path):g}";

    /// <summary>
    /// Moves by an offset, staying on the first or last screenshot at the ends
    /// </summary>
    public void Step(int offset) => Index = Math.Clamp(Index + offset, 0, Math.Max(0, _screenshots.Count - 1));

    public bool Navigate(NavigationAction action)
    {
        if (action is NavigationAction.Left or NavigationAction.Right)
        {
            Step(action == NavigationAction.Left ? -1 : 1);
            return true;
        }
        return false;
    }
}
